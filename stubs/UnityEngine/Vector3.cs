// Stand-in for the Unity engine: Vector3, a 3D vector of floats with Unity's operators and helpers.
using System;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero
		{
			get { return new Vector3(0f, 0f, 0f); }
		}

		public static Vector3 one
		{
			get { return new Vector3(1f, 1f, 1f); }
		}

		public static Vector3 up
		{
			get { return new Vector3(0f, 1f, 0f); }
		}

		public static Vector3 down
		{
			get { return new Vector3(0f, -1f, 0f); }
		}

		public static Vector3 left
		{
			get { return new Vector3(-1f, 0f, 0f); }
		}

		public static Vector3 right
		{
			get { return new Vector3(1f, 0f, 0f); }
		}

		public static Vector3 forward
		{
			get { return new Vector3(0f, 0f, 1f); }
		}

		public static Vector3 back
		{
			get { return new Vector3(0f, 0f, -1f); }
		}

		public float sqrMagnitude
		{
			get { return x * x + y * y + z * z; }
		}

		public float magnitude
		{
			get { return (float)Math.Sqrt(x * x + y * y + z * z); }
		}

		// This vector scaled to length 1, or zero when it is too short to scale.
		public Vector3 normalized
		{
			get
			{
				Vector3 v = this;
				v.Normalize();
				return v;
			}
		}

		public void Normalize()
		{
			float fMagnitude = magnitude;
			if (fMagnitude > 1E-05f)
			{
				this = this / fMagnitude;
			}
			else
			{
				this = zero;
			}
		}

		public static float Dot(Vector3 lhs, Vector3 rhs)
		{
			return lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z;
		}

		public static Vector3 Cross(Vector3 lhs, Vector3 rhs)
		{
			return new Vector3(lhs.y * rhs.z - lhs.z * rhs.y, lhs.z * rhs.x - lhs.x * rhs.z, lhs.x * rhs.y - lhs.y * rhs.x);
		}

		public static float Distance(Vector3 a, Vector3 b)
		{
			return (a - b).magnitude;
		}

		// The unsigned angle in degrees between the two directions.
		public static float Angle(Vector3 from, Vector3 to)
		{
			return (float)Math.Acos(Mathf.Clamp(Dot(from.normalized, to.normalized), -1f, 1f)) * Mathf.Rad2Deg;
		}

		// The vector shortened to maxLength if it is longer.
		public static Vector3 ClampMagnitude(Vector3 vector, float maxLength)
		{
			if (vector.sqrMagnitude > maxLength * maxLength)
			{
				return vector.normalized * maxLength;
			}
			return vector;
		}

		// The part of vector that lies along onNormal; zero for a zero normal.
		public static Vector3 Project(Vector3 vector, Vector3 onNormal)
		{
			float fSqrLength = Dot(onNormal, onNormal);
			if (fSqrLength < float.Epsilon)
			{
				return zero;
			}
			return onNormal * (Dot(vector, onNormal) / fSqrLength);
		}

		// fromThat without its part along excludeThis.
		public static Vector3 Exclude(Vector3 excludeThis, Vector3 fromThat)
		{
			return fromThat - Project(fromThat, excludeThis);
		}

		// inDirection mirrored by the plane whose normal is inNormal.
		public static Vector3 Reflect(Vector3 inDirection, Vector3 inNormal)
		{
			return inNormal * (-2f * Dot(inNormal, inDirection)) + inDirection;
		}

		// t is clamped to [0, 1].
		public static Vector3 Lerp(Vector3 from, Vector3 to, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector3(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z + (to.z - from.z) * t);
		}

		// Moves current towards target by at most maxDistanceDelta, without overshooting.
		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 vToTarget = target - current;
			float fDistance = vToTarget.magnitude;
			if (fDistance <= maxDistanceDelta || fDistance == 0f)
			{
				return target;
			}
			return current + vToTarget / fDistance * maxDistanceDelta;
		}

		// Makes normal unit length, and tangent unit length and perpendicular to normal.
		public static void OrthoNormalize(ref Vector3 normal, ref Vector3 tangent)
		{
			normal = NormalizedOrAnyAxis(normal, right);
			tangent = NormalizedOrAnyAxis(tangent - Project(tangent, normal), AnyPerpendicular(normal));
		}

		// As above, and binormal unit length and perpendicular to both.
		public static void OrthoNormalize(ref Vector3 normal, ref Vector3 tangent, ref Vector3 binormal)
		{
			OrthoNormalize(ref normal, ref tangent);
			binormal = NormalizedOrAnyAxis(binormal - Project(binormal, normal) - Project(binormal, tangent), Cross(normal, tangent));
		}

		// Turns the direction of current towards target by at most maxRadiansDelta (a negative delta
		// turns it away, until it points opposite), and moves its length towards target's length by at
		// most maxMagnitudeDelta.
		public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
		{
			float fCurrentLength = current.magnitude;
			float fTargetLength = target.magnitude;
			if (fCurrentLength < 1E-05f || fTargetLength < 1E-05f)
			{
				return MoveTowards(current, target, maxMagnitudeDelta);
			}
			Vector3 vFrom = current / fCurrentLength;
			Vector3 vTo = target / fTargetLength;
			float fAngle = (float)Math.Acos(Mathf.Clamp(Dot(vFrom, vTo), -1f, 1f));
			float fTurn = Math.Min(maxRadiansDelta, fAngle);
			if (fAngle - fTurn > Mathf.PI)
			{
				fTurn = fAngle - Mathf.PI;
			}
			float fLength = fCurrentLength;
			if (Math.Abs(fTargetLength - fCurrentLength) <= maxMagnitudeDelta)
			{
				fLength = fTargetLength;
			}
			else
			{
				fLength += Math.Sign(fTargetLength - fCurrentLength) * maxMagnitudeDelta;
			}
			return TurnDirection(vFrom, vTo, fTurn) * fLength;
		}

		// Turns the direction from from towards to by the fraction t of the angle between them and
		// lerps the length; t is clamped to [0, 1].
		public static Vector3 Slerp(Vector3 from, Vector3 to, float t)
		{
			t = Mathf.Clamp01(t);
			float fFromLength = from.magnitude;
			float fToLength = to.magnitude;
			if (fFromLength < 1E-05f || fToLength < 1E-05f)
			{
				return Lerp(from, to, t);
			}
			Vector3 vFrom = from / fFromLength;
			Vector3 vTo = to / fToLength;
			float fAngle = (float)Math.Acos(Mathf.Clamp(Dot(vFrom, vTo), -1f, 1f));
			return TurnDirection(vFrom, vTo, fAngle * t) * (fFromLength + (fToLength - fFromLength) * t);
		}

		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
		{
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, float.PositiveInfinity, Time.deltaTime);
		}

		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed)
		{
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, Time.deltaTime);
		}

		// A critically damped spring towards target that takes about smoothTime seconds, never faster
		// than maxSpeed and never overshooting; currentVelocity carries the spring's state between calls.
		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			smoothTime = Math.Max(0.0001f, smoothTime);
			float fOmega = 2f / smoothTime;
			float fX = fOmega * deltaTime;
			float fDecay = 1f / (1f + fX + 0.48f * fX * fX + 0.235f * fX * fX * fX);
			Vector3 vOriginalTarget = target;
			Vector3 vChange = ClampMagnitude(current - target, maxSpeed * smoothTime);
			target = current - vChange;
			Vector3 vTemp = (currentVelocity + vChange * fOmega) * deltaTime;
			currentVelocity = (currentVelocity - vTemp * fOmega) * fDecay;
			Vector3 vResult = target + (vChange + vTemp) * fDecay;
			if (Dot(vOriginalTarget - current, vResult - vOriginalTarget) > 0f)
			{
				vResult = vOriginalTarget;
				currentVelocity = zero;
			}
			return vResult;
		}

		// Turns the unit vector vFrom by fAngle radians in the plane towards the unit vector vTo.
		private static Vector3 TurnDirection(Vector3 vFrom, Vector3 vTo, float fAngle)
		{
			Vector3 vAxis = Cross(vFrom, vTo);
			if (vAxis.sqrMagnitude < 1E-10f)
			{
				if (Dot(vFrom, vTo) > 0f)
				{
					return vFrom;
				}
				vAxis = AnyPerpendicular(vFrom);
			}
			vAxis.Normalize();
			// Rodrigues' rotation; vFrom is perpendicular to the axis.
			return vFrom * (float)Math.Cos(fAngle) + Cross(vAxis, vFrom) * (float)Math.Sin(fAngle);
		}

		private static Vector3 AnyPerpendicular(Vector3 v)
		{
			Vector3 vPerpendicular = Cross(v, right);
			if (vPerpendicular.sqrMagnitude < 1E-10f)
			{
				vPerpendicular = Cross(v, up);
			}
			return vPerpendicular.normalized;
		}

		private static Vector3 NormalizedOrAnyAxis(Vector3 v, Vector3 vFallback)
		{
			if (v.magnitude > 1E-05f)
			{
				return v.normalized;
			}
			return vFallback.normalized;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator *(float d, Vector3 a)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator /(Vector3 a, float d)
		{
			return new Vector3(a.x / d, a.y / d, a.z / d);
		}

		// Equal when closer than 1e-5, as in Unity.
		public static bool operator ==(Vector3 lhs, Vector3 rhs)
		{
			return (lhs - rhs).sqrMagnitude < 9.99999944E-11f;
		}

		public static bool operator !=(Vector3 lhs, Vector3 rhs)
		{
			return !(lhs == rhs);
		}
	}
}
