/*
 * Represents a signed fixed-point number held in one int with 12 fractional bits, so the raw value
 * is the real value times 4096. Conversions from int shift left, and conversions from float or
 * double scale by 4096 and round with Unity's Mathf.RoundToInt. Conversions back shift right or
 * multiply by the reciprocal. Arithmetic works on raw values: multiply and divide widen to long
 * and shift to restore the scale. Because this is a struct, each operator changes its own copy of
 * a parameter and returns it, leaving the caller's variables untouched.
 */
using UnityEngine;

public struct FixedPoint
{
	public static readonly int SHIFT_AMOUNT = 12;	// 4096
	
	public static readonly int ONE = 1 << SHIFT_AMOUNT;
	/// <summary>
	/// Reciprocal of 4096, so raw 6144 times this gives 1.5 without a division.
	/// </summary>
	public static readonly float TO_FLOAT_MULT = 1.0f / ONE;
    public static readonly double TO_DOUBLE_MULT = 1.0 / ONE;

	/// <summary>
	/// Raw scaled value; every comparison, equality and hash uses only this field.
	/// </summary>
	public int m_nRawValue;

    /// <summary>
    /// Smallest positive step, raw 1, about 0.000244.
    /// </summary>
    public static readonly FixedPoint Epsilon = new FixedPoint(1, true);
    /// <summary>
    /// Raw int.MaxValue, about 524287.99976 in real terms.
    /// </summary>
    public static readonly FixedPoint MaxValue = new FixedPoint(0X7FFFFFFF, true);
    /// <summary>
    /// Raw int.MinValue, exactly -524288.
    /// </summary>
    public static readonly FixedPoint MinValue = new FixedPoint(-0X7FFFFFFF - 1, true);
    /// <summary>
    /// Half is raw 2048 and is passed as raw, because the int constructor would shift it again.
    /// </summary>
    public static readonly FixedPoint Zero = new FixedPoint(0), One = new FixedPoint(1), Half = new FixedPoint(ONE / 2, true);

    public FixedPoint(int nInt)
    {
        m_nRawValue = nInt << SHIFT_AMOUNT;
    }

    public FixedPoint(int nInt, bool bIntIsRaw)
    {
        // With bIntIsRaw true the int is stored unscaled, so new FixedPoint(1, true) is 1/4096 and
        // not 1.0.
        m_nRawValue = (bIntIsRaw == false) ? (nInt << SHIFT_AMOUNT) : nInt;
    }

    public FixedPoint(FixedPoint other)
    {
        m_nRawValue = other.m_nRawValue;
    }

    public FixedPoint(float fFloat)
    {
        m_nRawValue = Mathf.RoundToInt(fFloat * ONE);
    }

    public FixedPoint(double dDouble)
    {
        // The value is narrowed to float before scaling, so a double keeps only float precision
        // here.
        m_nRawValue = Mathf.RoundToInt((float)dDouble * ONE);
    }

    public int ToInt()
    {
        // An arithmetic right shift floors toward negative infinity, so raw -2048 (-0.5) gives -1,
        // not 0.
        return m_nRawValue >> SHIFT_AMOUNT;
    }

    public float ToFloat()
    {
       return m_nRawValue * TO_FLOAT_MULT;
    }

	public double ToDouble()
	{
		return m_nRawValue * TO_DOUBLE_MULT;
	}

    public override bool Equals(object obj)
    {
        if (obj is FixedPoint)
            return ((FixedPoint)obj).m_nRawValue == m_nRawValue;
        else
            return false;
    }

    public override int GetHashCode()
    {
        return m_nRawValue.GetHashCode();
    }

	public override string ToString()
	{
		// Formats through double with four decimals, so Epsilon prints as 0.0002.
		return ToDouble().ToString("0.0000");
	}

	public string ToString(string strFormat)
	{
		return ToDouble().ToString(strFormat);
	}

    public static FixedPoint Parse(string strNumber)
    {
        float fNumber = float.Parse(strNumber);

        return new FixedPoint(fNumber);
    }

