/*
 * Runs the in-battle HUD for either side (Order or Chaos). The constructor stores the game and
 * battle and, outside tutorials, builds the pause panel. Setup then creates the top panels,
 * counters, buttons, dialogs and purchase panels, and must run before Update, which uses those
 * objects every frame. Update turns visibility gates and Phase values into slide and fade
 * positions, refreshes the counters and ticks each dialog. Purchase, reward and screenshot
 * handlers freeze or pause the battle and clear the shared CanBeVisible gates, then reverse both
 * when they finish.
 */
using System;
using UnityEngine;
using ClashOfLights;

public class BattleGUI
{
	/// <summary>
	/// Static, so every BattleGUI instance shares these two references, and each construction
	/// overwrites them.
	/// </summary>
	protected static Game m_game;
	protected static Battle m_battle;
	/// <summary>
	/// Resource pool that PurchaseResource adds bought amounts to; Setup also hands it to the
	/// marketplace.
	/// </summary>
	protected BattleResources m_currentResources;
	
	/// <summary>
	/// Group that holds the combat, speedup, missions and screenshot buttons; most click handlers
	/// call Reset on it after acting.
	/// </summary>
	protected RelatedButtons m_relatedButtons;
	protected Button m_btnMissions, m_btnCombat, m_btnSpeedup, m_btnScreenshot;
	protected Sprite2D m_topPanelLeft, m_topPanelRight, m_troopsPanel, m_resourcesPanel;

	/// <summary>
	/// Static backing delegate, so subscribers persist across BattleGUI instances; the add and
	/// remove accessors combine and remove delegates.
	/// </summary>
	private static EventHandler m_OnOpenGoldStore;
	public static event EventHandler OnOpenGoldStore
	{
		add { m_OnOpenGoldStore += value; }
		remove { m_OnOpenGoldStore -= value; }
	}

	private static EventHandler m_OnOpenDiamondsStore;
	public static event EventHandler OnOpenDiamondsStore
	{
		add { m_OnOpenDiamondsStore += value; }
		remove { m_OnOpenDiamondsStore -= value; }
	}
	
	/// <summary>
	/// The null check skips the call when nobody subscribed. Handlers receive null EventArgs, so
	/// they must not dereference e. OnDesireToPurchaseGoldCurrency calls this only under the iOS
	/// purchase style.
	/// </summary>
	public void RaiseOnOpenGoldStore()
	{
		if (m_OnOpenGoldStore != null)
		{
			EventArgs e = null;
			m_OnOpenGoldStore(this, e);
		}
	}
	
	/// <summary>
	/// Mirrors RaiseOnOpenGoldStore for the diamond store, with the same null-subscriber check and
	/// null EventArgs.
	/// </summary>
	public void RaiseOnOpenDiamondsStore()
	{
		if (m_OnOpenDiamondsStore != null)
		{
			EventArgs e = null;
			m_OnOpenDiamondsStore(this, e);
		}
	}
	
	/// <summary>
	/// Holds the currency, reward and message panels. Several handlers compare CurrentPanel with a
	/// specific panel to decide whether a click opens or closes it.
	/// </summary>
	protected PanelManager m_panelManager = new PanelManager();
	public PanelManager PanelManager { get { return m_panelManager; } set { m_panelManager = value; } }
	
	protected PauseMissionsPanel m_pauseMissionsPanel;
	public PauseMissionsPanel PauseMissionsPanel { get { return m_pauseMissionsPanel; } }
	
	protected LoginPanel m_loginPanel;
	
	protected SuperchargedOfferPanel m_superOfferPanel;
	public SuperchargedOfferPanel SuperOfferPanel { get { return m_superOfferPanel; } set { m_superOfferPanel = value; } }
	
	protected MessageBox m_messageBoxSurrender;
	public MessageBox MessageBoxSurrender { get { return m_messageBoxSurrender; } set { m_messageBoxSurrender = value; } }
	
	protected ChoiceBox m_choiceBoxScreenshot;
	public ChoiceBox ChoiceBoxScreenshot { get { return m_choiceBoxScreenshot; } set { m_choiceBoxScreenshot = value; } }

	protected InGamePurchasePanel m_inGamePurchasePanel;
	public InGamePurchasePanel InGamePurchasePanel { get { return m_inGamePurchasePanel; } }

	/// <summary>
	/// Update reads this back through m_battle.BattleGUI to enable the combat button.
	/// SetupGUIForPurchase clears it and closing the purchase panel sets it again.
	/// </summary>
	protected bool m_bAttackEnabled = true;
	public bool AttackEnabled { get { return m_bAttackEnabled; } set { m_bAttackEnabled = value; } }
	
	/// <summary>
	/// Advanced while m_bPaused is true and reversed otherwise. While paused, the overlay phase
	/// copies its value.
	/// </summary>
	protected Phase m_pauseMenuPhase = new Phase();
	public Phase PauseMenuPhase { get { return m_pauseMenuPhase; } set { m_pauseMenuPhase = value; } }
	
	protected Phase m_overlayPhase = new Phase();
	public Phase OverlayPhase { get { return m_overlayPhase; } set { m_overlayPhase = value; } }
	
	/// <summary>
	/// Inverted sense: Update decrements it while the top GUI should be visible and increments it
	/// while hidden. At minimum the panels sit on screen; at maximum they are slid off.
	/// </summary>
	protected Phase m_GUIPhase = new Phase();
	public Phase GUIPhase { get { return m_GUIPhase; } set { m_GUIPhase = value; } }
	
	/// <summary>
	/// Set by OnScreenshotClick and cleared by UpdateFlash once the white flash has fully faded.
	/// </summary>
	protected bool m_bUpdateFlash;
	
	/// <summary>
	/// Slide-in phase for the screenshot button. UpdateBtnScreenshot raises it while the button may
	/// show and lowers it otherwise.
	/// </summary>
	protected Phase m_BtnScreenshotPhase = new Phase();
	/// <summary>
	/// Makes UpdateFlash skip advancing the flash on the first update after a click, so the flash
	/// holds full alpha for one frame before fading.
	/// </summary>
	protected bool m_bIgnoreFirstFlashUpdate = true;
	
	protected bool m_bManualIconUpdate;
	public bool ManualIconUpdate { get { return m_bManualIconUpdate; } set { m_bManualIconUpdate = value; } }
	
    protected CountText m_resource1ValueText;
    protected BattleClock m_battleClock;
	public CountText Resource1ValueText { get { return m_resource1ValueText; } }
	
	protected CountText m_divineResourceValueText;
	public CountText DivineResourceValueText { get { return m_divineResourceValueText; } set { m_divineResourceValueText = value; } }

    // Text showing the count of weak warriors
    protected CountText m_WarriorWeakCountText;
    public CountText WarriorWeakCountText { get { return m_WarriorWeakCountText; } }

    // Text showing the count of average warriors
    protected CountText m_WarriorAverageCountText;
    public CountText WarriorAverageCountText { get { return m_WarriorAverageCountText; } }

    // Text showing the count of strong warriors
    protected CountText m_WarriorStrongCountText;
    public CountText WarriorStrongCountText { get { return m_WarriorStrongCountText; } }
	
    protected Sprite2D m_spriteMissionsBtn, m_spriteCombatBtn, m_spriteSpeedup;
    protected BattleMarket m_marketplace;
	public BattleMarket Marketplace { get { return m_marketplace; } }
	
	protected LoadingToPlay m_loadingToPlay;
	public LoadingToPlay LoadingToPlay { get { return m_loadingToPlay; } set { m_loadingToPlay = value; } }
	
    /// <summary>
    /// Recomputed by UpdateWarriorAvailability. Update uses them to choose between showing a
    /// warrior count and disabling that counter.
    /// </summary>
    protected bool m_bCanPlayerHaveWeakWarriors = false;
    protected bool m_bCanPlayerHaveAverageWarriors = false;
    protected bool m_bCanPlayerHaveStrongWarriors = false;
    public bool CanPlayerHaveWeakWarriors
    {
        get { return m_bCanPlayerHaveWeakWarriors; }
        set { m_bCanPlayerHaveWeakWarriors = value; }
    }
    public bool CanPlayerHaveAverageWarriors
    {
        get { return m_bCanPlayerHaveAverageWarriors; }
        set { m_bCanPlayerHaveAverageWarriors = value; }
    }
    public bool CanPlayerHaveStrongWarriors
    {
        get { return m_bCanPlayerHaveStrongWarriors; }
        set { m_bCanPlayerHaveStrongWarriors = value; }
    }
	
	/// <summary>
	/// Stays Unknown until a caller sets OfferItem. SetupSuperOfferPanel passes it to the panel,
	/// and BuySpecialOfferAction applies it.
	/// </summary>
	protected EMarketplaceItem m_eOfferItem = EMarketplaceItem.Unknown;
	public EMarketplaceItem OfferItem { get { return m_eOfferItem; } set { m_eOfferItem = value; } }

	/// <summary>
	/// Drives both the slide offset and the show or hide timing of the objective panel, in
	/// UpdateObjectivePanel and GetObjectivePanelOffsetY.
	/// </summary>
	protected Phase m_ObjectivePhase = new Phase();
	public Phase ObjectivePhase { get { return m_ObjectivePhase; } set { m_ObjectivePhase = value; } }

	protected bool m_bObjectiveVisible = false;
	public bool ObjectiveVisible { get { return m_bObjectiveVisible; } set { m_bObjectiveVisible = value; } }
	protected Sprite2D m_spriteObjectivePanel;
	public Sprite2D SpriteObjectivePanel { get { return m_spriteObjectivePanel; } set { m_spriteObjectivePanel = value; } }
	protected Text m_textObjective;
	public Text TextObjective { get { return m_textObjective; } set { m_textObjective = value; } }
	/// <summary>
	/// Last time value written to the objective text. It starts at 0, so a first call with 0 leaves
	/// the text unchanged.
	/// </summary>
	protected int m_nPreviousTime = 0;

	/// <summary>
	/// Builds the captured image. Update polls HaveScreenshot before saving or posting.
	/// </summary>
	protected BattleScreenshot m_battleScreenshot;

	protected MessageBox m_messageBoxOutOfDiamonds;
	protected MessageBox m_messageBoxOutOfGold;
	
	protected PurchasePanel m_goldPurchasePanel;
	protected PurchasePanel m_diamondsPurchasePanel;
	
	/// <summary>
	/// Full-screen white rectangle whose alpha UpdateFlash fades from 1 down to the phase's inverse
	/// value.
	/// </summary>
	protected Rectangle2D m_rectScreenshotFlash;
	protected Phase m_ScreenshotFlashPhase = new Phase();
	/// <summary>
	/// One-shot requests set by the choice box handlers. Update consumes each request once the
	/// screenshot exists.
	/// </summary>
	protected bool m_bSaveScreenshotToFile;
	protected bool m_bSaveScreenshotToFacebook;
	
	/// <summary>
	/// The three CanBeVisible gates are cleared by the purchase and reward flows while a modal
	/// panel is up, and set again when it closes.
	/// </summary>
	protected bool m_bMarketplaceCanBeVisible = true;
	public bool MarketplaceCanBeVisible { get { return m_bMarketplaceCanBeVisible; } set { m_bMarketplaceCanBeVisible = value; } }
	
	protected bool m_bTopGuiCanBeVisible = true;
	public bool TopGuiCanBeVisible { get { return m_bTopGuiCanBeVisible; } set { m_bTopGuiCanBeVisible = value; } }
	
	protected bool m_bScreenshotBtnCanBeVisible = true;
	public bool ScreenshotBtnCanBeVisible { get { return m_bScreenshotBtnCanBeVisible; } set { m_bScreenshotBtnCanBeVisible = value; } }
	
	protected bool m_bTopGuiVisible = true;
	public bool TopGuiVisible { get { return m_bTopGuiVisible; } set { m_bTopGuiVisible = value; } }
	
	protected RewardMessageBox m_messageReward;
	public RewardMessageBox MessageReward { get { return m_messageReward; } set { m_messageReward = value; } }
	
	/// <summary>
	/// Recomputed at the start of each Update. It is also true at EndGame, and the offset helpers
	/// read it to pick their curve.
	/// </summary>
	protected bool m_bPaused;
	protected AudioClip m_sndMenuClick;
	
	// For saving the trippleofferavialableuntil in a variable
	protected DateTime m_timeTillTrippleOfferIsValid = DateTime.Now;
	
	/// <summary>
	/// Only stores references and builds the pause panel. No sprite or dialog exists until Setup
	/// runs.
	/// </summary>
	public BattleGUI(Game game, Battle battle, AudioClip sndMenuClick, BattleResources currentResources, RelatedButtons relatedButtons)
	{
		m_game = game;
		m_battle = battle;
		m_sndMenuClick = sndMenuClick;
		
        m_currentResources = currentResources;
        m_relatedButtons = relatedButtons;
		
		m_loadingToPlay = new LoadingToPlay();
		
		// In tutorials m_pauseMissionsPanel stays null; Update checks the tutorial flag before
		// ticking it.
		if (!m_battle.IsTutorialEnabled())
		{
			m_pauseMissionsPanel = new PauseMissionsPanel(battle, battle.MissionElements, battle.CommonElements, null, 19);
			m_pauseMissionsPanel.RelatedButtons.DefaultClickSound = battle.m_sndMenuClick;
			// The pause panel's left button opens the surrender box and its right button resumes
			// play.
			m_pauseMissionsPanel.BtnLeft.OnClickEvent += SurrenderButtonAction;
			m_pauseMissionsPanel.BtnRight.OnClickEvent += ResumeButtonAction;
			m_pauseMissionsPanel.Update(0);
		}
	}

