// Stand-in for Unity's UnityEngine.ScriptableObject: a data asset. CreateInstance runs its
// Awake and OnEnable messages, as Unity does.
using System;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    [Serializable]
    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        /// <summary>By class name, searched in the loaded assemblies; null (with an error) when no
        /// ScriptableObject class has that name.</summary>
        public static ScriptableObject CreateInstance(string className)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a =>
                {
                    try { return a.GetTypes(); }
                    catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
                })
                .FirstOrDefault(t => t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract);
            if (type == null)
            {
                Debug.LogError($"Instance of {className} couldn't be created because there is no script with that name.");
                return null;
            }
            return CreateInstance(type);
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var asset = (ScriptableObject)SerializedCopy.CreateInstance(type);
            Lifecycle.AssetCreated(asset);
            return asset;
        }
    }
}