    public static bool TryParse(string strNumber, out FixedPoint onNumber)
    {
        float fNumber;
        bool bOk = float.TryParse(strNumber, out fNumber);

        // float.TryParse leaves fNumber at 0 on failure, so a failed parse still yields Zero
        // alongside false.
        onNumber = new FixedPoint(fNumber);

        return bOk;
    }

    public static explicit operator double (FixedPoint nFixedNumber)
    {
        return nFixedNumber.ToDouble();
    }

    public static implicit operator FixedPoint(double nDouble)
    {
        return new FixedPoint(nDouble);
    }

    public static explicit operator float (FixedPoint nFixedNumber)
    {
        return nFixedNumber.ToFloat();
    }

    public static implicit operator FixedPoint(float fFloat)
    {
        return new FixedPoint(fFloat);
    }

    public static explicit operator int(FixedPoint nFixedNumber)
    {
        return nFixedNumber.ToInt();
    }

    public static implicit operator FixedPoint(int nInt)
    {
        return new FixedPoint(nInt);
    }

    public static FixedPoint operator *(FixedPoint a, FixedPoint b)
    {
        // Both raw values carry the 4096 scale, so the product carries it twice and one shift
        // removes it: 1.5 × 2.0 is 6144 × 8192 = 50331648, and 50331648 >> 12 = 12288, which is
        // 3.0.
        long lTemp = (long)a.m_nRawValue * (long)b.m_nRawValue;
        // The cast keeps only the low 32 bits of the shifted product.
        int nTemp = (int)(lTemp >> SHIFT_AMOUNT);

        a.m_nRawValue = nTemp;
        return a;
    }

    public static FixedPoint operator /(FixedPoint a, FixedPoint b)
    {
        // The dividend is pre-scaled so the quotient keeps 12 fractional bits: 3.0 / 2.0 is (12288
        // << 12) / 8192 = 6144, which is 1.5. The long division truncates toward zero and throws
        // DivideByZeroException when b's raw value is 0.
        long lTemp1 = (long)a.m_nRawValue << SHIFT_AMOUNT;
        long lTemp2 = lTemp1 / b.m_nRawValue;
		int nTemp = (int)lTemp2;

        a.m_nRawValue = nTemp;
        return a;
    }

    public static FixedPoint operator +(FixedPoint a, FixedPoint b)
    {
        a.m_nRawValue += b.m_nRawValue;
        return a;
    }

    public static FixedPoint operator -(FixedPoint a, FixedPoint b)
    {
        a.m_nRawValue -= b.m_nRawValue;
        return a;
    }

    public static FixedPoint operator -(FixedPoint nNumber)
    {
        nNumber.m_nRawValue = -nNumber.m_nRawValue;
        return nNumber;
    }

    public static FixedPoint operator --(FixedPoint nNumber)
    {
        // Steps by ONE, which is 1.0 in real terms, not by Epsilon.
        nNumber.m_nRawValue -= FixedPoint.ONE;
        return nNumber;
    }

    public static FixedPoint operator +(FixedPoint nNumber)
    {
        return nNumber;
    }    

    public static FixedPoint operator ++(FixedPoint nNumber)
    {
        nNumber.m_nRawValue += FixedPoint.ONE;
        return nNumber;
    }    

    public static bool operator ==(FixedPoint a, FixedPoint b)
    {
        return (a.m_nRawValue == b.m_nRawValue);
    }

    public static bool operator !=(FixedPoint a, FixedPoint b)
    {
        return (a.m_nRawValue != b.m_nRawValue);
    }

    public static bool operator <=(FixedPoint a, FixedPoint b)
    {
        return (a.m_nRawValue <= b.m_nRawValue);
    }

    public static bool operator >=(FixedPoint a, FixedPoint b)
    {
        return (a.m_nRawValue >= b.m_nRawValue);
    }

    public static bool operator <(FixedPoint a, FixedPoint b)
    {
        return (a.m_nRawValue < b.m_nRawValue);
    }

    public static bool operator >(FixedPoint a, FixedPoint b)
    {
        return (a.m_nRawValue > b.m_nRawValue);
    }
}
