// Stand-in for Unity's UnityEngine.Mesh and MeshFilter: the mesh keeps the vertex data set on it
// and its bounds; nothing is uploaded or drawn.
using System;

namespace UnityEngine
{
    public sealed partial class Mesh : Object
    {
        private Vector3[] vertexData = new Vector3[0];
        private Color32[] colorData = new Color32[0];

        public Mesh()
        {
        }

        /// <summary>Setting them recalculates the bounds, as Unity does.</summary>
        public Vector3[] vertices
        {
            get => (Vector3[])vertexData.Clone();
            set
            {
                vertexData = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                RecalculateBoundsFromVertices();
            }
        }

        public int vertexCount => vertexData.Length;

        /// <summary>One colour per vertex; an array of another length is refused, as in Unity.</summary>
        public Color32[] colors32
        {
            get => (Color32[])colorData.Clone();
            set
            {
                var colors = value ?? new Color32[0];
                if (colors.Length != 0 && colors.Length != vertexData.Length)
                {
                    Debug.LogError("Mesh.colors32 is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                    return;
                }
                colorData = (Color32[])colors.Clone();
            }
        }

        public Bounds bounds { get; set; }

        private void RecalculateBoundsFromVertices()
        {
            if (vertexData.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            var b = new Bounds(vertexData[0], Vector3.zero);
            foreach (var v in vertexData) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>A copy of the mesh's data under the same name plus " Instance".</summary>
        internal Mesh CopyForInstance()
        {
            var copy = new Mesh { vertexData = (Vector3[])vertexData.Clone(), colorData = (Color32[])colorData.Clone() };
            copy.bounds = bounds;
            copy.name = name + " Instance";
            return copy;
        }
    }

    public sealed partial class MeshFilter : Component
    {
        private Mesh meshValue;
        private bool ownsMesh;

        public Mesh sharedMesh
        {
            get => meshValue;
            set
            {
                meshValue = value;
                ownsMesh = false;
            }
        }

        /// <summary>
        /// This filter's own copy of the shared mesh, made on first access, so changes do not
        /// reach the shared asset; a new empty mesh when none is set, as in Unity.
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if (!ownsMesh)
                {
                    meshValue = meshValue != null ? meshValue.CopyForInstance() : new Mesh();
                    ownsMesh = true;
                }
                return meshValue;
            }
            set => sharedMesh = value;
        }
    }
}
