// Stand-in for the Unity engine: Random, the engine's seedable random number generator (xorshift128).
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static int s_nSeed;
		private static uint s_nX;
		private static uint s_nY;
		private static uint s_nZ;
		private static uint s_nW;

		static Random()
		{
			seed = Environment.TickCount;
		}

		// Setting the seed restarts the sequence, so the same seed gives the same numbers.
		public static int seed
		{
			get { return s_nSeed; }
			set
			{
				s_nSeed = value;
				s_nX = (uint)value;
				s_nY = s_nX * 1812433253u + 1u;
				s_nZ = s_nY * 1812433253u + 1u;
				s_nW = s_nZ * 1812433253u + 1u;
			}
		}

		private static uint Next()
		{
			uint t = s_nX ^ (s_nX << 11);
			s_nX = s_nY;
			s_nY = s_nZ;
			s_nZ = s_nW;
			s_nW = s_nW ^ (s_nW >> 19) ^ t ^ (t >> 8);
			return s_nW;
		}

		// A number in [0, 1], both ends included.
		public static float value
		{
			get { return (Next() & 0x7FFFFFu) / 8388607f; }
		}

		// A number in [min, max], both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// A whole number in [min, max): max is excluded; min when max is not above it.
		public static int Range(int min, int max)
		{
			if (max <= min)
			{
				return min;
			}
			return (int)(min + Next() % (uint)((long)max - min));
		}
	}
}
