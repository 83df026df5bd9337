/*
 * Tests how a race builds its track over the stage's road spline and how the running race uses it.
 * Each test gets a fresh race from RaceTest's constructor, and most author a track with Track or
 * NewTrack and start it with Start. Starting lays the TrackPath waypoints and puts the car on the
 * spawn point. Driving is simulated with DriveAlong, Place and EngineLoop.RunSeconds. Decorator
 * and SnapDecorator write into one shared static list, which records the order in which a
 * roadblock's decorators run.
 */
using System.Linq;
using DRIVE.GeNaCustomDecorators;
using DRIVE.Start;
using DRIVE.TrackPaths.Configs;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using PacenoteEnum = DRIVE.Pacenotes.Configs.PacenoteTypeDefinition.PacenoteEnum;

namespace DRIVE.Tests.Race
{
    /// <summary>The track a race runs on: authored over the biome's road spline, its waypoints,
    /// the off-road and wrong-way watch, and the roadblocks at side roads.</summary>
    public class TrackTests : RaceTest
    {
        /// <summary>
        /// Only visible pacenotes count, and each is judged by its first type definition alone. The
        /// invisible speed notes are left out here and read separately in the first test.
        /// </summary>
        private static PacenoteEnum[] Calls(TrackPathDefinition track) => track.pacenotes
            .Where(p => p.visible).Select(p => p.pacenoteTypeDefinition[0].pacenoteType).ToArray();

        /// <summary>
        /// Each call becomes the first letter of its enum name, so Left3, Right2, Left1 gives
        /// "LRL".
        /// </summary>
        private static string Hands(PacenoteEnum[] calls) => string.Concat(calls.Select(c => c.ToString()[0]));

        [Fact]
        public void AuthoringDetectsTheBendsAndStraightsAlongTheSpline()
        {
            var track = race.Track();

            // Seven visible calls in the order they lie along the road, each with a hand and a
            // grade.
            Assert.Equal(new[]
            {
                PacenoteEnum.Left3, PacenoteEnum.Right2, PacenoteEnum.Left1, PacenoteEnum.RightSqr, PacenoteEnum.LeftHp,
                PacenoteEnum.Right3, PacenoteEnum.Right2,
            }, Calls(track));
            // The straights before the bends are speed calls, heard by no one: only the car's speed
            // against them counts.
            var speeds = track.pacenotes.Where(p => !p.visible).Select(p => p.pacenoteTypeDefinition[0].pacenoteType).ToArray();
            Assert.Equal(new[] { PacenoteEnum.Speed100, PacenoteEnum.Speed80, PacenoteEnum.Speed100, PacenoteEnum.Speed100, PacenoteEnum.Speed100 }, speeds);
        }

        [Fact]
        public void AReversedTrackRunsTheOtherWayWithTheOtherHands()
        {
            var forward = race.Track();
            // Node numbers start at 1, so node 11 is the road's Nodes[10], which the next asserts
            // check. Counting down from 11 to 1 drives the road backwards.
            var reversed = race.NewTrack(11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1);

            // Reversing meets the bends in the opposite order and turns each one the other way.
            // The forward "LRLRLRR" is reversed to "RRLRLRL", and swapping every hand gives
            // "LLRLRLR".
            Assert.Equal(new string(Hands(Calls(forward)).Reverse().Select(h => h == 'L' ? 'R' : 'L').ToArray()), Hands(Calls(reversed)));
            Assert.Equal(race.Road.Nodes[10].Position, reversed.nodes[0].position);

            race.Start(reversed);
            var waypoints = race.TrackPath.WayPoints;
            // The first waypoint lies within 1 m of the reversed start. The bound at the far end
            // is looser, because a last piece of curve under 2.5 m is not laid.
            Assert.True(Vector3.Distance(waypoints[0].position, race.Road.Nodes[10].Position) < 1f);
            Assert.True(Vector3.Distance(waypoints[^1].position, race.Road.Nodes[0].Position) < 6f);
        }