	/// <summary>
	/// Requires Setup to have run, since all five dialogs checked here are created there; before
	/// that this throws.
	/// </summary>
	public bool IsAnyCurrencyDialogVisible()
	{
		return m_messageBoxOutOfDiamonds.Visible ||
			m_messageBoxOutOfGold.Visible ||
				m_goldPurchasePanel.Visible ||
				m_diamondsPurchasePanel.Visible ||
				m_inGamePurchasePanel.Visible;
	}
	
	/// <summary>
	/// SharedState keeps the expiry in DateTime.ToBinary form, and 0 means none. In that case the
	/// field keeps the construction-time DateTime.Now, which counts as expired on any later
	/// comparison.
	/// </summary>
	public void GetTrippleOffers()
	{
		if (m_game.SharedState.TrippleOfferValidUntil != 0){
			m_timeTillTrippleOfferIsValid = DateTime.FromBinary(m_game.SharedState.TrippleOfferValidUntil);
		}
    }

	/// <summary>
	/// Rebuilds, resizes and pixel-aligns the text only when the value changes. For example, calls
	/// with 90, 90 and 89 rebuild twice, skipping the repeated 90.
	/// </summary>
	public void UpdateObjectiveText(int nTimeValue)
	{
		if(nTimeValue != m_nPreviousTime)
		{
			m_textObjective.Value = m_battle.Game.SharedState.Texts.GetText("Reinforcements") + " " + Global.Helper.GetTimeInMinutes(nTimeValue);
			m_textObjective.ResizeToFitTextFixNoStretch();
			m_textObjective.AllignPositionToPixels();
			m_nPreviousTime = nTimeValue;
		}
	}
	
	/// <summary>
	/// Expects OfferItem to be set first and Setup to have run, because the buy handler uses
	/// m_marketplace.
	/// </summary>
	public void SetupSuperOfferPanel()
	{
		m_superOfferPanel = new SuperchargedOfferPanel(m_battle, m_battle.CommonElements, m_battle.SharedElements,
			30, m_battle.ShopElements, m_sndMenuClick, m_eOfferItem);

		m_superOfferPanel.SelectedItem = m_eOfferItem;
		
		m_superOfferPanel.BtnClose.OnClickEvent += CloseOfferAction;
		m_superOfferPanel.BtnBuyWithDiamonds.Button.OnClickEvent += BuySpecialOfferAction;
	}
	
	/// <summary>
	/// Order matters here. It charges the diamonds, sets the global supercharged item, recalculates
	/// marketplace prices so they see that item, and updates level objective HP. Closing the offer
	/// then starts play.
	/// </summary>
	protected void BuySpecialOfferAction(object sender, EventArgs e)
	{
		m_game.SharedState.PlayerDiamonds.Dec(Global.Consts.Battle.SuperchargedOffer.CostDiamonds);
		Wrappers.CallFn_onSpendingGameCurrency(Global.Consts.Battle.SuperchargedOffer.CostDiamonds, false);

		ItemDataManager.ms_eSuperchargedItem = m_eOfferItem;
		
		m_marketplace.RecalculateItemPrices();
		
		m_battle.UpdateLevelObjHp(m_eOfferItem);
		
		CloseOfferAction(this, null);
	}

	/// <summary>
	/// Forces the loading screen into Play and simulates its play click, so both closing the offer
	/// and buying it lead into the battle.
	/// </summary>
	protected void CloseOfferAction(object sender, EventArgs e)
	{
		m_superOfferPanel.Visible = false;
		
		m_loadingToPlay.State = LoadingToPlay.EState.Play;
		m_loadingToPlay.OnButtonPlayClick(this, null);
	}
	
	/// <summary>
	/// Alpha only; UpdateObjectivePanel still repositions the hidden sprite every frame.
	/// </summary>
	public void HideObjectivePanel()
	{
		m_spriteObjectivePanel.Alpha = 0;
		m_textObjective.Alpha = 0;
	}
	
	public void ShowObjectivePanel()
	{
		m_spriteObjectivePanel.Alpha = 1;
		m_textObjective.Alpha = 1;
	}
	
	/// <summary>
	/// While visible, alpha is forced to 1 and the phase climbs over ShowTimeOrder until it reaches
	/// max. While hidden, the phase falls over HideTimeOrder and alpha drops to 0 only on reaching
	/// min, so the panel stays visible as it slides out. The text sits 3/20 of the sprite height
	/// below the sprite centre; a 100-pixel-high sprite puts it 15 lower.
	/// </summary>
	public void UpdateObjectivePanel(FixedPoint fDeltaTime)
	{	
		if (m_bObjectiveVisible)
		{
			if (!m_ObjectivePhase.IsAtMax())
			{
				ShowObjectivePanel();
				FixedPoint addTime = Global.Consts.UI.ObjectivePanel.ShowTimeOrder;
				m_ObjectivePhase.Increment(fDeltaTime, addTime);
			}
		}
		else
		{
			if (!m_ObjectivePhase.IsAtMin())
			{
				FixedPoint subtractTime = Global.Consts.UI.ObjectivePanel.HideTimeOrder;
				m_ObjectivePhase.Decrement(fDeltaTime, subtractTime);
				if (m_ObjectivePhase.IsAtMin())
				{
					HideObjectivePanel();
				}
			}
		}
		
		m_spriteObjectivePanel.CenterPos = GetObjectivePanelPos();
		m_textObjective.CenterPos = GetObjectivePanelPos() + new FixedVector2(0, m_spriteObjectivePanel.Height * 3 / 20);
	}
	
	/// <summary>
	/// x is fixed at 660 and y starts at −135 for Order or −105 otherwise. The animated offset is
	/// then added, and the whole position is scaled by Stage.FixNoStretch.
	/// </summary>
	protected FixedVector2 GetObjectivePanelPos()
	{
		if (m_game.SharedState.Side == ESide.Order)
		{
			return new FixedVector2(660 * Stage.FixNoStretch, (-135 + GetObjectivePanelOffsetY()) * Stage.FixNoStretch);
		}
		else
		{
			return new FixedVector2(660 * Stage.FixNoStretch, (-105 + GetObjectivePanelOffsetY()) * Stage.FixNoStretch);
		}		
	}
	
    /// <summary>
    /// Showing uses two segments. Up to ExtractPhase the offset is an ease-in, MaxOffset·t², and
    /// after it a sine dip of BumpOffset returns to MaxOffset at x = 1. Hiding uses MaxOffset·x²
    /// while x falls. If ExtractPhase were 0.5, x = 0.25 gives 0.25·MaxOffset and x = 0.75 gives
    /// MaxOffset − BumpOffset.
    /// </summary>
    protected FixedPoint GetObjectivePanelOffsetY()
    {
        FixedPoint x = m_ObjectivePhase.Value;

        if (m_bObjectiveVisible) 
        {
            if (m_ObjectivePhase.Value <= Global.Consts.UI.ObjectivePanel.ExtractPhase)
            {
                FixedPoint t = x / Global.Consts.UI.ObjectivePanel.ExtractPhase;
                return Global.Consts.UI.ObjectivePanel.MaxOffset * t * t;
            }
            else
            {
                FixedPoint t = (x - Global.Consts.UI.ObjectivePanel.ExtractPhase) / (1 - Global.Consts.UI.ObjectivePanel.ExtractPhase);
                return Global.Consts.UI.ObjectivePanel.MaxOffset - Global.Consts.UI.ObjectivePanel.BumpOffset * MathFixed.Sin(t * MathFixed.PI);
            }
        }
        else
        {
            return Global.Consts.UI.ObjectivePanel.MaxOffset * x * x;
        }        
    }

    /// <summary>
    /// Same curve as the objective offset, but driven by the pause phase and m_bPaused and scaled
    /// by Stage.FixNoStretch.
    /// </summary>
    protected FixedPoint GetOrderPauseMenuOffsetY()
    {
        if (m_bPaused)
        {
            if (m_pauseMenuPhase.Value <= Global.Consts.UI.Pause.ExtractPhase)
            {
                FixedPoint t = m_pauseMenuPhase.Value / Global.Consts.UI.Pause.ExtractPhase;
                return Global.Consts.UI.Pause.MaxOffset * t * t * Stage.FixNoStretch;
            }
            else
            {
                FixedPoint t = (m_pauseMenuPhase.Value - Global.Consts.UI.Pause.ExtractPhase) / (1 - Global.Consts.UI.Pause.ExtractPhase);
                return (Global.Consts.UI.Pause.MaxOffset - Global.Consts.UI.Pause.BumpOffset * MathFixed.Sin(t * MathFixed.PI)) * Stage.FixNoStretch;
            }
        }
        else
        {
            return Global.Consts.UI.Pause.MaxOffset * m_pauseMenuPhase.Value * m_pauseMenuPhase.Value * Stage.FixNoStretch;
        }
    }
	
    /// <summary>
    /// x is half the combined panel widths. y interpolates from half the panel height, flush with
    /// the top, toward −50·FixY off screen, using t = GUIPhase². At phase 0.5, t = 0.25, so y has
    /// moved a quarter of the way out.
    /// </summary>
    protected FixedVector2 GetOrderTopPanelPos()
    {
        FixedPoint fPanelHeight = m_topPanelLeft.Height / 2;
        FixedPoint fPanelOffScreenY = -50 * Stage.FixY;
        FixedPoint fUpperRightX = (m_topPanelLeft.Width + m_topPanelRight.Width) / 2;
		FixedPoint t = MathFixed.Pow(m_GUIPhase.Value, 2);
        return new FixedVector2(fUpperRightX, MathFixed.Lerp(fPanelHeight, fPanelOffScreenY, t));
    }

	/// <summary>
	/// Chaos counterpart, using the troops and resources panel sizes.
	/// </summary>
	protected FixedVector2 GetChaosTopPanelPos()
	{
		FixedPoint fPanelHeight = m_troopsPanel.Height / 2;
		FixedPoint fPanelOffScreenY = -50 * Stage.FixY;
		FixedPoint fUpperRightX = (m_troopsPanel.Width + m_resourcesPanel.Width) / 2;
		FixedPoint t = MathFixed.Pow(m_GUIPhase.Value, 2);
		return new FixedVector2(fUpperRightX, MathFixed.Lerp(fPanelHeight, fPanelOffScreenY, t));
	}

    /// <summary>
    /// Maps fToTime to 0 and fFromTime to 1, then eases with 1 − (1 − t)². Halfway in time gives
    /// 0.75, so the result is 75% of the way from fToY toward fFromY. Equal times divide by zero.
    /// </summary>
    protected FixedPoint AcceleratedMove(FixedPoint fTime, FixedPoint fFromTime, FixedPoint fToTime, FixedPoint fFromY, FixedPoint fToY)
    {
        FixedPoint t = (fTime - fToTime) / (fFromTime - fToTime);
        t = 1 - (1 - t) * (1 - t);
        FixedPoint res = fToY + (fFromY - fToY) * t;
        return res;
    }

	/// <summary>
	/// Ease-in variant with t²: halfway in time covers only 25% of the distance from fToY toward
	/// fFromY.
	/// </summary>
	protected FixedPoint InvAcceleratedMove(FixedPoint fTime, FixedPoint fFromTime, FixedPoint fToTime, FixedPoint fFromY, FixedPoint fToY)
    {
        FixedPoint t = ( fTime - fToTime ) / (fFromTime - fToTime);
        t = t * t;
		FixedPoint res = fToY + (fFromY - fToY) * t;
		return res;
	}

    /// <summary>
    /// Linear variant: halfway in time gives exactly the midpoint of fToY and fFromY.
    /// </summary>
    protected FixedPoint NormalMove(FixedPoint fTime, FixedPoint fFromTime, FixedPoint fToTime, FixedPoint fFromY, FixedPoint fToY)
    {
        FixedPoint t = (fTime - fToTime) / (fFromTime - fToTime);
        FixedPoint res = fToY + (fFromY - fToY) * t;
        return res;
    }
	
	/// <summary>
	/// Equals (1 − InvValue²)·(−width): 0 when InvValue is 1 and −width when InvValue is 0.
	/// GetChaosTroopsPanelPos adds it to the y coordinate.
	/// </summary>
	protected FixedPoint GetChaosTroopsPanelOffsetX()
	{
		FixedPoint fPanelOffScreenX = -m_troopsPanel.Width;
		FixedPoint res = (1 - MathFixed.Pow(m_GUIPhase.InvValue, 2.0f)) * fPanelOffScreenX;
		return res;
	}
	
	protected FixedPoint GetChaosResourcesPanelOffsetX()
	{
		FixedPoint fPanelOffScreenX = -m_resourcesPanel.Width;
		FixedPoint res = (1 - MathFixed.Pow(m_GUIPhase.InvValue, 2.0f)) * fPanelOffScreenX;
		return res;
	}

	protected FixedVector2 GetChaosResourcesPanelPos()
	{
		return GetChaosTopPanelPos();
	}

