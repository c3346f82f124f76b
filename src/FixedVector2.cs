/*
 * Provides a two-component vector of FixedPoint values with arithmetic, comparison and conversions
 * to and from Unity's Vector2 and Vector3 and to FixedVector3. Componentwise operators, Min, Max,
 * Scale, Normalize and the magnitude methods compute directly on FixedPoint or its raw integer
 * value, while Angle, ClampMagnitude, Distance, Dot, Lerp and MoveTowards convert to a float
 * Vector2, call the Unity routine and convert the result back. Operators receive their operands by
 * value, so modifying a parameter inside them never alters the caller's vector.
 */
using System;
using UnityEngine;

public struct FixedVector2 
{
	public FixedVector2( FixedPoint nX, FixedPoint nY )
	{
		x = nX;
		y = nY;
	}
	
	/// <summary>
	/// Threshold at or below which Normalize leaves a vector unscaled, set to ten times
	/// FixedPoint.Epsilon.
	/// </summary>
	public static readonly FixedPoint ms_nEpsilon = FixedPoint.Epsilon * ( FixedPoint )10;
	
	public Vector2 ToVector2()
	{	return new Vector2( x.ToFloat(), y.ToFloat() );	}
	
	public FixedVector2 normalized
	{
		get
		{	FixedVector2 norm = this;
			norm.Normalize();
			return norm;
		}
	}
	
	public static FixedVector2 one
	{
		// Built from Unity's float constant through the implicit Vector2 conversion defined below.
		get
		{	return ( FixedVector2 )Vector2.one;	}
	}
	
	public static FixedVector2 right
	{
		get
		{	return ( FixedVector2 )Vector2.right;	}
	}
	
	public static FixedVector2 up
	{
		get
		{	return ( FixedVector2 )Vector2.up;	}
	}
	
	public static FixedVector2 zero
	{
		get
		{	return ( FixedVector2 )Vector2.zero;	}
	}
	public static FixedVector2 Zero { get { return zero; } }
	
	/// <summary>
	/// Index 0 maps to x and 1 to y; any other index throws IndexOutOfRangeException on both get
	/// and set.
	/// </summary>
	public FixedPoint this[int nIndex]
	{
		get
		{
			switch( nIndex )
			{
				case 0:
					return x;
					
				case 1:
					return y;
					
				default:
					throw new IndexOutOfRangeException();
			}
		}
		
		set
		{
			switch( nIndex )
			{
				case 0:
					x = value;
					break;
					
				case 1:
					y = value;
					break;
					
				default:
					throw new IndexOutOfRangeException();
			}
		}
	}
	
	public static FixedPoint Angle( FixedVector2 from, FixedVector2 to )
	{	return ( FixedPoint )Vector2.Angle( from.ToVector2(), to.ToVector2() );	}
	
	public static FixedVector2 ClampMagnitude( FixedVector2 vector, FixedPoint maxLength )
	{	return ( FixedVector2 )Vector2.ClampMagnitude( vector.ToVector2(), maxLength.ToFloat() );	}
	
	public static FixedPoint Distance( FixedVector2 a, FixedVector2 b )
	{	return ( FixedPoint )Vector2.Distance( a.ToVector2(), b.ToVector2() );	}
	
	public static FixedPoint Dot( FixedVector2 lhs, FixedVector2 rhs )
	{	return ( FixedPoint )Vector2.Dot( lhs.ToVector2(), rhs.ToVector2() );	}
	
	public override bool Equals(object obj)
	{
		if( ( obj is FixedVector2 ) && ( ( FixedVector2 )obj == this ) )
			return true;
		return false;
	}
	
	public override int GetHashCode ()
	{
		int nHash = 0;
        nHash ^= x.GetHashCode ();
        nHash ^= y.GetHashCode ();
        return nHash;
	}
	
	public static FixedVector2 Lerp( FixedVector2 from, FixedVector2 to, FixedPoint t )
	{	return ( FixedVector2 )Vector2.Lerp( from.ToVector2(), to.ToVector2(), t.ToFloat() );	}
	
	public static FixedVector2 Max( FixedVector2 lhs, FixedVector2 rhs )
	{
		// Componentwise: Max of (1, 5) and (3, 2) is (3, 5); lhs is a copy, so changing it stays
		// local.
		lhs.x = MathFixed.Max( lhs.x, rhs.x );
		lhs.y = MathFixed.Max( lhs.y, rhs.y );
		return lhs;
	}
	
	public static FixedVector2 Min( FixedVector2 lhs, FixedVector2 rhs )
	{
		lhs.x = MathFixed.Min( lhs.x, rhs.x );
		lhs.y = MathFixed.Min( lhs.y, rhs.y );
		return lhs;
	}
	
	public static FixedVector2 MoveTowards( FixedVector2 current, FixedVector2 target, FixedPoint maxDistanceDelta )
	{	return ( FixedVector2 )Vector2.MoveTowards( current.ToVector2(), target.ToVector2(), maxDistanceDelta.ToFloat() );	}
	
