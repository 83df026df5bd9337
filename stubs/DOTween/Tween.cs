// Stand-in for DOTween's DG.Tweening.Tween, Tweener and Sequence: tweens run for real on the
// frame loop (after LateUpdate), in game time or, with SetUpdate(true), in unscaled time. A
// tweener reads its start value when it starts (after its delay) and lands on its end value; a
// sequence plays its tweens on one timeline. Loops, eases, delays and callbacks work as in
// DOTween.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.StandIn;

namespace DG.Tweening
{
    public abstract partial class Tween
    {
        internal object target;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;
        internal float delay;
        internal bool isIndependentUpdate;
        internal bool autoKill = true;

        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool startupDone;
        internal float elapsedDelay;

        /// <summary>Time played since the delay ended, over all loops.</summary>
        internal float position;

        private int appliedLoop;

        internal Sequence sequenceParent;
        internal float sequencedPosition;

        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;

        private TaskCompletionSource<bool> completion;

        internal Tween() { }

        /// <summary>The whole length without the delay: infinite for infinite loops.</summary>
        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        /// <summary>Reads the start values; runs once, when the tween first plays.</summary>
        internal abstract void Startup();

        /// <summary>Applies the values at this eased fraction of one loop; completedLoops counts the
        /// loops an incremental tween has added.</summary>
        internal abstract void ApplyEased(float eased, int completedLoops);

        /// <summary>Starts ticking in the frame loop, as a tween that is not in a sequence.</summary>
        internal void Launch()
        {
            DOTween.Track(this);
            EngineLoop.AddTicker(LoopPhase.PostLateUpdate, Tick);
        }

        private bool Tick()
        {
            if (!active || sequenceParent != null) return false;
            if (target is UnityEngine.Object o && o == null)
            {
                // The target was destroyed: the tween dies with it, as in DOTween's safe mode.
                Kill(false);
                return false;
            }
            if (!isPlaying) return true;
            try
            {
                Advance(isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: a tween's target or value could not be set and the tween was killed: " + e.Message);
                Kill(false);
            }
            return active;
        }

        /// <summary>Plays this much time: first the delay, then the tween.</summary>
        private void Advance(float deltaTime)
        {
            if (elapsedDelay < delay)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay) return;
                deltaTime = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            Goto(position + deltaTime);
            if (isComplete)
            {
                isPlaying = false;
                if (autoKill) Kill(false);
            }
        }

        /// <summary>
        /// Moves the tween to this time after its delay and applies its values there: the loop it
        /// falls in, that loop's direction (Yoyo plays every other loop backwards) and the ease.
        /// OnComplete runs when it reaches the end.
        /// </summary>
        internal void Goto(float to)
        {
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }

            var full = FullDuration;
            to = Math.Max(0f, Math.Min(to, full));
            position = to;

            var complete = loops >= 0 && to >= full;
            int loop;
            float inLoop;
            if (complete)
            {
                loop = Math.Max(loops - 1, 0);
                inLoop = duration;
            }
            else if (duration <= 0f)
            {
                loop = 0;
                inLoop = 0f;
            }
            else
            {
                loop = (int)(to / duration);
                inLoop = to - loop * duration;
            }

            if (this is Sequence && loop > appliedLoop)
            {
                // A sequence finishes the loop it leaves before it starts the next one.
                ApplyEased(LoopEnd(appliedLoop), loopType == LoopType.Incremental ? appliedLoop : 0);
            }
            appliedLoop = loop;

            var backwards = loopType == LoopType.Yoyo && loop % 2 == 1;
            var eased = duration <= 0f ? (backwards ? 0f : 1f) : EaseCurves.Evaluate(easeType, backwards ? duration - inLoop : inLoop, duration);
            ApplyEased(eased, loopType == LoopType.Incremental ? loop : 0);
            Callback(onUpdate);

            var wasComplete = isComplete;
            isComplete = complete;
            if (complete && !wasComplete)
            {
                Callback(onComplete);
                completion?.TrySetResult(true);
            }
        }

