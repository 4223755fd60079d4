// Stand-in for UnityEngine (Random): Range(float) inclusive, Range(int) max exclusive, on a seedable System.Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        /// <summary>Restarts the sequence from a seed (tests use it for repeatable runs).</summary>
        public static void InitState(int seed) { rng = new System.Random(seed); }

        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);

        /// <summary>min when equal; when min &gt; max the result lies in (max, min], as Unity does.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return rng.Next(minInclusive, maxExclusive);
            if (minInclusive == maxExclusive) return minInclusive;
            return rng.Next(maxExclusive + 1, minInclusive + 1);
        }
    }
}
