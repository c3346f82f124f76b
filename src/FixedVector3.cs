/*
 * Provides a three-component vector of FixedPoint values with the same surface as the engine's
 * Vector3, so callers can swap one for the other. Component arithmetic, Min/Max, Scale, Magnitude,
 * SqrMagnitude and Normalize work directly on FixedPoint values or their raw integers. Most other
 * static methods and the direction properties convert to Vector3, call the matching Vector3 method
 * in float, and convert back through the implicit operator at the end of the struct. Those results
 * therefore carry float rounding. Every method taking a vector by value works on a copy; only
 * Normalize, Scale, Set, the indexer setter and the ref parameters change a caller's vector.
 */
using System;
using UnityEngine;

public struct FixedVector3
{
    //
    // Fields
    //
    public FixedPoint x;       // X
    public FixedPoint y;       // Y
    public FixedPoint z;       // Z

    //
    // Constructors
    //
    public FixedVector3( FixedPoint nX, FixedPoint nY )
    {
        // A struct constructor must assign every field, so the two-argument form sets z to zero
        // explicitly.
        x = nX;
        y = nY;
        z = (FixedPoint)0;
    }

    public FixedVector3( FixedPoint nX, FixedPoint nY, FixedPoint nZ )
    {
        x = nX;
        y = nY;
        z = nZ;
    }

    //
    // Static Fields
    //
    public static readonly FixedPoint ms_nEpsilon = FixedPoint.Epsilon * (FixedPoint)10;

    //
    // Methods
    //
    public Vector3 ToVector3()
    {
        return new Vector3( x.ToFloat(), y.ToFloat(), z.ToFloat() );
    }

    public Vector3 ToVector3_SwapYZ()
    {
        // Returns y and z in swapped slots, so (1, 2, 3) becomes Vector3(1, 3, 2).
        return new Vector3( x.ToFloat(), z.ToFloat(), y.ToFloat());
    }

    //
    // Static Properties
    //

    public static FixedVector3 back
    {
        get
        {
            // Each access builds a new value by converting the matching Vector3 constant through
            // the implicit operator; the other direction properties below work the same way.
            return (FixedVector3)Vector3.back;
        }
    }

    public static FixedVector3 down
    {
        get
        {
            return (FixedVector3)Vector3.down;
        }
    }

    public static FixedVector3 forward
    {
        get
        {
            return (FixedVector3)Vector3.forward;
        }
    }

    public static FixedVector3 left
    {
        get
        {
            return (FixedVector3)Vector3.left;
        }
    }

    public FixedVector3 normalized
    {
        get
        {
            // Normalizes a copy, so the vector this is read from keeps its length.
            FixedVector3 res = this;
            res.Normalize();
            return res;
        }
    }

    public static FixedVector3 one
    {
        get
        {
            return (FixedVector3)Vector3.one;
        }
    }

    public static FixedVector3 right
    {
        get
        {
            return (FixedVector3)Vector3.right;
        }
    }

    public static FixedVector3 up
    {
        get
        {
            return (FixedVector3)Vector3.up;
        }
    }

    public static FixedVector3 zero
    {
        get
        {
            return (FixedVector3)Vector3.zero;
        }
    }

