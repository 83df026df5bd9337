/*
 * Rebuilds a track path's checkpoints by walking its ordered nodes and summing the lengths of the
 * curves between consecutive nodes. Each time the running total passes another 500-unit mark, one
 * checkpoint is added, with ids counting up from 1.
 */
using System.Collections.Generic;
using DRIVE.TrackPaths;
using DRIVE.TrackPaths.Configs;
using GeNa.Core;
using UnityEngine;

namespace DRIVE.TrackPaths.Utils
{
    public static class CheckpointUtils
    {
        public static void DetectCheckpoints(ref TrackPath trackPath, ref Spline spline)
        {
            trackPath.checkpoints = new List<TrackPathCheckpoint>();
            List<GeNaNode> nodes = trackPath.nodes;

            int amountOfCheckpoints = 0;
            float tempDistance = 0f;

            for (int i = 0; i < trackPath.nodes.Count; i++)
            {
                // Counts the marks passed before this node, e.g. 1200 units gives 2. Each node
                // adds at most one checkpoint, and nodes with more than two curves are skipped, so
                // a missed mark is made up on later nodes.
                int netCheckpoints = Mathf.FloorToInt(tempDistance / 500f);
                GeNaNode node = spline.GetNode(nodes[i].ID);

                if (amountOfCheckpoints < netCheckpoints && spline.GetCurves(node).Count <= 2)
                {
                    Vector3 forward = Vector3.zero;
                    // The first and last nodes keep a zero forward; other nodes take the direction
                    // at the start of the next segment.
                    if (i > 0 && i < nodes.Count - 1)
                    {
                        forward = TrackPathUtils
                            .GetSample(ref spline, nodes[i].ID, nodes[i + 1].ID, 0f).Forward;
                    }

                    var cp = new TrackPathCheckpoint()
                    {
                        id = trackPath.checkpoints.Count + 1,
                        position = nodes[i].Position,
                        forward = forward
                    };

                    trackPath.AddCheckpoint(cp);
                    amountOfCheckpoints++;
                }

                // Length is added only after the check, so each node is judged by the distance up
                // to it, and the first node, at 0, never gets a checkpoint.
                if (i < nodes.Count - 1)
                {
                    foreach (GeNaCurve c in spline.GetCurves(node))
                    {
                        if ((c.StartNodeID == nodes[i].ID && c.EndNodeID == nodes[i + 1].ID) ||
                            (c.StartNodeID == nodes[i + 1].ID && c.EndNodeID == nodes[i].ID))
                        {
                            tempDistance += c.Length;
                        }
                    }
                }
            }
        }
    }
}