        private float LoopEnd(int loop) => loopType == LoopType.Yoyo && loop % 2 == 1 ? 0f : 1f;

        /// <summary>Runs a callback of the game; its error is logged and the tween goes on, as in
        /// DOTween's safe mode.</summary>
        private static void Callback(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>Kills the tween, first sending it to its end when complete is true. A tween
        /// inside a sequence is not killed on its own.</summary>
        internal void Kill(bool complete)
        {
            if (!active) return;
            if (sequenceParent != null)
            {
                Debug.LogWarning("DOTween: a tween inside a sequence cannot be killed on its own.");
                return;
            }
            if (complete && !isComplete)
            {
                if (loops < 0) loops = duration > 0f ? (int)(position / duration) + 1 : 1;
                Goto(FullDuration);
            }
            Deactivate();
            DOTween.Untrack(this);
        }

        internal virtual void Deactivate()
        {
            active = false;
            isPlaying = false;
            completion?.TrySetResult(true);
        }

        /// <summary>A task that ends when the tween completes or is killed.</summary>
        internal Task CompletionTask()
        {
            if (!active || isComplete) return Task.CompletedTask;
            completion ??= new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            return completion.Task;
        }
    }

    /// <summary>A tween of one value, from what its getter gives when it starts to its end value.</summary>
    public partial class Tweener : Tween
    {
        private readonly Func<Action<float>> startup;
        private Action<float> apply;

        /// <param name="startup">Reads the start value and gives the action that applies the value
        /// at an eased fraction of the change (beyond 1 for later incremental loops).</param>
        internal Tweener(object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            this.duration = Math.Max(0f, duration);
            this.startup = startup;
            Launch();
        }

        internal override void Startup() => apply = startup();

        internal override void ApplyEased(float eased, int completedLoops) => apply(eased + completedLoops);
    }

    /// <summary>Tweens placed on one timeline; its ease maps the whole timeline.</summary>
    public sealed partial class Sequence : Tween
    {
        private readonly List<Tween> children = new List<Tween>();
        private float lastInsertTime;
        private float lastTime;

        internal Sequence()
        {
            easeType = Ease.Linear;
            Launch();
        }

        /// <summary>Places a tween at this time, its delay added to the time. It then plays only
        /// as part of the sequence.</summary>
        internal void Place(float atPosition, Tween tween)
        {
            if (tween == null || !tween.active || tween.sequenceParent != null || tween == this)
            {
                Debug.LogWarning("DOTween: a tween that is null, killed or already in a sequence cannot be added to a sequence.");
                return;
            }
            DOTween.Untrack(tween);
            atPosition += tween.delay;
            tween.delay = tween.elapsedDelay = 0f;
            if (tween.loops < 0) tween.loops = 1;
            tween.autoKill = false;
            tween.isPlaying = true;
            tween.sequenceParent = this;
            tween.sequencedPosition = atPosition;
            lastInsertTime = atPosition;
            children.Add(tween);
            duration = Math.Max(duration, atPosition + tween.FullDuration);
        }

        internal void Append(Tween tween) => Place(duration, tween);

        internal void Join(Tween tween) => Place(lastInsertTime, tween);

        internal override void Startup() { }

        /// <summary>Moves every tween that the timeline has reached to its own time; going back,
        /// later tweens are moved first so that earlier ones set the values last.</summary>
        internal override void ApplyEased(float eased, int completedLoops)
        {
            var time = eased * duration;
            var backwards = time < lastTime;
            lastTime = time;
            for (var i = 0; i < children.Count; i++)
            {
                var child = children[backwards ? children.Count - 1 - i : i];
                var local = time - child.sequencedPosition;
                if (!child.startupDone && local < 0f) continue;
                var to = Math.Max(0f, Math.Min(local, child.FullDuration));
                if (child.startupDone && child.position == to) continue;
                child.Goto(to);
            }
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            foreach (var child in children) child.Deactivate();
        }
    }
}
