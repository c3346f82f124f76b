/*
 * Periodic shine sprite that sweeps across a circle, with timing and geometry taken from the
 * shop-button shining constants. In each animation cycle it moves along a fixed-angle line through
 * the given centre, from one side to the other. It grows to full scale in the middle and shrinks
 * to nothing at the ends, then stays hidden for the rest of the cycle.
 */
using UnityEngine;
using static Global;

public class CircularHighlight
{
	protected FixedPoint m_fCurrentScale;
	protected FixedPoint m_fTotalAnimationTime;
	protected FixedPoint m_fShiningTime;
	protected FixedPoint m_fAngle;
	protected FixedPoint m_fRadiusMult;

	protected Sprite2D m_highlightSprite;

	protected Phase m_animationPhase = new Phase();
	protected Phase m_shiningPhase = new Phase();

	
	public CircularHighlight( World world, FastTexture texture, int nDepth)
	{
		m_fTotalAnimationTime = Consts.Campaign.ShopButton.Shining.TotalAnimationTime;
		m_fShiningTime = Consts.Campaign.ShopButton.Shining.ShiningTime;
		m_fAngle = Consts.Campaign.ShopButton.Shining.Angle;
		m_fRadiusMult = Consts.Campaign.ShopButton.Shining.RadiusMult;
		
		// A random start phase keeps several highlights from shining in step.
		m_animationPhase.Value = (FixedPoint)Random.value;

		m_highlightSprite = world.Sprites.Create();
		m_highlightSprite.Texture = texture;
		m_highlightSprite.Depth = nDepth;
		m_highlightSprite.ResizeToTextureFixNoStretch();
		m_highlightSprite.Height *= (FixedPoint)2f;
	}

	public Phase ShiningPhase
	{
		get { return m_shiningPhase; }
	}

	/// <summary>
	/// Returns the last scale computed while shining, which is not changed while the sprite is
	/// hidden.
	/// </summary>
	public FixedPoint GetCurrentScale()
	{
		return m_fCurrentScale;
	}

	public void Update( FixedPoint fDeltaTime, FixedVector2 vCenterPos, FixedPoint fRadius )
	{
		m_animationPhase.IncrementCycled( fDeltaTime, m_fTotalAnimationTime );
		// The shining phase runs from 0 to 1 over the first ShiningTime of each cycle. With a
		// total of 4, shining of 1 and animation phase 0.1, it is 0.4. Later in the cycle it sits
		// at or past 1, which hides the sprite.
		m_shiningPhase.Value = m_animationPhase.Value * m_fTotalAnimationTime / m_fShiningTime;

		FixedPoint fCalcValue = m_shiningPhase.Value;
		if( fCalcValue > 0f && fCalcValue < 1f )
		{
			// fCos goes from -1 to 1 across the phase. The scale cos(fCos·π/2) is 0 at both ends
			// and 1 at phase 0.5, where fCos is 0 and the sprite sits on the centre.
			FixedPoint fCos = MathFixed.Cos((1 + fCalcValue) * MathFixed.PI);
			m_fCurrentScale = MathFixed.Cos(fCos * MathFixed.PI * (FixedPoint)0.5f);
			
			m_highlightSprite.CenterPos = 
				vCenterPos +
				new FixedVector2( MathFixed.Sin(m_fAngle), 
			                 -MathFixed.Cos(m_fAngle) ) * fRadius * fCos * m_fRadiusMult;
			m_highlightSprite.Rotation = m_fAngle;
			m_highlightSprite.Scale = m_fCurrentScale;
			m_highlightSprite.Alpha = (FixedPoint)1f;
		}
		else
		{
			m_highlightSprite.Alpha = 0f;
		}
	}
}