    //
    // Indexer
    //
    public FixedPoint this[int nIndex]
    {
        get
        {
            // Index 0, 1 and 2 map to x, y and z; any other index reaches the throw below.
            switch( nIndex )
            {
            case 0:
                return x;
            case 1:
                return y;
            case 2:
                return z;
            }
            throw new IndexOutOfRangeException();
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
            case 2:
                z = value;
                break;
            default:
                throw new IndexOutOfRangeException();
            }
        }
    }

    //
    // Static Methods
    //
    public static FixedPoint Angle( FixedVector3 from, FixedVector3 to )
    {
        // Vector3.Angle gives the unsigned angle in degrees, which is then converted back to
        // FixedPoint.
        return (FixedPoint)Vector3.Angle( from.ToVector3(), to.ToVector3() );
    }

    public static FixedVector3 ClampMagnitude( FixedVector3 vector, FixedPoint maxLength )
    {
        return (FixedVector3)Vector3.ClampMagnitude( vector.ToVector3(), maxLength.ToFloat());
    }

    public static FixedVector3 Cross( FixedVector3 lhs, FixedVector3 rhs )
    {
        return (FixedVector3)Vector3.Cross( lhs.ToVector3(), rhs.ToVector3() );
    }

    public static FixedPoint Distance( FixedVector3 a, FixedVector3 b )
    {
        return (FixedPoint)Vector3.Distance( a.ToVector3(), b.ToVector3() );
    }

    public static FixedPoint Dot( FixedVector3 lhs, FixedVector3 rhs )
    {
        return (FixedPoint)Vector3.Dot( lhs.ToVector3(), rhs.ToVector3() );
    }

    //
    // Methods
    //
    public override bool Equals( object obj )
    {
        if( obj is FixedVector3 )
        {
            // Equality delegates to operator ==, which compares components exactly; null or any
            // other type returns false.
            return (FixedVector3)obj == this;
        }

        return false;
    }

    public static FixedVector3 Exclude( FixedVector3 excludeThis, FixedVector3 fromThat )
    {
        return (FixedVector3)Vector3.Exclude( excludeThis.ToVector3(), fromThat.ToVector3() );
    }

    public override int GetHashCode()
    {
        // XOR of the component hashes, so vectors with the same components in a different order
        // share a hash.
        int nResult = 0;
        nResult ^= x.GetHashCode();
        nResult ^= y.GetHashCode();
        nResult ^= z.GetHashCode();
        return nResult;
    }

    public static FixedVector3 Lerp( FixedVector3 from, FixedVector3 to, FixedPoint t )
    {
        return (FixedVector3)Vector3.Lerp( from.ToVector3(), to.ToVector3(), t.ToFloat());
    }

    public FixedPoint Magnitude()
    {
        // Raw values carry a fixed scale of 2^S, so the square root of the summed raw squares is
        // the length already at that scale; e.g. (3, 4, 0) gives sqrt(25·2^2S) = 5·2^S, i.e. 5,
        // with no shift needed. The double square root is truncated by the int cast.
        long nX = x.m_nRawValue;
        long nY = y.m_nRawValue;
        long nZ = z.m_nRawValue;
        long nSq = ( nX * nX ) + ( nY * nY ) + ( nZ * nZ );
        int result = (int)Math.Sqrt( nSq );
        return new FixedPoint( result, true );
    }

    public FixedPoint SqrMagnitude()
    {
        long nX = x.m_nRawValue;
        long nY = y.m_nRawValue;
        long nZ = z.m_nRawValue;
        // Each raw product carries the scale twice (2^2S); one right shift by SHIFT_AMOUNT brings
        // the sum back to a single scale before it is wrapped as a raw value.
        long result = ( ( ( nX * nX ) + ( nY * nY ) + ( nZ * nZ ) ) >> FixedPoint.SHIFT_AMOUNT );
        return new FixedPoint( (int)result, true );
    }

    public static FixedVector3 Max( FixedVector3 a, FixedVector3 b )
    {
        // a is a copy, so taking the larger component in place leaves the caller's vector
        // untouched; e.g. (1, 5, 2) and (3, 4, 2) give (3, 5, 2).
        a.x = MathFixed.Max( a.x, b.x );
        a.y = MathFixed.Max( a.y, b.y );
        a.z = MathFixed.Max( a.z, b.z );
        return a; 
    }

    public static FixedVector3 Min( FixedVector3 a, FixedVector3 b )
    {
        a.x = MathFixed.Min( a.x, b.x );
        a.y = MathFixed.Min( a.y, b.y );
        a.z = MathFixed.Min( a.z, b.z );
        return a; 
    }

    public static FixedVector3 MoveTowards( FixedVector3 current, FixedVector3 target, FixedPoint maxDistanceDelta )
    {
        return (FixedVector3)Vector3.MoveTowards( current.ToVector3(), target.ToVector3(), maxDistanceDelta.ToFloat());
    }

    public void Normalize()
    {
        FixedPoint mag = Magnitude();
        // Only divides when the length exceeds ms_nEpsilon (ten times FixedPoint.Epsilon). A zero
        // or near-zero vector is left as it is instead of being divided by a tiny or zero
        // magnitude.
        if( mag > ms_nEpsilon )
        {
            x /= mag;
            y /= mag;
            z /= mag;
        }
    }

    public static FixedVector3 Normalize( FixedVector3 value )
    {
        // value is a copy, so the static overload returns a normalized vector without changing the
        // argument.
        value.Normalize();
        return value;
    }

    public static void OrthoNormalize( ref FixedVector3 normal, ref FixedVector3 tangent )
    {
        // Both vectors go through float, are made unit and perpendicular by the engine, and are
        // written back through the ref parameters.
        Vector3 unityNormal = normal.ToVector3();
        Vector3 unityTangent = tangent.ToVector3();
        Vector3.OrthoNormalize( ref unityNormal, ref unityTangent );
        normal = (FixedVector3)unityNormal;
        tangent = (FixedVector3)unityTangent;
    }

    public static void OrthoNormalize( ref FixedVector3 normal, ref FixedVector3 tangent, ref FixedVector3 binormal )
    {
        Vector3 unityNormal = normal.ToVector3();
        Vector3 unityTangent = tangent.ToVector3();
        Vector3 unityBinormal = binormal.ToVector3();
        Vector3.OrthoNormalize( ref unityNormal, ref unityTangent, ref unityBinormal );
        normal = (FixedVector3)unityNormal;
        tangent = (FixedVector3)unityTangent;
        binormal = (FixedVector3)unityBinormal;
    }

    public static FixedVector3 Project( FixedVector3 vector, FixedVector3 onNormal )
    {
        return (FixedVector3)Vector3.Project( vector.ToVector3(), onNormal.ToVector3() );
    }

    public static FixedVector3 Reflect( FixedVector3 inDirection, FixedVector3 inNormal )
    {
        return (FixedVector3)Vector3.Reflect( inDirection.ToVector3(), inNormal.ToVector3() );
    }

    public static FixedVector3 RotateTowards( FixedVector3 current, FixedVector3 target, FixedPoint maxRadiansDelta, FixedPoint maxMagnitudeDelta )
    {
        return (FixedVector3)Vector3.RotateTowards( current.ToVector3(), target.ToVector3(), maxRadiansDelta.ToFloat(), maxMagnitudeDelta.ToFloat());
    }

    public void Scale( FixedVector3 scale )
    {
        // The instance overload changes this vector in place; the static overload below changes a
        // copy and returns it.
        x *= scale.x;
        y *= scale.y;
        z *= scale.z;
    }

    public static FixedVector3 Scale( FixedVector3 a, FixedVector3 b )
    {
        a.x *= b.x;
        a.y *= b.y;
        a.z *= b.z;
        return a;
    }

    public void Set( FixedPoint new_x, FixedPoint new_y, FixedPoint new_z )
    {
        x = new_x;
        y = new_y;
        z = new_z;
    }

    public static FixedVector3 Slerp( FixedVector3 from, FixedVector3 to, FixedPoint t )
    {
        return (FixedVector3)Vector3.Slerp( from.ToVector3(), to.ToVector3(), t.ToFloat());
    }

    public static FixedVector3 SmoothDamp( FixedVector3 current, FixedVector3 target, ref FixedVector3 currentVelocity, FixedPoint smoothTime )
    {
        // The velocity is converted in, updated by the engine, and written back, so the caller
        // must pass the same variable on every frame for the damping to carry over. This overload
        // and the next leave deltaTime to the engine's default.
        Vector3 velocity = currentVelocity.ToVector3();
        Vector3 result = Vector3.SmoothDamp( current.ToVector3(), target.ToVector3(), ref velocity, smoothTime.ToFloat() );
        currentVelocity = (FixedVector3)velocity;
        return (FixedVector3)result;
    }

    public static FixedVector3 SmoothDamp( FixedVector3 current, FixedVector3 target, ref FixedVector3 currentVelocity, FixedPoint smoothTime, FixedPoint maxSpeed )
    {
        Vector3 velocity = currentVelocity.ToVector3();
        Vector3 result = Vector3.SmoothDamp( current.ToVector3(), target.ToVector3(), ref velocity, smoothTime.ToFloat(), maxSpeed.ToFloat() );
        currentVelocity = (FixedVector3)velocity;
        return (FixedVector3)result;
    }

    public static FixedVector3 SmoothDamp( FixedVector3 current, FixedVector3 target, ref FixedVector3 currentVelocity, FixedPoint smoothTime, FixedPoint maxSpeed, FixedPoint deltaTime )
    {
        Vector3 velocity = currentVelocity.ToVector3();
        Vector3 result = Vector3.SmoothDamp( current.ToVector3(), target.ToVector3(), ref velocity, smoothTime.ToFloat(), maxSpeed.ToFloat(), deltaTime.ToFloat());
        currentVelocity = (FixedVector3)velocity;
        return (FixedVector3)result;
    }

    public override string ToString()
    {
        // Formats as "(x, y, z)" using each component's own ToString.
        return "(" + x.ToString() + ", " + y.ToString() + ", " + z.ToString() + ")";
    }

    public string ToString( string strFormat )
    {
        return "(" + x.ToString( strFormat ) + ", " + y.ToString( strFormat ) + ", " + z.ToString( strFormat ) + ")";
    }

    //
    // Operators
    //
    public static FixedVector3 operator -( FixedVector3 vector )
    {
        // Negates a copy component by component.
        vector.x = -vector.x;
        vector.y = -vector.y;
        vector.z = -vector.z;
        return vector;
    }

    public static FixedVector3 operator -( FixedVector3 a, FixedVector3 b )
    {
        a.x -= b.x;
        a.y -= b.y;
        a.z -= b.z;
        return a; 
    }

    public static bool operator !=( FixedVector3 a, FixedVector3 b )
    {
        // Mirror of operator ==: true as soon as any one component differs.
        return a.x != b.x || a.y != b.y || a.z != b.z;
    }

    // Multiply
    public static FixedVector3 operator *( FixedPoint nMult, FixedVector3 vector )
    {
        // Scalar multiply works in either operand order and gives the same result.
        vector.x *= nMult;
        vector.y *= nMult;
        vector.z *= nMult;
        return vector; 
    }

    public static FixedVector3 operator *( FixedVector3 vector, FixedPoint nMult )
    {
        vector.x *= nMult;
        vector.y *= nMult;
        vector.z *= nMult;
        return vector;
    }

    public static FixedVector3 operator /( FixedVector3 vector, FixedPoint nDiv )
    {
        vector.x /= nDiv;
        vector.y /= nDiv;
        vector.z /= nDiv;
        return vector; 
    }

    public static FixedVector3 operator +( FixedVector3 a, FixedVector3 b )
    {
        a.x += b.x;
        a.y += b.y;
        a.z += b.z;
        return a;
    }

    public static bool operator ==( FixedVector3 a, FixedVector3 b )
    {
        return a.x == b.x && a.y == b.y && a.z == b.z;
    }

    public static implicit operator FixedVector3( Vector3 v )
    {
        // Implicit, so any Vector3 can be passed where a FixedVector3 is expected; each float
        // component is converted separately.
        return new FixedVector3( (FixedPoint)v.x, (FixedPoint)v.y, (FixedPoint)v.z );
    }

    public static explicit operator Vector3( FixedVector3 v )
    {
        return new Vector3( v.x.ToFloat(), v.y.ToFloat(), v.z.ToFloat());
    }
}
