// Stand-in for Unity's UnityEngine.Collider and its kinds: hold the values set on them; nothing
// collides, so no collision message is sent, and trigger messages only when a test says so
// (UnityEngine.StandIn.Contacts).
namespace UnityEngine
{
    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool hasModifiableContacts { get; set; }
        public PhysicMaterial material { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }

        /// <summary>The rigidbody the collider moves with: the one on its object or a parent.</summary>
        public Rigidbody attachedRigidbody => gameObject != null ? GetComponentInParent<Rigidbody>() : null;
    }

    public partial class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    /// <summary>The colliders that GameObject.CreatePrimitive adds.</summary>
    public partial class BoxCollider : Collider { }

    public partial class SphereCollider : Collider { }

    public partial class CapsuleCollider : Collider { }
}
