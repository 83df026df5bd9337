/*
 * Checks the Controller's stack of event loops: which loop an event reaches, how a busy loop
 * treats raised versus enqueued events, handlers matching derived event types, and how cancelling
 * trims the stack. Each test installs a fresh Controller through Insta and builds loops whose
 * handlers append "loop:event" to handled. Run starts the loops in the given order, so the last
 * one given is on top, and handled then shows which loop saw each event.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Core
{
    public class ControllerTests : EngineTest
    {
        private class PingEvent : IEvent { public string name; }
        private class DerivedPingEvent : PingEvent { }

        private readonly Controller controller;
        /// <summary>
        /// Shared record of handled events, in the order the handlers ran.
        /// </summary>
        private readonly List<string> handled = new List<string>();

        public ControllerTests()
        {
            controller = Insta.Install(Insta.New<Controller>());
        }

        private EventLoop Loop(string name)
        {
            // Each loop handles PingEvent, and so also DerivedPingEvent, tagging entries with the
            // loop's name.
            return new EventLoop(name).AddHandler<PingEvent>(async e => handled.Add($"{name}:{e.name}"));
        }

        private void Run(params EventLoop[] loops)
        {
            // Loops are started inside an engine frame and not awaited; each keeps running until
            // cancelled, so Forget lets Run return.
            EngineLoop.Run(() =>
            {
                foreach (var loop in loops) controller.RunLoop(loop).Forget();
            });
        }

        [Fact]
        public void EventReachesTheTopmostWaitingLoop()
        {
            // Started bottom then top, so only the top loop receives the event and RaiseEvent
            // returns true.
            Run(Loop("bottom"), Loop("top"));

            Assert.True(controller.RaiseEvent(new PingEvent { name = "a" }));

            Assert.Equal(new[] { "top:a" }, handled);
        }

        [Fact]
        public void EventForABusyLoopIsQueuedByEnqueueAndDroppedByRaise()
        {
            var gate = new UniTaskCompletionSource();
            // The handler waits on gate for the first event only, keeping the loop busy until the
            // test releases it.
            var loop = new EventLoop("busy").AddHandler<PingEvent>(async e =>
            {
                handled.Add(e.name);
                if (e.name == "first") await gate.Task;
            });
            Run(loop);

            // While the loop is busy, EnqueueEvent accepts and holds the event, whereas RaiseEvent
            // refuses it and returns false.
            controller.RaiseEvent(new PingEvent { name = "first" });
            Assert.True(controller.EnqueueEvent(new PingEvent { name = "queued" }));
            Assert.False(controller.RaiseEvent(new PingEvent { name = "dropped" }));
            Assert.True(controller.HasEnqueuedEvent<PingEvent>());

            // Releasing the gate inside a frame and running one more frame lets the loop finish
            // "first" and take "queued"; "dropped" never reaches the handler.
            EngineLoop.Run(() => gate.TrySetResult());
            EngineLoop.RunFrames(1);

            Assert.Equal(new[] { "first", "queued" }, handled);
        }

        [Fact]
        public void HandlerForABaseEventTakesDerivedEvents()
        {
            Run(Loop("only"));

            controller.RaiseEvent(new DerivedPingEvent { name = "d" });

            Assert.Equal(new[] { "only:d" }, handled);
        }

        [Fact]
        public void CancellingALoopEndsItAndTheLoopsAboveIt()
        {
            // Cancelling index 1 also removes loops 2 and 3, leaving loop 0 alone to handle the
            // next event.
            var loops = new[] { Loop("0"), Loop("1"), Loop("2"), Loop("3") };
            Run(loops);

            controller.CancelLoop(loops[1]);
            EngineLoop.RunFrames(1);

            Assert.Equal(new[] { loops[0] }, controller.eventLoopStack);
            controller.RaiseEvent(new PingEvent { name = "after" });
            Assert.Equal(new[] { "0:after" }, handled);
        }

        [Fact]
        public void CancelLatestLoopKeepsTheTwoBottomLoops()
        {
            // With only two loops on the stack, CancelLatestLoop removes nothing.
            var loops = new[] { Loop("meta"), Loop("home") };
            Run(loops);

            controller.CancelLatestLoop();
            EngineLoop.RunFrames(1);
            Assert.Equal(2, controller.eventLoopStack.Count);

            var popup = Loop("popup");
            // A third loop on top is the one CancelLatestLoop removes, returning the stack to the
            // original two.
            Run(popup);
            controller.CancelLatestLoop();
            EngineLoop.RunFrames(1);
            Assert.Equal(loops, controller.eventLoopStack);
        }
    }
}
