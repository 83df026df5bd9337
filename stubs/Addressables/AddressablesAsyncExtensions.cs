// Stand-in for UniTask's Addressables support (Cysharp.Threading.Tasks.AddressablesAsyncExtensions):
// awaiting an AsyncOperationHandle gives its Result once done, or throws its OperationException
// when it failed.
using System;
using System.Threading;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Cysharp.Threading.Tasks
{
    public static partial class AddressablesAsyncExtensions
    {
        public static UniTask.Awaiter GetAwaiter(this AsyncOperationHandle handle) => handle.ToUniTask().GetAwaiter();

        public static UniTask<T>.Awaiter GetAwaiter<T>(this AsyncOperationHandle<T> handle) => handle.ToUniTask().GetAwaiter();

        /// <summary>
        /// In this stub, and in the generic overload below, the progress and timing arguments are
        /// ignored and completion comes through the handle's Completed event, unlike UniTask, which
        /// reports progress and checks the handle on the given player-loop timing.
        /// </summary>
        public static UniTask ToUniTask(this AsyncOperationHandle handle, IProgress<float> progress = null,
            PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            if (handle.IsDone)
            {
                return handle.Status == AsyncOperationStatus.Failed ? UniTask.FromException(handle.OperationException) : UniTask.CompletedTask;
            }
            var source = new UniTaskCompletionSource();
            handle.Completed += h =>
            {
                if (h.Status == AsyncOperationStatus.Failed) source.TrySetException(h.OperationException);
                else source.TrySetResult();
            };
            if (cancellationToken.CanBeCanceled) cancellationToken.Register(() => source.TrySetCanceled(cancellationToken));
            return source.Task;
        }

        public static UniTask<T> ToUniTask<T>(this AsyncOperationHandle<T> handle, IProgress<float> progress = null,
            PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            if (handle.IsDone)
            {
                return handle.Status == AsyncOperationStatus.Failed ? UniTask.FromException<T>(handle.OperationException) : UniTask.FromResult(handle.Result);
            }
            var source = new UniTaskCompletionSource<T>();
            handle.Completed += h =>
            {
                if (h.Status == AsyncOperationStatus.Failed) source.TrySetException(h.OperationException);
                else source.TrySetResult(h.Result);
            };
            if (cancellationToken.CanBeCanceled) cancellationToken.Register(() => source.TrySetCanceled(cancellationToken));
            return source.Task;
        }
    }
}
