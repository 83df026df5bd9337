// Stand-in for Unity's UnityEngine.Renderer and its kinds: they hold their materials and the
// values set on them; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        private Material[] materialSlots = new Material[0];

        /// <summary>The slots that already hold this renderer's own copy of a material.</summary>
        [System.NonSerialized]
        private HashSet<Material> ownCopies = new HashSet<Material>();

        /// <summary>The overrides set by SetPropertyBlock.</summary>
        internal MaterialPropertyBlock propertyBlock;

        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get => materialSlots.Length > 0 ? materialSlots[0] : null;
            set
            {
                if (materialSlots.Length == 0) materialSlots = new Material[1];
                materialSlots[0] = value;
            }
        }

        /// <summary>A copy of the array; assign it back to change the slots.</summary>
        public Material[] sharedMaterials
        {
            get => (Material[])materialSlots.Clone();
            set => materialSlots = value == null ? new Material[0] : (Material[])value.Clone();
        }

        /// <summary>
        /// The first slot as this renderer's own copy: the shared material is copied on first
        /// access, as Unity does, so changes reach this renderer only.
        /// </summary>
        public Material material
        {
            get
            {
                if (materialSlots.Length == 0) return null;
                MakeOwnCopy(0);
                return materialSlots[0];
            }
            set => sharedMaterial = value;
        }

        /// <summary>
        /// Every slot as this renderer's own copy; a copy of the array. Assigned materials are
        /// used as given.
        /// </summary>
        public Material[] materials
        {
            get
            {
                for (var i = 0; i < materialSlots.Length; i++) MakeOwnCopy(i);
                return (Material[])materialSlots.Clone();
            }
            set => sharedMaterials = value;
        }

        public void SetMaterials(List<Material> materials) => this.materials = materials.ToArray();

        public void SetSharedMaterials(List<Material> materials) => sharedMaterials = materials.ToArray();

        /// <summary>Keeps a copy of the block's values.</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            propertyBlock = new MaterialPropertyBlock();
            foreach (var pair in properties.properties) propertyBlock.properties[pair.Key] = pair.Value;
        }

        private void MakeOwnCopy(int slot)
        {
            var shared = materialSlots[slot];
            if (shared == null || ownCopies.Contains(shared)) return;
            var copy = new Material(shared) { name = shared.name + " (Instance)" };
            materialSlots[slot] = copy;
            ownCopies.Add(copy);
        }
    }

    public partial class MeshRenderer : Renderer
    {
    }

    public partial class SkinnedMeshRenderer : Renderer
    {
    }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    /// <summary>Keeps the points of its line.</summary>
    public partial class LineRenderer : Renderer
    {
        private Vector3[] points = new Vector3[0];

        /// <summary>Growing keeps the old points and adds zeros; shrinking drops the last ones.</summary>
        public int positionCount
        {
            get => points.Length;
            set
            {
                var resized = new Vector3[System.Math.Max(0, value)];
                System.Array.Copy(points, resized, System.Math.Min(points.Length, resized.Length));
                points = resized;
            }
        }

        /// <summary>Sets up to positionCount points from the array.</summary>
        public void SetPositions(Vector3[] positions)
        {
            System.Array.Copy(positions, points, System.Math.Min(positions.Length, points.Length));
        }
    }

    /// <summary>Holds whether it emits; there is no trail to clear.</summary>
    public partial class TrailRenderer : Renderer
    {
        public bool emitting { get; set; } = true;

        public void Clear()
        {
        }
    }
}
