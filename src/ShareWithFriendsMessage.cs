/*
 * Draws the "ShareWithFriends" text in a bubble on the end-game stage, fading it in or out and
 * pulsing its size. The constructor creates the bubble sprite and InfoText fully transparent.
 * Setting Visible only picks the fade direction. Each Update call advances the fade and the pulse,
 * then re-centers both parts on the panel position plus a fixed offset. Nothing appears unless
 * Update is called every frame.
 */
using UnityEngine;

public class ShareWithFriendsMessage
{
	protected EndGame			m_stageEndGame;

	// Background bubble:
	protected Sprite2D			m_spriteBubble;

	// "Share with friends" text:
	protected InfoText			m_message;

	// Animation:
	protected Phase				m_phaseAnimation	= new Phase();

	// Appearing/disappearing animation:
	protected bool				m_bVisible;
	protected Phase				m_phaseVisibility	= new Phase();

	/// <summary>
	/// Offset from the panel position passed to Update; it fixes where the bubble sits on the
	/// panel.
	/// </summary>
	protected FixedVector2		m_vOffsetFromCenterPos	= FixedVector2.Zero;

	public ShareWithFriendsMessage( EndGame stage,
									FixedVector2 vOffsetFromCenterPos,
									FastTexture texBackground,
									AngelFont fontSmall,
									int nDepth)
	{
		m_stageEndGame = stage;

		// Background texture:
		m_spriteBubble = stage.Game.World.Sprites.Create();
		m_spriteBubble.Texture = texBackground;
		m_spriteBubble.ResizeToTextureFixNoStretch();
		m_spriteBubble.Depth = nDepth;
		m_spriteBubble.Alpha = 0;

		// The text is laid out in a box the size of the bubble texture.
		FixedVector2 vBackgroundSize = new FixedVector2(m_spriteBubble.Width, m_spriteBubble.Height);

		// "Share with friends" text:
		m_message = new InfoText(stage.Game.World,
								fontSmall,
								stage.Game.SharedState.Side,
								0.75f);

		m_message.SetText(Vector2.zero, vBackgroundSize, stage.Game.SharedState.Texts.GetText("ShareWithFriends"));
		m_message.SetDepth(nDepth + 1);
		m_message.SetColour(stage.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderMenuInfoTextColour : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour);
		m_message.RowSpacingMult = 1.0f;
		m_message.SetAlpha(0.0f);

		m_vOffsetFromCenterPos = vOffsetFromCenterPos;
	}

	public bool Visible
	{
		get
		{
			return m_bVisible;
		}
		set
		{
			m_bVisible = value;
		}
	}

	public void Update(FixedVector2 vPanelPos, FixedPoint fDeltaTime)
	{
		#region Appearing/disappearing animation

		if (m_bVisible)
		{
			// The fade timing reuses the TapHere show and hide durations.
			m_phaseVisibility.Increment(fDeltaTime, Global.Consts.Campaign.TapHere.ShowDuration);
		}
		else
		{
			m_phaseVisibility.Decrement(fDeltaTime, Global.Consts.Campaign.TapHere.HideDuration);
		}

		FixedPoint fVisible = m_phaseVisibility.Value;

		m_spriteBubble.Alpha = fVisible;
		m_message.SetAlpha(fVisible);

		#endregion

		#region Animation

		m_phaseAnimation.IncrementCycled(fDeltaTime, Global.Consts.Campaign.TapHere.FlashDuration);

		FixedPoint MIN_SCALE = 0.95f;
		// The scale runs from 0.95 to 1: a phase of 0 gives 0.95, and 0.5 gives 0.95 + 0.05 × 1 =
		// 1.0.
		FixedPoint fScale = MIN_SCALE + (1.0f - MIN_SCALE) * MathFixed.Sin(m_phaseAnimation.Value * MathFixed.PI);

		m_spriteBubble.Scale = fScale;
		m_message.OverallScale = fScale;

		// Shifts the center along x as the bubble shrinks: with width 200 and scale 0.95 it moves
		// 200 × 0.6 × 0.05 = 6; at scale 1 there is no shift.
		FixedVector2 vRewardAnimatedCenter = vPanelPos + m_vOffsetFromCenterPos
										+ new FixedVector2(m_spriteBubble.Width * 0.6f, 0) * (1.0f - fScale);

		m_spriteBubble.CenterPos = vRewardAnimatedCenter;
		// The text sits a fixed 5 left and 7 down from the bubble center, scaled by the stage's
		// FixX and FixY.
		m_message.CenterPos = vRewardAnimatedCenter + new FixedVector2(-5 * Stage.FixX, 7 * Stage.FixY);

		#endregion
	}
}
