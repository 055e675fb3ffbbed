// Stand-in for the engine's Random: a seeded xorshift128 generator; a fixed default seed makes every run repeat.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private const int defaultSeed = 12345;
        private static uint s0, s1, s2, s3;

        /// <summary>
        /// Unity seeds this generator differently on each launch rather than with a constant.
        /// </summary>
        static Random() { InitState(defaultSeed); }

        public static void InitState(int seed)
        {
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        private static uint next_uint()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        public static float value => (next_uint() & 0x7FFFFFu) / 8388607f;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive) return minInclusive + (int)(next_uint() % (uint)((long)maxExclusive - minInclusive));
            return minInclusive - (int)(next_uint() % (uint)((long)minInclusive - maxExclusive));
        }
    }
}
