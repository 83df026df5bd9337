// Stand-in for GeNa's GeNa.Core.GeNaNode: a spline node, an id and a position.
using UnityEngine;

namespace GeNa.Core
{
    public partial class GeNaNode
    {
        public GeNaNode(uint id, Vector3 position)
        {
            ID = id;
            Position = position;
        }

        public uint ID { get; }

        public Vector3 Position { get; set; }
    }
}
