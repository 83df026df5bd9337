// Stand-in for UltimateReplay's storage (UltimateReplay.Storage.ReplayStorage,
// ReplayFileStorage): a replay is a list of transform frames; the file storage writes them to and
// reads them from a real file, in a small binary format of this stand-in's own (see
// ReplayFileStorage).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace UltimateReplay.Storage
{
    /// <summary>One recorded frame of one replay object: its world pose at a time since the
    /// recording began.</summary>
    internal struct ReplayFrame
    {
        public uint Identity;
        public float Time;
        public Vector3 Position;
        public Quaternion Rotation;
    }

    public abstract partial class ReplayStorage : IDisposable
    {
        internal bool IsDisposed { get; private set; }

        /// <summary>Starts a new recording, dropping what the storage held.</summary>
        internal abstract void BeginWrite();

        internal abstract void Write(ReplayFrame frame);

        /// <summary>Makes sure every written frame is stored.</summary>
        internal abstract void EndWrite();

        internal abstract List<ReplayFrame> ReadAll();

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            Release();
        }

        protected abstract void Release();
    }

    /// <summary>
    /// A replay kept in a file. The file starts with the four bytes "DRPL" and a 32-bit version
    /// (1); then one 36-byte record per frame: the object's identity (uint32), the time since the
    /// recording began in seconds, the world position (x, y, z) and the world rotation (x, y, z,
    /// w), all little-endian 32-bit floats.
    /// </summary>
    public partial class ReplayFileStorage : ReplayStorage
    {
        private static readonly byte[] Magic = { (byte)'D', (byte)'R', (byte)'P', (byte)'L' };
        private const int Version = 1;

        private readonly string filePath;
        private BinaryWriter writer;

        private ReplayFileStorage(string filePath)
        {
            this.filePath = filePath;
        }

        /// <summary>A storage for this file; it is created when a recording begins and read when
        /// a playback begins.</summary>
        public static ReplayFileStorage FromFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath)) throw new ArgumentException("A replay file path is required.", nameof(filePath));
            return new ReplayFileStorage(filePath);
        }

        internal override void BeginWrite()
        {
            CheckNotDisposed();
            CloseWriter();
            var folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
            if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            writer = new BinaryWriter(new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Read));
            writer.Write(Magic);
            writer.Write(Version);
        }

        internal override void Write(ReplayFrame frame)
        {
            CheckNotDisposed();
            if (writer == null) throw new InvalidOperationException("The replay storage is not recording.");
            writer.Write(frame.Identity);
            writer.Write(frame.Time);
            writer.Write(frame.Position.x);
            writer.Write(frame.Position.y);
            writer.Write(frame.Position.z);
            writer.Write(frame.Rotation.x);
            writer.Write(frame.Rotation.y);
            writer.Write(frame.Rotation.z);
            writer.Write(frame.Rotation.w);
        }

        internal override void EndWrite() => writer?.Flush();

        internal override List<ReplayFrame> ReadAll()
        {
            CheckNotDisposed();
            writer?.Flush();
            var frames = new List<ReplayFrame>();
            using (var reader = new BinaryReader(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                var magic = reader.ReadBytes(Magic.Length);
                if (magic.Length != Magic.Length || magic[0] != Magic[0] || magic[1] != Magic[1] || magic[2] != Magic[2] || magic[3] != Magic[3]
                    || reader.BaseStream.Length < Magic.Length + 4 || reader.ReadInt32() != Version)
                {
                    throw new InvalidDataException($"'{filePath}' is not a replay file.");
                }

                const int recordSize = 36;
                while (reader.BaseStream.Length - reader.BaseStream.Position >= recordSize)
                {
                    frames.Add(new ReplayFrame
                    {
                        Identity = reader.ReadUInt32(),
                        Time = reader.ReadSingle(),
                        Position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()),
                        Rotation = new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()),
                    });
                }
            }
            return frames;
        }

        protected override void Release() => CloseWriter();

        private void CloseWriter()
        {
            writer?.Dispose();
            writer = null;
        }

        private void CheckNotDisposed()
        {
            if (IsDisposed) throw new ObjectDisposedException(nameof(ReplayFileStorage));
        }
    }
}