        [Fact]
        public void TheStartLaysWaypointsAlongTheRoadAndTheCarOnTheSpawnPoint()
        {
            race.Start(race.Track());

            var waypoints = race.TrackPath.WayPoints;
            // One waypoint per 5 m of road, give or take ten. A Length of 1000 allows 190 to 210.
            Assert.InRange(waypoints.Count, race.Road.Length / 5 - 10, race.Road.Length / 5 + 10);
            for (var i = 1; i < waypoints.Count; i++)
            {
                // Every 5 m of each curve (the rest of a curve under 2.5 m is left out), half a metre
                // above the road, each facing the next.
                Assert.InRange(Vector3.Distance(waypoints[i - 1].position, waypoints[i].position), 2.4f, 7.5f);
                var heading = waypoints[i - 1].rotation * Vector3.forward;
                // The heading is the waypoint's rotation applied to forward. It must point at the
                // next waypoint to within 0.1°.
                Assert.True(Vector3.Angle(heading, waypoints[i].position - waypoints[i - 1].position) < 0.1f);
            }
            Assert.Equal(0.5f, waypoints[0].position.y, 3);

            var spawn = race.TrackPath.SpawnPoint;
            // The spawn point is half a metre above the first waypoint, and the car is then set
            // 0.5 m below the spawn point.
            Assert.Equal(waypoints[0].position + Vector3.up * 0.5f, spawn.position);
            // The car sits on the road at the spawn point, facing the first waypoints.
            Assert.Equal(spawn.position - Vector3.up * 0.5f, race.Car.transform.position);
            Assert.True(Vector3.Angle(race.Car.transform.forward, waypoints[1].position - waypoints[0].position) < 0.1f);
        }

        [Fact]
        public void ACarFarOffTheRoadIsPutBackWithAPenalty()
        {
            race.Start(race.Track());
            race.Window.Show(false);
            // After this drive, waypoint 15 is the nearest one to the places used below.
            race.DriveAlong(0, 15);
            var waypoint = race.TrackPath.WayPoints[15];

            // At 25 m to the side the car is put back at once. The next test shows that 15 m first
            // gives a five-second warning.
            race.Place(waypoint.position + Vector3.right * 25f, Vector3.forward);

            // Back on the nearest waypoint at once, with 3 s on the clock.
            Assert.Equal(waypoint.position - Vector3.up * 0.5f, race.Car.transform.position);
            // With no other time run, the clock reads exactly the 3 s penalty, to three decimals.
            Assert.Equal(3f, race.Checkpoints.Timer, 3);
            Assert.Equal("+3.00s", Text("penaltyNotification/penaltyText"));
        }

        [Fact]
        public void ACarBesideTheRoadGetsTheCoDriversWarningThenIsPutBackAfterFiveSeconds()
        {
            race.Start(race.Track());
            race.Window.Show(false);
            race.DriveAlong(0, 15);
            var waypoint = race.TrackPath.WayPoints[15];
            race.Place(waypoint.position + Vector3.right * 15f, Vector3.forward);

            // The distance is measured sideways from the waypoint, so 15 m to the right reads 15.
            Assert.Equal(15f, race.Gameplay.DistanceToRoad, 3);
            EngineLoop.RunSeconds(1f);
            Assert.StartsWith("OffRoad", race.Subtitle.text);
            // One second in, the warning is spoken but the car has not been moved.
            Assert.NotEqual(waypoint.position - Vector3.up * 0.5f, race.Car.transform.position);

            // Back within 12 m, the count starts again.
            race.Place(waypoint.position + Vector3.right * 10f, Vector3.forward);
            // The step to 10 m is inside 12 m and resets the count. Back at 15 m it starts from
            // zero: after 4.9 s there is no penalty yet, and 0.2 s more crosses 5 s.
            race.Place(waypoint.position + Vector3.right * 15f, Vector3.forward);
            EngineLoop.RunSeconds(4.9f);
            // The clock is still 0, so until the put-back nothing but the penalty has moved it.
            Assert.Equal(0f, race.Checkpoints.Timer);
            EngineLoop.RunSeconds(0.2f);
            Assert.Equal(waypoint.position - Vector3.up * 0.5f, race.Car.transform.position);
            Assert.Equal(3f, race.Checkpoints.Timer, 3);
        }