	/// <summary>
	/// Right-aligned: the centre x is half a panel width in from the screen's right edge.
	/// </summary>
	protected FixedVector2 GetChaosTroopsPanelPos()
	{
		return new FixedVector2(Stage.ScreenWidth - m_troopsPanel.Width / 2,
				m_troopsPanel.Height / 2 + GetChaosTroopsPanelOffsetX());
	}

    /// <summary>
    /// Any one of three conditions is enough: warriors of that type already exist, the market item
    /// is offered, or auto-spawn can produce them. The null check on m_marketplace lets this run
    /// before the marketplace exists.
    /// </summary>
    protected bool CanAquireWarrior(EMarketplaceItem eMarketplaceItem, EWarrior eWarrior)
    {
        bool bHasWarriors = (m_battle.God.GetWarriorsTotalCount(eWarrior) > 0);
		bool bHasMarketItemForSale = m_battle.IsMarketplaceItemAvailableForPlayer(eMarketplaceItem) ||
				(m_marketplace != null && m_marketplace.AvailableItemTypes.Contains(eMarketplaceItem));
        bool bIsAutospawnable = m_battle.AutoSpawn.CanSpawn(eWarrior);

        return bHasWarriors || bHasMarketItemForSale || bIsAutospawnable;
    }

    /// <summary>
    /// Maps the weak, average and strong slots to Mercenary, Knight and Paladin for Order, or
    /// Goblin, Orc and Mutant otherwise. Setup calls this after creating the counters, and
    /// PurchaseItemTrial calls it again after enabling an item.
    /// </summary>
    protected void UpdateWarriorAvailability()
    {
        if (m_game.SharedState.Side == ESide.Order)
        {
            m_bCanPlayerHaveWeakWarriors = CanAquireWarrior(EMarketplaceItem.Warrior_Mercenary, EWarrior.Mercenary);
            m_bCanPlayerHaveAverageWarriors = CanAquireWarrior(EMarketplaceItem.Warrior_Knight, EWarrior.Knight);
            m_bCanPlayerHaveStrongWarriors = CanAquireWarrior(EMarketplaceItem.Warrior_Paladin, EWarrior.Paladin);
        }
        else
        {
            m_bCanPlayerHaveWeakWarriors = CanAquireWarrior(EMarketplaceItem.Warrior_Goblin, EWarrior.Goblin);
            m_bCanPlayerHaveAverageWarriors = CanAquireWarrior(EMarketplaceItem.Warrior_Orc, EWarrior.Orc);
            m_bCanPlayerHaveStrongWarriors = CanAquireWarrior(EMarketplaceItem.Warrior_Mutant, EWarrior.Mutant);
        }

        if (m_WarriorWeakCountText != null && m_bCanPlayerHaveWeakWarriors)
        {
            m_WarriorWeakCountText.Enable();
        }
        else
        {
            m_WarriorWeakCountText.Disable();
        }
        if (m_WarriorAverageCountText != null && m_bCanPlayerHaveAverageWarriors)
        {
            m_WarriorAverageCountText.Enable();
        }
        else
        {
            m_WarriorAverageCountText.Disable();
        }
        if (m_WarriorStrongCountText != null && m_bCanPlayerHaveStrongWarriors)
        {
            m_WarriorStrongCountText.Enable();
        }
        else
        {
            m_WarriorStrongCountText.Disable();
        }
    }

