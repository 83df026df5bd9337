// Stand-in for DOTween's DG.Tweening.DOTween: creates tweens of any value through a getter and a
// setter, creates sequences, and kills the running tweens of a target.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.StandIn;

namespace DG.Tweening
{
    public partial class DOTween
    {
        /// <summary>The tweens that run on their own (not inside a sequence) and are not killed.</summary>
        private static readonly List<Tween> running = new List<Tween>();
        private static readonly LoopSession session = new LoopSession();

        /// <summary>Tweens of an earlier run of the frame loop (before EngineLoop.Reset) are
        /// forgotten: the reset dropped their tickers.</summary>
        private static void ForgetEarlierRun()
        {
            if (session.Changed()) running.Clear();
        }

        internal static void Track(Tween tween)
        {
            ForgetEarlierRun();
            running.Add(tween);
        }

        internal static void Untrack(Tween tween) => running.Remove(tween);

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => new Tweener(null, duration, () =>
            {
                var start = getter();
                return e => setter(start + (endValue - start) * e);
            });

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => new Tweener(null, duration, () =>
            {
                var start = getter();
                return e => setter(Vector3.LerpUnclamped(start, endValue, e));
            });

        /// <summary>Tweens a rotation through its Euler angles to endValue, each angle the shorter
        /// way.</summary>
        public static Tweener To(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration)
            => new Tweener(null, duration, ShortcutExtensions.EulerStartup(getter, setter, endValue, RotateMode.Fast));

        /// <summary>Kills the running tweens whose target is targetOrId, first sending them to their
        /// end when complete is true. Gives how many were killed.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            ForgetEarlierRun();
            if (targetOrId == null) return 0;
            var matching = running.Where(t => ReferenceEquals(t.target, targetOrId) || Equals(t.target, targetOrId)).ToList();
            foreach (var tween in matching) tween.Kill(complete);
            return matching.Count;
        }
    }
}
