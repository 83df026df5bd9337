// Part of the Unity stand-in: runs coroutines on the frame loop. A routine runs to its first
// yield when started; then null waits a frame, WaitForSeconds game time, WaitForEndOfFrame the
// end of the frame, WaitForFixedUpdate the next fixed step, a Coroutine or AsyncOperation until
// it is done, and a nested IEnumerator (WaitForSecondsRealtime included) runs in place.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Coroutines and Invokes keep shared lists that the frame loop walks. Start adds a routine and
    /// steps its stack of nested enumerators at once, until one yields a wait. Resume, called per
    /// phase, steps each routine whose wait Ready matches to that phase, and ends those whose owner
    /// is destroyed. Invokes.Run calls due methods by name and re-arms the repeating ones.
    /// </summary>
    internal static class Coroutines
    {
        internal enum Phase
        {
            FixedUpdate,
            Update,
            EndOfFrame,
        }

        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine(owner, routine, methodName);
            running.Add(co);
            Step(co);
            return co;
        }

        private static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) Finish(co);
                    continue;
                }

                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }

                co.waitingFor = current;
                co.resumeFrame = Time.frameCount + 1;
                if (current is WaitForSeconds wait) co.waitUntilTime = Time.time + wait.seconds;
                return;
            }
        }

        private static void Finish(Coroutine co)
        {
            co.done = true;
            running.RemoveRef(co);
        }

        private static bool Ready(Coroutine co, Phase phase)
        {
            switch (co.waitingFor)
            {
                case WaitForEndOfFrame _:
                    return phase == Phase.EndOfFrame;
                case WaitForFixedUpdate _:
                    return phase == Phase.FixedUpdate;
                case WaitForSeconds _:
                    return phase == Phase.Update && Time.time >= co.waitUntilTime;
                case Coroutine other:
                    return phase == Phase.Update && other.done;
                case AsyncOperation operation:
                    return phase == Phase.Update && operation.isDone;
                default:
                    return phase == Phase.Update && Time.frameCount >= co.resumeFrame;
            }
        }

        /// <summary>Resumes the routines whose wait ends in this phase.</summary>
        internal static void Resume(Phase phase)
        {
            foreach (var co in running.ToList())
            {
                if (co.done) continue;
                if (co.owner.isDestroyed)
                {
                    Finish(co);
                    continue;
                }
                if (Ready(co, phase))
                {
                    co.waitingFor = null;
                    Step(co);
                }
            }
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (var co in running.Where(c => ReferenceEquals(c.owner, owner) && c.methodName == methodName).ToList()) Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in running.Where(c => ReferenceEquals(c.owner, owner)).ToList()) Finish(co);
        }

        internal static void Reset() => running.Clear();
    }

    /// <summary>Invoke and InvokeRepeating, called by name after a time of game time.</summary>
    internal static class Invokes
    {
        private sealed class Entry
        {
            public MonoBehaviour owner;
            public string methodName;
            public float time;
            public float repeatRate;
        }

        private static readonly List<Entry> entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string methodName, float delay, float repeatRate)
        {
            entries.Add(new Entry { owner = owner, methodName = methodName, time = Time.time + delay, repeatRate = repeatRate });
        }

        internal static void Cancel(MonoBehaviour owner, string methodName)
            => entries.RemoveAll(e => ReferenceEquals(e.owner, owner) && (methodName == null || e.methodName == methodName));

        internal static void Run()
        {
            foreach (var e in entries.ToList())
            {
                if (e.owner.isDestroyed)
                {
                    entries.Remove(e);
                    continue;
                }
                if (Time.time < e.time) continue;
                if (e.repeatRate > 0f) e.time += e.repeatRate;
                else entries.Remove(e);
                var method = e.owner.FindMethod(e.methodName);
                if (method == null)
                {
                    Debug.LogError($"Trying to Invoke method: {e.owner.GetType().Name}.{e.methodName} couldn't be called.");
                    continue;
                }
                Messages.Call(e.owner, method);
            }
        }

        internal static void Reset() => entries.Clear();
    }
}
