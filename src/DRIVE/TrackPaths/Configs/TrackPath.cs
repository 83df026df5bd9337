/*
 * Holds one candidate route as ordered spline nodes plus its length, pacenotes and checkpoints.
 * The constructor stores the nodes, sets pacenoteOffset to 1 and sums distance. It leaves
 * pacenotes and checkpoints unset, so they must hold lists before AddPacenote or AddCheckpoint is
 * called.
 */
using System;
using System.Collections.Generic;
using GeNa.Core;
using UnityEngine;

namespace DRIVE.TrackPaths.Configs
{
    [Serializable]
    public class TrackPath
    {
        /// <summary>
        /// Shows X instead of a count while pacenotes is still null.
        /// </summary>
        public string TrackPathTitle => $"Distance: {distance}m - Nodes: {nodes.Count} - Pacenotes: {(pacenotes == null ? "X" : $"{pacenotes.Count}")}";
        public float distance;

        public List<GeNaNode> nodes;
        public List<TrackPathPacenotes> pacenotes;
        public List<TrackPathCheckpoint> checkpoints;

        [Range(0f, 1f)]
        public float pacenoteOffset;
        
        public bool showDebug;

        public TrackPath(List<GeNaNode> foundNodes)
        {
            this.nodes = foundNodes;
            this.pacenoteOffset = 1;
            this.distance = GetNodesDistance();

        }

        /// <summary>
        /// Sums straight segments between consecutive nodes rather than the curved length, so nodes
        /// at (0,0,0), (3,4,0) and (3,4,12) give 5 + 12 = 17. With zero or one node the loop never
        /// runs and the result is 0.
        /// </summary>
        private float GetNodesDistance()
        {
            float totalDistance = 0;
            for (int i = 0; i < nodes.Count - 1; i++)
            {
                Vector3 start = nodes[i].Position;
                Vector3 end = nodes[i + 1].Position;
                totalDistance += Vector3.Distance(start, end);
            }

            return totalDistance;
        }

        public void AddPacenote(TrackPathPacenotes pacenote)
        {
            this.pacenotes.Add(pacenote);
        }

        public void AddCheckpoint(TrackPathCheckpoint checkpoint)
        {
            this.checkpoints.Add(checkpoint);
        }
        
        void SaveToAsset()
        {
        }
    }
}
