/*
 * Tests the path finder, the spline flipper, the track map renderer and the track debugger against
 * small biomes built inside each test. The path tests join roads at shared end points to make
 * junctions, call FindAllPathsForNodes with a start and an end node id, and read the groups left
 * in allBiomeTrackPaths, comparing routes as comma-joined id lists. The map tests build a hidden
 * TrackMap object and fill its children, then move and scale it before Render, so pivots can be
 * checked in both local and world space. The biome field is set only by the tests that need roads.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.TrackPaths;
using DRIVE.TrackPaths.Configs;
using GeNa.Core;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Tools
{
    /// <summary>The path finder, the spline flipper, the track map and the track debugger.</summary>
    public class TrackPathToolsTests : EngineTest
    {
        /// <summary>
        /// Stays null in tests without roads, hence the null-conditional dispose.
        /// </summary>
        private Biome biome;

        public override void Dispose()
        {
            biome?.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Junction 2 at (0, 0), with a dead end west, and junction 5 at (0, 3000), joined by
        /// three roads: by x -300 (3088 m of chords), by x 800 (3561 m) and by x 2000 (5472 m).
        /// </summary>
        private TrackPathsFinder TwoJunctions()
        {
            biome = new Biome();
            // Node ids follow creation order and shared end points are reused: this road gives
            // nodes 1 and 2, the next adds 3, 4 and 5, and each later road adds two middle nodes,
            // giving routes 2,3,4,5, then 2,6,7,5, then 2,8,9,5.
            biome.Road(-500, 0, 0, 0);
            // Chords of 1044.03, 1000 and 1044.03 m make 3088.06 m; by x 800 they are 1280.62
            // twice plus 1000, 3561.25 m; by x 2000 they are 2236.07 twice plus 1000, 5472.1 m.
            biome.Road(0, 0, -300, 1000, -300, 2000, 0, 3000);
            biome.Road(0, 0, 800, 1000, 800, 2000, 0, 3000);
            biome.Road(0, 0, 2000, 1000, 2000, 2000, 0, 3000);
            return new GameObject("TrackPathsFinder").AddComponent<TrackPathsFinder>();
        }

        /// <summary>
        /// One string per path, in group order, so routes compare as plain text.
        /// </summary>
        private static string[] Routes(TrackPathGroup group) => group.paths.Select(p => string.Join(",", p.nodes.Select(n => n.ID))).ToArray();

        [Fact]
        public void TheFinderGroupsThePathsBetweenTwoJunctionsByLength()
        {
            var finder = TwoJunctions();

            finder.FindAllPathsForNodes(2, 5, 1000);

            // The 3088 and 3561 m paths share the 4000 m group and the 5472 m path sits alone up
            // to 6000 m, with the groups in rising order.
            Assert.Equal(new[] { "Up to: 4000m - Paths: 2", "Up to: 6000m - Paths: 1" }, finder.allBiomeTrackPaths.Select(g => g.PathGroupTitle));
            Assert.Equal(new[] { "2,3,4,5", "2,6,7,5" }, Routes(finder.allBiomeTrackPaths[0]));
            Assert.Equal(new[] { "2,8,9,5" }, Routes(finder.allBiomeTrackPaths[1]));
            var path = finder.allBiomeTrackPaths[0].paths[0];
            Assert.Equal(3088.06f, path.distance, 1);
            // Detected on each path found: these roads bend too gently for a note.
            Assert.Empty(path.pacenotes);
            Assert.Equal(2, path.checkpoints.Count);

            // A cap of two keeps only the two shorter routes, and the 5472 m path is no longer
            // listed.
            finder.FindAllPathsForNodes(2, 5, 1000, maxTracks: 2);
            Assert.Equal(new[] { "2,3,4,5", "2,6,7,5" }, finder.allBiomeTrackPaths.SelectMany(Routes));
        }

        [Fact]
        public void APathCrossesAJunctionAgainButDrivesNoRoadTwice()
        {
            biome = new Biome();
            // Node 1 is at the origin, junction node 2 at z 1000 and node 3 at z 3000.
            biome.Road(0, 0, 0, 1000, 0, 3000);
            // A loop of junctions 4 and 5 back to junction 2, each with a dead end.
            biome.Road(0, 1000, -500, 1500, 500, 1500, 0, 1000);
            biome.Road(-500, 1500, -1000, 1500);
            biome.Road(500, 1500, 1000, 1500);
            var finder = new GameObject("TrackPathsFinder").AddComponent<TrackPathsFinder>();

            // Three routes: straight through, and round the loop each way, which passes node 2
            // twice but drives each road segment once.
            finder.FindAllPathsForNodes(1, 3, 1000);

            // Sorted, because the routes may sit in different length groups.
            Assert.Equal(new[] { "1,2,3", "1,2,4,5,2,3", "1,2,5,4,2,3" }, finder.allBiomeTrackPaths.SelectMany(Routes).OrderBy(r => r));
        }

        [Fact]
        public void AnAdditiveSearchAddsToTheGroupsOfItsLength()
        {
            var finder = TwoJunctions();
            // With 4000 as the third argument, only the 5472 m path is found, and it goes into
            // group 6.
            finder.FindAllPathsForNodes(2, 5, 4000);

            // The additive run keeps group 6 first and appends group 4 after it, without clearing
            // or re-sorting the groups.
            finder.FindAllPathsForNodes(2, 5, 1000, additive: true);

            Assert.Equal(new[] { 6, 4 }, finder.allBiomeTrackPaths.Select(g => g.id));
            // A path found again is added again.
            Assert.Equal(new[] { "2,8,9,5", "2,8,9,5" }, Routes(finder.allBiomeTrackPaths[0]));
            Assert.Equal(new[] { "2,3,4,5", "2,6,7,5" }, Routes(finder.allBiomeTrackPaths[1]));
        }

        [Fact]
        public void FlippingASplineRunsItTheOtherWay()
        {
            EditorStandIn.EnterEditMode();
            var road = new GameObject("Road").AddComponent<Spline>();
            var nodes = new[] { new Vector3(0, 0, 0), new Vector3(0, 5, 300), new Vector3(200, 0, 500), new Vector3(500, 0, 500) }
                .Select(road.CreateNewNode).ToList();
            for (var i = 1; i < nodes.Count; i++) road.AddCurve(nodes[i - 1], nodes[i]);
            var length = road.Length;
            // Eleven samples at tenths of the length, taken before the flip.
            var before = Enumerable.Range(0, 11).Select(i => road.GetSampleAtDistance(length * i / 10f)).ToList();

            road.gameObject.AddComponent<SplineFlipper>().FlipSpline();

            Assert.Equal(length, road.Length, 2);
            Assert.Equal(new Vector3(500, 0, 500), road.Nodes[0].Position);
            // After the flip, sample i lies within 0.1 m of where sample 10 - i was and faces the
            // opposite way, with a dot product below -0.99.
            for (var i = 0; i <= 10; i++)
            {
                var after = road.GetSampleAtDistance(length * i / 10f);
                Assert.True(Vector3.Distance(before[10 - i].Location, after.Location) < 0.1f, $"{after.Location} at {i}/10");
                Assert.True(Vector3.Dot(before[10 - i].Forward, after.Forward) < -0.99f, $"{after.Forward} at {i}/10");
            }
        }

        private static (TrackPathSpriteGenerator map, Transform startPivot, Transform endPivot, Transform start3D, LineRenderer line) TrackMap()
        {
            var go = new GameObject("TrackMap");
            // The object stays inactive until its children exist, so the component does not wake
            // on an empty object.
            go.SetActive(false);
            var map = go.AddComponent<TrackPathSpriteGenerator>();
            Inspector.FillHierarchy(go);
            go.SetActive(true);
            // The map sits away from the world's origin, at a smaller scale.
            go.transform.position = new Vector3(1000, 0, 0);
            go.transform.localScale = Vector3.one * 0.01f;
            // Children are looked up by the names that the filled hierarchy gives them.
            return (map, go.transform.Find("startPointPivot"), go.transform.Find("endPointPivot"), go.transform.Find("startPoint3D"),
                go.transform.Find("lineRenderer").GetComponent<LineRenderer>());
        }

        private static TrackPathDefinition Route(params Vector3[] points)
        {
            var track = ScriptableObject.CreateInstance<TrackPathDefinition>();
            // Each point becomes a node with id i + 1, so ids start at 1, and no biome is
            // involved.
            track.nodes = points.Select((p, i) => new TrackPathNode(new GeNaNode((uint)i + 1, p))).ToList();
            return track;
        }

        [Fact]
        public void TheTrackMapDrawsTheRouteAndPinsItsEnds()
        {
            var (map, startPivot, endPivot, start3D, line) = TrackMap();
            var track = Route(new Vector3(0, 12, 0), new Vector3(0, 0, 400), new Vector3(300, 7, 500), new Vector3(900, 0, 800));

            // Render runs asynchronously, and the engine loop is driven until the task completes,
            // with 5 as the limit.
            var render = map.Render(track);
            Assert.True(EngineLoop.RunUntil(() => render.Status.IsCompleted(), 5));

            Assert.Equal(4, line.positionCount);
            // Heights are not kept: the start at y 12 and the end at y 0 both pin at y 30, while x
            // and z are copied as they are.
            Assert.Equal(new Vector3(0, 30, 0), startPivot.localPosition);
            Assert.Equal(new Vector3(900, 30, 800), endPivot.localPosition);
            Assert.Equal(startPivot.position, start3D.position);
            // In world space that is 1000 + 0.01 × 0 on x and 0.01 × 30 = 0.3 on y.
            Assert.True(Vector3.Distance(new Vector3(1000, 0.3f, 0), start3D.position) < 1e-4f, start3D.position.ToString());
        }

        [Fact]
        public void TheProgressMapDrawsTheDrivenShareOfTheRoute()
        {
            var (map, _, endPivot, _, line) = TrackMap();
            var track = Route(Enumerable.Range(0, 10).Select(i => new Vector3(0, 0, 100 * i)).ToArray());

            // A progress of 0.45 covers 405 m of the 900 m route; the task is not awaited, and the
            // line is read straight away.
            map.Render(track, 0.45f).Forget();

            Assert.Equal(4, line.positionCount);
            Assert.Equal(1, line.sortingOrder);
            Assert.Equal(Vector3.zero, endPivot.localPosition);
        }

        [Fact]
        public void TheDebuggerCameraRidesAlongTheTracksOwnSpline()
        {
            biome = new Biome();
            // A quarter of the spline is about 350 m along, on the first straight, which ends at z
            // 580.
            var stage = biome.Road(0, 0, 0, 200, 0, 580, 0, 600, 20, 600, 200, 600, 800, 600);
            // A side road from (0, 600) that the track's own spline must leave out.
            biome.Road(0, 600, -300, 600);
            var track = ScriptableObject.CreateInstance<TrackPathDefinition>();
            track.SetNodesFromText(Biome.Ids(stage));
            var camera = new GameObject("DebugCamera").transform;
            var go = new GameObject("TrackPathsDebugger");
            // The fields are set while the object is inactive, so the debugger starts with them in
            // place.
            go.SetActive(false);
            var debugger = go.AddComponent<TrackPathsDebugger>();
            debugger.currentBiomeSpline = biome.Roads;
            EditorStandIn.SetField(debugger, "trackToEdit", track);
            EditorStandIn.SetField(debugger, "debugCamera", camera);
            // cameraPosition is a share of the spline's length: 0.25 here and 1 at the end.
            EditorStandIn.SetField(debugger, "cameraPosition", 0.25f);
            go.SetActive(true);

            var spline = debugger.CreateSplineForTrack();
            // Drawing gizmos is what moves the camera to the set share.
            EditorStandIn.DrawGizmos();

            Assert.Equal(stage.Select(n => n.ID), spline.Nodes.Select(n => n.ID));
            // Seven stage nodes give six curves, one between each pair of neighbours.
            Assert.Equal(stage.Length - 1, spline.Curves.Count);
            // A quarter of the way along: on the first straight, facing north.
            Assert.True(Vector3.Distance(new Vector3(0, 0, spline.Length / 4), camera.position) < 0.01f, camera.position.ToString());
            Assert.True(Vector3.Dot(Vector3.forward, camera.forward) > 0.999f, camera.forward.ToString());

            EditorStandIn.SetField(debugger, "cameraPosition", 1f);
            EditorStandIn.DrawGizmos();

            // At 1 the camera sits on the last node, facing east along the final leg.
            Assert.True(Vector3.Distance(new Vector3(800, 0, 600), camera.position) < 0.01f, camera.position.ToString());
            Assert.True(Vector3.Dot(Vector3.right, camera.forward) > 0.999f, camera.forward.ToString());
        }
    }
}
