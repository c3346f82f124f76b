// Stand-in for the Unity engine: Quaternion, a rotation (x, y, z, w) with Unity's Euler order (z, then x, then y).
using System;

namespace UnityEngine
{
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity
		{
			get { return new Quaternion(0f, 0f, 0f, 1f); }
		}

		// Rotation by angle degrees about axis.
		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 vAxis = axis.normalized;
			if (vAxis.sqrMagnitude == 0f)
			{
				return identity;
			}
			float fHalf = angle * Mathf.Deg2Rad * 0.5f;
			float fSin = (float)Math.Sin(fHalf);
			return new Quaternion(vAxis.x * fSin, vAxis.y * fSin, vAxis.z * fSin, (float)Math.Cos(fHalf));
		}

		// Rotation by z degrees about the z axis, then x about the x axis, then y about the y axis.
		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		// The rotation whose forward (z) axis points along forward and whose up (y) axis is as close to
		// upwards as it can be; identity for a zero forward.
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 vForward = forward.normalized;
			if (vForward.sqrMagnitude == 0f)
			{
				return identity;
			}
			Vector3 vRight = Vector3.Cross(upwards, vForward);
			if (vRight.sqrMagnitude < 1E-10f)
			{
				// upwards is parallel to forward: any up perpendicular to forward will do.
				vRight = Vector3.Cross(Math.Abs(vForward.y) < 0.9f ? Vector3.up : Vector3.right, vForward);
			}
			vRight.Normalize();
			Vector3 vUp = Vector3.Cross(vForward, vRight);
			return FromAxes(vRight, vUp, vForward);
		}

		// Euler angles in degrees, each in [0, 360); setting them sets the rotation as Euler does.
		public Vector3 eulerAngles
		{
			get
			{
				// Elements of the rotation matrix Ry * Rx * Rz.
				float m02 = 2f * (x * z + w * y);
				float m22 = 1f - 2f * (x * x + y * y);
				float m12 = 2f * (y * z - w * x);
				float m10 = 2f * (x * y + w * z);
				float m11 = 1f - 2f * (x * x + z * z);
				float m00 = 1f - 2f * (y * y + z * z);
				float m20 = 2f * (x * z - w * y);
				float fCosX = (float)Math.Sqrt(m10 * m10 + m11 * m11);
				float fX = (float)Math.Atan2(-m12, fCosX);
				float fY;
				float fZ;
				if (fCosX > 1E-04f)
				{
					fY = (float)Math.Atan2(m02, m22);
					fZ = (float)Math.Atan2(m10, m11);
				}
				else
				{
					// Gimbal lock: only y + z (or y - z) is defined, so z is taken as 0.
					fY = (float)Math.Atan2(-m20, m00);
					fZ = 0f;
				}
				return new Vector3(Mathf.Repeat(fX * Mathf.Rad2Deg, 360f), Mathf.Repeat(fY * Mathf.Rad2Deg, 360f), Mathf.Repeat(fZ * Mathf.Rad2Deg, 360f));
			}
			set
			{
				this = Euler(value);
			}
		}

		// The rotation whose local x, y and z axes are the given orthonormal vectors.
		internal static Quaternion FromAxes(Vector3 vRight, Vector3 vUp, Vector3 vForward)
		{
			float m00 = vRight.x, m01 = vUp.x, m02 = vForward.x;
			float m10 = vRight.y, m11 = vUp.y, m12 = vForward.y;
			float m20 = vRight.z, m21 = vUp.z, m22 = vForward.z;
			float fTrace = m00 + m11 + m22;
			Quaternion q;
			if (fTrace > 0f)
			{
				float s = (float)Math.Sqrt(fTrace + 1f) * 2f;
				q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			}
			else if (m00 > m11 && m00 > m22)
			{
				float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
				q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			else if (m11 > m22)
			{
				float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
				q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
				q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
			}
			return q;
		}

		// Inverse of a unit rotation.
		internal Quaternion Conjugate()
		{
			return new Quaternion(-x, -y, -z, w);
		}

		// lhs applied after rhs.
		public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		// point rotated by rotation.
		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			// v' = v + 2w (q x v) + 2 q x (q x v), with q the vector part.
			Vector3 vQ = new Vector3(rotation.x, rotation.y, rotation.z);
			Vector3 vT = Vector3.Cross(vQ, point) * 2f;
			return point + vT * rotation.w + Vector3.Cross(vQ, vT);
		}
	}
}
