/*
 * Builds track definitions from a test biome's road nodes and checks what authoring derives from
 * them: node copies, length, pacenotes, 500 m gates and logged errors. Each test gets a fresh
 * biome and a stage road, whose ids are typed into SetNodesFromText before one authoring step
 * runs, such as UpdateNodes, UpdatePacenotes, MakeReversed or an editor's DetectPacenotes.
 * Messages the code logs are read back from biome.Errors. Some tests move nodes and call
 * biome.Roads.Smooth before the step, so that the step sees the edited road.
 */
using System.Collections.Generic;
using System.Linq;
using DRIVE.CarSetups.Core;
using DRIVE.TrackPaths;
using DRIVE.TrackPaths.Configs;
using GeNa.Core;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using PacenoteEnum = DRIVE.Pacenotes.Configs.PacenoteTypeDefinition.PacenoteEnum;

namespace DRIVE.Tests.Tools
{
    /// <summary>
    /// A track definition authored in the editor from a biome's road nodes, through its inspector
    /// buttons and the track editors' Detect Pacenotes.
    /// </summary>
    public class TrackAuthoringTests : EngineTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so roads and logged errors never carry over
        /// from one test to the next.
        /// </summary>
        private readonly Biome biome;
        /// <summary>
        /// The stage's nodes in road order; Biome.Ids joins their ids into the semicolon-separated
        /// text that SetNodesFromText takes.
        /// </summary>
        private readonly GeNaNode[] stage;
        private readonly TrackPathDefinition track;

        public TrackAuthoringTests()
        {
            // Pairs are x, z: the chords run 200+200+180+20 north, 20+180+200+180+20 east and
            // 20+180+200+200+200 north, that is 600+600+800 = 2000 m, and the 20 m steps form the
            // two corners.
            biome = new Biome();
            // 580 m north, a square right, 580 m east, a square left, 780 m north: 2000 m of
            // chords between the nodes.
            stage = biome.Road(0, 0, 0, 200, 0, 400, 0, 580, 0, 600, 20, 600, 200, 600, 400, 600, 580, 600,
                600, 600, 600, 620, 600, 800, 600, 1000, 600, 1200, 600, 1400);
            track = ScriptableObject.CreateInstance<TrackPathDefinition>();
            // The id is set before any authoring, so tests can check that every step keeps it.
            track.id = "stage01";
        }

