// Stand-in for the engine's Random (UnityEngine): a seeded pseudo-random source with the engine's range rules.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random source = new System.Random();

        static Random()
        {
            Engine.Resetting += () => InitState(0);
        }

        public static void InitState(int seed)
        {
            source = new System.Random(seed);
        }

        // 0..1, both ends included.
        public static float value
        {
            get { return (float)(source.Next(0, 16777217) / 16777216.0); }
        }

        // Max is inclusive for floats.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        // Max is exclusive for ints (min is returned when they are equal).
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            if (minInclusive < maxExclusive)
            {
                return minInclusive + source.Next(maxExclusive - minInclusive);
            }
            return maxExclusive + 1 + source.Next(minInclusive - maxExclusive);
        }
    }
}
