/*
 * Snapshot of a spline node's ID and position, taken when the object is constructed.
 */
using System;
using GeNa.Core;
using UnityEngine;

namespace DRIVE.TrackPaths.Configs
{
    [Serializable]
    public class TrackPathNode
    {
        public uint genaNodeId;
        public Vector3 position;

        public TrackPathNode(GeNaNode geNaNode)
        {
            this.genaNodeId = geNaNode.ID;
            this.position = geNaNode.Position;
        }
    }
}
