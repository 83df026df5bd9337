/*
 * Scene tool for editing one TrackPathDefinition. DetectPacenotes resolves the definition's nodes
 * on the biome spline, reached through the GameplayManager singleton, and writes the detected
 * pacenotes back into the definition. OnDrawGizmos outlines the node chain, but only when that
 * singleton's controller has a spline and a track is assigned.
 */
using System.Collections.Generic;
using DRIVE.Pacenotes.Configs;
using DRIVE.Rally.Managers;
using DRIVE.TrackPaths.Configs;
using DRIVE.TrackPaths.Utils;
using DRIVE.Utils;
using GeNa.Core;
using Sirenix.Utilities;
using UnityEngine;


namespace DRIVE.TrackPaths {
    public class TrackPathsEditor : MonoBehaviour {
        [Header("Track Edit")]
        [SerializeField] private TrackPathDefinition trackToEdit;

        [Header("Debug")]
        [SerializeField] float pacenotesGroupSpacing = 5;
        [SerializeField] float pacenotesYOffset = 5;
        /// <summary>
        /// Where a pacenote's icons sit between the previous pacenote and the current one: 1 puts
        /// them at the current one, 0 at the previous one.
        /// </summary>
        [SerializeField] [Range(0f, 1f)] private float pacenoteOffset = 1;

        public void DetectPacenotes() {
            if (trackToEdit == null) {
                Debug.LogError("No track definition to detect pacenotes!");
                return;
            }

            List<GeNaNode> path = new List<GeNaNode>();
            foreach (var node in trackToEdit.nodes) {
                // Each node is looked up by its GeNa id on the spline of the GameplayManager's
                // TrackPathController, keeping the definition's node order.
                path.Add(MonoBehaviourSingleton<GameplayManager>.Get.trackPathController.CurrentBiomeSpline.GetNode(node.genaNodeId));
            }

            var track = new TrackPath(path);
            TrackPathUtils.DetectPacenotes(track);
            // The detected list replaces the definition's pacenotes wholesale.
            trackToEdit.pacenotes = TrackPathUtils.DetectPacenotes(track);
        }

        /// <summary>
        /// Sums straight-line distances between consecutive node positions, not lengths along the
        /// curves. Example: nodes at (0,0,0), (3,4,0) and (3,4,10) give 5 + 10 = 15.
        /// </summary>
        private float GetNodesDistance() {
            var dist = 0.0f;
            for (var i = 0; i < trackToEdit.nodes.Count - 1; i++) {
                var n1 = trackToEdit.nodes[i].position;
                var n2 = trackToEdit.nodes[i + 1].position;
                dist += Vector3.Distance(n1, n2);
            }

            return dist;
        }

        private void OnDrawGizmos() {
            Gizmos.color = Color.magenta;
            if (MonoBehaviourSingleton<GameplayManager>.Get.trackPathController.CurrentBiomeSpline == null) {
                return;
            }

            if (trackToEdit == null) {
                return;
            }

            DrawDebugNodes(trackToEdit);
        }

        void DrawDebugNodes(TrackPathDefinition trackPath) {
            for (int i = 0; i < trackPath.nodes.Count - 1; i++) {
                TrackPathNode startNode = trackPath.nodes[i];
                TrackPathNode endNode = trackPath.nodes[i + 1];
                Gizmos.color = Color.blue;

                // Nodes are raised 3 units. The start and end get 3-unit cubes, green and red, and
                // the nodes in between get unit cubes.
                var nodePos = startNode.position + Vector3.up * 3;
                Gizmos.DrawLine(nodePos, endNode.position);
                if (i == 0) {
                    Gizmos.color = Color.green;
                    Gizmos.DrawCube(nodePos, Vector3.one * 3);
                } else {
                    Gizmos.color = Color.cyan;
                    Gizmos.DrawCube(nodePos, Vector3.one);
                }

                if (i == trackPath.nodes.Count - 2) {
                    Gizmos.color = Color.red;
                    Gizmos.DrawCube(endNode.position, Vector3.one * 3);
                }
            }
        }

        void DrawDebugPacenotes(TrackPathDefinition trackPath) {
            for (int i = 0; i < trackPath.pacenotes.Count; i++) {
                var pacenote = trackPath.pacenotes[i];
                if (pacenote.pacenoteTypeDefinition.Count > 0 && pacenote.visible) {
                    Vector3 _position = pacenote.position;
                    if (i > 1) {
                        // From the third pacenote on, the icon row moves toward the previous
                        // pacenote by pacenoteOffset, so 0.5 puts it halfway; the first two always
                        // sit at their own positions.
                        _position = Vector3.Lerp(trackPath.pacenotes[i - 1].position, pacenote.position, pacenoteOffset);
                    }
                    // Centres the row: 2 types with spacing 5 start 5 to the left, giving icons at
                    // 0 and 5.
                    _position.x -= pacenotesGroupSpacing * pacenote.pacenoteTypeDefinition.Count / 2;
                    _position.y += pacenotesYOffset;
                    foreach (var p in pacenote.pacenoteTypeDefinition) {
                        _position.x += pacenotesGroupSpacing;
                        Gizmos.DrawIcon(_position, p.icon.name + ".png");
                    }
                }
            }
        }
    }
}
