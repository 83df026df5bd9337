// Stand-in for UniTask's UnityWebRequest support (Cysharp.Threading.Tasks.UnityAsyncExtensions):
// awaiting a sent request gives the request once done, and throws UnityWebRequestException when
// it ended in an error (a connection, protocol or data-processing error), as UniTask does.
using System;
using System.Threading;
using UnityEngine.Networking;

namespace Cysharp.Threading.Tasks
{
    public partial class UnityWebRequestException : Exception
    {
        public UnityWebRequestException(UnityWebRequest unityWebRequest)
        {
            UnityWebRequest = unityWebRequest;
            Error = unityWebRequest.error;
        }

        public UnityWebRequest UnityWebRequest { get; }

        public string Error { get; }

        public override string Message => Error;
    }

    public static partial class UnityAsyncExtensions
    {
        public static UniTask<UnityWebRequest>.Awaiter GetAwaiter(this UnityWebRequestAsyncOperation asyncOperation)
            => asyncOperation.ToUniTask().GetAwaiter();

        /// <summary>
        /// progress and timing are ignored here. UniTask reports progress through progress and
        /// resumes at the given timing.
        /// </summary>
        public static UniTask<UnityWebRequest> ToUniTask(this UnityWebRequestAsyncOperation asyncOperation, IProgress<float> progress = null,
            PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            if (asyncOperation.isDone) return Outcome(asyncOperation.webRequest);
            var source = new UniTaskCompletionSource<UnityWebRequest>();
            asyncOperation.completed += _ =>
            {
                var request = asyncOperation.webRequest;
                if (IsError(request)) source.TrySetException(new UnityWebRequestException(request));
                else source.TrySetResult(request);
            };
            if (cancellationToken.CanBeCanceled) cancellationToken.Register(() => source.TrySetCanceled(cancellationToken));
            return source.Task;
        }

        private static UniTask<UnityWebRequest> Outcome(UnityWebRequest request)
            => IsError(request) ? UniTask.FromException<UnityWebRequest>(new UnityWebRequestException(request)) : UniTask.FromResult(request);

        private static bool IsError(UnityWebRequest request)
            => request.result == UnityWebRequest.Result.ConnectionError
               || request.result == UnityWebRequest.Result.ProtocolError
               || request.result == UnityWebRequest.Result.DataProcessingError;
    }
}
