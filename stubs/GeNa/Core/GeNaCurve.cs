// Stand-in for GeNa's GeNa.Core.GeNaCurve: a cubic Bezier curve between two spline nodes, with
// its real length and samples.
using System;
using UnityEngine;

namespace GeNa.Core
{
    /// <summary>
    /// The curve runs from StartNode to EndNode through two control points: StartNode.Position +
    /// StartTangent and EndNode.Position - EndTangent, so both tangents point the way the curve
    /// runs. Length and samples are measured along the curve (arc length), from a table that is
    /// rebuilt whenever a node or tangent has moved.
    /// </summary>
    public partial class GeNaCurve
    {
        private const int Segments = 128;

        private readonly float[] arcLengths = new float[Segments + 1];
        private Vector3 tableP0, tableP1, tableP2, tableP3;
        private bool tableBuilt;

        public GeNaCurve(GeNaNode startNode, GeNaNode endNode)
        {
            StartNode = startNode;
            EndNode = endNode;
            var straight = (endNode.Position - startNode.Position) / 3f;
            StartTangent = straight;
            EndTangent = straight;
        }

        public GeNaNode StartNode { get; }
        public GeNaNode EndNode { get; }
        public uint StartNodeID => StartNode.ID;
        public uint EndNodeID => EndNode.ID;

        public Vector3 StartTangent { get; set; }
        public Vector3 EndTangent { get; set; }

        public float Length
        {
            get
            {
                EnsureTable();
                return arcLengths[Segments];
            }
        }

        /// <summary>The point at fraction t (0..1, clamped) of the curve's length from its start.</summary>
        public GeNaSample GetSample(float t)
        {
            EnsureTable();
            var u = ParameterAtDistance(Mathf.Clamp01(t) * arcLengths[Segments]);
            return new GeNaSample(Point(u), Direction(u));
        }

        /// <summary>The point at this distance along the curve from its start (clamped).</summary>
        internal GeNaSample GetSampleAtDistance(float distance)
        {
            EnsureTable();
            var u = ParameterAtDistance(Mathf.Clamp(distance, 0f, arcLengths[Segments]));
            return new GeNaSample(Point(u), Direction(u));
        }

        /// <summary>This curve's tangent at one of its two nodes.</summary>
        internal Vector3 TangentAt(GeNaNode node) => node == StartNode ? StartTangent : EndTangent;

        private Vector3 P0 => StartNode.Position;
        private Vector3 P1 => StartNode.Position + StartTangent;
        private Vector3 P2 => EndNode.Position - EndTangent;
        private Vector3 P3 => EndNode.Position;

        private Vector3 Point(float u)
        {
            var v = 1f - u;
            return v * v * v * P0 + 3f * v * v * u * P1 + 3f * v * u * u * P2 + u * u * u * P3;
        }

        private Vector3 Direction(float u)
        {
            var v = 1f - u;
            var derivative = 3f * v * v * (P1 - P0) + 6f * v * u * (P2 - P1) + 3f * u * u * (P3 - P2);
            if (derivative.sqrMagnitude > 1e-12f) return derivative.normalized;
            var chord = P3 - P0;
            return chord.sqrMagnitude > 1e-12f ? chord.normalized : Vector3.forward;
        }

        private float ParameterAtDistance(float distance)
        {
            var index = Array.BinarySearch(arcLengths, distance);
            if (index >= 0) return (float)index / Segments;
            index = ~index;
            if (index <= 0) return 0f;
            if (index > Segments) return 1f;
            var before = arcLengths[index - 1];
            var span = arcLengths[index] - before;
            var fraction = span > 0f ? (distance - before) / span : 0f;
            return (index - 1 + fraction) / Segments;
        }

        private void EnsureTable()
        {
            if (tableBuilt && tableP0 == P0 && tableP1 == P1 && tableP2 == P2 && tableP3 == P3) return;
            tableP0 = P0;
            tableP1 = P1;
            tableP2 = P2;
            tableP3 = P3;
            arcLengths[0] = 0f;
            var previous = P0;
            for (var i = 1; i <= Segments; i++)
            {
                var point = Point((float)i / Segments);
                arcLengths[i] = arcLengths[i - 1] + Vector3.Distance(previous, point);
                previous = point;
            }
            tableBuilt = true;
        }
    }
}
