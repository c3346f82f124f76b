/*
 * Combines a main sprite and a text badge sprite into one 2D entity. The badge is placed from the
 * main sprite's center by an offset scaled with Scale. Any part of the badge that hangs below the
 * main sprite counts as extra height, so the composite's center and height cover both parts.
 * Setters that change offset, scale or height write CenterPos back to itself, which repositions
 * both parts.
 */
using System;
using UnityEngine;

public class DualSpriteWithText : Entity2D
{
	protected Sprite2D m_mainSprite;
	protected SpriteWithText m_spriteWithText;
	
	protected FixedVector2 m_vSpriteWithTextOffset = FixedVector2.zero;

	protected ESide m_eSide;
	private FixedVector2 m_vCenterPos;
	//-------------------
	
	public DualSpriteWithText(World world, FastTexture texMainSprite, FastTexture[] texAllButtons, AngelFont font, ESide eSide)
	{
		m_eSide = eSide;
	
		m_spriteWithText = new SpriteWithText(world, texAllButtons, font);
		m_spriteWithText.TextValue = " "; //to update height

		m_mainSprite = world.Sprites.Create();
		m_mainSprite.Scale = 1;
		
		SetMainTexture(texMainSprite);
	}
	
	//-------------------
	
	public override FixedPoint Alpha
	{
		set
		{
			m_mainSprite.Alpha = value;
			m_spriteWithText.Alpha = value;
		}
		get
		{
			return m_mainSprite.Alpha;
		}
	}

	public override FixedVector2 CenterPos
	{
		set
		{
			// The main sprite sits above the composite center by half the extra height, since
			// screen y grows downward.
			m_mainSprite.CenterPos = value - new FixedVector2(0, GetExtraHeight() * 0.5f);
			m_spriteWithText.CenterPos = m_mainSprite.CenterPos + m_vSpriteWithTextOffset * Scale;
		}
		get
		{
			return m_mainSprite.CenterPos + new FixedVector2(0, GetExtraHeight() * 0.5f);
		}
	}
	public override int Depth
	{
		set
		{
			m_mainSprite.Depth = value;
			// The badge is kept one depth step above the main sprite.
			m_spriteWithText.Depth = value + 1;
		}
		get
		{
			return m_mainSprite.Depth;
		}
	}
	
	public override Color Colour
	{
		set
		{
			// Only the badge takes the colour; the main sprite keeps its own.
			m_spriteWithText.Colour = value;
		}
		get
		{
			return m_spriteWithText.Colour;
		}
	}
	
	public override FixedPoint Scale
	{
		set
		{
			m_mainSprite.Scale = value;
			m_spriteWithText.Scale = value;

			CenterPos = CenterPos;
		}
		get
		{
			return m_mainSprite.Scale;
		}
	}
	
	public FixedPoint TextScaleMult
	{
		set
		{
			m_spriteWithText.TextScaleMult = value;
		}
		get
		{
			return m_spriteWithText.TextScaleMult;
		}
	}
	
	public FixedVector2 SpriteWithTextOffset
	{
		set
		{
			m_vSpriteWithTextOffset = value;
			CenterPos = CenterPos;
		}
		get
		{
			return m_vSpriteWithTextOffset;
		}
	}

	public FixedVector2 TextOffset
	{
		set
		{
			m_spriteWithText.TextOffset = value;
			CenterPos = CenterPos;
		}
		get
		{
			return m_spriteWithText.TextOffset;
		}
	}
	
	public string TextValue
	{
		set
		{
			m_spriteWithText.TextValue = value;
		}
		get
		{
			return m_spriteWithText.TextValue;
		}
	}

	public override FixedPoint Width
	{
		set
		{
			m_mainSprite.Width = value;
		}
		get
		{
			return m_mainSprite.Width;
		}
	}
	
	/// <summary>
	/// Pixels by which the badge's lower edge extends past the main sprite's lower edge, floored at
	/// 0. For example, main height 100, badge height 20 and offset 54 give 54 - 50 + 10 = 14, so
	/// Height reports 114.
	/// </summary>
	protected int GetExtraHeight()
	{
		return Math.Max(0, MathFixed.RoundToInt(m_vSpriteWithTextOffset.y - m_mainSprite.Height / 2 + m_spriteWithText.Height / 2));
	}
	
	public override FixedPoint Height
	{
		set
		{
			m_mainSprite.Height = value - GetExtraHeight();
			CenterPos = CenterPos;
		}
		get
		{
			return m_mainSprite.Height + GetExtraHeight();
		}
	}
	
	public void SetMainTexture(FastTexture texMainSprite)
	{
		m_mainSprite.Texture = texMainSprite;
		m_mainSprite.ResizeToTextureFixNoStretch();
		
		// Order badges are centred 0.2 of the badge height past the main sprite's bottom edge,
		// others 0.15; the offset setter then repositions both parts.
		if (m_eSide == ESide.Order)
		{
			SpriteWithTextOffset = new FixedVector2(0, 
				m_mainSprite.Height * ((FixedPoint)0.5f) + 
				m_spriteWithText.Height * ((FixedPoint)0.2f));
		}
		else
		{
			SpriteWithTextOffset = new FixedVector2(0, 
				m_mainSprite.Height * ((FixedPoint)0.5f) + 
				m_spriteWithText.Height * ((FixedPoint)0.15f));
		}
	}
}
