/*
 * Tests of the fixed-point number type and its helpers. They cover arithmetic and comparison
 * against float inputs, conversion and rounding, clamping, interpolation and vector length,
 * MaskedInt's stored value, and how Phase counts cycles and caps at its ends.
 */
using Xunit;

public class FixedPointTests
{
	[Fact]
	public void ArithmeticKeepsTheFixedScale()
	{
		FixedPoint a = 2.5f;
		FixedPoint b = 4;
		// Results are compared as doubles to three decimals, so small rounding in the raw value
		// does not fail them. Here 2.5 * 4 = 10 and 2.5 / 4 = 0.625.
		Assert.Equal(10.0, (double)(a * b), 3);
		Assert.Equal(0.625, (double)(a / b), 3);
		Assert.Equal(6.5, (double)(a + b), 3);
		Assert.Equal(-1.5, (double)(a - b), 3);
		Assert.Equal(-2.5, (double)(-a), 3);
		Assert.True(a < b && b > a && a != b);
		Assert.Equal(FixedPoint.One, FixedPoint.Half + FixedPoint.Half);
		Assert.Equal(FixedPoint.Zero, FixedPoint.One - FixedPoint.One);
	}

	[Fact]
	public void ConversionAndRounding()
	{
		// ToInt rounds toward negative infinity: 3.75 gives 3, and -3.25 gives -4 where truncation
		// would give -3.
		Assert.Equal(3, new FixedPoint(3.75f).ToInt());
		Assert.Equal(-4, new FixedPoint(-3.25f).ToInt());
		Assert.Equal(4, MathFixed.RoundToInt(3.75f));
		Assert.Equal(3, MathFixed.FloorToInt(3.75f));
		Assert.Equal(4, MathFixed.CeilToInt(3.25f));
		// 1.5 is stored as ONE plus half of ONE, so the raw value is the number scaled by ONE.
		Assert.Equal(FixedPoint.ONE + FixedPoint.ONE / 2, new FixedPoint(1.5).m_nRawValue);
		Assert.Equal(1.25f, FixedPoint.Parse("1.25").ToFloat());
	}

	[Fact]
	public void ClampAndLerpStayInRange()
	{
		Assert.Equal(FixedPoint.One, MathFixed.Clamp01(3));
		Assert.Equal(FixedPoint.Zero, MathFixed.Clamp01(-3));
		// Lerp(2, 6, 0.25) = 2 + 0.25 * 4 = 3. A factor of 2 is clamped to 1 and gives 6, not 10.
		Assert.Equal(3.0, (double)MathFixed.Lerp(2, 6, 0.25f), 3);
		Assert.Equal(6.0, (double)MathFixed.Lerp(2, 6, 2), 3);
		// For a 3-4 vector, SqrMagnitude is 9 + 16 = 25 and Magnitude is its root, 5.
		Assert.Equal(5.0, (double)new FixedVector2(3, 4).Magnitude(), 3);
		Assert.Equal(25.0, (double)new FixedVector2(3, 4).SqrMagnitude(), 3);
	}

	[Fact]
	public void MaskedIntGivesBackItsValue()
	{
		MaskedInt n = new MaskedInt(1234);
		Assert.Equal(1234, n.Get());
		// Get tracks every change: 1234 + 66 - 300 = 1000, and a negative value set directly comes
		// back unchanged.
		n.Inc(66);
		n.Dec(300);
		Assert.Equal(1000, n.Get());
		n.Set(-7);
		Assert.Equal(-7, n.Get());
	}

	[Fact]
	public void PhaseCyclesAndCapsAtItsEnds()
	{
		Phase phase = new Phase(0.5f);
		// Adding 1.75 to 0.5 gives 2.25, which counts two whole cycles and leaves 0.25.
		Assert.Equal(2, phase.GetIncrementCyclesCount(1.75f));
		Assert.Equal(0.25, (double)phase.Value, 3);

		phase = new Phase(0.75f);
		// Adding 0.5 to 0.75 leaves the phase at its maximum, and the call returns 0.25.
		Assert.Equal(0.25, (double)phase.Increment(0.5f), 3);
		Assert.True(phase.IsAtMax());

		phase = new Phase(0.9f);
		Assert.Equal(1.0, (double)phase.Increment(2, 10), 2);

		phase = new Phase(0.25f);
		// Decrements wrap as well: 0.25 - 0.5 counts one cycle and leaves 0.75, while 0.5 - 0.25
		// crosses none and leaves 0.25.
		Assert.Equal(1, phase.GetDecrementCyclesCount(0.5f));
		Assert.Equal(0.75, (double)phase.Value, 3);
		phase = new Phase(0.5f);
		Assert.Equal(0, phase.GetDecrementCyclesCount(0.25f));
		Assert.Equal(0.25, (double)phase.Value, 3);

		phase = new Phase(0.5f);
		Assert.Equal(0.5, (double)phase.BlendFromTo(0, 1), 3);
	}
}
