// Stand-in for GeNa's GeNa.Core.GeNaSample: one point on a spline curve, where it is and which way
// the curve runs there.
using UnityEngine;

namespace GeNa.Core
{
    public partial class GeNaSample
    {
        public GeNaSample(Vector3 location, Vector3 forward)
        {
            Location = location;
            Forward = forward;
        }

        public Vector3 Location { get; set; }

        /// <summary>The unit direction of the curve at this point.</summary>
        public Vector3 Forward { get; set; }
    }
}
