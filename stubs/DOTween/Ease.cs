// Stand-in for DOTween's Ease enum and ease equations (DG.Tweening, outside library): the standard easing curves, computed here.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// This enum lacks DOTween's Flash, InFlash, OutFlash and InOutFlash eases and its internal
    /// members, so code that names them does not compile against this stub.
    /// </summary>
    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    internal static class EaseFunctions
    {
        /// <summary>
        /// Back eases always use this fixed overshoot, which is DOTween's default; this stub has no
        /// SetEase overload taking an overshoot or period, which DOTween offers to change it.
        /// </summary>
        const float S = 1.70158f;
        const double HalfPi = Math.PI / 2;

        public static float Evaluate(Ease e, AnimationCurve curve, float t)
        {
            if (curve != null) return curve.Evaluate(t);
            double x = t;
            switch (e) {
                case Ease.Linear: return t;
                case Ease.InSine: return (float)(1 - Math.Cos(x * HalfPi));
                case Ease.OutSine: return (float)Math.Sin(x * HalfPi);
                case Ease.InOutSine: return (float)(-0.5 * (Math.Cos(Math.PI * x) - 1));
                case Ease.InQuad: return In(t, 2);
                case Ease.Unset:
                case Ease.OutQuad: return Out(t, 2);
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.InCubic: return In(t, 3);
                case Ease.OutCubic: return Out(t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return In(t, 4);
                case Ease.OutQuart: return Out(t, 4);
                case Ease.InOutQuart: return InOut(t, 4);
                case Ease.InQuint: return In(t, 5);
                case Ease.OutQuint: return Out(t, 5);
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InExpo: return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (x - 1));
                case Ease.OutExpo: return t >= 1 ? 1 : (float)(1 - Math.Pow(2, -10 * x));
                case Ease.InOutExpo:
                    if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
                    return x < 0.5 ? (float)(0.5 * Math.Pow(2, 20 * x - 10)) : (float)(1 - 0.5 * Math.Pow(2, -20 * x + 10));
                case Ease.InCirc: return (float)(1 - Math.Sqrt(1 - x * x));
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (x - 1) * (x - 1));
                case Ease.InOutCirc:
                    return x < 0.5 ? (float)(0.5 * (1 - Math.Sqrt(1 - 4 * x * x))) : (float)(0.5 * (Math.Sqrt(1 - (2 * x - 2) * (2 * x - 2)) + 1));
                case Ease.InElastic: return 1 - OutElastic(1 - t);
                case Ease.OutElastic: return OutElastic(t);
                case Ease.InOutElastic: return t < 0.5f ? 0.5f * (1 - OutElastic(1 - 2 * t)) : 0.5f * OutElastic(2 * t - 1) + 0.5f;
                case Ease.InBack: return t * t * ((S + 1) * t - S);
                case Ease.OutBack: { float u = t - 1; return u * u * ((S + 1) * u + S) + 1; }
                case Ease.InOutBack:
                    {
                        float s2 = S * 1.525f, u = t * 2;
                        if (u < 1) return 0.5f * (u * u * ((s2 + 1) * u - s2));
                        u -= 2;
                        return 0.5f * (u * u * ((s2 + 1) * u + s2) + 2);
                    }
                case Ease.InBounce: return 1 - OutBounce(1 - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1 - OutBounce(1 - 2 * t)) : 0.5f * OutBounce(2 * t - 1) + 0.5f;
            }
            return t;
        }

        static float In(float t, int p) { return (float)Math.Pow(t, p); }
        static float Out(float t, int p) { return 1 - (float)Math.Pow(1 - t, p); }
        static float InOut(float t, int p) { return t < 0.5f ? In(2 * t, p) / 2 : 1 - In(2 - 2 * t, p) / 2; }

        static float OutElastic(float t)
        {
            if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
            const double period = 0.3;
            return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - period / 4) * (2 * Math.PI) / period) + 1);
        }

        static float OutBounce(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5 / 2.75) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }
}
