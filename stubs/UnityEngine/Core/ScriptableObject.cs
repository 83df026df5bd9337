// Stand-in for Unity's UnityEngine.ScriptableObject: a data asset. CreateInstance runs its
// Awake and OnEnable messages, as Unity does.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    [Serializable]
    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var asset = (ScriptableObject)SerializedCopy.CreateInstance(type);
            Lifecycle.AssetCreated(asset);
            return asset;
        }
    }
}
