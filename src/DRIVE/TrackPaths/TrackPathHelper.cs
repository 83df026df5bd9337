/*
 * Holds a serialized reference to the road spline and hands it to callers such as
 * TrackPathController.
 */
using DRIVE.TrackPaths.Utils;
using UnityEngine;
using GeNaSpline = GeNa.Core.Spline;

namespace DRIVE.TrackPaths {
    public class TrackPathHelper : MonoBehaviour {
        [SerializeField] private GeNaSpline roadSpline;

        public GeNaSpline GetRoadSpline() => roadSpline;
    }
}
