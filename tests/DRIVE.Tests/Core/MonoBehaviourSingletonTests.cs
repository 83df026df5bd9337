/*
 * Checks how MonoBehaviourSingleton's Get resolves its instance: an existing scene component is
 * found, a new GameObject named after the type is created when none exists, and a second component
 * added later destroys itself so the first stays. The initializations counter shows
 * OnInitializeInstance ran exactly once for the instance Get returns.
 */
using DRIVE.Utils;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Core
{
    public class MonoBehaviourSingletonTests : EngineTest
    {
        private class Manager : MonoBehaviourSingleton<Manager>
        {
            public int initializations;
            protected override void OnInitializeInstance() => initializations++;
        }

        [Fact]
        public void GetFindsTheSceneInstance()
        {
            var inScene = new GameObject("Managers").AddComponent<Manager>();

            Assert.Same(inScene, Manager.Get);
            Assert.Equal(1, inScene.initializations);
        }

        [Fact]
        public void GetCreatesAnInstanceWhereThereIsNone()
        {
            var created = Manager.Get;

            Assert.NotNull(created);
            Assert.Equal("Manager", created.name);
            Assert.Equal(1, created.initializations);
            Assert.Single(Object.FindObjectsOfType<Manager>());
        }

        [Fact]
        public void ASecondInstanceDestroysItself()
        {
            var first = new GameObject("First").AddComponent<Manager>();
            Assert.Same(first, Manager.Get);

            var second = new GameObject("Second").AddComponent<Manager>();
            // The duplicate is only gone after a frame; Unity's overloaded == then reports the
            // destroyed component as null.
            EngineLoop.RunFrames(1);

            Assert.True(second == null);
            Assert.Same(first, Manager.Get);
        }
    }
}
