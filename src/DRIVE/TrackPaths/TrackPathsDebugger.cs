/*
 * Gizmo view of one TrackPathDefinition: each redraw outlines its node chain, checkpoints and
 * pacenote icons, and can move a preview camera along a spline. CreateSplineForTrack builds that
 * camera spline from the track's nodes on the biome spline, so the camera moves only after it has
 * been called.
 */
using DRIVE.Pacenotes.Configs;
using DRIVE.Rally.Managers;
using DRIVE.TrackPaths.Configs;
using DRIVE.TrackPaths.Utils;
using DRIVE.Utils;
using GeNa.Core;
using UnityEngine;
using GeNaSpline = GeNa.Core.Spline;

namespace DRIVE.TrackPaths {
    [ExecuteInEditMode]
    public class TrackPathsDebugger : MonoBehaviour {
        [Space(5)]
        [SerializeField] public GeNaSpline currentBiomeSpline;
        [SerializeField] private TrackPathDefinition trackToEdit;
        private TrackPathDefinition prevTrackToEdit;
        [Space(5)]
        public FenceExtensionSetup[] fenceSetups;
        public FenceOrderedExtensionSetup[] fenceOrderedSetups;
        public FenceRandomExtensionSetup[] fenceRandomSetups;

        [SerializeField] private float pacenotesGroupSpacing = 5;
        [SerializeField] private float pacenotesYOffset = 5;
        GameObject trackAssets;
        GeNaSpline debugSpline;
        /// <summary>
        /// Fraction of debugSpline's length where the preview camera sits, from 0 at the start to 1
        /// at the end.
        /// </summary>
        [SerializeField] [Range(0, 1)] float cameraPosition;
        [SerializeField] private Transform debugCamera;

        private void OnDrawGizmos() {
            Gizmos.color = Color.magenta;
            if (currentBiomeSpline == null || trackToEdit == null) {
                return;
            }

            DrawDebugNodes();

            // Example: cameraPosition 0.25 on a 2000-unit spline samples at 500 units; the camera
            // is placed there looking along the spline, and a yellow sphere marks the spot.
            if (debugCamera && debugSpline) {
                GeNaSample sample = debugSpline.GetSampleAtDistance(cameraPosition * debugSpline.Length);
                if (sample is { }) {
                    debugCamera.position = sample.Location;
                    debugCamera.rotation = Quaternion.LookRotation(sample.Forward);
                    Gizmos.color = Color.yellow;
                    Gizmos.DrawSphere(sample.Location, 2);
                }
            }

            DrawDebugCheckpoints();
            DrawDebugPacenotes();
        }

        private void GetTrackLength() {
        }

        void DrawDebugNodes() {
            // Draws a line from each node, raised one unit, to the next. The start gets a large
            // green cube, middle nodes small cyan cubes and the final node a large red cube. Fewer
            // than two nodes draws nothing.
            for (int i = 0; i < trackToEdit.nodes.Count - 1; i++) {
                var startNode = trackToEdit.nodes[i];
                var endNode = trackToEdit.nodes[i + 1];
                Gizmos.color = Color.blue;

                var nodePos = startNode.position + Vector3.up;
                Gizmos.DrawLine(nodePos, endNode.position);
                if (i == 0) {
                    Gizmos.color = Color.green;
                    Gizmos.DrawCube(nodePos, Vector3.one * 10);
                } else {
                    Gizmos.color = Color.cyan;
                    Gizmos.DrawCube(nodePos, Vector3.one);
                }

                if (i == trackToEdit.nodes.Count - 2) {
                    Gizmos.color = Color.red;
                    Gizmos.DrawCube(endNode.position, Vector3.one * 10);
                }
            }
        }

        void DrawDebugCheckpoints() {
            var size = new Vector3(20, 10, 2);
            for (int i = 0; i < trackToEdit.checkpoints.Count; i++) {
                var checkpoint = trackToEdit.checkpoints[i];
                // The gizmo matrix puts each checkpoint in its own space. The 20 by 10 by 2 box
                // therefore lies across the road facing the checkpoint's forward, lifted 2 units,
                // with the arrow mesh drawn on it.
                Gizmos.matrix = Matrix4x4.TRS(checkpoint.position, Quaternion.LookRotation(checkpoint.forward), Vector3.one);
                Gizmos.color = new Color(0, 1f, 0f, 0.9f);
                Gizmos.DrawCube(Vector3.up * 2, size);
                Gizmos.DrawMesh(arrow, Vector3.up * 2, Quaternion.identity, Vector3.one);
            }
        }

        void DrawDebugPacenotes() {
            for (int i = 0; i < trackToEdit.pacenotes.Count; i++) {
                var pacenote = trackToEdit.pacenotes[i];
                if (pacenote.pacenoteTypeDefinition.Count > 0) {
                    Vector3 _position = pacenote.position;
                    // Centres the icon row on the pacenote. With 3 types and spacing 5, x starts
                    // 7.5 to the left, and each step adds 5 before drawing, giving offsets -2.5,
                    // 2.5 and 7.5.
                    _position.x -= pacenotesGroupSpacing * pacenote.pacenoteTypeDefinition.Count / 2;
                    _position.y += pacenotesYOffset;
                    foreach (var p in pacenote.pacenoteTypeDefinition) {
                        _position.x += pacenotesGroupSpacing;
                        // The icon is found by its asset name plus .png, which Gizmos.DrawIcon
                        // resolves from the project's Gizmos folder.
                        Gizmos.DrawIcon(_position, p.icon.name + ".png");
                    }
                }
            }
        }

        /// <summary>
        /// Mesh drawn on each checkpoint gate to show its direction.
        /// </summary>
        [SerializeField] private Mesh arrow;

        public void CreateTrackAssets() {
        }

        public GeNaSpline CreateSplineForTrack() {
            GameObject debugSplineGameObject = new GameObject("Spline GameObject");

            GeNaSpline roadSpline = debugSplineGameObject.AddComponent<GeNaSpline>();
            debugSplineGameObject.AddComponent<SplineFlipper>();

            // Each call creates a new spline GameObject. Smoothing stays off while nodes and
            // curves are added and is applied once by Smooth at the end.
            roadSpline.AutoSmooth = false;

            GeNaNode prevNode = null;
            for (int i = 0; i < trackToEdit.nodes.Count; i++) {
                // Each track node is looked up by its GeNa id on the biome spline and linked to
                // the previous one with a curve, keeping the definition's order.
                GeNaNode currNode = currentBiomeSpline.GetNode(trackToEdit.nodes[i].genaNodeId);
                roadSpline.AddNode(currNode);
                if (prevNode is { }) {
                    roadSpline.AddCurve(prevNode, currNode, true);
                }

                prevNode = currNode;
            }

            roadSpline.Smooth();
            // Stored so OnDrawGizmos can move the preview camera along it.
            debugSpline = roadSpline;
            return roadSpline;
        }
    }
}
