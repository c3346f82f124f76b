/*
 * Draws a day-time clock from three sprites stacked at depths 14, 15 and 16 and centered on the
 * position passed to Update. On each Update, the two indicator sprites get textures chosen from
 * the battle's current day time and its phase within it. They are then resized to those textures
 * and rotated by the battle's day phase, while the handle sprite is only moved.
 */
using UnityEngine;

public class BattleClock
{
	public BattleClock(World world, Battle battle)
	{
		m_battle = battle;

		m_spriteCurrentIndicator = world.Sprites.Create();
		m_spriteCurrentIndicator.Texture = GetCurrentIndicatorTexture(m_battle.BattleTime);
		m_spriteCurrentIndicator.ResizeToTextureFixNoStretch();
		m_spriteCurrentIndicator.Depth = 14;
		
		m_spriteNextIndicator = world.Sprites.Create();
		m_spriteNextIndicator.Texture = GetNextIndicatorTexture(m_battle.BattleTime);
		m_spriteNextIndicator.ResizeToTextureFixNoStretch();
		m_spriteNextIndicator.Depth = 15;
		
		m_spriteClockHandle = world.Sprites.Create();
		m_spriteClockHandle.Texture = (m_battle.Game.SharedState.Side == ESide.Order) ? m_battle.m_texAllGUIPics[3]: m_battle.m_texAllGUIPics[3];
		m_spriteClockHandle.ResizeToTextureFixNoStretch();
		m_spriteClockHandle.Depth = 16;
	}
	
	protected FastTexture GetCurrentIndicatorTexture(BattleTime battleTime)
	{
		// Obviously, the current indicator is one phase behind the going to be next.
		EDayTime eDayTime = battleTime.CurrentDayTime;
		// At a phase of 0.5 or less this steps back one day time, wrapping from Morning to Night.
		// For example, Morning at phase 0.3 yields Night, and Morning at 0.7 stays Morning.
		eDayTime = battleTime.DayTimePhase.Value>0.5f? eDayTime: ((eDayTime == EDayTime.Morning)? EDayTime.Night: eDayTime-1);
		return GetIndicatorTexture(eDayTime);
	}
	
	protected FastTexture GetNextIndicatorTexture(BattleTime battleTime)
	{
		// If we have still half a phase to transition to the next, the image is the current one
		// If more than half a phase, the image is the next one
		EDayTime eDayTime = battleTime.CurrentDayTime;
		// Past half phase this steps forward, wrapping from Night to Morning. Together with the
		// current-indicator rule, the pair is (previous, current) up to 0.5 and (current, next)
		// after it.
		eDayTime = (battleTime.DayTimePhase.Value>0.5f)? ((eDayTime == EDayTime.Night)? EDayTime.Morning: eDayTime+1): eDayTime;
		return GetIndicatorTexture(eDayTime);
	}
		
	protected FastTexture GetIndicatorTexture(EDayTime eDayTime)
	{
		ESide eSide = m_battle.Game.SharedState.Side;
		int nTableRowIndex = (eSide==ESide.Order)? 8: 8;
		FastTexture tex = m_battle.m_texAllGUIPics[nTableRowIndex];
		return tex;
	}
	
	public void SetSize()
	{
		m_spriteCurrentIndicator.Width = 55 * Stage.FixNoStretch;
		m_spriteCurrentIndicator.Height = 55 * Stage.FixNoStretch;
	}

	public void Update(FixedVector2 vCenterPos)
	{
		m_spriteCurrentIndicator.Texture = GetCurrentIndicatorTexture(m_battle.BattleTime);
		m_spriteCurrentIndicator.ResizeToTextureFixNoStretch();
		
		m_spriteNextIndicator.Texture = GetNextIndicatorTexture(m_battle.BattleTime);
		m_spriteNextIndicator.ResizeToTextureFixNoStretch();
		
		m_spriteCurrentIndicator.CenterPos = vCenterPos;
		m_spriteNextIndicator.CenterPos = vCenterPos;
		m_spriteClockHandle.CenterPos = vCenterPos;

		FixedPoint fValue = m_battle.BattleTime.DayTimePhase.Value;
		
		bool bCurrentSpriteShouldBeAlphaFilled = fValue > 0.50f;
		if (bCurrentSpriteShouldBeAlphaFilled)
		{
			m_spriteCurrentIndicator.Alpha = 1.0f;
			m_spriteNextIndicator.Alpha = 0.0f;
		}
		else
		{
			m_spriteCurrentIndicator.Alpha = 1.0f;
			m_spriteNextIndicator.Alpha = 0.0f;
		}

        // Adds an eighth of a turn, then scales by 2π per unit of day phase. Day phase 0 gives
        // about 0.785, and day phase 0.5 gives 0.625 × 2π, about 3.93.
        FixedPoint fDayPhase = m_battle.BattleTime.GetDayPhase().Value + 0.125f;
        FixedPoint fRotation = fDayPhase * 3.14159265358f * 2;

		m_spriteCurrentIndicator.Rotation = fRotation;
		m_spriteNextIndicator.Rotation = fRotation;
	}

	protected Battle					m_battle;
	protected Sprite2D					m_spriteCurrentIndicator;
	protected Sprite2D					m_spriteNextIndicator;
	protected Sprite2D					m_spriteClockHandle;
}
