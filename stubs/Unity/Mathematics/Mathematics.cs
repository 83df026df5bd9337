// Stand-in for Unity.Mathematics: float3 and the math functions the game calls, real math.
// Unity's own lower-case type names.
#pragma warning disable CS8981
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public partial struct float3
    {
        public float x;
        public float y;
        public float z;

        public float3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static implicit operator float3(UnityEngine.Vector3 v) => new float3(v.x, v.y, v.z);
        public static implicit operator UnityEngine.Vector3(float3 v) => new UnityEngine.Vector3(v.x, v.y, v.z);

        public override string ToString() => $"float3({x}f, {y}f, {z}f)";
    }

    public static partial class math
    {
        /// <summary>The Euclidean distance between two points.</summary>
        public static float distance(float3 x, float3 y)
        {
            var dx = y.x - x.x;
            var dy = y.y - x.y;
            var dz = y.z - x.z;
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
    }
}
