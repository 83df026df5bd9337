// Part of the Unity stand-in: the player's frame loop, which the start and the tests drive.
// One frame: pending Starts, fixed steps (FixedUpdate), Update, coroutines, Invokes and awaited
// continuations, LateUpdate, the late tickers (tweens), the end of the frame, then the
// destroys. Each frame is 1/60 s of real time, times Time.timeScale for game time.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine.StandIn
{
    /// <summary>Where in the frame a ticker runs.</summary>
    public enum LoopPhase
    {
        Initialization,
        FixedUpdate,
        Update,
        PreLateUpdate,
        PostLateUpdate,
        LastPostLateUpdate,
    }

    public static class EngineLoop
    {
        public const float FrameStep = 1f / 60f;

        private static readonly LoopSynchronizationContext context = new LoopSynchronizationContext();
        private static readonly Dictionary<LoopPhase, List<Func<bool>>> tickers =
            Enum.GetValues(typeof(LoopPhase)).Cast<LoopPhase>().ToDictionary(p => p, p => new List<Func<bool>>());
        private static readonly List<(Object target, float time)> pendingDestroys = new List<(Object, float)>();
        private static float fixedAccumulator;
        private static int loopThreadId = -1;
        private static bool quitRequested;

        /// <summary>True once Application.Quit has ended the loop.</summary>
        public static bool HasQuit { get; private set; }

        public static SynchronizationContext Context => context;

        /// <summary>
        /// Destroys every object (with their OnDisable and OnDestroy), empties the scenes, clears
        /// the clock and starts again with one empty active scene. The calling thread becomes the
        /// loop's thread.
        /// </summary>
        public static void Reset(string firstSceneName = "Boot")
        {
            BindThread();
            SceneRegistry.Reset(firstSceneName);
            Lifecycle.Reset();
            EditorStandIn.Reset();
            Coroutines.Reset();
            Invokes.Reset();
            foreach (var list in tickers.Values) list.Clear();
            pendingDestroys.Clear();
            context.Clear();
            Time.Reset();
            Screen.Reset();
            QualitySettings.Reset();
            PlayerPrefs.Reload();
            Random.InitState(0);
            Shader.globals.Clear();
            fixedAccumulator = 0f;
            quitRequested = false;
            HasQuit = false;
        }

        /// <summary>Runs the RuntimeInitializeOnLoadMethod methods of the assembly for these load
        /// types, in Unity's order.</summary>
        public static void RunInitializeOnLoadMethods(Assembly assembly, params RuntimeInitializeLoadType[] loadTypes)
        {
            BindThread();
            var methods = assembly.GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Select(m => (method: m, attribute: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()))
                .Where(p => p.attribute != null)
                .ToList();
            foreach (var loadType in loadTypes)
            {
                foreach (var (method, _) in methods.Where(p => p.attribute.loadType == loadType))
                {
                    Messages.Call(null, method);
                }
            }
        }

        public static void RunFrames(int count)
        {
            for (var i = 0; i < count && !HasQuit; i++) Frame();
        }

        /// <summary>Runs frames for this much real time (unscaled).</summary>
        public static void RunSeconds(float seconds)
        {
            var end = Time.unscaledTime + seconds - FrameStep / 2f;
            while (Time.unscaledTime < end && !HasQuit) Frame();
        }

        /// <summary>Runs frames until the condition holds; false if it still does not after
        /// maxFrames or the loop has quit.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 6000)
        {
            BindThread();
            for (var i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                if (HasQuit) return false;
                Frame();
            }
            return condition();
        }

        /// <summary>Runs an action on the loop's thread and context, as code the game starts
        /// itself would run, then drains what it posted.</summary>
        public static void Run(Action action)
        {
            BindThread();
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            context.Drain();
        }

        public static void Frame()
        {
            if (HasQuit) return;
            BindThread();

            Time.frameCount++;
            Time.unscaledDeltaTime = FrameStep;
            Time.unscaledTime += FrameStep;
            Time.scaledDeltaTime = Math.Min(FrameStep, Time.maximumDeltaTime) * Time.timeScale;
            Time.time += Time.scaledDeltaTime;

            RunTickers(LoopPhase.Initialization);
            Lifecycle.RunPendingStarts();

            fixedAccumulator += Time.scaledDeltaTime;
            while (Time.fixedDeltaTime > 0f && fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Lifecycle.RunFrameMessage(m => m.FixedUpdate);
                Time.inFixedStep = false;
                Coroutines.Resume(Coroutines.Phase.FixedUpdate);
                RunTickers(LoopPhase.FixedUpdate);
            }

            Lifecycle.RunPendingStarts();
            RunTickers(LoopPhase.Update);
            Lifecycle.RunFrameMessage(m => m.Update);
            Invokes.Run();
            Coroutines.Resume(Coroutines.Phase.Update);
            context.Drain();

            RunTickers(LoopPhase.PreLateUpdate);
            Lifecycle.RunFrameMessage(m => m.LateUpdate);
            RunTickers(LoopPhase.PostLateUpdate);
            context.Drain();

            Coroutines.Resume(Coroutines.Phase.EndOfFrame);
            RunTickers(LoopPhase.LastPostLateUpdate);
            context.Drain();

            RunDestroys();

            if (quitRequested)
            {
                Application.RaiseQuitting();
                Lifecycle.RunApplicationMessage(m => m.OnApplicationQuit);
                // Then the player unloads the scenes: OnDisable and OnDestroy everywhere.
                foreach (var root in SceneRegistry.AllRoots()) Object.DestroyImmediate(root);
                HasQuit = true;
            }
        }

        /// <summary>
        /// Adds a ticker that runs in this phase of each frame, from the next time the phase
        /// comes, until it returns false.
        /// </summary>
        public static void AddTicker(LoopPhase phase, Func<bool> tick)
        {
            lock (tickers) tickers[phase].Add(tick);
        }

        /// <summary>Runs the action once, in the Update phase of the next frame.</summary>
        public static void NextFrame(Action action)
        {
            var frame = Time.frameCount;
            AddTicker(LoopPhase.Update, () =>
            {
                if (Time.frameCount <= frame) return true;
                action();
                return false;
            });
        }

        /// <summary>Runs the action now when on the loop's thread, else posts it to the loop.</summary>
        public static void RunOnLoop(Action action)
        {
            if (Thread.CurrentThread.ManagedThreadId == loopThreadId) action();
            else context.Post(_ => action(), null);
        }

        /// <summary>Sends OnApplicationFocus to every script, as when the window gains or loses
        /// focus.</summary>
        public static void SetFocus(bool focus)
        {
            Lifecycle.RunApplicationMessage(m => m.OnApplicationFocus, focus);
        }

        internal static void RequestQuit() => quitRequested = true;

        internal static void ScheduleDestroy(Object target, float delay)
        {
            pendingDestroys.Add((target, Time.time + delay));
        }

        private static void RunDestroys()
        {
            var due = pendingDestroys.Where(p => p.time <= Time.time).ToList();
            pendingDestroys.RemoveAll(p => p.time <= Time.time);
            foreach (var (target, _) in due) Object.DestroyImmediate(target);
        }

        private static void RunTickers(LoopPhase phase)
        {
            List<Func<bool>> snapshot;
            lock (tickers) snapshot = tickers[phase].ToList();
            foreach (var tick in snapshot)
            {
                bool keep;
                try
                {
                    keep = tick();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    keep = false;
                }
                if (!keep)
                {
                    lock (tickers) tickers[phase].Remove(tick);
                }
            }
        }

        private static void BindThread()
        {
            loopThreadId = Thread.CurrentThread.ManagedThreadId;
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
        }
    }

    /// <summary>
    /// The loop's SynchronizationContext: what is posted to it runs on the loop's thread when the
    /// loop drains it, several times a frame. Errors are logged, as Unity does.
    /// </summary>
    public sealed class LoopSynchronizationContext : SynchronizationContext
    {
        private readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> queue =
            new ConcurrentQueue<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));

        public override void Send(SendOrPostCallback d, object state) => d(state);

        public override SynchronizationContext CreateCopy() => this;

        internal void Drain()
        {
            var count = 0;
            while (count++ < 100000 && queue.TryDequeue(out var item))
            {
                try
                {
                    item.callback(item.state);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal void Clear()
        {
            while (queue.TryDequeue(out _)) { }
        }
    }
}
