// Stand-in for Slate's Easing: the standard easing curves, computed, between two values.
using System;

namespace Slate
{
    public enum EaseType
    {
        Linear,
        QuadraticIn, QuadraticOut, QuadraticInOut,
        QuarticIn, QuarticOut, QuarticInOut,
        QuinticIn, QuinticOut, QuinticInOut,
        CubicIn, CubicOut, CubicInOut,
        ExponentialIn, ExponentialOut, ExponentialInOut,
        CircularIn, CircularOut, CircularInOut,
        SinusoidalIn, SinusoidalOut, SinusoidalInOut,
        ElasticIn, ElasticOut, ElasticInOut,
        BounceIn, BounceOut, BounceInOut,
        BackIn, BackOut, BackInOut
    }

    public static class Easing
    {
        // t is clamped: at or below 0 gives from, at or above 1 gives exactly to.
        public static float Ease(EaseType type, float from, float to, float t)
        {
            if (t <= 0f) { return from; }
            if (t >= 1f) { return to; }
            return from + (to - from) * Function(type, t);
        }

        static float Function(EaseType type, float t)
        {
            switch (type)
            {
                case EaseType.QuadraticIn: return t * t;
                case EaseType.QuadraticOut: return 1f - Pow(1f - t, 2);
                case EaseType.QuadraticInOut: return InOut(t, 2);
                case EaseType.CubicIn: return t * t * t;
                case EaseType.CubicOut: return 1f - Pow(1f - t, 3);
                case EaseType.CubicInOut: return InOut(t, 3);
                case EaseType.QuarticIn: return Pow(t, 4);
                case EaseType.QuarticOut: return 1f - Pow(1f - t, 4);
                case EaseType.QuarticInOut: return InOut(t, 4);
                case EaseType.QuinticIn: return Pow(t, 5);
                case EaseType.QuinticOut: return 1f - Pow(1f - t, 5);
                case EaseType.QuinticInOut: return InOut(t, 5);
                case EaseType.ExponentialIn: return (float)Math.Pow(2, 10 * (t - 1));
                case EaseType.ExponentialOut: return 1f - (float)Math.Pow(2, -10 * t);
                case EaseType.ExponentialInOut:
                    return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
                case EaseType.CircularIn: return 1f - (float)Math.Sqrt(1 - t * t);
                case EaseType.CircularOut: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case EaseType.CircularInOut:
                    return t < 0.5f
                        ? 0.5f * (1f - (float)Math.Sqrt(1 - 4 * t * t))
                        : 0.5f * ((float)Math.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1f);
                case EaseType.SinusoidalIn: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case EaseType.SinusoidalOut: return (float)Math.Sin(t * Math.PI / 2);
                case EaseType.SinusoidalInOut: return 0.5f * (1f - (float)Math.Cos(Math.PI * t));
                case EaseType.ElasticIn: return 1f - ElasticOut(1f - t);
                case EaseType.ElasticOut: return ElasticOut(t);
                case EaseType.ElasticInOut:
                    return t < 0.5f ? 0.5f * (1f - ElasticOut(1f - 2 * t)) : 0.5f * (1f + ElasticOut(2 * t - 1));
                case EaseType.BounceIn: return 1f - BounceOut(1f - t);
                case EaseType.BounceOut: return BounceOut(t);
                case EaseType.BounceInOut:
                    return t < 0.5f ? 0.5f * (1f - BounceOut(1f - 2 * t)) : 0.5f * (1f + BounceOut(2 * t - 1));
                case EaseType.BackIn: return BackIn(t);
                case EaseType.BackOut: return 1f - BackIn(1f - t);
                case EaseType.BackInOut:
                    return t < 0.5f ? 0.5f * BackIn(2 * t) : 0.5f * (2f - BackIn(2 - 2 * t));
                default: return t;
            }
        }

        static float Pow(float t, int n)
        {
            return (float)Math.Pow(t, n);
        }

        static float InOut(float t, int n)
        {
            return t < 0.5f ? 0.5f * Pow(2 * t, n) : 1f - 0.5f * Pow(2 - 2 * t, n);
        }

        static float ElasticOut(float t)
        {
            return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * (2 * Math.PI) / 0.3) + 1);
        }

        static float BounceOut(float t)
        {
            if (t < 1f / 2.75f) { return 7.5625f * t * t; }
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }

        static float BackIn(float t)
        {
            const float s = 1.70158f;
            return t * t * ((s + 1f) * t - s);
        }
    }
}
