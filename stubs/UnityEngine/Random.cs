// Stand-in for UnityEngine.Random (Unity engine): a generator seeded by the clock; Range(int, int) excludes
// its max, Range(float, float) includes it, as Unity's.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        public static float Range(float min, float max) { return min + (max - min) * (float)(rng.Next(0, (1 << 24) + 1) / (double)(1 << 24)); }
    }
}
