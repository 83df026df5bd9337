// Stand-in for GeNa's GeNa.Core.Spline: a network of nodes joined by cubic Bezier curves, with
// real lengths and samples along them, Catmull-Rom style smoothing, and its extension list.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GeNa.Core
{
    public partial class Spline : MonoBehaviour
    {
        private List<GeNaNode> nodes = new List<GeNaNode>();
        private List<GeNaCurve> curves = new List<GeNaCurve>();
        private uint nextNodeId = 1;

        /// <summary>The spline's own node list (changing it changes the spline).</summary>
        public List<GeNaNode> Nodes => nodes;

        /// <summary>The spline's own curve list, in the order the curves were added.</summary>
        public List<GeNaCurve> Curves => curves;

        /// <summary>When set, adding a curve re-smooths the tangents at its two nodes.</summary>
        public bool AutoSmooth { get; set; } = true;

        public List<ExtensionEntry> Extensions { get; set; } = new List<ExtensionEntry>();

        /// <summary>The length of all curves together.</summary>
        public float Length => curves.Sum(c => c.Length);

        /// <summary>The node with this id, or null.</summary>
        public GeNaNode GetNode(uint id) => nodes.FirstOrDefault(n => n.ID == id);

        /// <summary>The curves that start or end at the node.</summary>
        public List<GeNaCurve> GetConnectedCurves(GeNaNode node) => curves.Where(c => c.StartNode == node || c.EndNode == node).ToList();

        /// <summary>The curves that start or end at the node.</summary>
        public List<GeNaCurve> GetCurves(GeNaNode node) => GetConnectedCurves(node);

        /// <summary>The tangent at the node of each curve that meets it, in curve order.</summary>
        public List<Vector3> GetConnectedTangents(GeNaNode node) => GetConnectedCurves(node).Select(c => c.TangentAt(node)).ToList();

        /// <summary>
        /// The point at this distance along the curves taken one after another in list order
        /// (clamped to the spline); null when the spline has no curve.
        /// </summary>
        public GeNaSample GetSampleAtDistance(float distance)
        {
            if (curves.Count == 0) return null;
            var remaining = Mathf.Max(0f, distance);
            foreach (var curve in curves)
            {
                var length = curve.Length;
                if (remaining <= length) return curve.GetSampleAtDistance(remaining);
                remaining -= length;
            }
            var last = curves[curves.Count - 1];
            return last.GetSampleAtDistance(last.Length);
        }

        /// <summary>Makes a node at this position with a new id and adds it.</summary>
        public GeNaNode CreateNewNode(Vector3 position)
        {
            var node = new GeNaNode(nextNodeId++, position);
            nodes.Add(node);
            return node;
        }

        /// <summary>Adds an existing node (it keeps its id) unless it is already on the spline.</summary>
        public void AddNode(GeNaNode node)
        {
            if (node == null || nodes.Contains(node)) return;
            nodes.Add(node);
            if (node.ID >= nextNodeId) nextNodeId = node.ID + 1;
        }

        /// <summary>
        /// Joins two nodes with a new curve (adding the nodes to the spline if they are not on it
        /// yet). With checkDuplicates, a curve that already joins the two nodes, either way, is
        /// returned instead of adding a second one.
        /// </summary>
        public GeNaCurve AddCurve(GeNaNode startNode, GeNaNode endNode, bool checkDuplicates = false)
        {
            if (checkDuplicates)
            {
                var existing = curves.FirstOrDefault(c => (c.StartNode == startNode && c.EndNode == endNode)
                                                          || (c.StartNode == endNode && c.EndNode == startNode));
                if (existing != null) return existing;
            }
            AddNode(startNode);
            AddNode(endNode);
            var curve = new GeNaCurve(startNode, endNode);
            curves.Add(curve);
            if (AutoSmooth)
            {
                SmoothAt(startNode);
                SmoothAt(endNode);
            }
            return curve;
        }

        public void RemoveAllNodes()
        {
            curves.Clear();
            nodes.Clear();
        }

        /// <summary>Sets every curve's tangents from the nodes around it (see SmoothAt).</summary>
        public void Smooth()
        {
            foreach (var node in nodes) SmoothAt(node);
        }

        /// <summary>Adds the extension to the extension list and attaches it to this spline.</summary>
        public ExtensionEntry AddExtension(GeNaSplineExtension extension)
        {
            Extensions ??= new List<ExtensionEntry>();
            var entry = new ExtensionEntry { Extension = extension };
            Extensions.Add(entry);
            if (extension != null)
            {
                extension.Spline = this;
                extension.OnAttach(this);
            }
            return entry;
        }

        /// <summary>
        /// Catmull-Rom tangents at one node for every curve meeting it. Where exactly two curves
        /// meet, the road runs through the node: a curve's tangent there is one sixth of the
        /// vector from the far node of the other curve to its own far node, so both curves leave
        /// the node in the same direction. At an end node or a junction of three or more curves,
        /// the tangent is a third of the curve's own chord, pointing along it.
        /// </summary>
        private void SmoothAt(GeNaNode node)
        {
            var meeting = GetConnectedCurves(node);
            foreach (var curve in meeting)
            {
                var ownFar = curve.StartNode == node ? curve.EndNode : curve.StartNode;
                Vector3 tangent;
                if (meeting.Count == 2)
                {
                    var other = meeting[0] == curve ? meeting[1] : meeting[0];
                    var otherFar = other.StartNode == node ? other.EndNode : other.StartNode;
                    // Along the curve's own direction: from its start side to its end side.
                    tangent = curve.StartNode == node
                        ? (ownFar.Position - otherFar.Position) / 6f
                        : (otherFar.Position - ownFar.Position) / 6f;
                }
                else
                {
                    tangent = (curve.EndNode.Position - curve.StartNode.Position) / 3f;
                }

                if (curve.StartNode == node) curve.StartTangent = tangent;
                else curve.EndTangent = tangent;
            }
        }
    }
}
