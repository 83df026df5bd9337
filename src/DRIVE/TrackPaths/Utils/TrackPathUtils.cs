/*
 * Finds routes through the road spline network and groups them by length. FindAllPaths walks
 * depth-first from the start node, copying the node list at each branch. It keeps routes that
 * reach the end node and are longer than minDistance, with pacenotes and checkpoints detected on
 * them. SortPaths buckets those routes by rounded-up kilometre, and the groups are ordered by that
 * number. The remaining helpers find a node's neighbours, sample a curve between two nodes and
 * pick the nearest sample.
 */
using GeNa.Core;
using System.Collections.Generic;
using System.Linq;
using DRIVE.Rally.Managers;
using DRIVE.TrackPaths.Configs;
using DRIVE.Utils;
using UnityEngine;

namespace DRIVE.TrackPaths.Utils
{
    public static class TrackPathUtils
    {
        /// <summary>
        /// The int IDs are cast to uint for GetNode. Once maxTracks routes are kept, no new branch
        /// is entered.
        /// </summary>
        public static List<TrackPathGroup> FindAllPaths(ref Spline spline, int startNodeId, int endNodeId, int minDistance, int maxTracks)
        {
            GeNaNode startNode = spline.GetNode((uint)startNodeId);
            GeNaNode endNode = spline.GetNode((uint)endNodeId);

            List<TrackPathGroup> trackPathGroups = new List<TrackPathGroup>();
            List<TrackPath> trackPaths = new List<TrackPath>();
            FindAllPaths(ref spline, ref trackPaths, startNode, endNode, minDistance, maxTracks, new List<GeNaNode>());
            SortPaths(ref trackPaths, ref trackPathGroups);
            trackPathGroups = trackPathGroups.OrderBy(p => p.id).ToList();
            return trackPathGroups;
        }

        private static void FindAllPaths(ref Spline spline, ref List<TrackPath> paths, GeNaNode currentNode, GeNaNode endNode, int minDistance, int maxTracks, List<GeNaNode> currentPath)
        {
            currentPath.Add(currentNode);

            if (currentNode == endNode)
            {
                TrackPath trackPath = new TrackPath(new List<GeNaNode>(currentPath));
                // The length must be strictly greater than minDistance. Detection uses the current
                // biome spline from GameplayManager.
                if (trackPath.distance > minDistance)
                {
                    Spline currentSpline =  MonoBehaviourSingleton<GameplayManager>.Get.trackPathController.CurrentBiomeSpline;

                    PacenoteUtils.DetectPacenotes(ref trackPath, ref currentSpline);
                    CheckpointUtils.DetectCheckpoints(ref trackPath, ref currentSpline);

                    paths.Add(trackPath);
                }
            }
            else
            {

                // currentNode was just appended, so from is its own ID and GetConnections returns
                // its neighbours. The filter then drops the node just left, so a route never turns
                // straight back.
                uint from = currentPath[currentPath.Count - 1].ID;
                foreach (GeNaNode nextNode in GetConnections(ref spline, currentNode.ID, from).Where(nextNode => (currentPath.Count < 2 || nextNode != currentPath[currentPath.Count - 2])))
                {
                    var hasMoreROads = spline.GetConnectedCurves(nextNode).Count > 2;
                    // A node already on the path can be revisited only if more than two curves
                    // meet there, and no road is driven twice.
                    var roadDriven = currentPath.Zip(currentPath.Skip(1), (a, b) => a == currentNode && b == nextNode || a == nextNode && b == currentNode).Contains(true);
                    // roadDriven pairs each node with the next and looks for the
                    // currentNode–nextNode road in either direction. Example: on path A, J, B, J,
                    // stepping from J to A is refused because A–J is already on the path.
                    if (!(currentPath.Contains(nextNode) && !hasMoreROads) && !roadDriven) 
                    {
                        // Each branch gets its own copy, so nodes added deeper down never appear
                        // in sibling branches.
                        List<GeNaNode> newPath = new List<GeNaNode>(currentPath);
                        if(paths.Count < maxTracks)
                        {
                            FindAllPaths(ref spline, ref paths, nextNode, endNode, minDistance, maxTracks, newPath);
                        }
                    }
                }
            }

            currentPath.Remove(currentNode);

        }

