// Stand-in for DOTween's DG.Tweening.TweenSettingsExtensions and TweenExtensions: the chained
// settings of a tween (ease, loops, delay, update type, callbacks), the sequence builders, and the
// controls (Play, Kill, Duration, waiting for completion). A null tween is ignored, as in DOTween.
using System.Threading.Tasks;
using UnityEngine;

namespace DG.Tweening
{
    public static partial class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active) t.easeType = ease;
            return t;
        }

        /// <summary>True runs the tween in unscaled time, so Time.timeScale does not slow it.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null && t.active) t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        /// <summary>Loops -1 loops for ever (once, if the tween is then added to a sequence).
        /// Set before the tween starts.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || !t.active || t.startupDone || t.sequenceParent != null) return t;
            t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        /// <summary>Waits this long before starting; inside a sequence, set it before the tween
        /// is added.</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && t.active && !t.startupDone && t.sequenceParent == null) t.delay = Mathf.Max(0f, delay);
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onComplete = action;
            return t;
        }

        /// <summary>Adds the tween at the end of the sequence.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && s.active) s.Append(t);
            return s;
        }

        /// <summary>Adds the tween at the time of the last one added.</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s != null && s.active) s.Join(t);
            return s;
        }

        /// <summary>Adds the tween at this time of the sequence.</summary>
        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (s != null && s.active) s.Place(atPosition, t);
            return s;
        }
    }

    public static partial class TweenExtensions
    {
        /// <summary>Plays a paused tween; a tween plays by itself once created.</summary>
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && !t.isComplete && t.sequenceParent == null) t.isPlaying = true;
            return t;
        }

        /// <summary>Kills the tween; with complete true it first jumps to its end (OnComplete
        /// runs).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null) t.Kill(complete);
        }

        /// <summary>The length without the delay, with its loops (infinite for infinite loops) or
        /// of one loop.</summary>
        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null) return 0f;
            return includeLoops ? t.FullDuration : t.duration;
        }

        /// <summary>A task that ends when the tween completes or is killed.</summary>
        public static Task AsyncWaitForCompletion(this Tween t)
        {
            return t == null ? Task.CompletedTask : t.CompletionTask();
        }
    }
}
