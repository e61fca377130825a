// Stand-in for Unity's Random: one shared generator; Range(int, int) excludes max, Range(float, float)
// and value include both ends.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();
        static int seedValue;

        public static int seed
        {
            get { return seedValue; }
            set { seedValue = value; rng = new System.Random(value); }
        }

        public static float value { get { return (float)(rng.Next(0x1000001) / (double)0x1000000); } }

        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            return rng.Next(min, max);
        }

        public static float Range(float min, float max) { return min + (max - min) * value; }
    }
}
