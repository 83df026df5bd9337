// Stand-in for UltimateReplay's UltimateReplay.ReplayManager and its operations: a recording
// writes the recorded object's world position and rotation to the storage once a frame (after
// LateUpdate), with the game time since it began; a playback reads them back onto the target
// object frame by frame, between recorded frames by interpolation, and raises OnPlaybackEnd
// when the recording is over.
using System.Collections.Generic;
using System.Linq;
using UltimateReplay.Storage;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UltimateReplay
{
    public static partial class ReplayManager
    {
        public static ReplayRecordOperation BeginRecording(ReplayStorage storage, ReplayObject replayObject)
        {
            var operation = new ReplayRecordOperation(storage, replayObject);
            operation.Begin();
            return operation;
        }

        /// <summary>Plays the frames recorded for the source object onto the target object.</summary>
        public static ReplayPlaybackOperation BeginPlayback(ReplayStorage storage, ReplayObject source, ReplayObject target)
        {
            var operation = new ReplayPlaybackOperation(storage, source.ReplayIdentity, target);
            operation.Begin();
            return operation;
        }
    }

    public partial class ReplayRecordOperation
    {
        private readonly ReplayStorage storage;
        private readonly ReplayObject recorded;
        private bool stopped;
        private float elapsed;

        internal ReplayRecordOperation(ReplayStorage storage, ReplayObject recorded)
        {
            this.storage = storage;
            this.recorded = recorded;
        }

        internal void Begin()
        {
            storage.BeginWrite();
            WriteFrame();
            EngineLoop.AddTicker(LoopPhase.PostLateUpdate, Tick);
        }

        public void StopRecording()
        {
            if (stopped) return;
            stopped = true;
            if (!storage.IsDisposed) storage.EndWrite();
        }

        private bool Tick()
        {
            if (stopped || storage.IsDisposed || recorded == null) return false;
            var step = Time.deltaTime;
            // A paused game adds no time, so no frame is written for it.
            if (step <= 0f) return true;
            elapsed += step;
            WriteFrame();
            return true;
        }

        private void WriteFrame()
        {
            var t = recorded.transform;
            storage.Write(new ReplayFrame
            {
                Identity = recorded.ReplayIdentity,
                Time = elapsed,
                Position = t.position,
                Rotation = t.rotation,
            });
        }
    }

    public partial class ReplayPlaybackOperation
    {
        private readonly ReplayStorage storage;
        private readonly uint identity;
        private readonly ReplayObject target;
        private List<ReplayFrame> frames;
        private bool stopped;
        private float elapsed;
        private int cursor;

        /// <summary>Raised once, when playback has shown the last recorded frame.</summary>
        public UnityEvent OnPlaybackEnd = new UnityEvent();

        internal ReplayPlaybackOperation(ReplayStorage storage, uint identity, ReplayObject target)
        {
            this.storage = storage;
            this.identity = identity;
            this.target = target;
        }

        internal void Begin()
        {
            frames = storage.ReadAll().Where(f => f.Identity == identity).OrderBy(f => f.Time).ToList();
            if (frames.Count > 0) Apply(0f);
            EngineLoop.AddTicker(LoopPhase.Update, Tick);
        }

        public void StopPlayback() => stopped = true;

        private bool Tick()
        {
            if (stopped || storage.IsDisposed || target == null) return false;
            elapsed += Time.deltaTime;
            if (frames.Count > 0) Apply(elapsed);
            if (frames.Count == 0 || elapsed >= frames[frames.Count - 1].Time)
            {
                stopped = true;
                OnPlaybackEnd.Invoke();
                return false;
            }
            return true;
        }

        /// <summary>Puts the target where the recording has it at this time (times only grow,
        /// so the search goes on from the last frame used).</summary>
        private void Apply(float time)
        {
            while (cursor < frames.Count && frames[cursor].Time <= time) cursor++;
            Vector3 position;
            Quaternion rotation;
            if (cursor >= frames.Count)
            {
                var last = frames[frames.Count - 1];
                position = last.Position;
                rotation = last.Rotation;
            }
            else if (cursor == 0)
            {
                position = frames[0].Position;
                rotation = frames[0].Rotation;
            }
            else
            {
                var a = frames[cursor - 1];
                var b = frames[cursor];
                var fraction = (time - a.Time) / (b.Time - a.Time);
                position = Vector3.Lerp(a.Position, b.Position, fraction);
                rotation = Quaternion.Slerp(a.Rotation, b.Rotation, fraction);
            }
            target.transform.SetPositionAndRotation(position, rotation);
        }
    }
}
