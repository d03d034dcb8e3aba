// Stand-in for the Unity engine: Random (a seeded System.Random, seeded differently at each start as Unity does; a run is repeatable once Random.seed is set).
namespace UnityEngine
{
    public sealed class Random
    {
        // A new seed at each start, as Unity's; a test that checks a rolled value sets Random.seed itself.
        private static int s_Seed = System.Random.Shared.Next();
        private static System.Random s_Rng = new System.Random(s_Seed);

        // Setting the seed restarts the sequence.
        public static int seed
        {
            get { return s_Seed; }
            set
            {
                s_Seed = value;
                s_Rng = new System.Random(value);
            }
        }

        // A number in [0, 1], both ends included.
        public static float value
        {
            get { return s_Rng.Next(0, (1 << 24) + 1) / (float)(1 << 24); }
        }

        // min inclusive, max inclusive.
        public static float Range(float min, float max)
        {
            float t = value;
            return min + (max - min) * t;
        }

        // min inclusive, max exclusive; when max < min the range runs down from min (max exclusive); min when equal.
        public static int Range(int min, int max)
        {
            if (min < max)
                return (int)(min + NextLong((long)max - min));
            if (min > max)
                return (int)(min - NextLong((long)min - max));
            return min;
        }

        private static long NextLong(long exclusiveMax)
        {
            return s_Rng.NextInt64(exclusiveMax);
        }
    }
}
