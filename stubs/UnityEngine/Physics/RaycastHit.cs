// Stand-in for Unity's UnityEngine.RaycastHit and UnityEngine.Ray: plain values. No query ever
// hits, so a RaycastHit is always the default one (nothing hit, no transform).
namespace UnityEngine
{
    public partial struct RaycastHit
    {
        private Transform hitTransform;
        private Vector2 hitTextureCoord2;

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform => hitTransform;
        public Vector2 textureCoord2 => hitTextureCoord2;
    }

    public partial struct Ray
    {
        private Vector3 directionValue;

        /// <summary>The direction is stored normalized, as in Unity.</summary>
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            directionValue = direction.normalized;
        }

        public Vector3 origin { get; set; }

        public Vector3 direction
        {
            get => directionValue;
            set => directionValue = value.normalized;
        }
    }
}
