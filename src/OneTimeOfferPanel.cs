/*
 * Shows a one-time diamond offer as a sliding panel holding a countdown box, a mentor picture, a
 * side-specific description and a price button. The constructor places every element above the
 * base panel's depths. It takes the price label from the last stored price string, or else from
 * the A/B test group's USD constant. The buy button joins the panel's RelatedButtons, so it is
 * active only while the panel is Visible. Each Update first lets the base class move the panel,
 * then re-anchors all elements to the new CenterPos and refreshes the countdown from SharedState.
 * A buy click checks reachability, raises PanelCloseRequested and starts the purchase.
 */
using System;
using UnityEngine;

public class OneTimeOfferPanel : Panel
{
private readonly Game m_game;
private readonly SharedState m_sharedState;
private readonly Sprite2D m_spriteOneTimeOfferTimer;
private readonly Text m_textOneTimeOfferTimer;
private readonly TimerTextUpdater m_textOneTimeOfferTimerUpdater;
private readonly Sprite2D m_spriteMentor;
private readonly InfoText m_textMentorSpeech;
private readonly SpriteWithText m_spriteBuyDiamonds;
private readonly Button m_btnBuyDiamonds;
private readonly Phase m_priceUpdatePhase;

/// <summary>
/// The base panel is 580 by 220 scaled units, titled from the text table, with a close button.
/// </summary>
public OneTimeOfferPanel(Stage stage, CommonElements commonElements, SharedPanelsElements sharedPanelsElements, FastTexture texMentorPic, int nDepth) : base(stage, commonElements, 580 * Stage.FixNoStretch, 220 * Stage.FixNoStretch, stage.Game.SharedState.Texts.GetText("OneTimeOfferPanelTitle"), commonElements.m_texBtnX, nDepth)
{
m_game = stage.Game;
m_sharedState = stage.Game.SharedState;
m_spriteOneTimeOfferTimer = stage.Game.World.Sprites.Create();
m_spriteOneTimeOfferTimer.Texture = sharedPanelsElements.m_texSpecialOfferTimerBox;
m_spriteOneTimeOfferTimer.ResizeToTextureFixNoStretch();
// The timer box keeps 40% of its texture width and 60% of its height.
m_spriteOneTimeOfferTimer.Width *= 0.4f;
m_spriteOneTimeOfferTimer.Height *= 0.6f;
// The base draws the background at nDepth + 1 and the close button at nDepth + 2, so these
// elements at +2 and +3 draw over the background.
m_spriteOneTimeOfferTimer.Depth = nDepth + 2;
m_textOneTimeOfferTimer = stage.Game.World.Texts.Create();
m_textOneTimeOfferTimer.Font = commonElements.FontMain;
m_textOneTimeOfferTimer.Colour = stage.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
m_textOneTimeOfferTimer.Value = String.Empty;
m_textOneTimeOfferTimer.ResizeToFitTextFixNoStretch();
m_textOneTimeOfferTimer.Depth = nDepth + 3;
m_textOneTimeOfferTimer.Scale = 0.75f;
m_textOneTimeOfferTimerUpdater = new TimerTextUpdater(m_textOneTimeOfferTimer, TimerTextUpdater.TimeFormat.MinutesHours);
m_spriteMentor = stage.Game.World.Sprites.Create();
m_spriteMentor.Texture = texMentorPic;
m_spriteMentor.ResizeToTextureFixNoStretch();
m_spriteMentor.Depth = nDepth + 3;
// The box is half the background's width: for the 580-unit panel that is 290 units wide and 280
// tall.
FixedVector2 mentorSpeechBoxSize = new FixedVector2(SpritePanelBackground.Width * 0.5f, 280 * Stage.FixNoStretch);
m_textMentorSpeech = new InfoText(stage.Game.World, commonElements.FontSmall, stage.Game.SharedState.Side, Global.Consts.UI.Helper.Scale.OrderDescFinal);
m_textMentorSpeech.RowSpacingMult = 0.92f;
m_textMentorSpeech.SetText(Vector2.zero, mentorSpeechBoxSize, "test");
m_textMentorSpeech.SetDepth(nDepth + 3);
m_textMentorSpeech.SetColour(Global.Consts.UI.FontColour.OrderMenuInfoTextColour);
m_textMentorSpeech.SetAlpha(1.0f);
m_spriteBuyDiamonds = new SpriteWithText(stage.Game.World, commonElements.m_texBtnEmpty[4], commonElements.FontMain);
m_spriteBuyDiamonds.TextOffset = new FixedVector2(0, 2 * Stage.FixNoStretch);
m_spriteBuyDiamonds.TextScaleMult = 0.57f;
m_spriteBuyDiamonds.Colour = stage.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderRealMoney : Global.Consts.UI.FontColour.ChaosRealMoney;
m_spriteBuyDiamonds.Depth = nDepth + 3;
m_spriteBuyDiamonds.Alpha = 1.0f;
EABTestingGroup eABTestingGroup = m_game.GetABTestingGroup();
FixedPoint fixedPointCent = GetOneTimeOfferCostUSD(eABTestingGroup);
// A stored price string wins over the constant, so an earlier label is reused; otherwise a cost of
// 4.99 becomes "4.99 USD".
string strPrice = !String.IsNullOrEmpty(m_game.SharedState.OneTimeOfferLastPrice) ? m_game.SharedState.OneTimeOfferLastPrice : fixedPointCent.ToString("0.00") + " USD";
// This also writes the string back to OneTimeOfferLastPrice, so the label persists for the next
// panel.
SetPriceIfValid(strPrice);
m_btnBuyDiamonds = ButtonFactory.CreateMainMenuButton(m_spriteBuyDiamonds);
m_btnBuyDiamonds.OnClickEvent += OnButtonBuyDiamondsClick;
this.RelatedButtons.Add(m_btnBuyDiamonds);
m_priceUpdatePhase = new Phase();
HiddenPanelPos = new FixedVector2(-800 * Stage.FixX, 260 * Stage.FixY);
VisiblePanelPos = new FixedVector2(Stage.ScreenWidth / 2, 270 * Stage.FixY);
}

/// <summary>
/// Raised just before the purchase call so listeners can dismiss the panel.
/// </summary>
public event EventHandler PanelCloseRequested;

public Button BtnBuyDiamonds
{
get { return m_btnBuyDiamonds; }
}

/// <summary>
/// Group A gets its own price; every other group gets the group B price.
/// </summary>
FixedPoint GetOneTimeOfferCostUSD(EABTestingGroup eABTestingGroup)
{
return (eABTestingGroup == EABTestingGroup.A ) ? Global.Consts.OneTimeOffers.PriceUSD_ABTestGroupA : Global.Consts.OneTimeOffers.PriceUSD_ABTestGroupB;
}
/// <summary>
/// A finished purchase clears the in-progress flag, which OneTimeOfferTimer checks, and also ends
/// the offer and turns off CheckForRewardsAndUpdates.
/// </summary>
void OnPurchaseDone(object sender, EventArgs e)
{
m_game.SharedState.OneTimeOfferPurchaseInProgress = false;
m_game.SharedState.OneTimeOfferEnded = true;
m_game.SharedState.CheckForRewardsAndUpdates = false;
}

/// <summary>
/// A failed purchase only clears the in-progress flag, so the offer stays live.
/// </summary>
void OnPurchaseFailed(object sender, EventArgs e)
{
m_game.SharedState.OneTimeOfferPurchaseInProgress = false;
}

private void OnButtonBuyDiamondsClick(object sender, EventArgs e)
{
// The group is read again at click time, not reused from construction.
EABTestingGroup eABTestingGroup = m_game.GetABTestingGroup();
SendGoogleCheckoutRequest( eABTestingGroup, Global.Consts.OneTimeOffers.RewardDiamonds);
}

protected void SendGoogleCheckoutRequest(EABTestingGroup eABTestingGroup, int nTotalCurrencyCount)
{
// The charged cost comes from the group constant and not from the displayed string, so
// OneTimeOfferLastPrice only affects the label.
FixedPoint fixedPointCent = GetOneTimeOfferCostUSD(eABTestingGroup);
// When there is no network, only a toast appears, and the panel stays open with no purchase
// started.
if (Wrappers.GetReachability() == NetworkReachability.NotReachable)
{
Wrappers.CallFn_onShowToast(m_game.SharedState.Texts.GetText("ErrorNoInternet"));
}
else
{
EventHandlerExtensions.SafeRaise(PanelCloseRequested, this);
m_game.InAppPurchases.PurchaseOneTimeOfferDiamonds(eABTestingGroup, fixedPointCent, nTotalCurrencyCount);
}
}

private void SetPriceIfValid(string strPrice)
{
// A null or empty price leaves both the label and the stored value unchanged.
if (!string.IsNullOrEmpty(strPrice))
{
m_spriteBuyDiamonds.TextValue = strPrice;
m_game.SharedState.OneTimeOfferLastPrice = strPrice;
}
}

public override void Update(FixedPoint fDeltaTime)
{
// base.Update moves CenterPos along the visibility phase, so every position below follows the
// animated panel.
base.Update(fDeltaTime);
// The timer box sits 98 scaled units from the centre on the same side as the title plate.
m_spriteOneTimeOfferTimer.CenterPos = CenterPos + new FixedVector2( 0, -98 * Stage.FixNoStretch );
m_textOneTimeOfferTimer.CenterPos = m_spriteOneTimeOfferTimer.CenterPos + new FixedVector2(0, 2 * Stage.FixNoStretch);
TimeSpan timeSpan = m_sharedState.OneTimeOfferRemainingTime;
m_textOneTimeOfferTimerUpdater.Update(timeSpan, fDeltaTime);
// The text is re-fitted after the updater may have changed its string.
m_textOneTimeOfferTimer.ResizeToFitTextFixNoStretch();
m_spriteMentor.CenterPos = CenterPos + new FixedVector2(-150 * Stage.FixNoStretch, 0);
// The box centre sits half its width minus 30 units right of the background centre. For a 290-unit
// box that is +115, which starts the text just left of centre, beside the mentor at -150.
m_textMentorSpeech.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2(m_textMentorSpeech.TextBoxDimensions.x / 2 - 30 * Stage.FixNoStretch, 10 * Stage.FixNoStretch);
// The description is set again every frame from the side's text key.
m_textMentorSpeech.SetText(m_sharedState.Texts.GetText(m_sharedState.Side == ESide.Order ? "OrderOneTimeOfferDescription" : "ChaosOneTimeOfferDescription"));
// The button is centred horizontally on the background edge at y + height/2, the edge opposite the
// title plate.
FixedVector2 vBuyBtnCenterPos = SpritePanelBackground.CenterPos + new FixedVector2(0, SpritePanelBackground.Height / 2);
m_btnBuyDiamonds.SetPositionForAllStates(vBuyBtnCenterPos);
m_btnBuyDiamonds.UpdateSurface();
}
}
