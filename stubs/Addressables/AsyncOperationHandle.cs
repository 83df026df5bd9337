// Stand-in for Unity's UnityEngine.ResourceManagement.AsyncOperations (Addressables' operation
// handles): an operation does its work and completes on a later frame of the frame loop; then
// Status, Result, OperationException, the Completed callbacks and the Task hold its outcome.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed,
    }

    /// <summary>The shared state behind the handles of one operation.</summary>
    internal sealed partial class ResourceOperation
    {
        private readonly List<(object key, Action<ResourceOperation> callback)> callbacks = new List<(object, Action<ResourceOperation>)>();
        private readonly Dictionary<Type, object> tasks = new Dictionary<Type, object>();

        public object Result;
        public AsyncOperationStatus Status;
        public Exception OperationException;
        public bool IsDone;
        public bool Released;

        /// <summary>Runs when the handle is released (an instance is destroyed).</summary>
        public Action OnRelease;

        /// <summary>An operation whose work runs in the next frame; an exception fails it.</summary>
        public static ResourceOperation Start(Func<object> work)
        {
            var operation = new ResourceOperation();
            EngineLoop.NextFrame(() =>
            {
                object result;
                try
                {
                    result = work();
                }
                catch (Exception e)
                {
                    operation.Finish(null, e);
                    return;
                }
                operation.Finish(result, null);
            });
            return operation;
        }

        public void Finish(object result, Exception exception)
        {
            if (IsDone) return;
            Result = result;
            OperationException = exception;
            Status = exception == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            IsDone = true;
            foreach (var (_, callback) in callbacks.ToArray()) callback(this);
            callbacks.Clear();
            foreach (var task in tasks.Values) ((ITaskSource)task).Finish(this);
        }

        /// <summary>Runs at once when the operation is already done, as Addressables does.</summary>
        public void AddCallback(object key, Action<ResourceOperation> callback)
        {
            if (IsDone) callback(this);
            else callbacks.Add((key, callback));
        }

        public void RemoveCallback(object key)
        {
            var index = callbacks.FindIndex(c => Equals(c.key, key));
            if (index >= 0) callbacks.RemoveAt(index);
        }

        /// <summary>Completes with the Result once done, a failed operation's too (null).</summary>
        public Task<T> TaskOf<T>()
        {
            if (!tasks.TryGetValue(typeof(T), out var source))
            {
                var typed = new TaskSource<T>();
                tasks[typeof(T)] = source = typed;
                if (IsDone) typed.Finish(this);
            }
            return ((TaskSource<T>)source).Source.Task;
        }

        /// <summary>
        /// In this stub one call releases the operation for every handle, with no reference count,
        /// unlike Addressables, where each load adds a reference and the operation is freed only
        /// when the count reaches zero.
        /// </summary>
        public void Release()
        {
            if (Released) return;
            Released = true;
            OnRelease?.Invoke();
        }

        private interface ITaskSource
        {
            void Finish(ResourceOperation operation);
        }

        private sealed class TaskSource<T> : ITaskSource
        {
            public readonly TaskCompletionSource<T> Source = new TaskCompletionSource<T>();

            public void Finish(ResourceOperation operation) => Source.TrySetResult(operation.Result is T t ? t : default);
        }
    }

    public partial struct AsyncOperationHandle<TObject>
    {
        internal readonly ResourceOperation operation;

        internal AsyncOperationHandle(ResourceOperation operation)
        {
            this.operation = operation;
        }

        public TObject Result => Operation.Result is TObject t ? t : default;

        public AsyncOperationStatus Status => Operation.Status;

        public bool IsDone => Operation.IsDone;

        public Exception OperationException => Operation.OperationException;

        /// <summary>Completes with Result when the operation is done, also when it failed.</summary>
        public Task<TObject> Task => Operation.TaskOf<TObject>();

        public bool IsValid() => operation != null && !operation.Released;

        /// <summary>Called at once when the operation is already done.</summary>
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                var handler = value;
                Operation.AddCallback(value, op => handler(new AsyncOperationHandle<TObject>(op)));
            }
            remove => Operation.RemoveCallback(value);
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle) => new AsyncOperationHandle(handle.operation);

        /// <summary>
        /// In this stub a released operation is still read through its handle, unlike Addressables,
        /// which throws for a handle whose operation has been released.
        /// </summary>
        private ResourceOperation Operation => operation ?? throw new Exception("Attempting to use an invalid operation handle");
    }

    public partial struct AsyncOperationHandle
    {
        internal readonly ResourceOperation operation;

        internal AsyncOperationHandle(ResourceOperation operation)
        {
            this.operation = operation;
        }

        public object Result => Operation.Result;

        public AsyncOperationStatus Status => Operation.Status;

        public bool IsDone => Operation.IsDone;

        public Exception OperationException => Operation.OperationException;

        public Task<object> Task => Operation.TaskOf<object>();

        public bool IsValid() => operation != null && !operation.Released;

        public event Action<AsyncOperationHandle> Completed
        {
            add
            {
                var handler = value;
                Operation.AddCallback(value, op => handler(new AsyncOperationHandle(op)));
            }
            remove => Operation.RemoveCallback(value);
        }

        private ResourceOperation Operation => operation ?? throw new Exception("Attempting to use an invalid operation handle");
    }
}
