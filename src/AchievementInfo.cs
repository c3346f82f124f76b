/*
 * Builds and positions one achievement row inside an achievements panel. The row has an invisible
 * backing rectangle, a status icon, an optional percent label, a name line with an optional reward
 * amount, currency icon and closing bracket, and a wrapped task description. Init creates every
 * element through the world's factories and works out each element's offset from the panel center
 * once. Update then adds those offsets to the panel's current center, so the row follows the panel
 * as it moves. CleanUp destroys whatever Init created, and Init calls it first, so the same object
 * can be reinitialised for another achievement.
 */
using UnityEngine;
using System;
using System.Linq;

public class AchievementInfo
{
	protected World m_world;
	protected Panel m_panel;
	
	protected Sprite2D m_spriteAcheivementIcon;
	protected Text m_textName;
	/// <summary>
	/// True only for achievements that are not completed; Update uses it to decide whether the
	/// reward icon and bracket exist and must be moved.
	/// </summary>
	protected bool m_bShowReward;
	protected Sprite2D m_spriteRewardIcon;
	protected Text m_textNameSufix;
	protected Text m_textProgress;
	
	protected InfoText m_taskInfo;
	
	protected Rectangle2D m_rect;
	
	/// <summary>
	/// Offsets from the panel center, computed once in Init and added to the panel's position on
	/// every Update.
	/// </summary>
	protected FixedVector2 m_vIconOffset;
	protected FixedVector2 m_vProgressOffset;
	protected FixedVector2 m_vNameOffset;
	protected FixedVector2 m_vRewardIconOffset;
	protected FixedVector2 m_vNameSufixOffset;
	protected FixedVector2 m_vTaskOffset;
	protected FixedVector2 m_vRectOffset;
	
