/*
 * Searches the biome spline for candidate routes between two nodes and keeps them grouped in
 * allBiomeTrackPaths, replacing or merging the list on each search. It can also detect pacenotes
 * for a chosen TrackPathDefinition, writing them into that definition. In the scene view it draws
 * the node chain and pacenote icons of one path marked showDebug, picked from the TrackPathsFinder
 * found in the scene.
 */
using System.Collections.Generic;
using System.Linq;
using DRIVE.Pacenotes.Configs;
using DRIVE.Rally.Managers;
using DRIVE.TrackPaths.Configs;
using DRIVE.TrackPaths.Utils;
using DRIVE.Utils;
using GeNa.Core;
using Newtonsoft.Json;
using UnityEngine;
using GeNaSpline = GeNa.Core.Spline;

namespace DRIVE.TrackPaths {
    public class TrackPathsFinder : MonoBehaviour {
        [SerializeField]
        public List<TrackPathGroup> allBiomeTrackPaths = new();

        [Header("Track Edit")]
        [SerializeField] private TrackPathDefinition trackToEdit;

        [Header("Debug")]
        [SerializeField] float pacenotesGroupSpacing = 5;
        [SerializeField] float pacenotesYOffset = 5;

        /// <summary>
        /// minDistance and maxTracks go straight to TrackPathUtils.FindAllPaths. In additive mode a
        /// result whose group id already exists has its paths appended to that group, and new ids
        /// become new groups. Nothing checks for paths already present, so repeating a search
        /// appends them again.
        /// </summary>
        public void FindAllPathsForNodes(int startNodeId, int endNodeId, int minDistance = 4000, int maxTracks = 10, bool additive = false) {
            GeNaSpline curSpline = MonoBehaviourSingleton<GameplayManager>.Get.trackPathController.CurrentBiomeSpline;
            var paths = TrackPathUtils.FindAllPaths(ref curSpline, startNodeId, endNodeId, minDistance, maxTracks);
            if (additive) {
                foreach (var path in paths) {
                    var exist = allBiomeTrackPaths.FirstOrDefault(p => p.id == path.id);
                    if (exist == null) {
                        allBiomeTrackPaths.Add(path);
                    } else {
                        exist.paths.AddRange(path.paths);
                    }
                }
            } else {
                allBiomeTrackPaths = paths;
            }
        }

        public void DetectPacenotes() {
            if (trackToEdit == null) {
                Debug.LogError("No track definition to detect pacenotes!");
                return;
            }

            List<GeNa.Core.GeNaNode> path = new List<GeNa.Core.GeNaNode>();
            foreach (var node in trackToEdit.nodes) {
                // Each node is looked up by its GeNa id on the GameplayManager controller's
                // spline, in the definition's order.
                path.Add(MonoBehaviourSingleton<GameplayManager>.Get.trackPathController.CurrentBiomeSpline.GetNode(node.genaNodeId));
            }

            var track = new DRIVE.TrackPaths.Configs.TrackPath(path);
            TrackPathUtils.DetectPacenotes(track);
            // The detected list replaces the definition's pacenotes wholesale.
            trackToEdit.pacenotes = TrackPathUtils.DetectPacenotes(track);
        }

        private void OnDrawGizmos() {
            Gizmos.color = Color.magenta;
            if (MonoBehaviourSingleton<GameplayManager>.Get.trackPathController.CurrentBiomeSpline == null) {
                return;
            }

            TrackPath debugPath = null;



            // Reads the first TrackPathsFinder the scene search returns, which need not be this
            // component when several exist.
            var finderObj = FindObjectOfType<TrackPathsFinder>();
            if (finderObj == null) {
                return;
            }

            // The inner break stops at the first flagged path of a group, but the outer loop
            // continues, so a later group with a flagged path overwrites it. The drawn path is the
            // first flagged one in the last group that has any.
            foreach (var p in finderObj.allBiomeTrackPaths
                         .Select(a => a.paths)) {
                foreach (var pp in p.Where(path => path.showDebug)) {
                    debugPath = pp;
                    break;
                }
            }

            if (debugPath == null) {
                return;
            }

            DrawDebugNodes(debugPath);
            DrawDebugPacenotes(debugPath);
        }

        void DrawDebugNodes(TrackPath trackPath) {
            for (int i = 0; i < trackPath.nodes.Count - 1; i++) {
                GeNaNode startNode = trackPath.nodes[i];
                GeNaNode endNode = trackPath.nodes[i + 1];
                Gizmos.color = Color.blue;

                // Node positions are raised one unit. The start and end get 3-unit cubes, green
                // and red, and the other nodes get unit cubes.
                var nodePos = startNode.Position + Vector3.up;
                Gizmos.DrawLine(nodePos, endNode.Position);
                if (i == 0) {
                    Gizmos.color = Color.green;
                    Gizmos.DrawCube(nodePos, Vector3.one * 3);
                } else {
                    Gizmos.color = Color.cyan;
                    Gizmos.DrawCube(nodePos, Vector3.one);
                }

                if (i == trackPath.nodes.Count - 2) {
                    Gizmos.color = Color.red;
                    Gizmos.DrawCube(endNode.Position, Vector3.one * 3);
                }
            }
        }

        void DrawDebugPacenotes(TrackPath trackPath) {
            for (int i = 0; i < trackPath.pacenotes.Count; i++) {
                var pacenote = trackPath.pacenotes[i];
                if (pacenote.pacenoteTypeDefinition.Count > 0 && pacenote.visible) {
                    Vector3 _position = pacenote.position;
                    // From the third pacenote on, the icon row sits between the previous and the
                    // current pacenote by the path's own pacenoteOffset, so 0.5 puts it halfway.
                    if (i > 1) {
                        _position = Vector3.Lerp(trackPath.pacenotes[i - 1].position, pacenote.position, trackPath.pacenoteOffset);
                    }
                    // Centres the row: 4 types with spacing 5 start 10 to the left, drawing icons
                    // at -5, 0, 5 and 10.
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
