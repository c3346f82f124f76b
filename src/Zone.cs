/*
 * Gives a scene object a ground rectangle in the X–Z plane, computed in Start from its mesh bounds
 * scaled by the object's local scale and centred on its position.
 */
using UnityEngine;

public class Zone : MonoBehaviour
{
    protected FixedRect m_rectBounds;

	public Zone()
	{
	}

	public FixedRect Bounds
	{
		get{ return m_rectBounds; }
		set{ m_rectBounds = value; }
	}
	
	public void Start()
	{
		Mesh mesh = ((MeshFilter)gameObject.GetComponent("MeshFilter")).mesh;
		FixedPoint width = (FixedPoint)(mesh.bounds.size.x * gameObject.transform.localScale.x);
		FixedPoint height = (FixedPoint)(mesh.bounds.size.z * gameObject.transform.localScale.z);
		// For example, mesh width 10, scale 2 and x 5 give width 20 and left edge -5. World Z
		// becomes the rectangle's y.
		m_rectBounds = new FixedRect((FixedPoint)gameObject.transform.position.x - (width / (FixedPoint)2),
		                             (FixedPoint)gameObject.transform.position.z - (height / (FixedPoint)2), width, height);
	}
}
