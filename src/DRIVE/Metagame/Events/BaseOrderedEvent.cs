/*
 * Implements a multicast event whose listeners run in ascending order value on Invoke. Removal
 * only flags a listener; flagged ones are skipped, then purged when an Invoke completes, so
 * removal while invoking is allowed. Task lets async code await the next Invoke. Subclasses decide
 * how a listener is called and whether its exceptions are logged or rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using Sirenix.Utilities;
using UnityEngine;

namespace DRIVE.Metagame.Events
{
    public class BaseOrderedEvent<TF, TA> where TF : Delegate
    {
        private readonly List<Listener> listeners = new List<Listener>();
        private List<Listener> addedListeners = new List<Listener>();
        private bool isInvoking = false;
        protected string displayName = null;

        /// <summary>
        /// The one-shot listener is owned by its completer, so RemoveAll(completer) finds it after
        /// completion and on cancellation. It uses order 0, after listeners added with the default
        /// of -1.
        /// </summary>
        public async UniTask Task(CancellationToken? token = null, int order = 0)
        {
            var completer = new UniTaskCompletionSource();
            token?.Register(() =>
            {
                completer.TrySetCanceled();
                RemoveAll(completer);
            });
            AddListener(MakeCompleterListener(completer), order, completer);
            await completer.Task;
            RemoveAll(completer);
        }

        protected virtual TF MakeCompleterListener(UniTaskCompletionSource completer)
        {
            return default;
        }

        public class Listener
        {
            public TF func;
            public object owner;
            public int order;
            public bool isRemoved;
        }

        public Listener AddListener(TF func, int order = -1, object owner = null)
        {
            // Deduplicated by method and target among live listeners; re-adding returns the
            // existing entry with its original order and owner.
            var l = GetListener(func);
            if (l == null)
            {
                l = new Listener
                {
                    func = func,
                    order = order,
                    owner = owner
                };
                listeners.Add(l);
            }
            return l;
        }

        public Listener GetListener(TF func)
        {
            return listeners.FirstOrDefault(l =>
                !l.isRemoved &&
                l.func.Method == func.Method &&
                l.func.Target == func.Target);
        }

        public void RemoveListener(TF func)
        {
            var l = GetListener(func);
            if (l == null)
            {
                return;
            }
            RemoveListener(l);
        }

        public void RemoveListener(Listener l)
        {
            // Only flags; the entry stays in the list until the end of the next Invoke that
            // completes.
            l.isRemoved = true;
        }

        public void RemoveAll(object owner)
        {
            // Owners are matched by reference.
            listeners.Where(l => l.owner == owner).ForEach(RemoveListener);
        }

        public void RemoveAll()
        {
            listeners.ForEach(RemoveListener);
        }

        protected virtual void InvokeInternal(Listener l, TA args)
        {
            try
            {
                l.func.DynamicInvoke(args);
            }
            catch (Exception e)
            {
                Debug.LogWarning($"OrderedEvent exception:\n{e.Message}\n{e.StackTrace}");
            }
        }

        public void Invoke(TA args = default)
        {
            // Re-entrant Invoke is rejected. A listener that throws out of InvokeInternal still
            // reaches the reset below, which clears isInvoking.
            if (isInvoking)
            {
                throw new Exception("Recursive invoke");
            }
            if (!string.IsNullOrEmpty(displayName))
            {
                Debug.Log($"[OrderedEvent] {displayName} Invoke");
            }
            isInvoking = true;
            try
            {
                // OrderBy is stable, so equal orders run in registration order. It buffers the
                // list first, so listeners added during this call wait for the next Invoke.
                foreach (var l in listeners.OrderBy(l => l.order))
                {
                    // Catches listeners removed earlier in this same Invoke.
                    if (l.isRemoved)
                    {
                        continue;
                    }
                    InvokeInternal(l, args);
                }
                // Skipped if a listener's exception escapes, which leaves flagged entries until a
                // later Invoke completes.
                listeners.RemoveAll(l => l.isRemoved);
            }
            finally
            {
                isInvoking = false;
            }
        }
    }

    /// <summary>
    /// Parameterless variant; it calls each listener directly and rethrows its errors.
    /// </summary>
    public class OrderedEvent : BaseOrderedEvent<Action, Void>
    {
        public OrderedEvent(string displayName = null)
        {
            this.displayName = displayName;
        }

        protected override void InvokeInternal(Listener l, Void args)
        {
            try
            {
                // Unlike the other overrides, this rethrows. The first failing listener aborts
                // dispatch for the rest, and Invoke still clears isInvoking.
                l.func();
            }
            catch (Exception e)
            {
                // Wraps the failure with the event's displayName before rethrowing.
                var info = System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(new Exception($"[OrderedEvent] {displayName} exception ", e));
                info?.Throw();
            }
        }

        protected override Action MakeCompleterListener(UniTaskCompletionSource completer)
        {
            return () =>
            {
                // TrySetResult, so a second Invoke before the listener is purged does nothing.
                completer.TrySetResult();
            };
        }
    }

    public class OrderedEvent<TA> : BaseOrderedEvent<Action<TA>, TA>
    {
        public OrderedEvent(string displayName = null)
        {
            this.displayName = displayName;
        }

        protected override void InvokeInternal(Listener l, TA args)
        {
            try
            {
                // Errors are logged, and the remaining listeners still run.
                l.func(args);
            }
            catch (Exception e)
            {
                Debug.LogWarning($"OrderedEvent exception:\n{e.Message}\n{e.StackTrace}");
            }
        }

        protected override Action<TA> MakeCompleterListener(UniTaskCompletionSource completer)
        {
            return (args) =>
            {
                completer.TrySetResult();
            };
        }
    }
}