    /// <summary>
    /// Builds in dependency order: side-specific panels, then texts positioned from those panels,
    /// buttons, dialogs, the marketplace and screenshot tools, availability flags that read the
    /// marketplace, and finally the purchase and reward panels.
    /// </summary>
    public void Setup(World world)
	{
		if (m_game.SharedState.Side == ESide.Order)
		{
			m_topPanelLeft = world.Sprites.Create();
			// The enum value, cast to int, indexes the battle's shared GUI texture array.
			m_topPanelLeft.Texture = m_battle.m_texAllGUIPics[(int)(EOrderGameplayGUIPics.PanelLeft)];
			m_topPanelLeft.ResizeToTexture();
			// Width scales by Stage.FixX and height by Stage.FixNoStretch, so the two axes can
			// scale differently.
			m_topPanelLeft.Width *= Stage.FixX;
			m_topPanelLeft.Height *= Stage.FixNoStretch;
			// Centre x is (ScreenWidth − width)/2, which puts the left panel's right edge at
			// mid-screen. The right panel below mirrors it. For a 1024-wide screen and a 512-wide
			// panel, the left panel spans 0 to 512.
			m_topPanelLeft.CenterPos = new FixedVector2((Stage.ScreenWidth - m_topPanelLeft.Width) / 2.0f, m_topPanelLeft.Height / 2.0f);
			m_topPanelLeft.Depth = 12;
			
			m_topPanelRight = world.Sprites.Create();
			m_topPanelRight.Texture = m_battle.m_texAllGUIPics[(int)(EOrderGameplayGUIPics.PanelRight)];
			m_topPanelRight.ResizeToTexture();
			m_topPanelRight.Width *= Stage.FixX;
			m_topPanelRight.Height *= Stage.FixNoStretch;
			m_topPanelRight.CenterPos = new FixedVector2((Stage.ScreenWidth + m_topPanelRight.Width) / 2.0f, m_topPanelRight.Height / 2.0f);
			m_topPanelRight.Depth = 12;			
		}
		else
		{
			m_troopsPanel = world.Sprites.Create();
			m_troopsPanel.Texture = m_battle.m_texAllGUIPics[(int)(EChaosGameplayGUIPics.PanelRight)];
			m_troopsPanel.ResizeToTextureFixNoStretch();
			// Enlarged by 7% in width and 6.5% in height, then floored to whole pixels; a 200-wide
			// panel becomes 214.
			m_troopsPanel.Width = MathFixed.FloorToInt(m_troopsPanel.Width * 1.07f);
			m_troopsPanel.Height = MathFixed.FloorToInt(m_troopsPanel.Height * 1.065f);
			
			// Positioned after resizing because GetChaosTroopsPanelPos reads the panel's current
			// width and height.
			m_troopsPanel.CenterPos = GetChaosTroopsPanelPos();
			m_troopsPanel.Depth = 12;
			
			m_resourcesPanel = world.Sprites.Create();
			m_resourcesPanel.Texture = m_battle.m_texAllGUIPics[(int)(EChaosGameplayGUIPics.PanelLeft)];
			m_resourcesPanel.ResizeToTextureFixNoStretch();
			m_resourcesPanel.Width = MathFixed.FloorToInt(m_resourcesPanel.Width * 1.07f);
			m_resourcesPanel.Height = MathFixed.FloorToInt(m_resourcesPanel.Height * 1.065f);
			// GetChaosTopPanelPos reads both panels' widths, so the troops panel must already be
			// sized when this runs.
			m_resourcesPanel.CenterPos = GetChaosResourcesPanelPos();
			m_resourcesPanel.Depth = 12;
		}
		
		// Positions set here are only initial values; UpdateOrderTopPanel or
		// UpdateChaosGUITextPositions overwrite them every frame.
		m_resource1ValueText = new CountText(m_battle, 20);
		m_resource1ValueText.Text.Value = string.Empty;
		m_resource1ValueText.ZoomOnGreaterValue = true;
		m_resource1ValueText.MaxZoom = Global.Consts.UI.CountText.MaxZoom.Resources;
		m_resource1ValueText.Scale = 0.71875f;
		m_resource1ValueText.Text.Depth = 14;
		if (m_game.SharedState.Side == ESide.Order)
		{
			m_resource1ValueText.FlashValue = BattleResources.GetMaxLimit(EBattleResource.OrderFood);
			m_resource1ValueText.CenterPos = new FixedVector2((235) * Stage.FixX, (28) * Stage.FixNoStretch);
		}
		else
		{
			m_resource1ValueText.FlashValue = BattleResources.GetMaxLimit(EBattleResource.ChaosFood);
			m_resource1ValueText.CenterPos = new FixedVector2((235) * Stage.FixX, (12) * Stage.FixNoStretch);
		}
		
		m_divineResourceValueText = new CountText(m_battle, 20);
		m_divineResourceValueText.Text.Value = string.Empty;
		m_divineResourceValueText.ZoomOnGreaterValue = true;
		m_divineResourceValueText.MaxZoom = Global.Consts.UI.CountText.MaxZoom.Resources;
		m_divineResourceValueText.Scale = 0.71875f;
		m_divineResourceValueText.Text.Depth = 14;
		if (m_game.SharedState.Side == ESide.Order)
		{
			m_divineResourceValueText.CenterPos = new FixedVector2((100) * Stage.FixX, (30) * Stage.FixNoStretch);
			m_divineResourceValueText.Text.Colour = Global.Consts.UI.FontColour.DefaultOrder;
			m_divineResourceValueText.FlashValue = BattleResources.GetMaxLimit(EBattleResource.Faith);
		}
		else
		{
			// Reads m_resourcesPanel.CenterPos, so it depends on the Chaos panel created above.
			m_divineResourceValueText.CenterPos = GetChaosDivineResTextPos();
			m_divineResourceValueText.Text.Colour = Global.Consts.UI.FontColour.RageRes;
			m_divineResourceValueText.FlashValue = BattleResources.GetMaxLimit(EBattleResource.Rage);
		}

        // setup the text count
        m_WarriorWeakCountText = new CountText(m_battle, 20);
        // Counts start at 0 until Update writes the live warrior totals.
        m_WarriorWeakCountText.Value = 0;
		m_WarriorWeakCountText.CenterPos = (m_game.SharedState.Side == ESide.Order)
			? new FixedVector2(Stage.ScreenWidth - 35 * Stage.FixX, 38 * Stage.FixNoStretch)
			: new FixedVector2(Stage.ScreenWidth - 22 * Stage.FixNoStretch, 78 * Stage.FixNoStretch);
        m_WarriorWeakCountText.Scale = 0.71875f;
        m_WarriorWeakCountText.Text.Depth = 14;	
		
        m_WarriorAverageCountText = new CountText(m_battle, 20);
        m_WarriorAverageCountText.Value = 0;
		m_WarriorAverageCountText.CenterPos = (m_game.SharedState.Side == ESide.Order)
			? new FixedVector2(Stage.ScreenWidth - 128f * Stage.FixX, 29 * Stage.FixNoStretch)
			: new FixedVector2(Stage.ScreenWidth - 101f * Stage.FixNoStretch, 68 * Stage.FixNoStretch);
        m_WarriorAverageCountText.Scale = 0.71875f;
        m_WarriorAverageCountText.Text.Depth = 14;
		
        m_WarriorStrongCountText = new CountText(m_battle, 20);
        m_WarriorStrongCountText.Value = 0;
        m_WarriorStrongCountText.CenterPos = (m_game.SharedState.Side == ESide.Order)
			? new FixedVector2(Stage.ScreenWidth - 236f * Stage.FixX, 26 * Stage.FixNoStretch)
			: new FixedVector2(Stage.ScreenWidth - 165f * Stage.FixNoStretch, 58 * Stage.FixNoStretch);
        m_WarriorStrongCountText.Scale = 0.71875f;
        m_WarriorStrongCountText.Text.Depth = 14;
		
	    // Positioned each frame by the per-side layout methods through its Update call.
	    m_battleClock = new BattleClock(world, m_battle);
		
        if (m_game.SharedState.Side == ESide.Order)
        {
            m_spriteMissionsBtn = world.Sprites.Create();
			// Multiplayer and single-multiplayer games show the pause texture on this button;
			// other modes show the missions texture.
			EOrderGameplayGUIPics missionBtnIndex
				= (m_game.SharedState.GameType == EGameType.Multiplayer || m_game.SharedState.GameType == EGameType.SingleMultiplayer)
				? EOrderGameplayGUIPics.BtnPause
				: EOrderGameplayGUIPics.BtnMissions;
            m_spriteMissionsBtn.Texture = m_battle.m_texAllGUIPics[(int)(missionBtnIndex)];
			m_spriteMissionsBtn.ResizeToTextureFixNoStretch();
            m_spriteMissionsBtn.Depth = 14;
			
			m_spriteCombatBtn = world.Sprites.Create();
			m_spriteCombatBtn.Texture = m_battle.m_texAllGUIPics[(int)(EOrderGameplayGUIPics.BtnWarriors)];
			m_spriteCombatBtn.ResizeToTexture();
			m_spriteCombatBtn.Width *= Stage.FixX;
			m_spriteCombatBtn.Height *= Stage.FixNoStretch;
			m_spriteCombatBtn.Depth = 14;
			
			m_spriteSpeedup = world.Sprites.Create();
			m_spriteSpeedup.Texture = m_battle.m_texAllGUIPics[(int)(EOrderGameplayGUIPics.btnAccelerator)];
			m_spriteSpeedup.ResizeToTexture();
			m_spriteSpeedup.Width *= Stage.FixX;
			m_spriteSpeedup.Height *= Stage.FixNoStretch;
			m_spriteSpeedup.Depth = 14;
		}
		else
		{
			m_spriteMissionsBtn = world.Sprites.Create();
			EOrderGameplayGUIPics missionBtnIndex
				= (m_game.SharedState.GameType == EGameType.Multiplayer || m_game.SharedState.GameType == EGameType.SingleMultiplayer)
				? EOrderGameplayGUIPics.BtnPause
				: EOrderGameplayGUIPics.BtnMissions;
			m_spriteMissionsBtn.Texture = m_battle.m_texAllGUIPics[(int)(missionBtnIndex)];
			m_spriteMissionsBtn.ResizeToTextureFixNoStretch();
			// Chaos forces fixed square sizes of 55 for the missions button and 87 for the combat
			// button, scaled by Stage.FixNoStretch, instead of scaling the texture size.
			m_spriteMissionsBtn.Width = 55 * Stage.FixNoStretch;
			m_spriteMissionsBtn.Height = 55 * Stage.FixNoStretch;
			m_spriteMissionsBtn.Depth = 14;
			
			m_spriteCombatBtn = world.Sprites.Create();
			// Both branches index textures through EOrderGameplayGUIPics, since they share one
			// texture array.
			m_spriteCombatBtn.Texture = m_battle.m_texAllGUIPics[(int)(EOrderGameplayGUIPics.BtnWarriors)];
			m_spriteCombatBtn.ResizeToTextureFixNoStretch();
			m_spriteCombatBtn.Width = 87f * Stage.FixNoStretch;
			m_spriteCombatBtn.Height = 87f * Stage.FixNoStretch;
			m_spriteCombatBtn.Depth = 14;
			
			m_spriteSpeedup = world.Sprites.Create();
			m_spriteSpeedup.Texture = m_battle.m_texAllGUIPics[(int)(EOrderGameplayGUIPics.btnAccelerator)];
			m_spriteSpeedup.ResizeToTexture();
			m_spriteSpeedup.Width *= Stage.FixX;
			m_spriteSpeedup.Height *= Stage.FixNoStretch;
			m_spriteSpeedup.Depth = 14;
		}

		// Circular hit area with radius (width + height)/4, the average half-size; 87 by 87 gives
		// 43.5. Its centre is captured now, and UpdateCombatButton moves it every frame.
		m_spriteCombatBtn.ScreenArea = new ScreenAreaCircle(m_spriteCombatBtn.CenterPos.x, m_spriteCombatBtn.CenterPos.y, (m_spriteCombatBtn.Width + m_spriteCombatBtn.Height) / 4);	
		m_btnCombat = ButtonFactory.CreateMainMenuButton(m_spriteCombatBtn);
		m_btnCombat.OnClickEvent += OnToggleCombat;
		m_btnCombat.ClickSound = m_battle.m_sndMenuClick;
		m_relatedButtons.Add(m_btnCombat);
		
		m_btnSpeedup = ButtonFactory.CreateMainMenuButton(m_spriteSpeedup);
		m_btnSpeedup.OnClickEvent += OnClickSpeedUpBtn;
		m_btnSpeedup.ClickSound = m_battle.m_sndMenuClick;
		// Scenes whose loaded name contains "Duel" or "Map20" get the speedup button hidden and
		// inactive, but it is still added to the button group.
		if(Application.loadedLevelName.Contains("Duel") || Application.loadedLevelName.Contains("Map20"))
		{
			m_btnSpeedup.SetAlphaForAllStates(0);
			m_btnSpeedup.Active = false;
		}
		m_relatedButtons.Add(m_btnSpeedup);
		
		// Outside tutorials only. In tutorials m_btnMissions stays null, which is why the layout
		// code null-checks it and moves the sprite directly instead.
		if (!m_battle.IsTutorialEnabled())
		{
			m_btnMissions = ButtonFactory.CreateMainMenuButton(m_spriteMissionsBtn);
			// In multiplayer, or with ETryMultiplayer set, the button opens the surrender flow;
			// otherwise it toggles the pause menu.
			if(m_game.SharedState.GameType == EGameType.Multiplayer || m_game.SharedState.m_eTry == ETryMultiplayer.ETryMultiplayer)
			{
				m_btnMissions.OnClickEvent += SurrenderButtonAction;
			}
			else
			{
				m_btnMissions.OnClickEvent += TogglePauseButtonAction;
			}
			m_relatedButtons.Add(m_btnMissions);
		}
		
		m_loadingToPlay.Init(m_battle, m_game.World, 27);
		m_loadingToPlay.DoneShowingLoadingEvent += OnDoneShowingLoadingEvent;
		
		// Confirming quits the battle. Closing either resumes (multiplayer) or reopens the pause
		// panel.
		m_messageBoxSurrender = new MessageBox(m_battle, m_battle.CommonElements,
		  480 * Stage.FixNoStretch,
		  120 * Stage.FixNoStretch,
		  m_battle.CommonElements.m_texBtnEmpty[(int)(EBtnEmpty.Blue)],
		  m_battle.CommonElements.m_texBtnX,
		  20,
		  m_battle.Game.SharedState.Texts.GetText("AreYouSure"),
		  m_battle.Game.SharedState.Texts.GetText("DoYouReallyWantToAbandon"),
		  m_battle.Game.SharedState.Texts.GetText("Surrender"));
		m_messageBoxSurrender.BtnConfirm.OnClickEvent += QuitButtonAction;
		m_messageBoxSurrender.BtnClose.OnClickEvent += CloseSurrenderBoxButtonAction;
		m_messageBoxSurrender.RelatedButtons.DefaultClickSound = m_battle.m_sndMenuClick;
		
		// Must exist before UpdateWarriorAvailability runs below, since CanAquireWarrior consults
		// its available item types.
		m_marketplace = new BattleMarket(m_game, m_battle, m_currentResources);
		m_marketplace.Setup();
		m_textObjective = world.Texts.Create();
		m_spriteObjectivePanel = world.Sprites.Create();
		
		m_textObjective.Font = m_battle.CommonElements.FontSmall;
		
		// Starts fully transparent at the phase-derived position; ShowObjectivePanel sets alpha 1
		// when the panel becomes visible.
		m_textObjective.CenterPos = GetObjectivePanelPos();
		m_spriteObjectivePanel.Texture = m_battle.m_texObjectivePanel;
		m_spriteObjectivePanel.CenterPos = GetObjectivePanelPos();
		
		m_textObjective.Alpha = 0;
		m_textObjective.Colour = Color.black;
		m_textObjective.Scale = 0.7f;
		m_textObjective.Depth = 11;
		
		m_spriteObjectivePanel.Alpha = 0;
		m_spriteObjectivePanel.Scale = 1;
		m_spriteObjectivePanel.Depth = 10;
		m_spriteObjectivePanel.ResizeToTextureFixNoStretch();
		
		// Alpha starts at 0. OnScreenshotClick sets it to 1, and UpdateFlash fades it.
		m_rectScreenshotFlash = m_game.World.Rectangles.Create();
		m_rectScreenshotFlash.ResizeToFullScreen();
		m_rectScreenshotFlash.Colour = Color.white;
		m_rectScreenshotFlash.Alpha = 0;
		m_rectScreenshotFlash.Depth = 23;
		
        // Starts inactive and transparent. UpdateBtnScreenshot slides it in only while it is
        // Active and the other display conditions hold.
        Sprite2D spriteScreenshotBtn = world.Sprites.Create();
        spriteScreenshotBtn.Texture = m_battle.m_texBtnScreenshot;
        spriteScreenshotBtn.ResizeToTextureFixNoStretch();
        spriteScreenshotBtn.Depth = 12;
		
        m_btnScreenshot = ButtonFactory.CreateMainMenuButton(spriteScreenshotBtn);
        m_btnScreenshot.OnClickEvent += OnScreenshotClick;
        m_btnScreenshot.Active = false;
		m_btnScreenshot.SetAlphaForAllStates(0);
        m_relatedButtons.Add(m_btnScreenshot);

		// Choice 1 saves to the device and choice 2 posts to Facebook; both, and the close button,
		// end in CloseScreenshotBoxButtonAction.
		m_choiceBoxScreenshot = new ChoiceBox(m_battle, m_battle.CommonElements,
			420 * Stage.FixNoStretch,
			120 * Stage.FixNoStretch,
			m_battle.CommonElements.m_texBtnEmpty[(int)(EBtnEmpty.Green)],
			m_battle.CommonElements.m_texBtnX, 20,
			m_battle.Game.SharedState.Texts.GetText("NicePicture"),
			m_battle.Game.SharedState.Texts.GetText("WhereWouldYouLikeToSave"),
			m_battle.Game.SharedState.Texts.GetText("Device"),
			m_battle.Game.SharedState.Texts.GetText("Facebook"));
		m_choiceBoxScreenshot.BtnChoice1.OnClickEvent += OnScreenshotToFileButtonClick;
		m_choiceBoxScreenshot.RelatedButtons.DefaultClickSound = m_battle.m_sndMenuClick;
		m_choiceBoxScreenshot.BtnChoice2.OnClickEvent += OnScreenshotToFacebookButtonClick;
		m_choiceBoxScreenshot.BtnClose.OnClickEvent += CloseScreenshotBoxButtonAction;
		
		m_battleScreenshot = new BattleScreenshot(m_battle.Game, m_battle.Game.World.ActiveCamera.GameObject,
			m_battle.m_texScreenshotFrame, m_battle.m_texBattleTowersLogo, m_battle.m_texQRcode, m_battle.CommonElements.FontSmall);

		// Runs only now because it needs both the warrior counters and the marketplace created
		// above.
		UpdateWarriorAvailability();
		
		m_loginPanel = new LoginPanel(m_battle, m_battle.CommonElements, m_battle.LoginPanelElements, 21);
		m_loginPanel.BtnClose.OnClickEvent += OnLoginPanelCloseButtonClick;
		m_loginPanel.BtnClose.ClickSound = m_battle.m_sndMenuClick;
		m_loginPanel.BtnConnectFacebook.OnClickEvent += OnLoginWithFacebookClick;
		m_loginPanel.BtnConnectFacebook.ClickSound = m_battle.m_sndMenuClick;
		m_loginPanel.BtnConnectTwitter.OnClickEvent += OnLoginWithTwitterClick;
		m_loginPanel.BtnConnectTwitter.ClickSound = m_battle.m_sndMenuClick;
		// Subscribes to a static event, so the handler keeps this instance reachable until Cleanup
		// removes it.
		TwitterManager.loginSucceededEvent += OnTwitterConnected;

		// Evaluated from the field's current value before GetTrippleOffers runs further down.
		bool isUserHavingTrippleOffers = m_timeTillTrippleOfferIsValid > DateTime.Now;
		
		m_inGamePurchasePanel = new InGamePurchasePanel(m_battle, m_battle.CommonElements, m_battle.MarketElements, m_battle.SharedElements,
			m_battle.ShopElements, 21, isUserHavingTrippleOffers);

		m_inGamePurchasePanel.BtnClose.OnClickEvent += OnInGamePurchasePanelCloseButtonClick;
		m_inGamePurchasePanel.BtnClose.ClickSound = m_battle.m_sndMenuClick;
		m_inGamePurchasePanel.BtnConfirm1.OnClickEvent += OnInGamePurchasePanelBtnConfirm1Click;
		m_inGamePurchasePanel.BtnConfirm2.OnClickEvent += OnInGamePurchasePanelBtnConfirm2Click;
		m_inGamePurchasePanel.InGameCurrencyBoxes.BtnGoldPlus.OnClickEvent += OnPurchaseGoldCurrency;
		m_inGamePurchasePanel.InGameCurrencyBoxes.BtnGoldPlus.ClickSound = m_sndMenuClick;
		m_inGamePurchasePanel.InGameCurrencyBoxes.BtnDiamondPlus.OnClickEvent += OnPurchaseDiamondsCurrency;
		m_inGamePurchasePanel.InGameCurrencyBoxes.BtnDiamondPlus.ClickSound = m_sndMenuClick;
		
		// Loads the stored expiry just before the gold and diamond purchase panels receive it.
		GetTrippleOffers();
		
		m_goldPurchasePanel = new PurchasePanel(m_battle, null, m_battle.CommonElements, m_battle.SharedElements, ECurrency.Gold, m_timeTillTrippleOfferIsValid, 23);
		m_goldPurchasePanel.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
		m_goldPurchasePanel.RelatedButtons.DefaultClickSound = m_sndMenuClick;
		m_diamondsPurchasePanel = new PurchasePanel(m_battle, null, m_battle.CommonElements, m_battle.SharedElements, ECurrency.Diamonds, m_timeTillTrippleOfferIsValid, 23);
		m_diamondsPurchasePanel.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
		m_diamondsPurchasePanel.RelatedButtons.DefaultClickSound = m_sndMenuClick;
		
		// Confirming either "out of" box opens the matching store panel; closing it goes through
		// the panel manager.
		m_messageBoxOutOfDiamonds = new InsufficientResourcesMessageBox(m_battle, m_battle.CommonElements, m_battle.CommonElements.m_texCurrency[0],
			m_game.SharedState.Texts.GetText("NotEnoughDiamonds"), m_game.SharedState.Texts.GetText("WouldYouLikeToPurchaseMore"),
			m_game.SharedState.Texts.GetText("Sure"), 27);
		m_messageBoxOutOfDiamonds.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
		m_messageBoxOutOfDiamonds.BtnConfirm.OnClickEvent += OnDesireToPurchaseDiamondsCurrency;
		m_messageBoxOutOfDiamonds.RelatedButtons.DefaultClickSound = m_sndMenuClick;
		
		m_messageBoxOutOfGold = new InsufficientResourcesMessageBox(m_battle, m_battle.CommonElements, m_battle.CommonElements.m_texCurrency[1],
			m_game.SharedState.Texts.GetText("NotEnoughGold"), m_game.SharedState.Texts.GetText("WouldYouLikeToPurchaseMore"),
			m_game.SharedState.Texts.GetText("Sure"), 27);
		m_messageBoxOutOfGold.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
		m_messageBoxOutOfGold.BtnConfirm.OnClickEvent += OnDesireToPurchaseGoldCurrency;
		m_messageBoxOutOfGold.RelatedButtons.DefaultClickSound = m_sndMenuClick;
		
		// The confirm button plays the gold reward sound; OnRewardButtonClick credits the reward.
		m_messageReward = new RewardMessageBox(m_battle, m_battle.CommonElements, m_battle.SharedElements, 27);
		m_messageReward.BtnConfirm.OnClickEvent += OnRewardButtonClick;
		m_messageReward.BtnConfirm.ClickSound = m_battle.SharedElements.m_sndGoldReward;
	}
	
