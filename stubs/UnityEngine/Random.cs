// Stand-in for UnityEngine.Random (Unity 4): Range over a seedable generator (Random.seed = n reseeds).
namespace UnityEngine
{
    public static class Random
    {
        static int s = System.Environment.TickCount;
        static System.Random gen = new System.Random(s);

        public static int seed { get { return s; } set { s = value; gen = new System.Random(value); } }
        // int: max excluded (min when max <= min); float: both ends included.
        public static int Range(int min, int max) { return max <= min ? min : gen.Next(min, max); }
        /// <summary>
        /// NextDouble stays below 1, so max is never returned, unlike Unity's float Range, which
        /// includes it.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)gen.NextDouble() * (max - min); }
    }
}
