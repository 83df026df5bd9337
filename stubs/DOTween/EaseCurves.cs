// Part of the DOTween stand-in: the standard easing equations (sine, power, exponential,
// circular, elastic, back, bounce), as a fraction of the change at a point of the duration.
using System;

namespace DG.Tweening
{
    internal static partial class EaseCurves
    {
        /// <summary>
        /// In this stub the back overshoot and the elastic periods are fixed and the elastic
        /// amplitude is 1, unlike DOTween, where SetEase can take an overshoot, or an amplitude and
        /// a period, for each tween.
        /// </summary>
        private const float BackOvershoot = 1.70158f;
        private const float HalfPi = (float)(Math.PI / 2.0);
        private const float TwoPi = (float)(Math.PI * 2.0);

        /// <summary>The eased fraction at time t of a duration d (0 at the start, 1 at the end;
        /// elastic and back curves go beyond).</summary>
        public static float Evaluate(Ease ease, float t, float d)
        {
            if (d <= 0f) return 1f;
            var p = Math.Min(Math.Max(t / d, 0f), 1f);
            switch (ease)
            {
                case Ease.Linear: return p;
                case Ease.InSine: return 1f - (float)Math.Cos(p * HalfPi);
                case Ease.OutSine: return (float)Math.Sin(p * HalfPi);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * p) - 1f);
                case Ease.InQuad: return In(p, 2);
                case Ease.InOutQuad: return InOut(p, 2);
                case Ease.InCubic: return In(p, 3);
                case Ease.OutCubic: return Out(p, 3);
                case Ease.InOutCubic: return InOut(p, 3);
                case Ease.InQuart: return In(p, 4);
                case Ease.OutQuart: return Out(p, 4);
                case Ease.InOutQuart: return InOut(p, 4);
                case Ease.InQuint: return In(p, 5);
                case Ease.OutQuint: return Out(p, 5);
                case Ease.InOutQuint: return InOut(p, 5);
                case Ease.InExpo: return p <= 0f ? 0f : (float)Math.Pow(2, 10 * (p - 1f));
                case Ease.OutExpo: return p >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * p);
                case Ease.InOutExpo:
                    if (p <= 0f) return 0f;
                    if (p >= 1f) return 1f;
                    return p < 0.5f
                        ? 0.5f * (float)Math.Pow(2, 20 * p - 10)
                        : 1f - 0.5f * (float)Math.Pow(2, -20 * p + 10);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1f - p * p);
                case Ease.OutCirc: return (float)Math.Sqrt(1f - (p - 1f) * (p - 1f));
                case Ease.InOutCirc:
                    return p < 0.5f
                        ? 0.5f * (1f - (float)Math.Sqrt(1f - 4f * p * p))
                        : 0.5f * ((float)Math.Sqrt(1f - (2f * p - 2f) * (2f * p - 2f)) + 1f);
                case Ease.InElastic: return InElastic(p, 0.3f);
                case Ease.OutElastic: return 1f - InElastic(1f - p, 0.3f);
                case Ease.InOutElastic:
                    return p < 0.5f
                        ? 0.5f * InElastic(2f * p, 0.45f)
                        : 1f - 0.5f * InElastic(2f - 2f * p, 0.45f);
                case Ease.InBack: return InBack(p, BackOvershoot);
                case Ease.OutBack: return 1f - InBack(1f - p, BackOvershoot);
                case Ease.InOutBack:
                    return p < 0.5f
                        ? 0.5f * InBack(2f * p, BackOvershoot * 1.525f)
                        : 1f - 0.5f * InBack(2f - 2f * p, BackOvershoot * 1.525f);
                case Ease.InBounce: return 1f - OutBounce(1f - p);
                case Ease.OutBounce: return OutBounce(p);
                case Ease.InOutBounce:
                    return p < 0.5f ? 0.5f * (1f - OutBounce(1f - 2f * p)) : 0.5f + 0.5f * OutBounce(2f * p - 1f);
                default:
                    // Unset and OutQuad: DOTween's default ease.
                    return Out(p, 2);
            }
        }

        private static float In(float p, int power) => (float)Math.Pow(p, power);

        private static float Out(float p, int power) => 1f - (float)Math.Pow(1f - p, power);

        private static float InOut(float p, int power)
            => p < 0.5f ? 0.5f * (float)Math.Pow(2f * p, power) : 1f - 0.5f * (float)Math.Pow(2f - 2f * p, power);

        /// <summary>A sine wave of this period whose amplitude grows exponentially up to 1.</summary>
        private static float InElastic(float p, float period)
        {
            if (p <= 0f) return 0f;
            if (p >= 1f) return 1f;
            var shift = period / 4f;
            return -(float)(Math.Pow(2, 10 * (p - 1f)) * Math.Sin((p - 1f - shift) * TwoPi / period));
        }

        /// <summary>Pulls back by the overshoot before going forward.</summary>
        private static float InBack(float p, float overshoot) => p * p * ((overshoot + 1f) * p - overshoot);

        private static float OutBounce(float p)
        {
            const float n = 7.5625f;
            const float d = 2.75f;
            if (p < 1f / d) return n * p * p;
            if (p < 2f / d)
            {
                p -= 1.5f / d;
                return n * p * p + 0.75f;
            }
            if (p < 2.5f / d)
            {
                p -= 2.25f / d;
                return n * p * p + 0.9375f;
            }
            p -= 2.625f / d;
            return n * p * p + 0.984375f;
        }
    }
}
