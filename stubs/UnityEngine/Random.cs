// Stand-in for Unity's Random: one System.Random, seeded from env FARM_SEED when set (repeatable runs), else the clock.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random _rng = new System.Random(
            int.TryParse(Environment.GetEnvironmentVariable("FARM_SEED"), out int seed) ? seed : Environment.TickCount);

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value => (float)(_rng.Next() / (double)(int.MaxValue - 1));

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;

        /// <summary>An int in [min, max): max excluded; min when they are equal; (max, min] when min is greater.</summary>
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return (int)(min + _rng.NextInt64((long)max - min));
            }
            return min == max ? min : (int)(min - _rng.NextInt64((long)min - max));
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = _rng.NextDouble() * 2 * Math.PI, r = Math.Sqrt(value);
                return new Vector2((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)));
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do
                {
                    v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                } while (v.sqrMagnitude > 1f);
                return v;
            }
        }
    }
}
