/*
 * Builds the drivable route for a track definition on the road spline. Init first samples evenly
 * spaced waypoints along the curves between consecutive track nodes. It then places the start
 * spawn point from the first two waypoints, and finally blocks side roads at junctions with
 * roadblock prefabs and runs their decorators. The spline comes lazily from a TrackPathHelper
 * found in the scene. At runtime WayPoints is the reference line: GetOffroadDistance finds the
 * waypoint nearest the car around the current checkpoint, and GetWayPoint returns one by index.
 */
using System.Collections.Generic;
using System.Linq;
using DRIVE.GeNaCustomDecorators;
using DRIVE.Rally.Managers;
using DRIVE.TrackPaths.Configs;
using DRIVE.TrackPaths.Utils;
using DRIVE.Utils;
using Cysharp.Threading.Tasks;
using GeNa.Core;
using UnityEngine;
using GeNaSpline = GeNa.Core.Spline;

namespace DRIVE.TrackPaths {
    public class TrackPathController : MonoBehaviour {
        private TrackPathHelper trackPathHelper;

        public Transform SpawnPoint { get; private set; }

        public TrackPathDefinition currentTrackPath;

        /// <summary>
        /// Fallback that Init and SpawnRoadblocks use when they receive a null definition.
        /// </summary>
        public TrackPathDefinition debugTrackPath;
        /// <summary>
        /// Parent for the spawn point and the roadblocks; SpawnStartPoint deletes every child of
        /// it.
        /// </summary>
        [SerializeField] private Transform otherObjectsContainer;
        [SerializeField] private GeNaSpawner roadblockSpawner;
        public Transform roadblockPrefab;
        public SpawnPoint spawnPointPrefab;

        public GeNaSpline CurrentBiomeSpline {
            get {
                // The helper is looked up once with a scene-wide search and then cached, so the
                // getter needs a TrackPathHelper present in the scene.
                if (trackPathHelper == null) {
                    trackPathHelper = FindObjectOfType<TrackPathHelper>();
                }

                return trackPathHelper.GetRoadSpline();
            }
        }

        public List<WayPoint> WayPoints;
        /// <summary>
        /// Spacing between waypoints along each curve, in world units.
        /// </summary>
        float waypointDistance = 5;

        public void Init(TrackPathDefinition definition) {
            // Order matters here. SpawnStartPoint reads WayPoints[0] and [1], so the waypoints
            // must exist first. It also clears otherObjectsContainer, so roadblocks parented there
            // must be spawned after it. SpawnRoadblocks is async void, so Init returns before the
            // roadblock decorators have run.
            currentTrackPath = definition != null ? definition : debugTrackPath;
            WayPoints = SpawnWayPoints(currentTrackPath);
            SpawnPoint = SpawnStartPoint(currentTrackPath);
            SpawnRoadblocks(currentTrackPath);
        }

        public async void SpawnRoadblocks(TrackPathDefinition trackPath) {
            if (trackPath == null) {
                trackPath = debugTrackPath;
            }

            // Removes every Roadblock in the scene, not only those placed by this controller;
            // Destroy is deferred and meant for play mode, while edit mode needs DestroyImmediate.
            var prevRoadblocks = FindObjectsOfType<Roadblock>();
            for (var i = prevRoadblocks.Length - 1; i >= 0; i--) {
                var r = prevRoadblocks[i];
                var t = r.transform;
                if (Application.isPlaying) {
                    Destroy(t.gameObject);
                } else {
                    DestroyImmediate(t.gameObject);
                }
            }

            for (int i = 0; i < trackPath.nodes.Count; i++) {
                var currGenaNode = CurrentBiomeSpline.GetNode(trackPath.nodes[i].genaNodeId);
                var conenctedCurves = CurrentBiomeSpline.GetConnectedCurves(currGenaNode);
                // Only junctions get roadblocks: nodes with more than two connected curves,
                // leaving out the first two nodes and the last node of the route. Example: with 8
                // nodes only indices 2 to 6 are checked.
                if (conenctedCurves.Count > 2 && i > 1 && i < trackPath.nodes.Count - 1) {
                    var currNode = CurrentBiomeSpline.GetNode(trackPath.nodes[i].genaNodeId);
                    if (currNode is { }) {
                        var currCurveSpline = CurrentBiomeSpline;
                        // Keeps only neighbours that are not route nodes, so the route's own roads
                        // stay open. At a three-way junction where two neighbours lie on the
                        // route, exactly one roadblock is placed.
                        var connections = TrackPathUtils.GetConnections(ref currCurveSpline, currNode.ID, currNode.ID)
                            .Where(node => {
                                return trackPath.nodes.FirstOrDefault(n => n.genaNodeId == node.ID) == null;
                            }).ToList();

                        SpawnRoadblock(currNode, connections);
                    }
                }
            }

            // Everything after this yield runs at the LastPostLateUpdate point of the player loop,
            // after Init has already returned to its caller.
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            // Decorators are gathered from all roadblocks, inactive children included, in
            // ascending GetPriority order. The query is lazy, so each of the two uses below
            // repeats the scene search.
            var dec = FindObjectsOfType<Roadblock>().SelectMany(r => r.GetComponentsInChildren<IGeNaCustomDecorator>(true))
                .OrderBy(p => p.GetPriority());

            var snapDec = dec.Where(d => d is GeNaSnappingCustomDecorator).ToList();
            // Non-snapping decorators are started in priority order without waiting for them;
            // snapping ones then run strictly one after another, each awaited before the next
            // starts.
            foreach (var d in dec.Where(d => !(d is GeNaSnappingCustomDecorator)).ToList()) {
                d.Perform();
            }


            foreach (var d in snapDec) {
                await d.Perform();
            }
        }

