/*
 * Base for sliding UI panels, built from a caller-sized background sprite, an optional title plate
 * and text, an optional close button, and a RelatedButtons group updated by the stage's update
 * event. Each Update moves a Phase toward shown or hidden according to Visible. The panel is then
 * placed by easing between an offscreen point and VisiblePanelPos; OffscreenState picks the
 * offscreen point among hidden, pushed and custom. Changing CenterPos or Scale re-lays out the
 * title and close button through UpdatePanel. Setting Visible also switches the button group, so
 * hidden panels ignore input. Subclasses call base.Update first and then place their own elements
 * relative to CenterPos.
 */
using System;
using UnityEngine;

public class Panel
{
public enum EOffscreenState
{
Hidden,
Pushed,
CustomPos
}

protected Sprite2D m_spriteTitleBackground;
protected Text m_textTitle;
protected bool m_bVisible;
protected EOffscreenState m_eOffscreenState;
/// <summary>
/// Multipliers of the close button's own size. With x -1.5 and y 0, the button's centre sits 0.75
/// button widths inside the right edge, on the title-side edge.
/// </summary>
protected FixedVector2 m_vCloseBtnOffset = new FixedVector2(-1.5f, 0f);
protected Phase m_visibilityPhase = new Phase();
/// <summary>
/// These durations are used by Update for showing and hiding, and can be changed through
/// ShowPanelDuration and HidePanelDuration.
/// </summary>
protected FixedPoint m_fShowPanelDuration = Global.Consts.Campaign.Panel.ShowDurationNormal;
protected FixedPoint m_fHidePanelDuration = Global.Consts.Campaign.Panel.HideDuration;

public bool ToResetHeight;

public Panel(Stage stage, CommonElements commonElements, FixedPoint fPanelWidth, FixedPoint fPanelHeight, string strTitle, FastTexture texBtnClose, int nDepth)
{
// The group starts inactive and becomes active only through Visible. The stage ticks it, and any
// click in it resets the group.
RelatedButtons = new RelatedButtons(stage.Game.Stylus, stage.Game.SoundPlayer);
RelatedButtons.OnClickEvent += OnAnyButtonClick;
RelatedButtons.Active = false;
stage.UpdateEvent += RelatedButtons.Update;
SpritePanelBackground = stage.Game.World.Sprites.Create();
SpritePanelBackground.Texture = commonElements.m_texPanelBackground;
SpritePanelBackground.Width = fPanelWidth;
SpritePanelBackground.Height = fPanelHeight;
SpritePanelBackground.Depth = nDepth + 1;
// The title plate and text exist only for a non-empty title. Otherwise both stay null and
// UpdatePanel skips them.
if (strTitle != null && strTitle.Length > 0)
{
m_spriteTitleBackground = stage.Game.World.Sprites.Create();
m_spriteTitleBackground.Texture = commonElements.m_texTitleBackground;
m_spriteTitleBackground.ResizeToTextureFixNoStretch();
// On the Chaos side the title plate is shortened to 82.5% of its texture height.
m_spriteTitleBackground.Height *= (stage.Game.SharedState.Side == ESide.Order ) ? 1.0f : 0.825f;
m_spriteTitleBackground.Depth = nDepth;
m_textTitle = stage.Game.World.Texts.Create();
m_textTitle.Font = commonElements.FontMain;
m_textTitle.Depth = nDepth + 1;
m_textTitle.Scale = Global.Consts.UI.Panel.TitleScale;
m_textTitle.Colour = stage.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
m_textTitle.Value = strTitle;
m_textTitle.ResizeToFitTextFixNoStretch();
// This must follow ResizeToFitTextFixNoStretch, because the plate width depends on the fitted text
// width.
UpdateTitleBackgroundWidth();
}
if (texBtnClose != null)
{
Sprite2D spriteBtnClose = stage.Game.World.Sprites.Create();
spriteBtnClose.Texture = texBtnClose;
spriteBtnClose.ResizeToTextureFixNoStretch();
spriteBtnClose.Depth = nDepth + 2;
spriteBtnClose.Alpha = 0f;
BtnClose = ButtonFactory.CreateMainMenuButton(spriteBtnClose);
RelatedButtons.Add(BtnClose);
}
VisiblePanelPos = new FixedVector2(Stage.ScreenWidth / 2, 240 * Stage.FixY);
HiddenPanelPos = new FixedVector2(Stage.ScreenWidth / 2, 800 * Stage.FixY);
// Panels start at the hidden position; this setter runs UpdatePanel, so the title and close button
// are placed from the start.
CenterPos = HiddenPanelPos;
}
/// <summary>
/// Variant that uses a first-pay background texture and never builds a title, so the Title property
/// cannot be used on such panels.
/// </summary>
public Panel(Stage stage, CommonElements commonElements, FirstPayElements firstPayElements, FixedPoint fPanelWidth, FixedPoint fPanelHeight, string strTitle, FastTexture texBtnClose, int nDepth)
{
RelatedButtons = new RelatedButtons(stage.Game.Stylus, stage.Game.SoundPlayer);
RelatedButtons.OnClickEvent += OnAnyButtonClick;
RelatedButtons.Active = false;
stage.UpdateEvent += RelatedButtons.Update;
SpritePanelBackground = stage.Game.World.Sprites.Create();
SpritePanelBackground.Texture = firstPayElements.m_texPanelTextures[3];
SpritePanelBackground.Width = fPanelWidth;
SpritePanelBackground.Height = fPanelHeight;
SpritePanelBackground.Depth = nDepth + 1;
if (texBtnClose != null)
{
Sprite2D spriteBtnClose = stage.Game.World.Sprites.Create();
spriteBtnClose.Texture = texBtnClose;
spriteBtnClose.ResizeToTextureFixNoStretch();
spriteBtnClose.Depth = nDepth + 2;
spriteBtnClose.Alpha = 0f;
BtnClose = ButtonFactory.CreateMainMenuButton(spriteBtnClose);
RelatedButtons.Add(BtnClose);
}
VisiblePanelPos = new FixedVector2(Stage.ScreenWidth / 2, 240 * Stage.FixY);
HiddenPanelPos = new FixedVector2(Stage.ScreenWidth / 2, 800 * Stage.FixY);
CenterPos = HiddenPanelPos;
}

/// <summary>
/// PanelManager keeps Fragile panels off its stack, and when a Fragile panel pushes itself aside
/// the manager brings back the previous panel.
/// </summary>
public bool Fragile
{
get;
set;
}

public Sprite2D SpritePanelBackground
{
get;
protected set;
}

public RelatedButtons RelatedButtons
{
get;
protected set;
}

public Button BtnClose
{
get;
protected set;
}

public FixedVector2 CloseBtnOffset
{
get { return m_vCloseBtnOffset; }
set { m_vCloseBtnOffset = value; }
}

public virtual bool Visible
{
get { return m_bVisible; }
// Showing or hiding a panel also enables or disables its buttons.
set { m_bVisible = value; RelatedButtons.Active = value; }
}

public EOffscreenState OffscreenState
{
get { return m_eOffscreenState; }
set { m_eOffscreenState = value;  }
}

public Phase VisibilityPhase
{
get { return m_visibilityPhase; }
set { m_visibilityPhase = value; }
}

public FixedVector2 CenterPos
{
get { return SpritePanelBackground.CenterPos; }
// Layout runs only on a real change, so calling this every frame costs nothing while the panel is
// at rest.
protected set { if (SpritePanelBackground.CenterPos != value) { SpritePanelBackground.CenterPos = value; UpdatePanel(); } }
}

public FixedPoint Scale
{
get { return SpritePanelBackground.Scale; }
set { if (SpritePanelBackground.Scale != value) { SpritePanelBackground.Scale = value; UpdatePanel(); } }
}

protected void UpdatePanel()
{
FixedVector2 v = SpritePanelBackground.CenterPos;
FixedPoint s = SpritePanelBackground.Scale;
if (m_spriteTitleBackground != null)
{
// The plate overlaps the background edge. For example, with background height 220, plate height 60
// and scale 1, its centre is v.y − (220 + 33)/2 = v.y − 126.5.
m_spriteTitleBackground.CenterPos = new FixedVector2(v.x, v.y - ((SpritePanelBackground.Height + m_spriteTitleBackground.Height * 0.55f) * s) * 0.5f);
m_spriteTitleBackground.Scale = s;
m_textTitle.CenterPos = m_spriteTitleBackground.CenterPos;
m_textTitle.Scale = Global.Consts.UI.Panel.TitleScale * s;
}
if (BtnClose != null)
{
// Example with a 580-wide, 220-high background, a 40-unit button and scale 1: x = v.x + (580 −
// 60)/2 = v.x + 260 and y = v.y − 110. The y offset term is not multiplied by scale.
FixedVector2 closeButtonPos = new FixedVector2(v.x + ((SpritePanelBackground.Width + BtnClose.Entity.Width * m_vCloseBtnOffset.x) * s) * 0.5f, v.y - (SpritePanelBackground.Height * s) * 0.5f + BtnClose.Entity.Height * m_vCloseBtnOffset.y);
BtnClose.SetPositionForAllStates(closeButtonPos);
BtnClose.UpdateSurface();
}
}

public FixedVector2 VisiblePanelPos
{
get;
set;
}

public FixedVector2 CustomPanelPos
{
get;
set;
}

public FixedVector2 HiddenPanelPos
{
get;
set;
}

public FixedVector2 PushedPanelPos
{
get;
set;
}

protected FixedVector2 GetOffscreenPanelPos()
{
switch (m_eOffscreenState)
{
// Any unlisted state falls back to the hidden position.
case EOffscreenState.Hidden: default: return HiddenPanelPos;
case EOffscreenState.CustomPos: return CustomPanelPos;
case EOffscreenState.Pushed: return PushedPanelPos;
}
}

protected FixedVector2 GetPanelPos()
{
// This eases out with exponent 1.75: InvValue 1 gives the offscreen point and 0 gives
// VisiblePanelPos.
FixedPoint fProgress = 1.0f - MathFixed.Pow(m_visibilityPhase.InvValue, 1.75f);
return FixedVector2.Lerp(GetOffscreenPanelPos(), VisiblePanelPos, fProgress);
}

public string Title
{
get
{
return m_textTitle.Value;
}
set
{
m_textTitle.Value = value;
m_textTitle.ResizeToFitTextFixNoStretch();
UpdateTitleBackgroundWidth();
}
}

public FixedPoint ShowPanelDuration
{
get { return m_fShowPanelDuration; }
set { m_fShowPanelDuration = value; }
}

public FixedPoint HidePanelDuration
{
get { return m_fHidePanelDuration; }
set { m_fHidePanelDuration = value; }
}

protected void UpdateTitleBackgroundWidth()
{
FixedPoint width = SpritePanelBackground.Width * 0.5f;
// The plate is at least half the background width, or the text width plus a quarter of the plate
// height when that is larger.
m_spriteTitleBackground.Width = MathFixed.Max(width, m_textTitle.Width + m_spriteTitleBackground.Height * 0.25f);
}

protected void OnAnyButtonClick(object sender, EventArgs e)
{
RelatedButtons.Reset();
}

public virtual void Update(FixedPoint fDeltaTime)
{
if (m_bVisible)
{
m_visibilityPhase.Increment(fDeltaTime, ShowPanelDuration);
}
else
{
m_visibilityPhase.Decrement(fDeltaTime, HidePanelDuration);
}
// CenterPos is assigned every frame; its setter lays out the panel only when the position actually
// moved.
CenterPos = GetPanelPos();
}

protected virtual void OnVisibilityChanged()
{
}
}
