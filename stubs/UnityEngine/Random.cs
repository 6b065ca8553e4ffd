// Stand-in for UnityEngine.Random: a xorshift128 generator; InitState makes a run repeatable.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static uint s_X, s_Y, s_Z, s_W;

        static Random() { InitState(Environment.TickCount); }

        public static void InitState(int seed)
        {
            s_X = (uint)seed;
            s_Y = s_X * 1812433253u + 1u;
            s_Z = s_Y * 1812433253u + 1u;
            s_W = s_Z * 1812433253u + 1u;
        }

        static uint Next()
        {
            uint t = s_X ^ (s_X << 11);
            s_X = s_Y;
            s_Y = s_Z;
            s_Z = s_W;
            s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
            return s_W;
        }

        /// <summary>0 to 1, both included.</summary>
        public static float value { get { return (Next() & 0x7FFFFF) / (float)0x7FFFFF; } }

        /// <summary>min to max, both included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>min included, max excluded (min when they are equal).</summary>
        public static int Range(int min, int max)
        {
            if (min == max)
                return min;
            long span = (long)max - min;
            long r = Next() % Math.Abs(span);
            return (int)(span > 0 ? min + r : min - r);
        }
    }
}
