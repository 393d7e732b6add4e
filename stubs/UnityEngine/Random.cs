// Stand-in for UnityEngine.Random: a seeded System.Random, so runs repeat.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random(12345);

        // As in a new process: the same sequence again.
        internal static void Reset() => rng = new System.Random(12345);

        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        public static float Range(float min, float max) => min + (max - min) * (float)rng.NextDouble();
    }
}
