// Stand-in for the UniTask library (Cysharp.Threading.Tasks): async on the Unity frame loop.
// A UniTask wraps a Task; continuations run on the loop's thread, at once when the awaited work
// finishes there (as UniTask does), else at the loop's next drain. Yield, Delay and WaitUntil
// complete in the frame loop's phases, in the loop's time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks.CompilerServices;
using UnityEngine;
using UnityEngine.StandIn;

namespace Cysharp.Threading.Tasks
{
    public enum UniTaskStatus
    {
        Pending = 0,
        Succeeded = 1,
        Faulted = 2,
        Canceled = 3,
    }

    /// <summary>
    /// Only three of UniTask's player loop timings exist in this stub, each with the number the
    /// library gives it; the library also has timings such as Initialization, EarlyUpdate,
    /// FixedUpdate and PreLateUpdate, and a Last variant of each.
    /// </summary>
    public enum PlayerLoopTiming
    {
        Update = 8,
        PostLateUpdate = 12,
        LastPostLateUpdate = 13,
    }

    public enum DelayType
    {
        DeltaTime,
        UnscaledDeltaTime,
        Realtime,
    }

    public static class UniTaskStatusExtensions
    {
        public static bool IsCompleted(this UniTaskStatus status) => status != UniTaskStatus.Pending;
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly partial struct UniTask
    {
        /// <summary>
        /// A UniTask here just wraps a Task, so one value can be awaited, or its Status read, any
        /// number of times, unlike UniTask, where awaiting the same UniTask twice is not allowed.
        /// </summary>
        internal readonly Task task;

        public UniTask(Task task) { this.task = task; }

        public UniTaskStatus Status => LoopBridge.StatusOf(task);

        public Awaiter GetAwaiter() => new Awaiter(task);

        public Task AsTask() => task ?? Task.CompletedTask;

        public static readonly UniTask CompletedTask = new UniTask(Task.CompletedTask);

        public static UniTask<T> FromResult<T>(T value) => new UniTask<T>(Task.FromResult(value));
        public static UniTask FromException(Exception ex) => new UniTask(Task.FromException(ex));
        public static UniTask<T> FromException<T>(Exception ex) => new UniTask<T>(Task.FromException<T>(ex));
        public static UniTask FromCanceled(CancellationToken cancellationToken = default) => new UniTask(Task.FromCanceled(Cancelled(cancellationToken)));
        public static UniTask<T> FromCanceled<T>(CancellationToken cancellationToken = default) => new UniTask<T>(Task.FromCanceled<T>(Cancelled(cancellationToken)));

        private static CancellationToken Cancelled(CancellationToken token) => token.IsCancellationRequested ? token : new CancellationToken(true);

        /// <summary>Continues at the next time the timing comes round in the frame loop.</summary>
        public static UniTask Yield(PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => LoopBridge.WaitFrames(timing, 0, cancellationToken);

        public static UniTask Yield(CancellationToken cancellationToken) => Yield(PlayerLoopTiming.Update, cancellationToken);

        public static UniTask NextFrame(PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => LoopBridge.WaitFrames(timing, 1, cancellationToken);

        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale ? DelayType.UnscaledDeltaTime : DelayType.DeltaTime, delayTiming, cancellationToken);

        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => Delay(delayTimeSpan, ignoreTimeScale ? DelayType.UnscaledDeltaTime : DelayType.DeltaTime, delayTiming, cancellationToken);

        public static UniTask Delay(int millisecondsDelay, DelayType delayType, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => Delay(TimeSpan.FromMilliseconds(millisecondsDelay), delayType, delayTiming, cancellationToken);

        public static UniTask Delay(TimeSpan delayTimeSpan, DelayType delayType, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => LoopBridge.Delay((float)delayTimeSpan.TotalSeconds, delayType, delayTiming, cancellationToken);

        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => LoopBridge.WaitUntil(predicate, timing, cancellationToken);

        public static UniTask WhenAll(params UniTask[] tasks) => new UniTask(Task.WhenAll(tasks.Select(t => t.AsTask())));
        public static UniTask WhenAll(IEnumerable<UniTask> tasks) => WhenAll(tasks.ToArray());
        public static UniTask<T[]> WhenAll<T>(params UniTask<T>[] tasks) => new UniTask<T[]>(Task.WhenAll(tasks.Select(t => t.AsTask())));
        public static UniTask<T[]> WhenAll<T>(IEnumerable<UniTask<T>> tasks) => WhenAll(tasks.ToArray());

        /// <summary>Already on the loop's thread here; continues on it.</summary>
        public static SwitchToMainThreadAwaitable SwitchToMainThread(CancellationToken cancellationToken = default) => new SwitchToMainThreadAwaitable();

        public static IEnumerator ToCoroutine(Func<UniTask> taskFactory) => taskFactory().ToCoroutine();

        public override string ToString() => $"UniTask({Status})";

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly Task task;

            public Awaiter(Task task) { this.task = task; }

            public bool IsCompleted => task == null || task.IsCompleted;

            public void GetResult() => task?.GetAwaiter().GetResult();

            public void OnCompleted(Action continuation) => LoopBridge.OnCompleted(task, continuation);

            public void UnsafeOnCompleted(Action continuation) => LoopBridge.OnCompleted(task, continuation);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly partial struct UniTask<T>
    {
        internal readonly Task<T> task;

        public UniTask(Task<T> task) { this.task = task; }

        public UniTask(T result) { task = Task.FromResult(result); }

        public UniTaskStatus Status => LoopBridge.StatusOf(task);

        public Awaiter GetAwaiter() => new Awaiter(task);

        public Task<T> AsTask() => task ?? Task.FromResult(default(T));

        public static implicit operator UniTask(UniTask<T> self) => new UniTask(self.AsTask());

        public override string ToString() => $"UniTask<{typeof(T).Name}>({Status})";

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly Task<T> task;

            public Awaiter(Task<T> task) { this.task = task; }

            public bool IsCompleted => task == null || task.IsCompleted;

            public T GetResult() => task == null ? default : task.GetAwaiter().GetResult();

            public void OnCompleted(Action continuation) => LoopBridge.OnCompleted(task, continuation);

            public void UnsafeOnCompleted(Action continuation) => LoopBridge.OnCompleted(task, continuation);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }

    public readonly struct SwitchToMainThreadAwaitable
    {
        public Awaiter GetAwaiter() => new Awaiter();

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            /// <summary>
            /// This always reports done, so an await continues on whatever thread it is already on,
            /// unlike UniTask, whose awaiter is done at once only on the main thread and otherwise
            /// posts the continuation to the player loop.
            /// </summary>
            public bool IsCompleted => true;
            public void GetResult() { }
            public void OnCompleted(Action continuation) => EngineLoop.RunOnLoop(continuation);
            public void UnsafeOnCompleted(Action continuation) => EngineLoop.RunOnLoop(continuation);
        }
    }

    public static class UniTaskScheduler
    {
        /// <summary>Receives the errors of forgotten tasks and async UniTaskVoid methods; logs
        /// them when nothing is set.</summary>
        public static event Action<Exception> UnobservedTaskException;

        public static bool PropagateOperationCanceledException = false;

        internal static void PublishUnobservedTaskException(Exception ex)
        {
            if (ex is OperationCanceledException && !PropagateOperationCanceledException) return;
            if (UnobservedTaskException != null) UnobservedTaskException(ex);
            else Debug.LogException(ex);
        }
    }

    public class UniTaskCompletionSource
    {
        private readonly TaskCompletionSource<bool> source = new TaskCompletionSource<bool>();

        public UniTask Task => new UniTask(source.Task);

        public bool TrySetResult() => source.TrySetResult(true);
        public bool TrySetCanceled(CancellationToken cancellationToken = default) => source.TrySetCanceled(cancellationToken);
        public bool TrySetException(Exception exception) => source.TrySetException(exception);
    }

    public class UniTaskCompletionSource<T>
    {
        private readonly TaskCompletionSource<T> source = new TaskCompletionSource<T>();

        public UniTask<T> Task => new UniTask<T>(source.Task);

        public bool TrySetResult(T result) => source.TrySetResult(result);
        public bool TrySetCanceled(CancellationToken cancellationToken = default) => source.TrySetCanceled(cancellationToken);
        public bool TrySetException(Exception exception) => source.TrySetException(exception);
    }

    public static class UniTaskExtensions
    {
        /// <summary>Errors go to UniTaskScheduler.UnobservedTaskException.</summary>
        public static void Forget(this UniTask task)
        {
            task.AsTask().ContinueWith(t => LoopBridge.Publish(t), TaskContinuationOptions.ExecuteSynchronously | TaskContinuationOptions.NotOnRanToCompletion);
        }

        public static void Forget<T>(this UniTask<T> task) => ((UniTask)task).Forget();

        /// <summary>A coroutine that waits for the task; its error is thrown in the coroutine, which
        /// logs it, or handed to the handler.</summary>
        public static IEnumerator ToCoroutine(this UniTask task, Action<Exception> exceptionHandler = null)
        {
            while (!task.Status.IsCompleted()) yield return null;
            var t = task.AsTask();
            if (t.IsFaulted || t.IsCanceled)
            {
                Exception ex = t.IsCanceled ? new OperationCanceledException() : t.Exception.InnerException;
                if (exceptionHandler != null) exceptionHandler(ex);
                else ExceptionDispatchInfo.Capture(ex).Throw();
            }
        }

        public static IEnumerator ToCoroutine<T>(this UniTask<T> task, Action<T> resultHandler = null, Action<Exception> exceptionHandler = null)
        {
            var e = ((UniTask)task).ToCoroutine(exceptionHandler);
            while (e.MoveNext()) yield return e.Current;
            if (task.Status == UniTaskStatus.Succeeded) resultHandler?.Invoke(task.GetAwaiter().GetResult());
        }

        public static UniTask.Awaiter GetAwaiter(this AsyncOperation asyncOperation) => asyncOperation.ToUniTask().GetAwaiter();

        /// <summary>Done when the operation is done.</summary>
        public static UniTask ToUniTask(this AsyncOperation asyncOperation, IProgress<float> progress = null,
            PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            // The progress and timing arguments are ignored in this stub: the task completes from
            // the operation's completed event and no progress is ever reported, whereas UniTask
            // polls the operation at the given timing and reports its progress there.
            if (asyncOperation.isDone) return UniTask.CompletedTask;
            var source = new UniTaskCompletionSource();
            asyncOperation.completed += _ => source.TrySetResult();
            if (cancellationToken.CanBeCanceled) cancellationToken.Register(() => source.TrySetCanceled(cancellationToken));
            return source.Task;
        }
    }
}

namespace Cysharp.Threading.Tasks
{
    /// <summary>The stand-in's link between Tasks and the frame loop.</summary>
    internal static class LoopBridge
    {
        public static UniTaskStatus StatusOf(Task task)
        {
            if (task == null) return UniTaskStatus.Succeeded;
            switch (task.Status)
            {
                case TaskStatus.RanToCompletion: return UniTaskStatus.Succeeded;
                case TaskStatus.Faulted: return UniTaskStatus.Faulted;
                case TaskStatus.Canceled: return UniTaskStatus.Canceled;
                default: return UniTaskStatus.Pending;
            }
        }

        public static void OnCompleted(Task task, Action continuation)
        {
            if (task == null)
            {
                EngineLoop.RunOnLoop(continuation);
                return;
            }
            task.ContinueWith(_ => EngineLoop.RunOnLoop(continuation), CancellationToken.None,
                TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        public static void Publish(Task faulted)
        {
            var ex = faulted.IsCanceled ? new OperationCanceledException() : faulted.Exception?.InnerException;
            if (ex != null) EngineLoop.RunOnLoop(() => UniTaskScheduler.PublishUnobservedTaskException(ex));
        }

        public static LoopPhase PhaseOf(PlayerLoopTiming timing)
        {
            switch (timing)
            {
                case PlayerLoopTiming.PostLateUpdate:
                    return LoopPhase.PostLateUpdate;
                case PlayerLoopTiming.LastPostLateUpdate:
                    return LoopPhase.LastPostLateUpdate;
                default:
                    return LoopPhase.Update;
            }
        }

        /// <summary>Completes the source when tick says so, or cancels it with the token.</summary>
        private static UniTask Tick(PlayerLoopTiming timing, CancellationToken token, Func<bool> done)
        {
            if (token.IsCancellationRequested) return UniTask.FromCanceled(token);
            var source = new UniTaskCompletionSource();
            EngineLoop.AddTicker(PhaseOf(timing), () =>
            {
                if (token.IsCancellationRequested)
                {
                    source.TrySetCanceled(token);
                    return false;
                }
                bool finished;
                try
                {
                    finished = done();
                }
                catch (Exception e)
                {
                    source.TrySetException(e);
                    return false;
                }
                if (!finished) return true;
                source.TrySetResult();
                return false;
            });
            return source.Task;
        }

        /// <summary>frames = 0 is a Yield: the next time the phase runs.</summary>
        public static UniTask WaitFrames(PlayerLoopTiming timing, int frames, CancellationToken token)
        {
            var count = 0;
            return Tick(timing, token, () => count++ >= frames);
        }

        public static UniTask Delay(float seconds, DelayType type, PlayerLoopTiming timing, CancellationToken token)
        {
            var elapsed = 0f;
            var start = Time.realtimeSinceStartup;
            var first = true;
            return Tick(timing, token, () =>
            {
                if (type == DelayType.Realtime) return Time.realtimeSinceStartup - start >= seconds;
                if (first)
                {
                    first = false;
                    return seconds <= 0f;
                }
                elapsed += type == DelayType.UnscaledDeltaTime ? Time.unscaledDeltaTime : Time.deltaTime;
                return elapsed >= seconds;
            });
        }

        /// <summary>Checked at once, then each time the phase runs.</summary>
        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing, CancellationToken token)
        {
            if (predicate()) return UniTask.CompletedTask;
            return Tick(timing, token, predicate);
        }
    }
}
