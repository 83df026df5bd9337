/*
 * Flattens the road spline around intersections. For each node that joins three or more curves,
 * every neighbouring node is moved to the intersection's height and both tangents of the
 * connecting curve lose their vertical part. If that neighbour continues into exactly one more
 * curve, that curve's tangent at the neighbour is flattened too, so the road leaves level;
 * otherwise an error is logged. The Spline on this object is edited in place whenever
 * SmoothIntersectionNode is called.
 */
using GeNa.Core;
using UnityEngine;


[RequireComponent(typeof(Spline))]
public class RoadSplineSmoother : MonoBehaviour
{
    public bool slodeDebug;
    private float shortRoadMax = 150;

    private const float warningShort = 15;
    private const float errorShort = 20;

    private const float warningLong = 12;
    private const float errorLong = 17;

    public void SmoothIntersectionNode()
    {
        Spline spline = GetComponent<Spline>();

        foreach (var node in spline.Nodes)
        {
            spline.GetConnectedTangents(node);
            var curves = spline.GetConnectedCurves(node);

            if (curves.Count <= 2) continue;
            // The height is read once per intersection. Because nodes are handled in order, an
            // intersection that was already moved as another one's neighbour spreads its new
            // height.
            float newY = node.Position.y;

            foreach (var curve in curves)
            {
                // A curve touches the intersection at one end; the neighbour is whichever end is
                // not the intersection.
                var otherID = curve.StartNodeID == node.ID? curve.EndNodeID : curve.StartNodeID;

                var otherNode = spline.GetNode(otherID);
                Vector3 newPos = otherNode.Position;
                newPos.y = newY;
                otherNode.Position = newPos;

                var startTangent = curve.StartTangent;
                startTangent.y = 0;
                curve.StartTangent = startTangent;

                var endTangent = curve.EndTangent;
                endTangent.y = 0;
                curve.EndTangent = endTangent;

                var connectedCurves = spline.GetConnectedCurves(otherNode);
                if (connectedCurves.Count == 2)
                {
                    // With exactly two curves, the continuing road is the one that is not the
                    // curve just flattened.
                    var otherCurve = connectedCurves[0] == curve ? connectedCurves[1] : connectedCurves[0];
                    // Only the tangent at the neighbour's end is flattened, leaving the far end of
                    // that road untouched.
                    if (otherCurve.StartNodeID == otherID)
                    {
                        startTangent = otherCurve.StartTangent;
                        startTangent.y = 0;
                        otherCurve.StartTangent = startTangent;
                    }
                    else
                    {
                        endTangent = otherCurve.EndTangent;
                        endTangent.y = 0;
                        otherCurve.EndTangent = endTangent;
                    }
                }
                else
                {
                    Debug.LogError($"Check if node {node.ID} is properly setup intersection!");
                }
            }
        }
    }
}
