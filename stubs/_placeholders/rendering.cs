// Placeholders for types that other helpers own, used by the rendering stand-ins. Deleted at
// merge when the owners' types arrive.
namespace UnityEngine
{
    public partial class Collider : Component { }
    public partial class BoxCollider : Collider { }
    public partial class SphereCollider : Collider { }
    public partial class CapsuleCollider : Collider { }
    public partial class MeshCollider : Collider { }
}
