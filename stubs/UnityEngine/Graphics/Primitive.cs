// Stand-in for Unity's GameObject.CreatePrimitive: an object with a mesh filter (an empty mesh of
// the primitive's size), a mesh renderer and the primitive's collider.
using System;

namespace UnityEngine
{
    public sealed partial class GameObject
    {
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            var mesh = new Mesh { name = type.ToString() };
            // The mesh gets only bounds and no vertices, so its vertexCount is 0, unlike Unity's
            // primitives, which come with full geometry.
            mesh.bounds = new Bounds(Vector3.zero, PrimitiveSize(type));
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>();
            go.AddComponent(ColliderType(type));
            return go;
        }

        private static Vector3 PrimitiveSize(PrimitiveType type) => type switch
        {
            PrimitiveType.Capsule => new Vector3(1f, 2f, 1f),
            PrimitiveType.Cylinder => new Vector3(1f, 2f, 1f),
            PrimitiveType.Plane => new Vector3(10f, 0f, 10f),
            PrimitiveType.Quad => new Vector3(1f, 1f, 0f),
            _ => Vector3.one,
        };

        private static Type ColliderType(PrimitiveType type) => type switch
        {
            PrimitiveType.Sphere => typeof(SphereCollider),
            PrimitiveType.Capsule => typeof(CapsuleCollider),
            PrimitiveType.Cylinder => typeof(CapsuleCollider),
            PrimitiveType.Cube => typeof(BoxCollider),
            _ => typeof(MeshCollider),
        };
    }
}