        private void SpawnRoadblock(GeNaNode currNode, List<GeNaNode> connections) {
            // One roadblock 10 m into each side road, facing along it, so the route through the
            // junction stays open.
            foreach (var connection in connections) {
                var direction = (connection.Position - currNode.Position).normalized;
                Instantiate(roadblockPrefab, currNode.Position + direction * 10f, Quaternion.LookRotation(direction), otherObjectsContainer);
            }
        }

        public Transform SpawnStartPoint(TrackPathDefinition trackPath) {
            // Clears every child of otherObjectsContainer, including roadblocks from an earlier
            // SpawnRoadblocks call, before placing the new spawn point.
            for (var i = otherObjectsContainer.childCount - 1; i >= 0; i--) {
                var t = otherObjectsContainer.GetChild(i);
                if (Application.isPlaying) {
                    Destroy(t.gameObject);
                } else {
                    DestroyImmediate(t.gameObject);
                }
            }

            var spawn = Instantiate(spawnPointPrefab, otherObjectsContainer);
            // Needs at least two waypoints. Waypoints are already raised 0.5, so the spawn point
            // sits 1 unit above the sampled location and faces the second waypoint.
            spawn.transform.position = WayPoints[0].position + Vector3.up * 0.5f;
            spawn.transform.LookAt(WayPoints[1].position + Vector3.up * 0.5f);

            return spawn.transform;
        }

        public List<WayPoint> SpawnWayPoints(TrackPathDefinition trackPath) {
            var wayPoints = new List<WayPoint>();
            // Each call creates a new empty Waypoints object beside this controller; the waypoints
            // themselves are plain data, not children of it.
            var wayPointsContainer = new GameObject("Waypoints");
            wayPointsContainer.transform.parent = transform.parent;
            // Walks consecutive node pairs. The curve between two nodes may be stored in either
            // direction, so the reversed match is tried second.
            for (int i = 0; i < trackPath.nodes.Count - 1; i++) {
                var curve =
                    CurrentBiomeSpline.Curves.FirstOrDefault(c => {
                        return c.StartNode.ID == trackPath.nodes[i].genaNodeId &&
                               c.EndNode.ID == trackPath.nodes[i + 1].genaNodeId;
                    });

                if (curve == null) {
                    curve = CurrentBiomeSpline.Curves.FirstOrDefault(c => {
                        return c.StartNode.ID == trackPath.nodes[i + 1].genaNodeId &&
                               c.EndNode.ID == trackPath.nodes[i].genaNodeId;
                    });
                }

                if (curve == null) {
                    Debug.LogError($"Curve is null!!! {trackPath.nodes[i].genaNodeId} and {trackPath.nodes[i + 1].genaNodeId}");
                }

                // step is the fraction of the curve covered by one waypoint spacing. Example: a
                // 12-unit curve gives step 5/12, so samples fall at 0, 5 and 10 units along it.
                var step = waypointDistance / curve.Length;
                for (var j = 0f; j < 1; j += step) {
                    // Drops samples closer than half a spacing (2.5) to the curve end, because the
                    // next pair's curve begins with its own sample at 0. At 10 of 12 units only 2
                    // remain, so that sample is skipped.
                    if (curve.Length * (1 - j) < waypointDistance * .5f) continue;
                    var currGeNaSpline = CurrentBiomeSpline;
                    var sample = TrackPathUtils.GetSample(ref currGeNaSpline, trackPath.nodes[i].genaNodeId, trackPath.nodes[i + 1].genaNodeId, j);
                    var position = sample.Location + Vector3.up * 0.5f;
                    // Each new waypoint faces from the previous one to itself, and that rotation
                    // is copied back onto the previous waypoint. Every waypoint but the last
                    // therefore ends up facing the next one, and the last keeps the direction it
                    // arrived from.
                    var rotation = wayPoints.Count > 0
                        ? Quaternion.LookRotation(position - wayPoints[^1].position)
                        : Quaternion.Euler(sample.Forward);

                    wayPoints.Add(new WayPoint(position, rotation));

                    if (wayPoints.Count > 1) {
                        wayPoints[^2].rotation = rotation;
                    }
                }
            }

            return wayPoints;
        }

        public KeyValuePair<int, float> GetOffroadDistance(Vector3 carPosition, int currentCheckpoint) {
            var closestRoadIndex = 0;
            var closestRoadDistance = float.PositiveInfinity;

            // Scans a window of ten indices, from four before to five after currentCheckpoint,
            // clipped to the list. Example: currentCheckpoint 2 checks indices 0 to 7. If no index
            // in the window is valid, the result stays index 0 with infinite distance.
            for (int i = currentCheckpoint - 4; i < currentCheckpoint + 6; i++) {
                if (i < 0 || i >= WayPoints.Count) continue;
                var distance = Vector3.Distance(carPosition, WayPoints[i].position);
                if (distance < closestRoadDistance) {
                    closestRoadDistance = distance;
                    closestRoadIndex = i;
                }
            }

            return new KeyValuePair<int, float>(closestRoadIndex, closestRoadDistance);
        }

        public WayPoint GetWayPoint(int waypoint) {
            return WayPoints[waypoint];
        }
    }

    /// <summary>
    /// Serializable so Unity can store it in lists such as WayPoints; the parameterless constructor
    /// leaves both fields at their defaults.
    /// </summary>
    [System.Serializable]
    public class WayPoint {
        public Vector3 position;
        public Quaternion rotation;

        public WayPoint(Vector3 position, Quaternion rotation) {
            this.position = position;
            this.rotation = rotation;
        }

        public WayPoint() { }
    }
}
