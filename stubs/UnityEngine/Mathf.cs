// Stand-in for the Unity engine: Mathf, float math helpers with Unity's rules (clamped Lerp, banker's rounding, Repeat).
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f)
		{
			return Math.Abs(f);
		}

		public static int Abs(int value)
		{
			return Math.Abs(value);
		}

		public static float Sin(float f)
		{
			return (float)Math.Sin(f);
		}

		public static float Cos(float f)
		{
			return (float)Math.Cos(f);
		}

		public static float Tan(float f)
		{
			return (float)Math.Tan(f);
		}

		public static float Atan(float f)
		{
			return (float)Math.Atan(f);
		}

		public static float Atan2(float y, float x)
		{
			return (float)Math.Atan2(y, x);
		}

		public static float Sqrt(float f)
		{
			return (float)Math.Sqrt(f);
		}

		public static float Pow(float f, float p)
		{
			return (float)Math.Pow(f, p);
		}

		public static float Min(float a, float b)
		{
			return a < b ? a : b;
		}

		public static float Max(float a, float b)
		{
			return a > b ? a : b;
		}

		public static int Max(int a, int b)
		{
			return a > b ? a : b;
		}

		// 1 for zero and positive values, -1 for negative ones.
		public static float Sign(float f)
		{
			return f >= 0f ? 1f : -1f;
		}

		public static float Clamp(float value, float min, float max)
		{
			if (value < min)
			{
				return min;
			}
			if (value > max)
			{
				return max;
			}
			return value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min)
			{
				return min;
			}
			if (value > max)
			{
				return max;
			}
			return value;
		}

		public static float Clamp01(float value)
		{
			return Clamp(value, 0f, 1f);
		}

		// Rounds half to even, as System.Math.Round does.
		public static int RoundToInt(float f)
		{
			return (int)Math.Round(f);
		}

		public static int FloorToInt(float f)
		{
			return (int)Math.Floor(f);
		}

		public static int CeilToInt(float f)
		{
			return (int)Math.Ceiling(f);
		}

		// t is clamped to [0, 1].
		public static float Lerp(float from, float to, float t)
		{
			return from + (to - from) * Clamp01(t);
		}

		// Where value lies between from and to, clamped to [0, 1]; 0 when from equals to.
		public static float InverseLerp(float from, float to, float value)
		{
			if (from == to)
			{
				return 0f;
			}
			return Clamp01((value - from) / (to - from));
		}

		// Lerp of angles in degrees along the shorter way round.
		public static float LerpAngle(float a, float b, float t)
		{
			float fDelta = Repeat(b - a, 360f);
			if (fDelta > 180f)
			{
				fDelta -= 360f;
			}
			return a + fDelta * Clamp01(t);
		}

		// Wraps t into [0, length).
		public static float Repeat(float t, float length)
		{
			return Clamp(t - (float)Math.Floor(t / length) * length, 0f, length);
		}
	}
}
