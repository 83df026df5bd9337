/*
 * Holds async callbacks that take a T and runs them in InvokeAsync. Listeners are bucketed by
 * their group number, and the groups run concurrently through UniTask.WhenAll. Within a group,
 * listeners are handed to ForEachAsync sorted by ascending order. Removing a listener only flags
 * it, and flagged entries are purged after an invocation ends. Task turns the next invocation into
 * something a caller can await. Overlapping InvokeAsync calls are serialized by polling the
 * isInvoking flag each frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using DRIVE.Utils.Extensions;

namespace DRIVE.Metagame.Events
{
    public class AsyncEvent<T>
    {
        public class Listener
        {
            public Func<T, UniTask> func;
            public object owner;
            public int group;
            public int order;
            /// <summary>
            /// Set by RemoveListener. The entry stays in the list until the next InvokeAsync's
            /// finally block drops it. Adding the same delegate again clears the flag instead of
            /// adding a second entry.
            /// </summary>
            public bool isRemoved;
        }

        private List<Listener> listeners = new List<Listener>();

        private bool isInvoking = false;

        /// <summary>
        /// Registers a one-shot listener whose owner is its own completion source, so
        /// RemoveAll(completer) removes exactly that listener. This happens when the event fires or
        /// when the token is cancelled, and cancellation ends the returned task as cancelled.
        /// </summary>
        public async UniTask Task(CancellationToken? token = null, int group = -1, int order = -1)
        {
            UniTaskCompletionSource completer = new UniTaskCompletionSource();

            token?.Register(() =>
            {
                completer.TrySetCanceled();
                RemoveAll(completer);
            });

            AddListener(async (t) =>
            {
                completer.TrySetResult();
                RemoveAll(completer);
            }, group, order, completer);

            await completer.Task;
        }

        /// <summary>
        /// Delegates are matched by equality, so adding the same func twice returns the existing
        /// listener. In that case the group, order and owner passed now are ignored.
        /// </summary>
        public Listener AddListener(Func<T, UniTask> func, int group = -1, int order = -1, object owner = null)
        {
            var listener = GetListener(func);

            if (listener == null)
            {
                listener = new Listener
                {
                    func = func,
                    order = order,
                    group = group,
                    owner = owner
                };

                listeners.Add(listener);
            }
            else if (listener.isRemoved)
            {
                listener.isRemoved = false;
            }

            return listener;
        }


        public Listener GetListener(Func<T, UniTask> func)
        {
            return listeners.FirstOrDefault(l => l.func == func);
        }


        public void RemoveListener(Func<T, UniTask> func)
        {
            var listener = GetListener(func);

            if (listener == null)
            {
                return;
            }

            RemoveListener(listener);
        }

        public void RemoveListener(Listener l)
        {
            l.isRemoved = true;
        }

        public void RemoveAll(object owner)
        {
            listeners.Where(l => l.owner == owner).ForEach(RemoveListener);
        }

        public async UniTask InvokeAsync(T arg = default)
        {
            // If another invocation is running, waits one frame at a time until it finishes.
            while (isInvoking)
            {
                await UniTask.Yield();
            }
            
            isInvoking = true;
            try
            {
                await UniTask.WhenAll(listeners.GroupBy(l => l.group).Select((g, k) =>
                {
                    // Flagged listeners are skipped here but stay in the list until every group
                    // has finished.
                    return g.Where(l => !l.isRemoved).OrderBy(l => l.order).ForEachAsync(l => { return l.func(arg); });
                }));
            }
            finally
            {
                // Runs even if a listener throws, so flagged entries are still purged and the busy
                // flag is released.
                listeners.RemoveAll(l => l.isRemoved);
                isInvoking = false;
            }
        }
    }
}
