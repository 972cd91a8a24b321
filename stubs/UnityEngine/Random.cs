// Stand-in for UnityEngine.Random (the Unity engine is not here): the members that src calls.
// One System.Random with a fixed seed, so that runs repeat.
using System;

namespace UnityEngine
{
	public static class Random
	{
		const int seed = 12345;
		static System.Random rng = new System.Random(seed);

		internal static void Reset()
		{
			rng = new System.Random(seed);
		}

		// 0..1, both ends included.
		public static float value
		{
			get { return (float)(rng.Next() / (double)(int.MaxValue - 1)); }
		}

		// min..max, both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min..max-1: max is excluded unless it equals min. When max < min, max+1..min.
		public static int Range(int min, int max)
		{
			if (min < max)
				return rng.Next(min, max);
			if (min == max)
				return min;
			return max + 1 + rng.Next(min - max);
		}

		// A point uniformly spread over the disc of radius 1.
		public static Vector2 insideUnitCircle
		{
			get
			{
				double radius = Math.Sqrt(value);
				double angle = value * 2.0 * Math.PI;
				return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
			}
		}
	}
}