	/// <summary>
	/// Shared close handler for the purchase and insufficient-currency panels: it closes whatever
	/// panel the manager has current.
	/// </summary>
	public void OnPanelCloseButtonClick(object sender, EventArgs e)
	{
		m_panelManager.CloseCurrentPanel();
	}
	
	/// <summary>
	/// Acts as a toggle: closes the gold panel if it is already current, otherwise shows it.
	/// </summary>
	public void OnPurchaseGoldCurrency(object sender, EventArgs e)
	{
		if (m_panelManager.CurrentPanel == m_goldPurchasePanel)
		{
			OnPanelCloseButtonClick(sender, e);
		}
		else
		{
			m_panelManager.ShowPanel(m_goldPurchasePanel);
		}
	}
	
	public void OnPurchaseDiamondsCurrency(object sender, EventArgs e)
	{
		if (m_panelManager.CurrentPanel == m_diamondsPurchasePanel)
		{
			OnPanelCloseButtonClick(sender, e);
		}
		else
		{
			m_panelManager.ShowPanel(m_diamondsPurchasePanel);
		}
	}
	
	/// <summary>
	/// Under the iOS purchase style it also raises the static store event. The gold panel is shown
	/// in either case.
	/// </summary>
	protected void OnDesireToPurchaseGoldCurrency(object sender, EventArgs e)
	{
		if(Define.g_purchaseStyle == Define.PURCHASE_STYLE.iOS_PURCHASE)
	    {
	        RaiseOnOpenGoldStore();
	    }
		
		m_panelManager.ShowPanel(m_goldPurchasePanel);
	}
	
	protected void OnDesireToPurchaseDiamondsCurrency(object sender, EventArgs e)
	{
		if(Define.g_purchaseStyle == Define.PURCHASE_STYLE.iOS_PURCHASE)
	    {
	        RaiseOnOpenDiamondsStore();
	    }
		
		m_panelManager.ShowPanel(m_diamondsPurchasePanel);
	}
	
	/// <summary>
	/// Credits gold or diamonds and reports earnings, except when the reason is a purchase, then
	/// notifies the game. With no hidden panels it calls PushCurrentPanelByItself. If the battle is
	/// paused and TopGuiCanBeVisible is false (the state CheckForRewards leaves when it paused the
	/// game), it resumes and restores the gates. Otherwise it closes the current panel.
	/// </summary>
	protected void OnRewardButtonClick(object sender, EventArgs e)
	{
		if (m_messageReward.Currency == ECurrency.Diamonds)
		{
			m_game.SharedState.PlayerDiamonds.Inc(m_messageReward.Reward);
			if (m_messageReward.RewardReason != IngameResourcesIncome.EReason.Purchase)
			{
				Wrappers.CallFn_onEarningGameCurrency(m_messageReward.Reward, true);
			}
		}
		else
		{
			m_game.SharedState.PlayerGold.Inc(m_messageReward.Reward);
			if (m_messageReward.RewardReason != IngameResourcesIncome.EReason.Purchase)
			{
				Wrappers.CallFn_onEarningGameCurrency(m_messageReward.Reward, false);
			}
		}
		m_game.OnIngameResourcesIncomeGiven();
		if (m_panelManager.GetHiddenPanelsCount() == 0)
		{
			m_panelManager.PushCurrentPanelByItself();
			if (m_battle.GameState == EGameState.Paused && !m_bTopGuiCanBeVisible)
			{
				m_battle.ResumeGame();
				m_bTopGuiCanBeVisible = true;
				m_bMarketplaceCanBeVisible = true;
				m_bScreenshotBtnCanBeVisible = true;
			}
		}
		else
		{
			m_panelManager.CloseCurrentPanel();
		}
	}
	
	/// <summary>
	/// Removes the static Twitter subscription made in Setup; skipping it leaves this instance
	/// attached to the event.
	/// </summary>
	public void Cleanup(World world)
	{
		TwitterManager.loginSucceededEvent -= OnTwitterConnected;
	}
	
	/// <summary>
	/// Called every frame for Order, before the phases advance, so it uses the previous frame's
	/// GUIPhase. Each panel is stretched over its half of the screen with sub-pixel edge
	/// adjustments, and every HUD element is offset from the same anchor so they slide together.
	/// </summary>
	protected void UpdateOrderTopPanel()
	{
		FixedVector2 vT = GetOrderTopPanelPos();

		m_topPanelLeft.ResizeToScreenPixelArea(
			-0.5f, 
			vT.y - m_topPanelLeft.Height / 2 - 0.25f,
			Stage.ScreenWidth / 2,
			vT.y + m_topPanelLeft.Height / 2 - 1.25f);

		m_topPanelRight.ResizeToScreenPixelArea(
			Stage.ScreenWidth / 2 + 0.5f, 
			vT.y - m_topPanelRight.Height / 2 - 0.25f,
			Stage.ScreenWidth - 0.5f,
			vT.y + m_topPanelRight.Height / 2 - 1.25f);
			
		m_WarriorWeakCountText.CenterPos = vT + new FixedVector2(367 * Stage.FixX, 
			-13 * Stage.FixNoStretch);

		m_WarriorAverageCountText.CenterPos = vT + new FixedVector2(273 * Stage.FixX,
			-22 * Stage.FixNoStretch);

		m_WarriorStrongCountText.CenterPos = vT + new FixedVector2(166 * Stage.FixX, 
			-24 * Stage.FixNoStretch);
		
		FixedVector2 faithPos = vT + new FixedVector2(-78 * Stage.FixX,
				-23 * Stage.FixNoStretch);
		
		// Null in tutorials, where only the bare sprite is moved.
		if (m_btnMissions != null)
		{
			m_btnMissions.SetPositionForAllStates(faithPos);
			m_btnMissions.UpdateSurface();
		}
		else
		{
			m_spriteMissionsBtn.CenterPos = faithPos;
		}
			
        m_battleClock.Update(vT + new FixedVector2(76.5f * Stage.FixX,
			-23 * Stage.FixNoStretch));
		
		m_btnCombat.SetPositionForAllStates(vT + new FixedVector2(0 * Stage.FixX,
				m_spriteCombatBtn.Height / 2.0f - 47f * Stage.FixNoStretch));
		m_btnCombat.UpdateSurface();

		m_btnSpeedup.SetPositionForAllStates(vT + new FixedVector2(-380 * Stage.FixNoStretch,
				25 * Stage.FixNoStretch));

		m_resource1ValueText.CenterPos = vT + new FixedVector2(-165 * Stage.FixX,
				-20 * Stage.FixNoStretch);
		
		m_divineResourceValueText.CenterPos = vT + new FixedVector2(-300 * Stage.FixX, 
				-20 * Stage.FixNoStretch);
	}

	/// <summary>
	/// Shown only when five conditions hold: allowed, Active, pause menu fully hidden, GUI phase at
	/// max, and no capture in progress. y interpolates from 60·FixY below the screen bottom to
	/// 60·FixNoStretch above it, using t = phase^2.5; phase 0.5 gives t ≈ 0.18.
	/// </summary>
	protected void UpdateBtnScreenshot(FixedPoint fDeltaTime)
    {
		bool bScreenshotBtnVisible = m_bScreenshotBtnCanBeVisible
			&& m_btnScreenshot.Active
			&& m_pauseMenuPhase.IsAtMin()
			&& m_GUIPhase.IsAtMax()
			&& !m_battleScreenshot.IsBuildingScreenshot();
		
		if (bScreenshotBtnVisible)
		{
			m_BtnScreenshotPhase.Increment(fDeltaTime, Global.Consts.UI.Screenshot.ShowDuration);
		}
		else
		{
			m_BtnScreenshotPhase.Decrement(fDeltaTime, Global.Consts.UI.Screenshot.HideDuration);
		}
		
		FixedPoint fOffscreenYPos = Stage.ScreenHeight + 60 * Stage.FixY;
        FixedPoint fOnscreenYPos = Stage.ScreenHeight - 60 * Stage.FixNoStretch;

        FixedPoint t = MathFixed.Pow(m_BtnScreenshotPhase.Value, 2.5f);
        m_btnScreenshot.SetPositionForAllStates(new FixedVector2(Stage.ScreenWidth - 60 * Stage.FixX, MathFixed.Lerp(fOffscreenYPos, fOnscreenYPos, t)));
    }
	
    /// <summary>
    /// Alpha follows the phase's inverse value as the phase rises over FlashDuration. At max it
    /// resets the phase, unfreezes and immediately pauses, so the battle leaves the frozen capture
    /// state for a paused one, then shows the choice box and stops.
    /// </summary>
    protected void UpdateFlash(FixedPoint fDeltaTime)
    {
        if (m_bUpdateFlash)
        {
            if (!m_ScreenshotFlashPhase.IsAtMax())
            {
                if (m_bIgnoreFirstFlashUpdate)
                {
                    m_bIgnoreFirstFlashUpdate = false;
                }
                else
                {
                    m_ScreenshotFlashPhase.Increment(fDeltaTime, Global.Consts.UI.Screenshot.FlashDuration);
                }
                m_rectScreenshotFlash.Alpha = m_ScreenshotFlashPhase.InvValue;
            }
            else
            {
                m_ScreenshotFlashPhase.Value = Phase.MIN;
                m_battle.UnfreezeGame();
				m_battle.PauseGame();
                m_choiceBoxScreenshot.Visible = true;
                m_bUpdateFlash = false;
            }
        }
    }
	
    protected void UpdateChaosTopPanel()
    {

    }
	
	/// <summary>
	/// Returns early when publishing is not possible. The gold and diamond bonus is paid once,
	/// guarded by FacebookLoginRewarded. It then sets the save-to-Facebook request and closes the
	/// choice box, so Update posts once the screenshot is ready.
	/// </summary>
	protected void OnFacebookConnected()
	{
		if (!m_battle.Game.MainServerCommunications.CanPublishOnFacebook())
		{
			return;
		}
		
		if (!m_battle.Game.SharedState.FacebookLoginRewarded)
		{
			m_battle.Game.SharedState.PlayerGold.Inc(Global.Consts.SocialBonuses.FacebookLoginGold);
			Wrappers.CallFn_onEarningGameCurrency(Global.Consts.SocialBonuses.FacebookLoginGold, false);
       		
			m_battle.Game.SharedState.PlayerDiamonds.Inc(Global.Consts.SocialBonuses.FacebookLoginDiamonds);
			Wrappers.CallFn_onEarningGameCurrency(Global.Consts.SocialBonuses.FacebookLoginDiamonds, true);
			
			m_battle.Game.MainServerCommunications.SendIngameTransactionMessage("Battle", "Reward", "Login", "Facebook", Global.Consts.SocialBonuses.FacebookLoginGold, "Gold");
			m_battle.Game.MainServerCommunications.SendIngameTransactionMessage("Battle", "Reward", "Login", "Facebook", Global.Consts.SocialBonuses.FacebookLoginDiamonds, "Diamonds");
			
			m_battle.Game.SharedState.FacebookLoginRewarded = true;
			m_battle.Game.SoundPlayer.PlayOneShot(m_battle.m_sndGoldReward);
			
			Wrappers.CallFn_onFacebookConnected();
		}
		
		m_loginPanel.Visible = false;
		m_loginPanel.ConnectedToFacebook = true;
		m_bSaveScreenshotToFacebook = true;
		CloseScreenshotBoxButtonAction(this, null);
		
		m_loginPanel.UpdateConnectionButtons();
	}

	/// <summary>
	/// Raised by the static TwitterManager event; the username is not used. The bonus is paid once,
	/// guarded by TwitterLoginRewarded, and the null check covers calls before Setup built the
	/// login panel.
	/// </summary>
	protected void OnTwitterConnected(string username)
	{
		m_battle.Game.FollowTalriTecOnTwitter();
		
		if (!m_battle.Game.SharedState.TwitterLoginRewarded)
		{
			m_battle.Game.SharedState.PlayerGold.Inc(Global.Consts.SocialBonuses.TwitterLoginGold);
			Wrappers.CallFn_onEarningGameCurrency(Global.Consts.SocialBonuses.TwitterLoginGold, false);

			m_battle.Game.SharedState.PlayerDiamonds.Inc(Global.Consts.SocialBonuses.TwitterLoginDiamonds);
			Wrappers.CallFn_onEarningGameCurrency(Global.Consts.SocialBonuses.TwitterLoginDiamonds, true);
			
			m_battle.Game.MainServerCommunications.SendIngameTransactionMessage("Battle", "Reward", "Login", "Twitter", Global.Consts.SocialBonuses.TwitterLoginGold, "Gold");
			m_battle.Game.MainServerCommunications.SendIngameTransactionMessage("Battle", "Reward", "Login", "Twitter", Global.Consts.SocialBonuses.TwitterLoginDiamonds, "Diamonds");
			
			m_battle.Game.SharedState.TwitterLoginRewarded = true;
			m_battle.Game.SoundPlayer.PlayOneShot(m_battle.m_sndGoldReward);
			
			Wrappers.CallFn_onTwitterConnected();
		}
		
		if(m_loginPanel != null)
		{
			m_loginPanel.ConnectedToTwitter = true;
			m_loginPanel.UpdateConnectionButtons();
		}
	}
	
