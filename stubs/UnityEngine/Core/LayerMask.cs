// Stand-in for Unity's UnityEngine.LayerMask: the project's layer names, in its layer order.
using System;

namespace UnityEngine
{
    [Serializable]
    public partial struct LayerMask
    {
        /// <summary>The built-in layers and the layers the game's code names.</summary>
        private static readonly string[] layerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Ground", "ManMade", "UI3DObject",
        };

        [SerializeField] private int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static int NameToLayer(string layerName)
        {
            var index = Array.IndexOf(layerNames, layerName);
            return string.IsNullOrEmpty(layerName) ? -1 : index;
        }

        public static int GetMask(params string[] layerNames)
        {
            var mask = 0;
            foreach (var name in layerNames)
            {
                var layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
