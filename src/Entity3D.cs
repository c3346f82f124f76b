/*
 * Wraps a Unity GameObject in fixed-point position, scale and rotation, writing each change
 * through to its transform. Game coordinates map to Unity with y and z swapped. The transform is
 * set only when a GameObject is assigned, so every transform-based member needs that assignment
 * first.
 */
using System;
using UnityEngine;

public abstract class Entity3D : Entity
{
	//-------------------

	protected GameObject m_gameObject;
	protected Transform m_transform;

	protected FixedPoint m_fRotation;

	protected FixedVector3 m_vPosition = FixedVector3.zero;
	
	//-------------------

	public Entity3D()
	{
		// Placeholder object, destroyed by the GameObject setter when a real object is assigned.
		m_gameObject = new GameObject();
		m_gameObject.name = "Dummy Entity3D() gameObject";
	}
	
	public virtual GameObject GameObject
	{
		set
		{
			if (m_gameObject)
			{
				// The entity owns its object: assigning a new one destroys the old one.
				UnityEngine.Object.Destroy(m_gameObject);
			}
			m_gameObject = value;
			m_transform = m_gameObject ? m_gameObject.transform : null;
		}
		get
		{
			return m_gameObject;
		}
	}

	public FixedVector3 Position
	{
		set
		{
			m_vPosition = value;
			m_transform.localPosition = new Vector3(
				value.x.ToFloat(), 
				value.z.ToFloat(),
				value.y.ToFloat());
		}
		get
		{
			return m_vPosition;
		}
	}

	public FixedPoint Scale
	{
		set
		{
			float s = value.ToFloat();
			m_transform.localScale = new Vector3(s, s, s);
		}
		get
		{
			// Averages the three axes, so after ScaleUp or ScaleSides it matches no single axis.
			return (FixedPoint)(
				(m_transform.localScale.x + m_transform.localScale.y + m_transform.localScale.z) / 
				3f);
		}
	}

	public FixedPoint ScaleUp
	{
		set
		{
			m_transform.localScale = new Vector3(m_transform.localScale.x, m_transform.localScale.y, value.ToFloat());
		}
		get
		{
			return (FixedPoint)m_transform.localScale.z;
		}
	}

	public FixedPoint ScaleSides
	{
		set
		{
			float s = value.ToFloat();
			m_transform.localScale = new Vector3(s, s, m_transform.localScale.z);
		}
		get
		{
			return (FixedPoint)((m_transform.localScale.x + m_transform.localScale.y) / 2f);
		}
	}
	
	public FixedPoint Rotation
	{
		set
		{
			if (m_fRotation != value)
			{
				Quaternion rotation = m_transform.localRotation;
				Vector3 eulerAngles = rotation.eulerAngles;
				// The value goes into Unity's euler y, in degrees, keeping the current x and z;
				// the cached value lets unchanged assignments skip this.
				rotation.eulerAngles = new Vector3(eulerAngles.x, value.ToFloat(), eulerAngles.z);
				m_transform.localRotation = rotation;
				
				m_fRotation = value;
			}
		}
		get
		{
			return m_fRotation;
		}
	}
}
