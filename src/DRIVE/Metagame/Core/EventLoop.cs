/*
 * Runs a consumer that takes one event at a time and awaits the handler registered for its class,
 * or the nearest base class, before taking the next. The next event comes from the internal queue
 * first, otherwise from a completion source that Controller fills through ReceiveEvent while the
 * loop waits. The token is created in Flow, so Cancel, TryQueueEvent and IsReadyToReceiveEvent
 * need Flow to have started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using DRIVE.Metagame.Events;
using DRIVE.UI.Core;
using UnityEngine;

namespace DRIVE.Metagame.Core
{
    public class EventLoop
    {
        private CancellationTokenSource cancel;
        private UniTaskCompletionSource<IEvent> nextEventAwaiter;
        private IEvent nextEvent;
        private readonly Dictionary<Type, Func<IEvent, UniTask>> handlers = new Dictionary<Type, Func<IEvent, UniTask>>();
        private readonly Queue<IEvent> queuedEvents = new Queue<IEvent>();

        public int LoopId { get; private set; }
        public string LoopName { get; }

        public IScreenSingleton TargetScreen = null;

        [InstaBind] private Controller controller;

        public EventLoop(string loopName = "", IScreenSingleton screen = null)
        {
            Insta.Init(this);
            LoopName = loopName;
            TargetScreen = screen;
        }

        public EventLoop AddHandler<T>(Func<T, UniTask> handler) where T : IEvent
        {
            Debug.Log($"[EventLoop] Adding handler {typeof(T)}; Loop:{LoopName}");
            // One handler per exact type; adding again replaces it. Returning this lets
            // registrations be chained.
            handlers[typeof(T)] = (evt) => handler((T)evt);
            return this;
        }

        public void Cancel(IScreenSingleton screen = null)
        {
            // A second Cancel keeps the TargetScreen set by the first.
            if (cancel.IsCancellationRequested) return;
            TargetScreen = screen;
            cancel.Cancel();
        }

        private Func<IEvent, UniTask> GetHandler(Type t)
        {
            // A handler for a base event class catches derived events; the most derived match
            // wins.
            for (; t != null; t = t.BaseType)
            {
                if (handlers.ContainsKey(t))
                {
                    return handlers[t];
                }
            }
            return null;
        }

        public bool TryQueueEvent(IEvent ev)
        {
            if (cancel.IsCancellationRequested)
            {
                return false;
            }

            if (GetHandler(ev.GetType()) == null)
            {
                return false;
            }

            // Queues even while busy; WaitForNextEvent takes queued events before it waits again.
            queuedEvents.Enqueue(ev);
            return true;
        }

        public bool IsReadyToReceiveEvent(IEvent ev)
        {
            if (cancel.IsCancellationRequested)
            {
                return false;
            }

            if (GetHandler(ev.GetType()) == null)
            {
                return false;
            }

            // Idle means Flow is waiting in WaitForNextEvent on a pending source. Before the first
            // wait the source is null, so this is false.
            if (nextEventAwaiter?.Task.Status == UniTaskStatus.Pending)
            {
                return true;
            }

            Debug.Log($"[EventLoop] Loop {LoopId} is busy; Loop:{LoopName}");
            return false;
        }

        public void ReceiveEvent(IEvent ev)
        {
            // TrySetResult ignores an event for an already completed source, which is why
            // Controller checks IsReadyToReceiveEvent first.
            nextEventAwaiter.TrySetResult(ev);
        }

        private async UniTask<IEvent> WaitForNextEvent(CancellationToken cancellationToken)
        {
            // FIFO: queued events are all drained before the loop can receive directly again.
            if (queuedEvents.Count > 0)
            {
                return queuedEvents.Dequeue();
            }

            nextEventAwaiter = new UniTaskCompletionSource<IEvent>();
            var registration = cancellationToken.Register(() =>
            {
                nextEventAwaiter.TrySetCanceled();
            });

            Exception ex = null;
            try
            {
                await nextEventAwaiter.Task;
            }
            catch (OperationCanceledException)
            {
                Debug.Log($"[EventLoop] Loop {LoopId} canceled; Loop:{LoopName}");
            }
            catch (Exception e)
            {
                ex = e;
            }
            // Disposed before any rethrow; other exceptions leave with their original stack trace.
            await registration.DisposeAsync();
            if (ex != null)
            {
                var edi = System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex);
                edi.Throw();
            }
            registration = default;

            // Null when cancelled, because the source then ended Canceled.
            return nextEventAwaiter.Task.Status == UniTaskStatus.Succeeded ? nextEventAwaiter.Task.GetAwaiter().GetResult() : null;
        }

        public bool HasEnqueuedEvent<T>() where T : IEvent
        {
            return queuedEvents.Any(e => e is T);
        }

        public async UniTask Flow(int loopId)
        {
            LoopId = loopId;
            cancel = new CancellationTokenSource();

            while (!cancel.IsCancellationRequested)
            {
                var ev = await WaitForNextEvent(cancel.Token);
                // Needed because a cancelled wait returns null. A cancel during a handler only
                // ends the loop after that handler finishes, and queued events are left unhandled.
                if (cancel.IsCancellationRequested) break;

                Debug.Log($"[EventLoop] Begin handle {ev} in loop {loopId}; Loop:{LoopName}");
                await GetHandler(ev.GetType())(ev);
                Debug.Log($"[EventLoop] End handle {ev} in loop {loopId}; Loop:{LoopName}");
            }
            Debug.Log($"[EventLoop] Ending loop {loopId}; Loop:{LoopName}");
        }
    }
}
