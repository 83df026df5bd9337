// Stand-in for Unity's UnityEngine.Rigidbody and ArticulationBody: they hold the values set on
// them; nothing is simulated, so forces, torques and explosions are accepted and change nothing.
// A body sleeps only when told to, and wakes as in Unity when pushed (a force, a velocity set) or
// hit (see StandIn.Contacts). The pose members move the transform.
namespace UnityEngine
{
    public partial class Rigidbody : Component
    {
        private bool sleeping;

        private Vector3 linearVelocity;
        private Vector3 spin;

        public Vector3 velocity
        {
            get => linearVelocity;
            set
            {
                linearVelocity = value;
                WakeUp();
            }
        }

        public Vector3 angularVelocity
        {
            get => spin;
            set
            {
                spin = value;
                WakeUp();
            }
        }
        public float mass { get; set; } = 1f;
        public Vector3 centerOfMass { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public int solverIterations { get; set; } = 6;
        public int solverVelocityIterations { get; set; } = 1;
        public float sleepThreshold { get; set; } = 0.005f;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        public void Sleep() => sleeping = true;

        public bool IsSleeping() => sleeping;

        /// <summary>Wakes the body; also what a push or a hit does.</summary>
        internal void WakeUp() => sleeping = false;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => WakeUp();
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => WakeUp();
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => WakeUp();
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => WakeUp();
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) => WakeUp();
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force) => WakeUp();
    }

    /// <summary>An articulation's body: holds nothing that is simulated; forces are accepted.</summary>
    public partial class ArticulationBody : Behaviour
    {
        public void AddForce(Vector3 force) { }
    }
}