	/// <summary>
	/// The created objects belong to the world's factories. nDepth is the rectangle's depth; the
	/// icon and texts are drawn at nDepth+1 and the progress label at nDepth+2.
	/// </summary>
	public void Init ( AchievementsPanel panel, World world, Achievement achievement, FixedVector2 vOffsetFromPanelCenter, FixedPoint fWidth, FixedPoint fHeight, int nDepth )
	{
		m_world = world;
		m_panel = panel;
		
		// Runs after m_world is assigned because CleanUp destroys through it; on a repeated Init
		// this removes the previous row's objects before new ones are created.
		CleanUp();
		
		m_rect = world.Rectangles.Create();
		m_rect.Width = fWidth;
		m_rect.Height = fHeight;
		m_rect.Depth = nDepth;
		m_rect.Colour = new Color( 0.1f, 0.1f, 0.7f );
		// Zero alpha leaves the rectangle invisible, though Update still positions it.
		m_rect.Alpha = 0;
		
		m_vRectOffset = vOffsetFromPanelCenter;
		
		// fBrightAlpha is the alpha shared by the icon, texts, reward icon and task: 0.5 for
		// unfinished achievements, raised to 1 in the completed branch. fDimmAlpha is only used to
		// shrink the reward icon, giving a scale of 0.45 * 0.8 = 0.36.
		FixedPoint fBrightAlpha = 0.5f;
		FixedPoint fDimmAlpha = 0.8f;
        
		m_bShowReward = true;
		
		m_spriteAcheivementIcon = world.Sprites.Create();

		int nGroupIndex = achievement.GetGroupIndex();

		// Three states pick the icon. Completed shows its group texture and hides the reward;
		// started shows the progress texture with a percent label; untouched shows the empty
		// texture.
		if (achievement.IsCompleted())
		{
			m_spriteAcheivementIcon.Texture = panel.AchievementsElements.m_texGroups[nGroupIndex];							
			fBrightAlpha = 1;
			m_bShowReward = false;
		}
		else if (achievement.Progress > 0)
		{
			m_spriteAcheivementIcon.Texture = panel.AchievementsElements.m_texProgress;

			// spawn text
			m_textProgress = world.Texts.Create();
			m_textProgress.Font = panel.CommonElements.FontSmall;
			m_textProgress.Colour = panel.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderMenuInfoTextColour : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;
			// Rounded percent with a floor of 1, so if GetPercents returns 0.3 the label reads 1%
			// rather than 0%.
			int nProgressPercet = Math.Max( 1, MathFixed.RoundToInt( achievement.GetPercents() ) );
			m_textProgress.Value = nProgressPercet.ToString() + "%";
			m_textProgress.ResizeToFitTextFixNoStretch();
			m_textProgress.Depth = nDepth+2;
			m_textProgress.Scale = 0.55f;
			m_textProgress.Alpha = fBrightAlpha;
		}
		else
		{
			m_spriteAcheivementIcon.Texture = panel.AchievementsElements.m_texEmpty;
		}

		m_spriteAcheivementIcon.ResizeToTextureFixNoStretch();
		
		m_spriteAcheivementIcon.Depth = nDepth+1;
		m_spriteAcheivementIcon.Scale = 0.8f;
		m_spriteAcheivementIcon.Alpha = fBrightAlpha;

		// Shifts the icon so its left edge meets the row's left edge. With fWidth 400 and a 100
		// wide icon at scale 0.8, the x offset is 0.5 * (80 - 400) = -160, and -160 - 40 = -200.
		m_vIconOffset = vOffsetFromPanelCenter + new FixedVector2 ( 0.5f * ( m_spriteAcheivementIcon.Width * m_spriteAcheivementIcon.Scale - fWidth ), 0);
		m_vProgressOffset = m_vIconOffset + new FixedVector2(0, 3*Stage.FixY);

		// The name column starts after the icon plus 15 percent spacing. Continuing the example,
		// 80 * 1.15 = 92, so names start at x -108 relative to the row and get 308 units of width.
		FixedPoint fIconWidth = m_spriteAcheivementIcon.Width * m_spriteAcheivementIcon.Scale * 1.15f;
		FixedPoint fNameWidth = fWidth - fIconWidth;
		FixedVector2 vNameStart = vOffsetFromPanelCenter + new FixedVector2 ( -0.5f * fWidth + fIconWidth, 0 );
		
		// The row height is split evenly: the name line gets half and the task text the other
		// half.
		FixedPoint fNameHeight = 0.5f;
		FixedPoint fNameHeightActual = fNameHeight * fHeight;
		FixedPoint fTaskHeight = fHeight - fNameHeightActual;

		m_textName = world.Texts.Create();
		m_textName.Font = panel.CommonElements.FontSmall;
		m_textName.Colour = panel.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderMenuInfoTextColour : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;
		m_textName.Value = achievement.Name;
		m_textName.ResizeToFitTextFixNoStretch();
		m_textName.Depth = nDepth+1;
		m_textName.Scale = FixedPoint.One * 0.5f;
		m_textName.Alpha = fBrightAlpha;

		if (m_bShowReward)
		{
			//display reward amount and currency
			Achievement.Reward reward = achievement.GetReward();
			// The reward text is split around the currency icon: this name ends with " (+amount",
			// the icon follows, and m_textNameSufix supplies the closing bracket. Resizing again
			// keeps the measured width in step with the longer text, which the offsets below
			// depend on.
			m_textName.Value = achievement.Name + " (+" + reward.Amount;
			m_textName.ResizeToFitTextFixNoStretch();
			
			ECurrencyPic pic = reward.Currency == ECurrency.Diamonds ? ECurrencyPic.Diamonds : ECurrencyPic.Coins;
			FastTexture texReward = panel.CommonElements.m_texCurrency[(int)pic];
			
			m_spriteRewardIcon = world.Sprites.Create();
			m_spriteRewardIcon.Texture = texReward;
			m_spriteRewardIcon.ResizeToTextureFixNoStretch();
			m_spriteRewardIcon.Scale = 0.45f * fDimmAlpha;
			m_spriteRewardIcon.Depth = nDepth+1;
			m_spriteRewardIcon.Alpha = fBrightAlpha;
			
			m_textNameSufix = world.Texts.Create();
			m_textNameSufix.Font = panel.CommonElements.FontSmall;
			m_textNameSufix.Colour = panel.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderMenuInfoTextColour : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;
			m_textNameSufix.Value = ")";
			m_textNameSufix.ResizeToFitTextFixNoStretch();
			m_textNameSufix.Depth = nDepth+1;
			m_textNameSufix.Scale = FixedPoint.One * 0.5f;
			m_textNameSufix.Alpha = fBrightAlpha;
		}
		
		m_taskInfo = new InfoText ( world, panel.CommonElements.FontSmall, panel.Game.SharedState.Side, 0.5f );
		m_taskInfo.Allignment = InfoText.EAlignment.Left;
		m_taskInfo.SetText ( FixedVector2.zero, new FixedVector2 ( fNameWidth, fTaskHeight ), achievement.Task );
		m_taskInfo.SetDepth ( nDepth+1 );
		m_taskInfo.SetColour ( m_textName.Colour );
		m_taskInfo.RowSpacingMult = 0.66f;
		m_taskInfo.SetAlpha ( fBrightAlpha );

		// Left-aligns the name at vNameStart by adding half its scaled width, and centres it
		// vertically in its half: (0.5h - h) * 0.5 = -h/4, plus a 4 * FixY adjustment. The task
		// gets the mirror offset of +h/4.
		m_vNameOffset = vNameStart + new FixedVector2 ( m_textName.Width * m_textName.Scale * 0.5f, ( fNameHeightActual - fHeight ) * 0.5f + 4*Stage.FixY );
		if ( m_bShowReward )
		{
			// Each trailing piece is placed so its left edge touches the right edge of the piece
			// before it. The icon sits half the name's width plus half its own width from the name
			// center; the bracket adds the full icon width on top.
			m_vRewardIconOffset = m_vNameOffset + new FixedVector2 ( ( m_textName.Width * m_textName.Scale + m_spriteRewardIcon.Width * m_spriteRewardIcon.Scale ) * 0.5f + 0*Stage.FixNoStretch, -5*Stage.FixNoStretch );
			m_vNameSufixOffset = m_vNameOffset + new FixedVector2 ( ( m_textName.Width * m_textName.Scale + m_textNameSufix.Width * m_textNameSufix.Scale ) * 0.5f + m_spriteRewardIcon.Width * m_spriteRewardIcon.Scale + 0*Stage.FixNoStretch, 0 );
		}
		m_vTaskOffset = vNameStart + new FixedVector2 ( 0, ( fHeight - fTaskHeight ) * 0.5f + 1*Stage.FixY );

		// With a single task row, the name, reward icon and bracket move by 3 * FixY, while the
		// task and the progress label stay put.
		if ( m_taskInfo.RowsCount == 1 )
		{
			FixedVector2 vNudge = new FixedVector2(0, 3*Stage.FixY);
			m_vNameOffset += vNudge;
			
			if ( m_bShowReward )
			{
				m_vRewardIconOffset += vNudge;
				m_vNameSufixOffset += vNudge;
			}
		}
	}
	
