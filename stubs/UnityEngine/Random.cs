// Stand-in for UnityEngine.Random (not Unity's code): a seeded xorshift128 generator of this stand-in's own,
// repeatable run to run (it starts as if InitState(0) had been called). value and Range(float, float)
// include both ends; Range(int, int) leaves out max.
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State
        {
            internal uint s0, s1, s2, s3;
        }

        static State s;

        static Random() { InitState(0); }

        public static State state { get => s; set => s = value; }

        public static void InitState(int seed)
        {
            // Spread the seed over the four words with splitmix64 so that no seed leaves them all zero.
            ulong z = (ulong)(uint)seed;
            uint Next64()
            {
                z += 0x9E3779B97F4A7C15UL;
                ulong v = z;
                v = (v ^ (v >> 30)) * 0xBF58476D1CE4E5B9UL;
                v = (v ^ (v >> 27)) * 0x94D049BB133111EBUL;
                return (uint)(v ^ (v >> 31));
            }
            s.s0 = Next64(); s.s1 = Next64(); s.s2 = Next64(); s.s3 = Next64();
            if ((s.s0 | s.s1 | s.s2 | s.s3) == 0) s.s0 = 1;
        }

        static uint NextUInt()
        {
            uint t = s.s0 ^ (s.s0 << 11);
            s.s0 = s.s1; s.s1 = s.s2; s.s2 = s.s3;
            s.s3 = s.s3 ^ (s.s3 >> 19) ^ t ^ (t >> 8);
            return s.s3;
        }

        public static float value => (NextUInt() & 0x7FFFFF) / 8388607f;

        public static float Range(float min, float max) => min + (max - min) * value;

        public static int Range(int min, int max)
        {
            if (min == max) return min;
            long span = Math.Abs((long)max - min);
            long r = NextUInt() % span;
            return (int)(min < max ? min + r : min - r);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * 2f * Mathf.PI, r = MathF.Sqrt(value);
                return new Vector2(MathF.Cos(angle) * r, MathF.Sin(angle) * r);
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f), angle = value * 2f * Mathf.PI, r = MathF.Sqrt(MathF.Max(0f, 1f - z * z));
                return new Vector3(MathF.Cos(angle) * r, MathF.Sin(angle) * r, z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * MathF.Cbrt(value);
    }
}
