// Stand-in for the engine's Random: System.Random behind the engine's calls, seedable so runs can repeat.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static int currentSeed = InitialSeed();
        private static System.Random rng = new System.Random(currentSeed);

        /// <summary>GAME_RANDOM_SEED when set, else the clock.</summary>
        private static int InitialSeed()
        {
            string s = Environment.GetEnvironmentVariable("GAME_RANDOM_SEED");
            return int.TryParse(s, out int seed) ? seed : Environment.TickCount;
        }

        /// <summary>The seed last used; setting it restarts the sequence.</summary>
        public static int seed
        {
            get { return currentSeed; }
            set
            {
                currentSeed = value;
                rng = new System.Random(value);
            }
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value
        {
            get { return rng.Next(0x1000001) / (float)0x1000000; }
        }

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>An int in [min, max); min when they are equal.</summary>
        public static int Range(int min, int max)
        {
            if (min == max)
            {
                return min;
            }
            return min < max ? rng.Next(min, max) : rng.Next(max + 1, min + 1);
        }
    }
}
