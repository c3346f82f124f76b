/*
 * Holds an axis-aligned rectangle as an origin (x, y) plus width and height, all FixedPoint
 * values. The edge properties derive xMax and yMax from origin plus size, and their setters
 * rewrite origin or size so that the opposite edge stays put. Containment, equality and formatting
 * all read those four stored fields.
 */
using UnityEngine;

public struct FixedRect
{
	//This is to initialize from an existing FixedRect
	public FixedRect (FixedRect source)
	{
		this.x = source.x;
		this.y = source.y;
		this.width = source.width;
		this.height = source.height;
	}
	
	//This is to instantiate from individual x, y, width and height values
	public FixedRect (FixedPoint left, FixedPoint top, FixedPoint newWidth, FixedPoint newHeight)
	{
		this.x = left;
		this.y = top;
		this.width = newWidth;
		this.height = newHeight;
	}
	
	public FixedVector2 center {
		get	{ return new FixedVector2( x + width / ( ( FixedPoint)2 ), y + height / ( ( FixedPoint)2 ) );	}	
		// Keeps the size and moves the origin so the midpoint lands on the given point.
		set	{	x = value.x - this.width / ( ( FixedPoint)2 );
				y = value.y - this.height / ( ( FixedPoint)2 );	
		}
	}
	
	/// <summary>
	/// Moving the left edge keeps the right edge fixed: with x 2 and width 6 (xMax 8), setting 3
	/// gives a delta of 1, so width becomes 5 and x becomes 3, leaving xMax at 8.
	/// </summary>
	public FixedPoint xMin {
		get { return this.x; }
		set { 
			FixedPoint fDelta = value - this.x;
			this.width -= fDelta;
			this.x += fDelta;
		}
	}
	
	/// <summary>
	/// Only width changes here, so x stays where it is; a value below x gives a negative width.
	/// </summary>
	public FixedPoint xMax {
		get { return this.x + this.width; }
		set { 
			this.width = value - this.x;
		}
	}
	
	public FixedPoint yMin {
		get { return this.y; }
		set { 
			FixedPoint fDelta = value - this.y;
			this.height -= fDelta;
			this.y += fDelta;
		}
	}
	
	public FixedPoint yMax {
		get { return this.y + this.height; }
		set { 
			this.height = value - this.y;
		}
	}
	
	public bool Contains (FixedVector2 point)
	{
		// Inclusive on all four edges, so a point lying exactly on a border counts as inside.
		return(point.x >= this.xMin) && (((point.x <= this.xMax) && (point.y >= this.yMin)) && (point.y <= this.yMax));
	}
	
	public bool Contains (FixedVector3 point)
	{
		// Same test as the 2D overload; the z component is not read.
		return(point.x >= this.xMin) && (((point.x <= this.xMax) && (point.y >= this.yMin)) && (point.y <= this.yMax));
	}
	
	public override bool Equals (object obj)
	{
		if (!( obj is FixedRect ))
			return false;
		return this == ( ( FixedRect)obj );
	}

	public override int GetHashCode ()
	{
		int nHash = 0;
		nHash ^= this.x.GetHashCode ();
		nHash ^= this.y.GetHashCode ();
		nHash ^= this.width.GetHashCode ();
		return(nHash ^ this.height.GetHashCode ());
	}
	
	public static FixedRect MinMaxRect (FixedPoint left, FixedPoint top, FixedPoint right, FixedPoint bottom)
	{
		// Converts edge coordinates to a size, e.g. left 1 and right 4 give width 3.
		return new FixedRect (left, top, right - left, bottom - top);
	}

	public void Set (FixedPoint left, FixedPoint top, FixedPoint newWidth, FixedPoint newHeight)
	{
		this.x = left;
		this.y = top;
		this.width = newWidth;
		this.height = newHeight;
	}
	
	public override string ToString ()
	{
		// Prints the min and max edges rather than width and height.
		return "(" + this.xMin.ToString () + ", " + this.yMin.ToString () + ", " + this.xMax.ToString () + ", " + this.yMax.ToString () + ")";
	}
	
	public string ToString (string strFormat)
	{
		return "(" + this.xMin.ToString (strFormat) + ", " + this.yMin.ToString (strFormat) + ", " + this.xMax.ToString (strFormat) + ", " + this.yMax.ToString (strFormat) + ")";
	}

	public static bool operator != (FixedRect a, FixedRect b)
	{
		return((((a.x != b.x) || (a.y != b.y)) || (a.width != b.width)) || (a.height != b.height));
	}
	
	public static bool operator == (FixedRect a, FixedRect b)
	{
		return((((a.x == b.x) && (a.y == b.y)) && (a.width == b.width)) && (a.height == b.height));
	}
	
	public FixedPoint x;
	public FixedPoint y;
	public FixedPoint width;
	public FixedPoint height;
}
