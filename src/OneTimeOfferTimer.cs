/*
 * Shows a small countdown button that slides in from the left edge while a one-time offer runs.
 * The constructor builds the button sprite, a timer box and a timer text, then locks the box to
 * the button and the text to the box. Each Update refreshes the countdown from SharedState, moves
 * a visibility phase up or down depending on IsTimerVisible, and eases the button's x between
 * hidden and visible. The locked entities are updated last, so the box and text follow the
 * button's new position in the same frame.
 */
using System;
using UnityEngine;

public class OneTimeOfferTimer
{
private readonly SharedState m_sharedState;
private readonly Fade m_fade;
private readonly PanelManager m_panelManager;
private readonly LockedEntitiesManager m_lockedEntitiesManager;
private readonly Sprite2D m_spriteBtn;
private readonly Sprite2D m_spriteTimerBox;
private readonly Text m_textTimer;
private readonly TimerTextUpdater m_textTimerUpdater;
private readonly Phase m_visibilityPhase;
public OneTimeOfferTimer(Stage stage, Fade fade, PanelManager panelManager, RelatedButtons relatedButtons, AngelFont textFont, FastTexture texBtn, FastTexture textTimerBox, int nDepth)
{
m_sharedState = stage.Game.SharedState;
m_fade = fade;
m_panelManager = panelManager;
m_lockedEntitiesManager = new LockedEntitiesManager();
m_spriteBtn = stage.Game.World.Sprites.Create();
m_spriteBtn.Texture = texBtn;
m_spriteBtn.ResizeToTextureFixNoStretch();
m_spriteBtn.Depth = nDepth + 1;
// The starting x equals the visible x used in UpdateInnerButtonPosition.
m_spriteBtn.CenterPos = new FixedVector2(55 * Stage.FixX, 120 * Stage.FixNoStretch);
m_spriteTimerBox = stage.Game.World.Sprites.Create();
m_spriteTimerBox.Texture = textTimerBox;
// The texture size uses ResizeToTextureFix rather than the NoStretch variant, then is cut to 12%
// width and 25% height.
m_spriteTimerBox.ResizeToTextureFix();
m_spriteTimerBox.Width *= 0.12f;
m_spriteTimerBox.Height *= 0.25f;
m_spriteTimerBox.Depth = nDepth + 2;
m_spriteTimerBox.CenterPos = m_spriteBtn.CenterPos + new FixedVector2(2 * Stage.FixX, 29 * Stage.FixNoStretch);
// The button is exposed so the owner can handle clicks. It joins the caller's RelatedButtons, so
// that group governs its activity.
Button = ButtonFactory.CreateMainMenuButton(m_spriteBtn);
relatedButtons.Add(Button);
m_textTimer = stage.Game.World.Texts.Create();
m_textTimer.Font = textFont;
m_textTimer.Colour = stage.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
m_textTimer.Value = String.Empty;
m_textTimer.ResizeToFitTextFixNoStretch();
m_textTimer.Depth = nDepth + 3;
m_textTimer.Scale = 0.4f;
m_textTimer.CenterPos = m_spriteTimerBox.CenterPos + new FixedVector2(1 * Stage.FixX, 1 * Stage.FixNoStretch);
m_lockedEntitiesManager = new LockedEntitiesManager();
// The lock chain runs button → box → text, so moving only the button is enough.
m_lockedEntitiesManager.Lock(m_spriteTimerBox, m_spriteBtn);
m_lockedEntitiesManager.Lock(m_textTimer, m_spriteTimerBox);
m_textTimerUpdater = new TimerTextUpdater(m_textTimer, TimerTextUpdater.TimeFormat.MinutesHours);
m_visibilityPhase = new Phase();
}

public Button Button
{
get;
private set;
}

public void Update(FixedPoint fDeltaTime)
{
m_textTimer.ResizeToFitTextFixNoStretch();
m_textTimerUpdater.Update(m_sharedState.OneTimeOfferRemainingTime, fDeltaTime);
if (IsTimerVisible())
{
// Show and hide use separate durations, so sliding in and sliding out can take different times.
m_visibilityPhase.Increment(fDeltaTime, Global.Consts.Campaign.Buttons.ShowDuration);
}
else
{
m_visibilityPhase.Decrement(fDeltaTime, Global.Consts.Campaign.Buttons.HideDuration);
}
UpdateInnerButtonPosition();
m_lockedEntitiesManager.Update();
}

bool IsTimerVisible()
{
// All five conditions must hold: the fade is done, an offer is running, it started on the player's
// current side, PanelManager shows no panel, and no purchase is pending. Opening any panel
// therefore slides the button away.
return m_fade.IsDone() && m_sharedState.OneTimeOfferInProgress && m_sharedState.OneTimeOfferStartSide == m_sharedState.Side && m_panelManager.CurrentPanel == null && !m_sharedState.OneTimeOfferPurchaseInProgress;
}

void UpdateInnerButtonPosition()
{
// A negative x puts the button past the left screen edge.
FixedPoint hidden = -90 * Stage.FixNoStretch;
FixedPoint visible = 55 * Stage.FixX;
// This eases out: InvValue 1 gives progress 0 (hidden), 0.5 gives 1 − 0.177 ≈ 0.82, and 0 gives
// fully visible.
FixedPoint progress = 1.0f - MathFixed.Pow(m_visibilityPhase.InvValue, 2.5f);
FixedPoint posX = MathFixed.Lerp(hidden, visible, progress);
// Only x is animated; y stays where the button already is.
Button.SetPositionForAllStates(new FixedVector2(posX, Button.Entity.CenterPos.y));
}
}
