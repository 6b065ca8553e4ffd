// Stand-in for UnityEngine.Mathf: float maths with the engine's semantics, including a real 2D
// Perlin noise.
using System;

namespace UnityEngine
{
    public struct Mathf
    {
        public static readonly float Epsilon = float.Epsilon;
        public const float Deg2Rad = (float)(Math.PI / 180.0);
        /// <summary>
        /// This is internal here, while Unity's Mathf.Rad2Deg is public.
        /// </summary>
        internal const float Rad2Deg = (float)(180.0 / Math.PI);

        public static float Abs(float f) { return Math.Abs(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Tan(float f) { return (float)Math.Tan(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Log10(float f) { return (float)Math.Log10(f); }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Min(float a, float b) { return a < b ? a : b; }

        public static float Min(params float[] values)
        {
            if (values.Length == 0)
                return 0f;
            float min = values[0];
            foreach (float v in values)
                min = v < min ? v : min;
            return min;
        }

        public static bool Approximately(float a, float b)
        {
            return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
        }

        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float InverseLerp(float a, float b, float value) { return a != b ? Clamp01((value - a) / (b - a)) : 0f; }

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Math.Abs(target - current) <= maxDelta)
                return target;
            return current + Math.Sign(target - current) * maxDelta;
        }

        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }

        static readonly int[] s_Permutation = BuildPermutation();

        static int[] BuildPermutation()
        {
            var p = new int[512];
            for (int i = 0; i < 256; i++)
                p[i] = i;
            uint seed = 0x2545F491;
            for (int i = 255; i > 0; i--)
            {
                seed = seed * 1664525 + 1013904223;
                int j = (int)(seed >> 8) % (i + 1);
                int t = p[i]; p[i] = p[j]; p[j] = t;
            }
            Array.Copy(p, 0, p, 256, 256);
            return p;
        }

        static float Fade(float t) { return t * t * t * (t * (t * 6f - 15f) + 10f); }

        static float Gradient(int hash, float x, float y)
        {
            switch (hash & 7)
            {
                case 0: return x + y;
                case 1: return -x + y;
                case 2: return x - y;
                case 3: return -x - y;
                case 4: return x;
                case 5: return -x;
                case 6: return y;
                default: return -y;
            }
        }

        /// <summary>Gradient noise on a lattice, about 0..1, smooth and repeatable for the same point.</summary>
        public static float PerlinNoise(float x, float y)
        {
            float fx = (float)Math.Floor(x), fy = (float)Math.Floor(y);
            int xi = (int)fx & 255, yi = (int)fy & 255;
            x -= fx;
            y -= fy;
            float u = Fade(x), v = Fade(y);
            int[] p = s_Permutation;
            int a = p[xi] + yi, b = p[xi + 1] + yi;
            float bottom = Lerp(Gradient(p[a], x, y), Gradient(p[b], x - 1f, y), u);
            float top = Lerp(Gradient(p[a + 1], x, y - 1f), Gradient(p[b + 1], x - 1f, y - 1f), u);
            // The result is clamped to 0..1, whereas Unity's PerlinNoise can come out slightly
            // below 0 or above 1.
            return Clamp01((Lerp(bottom, top, v) + 1f) * 0.5f);
        }
    }
}