	protected void OnLoginWithFacebookClick(object sender, EventArgs e)
	{
		
	}
	
	protected void OnLoginWithTwitterClick(object sender, EventArgs e)
	{
		
	}
	
	/// <summary>
	/// Returns the user to the screenshot choice box that the Facebook option hid.
	/// </summary>
	public void OnLoginPanelCloseButtonClick(object sender, EventArgs e)
	{
		m_loginPanel.Visible = false;
		m_choiceBoxScreenshot.Visible = true;
	}
	
    /// <summary>
    /// The three overloads only differ in how the panel is configured; all share
    /// SetupGUIForPurchase.
    /// </summary>
    public void ShowItemPurchase(MarketplaceItem marketItem)
    {
        m_inGamePurchasePanel.Setup(marketItem);
        SetupGUIForPurchase();
    }

    public void ShowResourcePurchase(EBattleResource eResource)
    {
        m_inGamePurchasePanel.Setup(eResource);
        SetupGUIForPurchase();
    }
    
    public void ShowResourcePurchase(MarketplaceItem marketItem, int nRequiredAmmount)
    {
        m_inGamePurchasePanel.Setup(marketItem, nRequiredAmmount);
        SetupGUIForPurchase();
    }
	
    /// <summary>
    /// Without a battle intro it freezes the battle and disables input, attack and the missions
    /// button. It also forces the basic overlay and clears the three gates.
    /// OnInGamePurchasePanelCloseButtonClick reverses exactly these steps.
    /// </summary>
    public void SetupGUIForPurchase()
    {
        m_panelManager.ShowPanel(m_inGamePurchasePanel);
        m_battle.Game.SoundPlayer.PlayOneShot(m_sndMenuClick);
        m_relatedButtons.Reset();

        if (!m_battle.HasBattleIntro)
        {
            m_battle.FreezeGame();
            m_battle.BattleInput.Enabled = false;
            AttackEnabled = false;
            if (m_btnMissions != null)
            {
                m_btnMissions.Active = false;
            }

            m_battle.Overlay.ForceShowBasic = true;
            m_bTopGuiCanBeVisible = false;
            m_bMarketplaceCanBeVisible = false;
            m_bScreenshotBtnCanBeVisible = false;
        }
    }
	
    protected void OnInGamePurchasePanelCloseButtonClick(object sender, EventArgs e)
    {
        // A real button click passes non-null args and discards queued purchase states. Internal
        // calls pass null, so pending states survive for AfterPurchaseAction to act on.
        if (e != null)
        {
            m_battle.BattleInput.InGamePurchaseStates = new InGamePurchaseStates();
        }

        m_panelManager.CloseCurrentPanel();
        m_relatedButtons.Reset();

        if (!m_battle.HasBattleIntro)
        {
            m_battle.UnfreezeGame();
            m_battle.BattleInput.Enabled = true;
            AttackEnabled = true;
            if (m_btnMissions != null)
            {
                m_btnMissions.Active = true;
            }

            m_battle.Overlay.ForceShowBasic = false;
            m_bTopGuiCanBeVisible = true;
            m_bMarketplaceCanBeVisible = true;
            m_bScreenshotBtnCanBeVisible = true;
        }
    }
	
	/// <summary>
	/// Toggles between 1× and 2× time scale and swaps the button texture to match. A time scale
	/// other than 1, such as 2, returns to 1. The story manager, when present, is told which mode
	/// was chosen.
	/// </summary>
	protected void OnClickSpeedUpBtn(object sender, EventArgs e)
	{
		int iTextureUV = 0;
		
		if(Time.timeScale == 1)
		{
			Time.timeScale = 2;
			iTextureUV = (int)EOrderGameplayGUIPics.btnAcceleratorPush;
			
			xmAnalytics.ClickSpeedUpBtn();
			if(m_battle.StoryManager != null)
			{
				m_battle.StoryManager.ClickSpeedUpBtn = true;
			}
		}
		else
		{
			Time.timeScale = 1;
			iTextureUV = (int)EOrderGameplayGUIPics.btnAccelerator;

			if(m_battle.StoryManager != null)
			{
				m_battle.StoryManager.ClickNormalBtn = true;
			}
		}
		
		m_spriteSpeedup.Texture = m_battle.m_texAllGUIPics[iTextureUV];
		
		m_relatedButtons.Reset();
	}
	
    /// <summary>
    /// A non-Unknown UnlockItem takes the permanent unlock path. Otherwise the first resource
    /// amount is bought. Both paths use Price1 and Currency1, and the server log records the price
    /// as a negative amount. On failure only the click sound plays.
    /// </summary>
    protected void OnInGamePurchasePanelBtnConfirm1Click(object sender, EventArgs e)
    {
        bool bSuccess = false;
        if (m_inGamePurchasePanel.UnlockItem != EMarketplaceItem.Unknown)
        {
            // at_GameAbusoluteUnlock
            xmAnalytics.at_GameAbusoluteUnlock(m_inGamePurchasePanel.UnlockItem.ToString());
            if (m_game.SharedState.Side == ESide.Order)
            {
                xmAnalytics.at_ClicUIBtn("ui_unlock1_28");
            }
            else
            {
                xmAnalytics.at_ClicUIBtn("ui_cunlock_31");
            }
            bSuccess = PurchaseItemUnlock(m_inGamePurchasePanel.UnlockItem, m_inGamePurchasePanel.Currency1, m_inGamePurchasePanel.Price1);
            AfterPurchaseAction(bSuccess);
            if (bSuccess)
            {
                // AlreadyUnlocked selects the "Enable" label instead of "Unlock" in the
                // transaction record.
                if (m_inGamePurchasePanel.AlreadyUnlocked)
                {
                    m_battle.Game.MainServerCommunications.SendIngameTransactionMessage("Game", "Enable", m_inGamePurchasePanel.UnlockItem.ToString(), "-", -m_inGamePurchasePanel.Price1, m_inGamePurchasePanel.Currency1.ToString());
                }
                else
                {
                    m_battle.Game.MainServerCommunications.SendIngameTransactionMessage("Game", "Unlock", m_inGamePurchasePanel.UnlockItem.ToString(), "-", -m_inGamePurchasePanel.Price1, m_inGamePurchasePanel.Currency1.ToString());
                }
                OnInGamePurchasePanelCloseButtonClick(this, null);
            }
        }
        else
        {
            // at_InGamePurchaseWithDia
            xmAnalytics.at_InGamePurchaseWithDia(m_game.SharedState.Side.ToString(), m_inGamePurchasePanel.PurchasedResource.ToString());
            if (m_inGamePurchasePanel.PurchasedResource == EBattleResource.OrderFood || m_inGamePurchasePanel.PurchasedResource == EBattleResource.ChaosFood)
            {
                if (m_game.SharedState.Side == ESide.Order)
                {
                    xmAnalytics.at_ClicUIBtn("ui_ofood_26");
                }
                else
                {
                    xmAnalytics.at_ClicUIBtn("ui_cfood_29");                    
                }
            }
            
            if (m_inGamePurchasePanel.PurchasedResource == EBattleResource.Faith)
            {
                xmAnalytics.at_ClicUIBtn("ui_faith_27");
            }
            else if (m_inGamePurchasePanel.PurchasedResource == EBattleResource.Rage)
            {
                xmAnalytics.at_ClicUIBtn("ui_anger_30");
            }

            bSuccess = PurchaseResource(m_inGamePurchasePanel.PurchasedResource, m_inGamePurchasePanel.PurchaseAmmount1, m_inGamePurchasePanel.Currency1, m_inGamePurchasePanel.Price1);
            AfterPurchaseAction(bSuccess);
            if (bSuccess)
            {
                m_battle.Game.MainServerCommunications.SendIngameTransactionMessage("Game", "Purchase", m_inGamePurchasePanel.PurchasedResource.ToString(), m_inGamePurchasePanel.PurchaseAmmount1.ToString(), -m_inGamePurchasePanel.Price1, m_inGamePurchasePanel.Currency1.ToString());
                OnInGamePurchasePanelCloseButtonClick(this, null);
            }
        }
        if (!bSuccess)
        {
            m_game.SoundPlayer.PlayOneShot(m_battle.m_sndMenuClick);
        }
    }

    /// <summary>
    /// Second option: a one-off trial of the item, or the second resource amount, paid with Price2
    /// and Currency2.
    /// </summary>
    protected void OnInGamePurchasePanelBtnConfirm2Click(object sender, EventArgs e)
    {
        bool bSuccess = false;
        if (m_inGamePurchasePanel.UnlockItem != EMarketplaceItem.Unknown)
        {
            xmAnalytics.at_GameOnetimeUnlock(m_game.SharedState.MapNumber.ToString(), m_inGamePurchasePanel.UnlockItem.ToString());
            bSuccess = PurchaseItemTrial(m_inGamePurchasePanel.UnlockItem, m_inGamePurchasePanel.Currency2, m_inGamePurchasePanel.Price2);
            AfterPurchaseAction(bSuccess);

            if (bSuccess)
            {
                m_battle.Game.MainServerCommunications.SendIngameTransactionMessage("Game", "Trial", m_inGamePurchasePanel.UnlockItem.ToString(), "-", -m_inGamePurchasePanel.Price2, m_inGamePurchasePanel.Currency2.ToString());
                OnInGamePurchasePanelCloseButtonClick(this, null);
            }
        }
        else
        {
            if (m_inGamePurchasePanel.PurchasedResource == EBattleResource.OrderFood || m_inGamePurchasePanel.PurchasedResource == EBattleResource.ChaosFood)
            {
                xmAnalytics.at_ClicUIBtn("ui_ofood_26");
            }

            if (m_inGamePurchasePanel.PurchasedResource == EBattleResource.Faith)
            {
                xmAnalytics.at_ClicUIBtn("ui_faith_27");
            }
            // at_InGamePurchaseWithCoins
            xmAnalytics.at_InGamePurchaseWithCoins(m_game.SharedState.Side.ToString(), m_inGamePurchasePanel.PurchasedResource.ToString());
            bSuccess = PurchaseResource(m_inGamePurchasePanel.PurchasedResource, m_inGamePurchasePanel.PurchaseAmmount2, m_inGamePurchasePanel.Currency2, m_inGamePurchasePanel.Price2);
            AfterPurchaseAction (bSuccess);
            if (bSuccess)
            {
                m_battle.Game.MainServerCommunications.SendIngameTransactionMessage("Game", "Purchase", m_inGamePurchasePanel.PurchasedResource.ToString(), m_inGamePurchasePanel.PurchaseAmmount2.ToString(), -m_inGamePurchasePanel.Price2, m_inGamePurchasePanel.Currency2.ToString());
                OnInGamePurchasePanelCloseButtonClick(this, null);
            }
        }
        if (!bSuccess)
        {
            m_game.SoundPlayer.PlayOneShot(m_battle.m_sndMenuClick);
        }
    }

    /// <summary>
    /// On success it closes the panel first. If queued purchase states are ready it flags them to
    /// execute; otherwise it plays the unlock sound.
    /// </summary>
    protected void AfterPurchaseAction(bool bSuccess)
    {
        if (bSuccess)
        {
            OnInGamePurchasePanelCloseButtonClick(this, null);
            if (m_battle.BattleInput.InGamePurchaseStates.HasStatesReady)
            {
                m_battle.BattleInput.InGamePurchaseStates.MakePurchases = true;
            }
            else
            {
                m_battle.Game.SoundPlayer.PlayOneShot(m_battle.m_sndUnlockItem);
            }
        }
    }
	
