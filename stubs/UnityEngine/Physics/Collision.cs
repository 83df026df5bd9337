// Stand-in for Unity's UnityEngine.Collision and ContactPoint: what a collision message carries;
// nothing collides here, so the engine makes none.
namespace UnityEngine
{
    public partial class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];

        public ContactPoint GetContact(int index) => contacts[index];
    }

    public partial struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }
}