        public override void Dispose()
        {
            biome.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Lists the note types a driver hears: hidden notes such as speed notes are left out, and
        /// only each note's first type definition counts.
        /// </summary>
        private static IEnumerable<PacenoteEnum> Called(TrackPathDefinition track)
            => track.pacenotes.Where(p => p.visible).Select(p => p.pacenoteTypeDefinition[0].pacenoteType);

        /// <summary>The road beyond the second corner is moved to run south: it turns right.</summary>
        private void TurnTheSecondCornerRight()
        {
            // Nodes 10 onward are mirrored about z = 600, so 620 becomes 580 and 1400 becomes
            // -200: after running east along z = 600, the road now leaves southward, a right turn
            // where it was a left.
            foreach (var node in stage.Skip(10)) node.Position = new Vector3(600f, 0f, 1200f - node.Position.z);
            // GeNa smooths the spline again as nodes are moved.
            biome.Roads.Smooth();
        }

        [Fact]
        public void ATrackIsAuthoredFromTheNodeIdsTyped()
        {
            // This one call does the whole authoring: nodes, distance, pacenotes and checkpoints
            // all come out of it.
            track.SetNodesFromText(Biome.Ids(stage));

            Assert.Equal("stage01", track.id);
            Assert.Equal(stage.Select(n => n.ID), track.nodes.Select(n => n.genaNodeId));
            Assert.Equal(stage.Select(n => n.Position), track.nodes.Select(n => n.position));
            Assert.Equal(2000f, track.distance, 2);
            // One note per corner: north to east is a right square, and east back to north is a
            // left square.
            Assert.Equal(new[] { PacenoteEnum.RightSqr, PacenoteEnum.LeftSqr }, Called(track));
            // Read out on the straight before the corner.
            Assert.InRange(track.pacenotes.First(p => p.visible).position.z, 400f, 580f);
            // Speed notes are placed but hidden, which is why Called never lists them.
            Assert.Contains(track.pacenotes, p => !p.visible && p.pacenoteTypeDefinition[0].pacenoteType == PacenoteEnum.Speed100);
            // A gate at the first node past each 500 m along the road.
            Assert.Equal(new[] { new Vector3(0, 0, 580), new Vector3(400, 0, 600), new Vector3(600, 0, 1000), new Vector3(600, 0, 1400) },
                track.checkpoints.Select(c => c.position));
            // Gates are numbered from 1 in road order. Worked: the node distances run 200, 400,
            // 580, so the first gate is at (0, 580); 1000 m falls exactly on (400, 600); 1500 m
            // moves on to (600, 1000) at 1600 m; and 2000 m is the last node.
            Assert.Equal(new[] { 1, 2, 3, 4 }, track.checkpoints.Select(c => c.id));

            // The ids are not checked as a return value; they are read from the message logged
            // into biome.Errors, which ends in a semicolon.
            track.GetNodesText();

            Assert.Contains(Biome.Ids(stage) + ";", biome.Errors);
            // The printed text goes back in as it is.
            var copy = ScriptableObject.CreateInstance<TrackPathDefinition>();
            // The last logged message is the text just printed, and its trailing semicolon must
            // not add an empty id.
            copy.SetNodesFromText(biome.Errors[^1]);
            Assert.Equal(stage.Select(n => n.ID), copy.nodes.Select(n => n.genaNodeId));
        }

        [Fact]
        public void GatesStandEvery500mWhateverTheJunctions()
        {
            // 1500 m north, west of the stage, with a node every 100 m and a side road at 500 m.
            var straight = biome.Road(Enumerable.Range(0, 16).SelectMany(i => new[] { -2000f, 100f * i }).ToArray());
            // This road starts on the straight's node at z 500, which makes that node a junction.
            biome.Road(-2000, 500, -2300, 500);

            track.SetNodesFromText(Biome.Ids(straight));

            // The junction takes no gate: the first falls to the next node, the others stay.
            Assert.Equal(new[] { 600f, 1000f, 1500f }, track.checkpoints.Select(c => c.position.z));
        }

        [Fact]
        public void MakeReversedAuthorsTheTrackTheOtherWayRound()
        {
            track.SetNodesFromText(Biome.Ids(stage));

            // The reverse is built as a second definition in reversedPathDefinition, and this one
            // keeps its id and its direction.
            track.MakeReversed();

            var reversed = track.reversedPathDefinition;
            Assert.True(reversed.isReversed);
            Assert.False(track.isReversed);
            Assert.Equal("stage01", track.id);
            // The reversed copy needs an id of its own, neither empty nor the forward one; the id
            // is shown if the check fails.
            Assert.False(string.IsNullOrEmpty(reversed.id) || reversed.id == track.id, reversed.id);
            Assert.Equal(stage.Reverse().Select(n => n.ID), reversed.nodes.Select(n => n.genaNodeId));
            Assert.Empty(biome.Errors);
        }

        [Fact]
        public void UpdateNodesReadsTheEditedRoadAgainKeepingTheId()
        {
            track.SetNodesFromText(Biome.Ids(stage));
            // A recorded time on the first gate shows that UpdateNodes replaces the gates instead
            // of keeping them.
            track.checkpoints[0].checkpointTimes.Add(new TrackPathCheckpoint.CheckpointTime { carClassType = ClassType.D, times = { 30f } });
            // The last node moves 200 m further north, so the length grows from 2000 to 2200 m and
            // the last gate follows the new end.
            stage[^1].Position = new Vector3(600, 0, 1600);
            biome.Roads.Smooth();

            track.UpdateNodes();

            Assert.Equal("stage01", track.id);
            Assert.Equal(new Vector3(600, 0, 1600), track.nodes[^1].position);
            Assert.Equal(2200f, track.distance, 2);
            Assert.Equal(new Vector3(600, 0, 1600), track.checkpoints[^1].position);
            // The gates are new: their recorded times are gone.
            Assert.Empty(track.checkpoints[0].checkpointTimes);
        }

        [Fact]
        public void UpdatePacenotesRedetectsTheNotesOnly()
        {
            track.SetNodesFromText(Biome.Ids(stage));
            // The list object is kept so the test can check that UpdatePacenotes leaves the same
            // gates in place and does not rebuild them.
            var checkpoints = track.checkpoints;
            TurnTheSecondCornerRight();

            track.UpdatePacenotes();

            // Both corners are now right squares, read from the moved road.
            Assert.Equal(new[] { PacenoteEnum.RightSqr, PacenoteEnum.RightSqr }, Called(track));
            Assert.Same(checkpoints, track.checkpoints);
            // Node positions stay as first read: the last node is still at (600, 0, 1400), not at
            // the moved (600, 0, -200).
            Assert.Equal(new Vector3(600, 0, 1400), track.nodes[^1].position);
        }

        [Fact]
        public void TheTrackEditorsDetectPacenotesOnTheirTrack()
        {
            track.SetNodesFromText(Biome.Ids(stage));
            var editor = new GameObject("TrackPathsEditor").AddComponent<TrackPathsEditor>();
            var finder = new GameObject("TrackPathsFinder").AddComponent<TrackPathsFinder>();
            TurnTheSecondCornerRight();

            // With no track set, DetectPacenotes only logs an error.
            editor.DetectPacenotes();
            Assert.Contains("No track definition to detect pacenotes!", biome.Errors);
            // Sets the editor's trackToEdit field by name.
            EditorStandIn.SetField(editor, "trackToEdit", track);
            editor.DetectPacenotes();
            Assert.Equal(new[] { PacenoteEnum.RightSqr, PacenoteEnum.RightSqr }, Called(track));

            // The notes are cleared, so the finder's result cannot come from the editor's run.
            track.pacenotes.Clear();
            EditorStandIn.SetField(finder, "trackToEdit", track);
            finder.DetectPacenotes();
            Assert.Equal(new[] { PacenoteEnum.RightSqr, PacenoteEnum.RightSqr }, Called(track));
        }

        [Fact]
        public void NodesTypedOutOfOrderAreReportedAndGetNoPacenotes()
        {
            // Node 2 is typed before node 1, so stage[0] and stage[2] are neighbours in the list
            // but share no road segment, and the check reports that.
            track.SetNodesFromText($"{stage[0].ID};{stage[2].ID};{stage[1].ID}");

            Assert.Contains($"Node {stage[0].ID} and {stage[2].ID} are not connected!!! Check the nodes list and their order.", biome.Errors);
            // Every typed node is still kept, but detection is skipped, so there are no notes.
            Assert.Empty(track.pacenotes);
            Assert.Equal(3, track.nodes.Count);
        }

        [Fact]
        public void CheckClassTimesReportsAClassWithoutFinalTimesAndUnevenGates()
        {
            track.SetNodesFromText(Biome.Ids(stage));
            TrackPathCheckpoint.CheckpointTime Times(ClassType type, params float[] times)
                => new TrackPathCheckpoint.CheckpointTime { carClassType = type, times = times.ToList() };
            // Class D has three final times, class A has one, and there is no class S entry.
            track.finalLineTimes = new List<TrackPathCheckpoint.CheckpointTime> { Times(ClassType.D, 90, 95, 99), Times(ClassType.A, 80) };
            // Checkpoint 1 holds two D times against D's three finals, which is reported with both
            // counts; its single A time matches A's one final time.
            track.checkpoints[0].checkpointTimes = new List<TrackPathCheckpoint.CheckpointTime> { Times(ClassType.D, 30, 31), Times(ClassType.A, 25) };
            // Checkpoint 2 matches D and has no A entry; the expected list shows that a class
            // missing at a gate raises nothing.
            track.checkpoints[1].checkpointTimes = new List<TrackPathCheckpoint.CheckpointTime> { Times(ClassType.D, 50, 51, 52) };

            track.CheckClassTimes();

            // Exact order: the gate mismatch is logged before the missing final line class.
            Assert.Equal(new[]
            {
                "Wrong number of class times [D] in checkpoint 1 (2 vs 3)!!!",
                "No final line times of class [S]!!!",
            }, biome.Errors);
        }
    }
}
