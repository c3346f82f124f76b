// Stand-in for the Unity engine: Matrix4x4, a 4x4 float matrix (mRowColumn fields) acting on column vectors.
using System;

namespace UnityEngine
{
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		// Translation, then rotation, then scale, applied to a point in reverse order (scale first).
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 vRight = q * new Vector3(s.x, 0f, 0f);
			Vector3 vUp = q * new Vector3(0f, s.y, 0f);
			Vector3 vForward = q * new Vector3(0f, 0f, s.z);
			Matrix4x4 m = new Matrix4x4();
			m.m00 = vRight.x;
			m.m10 = vRight.y;
			m.m20 = vRight.z;
			m.m01 = vUp.x;
			m.m11 = vUp.y;
			m.m21 = vUp.z;
			m.m02 = vForward.x;
			m.m12 = vForward.y;
			m.m22 = vForward.z;
			m.m03 = pos.x;
			m.m13 = pos.y;
			m.m23 = pos.z;
			m.m33 = 1f;
			return m;
		}

		// An OpenGL-style perspective projection (camera looking down -z); fov is the vertical angle in degrees.
		public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
		{
			float fCot = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad * 0.5f);
			Matrix4x4 m = new Matrix4x4();
			m.m00 = fCot / aspect;
			m.m11 = fCot;
			m.m22 = -(zFar + zNear) / (zFar - zNear);
			m.m23 = -2f * zFar * zNear / (zFar - zNear);
			m.m32 = -1f;
			return m;
		}

		// An OpenGL-style orthographic projection of the given box onto [-1, 1] on each axis.
		public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
		{
			Matrix4x4 m = new Matrix4x4();
			m.m00 = 2f / (right - left);
			m.m03 = -(right + left) / (right - left);
			m.m11 = 2f / (top - bottom);
			m.m13 = -(top + bottom) / (top - bottom);
			m.m22 = -2f / (zFar - zNear);
			m.m23 = -(zFar + zNear) / (zFar - zNear);
			m.m33 = 1f;
			return m;
		}

		// The point transformed, with the projective divide by w.
		public Vector3 MultiplyPoint(Vector3 v)
		{
			float fX = m00 * v.x + m01 * v.y + m02 * v.z + m03;
			float fY = m10 * v.x + m11 * v.y + m12 * v.z + m13;
			float fZ = m20 * v.x + m21 * v.y + m22 * v.z + m23;
			float fW = m30 * v.x + m31 * v.y + m32 * v.z + m33;
			fW = 1f / fW;
			return new Vector3(fX * fW, fY * fW, fZ * fW);
		}

		// The direction transformed by the 3x3 part only (no translation).
		public Vector3 MultiplyVector(Vector3 v)
		{
			return new Vector3(
				m00 * v.x + m01 * v.y + m02 * v.z,
				m10 * v.x + m11 * v.y + m12 * v.z,
				m20 * v.x + m21 * v.y + m22 * v.z);
		}

		public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			Matrix4x4 m = new Matrix4x4();
			m.m00 = lhs.m00 * rhs.m00 + lhs.m01 * rhs.m10 + lhs.m02 * rhs.m20 + lhs.m03 * rhs.m30;
			m.m01 = lhs.m00 * rhs.m01 + lhs.m01 * rhs.m11 + lhs.m02 * rhs.m21 + lhs.m03 * rhs.m31;
			m.m02 = lhs.m00 * rhs.m02 + lhs.m01 * rhs.m12 + lhs.m02 * rhs.m22 + lhs.m03 * rhs.m32;
			m.m03 = lhs.m00 * rhs.m03 + lhs.m01 * rhs.m13 + lhs.m02 * rhs.m23 + lhs.m03 * rhs.m33;
			m.m10 = lhs.m10 * rhs.m00 + lhs.m11 * rhs.m10 + lhs.m12 * rhs.m20 + lhs.m13 * rhs.m30;
			m.m11 = lhs.m10 * rhs.m01 + lhs.m11 * rhs.m11 + lhs.m12 * rhs.m21 + lhs.m13 * rhs.m31;
			m.m12 = lhs.m10 * rhs.m02 + lhs.m11 * rhs.m12 + lhs.m12 * rhs.m22 + lhs.m13 * rhs.m32;
			m.m13 = lhs.m10 * rhs.m03 + lhs.m11 * rhs.m13 + lhs.m12 * rhs.m23 + lhs.m13 * rhs.m33;
			m.m20 = lhs.m20 * rhs.m00 + lhs.m21 * rhs.m10 + lhs.m22 * rhs.m20 + lhs.m23 * rhs.m30;
			m.m21 = lhs.m20 * rhs.m01 + lhs.m21 * rhs.m11 + lhs.m22 * rhs.m21 + lhs.m23 * rhs.m31;
			m.m22 = lhs.m20 * rhs.m02 + lhs.m21 * rhs.m12 + lhs.m22 * rhs.m22 + lhs.m23 * rhs.m32;
			m.m23 = lhs.m20 * rhs.m03 + lhs.m21 * rhs.m13 + lhs.m22 * rhs.m23 + lhs.m23 * rhs.m33;
			m.m30 = lhs.m30 * rhs.m00 + lhs.m31 * rhs.m10 + lhs.m32 * rhs.m20 + lhs.m33 * rhs.m30;
			m.m31 = lhs.m30 * rhs.m01 + lhs.m31 * rhs.m11 + lhs.m32 * rhs.m21 + lhs.m33 * rhs.m31;
			m.m32 = lhs.m30 * rhs.m02 + lhs.m31 * rhs.m12 + lhs.m32 * rhs.m22 + lhs.m33 * rhs.m32;
			m.m33 = lhs.m30 * rhs.m03 + lhs.m31 * rhs.m13 + lhs.m32 * rhs.m23 + lhs.m33 * rhs.m33;
			return m;
		}
	}
}
