/*
 * These tests build an inactive road object carrying a four-node GeNa spline, give it a fence
 * setup helper, then activate it to open the scene. In edit mode, activation makes the helper
 * attach a single extension to the spline, and the extension lays clones of the setup's pieces as
 * children of the container. Laid reads the pieces' names back in child order.
 * AssertLaidAlongTheRoadAtTheSpacing checks where each piece sits and which way it faces. Outside
 * edit mode, the spline keeps its saved extension list and nothing is laid. Each fence test calls
 * EnterEditMode before the activation that triggers the helper.
 */
using System.Collections.Generic;
using System.Linq;
using DRIVE.TrackPaths;
using GeNa.Core;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Tools
{
    /// <summary>
    /// A fence along a GeNa spline: the setup helper on the spline's object attaches its fence
    /// extension when the scene is opened in the editor, and the extension lays the setup's pieces
    /// along the spline.
    /// </summary>
    public class FenceTests : EngineTest
    {
        /// <summary>
        /// The same spacing is given to every setup and used by the geometry checks, so the two
        /// must agree.
        /// </summary>
        private const float Spacing = 2.5f;

        private readonly GameObject road;
        private readonly Spline spline;
        private readonly Transform container;

        public FenceTests()
        {
            // A bending road of about 83 m, as the designer draws it.
            road = new GameObject("FenceRoad");
            // The road stays inactive so the helper can be added and configured before its
            // activation code runs.
            road.SetActive(false);
            spline = road.AddComponent<Spline>();
            var nodes = new[] { new Vector3(0, 0, 0), new Vector3(0, 1, 30), new Vector3(20, 2, 55), new Vector3(50, 2, 65) }
                .Select(spline.CreateNewNode).ToList();
            // Each node is joined to the next, making one open chain of three curves.
            for (var i = 1; i < nodes.Count; i++) spline.AddCurve(nodes[i - 1], nodes[i]);
            container = new GameObject("Fence").transform;
        }

        /// <summary>
        /// Each name becomes a plain GameObject used as a piece prefab.
        /// </summary>
        private static GameObject[] Pieces(params string[] names) => names.Select(n => new GameObject(n)).ToArray();

        /// <summary>
        /// Transform enumerates its direct children in order. Stripping "(Clone)" turns
        /// instantiated copies back into their prefab names.
        /// </summary>
        private string[] Laid() => container.Cast<Transform>().Select(t => t.name.Replace("(Clone)", "")).ToArray();

        /// <summary>The pieces follow each other along the road, each facing the next.</summary>
        private void AssertLaidAlongTheRoadAtTheSpacing()
        {
            var pieces = container.Cast<Transform>().ToList();
            Assert.Equal(spline.Nodes[0].Position, pieces[0].position);
            // The last piece only has to fall within one spacing of the end node, because the road
            // length is rarely a whole number of spacings.
            Assert.InRange(Vector3.Distance(spline.Nodes[^1].Position, pieces[^1].position), 0f, Spacing);
            // An 83 m road gives a range of 33.2 to 34.2, so only a count of 34 passes.
            Assert.InRange(pieces.Count, spline.Length / Spacing, spline.Length / Spacing + 1);
            for (var i = 1; i < pieces.Count; i++)
            {
                var step = pieces[i].position - pieces[i - 1].position;
                // The straight-line step between neighbours may come out up to 1% short of the
                // spacing, but barely over it.
                Assert.InRange(step.magnitude, Spacing * 0.99f, Spacing * 1.0001f);
                // A dot product above 0.99 keeps each piece's forward within about 8° of the
                // direction to the next piece.
                Assert.True(Vector3.Dot(step.normalized, pieces[i - 1].forward) > 0.99f, $"piece {i - 1} faces {pieces[i - 1].forward}");
            }
        }

        [Fact]
        public void AFenceStartsAndEndsWithItsOwnPiecesAndRepeatsTheOthersBetween()
        {
            EditorStandIn.EnterEditMode();
            var setup = ScriptableObject.CreateInstance<FenceExtensionSetup>();
            setup.spacing = Spacing;
            setup.fencePrefabs = Pieces("Post", "Rail");
            setup.fenceStartPrefab = new GameObject("Start");
            setup.fenceEndPrefab = new GameObject("End");
            var helper = road.AddComponent<FenceSetupHelper>();
            helper.fenceExtensionSetup = setup;
            helper.fenceContainer = container;

            // Activation stands for opening the scene. It runs the helper, which attaches the
            // extension and lays the fence.
            road.SetActive(true);

            var laid = Laid();
            Assert.Equal("Start", laid[0]);
            Assert.Equal("End", laid[^1]);
            // Between the start and end pieces, the names alternate starting from the first
            // prefab: index 0 is Post and index 1 is Rail.
            Assert.Equal(Enumerable.Range(0, laid.Length - 2).Select(i => i % 2 == 0 ? "Post" : "Rail"), laid[1..^1]);
            AssertLaidAlongTheRoadAtTheSpacing();
            // There is exactly one extension, and it holds the very setup object given to the
            // helper.
            var extension = Assert.IsType<FenceExtension>(Assert.Single(spline.Extensions).Extension);
            Assert.Same(setup, extension.fenceSetup);
        }

        [Fact]
        public void AnOrderedFenceLaysItsPiecesInTheirOrderOverAndOver()
        {
            EditorStandIn.EnterEditMode();
            var setup = ScriptableObject.CreateInstance<FenceOrderedExtensionSetup>();
            setup.spacing = Spacing;
            setup.fencePrefabs = Pieces("A", "B", "C");
            var helper = road.AddComponent<FenceOrderedSetupHelper>();
            helper.fenceExtensionSetup = setup;
            helper.fenceContainer = container;

            road.SetActive(true);

            var laid = Laid();
            // The letter at index i % 3 gives the expected piece. For example, the fifth piece (i
            // = 4) must be "B".
            Assert.Equal(Enumerable.Range(0, laid.Length).Select(i => "ABC"[i % 3].ToString()), laid);
            AssertLaidAlongTheRoadAtTheSpacing();
            Assert.IsType<FenceOrderedExtension>(Assert.Single(spline.Extensions).Extension);
        }

        [Fact]
        public void ARandomFenceDrawsEachPieceFromItsSetup()
        {
            EditorStandIn.EnterEditMode();
            var setup = ScriptableObject.CreateInstance<FenceRandomExtensionSetup>();
            setup.spacing = Spacing;
            setup.fencePrefabs = Pieces("A", "B", "C");
            var helper = road.AddComponent<FenceRandomSetupHelper>();
            helper.fenceExtensionSetup = setup;
            helper.fenceContainer = container;

            road.SetActive(true);

            var laid = Laid();
            Assert.All(laid, name => Assert.Contains(name, new[] { "A", "B", "C" }));
            // This relies on the road being long enough that each of the three prefabs is drawn at
            // least once.
            Assert.Equal(3, laid.Distinct().Count());
            AssertLaidAlongTheRoadAtTheSpacing();
            Assert.IsType<FenceRandomExtension>(Assert.Single(spline.Extensions).Extension);
        }

        [Fact]
        public void OpeningTheSceneAgainRebuildsTheOneFence()
        {
            EditorStandIn.EnterEditMode();
            var setup = ScriptableObject.CreateInstance<FenceOrderedExtensionSetup>();
            setup.spacing = Spacing;
            setup.fencePrefabs = Pieces("A");
            var helper = road.AddComponent<FenceOrderedSetupHelper>();
            helper.fenceExtensionSetup = setup;
            helper.fenceContainer = container;
            road.SetActive(true);
            var count = container.childCount;
            var first = container.GetChild(0);

            // Deactivating and reactivating the road opens the scene a second time.
            road.SetActive(false);
            road.SetActive(true);

            // Reopening the scene must not add a second extension alongside the first.
            Assert.Single(spline.Extensions);
            Assert.Equal(count, container.childCount);
            // Unity's == reports destroyed objects as null, so the old pieces were destroyed and
            // replaced rather than added to.
            Assert.True(first == null);
        }

        [Fact]
        public void InPlayTheSplineKeepsTheExtensionsItWasSavedWith()
        {
            // There is no EnterEditMode here, so the scene behaves as in play.
            var saved = ScriptableObject.CreateInstance<FenceOrderedExtension>();
            // This list plays the role of the extensions the spline was saved with.
            spline.Extensions = new List<ExtensionEntry> { new ExtensionEntry { Extension = saved } };
            var helper = road.AddComponent<FenceOrderedSetupHelper>();
            helper.fenceExtensionSetup = ScriptableObject.CreateInstance<FenceOrderedExtensionSetup>();
            helper.fenceExtensionSetup.fencePrefabs = Pieces("A");
            helper.fenceContainer = container;

            road.SetActive(true);

            Assert.Same(saved, Assert.Single(spline.Extensions).Extension);
            // In play the helper lays nothing, so the container stays empty.
            Assert.Equal(0, container.childCount);
        }
    }
}
