// Placeholders for types that other helpers own, used by the rendering stand-ins. Deleted at
// merge when the owners' types arrive.
namespace UnityEngine
{
    public partial class Collider : Component { }
    public partial class BoxCollider : Collider { }
    public partial class SphereCollider : Collider { }
    public partial class CapsuleCollider : Collider { }
    public partial class MeshCollider : Collider { }

    public partial struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { }
    }
}
