// Stand-in for DOTween's DG.Tweening.ShortcutExtensions: the Transform tweens the game starts
// (move, local move and its axes, rotate, local rotate, scale). Each tween's target is the
// transform, so DOTween.Kill(transform) stops it.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Vector3Tween(target, () => target.position, v => target.position = v, endValue, duration, snapping);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Vector3Tween(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);

        /// <summary>Moves the local X only; the other axes keep what they have each frame.</summary>
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => AxisTween(target, () => target.localPosition.x, x =>
            {
                var p = target.localPosition;
                target.localPosition = new Vector3(x, p.y, p.z);
            }, endValue, duration, snapping);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => AxisTween(target, () => target.localPosition.y, y =>
            {
                var p = target.localPosition;
                target.localPosition = new Vector3(p.x, y, p.z);
            }, endValue, duration, snapping);

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
            => AxisTween(target, () => target.localPosition.z, z =>
            {
                var p = target.localPosition;
                target.localPosition = new Vector3(p.x, p.y, z);
            }, endValue, duration, snapping);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => new Tweener(target, duration, EulerStartup(() => target.rotation, q => target.rotation = q, endValue, mode));

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => new Tweener(target, duration, EulerStartup(() => target.localRotation, q => target.localRotation = q, endValue, mode));

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => Vector3Tween(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);

        /// <summary>Scales every axis to the same value.</summary>
        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
            => AxisTween(target, () => target.localScale.y, y =>
            {
                var s = target.localScale;
                target.localScale = new Vector3(s.x, y, s.z);
            }, endValue, duration, false);

        private static Tweener Vector3Tween(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, bool snapping)
            => new Tweener(target, duration, () =>
            {
                var start = getter();
                return e =>
                {
                    var v = Vector3.LerpUnclamped(start, endValue, e);
                    setter(snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v);
                };
            });

        internal static Tweener AxisTween(object target, Func<float> getter, Action<float> setter, float endValue, float duration, bool snapping)
            => new Tweener(target, duration, () =>
            {
                var start = getter();
                return e =>
                {
                    var v = start + (endValue - start) * e;
                    setter(snapping ? Mathf.Round(v) : v);
                };
            });

        /// <summary>
        /// The start of a rotation tween through Euler angles. Fast turns each angle the shorter
        /// way; FastBeyond360 goes straight to the given angles; the Add modes turn by the given
        /// angles, about the world or the local axes.
        /// </summary>
        internal static Func<Action<float>> EulerStartup(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, RotateMode mode)
            => () =>
            {
                var start = getter();
                var from = start.eulerAngles;
                switch (mode)
                {
                    case RotateMode.WorldAxisAdd:
                        return e => setter(Quaternion.Euler(endValue * e) * start);
                    case RotateMode.LocalAxisAdd:
                        return e => setter(start * Quaternion.Euler(endValue * e));
                    case RotateMode.FastBeyond360:
                        return e => setter(Quaternion.Euler(Vector3.LerpUnclamped(from, endValue, e)));
                    default:
                        var change = new Vector3(
                            Mathf.DeltaAngle(from.x, endValue.x),
                            Mathf.DeltaAngle(from.y, endValue.y),
                            Mathf.DeltaAngle(from.z, endValue.z));
                        return e => setter(Quaternion.Euler(from + change * e));
                }
            };
    }
}