	/// <summary>
	/// Builds on the trial purchase, then also marks the item's persistent ItemData available. It
	/// looks up the panel's UnlockItem, which is the value its only caller passes as eItem.
	/// </summary>
	protected bool PurchaseItemUnlock(EMarketplaceItem eItem, ECurrency eCurrency, int nPrice)
	{
		if(PurchaseItemTrial(eItem, eCurrency, nPrice))
		{
			ItemData itemData = m_battle.Game.SharedState.ItemManager.GetItemData(m_inGamePurchasePanel.UnlockItem);
			itemData.Available = true;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Checks funds, deducts the price, enables the item in the marketplace and refreshes warrior
	/// availability. On a shortage nothing is charged: the matching out-of-currency box opens and
	/// false is returned.
	/// </summary>
	protected bool PurchaseItemTrial(EMarketplaceItem eItem, ECurrency eCurrency, int nPrice)
	{
		if (m_inGamePurchasePanel.HasEnoughCurrency(eCurrency, nPrice))
		{
			if (eCurrency == ECurrency.Gold)
			{
				m_battle.Game.SharedState.PlayerGold.Dec(nPrice);
				Wrappers.CallFn_onSpendingGameCurrency(nPrice, false);
			}
			else
			{
				m_battle.Game.SharedState.PlayerDiamonds.Dec(nPrice);
				Wrappers.CallFn_onSpendingGameCurrency(nPrice, false);
			}
			EnableItem(eItem);
			UpdateWarriorAvailability();
			return true;
		}

		if (eCurrency == ECurrency.Gold)
		{
			m_panelManager.ShowPanel(m_messageBoxOutOfGold);
		}
		else
		{
			m_panelManager.ShowPanel(m_messageBoxOutOfDiamonds);
		}
		return false;
	}

	/// <summary>
	/// Adds the amount to the battle resource indexed by the enum's int value, then deducts the
	/// price. On a shortage the out-of-currency box opens and nothing changes.
	/// </summary>
	protected bool PurchaseResource(EBattleResource eResource, int nAmmount, ECurrency eCurrency, int nPrice)
	{
		if (m_inGamePurchasePanel.HasEnoughCurrency(eCurrency, nPrice))
		{
			m_currentResources.AllBattleResources[(int)eResource].Inc(nAmmount);
			if (eCurrency == ECurrency.Gold)
			{
				m_battle.Game.SharedState.PlayerGold.Dec(nPrice);
				Wrappers.CallFn_onSpendingGameCurrency(nPrice, false);
			}
			else
			{
				m_battle.Game.SharedState.PlayerDiamonds.Dec(nPrice);
				Wrappers.CallFn_onSpendingGameCurrency(nPrice, false);
			}
			return true;
		}

		if (eCurrency == ECurrency.Gold)
		{
			m_panelManager.ShowPanel(m_messageBoxOutOfGold);
		}
		else
		{
			m_panelManager.ShowPanel(m_messageBoxOutOfDiamonds);
		}
		return false;
	}

	/// <summary>
	/// Marks every marketplace item of this type available, then records the type in
	/// AvailableItemTypes, which CanAquireWarrior checks.
	/// </summary>
	protected void EnableItem(EMarketplaceItem eItem)
	{
		foreach (MarketplaceItem item in m_marketplace.AllItems)
		{
			if (item.Item == eItem)
			{
				item.Available = true;
				item.UpdateItemAvailability();
			}
		}
		m_marketplace.AvailableItemTypes.Add(eItem);
	}

	/// <summary>
	/// Freezes the battle and starts capture. It arms the flash at full alpha with a one-frame hold
	/// and disables the button until the choice box closes.
	/// </summary>
	protected void OnScreenshotClick(object sender, EventArgs e)
	{
		m_relatedButtons.Reset();
		m_battle.FreezeGame();
		m_battleScreenshot.StartScreenshotCapturing();
		m_bIgnoreFirstFlashUpdate = true;
		m_rectScreenshotFlash.Alpha = 1;
		m_bUpdateFlash = true;
		m_btnScreenshot.Active = false;
	}

	protected void OnScreenshotToFileButtonClick(object sender, EventArgs e)
	{
		m_bSaveScreenshotToFile = true;
		m_bSaveScreenshotToFacebook = false;
		CloseScreenshotBoxButtonAction(this, null);
	}

	/// <summary>
	/// If publishing is not possible it swaps the choice box for the login panel and returns
	/// without closing. OnFacebookConnected later completes the choice.
	/// </summary>
	protected void OnScreenshotToFacebookButtonClick(object sender, EventArgs e)
	{
		if (m_battle.Game.MainServerCommunications.CanPublishOnFacebook())
		{
			m_bSaveScreenshotToFile = false;
			m_bSaveScreenshotToFacebook = true;
		}
		else
		{
			m_loginPanel.Visible = true;
			m_choiceBoxScreenshot.Visible = false;
			return;
		}
		CloseScreenshotBoxButtonAction(this, null);
	}

	/// <summary>
	/// Resumes the battle that UpdateFlash left paused and re-enables the screenshot button.
	/// </summary>
	protected void CloseScreenshotBoxButtonAction(object sender, EventArgs e)
	{
		m_choiceBoxScreenshot.Visible = false;
		m_battle.ResumeGame();
		m_relatedButtons.Reset();
		m_btnScreenshot.Active = true;
	}

	protected void OnToggleCombat(object sender, EventArgs e)
	{
		m_battle.ToggleCombat();
		m_relatedButtons.Reset();
	}

	protected void OnDoneShowingLoadingEvent(object sender, EventArgs e)
	{
		m_relatedButtons.Reset();
		m_relatedButtons.Reset();
	}

	/// <summary>
	/// In multiplayer it first toggles pause, which also shows the surrender box. It then hides the
	/// pause panel and shows the surrender box in every mode.
	/// </summary>
	protected void SurrenderButtonAction(object sender, EventArgs e)
	{
		if (m_game.SharedState.GameType == EGameType.Multiplayer || m_game.SharedState.m_eTry == ETryMultiplayer.ETryMultiplayer)
		{
			TogglePauseButtonAction(sender, e);
		}
		xmAnalytics.at_LevelRestart(m_game.SharedState.MapNumber.ToString(), "1");
		m_pauseMissionsPanel.Visible = false;
		m_messageBoxSurrender.Visible = true;
	}

	/// <summary>
	/// Multiplayer resumes play directly; other modes return to the pause panel the surrender box
	/// replaced.
	/// </summary>
	protected void CloseSurrenderBoxButtonAction(object sender, EventArgs e)
	{
		Debug.Log("CloseSurrenderBoxButtonAction");
		if (m_battle.Multiplayer || m_game.SharedState.m_eTry == ETryMultiplayer.ETryMultiplayer)
		{
			m_battle.ResumeGame();
		}
		else
		{
			m_pauseMissionsPanel.Visible = true;
		}
		m_messageBoxSurrender.Visible = false;
	}

	/// <summary>
	/// Before hiding, it moves the box's hidden position −480·FixY in y from its visible position,
	/// which changes where the box slides to.
	/// </summary>
	protected void QuitButtonAction(object sender, EventArgs e)
	{
		m_battle.QuitGameplay();
		m_messageBoxSurrender.HiddenPanelPos = m_messageBoxSurrender.VisiblePanelPos + new FixedVector2(0, -480 * Stage.FixY);
		m_messageBoxSurrender.Visible = false;
	}

	/// <summary>
	/// Priority order: the tutorial toggles its skip message. During an intro the game pauses only
	/// once both dialogs are fully hidden. Multiplayer toggles pause with the surrender box.
	/// Otherwise the first open dialog in a fixed order is closed, and only when none is open does
	/// the game pause.
	/// </summary>
	public void TogglePauseButton()
	{
		if (m_battle.IsTutorialEnabled())
		{
			m_battle.Tutorial.ToggleSkipMessage();
			return;
		}

		if (m_battle.HasBattleIntro && !PauseMissionsPanel.Visible && !MessageBoxSurrender.Visible)
		{
			if (PauseMissionsPanel.VisibilityPhase.IsAtMin() && MessageBoxSurrender.VisibilityPhase.IsAtMin())
			{
				m_battle.BattleIntro.HideIntro();
				ClickPauseButton();
				m_inGamePurchasePanel.Visible = false;
			}
			return;
		}

		if (m_battle.Multiplayer)
		{
			if (m_battle.GameState == EGameState.Playing)
			{
				m_battle.PauseGame();
				m_messageBoxSurrender.Visible = true;
			}
			else
			{
				m_battle.ResumeGame();
				m_messageBoxSurrender.Visible = false;
			}
		}
		else if (PauseMissionsPanel.Visible)
		{
			ClickResumeButton();
		}
		else if (MessageBoxSurrender.Visible)
		{
			CloseSurrenderBoxButtonAction(this, null);
		}
		else if (ChoiceBoxScreenshot.Visible)
		{
			CloseScreenshotBoxButtonAction(this, null);
		}
		else if (m_inGamePurchasePanel.Visible)
		{
			OnInGamePurchasePanelCloseButtonClick(this, null);
		}
		else if (m_panelManager.CurrentPanel != null && m_panelManager.CurrentPanel.Visible)
		{
			OnPanelCloseButtonClick(this, null);
		}
		else if (m_loginPanel != null && m_loginPanel.Visible)
		{
			OnLoginPanelCloseButtonClick(this, null);
		}
		else
		{
			ClickPauseButton();
		}
	}

	/// <summary>
	/// Polled every Update. It skips tutorials, intros, end game, and any time the reward box is
	/// already current. It pauses and clears the gates only if the battle was running, which lets
	/// OnRewardButtonClick detect that it should resume.
	/// </summary>
	protected void CheckForRewards()
	{
		bool bIntroOrTutorial = m_battle.IsTutorialEnabled() || m_battle.HasBattleIntro;
		if (!bIntroOrTutorial && m_panelManager.CurrentPanel != m_messageReward && m_battle.GameState != EGameState.EndGame)
		{
			IngameResourcesIncome income = m_battle.Game.GetIngameResourcesIncome();
			if (income != null)
			{
				if (m_battle.GameState != EGameState.Paused && m_battle.GameState != EGameState.Frozen)
				{
					m_battle.PauseGame();
					m_bTopGuiCanBeVisible = false;
					m_bMarketplaceCanBeVisible = false;
					m_bScreenshotBtnCanBeVisible = false;
				}
				m_messageReward.Setup(income);
				m_panelManager.ShowPanel(m_messageReward);
			}
		}
	}

	/// <summary>
	/// Ignored when already paused or in a tutorial. At EndGame it pauses without showing the pause
	/// panel.
	/// </summary>
	protected void ClickPauseButton()
	{
		if (!m_battle.IsGamePaused() && !m_battle.IsTutorialEnabled())
		{
			m_game.SoundPlayer.PlayOneShot(m_sndMenuClick);
			m_battle.PauseGame();
			if (m_battle.GameState != EGameState.EndGame)
			{
				PauseMissionsPanel.Visible = true;
			}
		}
	}

	protected void ClickResumeButton()
	{
		if (m_battle.IsGamePaused())
		{
			m_game.SoundPlayer.PlayOneShot(m_sndMenuClick);
			ResumeButtonAction(this, null);
		}
	}

	/// <summary>
	/// Only acts when the battle reports being paused.
	/// </summary>
	protected void ResumeButtonAction(object sender, EventArgs e)
	{
		if (m_battle.IsGamePaused())
		{
			m_battle.ResumeGame();
			m_pauseMissionsPanel.Visible = false;
		}
	}

	protected void TogglePauseButtonAction(object sender, EventArgs e)
	{
		Debug.Log("TogglePauseButtonAction");
		m_relatedButtons.Reset();
		TogglePauseButton();
	}

	protected FixedVector2 GetChaosRes1TextPos()
	{
		return m_resourcesPanel.CenterPos + new FixedVector2(30 * Stage.FixNoStretch, 5 * Stage.FixNoStretch);
	}

	/// <summary>
	/// Offset left of the resources panel centre; Setup uses this for the Chaos divine text's
	/// initial position.
	/// </summary>
	protected FixedVector2 GetChaosDivineResTextPos()
	{
		return m_resourcesPanel.CenterPos + new FixedVector2(-90 * Stage.FixNoStretch, 5 * Stage.FixNoStretch);
	}

	/// <summary>
	/// Every element is anchored on GetChaosTopPanelPos. The warrior counts sit at 0.927, 0.67 and
	/// 0.43 of the troops panel width, 0.21 of its height above the anchor; a 300-wide panel gives
	/// x offsets 278.1, 201 and 129.
	/// </summary>
	protected void UpdateChaosGUITextPositions()
	{
		m_resource1ValueText.CenterPos = GetChaosTopPanelPos() + new FixedVector2(-165 * Stage.FixX, -20 * Stage.FixNoStretch);
		m_divineResourceValueText.CenterPos = GetChaosTopPanelPos() + new FixedVector2(-300 * Stage.FixX, -20 * Stage.FixNoStretch);

		m_WarriorWeakCountText.CenterPos = GetChaosTopPanelPos() + new FixedVector2(m_troopsPanel.Width * 0.927f, -m_troopsPanel.Height * 0.21f);
		m_WarriorAverageCountText.CenterPos = GetChaosTopPanelPos() + new FixedVector2(m_troopsPanel.Width * 0.67f, -m_troopsPanel.Height * 0.21f);
		m_WarriorStrongCountText.CenterPos = GetChaosTopPanelPos() + new FixedVector2(m_troopsPanel.Width * 0.43f, -m_troopsPanel.Height * 0.21f);

		m_spriteCombatBtn.CenterPos = GetChaosTopPanelPos() + new FixedVector2(0, 0);
		m_btnCombat.SetPositionForAllStates(m_spriteCombatBtn.CenterPos);

		m_btnSpeedup.SetPositionForAllStates(GetChaosTopPanelPos() + new FixedVector2(-380 * Stage.FixNoStretch, 25 * Stage.FixNoStretch));

		FixedVector2 missionsPos = GetChaosTopPanelPos() + new FixedVector2(-78 * Stage.FixX, -23 * Stage.FixNoStretch);
		if (m_btnMissions != null)
		{
			m_btnMissions.SetPositionForAllStates(missionsPos);
			m_btnMissions.UpdateSurface();
		}
		else
		{
			m_spriteMissionsBtn.CenterPos = missionsPos;
		}

		m_battleClock.Update(GetChaosTopPanelPos() + new FixedVector2(77f * Stage.FixX, -21 * Stage.FixNoStretch));
	}

	/// <summary>
	/// Only pulses when alpha exceeds 0.9. Sine over the fractional part of scaled time gives 0 to
	/// 1 to 0 each cycle. Alpha is pulled toward 1 − AlphaBlinkingStrength by (1 − sin), and scale
	/// grows by sin·strength. With alpha 1 and strength 0.3, alpha swings between 0.7 and 1.
	/// </summary>
	protected void UpdateStrengthIndicators(ref FixedPoint rfAlpha, ref FixedPoint rfScale)
	{
		if (rfAlpha > 0.9f)
		{
			FixedPoint fBlinkingSpeed = Global.Consts.UI.DayNightIcons.BlinkingSpeed;
			FixedPoint fAlphaStrength = Global.Consts.UI.DayNightIcons.AlphaBlinkingStrength;
			FixedPoint fScaleStrength = Global.Consts.UI.DayNightIcons.ScaleBlinkingStrength;

			FixedPoint fTime = (FixedPoint)Time.time * fBlinkingSpeed;
			FixedPoint fSin = MathFixed.Sin((fTime - MathFixed.FloorToInt(fTime)) * MathFixed.PI);

			rfAlpha = rfAlpha - (rfAlpha - (1 - fAlphaStrength)) * (1 - fSin);
			rfScale = rfScale + fSin * fScaleStrength;
		}
	}

	/// <summary>
	/// Moves the hit circle to the sprite every frame. The texture is chosen from two inputs:
	/// enabled or disabled, and whether this side is currently spawning warriors.
	/// </summary>
	protected void UpdateCombatButton(bool bShouldBeEnabled)
	{
		(m_spriteCombatBtn.ScreenArea as ScreenAreaCircle).X = m_spriteCombatBtn.CenterPos.x;
		(m_spriteCombatBtn.ScreenArea as ScreenAreaCircle).Y = m_spriteCombatBtn.CenterPos.y;

		EOrderGameplayGUIPics eTexture;
		if (bShouldBeEnabled)
		{
			if (!m_btnCombat.Active)
			{
				m_btnCombat.Active = true;
			}
			bool bSpawning = (m_battle.Game.SharedState.Side == ESide.Order) ? m_battle.SpawnOrderWarriors : m_battle.SpawnChaosWarriors;
			eTexture = bSpawning ? EOrderGameplayGUIPics.BtnWarriorsPush : EOrderGameplayGUIPics.BtnWarriors;
		}
		else
		{
			if (m_btnCombat.Active)
			{
				m_btnCombat.Active = false;
			}
			bool bSpawning = (m_battle.Game.SharedState.Side == ESide.Order) ? m_battle.SpawnOrderWarriors : m_battle.SpawnChaosWarriors;
			eTexture = bSpawning ? EOrderGameplayGUIPics.BtnWarriorsPushDisabled : EOrderGameplayGUIPics.BtnWarriorsDisabled;
		}

		m_spriteCombatBtn.Texture = m_battle.m_texAllGUIPics[(int)eTexture];
	}

	/// <summary>
	/// Order of work: derive pause, combat and zoom flags, lay out Order panels, advance the GUI,
	/// pause and overlay phases, update resources and counts, then tick the marketplace, counters
	/// and every dialog, and finally the objective panel.
	/// </summary>
	public void Update(BattleResources resourcesCurrent, BattleResources resourcesIncome, FixedPoint fDeltaTime, bool bPaused)
	{
		m_bPaused = bPaused || m_battle.GameState == EGameState.EndGame;

		bool bCombatEnabled = (m_battle.GameState == EGameState.Playing || m_battle.GameState == EGameState.Frozen) && m_battle.BattleGUI.AttackEnabled;
		// Counts as zoomed in when the camera z is below 12 and its GUI alpha multiplier is 0;
		// this hides both the top GUI and the marketplace.
		bool bCameraZoomedIn = m_battle.Game.World.ActiveCamera.Position.z < 12 && m_battle.Game.World.ActiveCamera.GUIAlphaMult == 0;

		UpdateCombatButton(bCombatEnabled);

		if (m_btnMissions != null)
		{
			// Active only while actually playing, with no intro and no tutorial.
			m_btnMissions.Active = m_battle.GameState == EGameState.Playing && !m_battle.HasBattleIntro && !m_battle.IsTutorialEnabled();
		}

		CheckForRewards();

		if (m_game.SharedState.Side == ESide.Order)
		{
			UpdateOrderTopPanel();
		}

		m_bTopGuiVisible = m_bTopGuiCanBeVisible && !m_bPaused && !bCameraZoomedIn;
		if (m_bTopGuiVisible)
		{
			if (!m_GUIPhase.IsAtMin())
			{
				FixedPoint fHideTime = (m_game.SharedState.Side == ESide.Order) ? Global.Consts.UI.GUIPanels.HideTimeOrder : Global.Consts.UI.GUIPanels.HideTimeChaos;
				m_GUIPhase.Decrement(fDeltaTime, fHideTime);
			}
		}
		else
		{
			if (!m_GUIPhase.IsAtMax())
			{
				FixedPoint fShowTime = (m_game.SharedState.Side == ESide.Order) ? Global.Consts.UI.GUIPanels.ShowTimeOrder : Global.Consts.UI.GUIPanels.ShowTimeChaos;
				m_GUIPhase.Increment(fDeltaTime, fShowTime);
			}
		}

		if (m_bPaused)
		{
			if (!m_pauseMenuPhase.IsAtMax())
			{
				FixedPoint fShowTime = (m_game.SharedState.Side == ESide.Order) ? Global.Consts.UI.Pause.ShowTimeOrder : Global.Consts.UI.Pause.ShowTimeChaos;
				m_pauseMenuPhase.Increment(fDeltaTime, fShowTime);
			}
			// While paused the overlay copies the pause phase. The panel check below can still
			// override it in the same frame.
			m_overlayPhase.Value = m_pauseMenuPhase.Value;
		}
		else
		{
			if (!m_pauseMenuPhase.IsAtMin())
			{
				FixedPoint fHideTime = (m_game.SharedState.Side == ESide.Order) ? Global.Consts.UI.Pause.HideTimeOrder : Global.Consts.UI.Pause.HideTimeChaos;
				m_pauseMenuPhase.Decrement(fDeltaTime, fHideTime);
				m_overlayPhase.Value = m_pauseMenuPhase.Value;
			}
		}

		// An open manager panel fades the overlay in using Order timing on either side. A
		// tutorial-mode purchase panel forces it full when the battle overlay is hidden. Otherwise
		// it fades out.
		if (m_panelManager.CurrentPanel != null && m_panelManager.CurrentPanel.Visible)
		{
			m_overlayPhase.Increment(fDeltaTime, Global.Consts.UI.Pause.ShowTimeOrder);
		}
		else if (m_inGamePurchasePanel.TutorialMode && !m_battle.Overlay.Visible)
		{
			m_overlayPhase.Value = 1;
		}
		else
		{
			m_overlayPhase.Decrement(fDeltaTime, Global.Consts.UI.Pause.HideTimeOrder);
		}

		if (!m_battle.IsTutorialEnabled())
		{
			m_pauseMissionsPanel.Update(fDeltaTime);
		}

		if (m_game.SharedState.Side == ESide.Chaos)
		{
			bool bCanUseRage = m_battle.CanChaosUseRage;
			if (bCanUseRage)
			{
				// Rage is rounded up to a whole number for display; food is assigned without
				// rounding.
				m_divineResourceValueText.Value = Mathf.CeilToInt((float)resourcesCurrent.GetResource(EBattleResource.Rage));
			}
			else
			{
				m_divineResourceValueText.Disable();
			}

			// Same half-screen stretching as the Order panels, recomputed every frame from the
			// sliding anchor.
			m_resourcesPanel.ResizeToScreenPixelArea(
				-0.5f,
				GetChaosTopPanelPos().y - m_resourcesPanel.Height / 2 - 0.25f,
				Stage.ScreenWidth / 2,
				GetChaosTopPanelPos().y + m_resourcesPanel.Height / 2 - 1.25f);

			m_troopsPanel.ResizeToScreenPixelArea(
				Stage.ScreenWidth / 2 + 0.5f,
				GetChaosTopPanelPos().y - m_troopsPanel.Height / 2 - 0.25f,
				Stage.ScreenWidth - 0.5f,
				GetChaosTopPanelPos().y + m_troopsPanel.Height / 2 - 1.25f);

			// Runs after the panels are resized so the texts follow this frame's anchor.
			UpdateChaosGUITextPositions();

			m_resource1ValueText.Value = resourcesCurrent.GetResource(EBattleResource.ChaosFood);

			if (m_bCanPlayerHaveWeakWarriors)
			{
				m_WarriorWeakCountText.Value = m_battle.God.GetWarriorsTotalCount(EWarrior.Goblin);
			}
			else
			{
				m_WarriorWeakCountText.Disable();
			}
			if (m_bCanPlayerHaveAverageWarriors)
			{
				m_WarriorAverageCountText.Value = m_battle.God.GetWarriorsTotalCount(EWarrior.Orc);
			}
			else
			{
				m_WarriorAverageCountText.Disable();
			}
			if (m_bCanPlayerHaveStrongWarriors)
			{
				m_WarriorStrongCountText.Value = m_battle.God.GetWarriorsTotalCount(EWarrior.Mutant);
			}
			else
			{
				m_WarriorStrongCountText.Disable();
			}
		}
		else
		{
			bool bCanUseFaith = m_battle.CanOrderUseFaith;
			if (bCanUseFaith)
			{
				m_divineResourceValueText.Value = Mathf.CeilToInt((float)resourcesCurrent.GetResource(EBattleResource.Faith));
			}
			else
			{
				m_divineResourceValueText.Disable();
			}

			m_resource1ValueText.Value = resourcesCurrent.GetResource(EBattleResource.OrderFood);

			if (m_bCanPlayerHaveWeakWarriors)
			{
				m_WarriorWeakCountText.Value = m_battle.God.GetWarriorsTotalCount(EWarrior.Mercenary);
			}
			else
			{
				m_WarriorWeakCountText.Disable();
			}
			if (m_bCanPlayerHaveAverageWarriors)
			{
				m_WarriorAverageCountText.Value = m_battle.God.GetWarriorsTotalCount(EWarrior.Knight);
			}
			else
			{
				m_WarriorAverageCountText.Disable();
			}
			if (m_bCanPlayerHaveStrongWarriors)
			{
				m_WarriorStrongCountText.Value = m_battle.God.GetWarriorsTotalCount(EWarrior.Paladin);
			}
			else
			{
				m_WarriorStrongCountText.Disable();
			}
		}

		UpdateBtnScreenshot(fDeltaTime);

		// Also hidden at EndGame, while paused, and while the camera is zoomed in.
		bool bMarketplaceVisible = m_bMarketplaceCanBeVisible && !m_bPaused && m_battle.GameState != EGameState.EndGame && !bCameraZoomedIn;
		m_marketplace.Show(bMarketplaceVisible);
		m_marketplace.Update(fDeltaTime);

		m_divineResourceValueText.Update(fDeltaTime);
		m_resource1ValueText.Update(fDeltaTime);
		m_WarriorWeakCountText.Update(fDeltaTime);
		m_WarriorAverageCountText.Update(fDeltaTime);
		m_WarriorStrongCountText.Update(fDeltaTime);
		m_inGamePurchasePanel.Update(fDeltaTime);

		// Each request stays set across frames until the capture finishes, then fires once and
		// clears.
		if (m_bSaveScreenshotToFacebook && m_battleScreenshot.HaveScreenshot())
		{
			Wrappers.CallFn_onScreenshotPostToFacebook();
			m_bSaveScreenshotToFacebook = false;
		}

		if (m_bSaveScreenshotToFile && m_battleScreenshot.HaveScreenshot())
		{
			m_battleScreenshot.WriteScreenshotToFile(m_battleScreenshot.GetScreenshotPNG());
			m_bSaveScreenshotToFile = false;
		}

		UpdateFlash(fDeltaTime);
		m_loadingToPlay.Update(fDeltaTime);
		m_messageBoxSurrender.Update(fDeltaTime);
		m_choiceBoxScreenshot.Update(fDeltaTime);

		if (m_superOfferPanel != null)
		{
			m_superOfferPanel.Update(fDeltaTime);
		}

		// Once the expiry has passed, offers are disabled every frame, except while the gold or
		// diamond purchase panel is current, so an open panel keeps its offers.
		if (m_timeTillTrippleOfferIsValid < DateTime.Now && m_panelManager.CurrentPanel != m_diamondsPurchasePanel && m_panelManager.CurrentPanel != m_goldPurchasePanel)
		{
			m_goldPurchasePanel.DisableTrippleOffers();
			m_diamondsPurchasePanel.DisableTrippleOffers();
			m_inGamePurchasePanel.InGameCurrencyBoxes.DisableTrippleOffers();
		}

		m_goldPurchasePanel.Update(fDeltaTime);
		m_diamondsPurchasePanel.Update(fDeltaTime);
		m_messageBoxOutOfDiamonds.Update(fDeltaTime);
		m_messageBoxOutOfGold.Update(fDeltaTime);
		m_messageReward.Update(fDeltaTime);
		m_loginPanel.Update(fDeltaTime);

		// Runs last, so the objective panel is positioned from this frame's phase after all other
		// updates.
		UpdateObjectivePanel(fDeltaTime);
	}
}