	public void Normalize()
	{
		FixedPoint mag = Magnitude();
		// Skips the division when the length is at or below the epsilon, so a zero vector stays
		// zero instead of dividing by zero.
		if( mag > ms_nEpsilon )
		{
			x /= mag;
			y /= mag;
		}
	}
	
	public void Scale( FixedVector2 scale )
	{
		x *= scale.x;
		y *= scale.y;
	}
	
	public static FixedVector2 Scale( FixedVector2 a, FixedVector2 b )
	{
		a.x *= b.x;
		a.y *= b.y;
		return a;
	}
	
	public void Set( FixedPoint new_x, FixedPoint new_y )
	{
		x = new_x;
		y = new_y;
	}
	
	public FixedPoint Magnitude()
	{
		// Works on raw integer values held in long to fit the squares; the root of their sum is
		// already at raw scale, since sqrt((a·2^s)² + (b·2^s)²) = 2^s·sqrt(a² + b²). Math.Sqrt
		// runs in double and the int cast truncates toward zero.
		long x2 = x.m_nRawValue;
		long y2 = y.m_nRawValue;
        long nMag = ( x2 * x2 ) + ( y2 * y2 );
        int sqrt = ( int )Math.Sqrt( nMag );
        return new FixedPoint( sqrt, true );
	}
	
	public FixedPoint SqrMagnitude()
	{
		long x2 = x.m_nRawValue;
		long y2 = y.m_nRawValue;
        // Each squared raw value carries the scale factor twice, so shifting right by SHIFT_AMOUNT
        // brings the sum back to a single factor, as a FixedPoint product would need.
        long nMag = ( ( x2 * x2 ) + ( y2 * y2 ) ) >> FixedPoint.SHIFT_AMOUNT;
		return new FixedPoint( ( int )nMag, true );
	}
	
	public override string ToString()
	{
		return "(" + x.ToString() + ", " + y.ToString() + ")";
	}
	
	public string ToString( string strFormat )
	{
		return "(" + x.ToString( strFormat ) + ", " + y.ToString( strFormat ) + ")";
	}
	
	public static FixedVector2 operator - ( FixedVector2 vector )
	{
		vector.x = -vector.x;
		vector.y = -vector.y;
		return vector;
	}
	
	public static FixedVector2 operator - ( FixedVector2 a, FixedVector2 b )
	{
		a.x -= b.x;
		a.y -= b.y;
		return a;
	}
	
	public static bool operator != ( FixedVector2 lhs, FixedVector2 rhs )
	{
		if( ( lhs.x != rhs.x ) || ( lhs.y != rhs.y ) )
			return true;
		return false;
	}
	
	public static FixedVector2 operator * ( FixedPoint nMult, FixedVector2 vector )
	{
		vector.x *= nMult;
		vector.y *= nMult;
		return vector;
	}
	
	public static FixedVector2 operator * ( FixedVector2 vector, FixedPoint nMult )
	{
		vector.x *= nMult;
		vector.y *= nMult;
		return vector;
	}
	
	public static FixedVector2 operator / ( FixedVector2 vector, FixedPoint nDiv )
	{
		vector.x /= nDiv;
		vector.y /= nDiv;
		return vector;
	}
	
	public static FixedVector2 operator + ( FixedVector2 a, FixedVector2 b )
	{
		a.x += b.x;
		a.y += b.y;
		return a;
	}
	
	public static bool operator == ( FixedVector2 lhs, FixedVector2 rhs )
	{
		if( ( lhs.x == rhs.x ) && ( lhs.y == rhs.y ) )
			return true;
		return false;
	}
	
	public static implicit operator FixedVector3( FixedVector2 v )
    {
        // The conversions to and from FixedVector3 pass only x and y; nothing else is read from
        // the FixedVector2.
        return new FixedVector3( v.x, v.y );
    }

    // Automatic conversion from FixedVector3 to FixedVector2.
    public static implicit operator FixedVector2( FixedVector3 v )
    {
        return new FixedVector2( v.x, v.y );
    }
	
	public static explicit operator Vector3( FixedVector2 v )
    {
        // Float conversions out are explicit while conversions in from Vector2 and Vector3 are
        // implicit; z is set to 0 here and dropped on the way in.
        return new Vector3( v.x.ToFloat(), v.y.ToFloat(), 0f );
    }

    // Implicit conversion from Vector3 to FixedVector2.
    public static implicit operator FixedVector2( Vector3 v )
    {
    	return new FixedVector2( ( FixedPoint )v.x, ( FixedPoint )v.y );
    }
	
	public static explicit operator Vector2( FixedVector2 v )
    {
        return new Vector2( v.x.ToFloat(), v.y.ToFloat() );
    }

    // Implicit conversion from Vector2 to FixedVector2.
    public static implicit operator FixedVector2( Vector2 v )
    {
    	return new FixedVector2( ( FixedPoint )v.x, ( FixedPoint )v.y );
    }
	
	//Data
    public FixedPoint x;
    public FixedPoint y;
}