	/// <summary>
	/// Each element is destroyed only if present and then nulled, so repeated calls, or a call
	/// before anything was created, do nothing.
	/// </summary>
	public void CleanUp()
	{
		if ( m_rect != null )
		{
			m_world.Rectangles.Destroy ( m_rect );
			m_rect = null;
		}
		
		if ( m_spriteAcheivementIcon != null )
		{
			m_world.Sprites.Destroy ( m_spriteAcheivementIcon );
			m_spriteAcheivementIcon = null;
		}
		
		if ( m_textName != null )
		{
			m_world.Texts.Destroy ( m_textName );
			m_textName = null;
		}
		
		if ( m_spriteRewardIcon != null )
		{
			m_world.Sprites.Destroy ( m_spriteRewardIcon );
			m_spriteRewardIcon = null;
		}
		
		if ( m_textNameSufix != null )
		{
			m_world.Texts.Destroy ( m_textNameSufix );
			m_textNameSufix = null;
		}
		
		if ( m_textProgress != null )
		{
			m_world.Texts.Destroy ( m_textProgress );
			m_textProgress = null;
		}
		
		if ( m_taskInfo != null )
		{
			m_taskInfo.DestroyInfo();
			m_taskInfo = null;
		}
	}
	
	/// <summary>
	/// Must run only between Init and CleanUp, since the rectangle, icon, name and task are
	/// dereferenced without checks. The progress label is guarded separately because only started
	/// achievements have one.
	/// </summary>
	public void Update ()
	{
		m_rect.CenterPos = m_panel.CenterPos + m_vRectOffset;
		
		m_spriteAcheivementIcon.CenterPos = m_panel.CenterPos + m_vIconOffset;
		
		if ( m_textProgress != null )
			m_textProgress.CenterPos = m_panel.CenterPos + m_vProgressOffset;
		
		if ( m_bShowReward )
		{
			m_spriteRewardIcon.CenterPos = m_panel.CenterPos + m_vRewardIconOffset;
			m_textNameSufix.CenterPos = m_panel.CenterPos + m_vNameSufixOffset;
		}
		
		m_textName.CenterPos = m_panel.CenterPos + m_vNameOffset;
		
		m_taskInfo.CenterPos = m_panel.CenterPos + m_vTaskOffset;
	}
}
