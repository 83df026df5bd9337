/*
 * Checks OrderedEvent: listeners run in ascending order of the number given with them, not the
 * order they were added. A listener that throws stops that Invoke, but once removed the event can
 * be invoked again.
 */
using System;
using System.Collections.Generic;
using DRIVE.Metagame.Events;
using Xunit;

namespace DRIVE.Tests.Core
{
    public class OrderedEventTests : EngineTest
    {
        [Fact]
        public void ListenersRunInTheirOrder()
        {
            var calls = new List<string>();
            var ev = new OrderedEvent("test");
            ev.AddListener(() => calls.Add("late"), 5);
            ev.AddListener(() => calls.Add("early"), 1);
            ev.AddListener(() => calls.Add("middle"), 3);

            ev.Invoke();

            Assert.Equal(new[] { "early", "middle", "late" }, calls);
        }

        [Fact]
        public void AListenerThatThrowsLeavesTheEventInvokable()
        {
            var calls = 0;
            var ev = new OrderedEvent("test");
            Action failing = () => throw new InvalidOperationException();
            ev.AddListener(failing, 1);
            ev.AddListener(() => calls++, 2);
            Assert.ThrowsAny<Exception>(() => ev.Invoke());

            ev.RemoveListener(failing);
            ev.Invoke();

            // calls is 1, so the order-2 listener did not run during the Invoke that threw, only
            // in the one after the failing listener was removed.
            Assert.Equal(1, calls);
        }
    }
}