        /// <summary>
        /// Runs pacenote detection on the path against the current biome spline and returns the
        /// path's pacenotes list.
        /// </summary>
        public static List<TrackPathPacenotes> DetectPacenotes(TrackPath trackPath)
        { 
            Spline currentSpline = MonoBehaviourSingleton<GameplayManager>.Get.trackPathController.CurrentBiomeSpline;
            PacenoteUtils.DetectPacenotes(ref trackPath, ref currentSpline);
            return trackPath.pacenotes;
        }

        private static void SortPaths(ref List<TrackPath> paths, ref List<TrackPathGroup> groups)
        {
            foreach (TrackPath trackPath in paths)
            {
                // Example: 1500 m and 2000 m both map to 2, and 2001 m maps to 3. TrackPathGroup's
                // constructor derives the same id from its first path.
                int groupId = Mathf.CeilToInt(trackPath.distance / 1000);
                // Find the corresponding group or create a new one
                TrackPathGroup group = groups.FirstOrDefault(group => group.id == groupId);
                if (group == null)
                {
                    group = new TrackPathGroup(trackPath);
                    groups.Add(group);
                }
                else
                {
                    group.AddPath(trackPath);
                }
            }
        }

        /// <summary>
        /// For each curve touching the intersection node, takes the curve's other end and drops the
        /// node with startId. The result is built into a list straight away.
        /// </summary>
        public static IEnumerable<GeNaNode> GetConnections(ref Spline spline, uint startId, uint intersectionId)
        {
            GeNaNode intersectionNode = spline.GetNode(intersectionId);
            GeNaNode startNode = spline.GetNode(startId);
            return spline.GetConnectedCurves(intersectionNode)
                 .Select(curve => curve.StartNode != intersectionNode ? curve.StartNode : curve.EndNode).Where(node => node != startNode).ToList();
        }

        /// <summary>
        /// First tries the curve from start to end. Next it tries the reverse curve sampled at 1 -
        /// t, so t still runs from start to end and 0.25 becomes 0.75. Last it takes any curve
        /// starting at the end node, also at 1 - t, and returns null when none exists.
        /// </summary>
        public static GeNaSample GetSample(ref Spline spline, uint startNodeId, uint endNodeId, float t)
        {
            var curve = spline.Curves.FirstOrDefault(c => c.StartNode.ID == startNodeId && c.EndNode.ID == endNodeId);
            if (curve != null)
            {
                return curve.GetSample(t);
            }

            curve = spline.Curves.FirstOrDefault(c => c.StartNode.ID == endNodeId && c.EndNode.ID == startNodeId);
            if (curve != null)
            {
                return curve.GetSample(Mathf.Clamp01(1 - t));
            }

            curve = spline.Curves.FirstOrDefault(c => c.StartNode.ID == endNodeId);
            return curve?.GetSample(Mathf.Clamp01(1 - t));
        }

        /// <summary>
        /// Scans the list linearly by distance to referencePoint and returns null for a null or
        /// empty list. On a tie the earlier sample wins, because only a strictly shorter distance
        /// replaces it.
        /// </summary>
        public static GeNaSample FindNearestSample(List<GeNaSample> points, Vector3 referencePoint)
        {
            if (points == null || points.Count == 0)
                return null;

            GeNaSample nearestPoint = points[0];
            float shortestDistance = Vector3.Distance(referencePoint, nearestPoint.Location);

            for (int i = 1; i < points.Count; i++)
            {
                GeNaSample point = points[i];
                float distance = Vector3.Distance(referencePoint, point.Location);

                if (distance < shortestDistance)
                {
                    shortestDistance = distance;
                    nearestPoint = point;
                }
            }

            return nearestPoint;
        }
    }
}
