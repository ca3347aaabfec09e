using UnityEngine;

/// <summary>
/// Easing curves from one value to another. t is clamped to [0,1], so t >= 1 gives exactly to.
/// </summary>
public static class EaseFunctions
{
    /// <summary>
    /// Linear, then each family as In, Out, InOut in that order.
    /// </summary>
    public enum EaseType
    {
        Linear,
        QuadraticIn, QuadraticOut, QuadraticInOut,
        CubicIn, CubicOut, CubicInOut,
        QuarticIn, QuarticOut, QuarticInOut,
        QuinticIn, QuinticOut, QuinticInOut,
        SinusoidalIn, SinusoidalOut, SinusoidalInOut,
        ExponentialIn, ExponentialOut, ExponentialInOut,
        CircularIn, CircularOut, CircularInOut,
        ElasticIn, ElasticOut, ElasticInOut,
        BackIn, BackOut, BackInOut,
        BounceIn, BounceOut, BounceInOut
    }

    public static float Ease(EaseType type, float from, float to, float t)
    {
        // Written so that NaN (0/0 progress) also counts as finished.
        if (!(t < 1f))
        {
            return to;
        }
        if (t <= 0f)
        {
            return from;
        }
        return from + (to - from) * Evaluate(type, t);
    }

    /// <summary>
    /// Eased progress for t in (0,1): Out mirrors the In curve, InOut joins In and Out at 0.5.
    /// </summary>
    static float Evaluate(EaseType type, float t)
    {
        if (type == EaseType.Linear)
        {
            return t;
        }

        int family = ((int)type - 1) / 3;
        switch (((int)type - 1) % 3)
        {
            case 0:
                return In(family, t);
            case 1:
                return 1f - In(family, 1f - t);
            default:
                return t < 0.5f ? In(family, 2f * t) * 0.5f : 1f - In(family, 2f - 2f * t) * 0.5f;
        }
    }

    static float In(int family, float t)
    {
        switch (family)
        {
            case 0:
                return t * t;
            case 1:
                return t * t * t;
            case 2:
                return t * t * t * t;
            case 3:
                return t * t * t * t * t;
            case 4:
                return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
            case 5:
                return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case 6:
                return 1f - Mathf.Sqrt(1f - t * t);
            case 7:
                if (t <= 0f || t >= 1f)
                {
                    return t;
                }
                // Period 0.3, starting a quarter period before the end.
                return -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
            case 8:
                const float overshoot = 1.70158f;
                return t * t * ((overshoot + 1f) * t - overshoot);
            default:
                return 1f - BounceOut(1f - t);
        }
    }

    static float BounceOut(float t)
    {
        if (t < 1f / 2.75f)
        {
            return 7.5625f * t * t;
        }
        if (t < 2f / 2.75f)
        {
            t -= 1.5f / 2.75f;
            return 7.5625f * t * t + 0.75f;
        }
        if (t < 2.5f / 2.75f)
        {
            t -= 2.25f / 2.75f;
            return 7.5625f * t * t + 0.9375f;
        }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }
}
