// Stand-in for the render pipeline's UnityEngine.Rendering.SerializedDictionary: a dictionary that
// the inspector can edit; here a plain dictionary.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    [Serializable]
    public partial class SerializedDictionary<K, V> : Dictionary<K, V>
    {
    }
}
