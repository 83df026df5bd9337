/*
 * Reverses a Spline's direction: it reads node positions in reversed order, records each curve as
 * a swapped index pair, deletes all nodes, then rebuilds nodes and curves and smooths.
 */
using System.Collections.Generic;
using GeNa.Core;
using UnityEngine;

namespace DRIVE.TrackPaths
{
    public class SplineFlipper : MonoBehaviour
    {
        public void FlipSpline()
        {
            var spline = gameObject.GetComponent<Spline>();

            spline.Nodes.Reverse();

            List<Vector3> nodesPosition = new List<Vector3>();
            foreach (GeNaNode node in spline.Nodes) nodesPosition.Add(node.Position);

            // order is important, first curve the start node, second reversed
            List<Vector2> curves = new List<Vector2>();
            // Indices are kept rather than node objects because the nodes are recreated after
            // RemoveAllNodes. Example: A,B,C with A→B, B→C reverse to C,B,A; the loop yields (0,1)
            // then (1,2), giving C→B and B→A.
            for (int i = spline.Curves.Count - 1; i >= 0; i--)
            {
                GeNaNode endNode = spline.GetNode(spline.Curves[i].EndNodeID);
                GeNaNode startNode = spline.GetNode(spline.Curves[i].StartNodeID);
                curves.Add(new Vector2(spline.Nodes.IndexOf(endNode), spline.Nodes.IndexOf(startNode)));
            }

            spline.RemoveAllNodes();

            foreach (Vector3 nodeP in nodesPosition)
            {
                spline.CreateNewNode(nodeP);
            }

            foreach (Vector2 vector2 in curves)
            {
                spline.AddCurve(spline.Nodes[(int)vector2.x], spline.Nodes[(int)vector2.y]);
            }

            spline.Smooth();
        }
    }
}
