/*
 * Supplies scalar math helpers for FixedPoint. Max, Min, Clamp01, Clamp, Lerp, Abs and Sign work
 * on FixedPoint values or their raw integers directly. Square root, rounding, powers, trigonometry
 * and angle helpers convert to float or double, call Mathf or Math, and convert the result back,
 * so they carry float rounding.
 */
using System;
using UnityEngine;

public static class MathFixed
{
    /// <summary>
    /// Built from the float constants, so they hold only float precision.
    /// </summary>
    public static readonly FixedPoint PI = (FixedPoint) Mathf.PI;
    public static readonly FixedPoint Rad2Deg = (FixedPoint) Mathf.Rad2Deg;
    public static readonly FixedPoint Deg2Rad = (FixedPoint) Mathf.Deg2Rad;

    // min and max
    public static FixedPoint Max(FixedPoint a, FixedPoint b)
    {
        // When the values are equal, b is returned; Min below behaves the same.
        return a > b ? a : b;
    }

    public static FixedPoint Min(FixedPoint a, FixedPoint b)
    {
        return a < b ? a : b;
    }

    public static FixedPoint Sqrt(FixedPoint nNumber)
    {
        return (FixedPoint)Math.Sqrt(nNumber.ToDouble());
    }

    public static int FloorToInt(FixedPoint nNumber)
    {
        return Mathf.FloorToInt(nNumber.ToFloat());
    }

    public static int CeilToInt(FixedPoint nNumber)
    {
        return Mathf.CeilToInt(nNumber.ToFloat());
    }

    public static int RoundToInt(FixedPoint nNumber)
    {
        return Mathf.RoundToInt(nNumber.ToFloat());
    }

    public static FixedPoint Clamp01(FixedPoint nNumber)
    {
        // Clamps the raw value between 0 and FixedPoint.ONE, so a negative input becomes zero and
        // anything above one becomes one.
        nNumber.m_nRawValue = Math.Min(Math.Max(0, nNumber.m_nRawValue), FixedPoint.ONE);

        return nNumber;
    }

    public static FixedPoint Clamp(FixedPoint nNumber, FixedPoint nMin, FixedPoint nMax)
    {
        // Works on raw values. If nMin exceeds nMax, the final Math.Min makes the result nMax.
        nNumber.m_nRawValue = Math.Min(Math.Max(nMin.m_nRawValue, nNumber.m_nRawValue), nMax.m_nRawValue);

        return nNumber;
    }

    public static FixedPoint Lerp(FixedPoint nFrom, FixedPoint nTo, FixedPoint nAmount)
    {
        // The amount is clamped first, so the result stays between the endpoints; e.g. from 2 to 6
        // with 0.25 gives 2 + 4·0.25 = 3, and with 1.5 gives 6.
        return nFrom + ((nTo - nFrom) * Clamp01(nAmount));
    }

    public static FixedPoint Pow(FixedPoint nNumber, FixedPoint nPower)
    {
        return (FixedPoint)Mathf.Pow(nNumber.ToFloat(), nPower.ToFloat());
    }

    public static FixedPoint Repeat(FixedPoint nNumber, FixedPoint nMaximum)
    {
        return (FixedPoint)Mathf.Repeat(nNumber.ToFloat(), nMaximum.ToFloat());
    }

    public static FixedPoint Sin(FixedPoint nAngle)
    {
        return (FixedPoint)Mathf.Sin(nAngle.ToFloat());
    }

    public static FixedPoint Cos(FixedPoint nAngle)
    {
        return (FixedPoint)Mathf.Cos(nAngle.ToFloat());
    }

    public static FixedPoint Abs(FixedPoint nNumber)
    {
        // Zero takes the negation branch, which still yields zero.
        return (nNumber > (FixedPoint)0 ? nNumber : -nNumber);
    }

    public static FixedPoint InverseLerp(FixedPoint nFrom, FixedPoint nTo, FixedPoint nValue)
    {
        return (FixedPoint)Mathf.InverseLerp(nFrom.ToFloat(), nTo.ToFloat(), nValue.ToFloat());
    }

    public static FixedPoint LerpAngle(FixedPoint nFrom, FixedPoint nTo, FixedPoint nAmount)
    {
        return (FixedPoint)Mathf.LerpAngle(nFrom.ToFloat(), nTo.ToFloat(), nAmount.ToFloat());
    }

    public static FixedPoint Atan(FixedPoint nNumber)
    {
        return (FixedPoint)Mathf.Atan(nNumber.ToFloat());
    }

    public static FixedPoint Sign(FixedPoint nNumber)
    {
        // Yields -1, 0 or 1 converted to FixedPoint.
        return (FixedPoint)(nNumber < (FixedPoint)0 ? -1 : (nNumber > (FixedPoint)0 ? 1 : 0));
    }

    public static FixedPoint Atan2( FixedPoint y, FixedPoint x )
    {
        return (FixedPoint)Mathf.Atan2( y.ToFloat(), x.ToFloat() );
    }

    public static FixedPoint Tan( FixedPoint nNumber )
    {
        return (FixedPoint)Mathf.Tan( nNumber.ToFloat() );
    }

}
