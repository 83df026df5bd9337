// Stand-in for Unity's UnityEngine.Material and MaterialPropertyBlock: they keep the shader
// properties set on them, by property id (Shader.PropertyToID).
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Material : Object
    {
        /// <summary>Property values by id: float, Color, Vector4 or Texture.</summary>
        internal Dictionary<int, object> properties = new Dictionary<int, object>();

        public Shader shader { get; set; }

        /// <summary>For the blank materials that the player gives to unset fields.</summary>
        private Material()
        {
        }

        /// <summary>A copy of the source's shader, properties and name.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            properties = new Dictionary<int, object>(source.properties);
            name = source.name;
        }

        /// <summary>The "_MainTex" texture property.</summary>
        public Texture mainTexture
        {
            get => GetTexture(Shader.PropertyToID("_MainTex"));
            set => SetTexture(Shader.PropertyToID("_MainTex"), value);
        }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => properties[nameID] = value;

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => properties[nameID] = value;

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => properties[nameID] = value;

        internal Texture GetTexture(int nameID) => properties.TryGetValue(nameID, out var v) ? v as Texture : null;

        /// <summary>
        /// Copies the other material's property values. Shaders declare no property lists here,
        /// so every property the other material holds counts as matching.
        /// </summary>
        public void CopyMatchingPropertiesFromMaterial(Material mat)
        {
            foreach (var pair in mat.properties) properties[pair.Key] = pair.Value;
        }
    }

    /// <summary>Per-renderer property overrides, copied onto a renderer by SetPropertyBlock.</summary>
    public sealed partial class MaterialPropertyBlock
    {
        internal Dictionary<int, object> properties = new Dictionary<int, object>();

        public void SetFloat(string name, float value) => properties[Shader.PropertyToID(name)] = value;
        public void SetVector(string name, Vector4 value) => properties[Shader.PropertyToID(name)] = value;
        public void SetTexture(string name, Texture value) => properties[Shader.PropertyToID(name)] = value;
    }
}
