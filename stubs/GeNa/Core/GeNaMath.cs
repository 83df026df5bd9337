// Stand-in for GeNa's GeNa.Core.GeNaMath: the terrain normal under a point. No terrain is loaded
// here, so the ground under every point is flat.
using UnityEngine;

namespace GeNa.Core
{
    public static partial class GeNaMath
    {
        public static Vector3 WorldToTerrainNormal(Vector3 worldPosition) => Vector3.up;
    }
}
