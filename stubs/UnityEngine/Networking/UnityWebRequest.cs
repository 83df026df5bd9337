// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: file:// addresses are read and
// written for real (GET reads the file into the download handler; PUT and POST write the upload
// data to the file); a request to the code server's address is answered by its stand-in
// (CodeServer.StandIn.CodeServerBackend); a request to any other address ends in a connection
// error without leaving the machine (there is no network here). The request runs and its
// operation completes on a later frame of the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CodeServer.StandIn;
using UnityEngine.StandIn;

namespace UnityEngine.Networking
{
    public partial class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public partial class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Perform in this stub sets only Success or ConnectionError. ProtocolError and
        /// DataProcessingError are never reached, unlike in Unity.
        /// </summary>
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError,
        }

        private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        private UnityWebRequestAsyncOperation operation;
        private bool disposed;

        public UnityWebRequest() { }

        public UnityWebRequest(string url) : this(url, "GET") { }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }

        public string method { get; set; } = "GET";

        public DownloadHandler downloadHandler { get; set; }

        public UploadHandler uploadHandler { get; set; }

        public bool disposeDownloadHandlerOnDispose { get; set; } = true;

        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        public Result result { get; private set; } = Result.InProgress;

        /// <summary>Null on success; what went wrong otherwise.</summary>
        public string error { get; private set; }

        public long responseCode { get; private set; }

        public bool isDone => result != Result.InProgress;

        public static UnityWebRequest Get(string uri)
            => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Put(string uri, byte[] bodyData)
            => new UnityWebRequest(uri, "PUT", new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));

        public static UnityWebRequest Post(string uri, WWWForm formData)
            => new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(),
                new UploadHandlerRaw(formData?.data) { contentType = "application/x-www-form-urlencoded" });

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a request header with a null or empty name.");
            requestHeaders[name] = value;
        }

        /// <summary>Runs the request on the next frame; the operation is then done.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be changed");
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            var op = operation;
            EngineLoop.NextFrame(() =>
            {
                Perform();
                op.Complete();
            });
            return operation;
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }

        private void Perform()
        {
            Uri address;
            if (!Uri.TryCreate(url ?? "", UriKind.Absolute, out address))
            {
                Fail(Result.ConnectionError, "Cannot resolve destination host");
                return;
            }
            if (url == CodeServerBackend.Address)
            {
                Succeed(Encoding.UTF8.GetBytes(CodeServerBackend.Answer(uploadHandler?.data)));
                return;
            }
            if (!address.IsFile || !url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                // No network here: nothing leaves the machine.
                Fail(Result.ConnectionError, "Cannot resolve destination host");
                return;
            }

            var path = address.LocalPath;
            try
            {
                if (method == "PUT" || method == "POST")
                {
                    var directory = Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
                    File.WriteAllBytes(path, uploadHandler?.data ?? new byte[0]);
                    Succeed(new byte[0]);
                }
                else if (File.Exists(path))
                {
                    Succeed(File.ReadAllBytes(path));
                }
                else
                {
                    Fail(Result.ConnectionError, "Cannot connect to destination host");
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Fail(Result.ConnectionError, e.Message);
            }
        }

        private void Succeed(byte[] received)
        {
            downloadHandler?.Receive(received);
            responseCode = 200;
            error = null;
            result = Result.Success;
        }

        private void Fail(Result failure, string message)
        {
            downloadHandler?.Receive(new byte[0]);
            responseCode = 0;
            error = message;
            result = failure;
        }
    }
}
