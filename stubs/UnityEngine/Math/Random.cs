// Stand-in for Unity's Random: a seedable, deterministic generator (System.Random underneath, fixed default seed).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Rng = new System.Random(0);

        public static void InitState(int seed) { s_Rng = new System.Random(seed); }

        // A float in [0, 1], both ends included as in Unity.
        public static float value { get { return s_Rng.Next(0x1000000 + 1) / (float)0x1000000; } }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
                return (int)(minInclusive + (long)(s_Rng.NextDouble() * ((long)maxExclusive - minInclusive)));
            if (minInclusive > maxExclusive)
                return (int)(minInclusive - (long)(s_Rng.NextDouble() * ((long)minInclusive - maxExclusive)));
            return minInclusive;
        }
    }
}
