/*
 * The level tools are tested by building small GameObject hierarchies, setting each tool's private
 * fields by name with EditorStandIn.SetField, then calling the tool's action directly and checking
 * the resulting transforms, terrain heights or meshes. The GeNa decorators run through Perform,
 * and the task it returns is discarded with Forget. The assertions that follow straight after
 * therefore need Perform to have finished by the time it returns. Terrain builds a heightmap with
 * a few chosen samples, and Heights reads the same 33×33 block back. Junction builds a star of
 * roads for RoadSplineSmoother.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.GeNaCustomDecorators;
using GeNa.Core;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Tools
{
    /// <summary>
    /// The level designer's other tools: the roadblock decorators, the road cross sections, the
    /// terrain tools, the junction smoother and the vertex colouring.
    /// </summary>
    public class LevelToolsTests : EngineTest
    {
        private static GameObject Child(GameObject parent, string name, Vector3 localPosition = default)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            // The local position is set after parenting with worldPositionStays false, so the
            // given offset is relative to the parent.
            child.transform.localPosition = localPosition;
            return child;
        }

        [Fact]
        public void OneChildOfKeepsOneActiveChildPickedByTheWeightsSetInTheEditor()
        {
            EditorStandIn.EnterEditMode();
            var roadblock = new GameObject("Roadblock", typeof(Roadblock));
            var barrier = Child(roadblock, "Barrier");
            var cones = Child(roadblock, "Cones");
            var tractor = Child(roadblock, "Tractor");
            // The tractor is inactive, so it is left out when the weight list is rebuilt from the
            // active children.
            tractor.SetActive(false);
            var decorator = roadblock.AddComponent<GeNaOneChildOfCustomDecorator>();
            // The designer gives the barrier no weight; the list is then rebuilt from the active
            // children, the new ones at weight 1.
            EditorStandIn.SetField(decorator, "children", new List<GeNaOneChildOfCustomDecorator.Child>
            {
                new GeNaOneChildOfCustomDecorator.Child { transform = barrier.transform, weight = 0f },
            });

            // The loop runs five times because only the cones carry a non-zero weight, so every
            // run must pick them.
            for (var i = 0; i < 5; i++)
            {
                // The barrier is switched back on each round so the decorator faces the same
                // choice again.
                barrier.SetActive(true);
                decorator.Perform().Forget();

                Assert.False(barrier.activeSelf);
                Assert.True(cones.activeSelf);
                Assert.False(tractor.activeSelf);
            }
        }

        [Fact]
        public void TheChanceDecoratorKeepsAboutItsShareOfObjects()
        {
            // There are 200 objects, each with chanceToSpawn 30.
            var cones = Enumerable.Range(0, 200).Select(i =>
            {
                var chance = new GameObject("Cone").AddComponent<GeNaChanceCustomDecorator>();
                EditorStandIn.SetField(chance, "chanceToSpawn", 30);
                return chance;
            }).ToList();

            cones.ForEach(c => c.Perform().Forget());

            // At 30% of 200 the expected count is 60, with a standard deviation of about 6.5. The
            // 40 to 80 range is roughly three deviations either side.
            Assert.InRange(cones.Count(c => c.gameObject.activeSelf), 40, 80);
        }

        [Fact]
        public void SnappingDecoratorsPutTheRoadblocksPartsOnTheGround()
        {
            var roadblock = new GameObject("Roadblock", typeof(Roadblock));
            roadblock.transform.position = new Vector3(100, 0, 50);
            // The sign starts 1.5 m above the roadblock, so any snapping to the ground shows as a
            // change in height.
            var sign = Child(roadblock, "Sign", new Vector3(0, 1.5f, 0));
            var snapping = sign.AddComponent<GeNaSnappingCustomDecorator>();
            EditorStandIn.SetField(snapping, "snapToGround", true);
            EditorStandIn.SetField(snapping, "conformToSlope", true);
            var cones = Child(roadblock, "Cones", new Vector3(0, 1.5f, 0));
            var transform = cones.AddComponent<GeNaTransformCustomDecorator>();
            EditorStandIn.SetField(transform, "snapToGround", true);
            // The position ranges are local offsets: x from -1 to 1 and z from 2 to 3.
            EditorStandIn.SetField(transform, "randomPosition", true);
            EditorStandIn.SetField(transform, "positionXRange", new Vector2(-1, 1));
            EditorStandIn.SetField(transform, "positionZRange", new Vector2(2, 3));
            EditorStandIn.SetField(transform, "randomRotation", true);
            EditorStandIn.SetField(transform, "rotationYRange", new Vector2(10, 20));

            snapping.Perform().Forget();
            transform.Perform().Forget();

            // No ground is hit here: the ground's height is 0.
            Assert.Equal(new Vector3(100, 0, 50), sign.transform.position);
            // A dot product above 0.999 keeps the sign's up within about 2.6° of world up, which
            // is flat ground.
            Assert.True(Vector3.Dot(Vector3.up, sign.transform.up) > 0.999f, sign.transform.up.ToString());
            Assert.Equal(0f, cones.transform.position.y);
            Assert.InRange(cones.transform.localPosition.x, -1f, 1f);
            Assert.InRange(cones.transform.localPosition.z, 2f, 3f);
            // The random yaw must stay within the 10° to 20° range set above.
            Assert.InRange(cones.transform.localEulerAngles.y, 10f, 20f);
        }

        [Fact]
        public void TheRoadCrossSectionsGiveGeNaTheirProfilesAcrossTheRoad()
        {
            foreach (var section in new RoadCrossSectionOverride[]
                     {
                         ScriptableObject.CreateInstance<RoadCrossSectionAsphalt>(),
                         ScriptableObject.CreateInstance<PavementCrossSection>(),
                     }.Select(o => o.GetRoadCrossSection()))
            {
                // Points and normals are paired by index, so the two arrays must be the same
                // length.
                Assert.Equal(section.Points.Length, section.Normals.Length);
                // From the left edge, sunk below the ground, to the right.
                Assert.Equal(new Vector2(-0.5f, -0.01f), section.Points[0]);
                // The points must already be sorted by x, running from left to right across the
                // road.
                Assert.Equal(section.Points.OrderBy(p => p.x), section.Points);
                Assert.All(section.Normals, n => Assert.InRange(n.magnitude, 0.999f, 1.001f));
                // At least one point must rise above 0.02, so the profile is not flat.
                Assert.True(section.Points.Max(p => p.y) > 0.02f);
            }

            var asphalt = ScriptableObject.CreateInstance<RoadCrossSectionAsphalt>().GetRoadCrossSection();
            // The asphalt profile is symmetric. Mirroring x and reversing the order must give the
            // same list, so the first point (-0.5, -0.01) must match a last point at (0.5, -0.01).
            Assert.Equal(asphalt.Points.Select(p => new Vector2(-p.x, p.y)).Reverse(), asphalt.Points);
            Assert.Equal(asphalt.Normals.Select(n => new Vector2(-n.x, n.y)).Reverse(), asphalt.Normals);
        }

        /// <summary>
        /// The tuples are given as (row y, column x), matching the [y, x] indexing of the array
        /// GetHeights returns.
        /// </summary>
        private static Terrain Terrain(params (int y, int x, float height)[] samples)
        {
            var terrain = new GameObject("Terrain").AddComponent<Terrain>();
            terrain.terrainData = new TerrainData();
            var heights = terrain.terrainData.GetHeights(0, 0, 33, 33);
            foreach (var (y, x, height) in samples) heights[y, x] = height;
            terrain.terrainData.SetHeights(0, 0, heights);
            return terrain;
        }

        private static float[,] Heights(Terrain terrain) => terrain.terrainData.GetHeights(0, 0, 33, 33);

        [Fact]
        public void TheTerrainBlurSpreadsASpikeOverItsRadius()
        {
            // A single spike of 0.9 sits in the middle of the flat 33×33 grid.
            var terrain = Terrain((16, 16, 0.9f));
            var blur = new GameObject("Blur").AddComponent<TerrainGaussianBlur>();
            blur.terrain = terrain;
            blur.radius = 2;

            blur.BlurTerrain();

            var heights = Heights(terrain);
            Assert.InRange(heights[16, 16], 0.01f, 0.1f);
            // The height must fall off steadily with distance from the spike within the radius.
            Assert.True(heights[16, 16] > heights[16, 17] && heights[16, 17] > heights[16, 18] && heights[16, 18] > 0f);
            // The blur is symmetric, so two cells to the right equals two cells up.
            Assert.Equal(heights[16, 18], heights[14, 16], 5);
            // A cell ten columns away lies beyond the radius of 2 and stays at zero.
            Assert.Equal(0f, heights[16, 26]);
            Assert.Equal(0f, heights[0, 0]);
            // The heights still sum to 0.9, so the blur spreads the spike without losing any of
            // it.
            Assert.Equal(0.9f, heights.Cast<float>().Sum(), 3);
        }

        [Fact]
        public void TheHeightToolRescalesForTheNewTerrainHeightAndRestores()
        {
            var terrain = Terrain((5, 5, 0.1f), (10, 20, 0.2f));
            var tool = new GameObject("HeightAdjust").AddComponent<TerrainHeightAdjust>();
            tool.terrain = terrain;

            // From 2048 m to 512 m: a height keeps its metres at four times the share.
            tool.AdjustHeight();

            // 0.1 × 4 = 0.4 and 0.2 × 4 = 0.8.
            Assert.Equal(0.4f, Heights(terrain)[5, 5], 5);
            Assert.Equal(0.8f, Heights(terrain)[10, 20], 5);

            tool.RestorePreviousTerrain();

            Assert.Equal(0.1f, Heights(terrain)[5, 5], 5);
            Assert.Equal(0.2f, Heights(terrain)[10, 20], 5);
        }

        [Fact]
        public void TheHeightToolScalesTheHeightsItFirstReadUntilCleanedUp()
        {
            var terrain = Terrain((5, 5, 0.01f));
            var tool = new GameObject("HeightAdjust").AddComponent<TerrainHeightAdjust>();
            tool.terrain = terrain;

            tool.AdjustHeight();
            // The second call scales the heights the tool first read, not its own output, so 0.01
            // becomes 0.04 rather than 0.16.
            tool.AdjustHeight();
            Assert.Equal(0.04f, Heights(terrain)[5, 5], 5);

            // Cleaning up forgets the stored heights, so the next call reads 0.04 afresh and
            // scales it to 0.16.
            tool.CleanUpTerrainData();
            tool.AdjustHeight();
            Assert.Equal(0.16f, Heights(terrain)[5, 5], 5);

            tool.RestorePreviousTerrain();
            // Restoring returns to the heights read after the clean-up (0.04), not to the original
            // 0.01.
            Assert.Equal(0.04f, Heights(terrain)[5, 5], 5);
        }

        /// <summary>A junction at the origin with a road out to each given point and on.</summary>
        private static (Spline spline, GeNaNode junction) Junction(params Vector3[] neighbours)
        {
            // The Spline is fetched from the same object after adding the smoother, so this relies
            // on the smoother bringing a Spline with it.
            var spline = new GameObject("Roads").AddComponent<RoadSplineSmoother>().GetComponent<Spline>();
            var junction = spline.CreateNewNode(Vector3.zero);
            foreach (var position in neighbours)
            {
                var neighbour = spline.CreateNewNode(position);
                spline.AddCurve(junction, neighbour);
                // Each road carries on past its neighbour to position × 3 plus 6 up. For example,
                // (0, 5, 20) leads on to (0, 21, 60).
                spline.AddCurve(neighbour, spline.CreateNewNode(position * 3 + Vector3.up * 6));
            }
            return (spline, junction);
        }

        [Fact]
        public void TheSmootherLevelsTheRoadsMeetingAtAJunction()
        {
            var (spline, junction) = Junction(new Vector3(0, 5, 20), new Vector3(20, 4, 0), new Vector3(-20, 6, 0));

            spline.GetComponent<RoadSplineSmoother>().SmoothIntersectionNode();

            // The curves leaving the junction start there, so their end nodes are its neighbours.
            var neighbours = spline.GetConnectedCurves(junction).Select(c => c.EndNode).ToList();
            // The neighbours at heights 5, 4 and 6 are all brought down to the junction's height
            // of 0.
            Assert.All(neighbours, n => Assert.Equal(0f, n.Position.y));
            Assert.All(spline.Curves, c => Assert.Equal(0f, c.StartTangent.y));
            Assert.All(spline.GetConnectedCurves(junction), c => Assert.Equal(0f, c.EndTangent.y));
            // The roads go on climbing beyond the junction's neighbours.
            Assert.All(spline.Curves.Except(spline.GetConnectedCurves(junction)), c => Assert.True(c.EndNode.Position.y > 6f));
        }

        [Fact]
        public void TheSmootherReportsAJunctionWhoseNeighbourGoesNowhere()
        {
            var (spline, junction) = Junction(new Vector3(0, 5, 20), new Vector3(20, 4, 0));
            var deadEnd = spline.CreateNewNode(new Vector3(-20, 6, 0));
            // This third road ends at its neighbour with no curve beyond it.
            spline.AddCurve(junction, deadEnd);
            var errors = new List<string>();
            Application.LogCallback onLog = (message, _, type) => { if (type == LogType.Error) errors.Add(message); };
            Application.logMessageReceived += onLog;

            try
            {
                spline.GetComponent<RoadSplineSmoother>().SmoothIntersectionNode();
            }
            finally
            {
                // The handler is removed in finally so it never outlives the test, even if the
                // smoother throws.
                Application.logMessageReceived -= onLog;
            }

            // Exactly one error is expected, and it names the junction's ID.
            Assert.Equal(new[] { $"Check if node {junction.ID} is properly setup intersection!" }, errors);
            // The dead-end neighbour was created at y = 6 and is still brought down to 0.
            Assert.Equal(0f, deadEnd.Position.y);
        }

        [Fact]
        public void VertexColouringTintsEachChildsOwnMesh()
        {
            var shared = new Mesh { vertices = new[] { Vector3.zero, Vector3.up, Vector3.right, Vector3.one } };
            var rock = new GameObject("Rocks");
            // Both children share one four-vertex mesh.
            foreach (var name in new[] { "Rock1", "Rock2" }) Child(rock, name).AddComponent<MeshFilter>().sharedMesh = shared;
            var tool = rock.AddComponent<MeshVertexColor>();
            tool.color = new Color(1f, 0.5f, 0f, 1f);

            tool.ChangeColor();

            foreach (var filter in rock.GetComponentsInChildren<MeshFilter>())
            {
                // Each child must end up with its own mesh copy rather than the shared one.
                Assert.NotSame(shared, filter.sharedMesh);
                // All four vertices carry the chosen colour, converted to Color32.
                Assert.Equal(Enumerable.Repeat((Color32)tool.color, 4), filter.sharedMesh.colors32);
            }
            // The shared mesh itself is left without colours.
            Assert.Empty(shared.colors32);
        }
    }
}
