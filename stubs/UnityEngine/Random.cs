// Stand-in for UnityEngine's Random (Unity engine): a seeded System.Random (seed 0 at start, or
// InitState's), so that every run draws the same numbers.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random(0);

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // [0, 1], as Unity's value.
        public static float value { get { return (float)(rng.Next(0, 16777217) / 16777216.0); } }
        // min inclusive, max exclusive; min when the range is empty.
        public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : min; }
        // min and max inclusive.
        public static float Range(float min, float max) { return min + (max - min) * value; }
    }
}
