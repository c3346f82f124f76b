/*
 * Maps a phase value to a FixedPoint through a list of steps, each holding a phase threshold, a
 * target value and a curve exponent. GetValue walks the steps in insertion order, so they must be
 * added in ascending phase order. It eases from the previous step's value, or from the default
 * before the first step, toward the first step whose phase is not below the current one.
 */
using System.Collections.Generic;

public class BasicInterpolator
{
	// --------------------------------------------------------------------------------------------------------- InterpolationStep
	protected class InterpolationStep
	{
		public FixedPoint m_fPhaseValue;
		public FixedPoint m_fReturnValue;
		public FixedPoint m_fMult;

		public InterpolationStep(FixedPoint fPhaseValue, FixedPoint fReturnValue, FixedPoint fMult)
		{
			m_fPhaseValue = fPhaseValue;
			m_fReturnValue = fReturnValue;
			m_fMult = fMult;
		}
	}
	// ---------------------------------------------------------------------------------------------------------

	protected FixedPoint m_fDefaultValue;
	protected List<InterpolationStep> m_allSteps = new List<InterpolationStep>();

	public BasicInterpolator(FixedPoint fDefaultValue)
	{
		m_fDefaultValue = fDefaultValue;
	}

	public void AddInterpolation(FixedPoint fPhaseValue, FixedPoint fReturnValue, FixedPoint fMult)
	{
		InterpolationStep step = new InterpolationStep(fPhaseValue, fReturnValue, fMult);
		m_allSteps.Add(step);
	}

	/// <summary>
	/// The first step's span starts at phase 0. Past the last step the result is that step's value,
	/// and with no steps it is the default.
	/// </summary>
	public FixedPoint GetValue(Phase phase)
	{
		FixedPoint fResult = m_fDefaultValue;
		FixedPoint fPrevPhaseValue = 0;
		FixedPoint fCurrentValue = phase.Value;
		foreach (InterpolationStep step in m_allSteps)
		{
			if (step.m_fPhaseValue >= fCurrentValue)
			{
				// A zero divider (no span since the previous step) takes the step's value outright.
				FixedPoint fDivider = step.m_fPhaseValue - fPrevPhaseValue;
				FixedPoint fDividend = fCurrentValue - fPrevPhaseValue;
				FixedPoint fLerp	= (fDivider != 0) ? fDividend / fDivider : (FixedPoint)1;
				FixedPoint fMult = step.m_fMult;

				// With t 0.5, fMult 1 eases out to 1 - 0.5^2 = 0.75, while fMult -1 eases in to
				// 0.5^2 = 0.25.
				if (fMult >= 0)
				{
					fLerp  = 1 - fLerp;
					fLerp  = 1 - MathFixed.Pow(fLerp, 1 + fMult);
					fResult = MathFixed.Lerp(fResult, step.m_fReturnValue, fLerp);
				}
				else
				{
					fLerp	= MathFixed.Pow(fLerp, 1 - fMult);
					fResult	= MathFixed.Lerp(fResult, step.m_fReturnValue, fLerp);
				}
				break;
			}
			fPrevPhaseValue = step.m_fPhaseValue;
			fResult = step.m_fReturnValue;
		}

		return fResult;
	}
}
