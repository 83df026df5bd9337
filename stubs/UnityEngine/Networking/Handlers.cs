// Stand-in for Unity's UnityEngine.Networking download and upload handlers: a download handler
// holds the bytes a request received; an upload handler the bytes it sends.
using System;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine.Networking
{
    public partial class DownloadHandler : IDisposable
    {
        private byte[] received = new byte[0];

        /// <summary>The bytes received; empty before the request ends or when it failed.</summary>
        public byte[] data => received;

        /// <summary>The bytes received as UTF-8 text.</summary>
        public string text => Encoding.UTF8.GetString(received);

        /// <summary>Called by the request when it ends.</summary>
        internal virtual void Receive(byte[] bytes)
        {
            received = bytes ?? new byte[0];
        }

        public virtual void Dispose() { }
    }

    public partial class DownloadHandlerBuffer : DownloadHandler
    {
    }

    /// <summary>Makes a texture of the received bytes (a blank one: images are not decoded here).</summary>
    public partial class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D received;

        public Texture2D texture => received;

        internal override void Receive(byte[] bytes)
        {
            base.Receive(bytes);
            if (bytes != null && bytes.Length > 0) received = (Texture2D)SerializedCopy.CreateInstance(typeof(Texture2D));
        }
    }

    public partial class UploadHandler : IDisposable
    {
        internal byte[] bytes = new byte[0];

        public byte[] data => bytes;

        public string contentType { get; set; }

        public virtual void Dispose() { }
    }

    public partial class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            bytes = data ?? new byte[0];
        }
    }
}
