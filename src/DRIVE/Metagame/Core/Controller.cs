/*
 * Keeps a stack of event loops and routes each event from the top down, so the newest loop that
 * handles an event type claims it first. RunLoop pushes a loop, awaits its Flow and pops it when
 * the flow ends, so a handler in one loop can await a nested loop. RaiseEvent hands an event only
 * to an idle loop, while EnqueueEvent also queues it on a busy one. The Cancel methods only cancel
 * loops and leave removal to RunLoop. EditorUtil adds scene search and object destruction helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.Metagame.Events;
using DRIVE.UI.Core;
using UnityEngine;

namespace DRIVE.Metagame.Core
{
    public class Controller
    {
        /// <summary>
        /// Index 0 is the oldest loop. An entry leaves only when its Flow finishes, so a cancelled
        /// loop stays listed until then.
        /// </summary>
        public List<EventLoop> eventLoopStack = new List<EventLoop>();
        /// <summary>
        /// Keyed by event class; ProcessDebugHijacks looks up the event's class and its base
        /// classes.
        /// </summary>
        private Dictionary<Type, Action<IEvent>> debugEventHijacks = new Dictionary<Type, Action<IEvent>>();

        public EventLoop currentEventLoop => eventLoopStack.Last();

        public async UniTask RunLoop(EventLoop eventLoop, IEvent initialEvent)
        {
            // Arguments run in order. RunLoop runs synchronously until the new loop's Flow waits
            // for its first event, so the lambda then finds that loop on top and idle, and hands
            // initialEvent straight to it if it handles that event.
            await UniTask.WhenAll(
                RunLoop(eventLoop),
                ((Func<UniTask>)(async () => { EnqueueEvent(initialEvent); }))()
            );
        }

        public async UniTask RunLoop(EventLoop eventLoop)
        {
            // Read before Add, so a loop's id is the stack depth at push time; ids can repeat
            // after loops are removed.
            var loopId = eventLoopStack.Count;
            eventLoopStack.Add(eventLoop);
            Debug.Log($"[Controller] Added new event loop {loopId} {eventLoop.LoopName}. Total {eventLoopStack.Count} loops");

            await eventLoop.Flow(loopId);
            eventLoopStack.Remove(eventLoop);
            Debug.Log($"[Controller] Removed event loop {loopId} {eventLoop.LoopName}. Total {eventLoopStack.Count} loops");
        }
        
        /// <summary>
        /// Checks queued events only, not one a handler is processing right now.
        /// </summary>
        public bool HasEnqueuedEvent<T>() where T : IEvent { return eventLoopStack.Any(s => s.HasEnqueuedEvent<T>()); }

        private EventLoop GetInterestedReceivingLoop(IEvent ev)
        {
            // Top-down: the newest loop that is not cancelled, has a handler for the event's class
            // or a base class, and is idle wins; busy loops are skipped.
            for (var i = eventLoopStack.Count - 1; i >= 0; i--)
            {
                if (eventLoopStack[i].IsReadyToReceiveEvent(ev))
                    return eventLoopStack[i];
            }
            return null;
        }
        
        /// <summary>
        /// Never queues: if no loop is idle and interested, the event is dropped and false is
        /// returned.
        /// </summary>
        public bool RaiseEvent(IEvent ev)
        {
            Debug.Log($"[Controller] Raised event {ev.GetType().FullName}");

            // Hijacks run first, and the original event is still routed afterwards.
            ProcessDebugHijacks(ev);

            var receivingLoop = GetInterestedReceivingLoop(ev);
            if (receivingLoop != null)
            {
                receivingLoop.ReceiveEvent(ev);
                return true;
            }

            Debug.Log($"[Controller] Event {ev.GetType().FullName} not handled.");
            return false;
        }
        
        public bool EnqueueEvent(IEvent ev)
        {
            Debug.Log($"[Controller] Enqueue event {ev.GetType().FullName}");

            ProcessDebugHijacks(ev);

            // The first loop from the top with a matching handler claims the event either way,
            // taking it now if idle or queueing it if busy. Example: with stack [A, B], both
            // handling X and B busy, X queues in B even though A is idle.
            for (var i = eventLoopStack.Count - 1; i >= 0; i--)
            {
                var loopId = eventLoopStack[i].LoopId;

                if (eventLoopStack[i].IsReadyToReceiveEvent(ev))
                {
                    eventLoopStack[i].ReceiveEvent(ev);
                    return true;
                }

                if (eventLoopStack[i].TryQueueEvent(ev))
                {
                    return true;
                }

            }
            
            Debug.LogWarning($"[Controller] Event {ev.GetType().FullName} not enqueued.");
            return false;
        }

        /// <summary>
        /// Cancel this event loop and those on top of it.
        /// </summary>
        public void CancelLoop(EventLoop eventLoop)
        {
            var index = eventLoopStack.IndexOf(eventLoop);
            if (index == -1)
            {
                return;
            }

            // Goes down to and including index, so every loop pushed after eventLoop is cancelled
            // too.
            for (var i = eventLoopStack.Count - 1; i >= index; i--)
            {
                eventLoopStack[i].Cancel();
            }
        }

        /// <summary>
        /// Cancel the latest event loop.
        /// </summary>
        public void CancelLatestLoop()
        {
            var index = eventLoopStack.Count - 1;
            // Loops at indices 0 and 1 are never cancelled here; with two or fewer loops nothing
            // happens.
            if (index <= 1)
            {
                return;
            }
            eventLoopStack[index].Cancel();
        }

        /// <summary>
        /// Recursively cancel event loops down to the loop
        /// corresponding to the loop who invokes targetScreen.
        /// </summary>
        public void CancelLoopStack(IScreenSingleton targetScreen)
        {
            // Stops at the first loop from the top that already targets targetScreen and never
            // goes below index 2. Each loop passed is cancelled and takes targetScreen as its
            // TargetScreen.
            for (var i = eventLoopStack.Count - 1; i >= 2; i--)
            {
                if (eventLoopStack[i].TargetScreen == targetScreen)
                {
                    break;
                }
                eventLoopStack[i].Cancel(targetScreen);
            }

            // Applied to whatever loop is last in the list now, without checking whether it was
            // cancelled above.
            eventLoopStack[eventLoopStack.Count - 1].TargetScreen = targetScreen;

            Debug.Log($"[Controller] Current loop stack: {eventLoopStack.Count} loops");
            for (var i = 0; i < eventLoopStack.Count; i++)
            {
                Debug.Log($"[Controller] LoopName: {eventLoopStack[i].LoopName}");
            }
        }

        private void ProcessDebugHijacks(IEvent ev)
        {
            // Walks from the event's own class up its base classes. The most derived registered
            // type wins and only its hijack runs; interfaces are not visited.
            for (var t = ev.GetType(); t != null; t = t.BaseType)
            {
                if (debugEventHijacks.ContainsKey(t))
                {
                    debugEventHijacks[t](ev);
                    break;
                }
            }
        }

        /// <summary>
        /// Convenient shortcut to trigger (a) different event(s) instead of the one provided.
        /// For debug purposes.
        /// </summary>
        /// <param name="hijack">Event triggerer to hijack and hook the new event on.</param>
        public void AddDebugHijack<T>(Action<T> hijack) where T : IEvent
        {
            // The cast lets the typed callback sit in the Type-keyed map; registering again for T
            // replaces the earlier hijack.
            AddDebugHijack(typeof(T), (ev) => hijack((T) ev));
        }

        public void AddDebugHijack(Type eventType, Action<IEvent> hijack)
        {
            debugEventHijacks[eventType] = hijack;
        }
    }

    public static class EditorUtil
    {
        public static readonly OrderedEvent playModeChanged = new OrderedEvent();
        public static readonly OrderedEvent exitingPlayMode = new OrderedEvent();
        public static readonly OrderedEvent exitingEditMode = new OrderedEvent();

        private static readonly List<Action> NextFrameCbs = new List<Action>();

        public static bool IsPlaying => false;

        public static bool IsQuitting { get; set; }

        private static Transform[] cachedTransformsAll;

        #region Destroy

        public static T[] FindInAllScenesArray<T>() where T : class
        {
            return FindInAllScenes<T>().ToArray();
        }
        
        /// <summary>
        /// Find all instances of T in all opened scenes
        /// </summary>
        public static System.Collections.Generic.IEnumerable<T> FindInAllScenes<T>()
        {
            for (var i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++)
            {
                foreach (var t in FindInScene<T>(UnityEngine.SceneManagement.SceneManager.GetSceneAt(i)))
                {
                    yield return t;
                }
            }
        }

        static System.Collections.Generic.List<GameObject> sceneRootGameObjects = new System.Collections.Generic.List<GameObject>(512);
        /// <summary>
        /// returns all of the instantiated objects of Type T in a scene, including disabled ones
        /// </summary>
        static public System.Collections.Generic.IEnumerable<T> FindInScene<T>(UnityEngine.SceneManagement.Scene scene)
        {
            try
            {
                // A scene that isn't loaded makes this throw ArgumentException, which is caught to
                // yield nothing for that scene.
                scene.GetRootGameObjects(sceneRootGameObjects);
            }
            catch (ArgumentException)
            {
                Debug.LogWarning("Scene " + scene.name + " not loaded.");
                yield break;
            }
            foreach (var t in sceneRootGameObjects.SelectMany(root => FindInHierarchy<T>(root.transform)))
            {
                yield return t;
            }
        }

        /// <summary>
        /// returns all of the instantiated objects of Type T in the hierarchy of transform, including disabled ones
        /// </summary>
        static public System.Collections.Generic.IEnumerable<T> FindInHierarchy<T>(Transform transform)
        {
            // Pre-order depth-first: this transform's component comes before its children's, in
            // child index order. GetComponent yields at most one T per object.
            var t = transform.GetComponent<T>();
            if (t != null)
            {
                yield return t;
            }
            for (var j = 0; j < transform.childCount; j++)
            {
                foreach (var c in FindInHierarchy<T>(transform.GetChild(j)))
                {
                    yield return c;
                }
            }
        }
        #endregion

        public static void Destroy(GameObject go)
        {
            if (IsPlaying)
                UnityEngine.Object.Destroy(go);
            else
                UnityEngine.Object.DestroyImmediate(go);
        }
    }
}
