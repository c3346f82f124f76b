/*
 * Keeps a phase value bounded by MIN 0 and MAX 1, stored multiplied by PRECISION_MULT. Increment
 * and Decrement clamp at those ends, Increment also returning any overshoot, while the Cycled and
 * CyclesCount methods wrap the value back into range and count the whole cycles crossed. Overloads
 * with a duration first turn elapsed time into a fraction of it, and BlendFromTo interpolates by
 * the current value.
 */
using UnityEngine;

public class Phase
{
	/// <summary>
	/// Holds Value times PRECISION_MULT, so 0.35 is stored as 35; every method scales deltas in and
	/// divides results back out.
	/// </summary>
	private FixedPoint m_fValue = MIN * PRECISION_MULT;

	public Phase()
	{
		m_fValue = MIN * PRECISION_MULT;
	}

	public Phase( FixedPoint fValue )
	{
		m_fValue = fValue * PRECISION_MULT;
	}

	public static readonly FixedPoint MIN			= 0.0f;
	public static readonly FixedPoint MAX			= 1.0f;

	public static readonly FixedPoint PRECISION_MULT = 100.0f;

	public FixedPoint Value
	{
		get { return m_fValue / PRECISION_MULT; }
		// Stores any value unclamped; only the Increment and Decrement methods clamp or wrap.
		set { m_fValue = value * PRECISION_MULT; }
	}

	public FixedPoint InvValue
	{
		get { return 1.0f - Value; }
		set { Value = 1.0f - value; }
	}

	public Phase GetInvertedPhase()
	{
		return new Phase( InvValue );
	}

	public bool IsAtMin()
	{
		return m_fValue == MIN * PRECISION_MULT;
	}

	public bool IsAtMax()
	{
		// Exact comparison, which holds after an overshooting Increment because that clamps to
		// exactly MAX times PRECISION_MULT.
		return m_fValue == MAX * PRECISION_MULT;
	}

	public FixedPoint Increment( FixedPoint fDelta )
	{
		FixedPoint fTmpValue = m_fValue + fDelta * PRECISION_MULT;
		m_fValue = MathFixed.Min( MAX * PRECISION_MULT, fTmpValue );

		// Overshoot in delta units: from 0.75 with delta 0.5 the raw sum is 125, 100 is stored and
		// 0.25 is returned.
		FixedPoint fDifference = MathFixed.Max( 0.0f, fTmpValue - MAX * PRECISION_MULT ) / PRECISION_MULT;

		return fDifference;
	}

	public FixedPoint Increment( FixedPoint fDelta, FixedPoint fTotalDuration )
	{
		// A zero or near-zero duration completes the phase at once and reports FixedPoint.MaxValue
		// as leftover.
		if ( fTotalDuration <= FixedPoint.Epsilon )
		{
			m_fValue = MAX * PRECISION_MULT;
			return FixedPoint.MaxValue;
		}

		FixedPoint fTmpValue = m_fValue + fDelta * PRECISION_MULT / fTotalDuration;
		m_fValue = MathFixed.Min( MAX * PRECISION_MULT, fTmpValue );

		FixedPoint fDifference = MathFixed.Max( 0.0f, fTmpValue - MAX * PRECISION_MULT ) / PRECISION_MULT;

		// Turns overshoot back into time: from 0.5 with delta 3 over duration 4 the raw sum is
		// 125, leaving 0.25 of the duration, so 1 is returned.
		return fDifference * fTotalDuration;
	}

	public bool IncrementCycled( FixedPoint fDelta )
	{
		return (GetIncrementCyclesCount( fDelta ) == 0) ? false : true;
	}

	public bool IncrementCycled( FixedPoint fDeltaTime, FixedPoint fCycleDuration )
	{
		return (GetIncrementCyclesCount( fDeltaTime, fCycleDuration ) == 0) ? false : true;
	}

	public int GetIncrementCyclesCount( FixedPoint fDelta )
	{
		m_fValue += fDelta * PRECISION_MULT;

		// Floor keeps the remainder in 0 to 1 for negative sums too: from 0.25 with delta -0.5 the
		// sum is -25, the count is -1 and 75 remains.
		int nCyclesCount = MathFixed.FloorToInt( m_fValue / PRECISION_MULT );

		m_fValue -= nCyclesCount * PRECISION_MULT;

		return nCyclesCount;
	}

	public int GetIncrementCyclesCount( FixedPoint fDeltaTime, FixedPoint fCycleDuration )
	{
		m_fValue += fDeltaTime * PRECISION_MULT / fCycleDuration;

		int nCyclesCount = MathFixed.FloorToInt( m_fValue / PRECISION_MULT );

		m_fValue -= nCyclesCount * PRECISION_MULT;

		return nCyclesCount;
	}

	public void Decrement( FixedPoint fDelta )
	{
		m_fValue = MathFixed.Max( MIN * PRECISION_MULT, m_fValue - fDelta * PRECISION_MULT );
	}

	public void Decrement( FixedPoint fDeltaTime, FixedPoint fTotalDuration )
	{
		// Converts time to a fraction as the Increment overload does, then clamps at MIN without
		// returning overshoot.
		m_fValue = MathFixed.Max( MIN * PRECISION_MULT, m_fValue - fDeltaTime * PRECISION_MULT / fTotalDuration );
	}

	public bool DecrementCycled( FixedPoint fDelta )
	{
		return ( GetDecrementCyclesCount( fDelta ) == 0 ) ? false : true;
	}

	public bool DecrementCycled( FixedPoint fDelta, FixedPoint fCycleDuration )
	{
		return ( GetDecrementCyclesCount( fDelta, fCycleDuration ) == 0 ) ? false : true;
	}

	/// <summary>
	/// Wraps the phase into the 0 to 1 range and returns how many whole cycles passed; from 0.25
	/// with delta 0.5 it returns 1 and leaves 0.75, from 0.5 with delta 0.25 it returns 0.
	/// </summary>
	public int GetDecrementCyclesCount( FixedPoint fDelta )
	{
		m_fValue -= fDelta * PRECISION_MULT;

		int nCyclesCount = -MathFixed.FloorToInt( m_fValue / PRECISION_MULT );

		m_fValue += nCyclesCount * PRECISION_MULT;

		return nCyclesCount;
	}

	public int GetDecrementCyclesCount( FixedPoint fDeltaTime, FixedPoint fCycleDuration )
	{
		m_fValue -= fDeltaTime * PRECISION_MULT / fCycleDuration;

		int nCyclesCount = -MathFixed.FloorToInt( m_fValue / PRECISION_MULT );

		m_fValue += nCyclesCount * PRECISION_MULT;

		return nCyclesCount;
	}

	/// <summary>
	/// Multiplies by the scaled value before dividing, so that no precision is lost; at Value
	/// 0.5 it returns the midpoint.
	/// </summary>
	public FixedPoint BlendFromTo( FixedPoint fFrom, FixedPoint fTo )
	{
		return fFrom + ( fTo - fFrom ) * m_fValue / PRECISION_MULT;
	}

	public FixedVector2 BlendFromTo( FixedVector2 vFrom, FixedVector2 vTo )
	{
		// Blends each axis separately with the same phase.
		return new FixedVector2( BlendFromTo( vFrom.x, vTo.x ), BlendFromTo( vFrom.y, vTo.y ) );
	}
}
