// Stand-in for the Unity engine: Vector2, a 2D vector of floats with Unity's operators and helpers.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero
		{
			get { return new Vector2(0f, 0f); }
		}

		public static Vector2 one
		{
			get { return new Vector2(1f, 1f); }
		}

		public static Vector2 right
		{
			get { return new Vector2(1f, 0f); }
		}

		public static Vector2 up
		{
			get { return new Vector2(0f, 1f); }
		}

		public float sqrMagnitude
		{
			get { return x * x + y * y; }
		}

		public float magnitude
		{
			get { return (float)Math.Sqrt(x * x + y * y); }
		}

		// This vector scaled to length 1, or zero when it is too short to scale.
		public Vector2 normalized
		{
			get
			{
				float fMagnitude = magnitude;
				if (fMagnitude > 1E-05f)
				{
					return this / fMagnitude;
				}
				return zero;
			}
		}

		public static float Dot(Vector2 lhs, Vector2 rhs)
		{
			return lhs.x * rhs.x + lhs.y * rhs.y;
		}

		public static float Distance(Vector2 a, Vector2 b)
		{
			return (a - b).magnitude;
		}

		// The unsigned angle in degrees between the two directions.
		public static float Angle(Vector2 from, Vector2 to)
		{
			return (float)Math.Acos(Mathf.Clamp(Dot(from.normalized, to.normalized), -1f, 1f)) * Mathf.Rad2Deg;
		}

		// The vector shortened to maxLength if it is longer.
		public static Vector2 ClampMagnitude(Vector2 vector, float maxLength)
		{
			if (vector.sqrMagnitude > maxLength * maxLength)
			{
				return vector.normalized * maxLength;
			}
			return vector;
		}

		// t is clamped to [0, 1].
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
		}

		// Moves current towards target by at most maxDistanceDelta, without overshooting.
		public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
		{
			Vector2 vToTarget = target - current;
			float fDistance = vToTarget.magnitude;
			if (fDistance <= maxDistanceDelta || fDistance == 0f)
			{
				return target;
			}
			return current + vToTarget / fDistance * maxDistanceDelta;
		}

		public static Vector2 operator +(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x + b.x, a.y + b.y);
		}

		public static Vector2 operator -(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x - b.x, a.y - b.y);
		}

		public static Vector2 operator *(Vector2 a, float d)
		{
			return new Vector2(a.x * d, a.y * d);
		}

		public static Vector2 operator /(Vector2 a, float d)
		{
			return new Vector2(a.x / d, a.y / d);
		}
	}
}