        [Fact]
        public void DrivingBackAlongTheWaypointsShowsTheWrongWayAndGoingOnClosesIt()
        {
            race.Start(race.Track());
            race.Window.Show(false);
            race.DriveAlong(0, 40);
            EngineLoop.RunSeconds(3.1f);
            var wrongWay = Boot.Find("GameplayWindow/wrongWay").GetComponent<DRIVE.UI.Windows.Gameplay.TimeSplitNotification>();

            // Driving back from waypoint 40 to 34, against the waypoint order, starts the
            // wrong-way notification at once.
            race.DriveAlong(40, 34);

            Assert.True(wrongWay.IsPlaying);
            EngineLoop.RunSeconds(0.6f);
            Assert.StartsWith("WrongWay", race.Subtitle.text);
            // CurrentWaypoint follows the car back below the 40 it reached.
            Assert.True(race.Gameplay.CurrentWaypoint < 40);

            EngineLoop.RunSeconds(3f);
            // Moving forward again from 34 to 36 sets the animator's "close" flag, looked up by
            // its hashed name.
            race.DriveAlong(34, 36);
            Assert.True(Boot.Find("GameplayWindow/wrongWay/animator").GetComponent<Animator>().GetBool(Animator.StringToHash("close")));
        }

        [Fact]
        public void SideRoadsAreClosedByRoadblocksWhoseDecoratorsRunByPriority()
        {
            // A side road leaves the route at node 5.
            var side = race.Road.CreateNewNode(race.Road.Nodes[4].Position + new Vector3(0, 0, -120));
            // The curve from Nodes[4], node 5 in Track's numbering, to a node 120 m back along z
            // makes the only side road.
            race.Road.AddCurve(race.Road.Nodes[4], side);
            // Order is static and shared by every test, so it is emptied before these decorators
            // are added.
            Decorator.Order.Clear();
            Decorator.Add(race.RoadblockPrefab, "late", 999);
            Decorator.Add(race.RoadblockPrefab, "early", 1);
            // The priorities are given out of order, 999 before 1. The snapping decorator's 1 is
            // never stored, because Add does not set a priority for it.
            Decorator.Add(race.RoadblockPrefab, "snap", 1, true);

            race.Start(race.Track(1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11));

            // Single fails unless exactly one roadblock exists, the one at the one side road.
            var roadblock = Object.FindObjectsOfType<Roadblock>().Single();
            Assert.True(Vector3.Distance(roadblock.transform.position, race.Road.Nodes[4].Position) < 20f);
            // The roadblock faces into the side road, within 10° of the direction from the
            // junction to the side node.
            Assert.True(Vector3.Angle(roadblock.transform.forward, side.Position - race.Road.Nodes[4].Position) < 10f);
            // The prioritised decorators run lowest first, 1 before 999, and the snapping one runs
            // after them.
            Assert.Equal(new[] { "early", "late", "snap" }, Decorator.Order);
        }

        /// <summary>
        /// Looks up a path under GameplayWindow and returns its TextMeshPro text.
        /// </summary>
        private static string Text(string path) => Boot.Find("GameplayWindow/" + path).GetComponent<TMPro.TMP_Text>().text;
    }

    /// <summary>A roadblock's decorator that notes when it runs.</summary>
    public class Decorator : MonoBehaviour, IGeNaCustomDecorator
    {
        /// <summary>The names of the decorators in the order they ran.</summary>
        public static readonly System.Collections.Generic.List<string> Order = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Public, so it can be set per instance; GetPriority returns it unchanged.
        /// </summary>
        public int priority;

        public int GetPriority() => priority;

        /// <summary>
        /// There is no await, so the method adds the object's name to the shared list and completes
        /// straight away.
        /// </summary>
        public async Cysharp.Threading.Tasks.UniTask Perform() => Order.Add(name);

        internal static void Add(Transform roadblock, string name, int priority, bool snapping = false)
        {
            // The object is named after the decorator, which is the name Perform records.
            var go = new GameObject(name);
            // Passing false keeps the local pose, so the child sits at the prefab's own origin.
            go.transform.SetParent(roadblock, false);
            if (snapping) go.AddComponent<SnapDecorator>();
            else go.AddComponent<Decorator>().priority = priority;
        }
    }

    /// <summary>A snapping decorator that notes when it runs.</summary>
    public class SnapDecorator : GeNaSnappingCustomDecorator
    {
        /// <summary>
        /// Writes into the same list as Decorator, so both kinds appear in one run order.
        /// </summary>
        public override async Cysharp.Threading.Tasks.UniTask Perform() => Decorator.Order.Add(name);
    }
}
