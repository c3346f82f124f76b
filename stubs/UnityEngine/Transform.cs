// Stand-in for the Unity engine: Transform, the position, rotation and scale of a GameObject in its parent's space.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform m_parent;
		internal List<Transform> m_listChildren = new List<Transform>();
		private Vector3 m_vLocalPosition = Vector3.zero;
		private Quaternion m_qLocalRotation = Quaternion.identity;
		private Vector3 m_vLocalScale = Vector3.one;

		internal Transform()
		{
		}

		// Setting the parent keeps the world position, rotation and scale.
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				if (value == m_parent)
				{
					return;
				}
				for (Transform ancestor = value; ancestor != null; ancestor = ancestor.m_parent)
				{
					if (ancestor == this)
					{
						Debug.LogError("Cannot make a transform the child of its own child: " + name);
						return;
					}
				}
				Vector3 vPosition = position;
				Quaternion qRotation = rotation;
				Vector3 vScale = lossyScale;
				if (m_parent != null)
				{
					Engine.RemoveReference(m_parent.m_listChildren, this);
				}
				m_parent = value;
				if (m_parent != null)
				{
					m_parent.m_listChildren.Add(this);
				}
				position = vPosition;
				rotation = qRotation;
				Vector3 vParentScale = m_parent != null ? m_parent.lossyScale : Vector3.one;
				m_vLocalScale = new Vector3(Divide(vScale.x, vParentScale.x), Divide(vScale.y, vParentScale.y), Divide(vScale.z, vParentScale.z));
				Engine.OnActiveChanged(m_gameObject);
			}
		}

		internal Transform root
		{
			get
			{
				Transform transform = this;
				while (transform.m_parent != null)
				{
					transform = transform.m_parent;
				}
				return transform;
			}
		}

		public Vector3 localPosition
		{
			get { return m_vLocalPosition; }
			set { m_vLocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_qLocalRotation; }
			set { m_qLocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_vLocalScale; }
			set { m_vLocalScale = value; }
		}

		// The world position: the local position carried through the parents' scale, rotation and position.
		public Vector3 position
		{
			get { return m_parent == null ? m_vLocalPosition : m_parent.TransformPoint(m_vLocalPosition); }
			set { m_vLocalPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_qLocalRotation : m_parent.rotation * m_qLocalRotation; }
			set { m_qLocalRotation = m_parent == null ? value : Inverse(m_parent.rotation) * value; }
		}

		// The world scale, ignoring the skew that rotated parents can give.
		private Vector3 lossyScale
		{
			get
			{
				if (m_parent == null)
				{
					return m_vLocalScale;
				}
				return Scale(m_parent.lossyScale, m_vLocalScale);
			}
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			return TransformPoint(new Vector3(x, y, z));
		}

		// A point of this transform's space in world space.
		public Vector3 TransformPoint(Vector3 vPoint)
		{
			Vector3 vLocal = m_qLocalRotation * Scale(m_vLocalScale, vPoint) + m_vLocalPosition;
			return m_parent == null ? vLocal : m_parent.TransformPoint(vLocal);
		}

		// A world point in this transform's space.
		private Vector3 InverseTransformPoint(Vector3 vPoint)
		{
			Vector3 vLocal = m_parent == null ? vPoint : m_parent.InverseTransformPoint(vPoint);
			Vector3 vUnrotated = Inverse(m_qLocalRotation) * (vLocal - m_vLocalPosition);
			return new Vector3(Divide(vUnrotated.x, m_vLocalScale.x), Divide(vUnrotated.y, m_vLocalScale.y), Divide(vUnrotated.z, m_vLocalScale.z));
		}

		private static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		private static float Divide(float f, float fBy)
		{
			return fBy == 0f ? 0f : f / fBy;
		}

		// The inverse of a unit rotation is its conjugate.
		private static Quaternion Inverse(Quaternion q)
		{
			Quaternion inverse = q;
			inverse.x = -q.x;
			inverse.y = -q.y;
			inverse.z = -q.z;
			return inverse;
		}
	}
}
