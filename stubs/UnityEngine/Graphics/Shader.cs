// Stand-in for Unity's UnityEngine.Shader: property ids, and the global shader values, which are
// kept (nothing draws with them).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class Shader : Object
    {
        private static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();

        /// <summary>The global values by property id: float, Vector4, Color, Texture or Matrix4x4.</summary>
        internal static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

        /// <summary>For the blank shaders that the player gives to unset fields.</summary>
        private Shader()
        {
        }

        /// <summary>The same name always gives the same id for the run.</summary>
        public static int PropertyToID(string name)
        {
            lock (propertyIds)
            {
                if (!propertyIds.TryGetValue(name, out var id))
                {
                    id = propertyIds.Count + 1;
                    propertyIds.Add(name, id);
                }
                return id;
            }
        }

        public static void SetGlobalFloat(string name, float value) => globals[PropertyToID(name)] = value;
        public static void SetGlobalVector(string name, Vector4 value) => globals[PropertyToID(name)] = value;
        public static void SetGlobalColor(string name, Color value) => globals[PropertyToID(name)] = value;
        public static void SetGlobalTexture(string name, Texture value) => globals[PropertyToID(name)] = value;
        public static void SetGlobalMatrix(string name, Matrix4x4 value) => globals[PropertyToID(name)] = value;
    }
}
