// Stand-in for UnityEngine's Random (engine stub for the headless build), backed by System.Random.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Rng = new System.Random();

        // Reseeds so a run can be repeated.
        public static void InitState(int seed) { s_Rng = new System.Random(seed); }

        // 0..1, both ends included.
        public static float value { get { return s_Rng.Next(0, 16777217) / 16777216f; } }

        // Both ends included; min may be above max.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        // max excluded; equal bounds give min; if min > max the result is in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
                return (int)(minInclusive + s_Rng.NextInt64((long)maxExclusive - minInclusive));
            if (minInclusive > maxExclusive)
                return (int)(minInclusive - s_Rng.NextInt64((long)minInclusive - maxExclusive));
            return minInclusive;
        }
    }
}
