using DRIVE.Copilot;
using DRIVE.Start;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Race
{
    /// <summary>What the car hits: breakable props, penalty props, props that fly, walls; as the
    /// physics engine would report the contact (nothing collides here).</summary>
    public class PropTests : RaceTest
    {
        public PropTests()
        {
            race.Run(race.Track());
            race.DriveAlong(0, 20);
        }

        private float Mood => race.Copilot.GetComponent<CopilotVoiceOverController>().MoodRawValue;

        /// <summary>A prop on the scene beside the road, as the level designer places one.</summary>
        private static GameObject Prop(string name, params System.Type[] components)
        {
            var prop = new GameObject(name);
            prop.SetActive(false);
            prop.AddComponent<BoxCollider>();
            foreach (var type in components) prop.AddComponent(type);
            return prop;
        }

        [Fact]
        public void ABreakablePropSlowsTheCarBreaksWithASoundAndAddsItsPenalty()
        {
            var prop = Prop("Fence", typeof(BreakableObject));
            var breakable = prop.GetComponent<BreakableObject>();
            breakable.sfxType = SfxType.Wall;
            var part = new GameObject("Plank", typeof(Rigidbody), typeof(BoxCollider));
            part.transform.SetParent(prop.transform, false);
            part.SetActive(false);
            RaceScene.Set(breakable, "coll", prop.GetComponent<Collider>());
            RaceScene.Set(breakable, "ragdoll", new[] { part.GetComponent<Rigidbody>() });
            RaceScene.Set(breakable, "slowdownFactor", 0.6f);
            RaceScene.Set(breakable, "additionalPenalty", 2f);
            RaceScene.Set(breakable, "speedFromCar", true);
            Inspector.FillHierarchy(prop);
            prop.SetActive(true);
            race.Car.Rigidbody.velocity = race.Car.transform.forward * 20f;

            race.Enter(prop.GetComponent<Collider>());

            Assert.Equal(12f, race.Car.Rigidbody.velocity.magnitude, 3);
            Assert.False(Boot.Find("Fence/staticVisuals").activeSelf);
            Assert.True(part.activeSelf);
            Assert.Equal(2f, race.Checkpoints.Timer, 1);
            var sound = prop.GetComponentInChildren<SfxSource>();
            Assert.True(sound.gameObject.activeInHierarchy);

            // Broken once: the car passes through what is left.
            race.Enter(prop.GetComponent<Collider>());
            Assert.Equal(12f, race.Car.Rigidbody.velocity.magnitude, 3);

            // The pieces shrink away, and the sound goes back to the pool.
            EngineLoop.RunSeconds(5.5f);
            Assert.False(part.activeSelf);
            Assert.Same(race.Sfx.transform, sound.transform.parent);
            Assert.False(sound.gameObject.activeSelf);
        }

        [Fact]
        public void APenaltyPropPutsTheCarBackOnTheRoadWithThreeSeconds()
        {
            var prop = Prop("Marshal", typeof(PenaltyObject));
            prop.SetActive(true);
            race.Place(race.Car.transform.position + race.Car.transform.right * 8f, race.Car.transform.forward);

            race.Enter(prop.GetComponent<Collider>());

            Assert.Equal(race.TrackPath.WayPoints[20].position - Vector3.up * 0.5f, race.Car.transform.position);
            Assert.Equal(3f, race.Checkpoints.Timer, 1);
        }

        [Fact]
        public void AFlyingPropSoundsAtEachHitAndAddsItsPenaltyOnce()
        {
            var prop = Prop("Barrel", typeof(RigidbodyObject));
            var barrel = prop.GetComponent<RigidbodyObject>();
            barrel.rb = prop.GetComponent<Rigidbody>();
            barrel.sfxType = SfxType.Wall;
            RaceScene.Set(barrel, "additionalPenalty", 1f);
            prop.SetActive(true);
            EngineLoop.Frame();
            var mood = Mood;

            Contacts.Collide(race.CarCollider, prop.GetComponent<Collider>(), race.Car.transform.forward * 12f, prop.transform.position, Vector3.back);

            var sound = prop.GetComponentInChildren<SfxSource>();
            Assert.True(sound.gameObject.activeInHierarchy);
            Assert.True(barrel.rb.useGravity);
            Assert.Equal(1f, race.Checkpoints.Timer, 1);
            // A hard hit on a prop upsets the co-driver a little.
            Assert.Equal(mood - 0.05f * 0.22f, Mood, 3);

            EngineLoop.RunSeconds(1f);
            Contacts.Collide(race.CarCollider, prop.GetComponent<Collider>(), race.Car.transform.forward * 5f, prop.transform.position, Vector3.back);
            Assert.Equal(1f, race.Checkpoints.Timer, 0);

            // Once the prop rests, its sound goes back to the pool.
            barrel.rb.Sleep();
            EngineLoop.RunSeconds(1f);
            Assert.False(sound.gameObject.activeSelf);
        }

        [Fact]
        public void AHardHitMakesTheCoDriverReactAndShowsTheImpact()
        {
            // The co-driver speaks of a hit at most once in 20 s (counted from the game's start).
            EngineLoop.RunUntil(() => Time.time > 20f, 2000);
            var wall = Prop("Wall");
            wall.SetActive(true);
            var mood = Mood;
            var point = race.Car.transform.position + race.Car.transform.forward * 2f;

            Contacts.Collide(race.CarCollider, wall.GetComponent<Collider>(), race.Car.transform.forward * 15f, point, Vector3.back);

            Assert.Equal(mood - 0.1f, Mood, 3);
            EngineLoop.RunSeconds(0.6f);
            Assert.StartsWith("Hit ", race.Subtitle.text);
            var bang = Boot.Find("vfxController/bangVfx");
            Assert.True(bang.activeSelf);
            Assert.Equal(point, bang.transform.position);

            // A harder hit, once he may speak of one again, is a big one.
            EngineLoop.RunSeconds(20f);
            Contacts.Collide(race.CarCollider, wall.GetComponent<Collider>(), race.Car.transform.forward * 20f, point, Vector3.back);
            EngineLoop.RunSeconds(0.6f);
            Assert.StartsWith("BigHit", race.Subtitle.text);
        }
    }
}
