// Stand-in for Unity's UnityEngine.Physics: there is no physics scene to query, so every ray
// misses and every overlap is empty; ContactModifyEvent is never raised.
using System;
using Unity.Collections;

namespace UnityEngine
{
    public static partial class Physics
    {
        /// <summary>Never raised: nothing collides.</summary>
        public static event Action<PhysicsScene, NativeArray<ModifiableContactPair>> ContactModifyEvent;

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => false;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            return false;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            return false;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) => Array.Empty<Collider>();

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask) => Array.Empty<Collider>();
    }

    /// <summary>The physics scene a contact event comes from; there is only the default one.</summary>
    public partial struct PhysicsScene
    {
    }

    /// <summary>A contact pair a ContactModifyEvent handler could change; never produced here.</summary>
    public partial struct ModifiableContactPair
    {
        public int contactCount => 0;

        /// <summary>Would cap the impulse of one contact; there are none.</summary>
        public void SetMaxImpulse(int i, float value) { }
    }
}
