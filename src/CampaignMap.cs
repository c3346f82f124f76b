/*
 * Runs the campaign map scene. SetupWorld builds the panels, buttons, hint bubbles and fade layer
 * from per-side element sets, wires their click events to the handlers here, and then starts a
 * fade-in. UpdateWorld runs each frame: it advances those objects, checks for rewards, daily
 * bonuses and offers, and shows or hides the hints. Starting a game, changing sides or replaying
 * the tutorial stores a pending action in m_eOnFadeFinishAction and starts a fade-out with a
 * loading screen; OnFadeFinished reads that action, writes the shared state and loads the next
 * level. A one-off guided shop prompt starts from Awake, advances on shop events and animates in
 * Unity's Update, sharing static lock flags with the click handlers, while OnGUI draws the
 * password field and the info windows.
 */
using System.Collections;
using UnityEngine;
using Prime31;
using System;
using System.Collections.Generic;
using System.IO;
using Consts = Global.Consts;

/// <summary>
/// Stage subclass. UpdateWorld uses the panels built in SetupWorld without null checks, so
/// SetupWorld must run before it.
/// </summary>
public class CampaignMap : Stage
{
    /// <summary>
    /// Entries are cast to int and used as sprite and panel depths. Their order sets their numbers,
    /// so inserting an entry changes every later depth, including D19_Fade, D20_AboveFade and
    /// D21_Topmost used by the fade and loading screen.
    /// </summary>
    public enum EDepth
    {
		D00_Default,
		D01_BattleMap,			D01_BattleMapStuff1,	D01_BattleMapStuff2,	D01_BattleMapStuff3,	D01_BattleMapStuff4,	D01_BattleMapStuff5,	D01_BattleMapStuff6,	D01_BattleMapStuff7,
		D02_CampaignMapButtons,	D02_CampaignMapButtons1,	D02_CampaignMapButtons2,
		D11_ShopPanel,			D11_ShopStuff1,			D11_ShopStuff2,			D11_ShopStuff3,
		D12_CurrencyPanel,		D12_CurrencyStuff1,		D12_CurrencyStuff2,		D12_CurrencyStuff3,
		D13_MissionPanel,		D13_MissionStuff1,		D13_MissionStuff2,		D13_MissionStuff3,
		D14_PowerupsPanel,		D14_PowerupsStuff1,		D14_PowerupsStuff2,		D14_PowerupsStuff3,		D14_PowerupsStuff4,		D14_PowerupsStuff5,		D14_PowerupsStuff6,		D14_PowerupsStuff7,
		D15_PurchasePanel,		D15_PurchaseStuff1,		D15_PurchaseStuff2,		D15_PurchaseStuff3,
		D17_MessageBox,
		D19_Fade,
		D20_AboveFade,
		D21_Topmost,
		MAX
    }

    /// <summary>
    /// Action that OnFadeFinished performs when a fade ends; each start path sets it just before
    /// fading out.
    /// </summary>
    protected enum EOnFadeFinishAction
    {
        Nothing,
        Singleplayer,
        Multiplayer,
        Tutorial,
        ChangeSides
    }

    /// <summary>
    /// Holds the current panel and any hidden ones. The handlers open and close overlays through
    /// it, and UpdateWorld reads its state to decide when to restore the map.
    /// </summary>
    protected PanelManager m_panelManager = new PanelManager();

	protected BattleMap m_battleMap;

    /// <summary>
    /// Stays Nothing during the first fade-in and while quitting, so those fades end without
    /// loading a level.
    /// </summary>
    protected CampaignMap.EOnFadeFinishAction m_eOnFadeFinishAction = CampaignMap.EOnFadeFinishAction.Nothing;
	/// <summary>
	/// Hint bubbles. The difficulty hint and the four powerup hints are created only on the Order
	/// side, and the difficulty hint also needs fewer than five won Order maps, so UpdateWorld
	/// null-checks them.
	/// </summary>
	protected TapHereMessage m_tapDifficultyMessage;
    protected TapHereMessage m_tapToShopMessage;
    protected TapHereMessage m_tapRepairMessage;
    protected TapHereMessage m_tapNormalStartMessage;
    protected TapHereMessage m_tapBetterStartMessage;
    protected TapHereMessage m_tapBestStartMessage;
	
    /// <summary>
    /// Textures assigned in the scene; SetupFastTextures prepares them before SetupWorld builds
    /// anything from them.
    /// </summary>
    public FastTexture m_texPureWhite;
	public FastTexture m_texBtnChangeSide;
    public FastTexture m_texBtnFirstPay;
	public FastTexture m_texBattleMap;
    public FastTexture m_texLoadingOrder;
    public FastTexture m_texLoadingChaos;
	public FastTexture m_texBattleTowersLogo;
	public FastTexture m_texBtnOptions;
	public FastTexture m_texBtnAboutCompany;
	public FastTexture m_texBtnMoreGames;

	public FastTexture m_texBtnAchievements;
    public FastTexture m_texOptionsPic;
	public FastTexture m_texOptionsCheckbox;
	public FastTexture m_texOptionsCheck;
	public FastTexture m_texNone;
    public FastTexture m_texMentorPic;
	public FastTexture m_texBtnMentor;
	public FastTexture m_texBtnMultiplayer;
	
	/// <summary>
	/// SetupWorld reads index 12 for every hint bubble, so the array needs at least 13 entries; the
	/// whole array is also passed to BattleMap.
	/// </summary>
	public FastTexture[] m_texBattleMarkerPics;
	
	public AudioClip m_sndMenuClick;
	public AudioClip m_sndPlayGame;
	public AudioClip m_musicPause;
    public AudioClip m_musicCampaign;
	public AudioClip m_sndContextHelpPopup;
	
	public Sprite2D m_spriteBattleTowersLogo;
	
	/// <summary>
	/// On screens at least 1200 pixels wide, SetupWorld replaces the text font with the title font.
	/// Both fonts style the immediate-mode info window in OnGUI and DoMyWindow.
	/// </summary>
	public Font m_fontSystemText;
	public Font m_fontSystemTitle;
	
	protected OneTimeOfferTimer m_oneTimeOfferTimer;
	protected CampaignMapButtons m_campaignMapButtons;
	
	/// <summary>
	/// Full-screen fade at D19_Fade. Its FinishedEvent drives OnFadeFinished, and its IsDone gates
	/// the reward and offer checks.
	/// </summary>
	protected Fade m_fade;
	
	/// <summary>
	/// Stays null until a fade-out with a loading screen starts; after that, UpdateWorld sets its
	/// alpha and Update animates its dots.
	/// </summary>
	protected Text m_textLoading;
	
	protected CampaignMapMissionsPanel m_missionsPanel;
	protected DailyRewardPanel m_dailyRewardPanel;
	protected DailyRewardPanelElements m_dailyRewardPanelElements;
	protected AchievementsElements m_achievementsElements;
	protected OneTimeOfferPanel m_oneTimeOfferPanel;
	protected OptionsPanel m_optionsPanel;
	protected AboutCompanyPanel m_AboutCompanyPanel;
    protected FirstPayPanel m_firstPayPanel;
    protected Helper m_Helper;

    /// <summary>
    /// Long-press tracking for UpdateHelper: where the current press began and how long it has been
    /// held. A time of zero means no press is in progress.
    /// </summary>
    protected FixedVector2 m_vStylusDownPos = UnityEngine.Vector2.zero;
    protected FixedPoint m_fStylusDownTime = 0f;
	
	protected MissionsPanelElements m_missionsElements;
	protected CommonElements m_commonElements;
	protected TutorialElements m_tutorialElements;
	protected CommonElements m_otherSideCommonElements;
    protected LoginPanelElements m_loginPanelElements;
    public FirstPayElements m_firstPayElements;
	protected SharedPanels m_sharedPanels;
	protected AchievementsPanel m_achievementsPanel;
	protected AchievementsPanel m_achievementsPanelLeft;
	protected AchievementsPanel m_achievementsPanelRight;
	protected MessageBox m_messageConfirmToReplayTutorial;
	protected MessageBox m_messageNewVersionIsAvailable;
	protected SystemInfoWindow m_systemInfoPrivacyPolicy;
	protected SystemInfoWindow m_systemInfoTermsOfService;
	protected ChoiceBox m_dialogConfirmQuit;
	protected SelectSide m_selectSides; 
	protected WWW m_wwwAppIcon;
	public Game m_Game;
	
	
	protected FixedPoint m_fZoom = 1f;
	public FixedPoint Zoom { get { return m_fZoom; } set { m_fZoom = value; } }
	/// <summary>
	/// Zoom is switched off by OnShowPanel and back on by OnHidePanel.
	/// </summary>
	protected bool m_bZoomEnabled = true;
	public bool ZoomEnabled { get { return m_bZoomEnabled; } set { m_bZoomEnabled = value; } }
	/// <summary>
	/// Stays -1 until OnBattleButtonClick picks a battle. LoadSingleplayerLevel uses it for the map
	/// number and level name; LoadMultiplayerLevel overwrites it with 1.
	/// </summary>
	protected int m_nSelectedBattle = -1;
	/// <summary>
	/// Cleared when a multiplayer fade starts, so OnHidePanel stops restoring the map buttons and
	/// undimming the map while the scene is leaving.
	/// </summary>
	protected bool m_bAllowMapButtons = true;
	/// <summary>
	/// Makes CheckForNewOneTimeOfferStart run once per scene, on the first frame after the fade is
	/// done.
	/// </summary>
	private bool m_bCheckForOneTimeOfferStart = true;
	
	/// <summary>
	/// The backing delegates are static, so subscribers stay attached across CampaignMap instances
	/// and level loads until they remove themselves.
	/// </summary>
	private static EventHandler m_OnFirstPayEventHandle = null;

    public static event EventHandler OnFirstPayEventHandle
    {
        add
        {
            m_OnFirstPayEventHandle += value;
        }
        remove
        {
            m_OnFirstPayEventHandle -= value;
        }
    }
    	
	private static EventHandler m_onFirstRuquestEventHandle = null;
    public static event EventHandler OnFirstRequestEventHandle
    {
        add
        {
            m_onFirstRuquestEventHandle += value;
        }
        remove
        {
            m_onFirstRuquestEventHandle -= value;
        }
    }
	
    /// <summary>
    /// Calls the subscribers with this map as sender and null EventArgs; with no subscribers it
    /// does nothing. OnFirstPayBtnClick raises it only for the iOS purchase style.
    /// </summary>
    public void RaiseFirstPayEventHandle()
    {
        if(m_OnFirstPayEventHandle!=null)
        {
            EventArgs ea = null;
            m_OnFirstPayEventHandle(this, ea);
        }
    }
    /// <summary>
    /// Same pattern as RaiseFirstPayEventHandle, for the first-request event.
    /// </summary>
    public void RaiseFirstRequestEventHandle()
    {
        if (m_onFirstRuquestEventHandle != null)
        {
            EventArgs ea = null;
            m_onFirstRuquestEventHandle(this, ea);
        }
    }

	public BattleMap BattleMap { get { return m_battleMap; } }
    public Helper Helper { get { return m_Helper; } }
	public CommonElements CommonElements { get { return m_commonElements; } }
	public TutorialElements TutorialElements { get { return m_tutorialElements; } }
	public CommonElements OtherSideCommonElements { get { return m_otherSideCommonElements; } }
	public SharedPanels SharedPanels { get { return m_sharedPanels; } }
	public AchievementsPanel AchievementsPanel { get { return m_achievementsPanel; } }
	public AchievementsPanel AchievementsPanelLeft { get { return m_achievementsPanelLeft; } }
	public AchievementsPanel AchievementsPanelRight { get { return m_achievementsPanelRight; } }
	public SelectSide SelectSides { get { return m_selectSides; } set { m_selectSides = value; } }
	
	/// <summary>
	/// Scroll offset of the immediate-mode info text. It is reset to zero whenever neither info
	/// window is visible, so each window opens scrolled to the top.
	/// </summary>
	protected Vector2 m_vTextAreaScrollPosition = UnityEngine.Vector2.zero;
	/// <summary>
	/// Loading-dots state for Update: the time of the last change, and a counter that runs 1, 2, 3
	/// and then back to 0.
	/// </summary>
	protected FixedPoint m_currentTime = 0;
    protected FixedPoint m_TextAnimationNum = 0;
	
	#region Variables for Tutorial panel
	/// <summary>
	/// Layout groups chosen in OpenPromptPanel from the exact screen size; the guided prompt uses
	/// fixed positions for each group.
	/// </summary>
	public enum SCREENSTYLE
	{
		SCREEN_640_960,
		SCREEN_640_1136,
		SCREEN_768_1024
	}
	
	protected SCREENSTYLE m_screenStyle = SCREENSTYLE.SCREEN_640_1136;
    /// <summary>
    /// Static flags. While the guided shop prompt runs, m_lockOtherEvent makes most map click
    /// handlers here return early. m_lockScrollEvent is set with it and cleared once a purchase
    /// event arrives.
    /// </summary>
    public static bool m_offOnShowPanel = false;
    public static bool m_lockOtherEvent = false;
    public static bool m_lockScrollEvent = false;

	/// <summary>
	/// Objects of the guided shop prompt, created by OpenPromptPanel: three darkening masks for
	/// successive steps, the pulsing hand picture, two scroll arrows, a text box and four captions.
	/// They stay null unless the prompt has started.
	/// </summary>
	protected Sprite2D m_backGroundPic;
	protected InfoText m_infoPrompUp1;
	protected InfoText m_infoPrompUp2;
	protected InfoText m_infoPrompUp3;
	protected InfoText m_infoPrompUp4;
	protected Sprite2D m_infoPrompUpPic;
	protected Sprite2D m_mask1;
	protected Sprite2D m_infoPic;
	protected Sprite2D m_mask2;
	protected Sprite2D m_mask3;
	protected Sprite2D m_leftBtn;
	protected Sprite2D m_rightBtn;
	protected Sprite2D m_rightPic;
	protected bool m_moveUp;
	
	/// <summary>
	/// Fade-in flags for each mask, advanced in Update. Because they are static, they also stop
	/// OpenPromptPanel from rebuilding step one or step two objects when that step is already
	/// running.
	/// </summary>
	public static bool m_maskAnimation1 = false;
	public static bool m_maskAnimation2 = false;
	public static bool m_maskAnimation3 = false;
	public static bool m_openArea = false;
	protected enum SCALECHANGE
	{
		TOSMALL,
		TOLARGE
	};
	/// <summary>
	/// m_scaleState drives the hand's pulse and m_scrollBtnState the arrows' pulse in Update.
	/// </summary>
	protected SCALECHANGE m_scaleState = SCALECHANGE.TOLARGE;
	protected SCALECHANGE m_scrollBtnState = SCALECHANGE.TOLARGE;
	protected SCALECHANGE m_scaleState1 = SCALECHANGE.TOLARGE;
	protected SCALECHANGE m_scaleState2 = SCALECHANGE.TOLARGE;
	protected SCALECHANGE m_scaleState3 = SCALECHANGE.TOLARGE;
	protected SCALECHANGE m_scaleState4 = SCALECHANGE.TOLARGE;
	#endregion
	
	/// <summary>
	/// Called from SetupWorld. If a battle start type is still recorded when the map loads, the
	/// diamonds paid for a Better or Best start and any gold spent on powerups are credited back.
	/// Each refund is logged as a transaction, and the records are reset so a second entry refunds
	/// nothing. Any other recorded type returns only the powerup gold.
	/// </summary>
	void CheckIfRefundNeeded()
	{		
		if (Game.SharedState.BattleStartType != EBattleStartType.Unknown)
		{
			switch (Game.SharedState.BattleStartType)
			{
				case EBattleStartType.Better:
					Game.SharedState.PlayerDiamonds.Inc(Consts.Battle.StartBonuses.Better.PriceDiamonds);
                    Game.MainServerCommunications.SendIngameTransactionMessage("Powerups", "Refund", "Better", "-", Consts.Battle.StartBonuses.Better.PriceDiamonds, "Diamonds");
					break;
				case EBattleStartType.Best:
					Game.SharedState.PlayerDiamonds.Inc(Consts.Battle.StartBonuses.Best.PriceDiamonds);
                    Game.MainServerCommunications.SendIngameTransactionMessage("Powerups", "Refund", "Best", "-", Consts.Battle.StartBonuses.Best.PriceDiamonds, "Diamonds");
					break;
			}
			
			if(Game.SharedState.GoldSpentOnPowerups > 0)
			{
				Game.SharedState.PlayerGold.Inc(Game.SharedState.GoldSpentOnPowerups);
                Game.MainServerCommunications.SendIngameTransactionMessage("Powerups", "Refund", "Spells", "-", Game.SharedState.GoldSpentOnPowerups, "Gold");
				// Zeroed after crediting so the gold is not returned twice.
				Game.SharedState.GoldSpentOnPowerups = 0;
			}
			
			Game.SharedState.BattleStartType = EBattleStartType.Unknown;
		}
	}
		
    /// <summary>
    /// Prepares every scene-assigned texture with a scale factor before any sprite or panel uses
    /// it, which is why SetupWorld calls this first. The multiplayer button texture is optional and
    /// null-checked.
    /// </summary>
    public void SetupFastTextures()
    {
		FastTexture.SetupFastTextures(m_texBattleMarkerPics, 0.66667f);
		
		m_texBtnChangeSide.Setup(0.66667f);

        // Once the FirstPayBtn preference is 1, the first-pay button texture gets 0 instead of the
        // shared factor. OnCloseFirstPayPanel and OnBuyFirstPay branch on the same preference.
        if (PlayerPrefs.GetInt("FirstPayBtn") == 1)
        {
            m_texBtnFirstPay.Setup(0);
        }
        else
        {
            m_texBtnFirstPay.Setup(0.66667f);	
        }

        m_texBtnAboutCompany.Setup(0.66667f);
        m_texBtnMoreGames.Setup(0.66667f);
        m_texBtnOptions.Setup(0.66667f);
        
		m_texBtnAchievements.Setup(0.66667f);
		
        m_texLoadingChaos.Setup(1.0f);
        m_texLoadingOrder.Setup(1.0f);
        m_texOptionsCheck.Setup(0.66667f);
		m_texOptionsCheckbox.Setup(0.66667f);
        m_texMentorPic.Setup(0.66667f);
		m_texBtnMentor.Setup(0.66667f);
		if (m_texBtnMultiplayer != null) m_texBtnMultiplayer.Setup(0.66667f);
        m_texOptionsPic.Setup(0.66667f);
        m_texPureWhite.Setup(1.0f);

        m_texBattleMap.Setup(1.0f);

		m_texBattleTowersLogo.Setup(0.71289f);
    }
	
	/// <summary>
	/// True when the loaded scene's name starts with Tutorial, such as the TutorialOrderMap that
	/// LoadTutorialLevel loads.
	/// </summary>
	public bool IsTutorialEnabled()
	{
		return Application.loadedLevelName.StartsWith("Tutorial");
	}
	
	/// <summary>
	/// Builds the scene in a fixed order: textures, font choice, refund, music, per-side element
	/// sets, shared panels, map buttons, the other panels, battle map, helper, fade, offer timer,
	/// and then the fade-in. Later steps read earlier results; nearly every panel takes
	/// m_commonElements, and most close buttons route to m_sharedPanels. Reordering the steps can
	/// therefore leave null references.
	/// </summary>
	public override void SetupWorld(World world)
	{
		base.SetupWorld(world);
        SetupFastTextures();	
		
		// Wide screens, 1200 pixels or more, also use the title font for the info window's body
		// text.
		if (Stage.ScreenWidth >= 1200)
		{
			m_fontSystemText = m_fontSystemTitle;
		}
		
		CheckIfRefundNeeded();
		
		ItemDataManager.ms_ePlayersSide = Game.SharedState.Side;
		
        // Only switches and restarts the music when another clip is loaded, so campaign music
        // already playing carries on uninterrupted.
        if (Game.MusicPlayer.clip != m_musicCampaign)
        {
            Game.MusicPlayer.clip = m_musicCampaign;
            Game.MusicPlayer.Play();
        }
  		
		//Create All variables Here
		m_missionsElements = ElementsManager.GetElements<MissionsPanelElements>("MissionsPanelElements", Game.SharedState.Side);
		ElementsManager.SetupTextures(m_missionsElements);
        // Each element set is fetched for the current side and has its textures set up before any
        // panel uses it.
        m_commonElements = ElementsManager.GetElements<CommonElements>("CommonElements", Game.SharedState.Side);
		ElementsManager.SetupTextures(m_commonElements);
		// Tutorial elements exist only on the Order side. OpenPromptPanel, which uses them, also
		// requires the Order side, so on Chaos m_tutorialElements stays null.
		if (Game.SharedState.Side == ESide.Order)
		{
			Debug.Log("Setup state");
			m_tutorialElements = ElementsManager.GetElements<TutorialElements>("TutorialElements", Game.SharedState.Side);
			ElementsManager.SetupTextures(m_tutorialElements);
		}
		// The opposing side's elements are kept so the loading screen for a side change can use
		// that side's font.
		m_otherSideCommonElements = ElementsManager.GetElements<CommonElements>("CommonElements", ItemDataManager.GetEnemySide(Game.SharedState.Side));
		ElementsManager.SetupTextures(m_otherSideCommonElements);
		m_dailyRewardPanelElements = ElementsManager.GetElements<DailyRewardPanelElements>("DailyRewardPanelElements", Game.SharedState.Side);
		ElementsManager.SetupTextures(m_dailyRewardPanelElements);
		m_achievementsElements = ElementsManager.GetElements<AchievementsElements>("AchievementsElements", Game.SharedState.Side);
		ElementsManager.SetupTextures(m_achievementsElements);

        m_loginPanelElements = ElementsManager.GetElements<LoginPanelElements>("LoginPanelElements", Game.SharedState.Side);
        ElementsManager.SetupTextures(m_loginPanelElements);

        m_firstPayElements = ElementsManager.GetElements<FirstPayElements>("FirstPayElements", Game.SharedState.Side);
        ElementsManager.SetupTextures(m_firstPayElements);

        //This will hold all the panels that don't actually need custom new Calls, but just new useage
        m_sharedPanels = new SharedPanels(this, m_commonElements, m_panelManager, m_sndMenuClick, 12);
		// OnFadeEvent starts out pointing at the singleplayer fade. The multiplayer handlers swap
		// it for OnFadeToPlayMultiplayer, and OnBattleButtonClick swaps it back.
		m_sharedPanels.OnShowPanelEvent += OnShowPanel;
		m_sharedPanels.OnShowQuitMessageEvent += OnShowQuitMessage;
		m_sharedPanels.OnFadeEvent += OnFadeToStartSingleplayer;
		m_sharedPanels.SetupSharedPanels(m_commonElements);
		//Done with the shared panels

        Game.SharedState.GameType = EGameType.Campaign;

		// The map's button strip; its multiplayer and first-pay buttons may be null, so those
		// events are wired only when the buttons exist.
		m_campaignMapButtons = new CampaignMapButtons(this, m_commonElements, m_texBtnChangeSide, m_texBtnMultiplayer, m_texBtnAboutCompany, m_texBtnMoreGames, m_texBtnOptions, m_texBtnAchievements, m_texBtnFirstPay, 9);
		m_campaignMapButtons.BtnChangeSide.OnClickEvent += OnChangeSide;
		m_campaignMapButtons.BtnChangeSide.ClickSound = m_sndMenuClick;

		if (m_campaignMapButtons.BtnMultiplayer != null)
		{
			m_campaignMapButtons.BtnMultiplayer.OnClickEvent += OnWishToStartPlayMultiplayer;
			m_campaignMapButtons.BtnMultiplayer.ClickSound = m_sndMenuClick;
		}
		m_campaignMapButtons.BtnAchievements.OnClickEvent += OnAchievementsButtonClick;
		m_campaignMapButtons.BtnAchievements.ClickSound = m_sndMenuClick;
        if (m_campaignMapButtons.BtnFirstPay != null)
        {
            m_campaignMapButtons.BtnFirstPay.OnClickEvent += OnFirstPayBtnClick;
            m_campaignMapButtons.BtnFirstPay.ClickSound = m_sndMenuClick;
        }
		
		m_campaignMapButtons.BtnOptions.OnClickEvent += OnOptionsButtonClick;
		m_campaignMapButtons.BtnOptions.ClickSound = m_sndMenuClick;
		
		m_campaignMapButtons.BtnAboutCompany.OnClickEvent += OnAboutCompanyButtonClick;
		m_campaignMapButtons.BtnAboutCompany.ClickSound = m_sndMenuClick;
		
		m_campaignMapButtons.BtnMoreGames.OnClickEvent += OnMoreGamesButtonClick;
		m_campaignMapButtons.BtnMoreGames.ClickSound = m_sndMenuClick;
		
		// The master achievements panel; the left and right panels below are linked to it as
		// neighbours.
		m_achievementsPanel = new AchievementsPanel(this, m_commonElements, m_achievementsElements, 12);
		m_achievementsPanel.BtnClose.OnClickEvent += m_sharedPanels.OnPanelCloseButtonClick;
		m_achievementsPanel.BtnClose.ClickSound = m_sndMenuClick;
		
		ShopElements shopElements = ElementsManager.GetElements<ShopElements>("ShopElements", Game.SharedState.Side);
		m_achievementsPanelLeft = new AchievementsPanel(this, m_commonElements, m_achievementsElements, 12);
		// The neighbours sit one background width plus 30·FixX to each side of the master,
		// horizontally only.
		m_achievementsPanelLeft.LockToMasterPanel(m_achievementsPanel, new FixedVector2(-m_achievementsPanel.SpritePanelBackground.Width-30*FixX, 0));
		m_achievementsPanelRight = new AchievementsPanel(this, m_commonElements, m_achievementsElements, 12);
		m_achievementsPanelRight.LockToMasterPanel(m_achievementsPanel, new FixedVector2(m_achievementsPanel.SpritePanelBackground.Width+30*FixX, 0));
		
		m_achievementsPanel.SetupAsMasterPanel(this, m_achievementsPanelLeft, m_achievementsPanelRight, shopElements.m_texShopTextures);
		// The master shows the side's current achievements group, and the neighbours show the
		// previous and next groups.
		EAchievmentGroup achievementsGroup = (Game.SharedState.Side == ESide.Order ? Game.SharedState.CurrentOrderAchievementsGroup : Game.SharedState.CurrentChaosAchievementsGroup);
		m_achievementsPanel.Resetup(achievementsGroup);
		m_achievementsPanelLeft.Resetup(Achievement.GetPrevAchievementsGroup(achievementsGroup));
		m_achievementsPanelRight.Resetup(Achievement.GetNextAchievementsGroup(achievementsGroup));
		
		
		// Confirmation shown when the Order side's first battle button is tapped; confirming
		// replays the tutorial.
		m_messageConfirmToReplayTutorial = new MessageBox(
			this,
			m_commonElements,
			360 * FixNoStretch,
			120 * FixNoStretch,
			m_commonElements.m_texBtnEmpty[3],
			m_commonElements.m_texBtnX,
			36,
			Game.SharedState.Texts.GetText("Tutorial"),
			Game.SharedState.Texts.GetText("DoYouWantToReplay"),
			Game.SharedState.Texts.GetText("Replay"));
		m_messageConfirmToReplayTutorial.BtnClose.OnClickEvent += m_sharedPanels.OnPanelCloseButtonClick;
		m_messageConfirmToReplayTutorial.BtnClose.ClickSound = m_sndMenuClick;
		m_messageConfirmToReplayTutorial.BtnConfirm.OnClickEvent += OnReplayTutorialConfirmClick;
		m_messageConfirmToReplayTutorial.BtnConfirm.ClickSound = m_sndMenuClick;
		// Position the box uses while hidden: half a screen width to the left.
		m_messageConfirmToReplayTutorial.HiddenPanelPos = new FixedVector2(-ScreenWidth / 2, 240 * FixY);
		
		// Both info windows are drawn in OnGUI. These objects supply the title, the body text and
		// the visibility phase used to choose between them.
		m_systemInfoPrivacyPolicy = new SystemInfoWindow(this,
			m_commonElements,
			Game.SharedState.Texts.GetSpecialText("PrivacyPolicyTitle"),
			Game.SharedState.Texts.GetSpecialText("PrivacyPolicyInfo"),
			36);
			
		m_systemInfoTermsOfService = new SystemInfoWindow(this,
			m_commonElements,
			Game.SharedState.Texts.GetSpecialText("TermsOfServiceTitle"),
			Game.SharedState.Texts.GetSpecialText("TermsOfServiceInfo"),
			36);

		//create new campaign missions panel
		m_missionsPanel = new CampaignMapMissionsPanel(this, m_missionsElements, m_commonElements, m_commonElements.m_texBtnX, 20);
		// BtnLeft cycles the difficulty. BtnRight accepts the mission, which leads to the powerups
		// panel or to a direct start.
		m_missionsPanel.BtnLeft.OnClickEvent += OnDifficultyButtonClick;
		m_missionsPanel.BtnRight.OnClickEvent += OnMissionAccepted;
		m_missionsPanel.BtnClose.OnClickEvent += m_sharedPanels.OnPanelCloseButtonClick;
        m_missionsPanel.RelatedButtons.DefaultClickSound = m_sndMenuClick;

        // May return null; UpdateWorld checks for that before driving the bubble.
        m_tapToShopMessage = InviteToShopFactory.CreateTapHereMessageIfNeeded(this, Game.SharedState, m_texBattleMarkerPics[12], m_commonElements.FontSmall, (int)EDepth.D14_PowerupsPanel);

		// Difficulty hint only for Order players who have not chosen a difficulty yet, with fewer
		// than five won Order maps: 4 wins shows it, 5 does not.
		if (Game.SharedState.Side == ESide.Order && Game.SharedState.ShowSelectDifficulty && Game.SharedState.WonOrderMaps < 5)
		{
			m_tapDifficultyMessage = new TapHereMessage(this, m_texBattleMarkerPics[12], m_commonElements.FontSmall, Game.SharedState.Texts.GetText("TapOnDifficulty"), (int)EDepth.D15_PurchasePanel);
            m_tapDifficultyMessage.FlipBubbleHorizontaly();
		}
        // The four powerup hints are created together. UpdateWorld tests only m_tapRepairMessage
        // and then uses the other three, so they must stay created as a group.
        if (Game.SharedState.Side == ESide.Order)
        {
            m_tapRepairMessage = new TapHereMessage(this, m_texBattleMarkerPics[12], m_commonElements.FontSmall, Game.SharedState.Texts.GetText("TapOnSpell"), (int)EDepth.D15_PurchasePanel);
            m_tapRepairMessage.FlipBubbleHorizontaly();
            
            m_tapNormalStartMessage = new TapHereMessage(this, m_texBattleMarkerPics[12], m_commonElements.FontSmall, Game.SharedState.Texts.GetText("TapNormalStart"), (int)EDepth.D15_PurchasePanel);
            m_tapNormalStartMessage.FlipBubbleHorizontaly();
            

            m_tapBetterStartMessage = new TapHereMessage(this, m_texBattleMarkerPics[12], m_commonElements.FontSmall, Game.SharedState.Texts.GetText("TapBetterStart"), (int)EDepth.D15_PurchasePanel);
            m_tapBetterStartMessage.FlipBubbleHorizontaly();
            

            m_tapBestStartMessage = new TapHereMessage(this, m_texBattleMarkerPics[12], m_commonElements.FontSmall, Game.SharedState.Texts.GetText("TapBestStart"), (int)EDepth.D15_PurchasePanel);
            m_tapBestStartMessage.FlipBubbleHorizontaly();
        }
		

		// Quit dialog: the close button is hidden with alpha 0, the first choice quits, and the
		// second closes the dialog like any panel.
		m_dialogConfirmQuit = new ChoiceBox(this, m_commonElements, 480 * FixNoStretch, 120 * FixNoStretch, m_commonElements.m_texBtnEmpty[5], m_commonElements.m_texBtnX, 36, Game.SharedState.Texts.GetText("Quitting"), Game.SharedState.Texts.GetText("DoYouReallyWantToQuit"), Game.SharedState.Texts.GetText("Yep"), Game.SharedState.Texts.GetText("Nop"));
		m_dialogConfirmQuit.BtnClose.SetAlphaForAllStates(0);
		m_dialogConfirmQuit.BtnChoice1.OnClickEvent += OnConfirmQuitButtonClick;
		m_dialogConfirmQuit.BtnChoice2.OnClickEvent += m_sharedPanels.OnPanelCloseButtonClick;
		m_dialogConfirmQuit.RelatedButtons.DefaultClickSound = m_sndMenuClick;
		m_dialogConfirmQuit.Fragile = true;

		
        // Offer panel; both its close button and its close request go to the shared close handler.
        m_oneTimeOfferPanel = new OneTimeOfferPanel(this, m_commonElements, m_sharedPanels.SharedPanelsElements, m_texMentorPic, 16);
		m_oneTimeOfferPanel.BtnClose.OnClickEvent += m_sharedPanels.OnPanelCloseButtonClick;
		m_oneTimeOfferPanel.BtnClose.ClickSound = m_sndMenuClick;

		m_oneTimeOfferPanel.BtnBuyDiamonds.ClickSound = m_sndMenuClick;
		m_oneTimeOfferPanel.PanelCloseRequested += m_sharedPanels.OnPanelCloseButtonClick;
		
		// Options and about panels share the three checkbox handlers, which read and write the
		// shared state.
		m_optionsPanel = new OptionsPanel(this, m_commonElements, m_loginPanelElements, 20);
		m_optionsPanel.BtnClose.OnClickEvent += m_sharedPanels.OnPanelCloseButtonClick;
		m_optionsPanel.BtnClose.ClickSound = m_sndMenuClick;
		m_optionsPanel.Notifications.BtnCheck.OnClickEvent += OnOptionNotificationsCheckboxClick;
		m_optionsPanel.Music.BtnCheck.OnClickEvent += OnOptionMusicCheckboxClick;
		m_optionsPanel.Sound.BtnCheck.OnClickEvent += OnOptionSoundCheckboxClick;
		
		m_AboutCompanyPanel = new AboutCompanyPanel(this, m_commonElements, m_loginPanelElements, 20);
		m_AboutCompanyPanel.BtnClose.OnClickEvent += m_sharedPanels.OnPanelCloseButtonClick;
		m_AboutCompanyPanel.BtnClose.ClickSound = m_sndMenuClick;
		m_AboutCompanyPanel.Notifications.BtnCheck.OnClickEvent += OnOptionNotificationsCheckboxClick;
		m_AboutCompanyPanel.Music.BtnCheck.OnClickEvent += OnOptionMusicCheckboxClick;
		m_AboutCompanyPanel.Sound.BtnCheck.OnClickEvent += OnOptionSoundCheckboxClick;
		
		
		m_optionsPanel.OptionButtons.DefaultClickSound = m_sndMenuClick;

        // Closing runs both the shared close handler and OnCloseFirstPayPanel, which restores the
        // first-pay map button.
        m_firstPayPanel = new FirstPayPanel(this, m_commonElements, m_firstPayElements, 20);
        m_firstPayPanel.BtnClose.OnClickEvent += m_sharedPanels.OnPanelCloseButtonClick;
        m_firstPayPanel.BtnClose.OnClickEvent += OnCloseFirstPayPanel;
        m_firstPayPanel.BtnClose.ClickSound = m_sndMenuClick;
        m_firstPayPanel.m_btnBuy.OnClickEvent += OnBuyFirstPay;

        m_firstPayPanel.FirstPayButtons.DefaultClickSound = m_sndMenuClick;
		
		// The battle map receives the currency and map button groups along with its own. Its
		// BattleButtons clicks start the battle selection.
		m_battleMap = new BattleMap(this, m_sharedPanels.CurrencyBoxes.RelatedButtons, m_campaignMapButtons.RelatedButtons, m_commonElements.FontSmall, m_sndMenuClick, m_texBattleMap, m_texBattleMarkerPics, 1);
		m_battleMap.BattleButtons.OnClickEvent += OnBattleButtonClick;


        // Context help bubble used by UpdateHelper for long presses.
        m_Helper = new Helper(world, this, m_commonElements.m_texContextHelp, m_sndContextHelpPopup, m_commonElements.FontSmall, 39);

        // Full-screen rectangle that starts transparent at D19_Fade. Fade animates its alpha, and
        // Fade.Update is run through this stage's UpdateEvent.
        Rectangle2D rect = world.Rectangles.Create();
        rect.ResizeToFullScreen();
        rect.Alpha = 0.0f;
        rect.Depth = (int)CampaignMap.EDepth.D19_Fade;

		m_fade = new Fade(rect);
		m_fade.FinishedEvent += OnFadeFinished;

		UpdateEvent += m_fade.Update;
		
        // Timer widget for the one-time offer; its button reopens the offer panel.
        m_oneTimeOfferTimer = new OneTimeOfferTimer(this, m_fade, m_panelManager, m_sharedPanels.CurrencyBoxes.RelatedButtons,
			m_commonElements.FontMain, m_texBtnMentor, m_sharedPanels.SharedPanelsElements.m_texSpecialOfferTimerBox, 9);
        m_oneTimeOfferTimer.Button.OnClickEvent += OnOneTimeOfferTimerButtonClicked;
        m_oneTimeOfferTimer.Button.ClickSound = m_sndMenuClick;

		// Clamps LastDifficulty before the missions panel shows its text; Difficulty is then set
		// to -1.
		UpdateDifficultyLevel();
		Game.SharedState.Difficulty = -1;

       
		
        Game.MainServerCommunications.CheckFacebookIDandEmail();
		
		// This first fade-in ends with m_eOnFadeFinishAction still Nothing, so OnFadeFinished does
		// nothing.
		m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeIn);
		
        // Side selection for multiplayer; each side button leads to its own handler below.
        m_selectSides = new SelectSide(this, m_commonElements, 20);
        m_selectSides.BtnClose.OnClickEvent += m_sharedPanels.OnPanelCloseButtonClick;
        m_selectSides.BtnChaosSide.OnClickEvent += OnWishToPlayMultiplayerChaos;
        m_selectSides.BtnOrderSide.OnClickEvent += OnWishToPlayMultiplayerOrder;
        Game.SharedState.DebugStabilityTimer = Time.timeSinceLevelLoad;

        // Completes a side switch that a multiplayer button started on the other side. That
        // handler stores ToMultiplay = 5 and changes sides. On the new map the key is deleted, so
        // this fires once and opens the multiplayer powerups panel. It runs last because that path
        // needs the shared panels and SelectSide already built.
        if (PlayerPrefs.HasKey("ToMultiplay") && PlayerPrefs.GetInt("ToMultiplay") == 5)
        {
            PlayerPrefs.DeleteKey("ToMultiplay");
            Debug.Log("ToMultiPlay");
            if (Game.SharedState.Side == ESide.Order)
            {
                OnWishToPlayMultiplayerOrder(null, null);
            }
            else
            {
                OnWishToPlayMultiplayerChaos(null, null);
            }
        }
	}
	
	
	protected void OnPrivacyPolicyClick(object sender, EventArgs e)
	{
		m_panelManager.ShowPanel(m_systemInfoPrivacyPolicy);
	}
	
	protected void OnTermsOfServiceClick(object sender, EventArgs e)
	{
		m_panelManager.ShowPanel(m_systemInfoTermsOfService);
	}
	
	/// <summary>
	/// Fade handler for multiplayer starts. It stops the map buttons from coming back, pushes the
	/// current panel aside, records Multiplayer as the pending action and starts the loading fade
	/// for the current side.
	/// </summary>
	protected void OnFadeToPlayMultiplayer(object sender, EventArgs e)
	{
		Game.SoundPlayer.PlayOneShot(m_sndPlayGame);
		m_bAllowMapButtons = false;
		m_panelManager.PushCurrentPanelByItself();
		m_eOnFadeFinishAction = EOnFadeFinishAction.Multiplayer;
		StartFadingOutWithLoading(Game.SharedState.Side);
	}

	public override void CleanupWorld(World world)
	{
		base.CleanupWorld(world);

	}
	
	/// <summary>
	/// Turns a string into space-separated four-digit hex code units. GetBytes copies the UTF-16
	/// chars as raw bytes, and each byte pair is printed high byte first. On a little-endian
	/// platform "Ab" gives the bytes 41 00 62 00 and the result "0041 0062"; an empty string gives
	/// an empty result.
	/// </summary>
	protected string DecodeUTF8String(string strUTF8)
	{
		string strUnicode = string.Empty;
		byte[] bytesUTF8 = GetBytes(strUTF8);
		for(int i=0; i<bytesUTF8.Length/2; ++i)
		{
			if(strUnicode.Length > 0)
				strUnicode += " ";
			strUnicode += string.Format("{0:X2}{1:X2}", bytesUTF8[i*2+1], bytesUTF8[i*2]);
		}
		return strUnicode;
	}
	
	/// <summary>
	/// Raw copy of the string's UTF-16 chars, two bytes each in the platform's memory order; no
	/// text encoding is applied.
	/// </summary>
	static byte[] GetBytes(string str)
	{
		byte[] bytes = new byte[str.Length * sizeof(char)];
		System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
		return bytes;
	}
	
	/// <summary>
	/// Reverses GetBytes for input of even length.
	/// </summary>
	static string GetString(byte[] bytes)
	{
		char[] chars = new char[bytes.Length / sizeof(char)];
		System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
		return new string(chars);
	}
	
	protected void CheckForNewVersion()
	{

	}
	
	//Daily Reward Handling
	protected void CreateAndShowDailyRewardPanel(int nDaysCompleted)
	{
		// Builds a new panel for each award with the new day count. Its confirm button pays
		// through OnDailyRewardConfirmButtonClick using that same count, and OnShowPanel hides the
		// map buttons.
		m_dailyRewardPanel = new DailyRewardPanel(this, m_commonElements, m_dailyRewardPanelElements, 20, nDaysCompleted);
		m_dailyRewardPanel.BtnClose.OnClickEvent += m_sharedPanels.OnPanelCloseButtonClick;
		m_dailyRewardPanel.BtnClose.ClickSound = m_sndMenuClick;
		m_dailyRewardPanel.BtnGreat.OnClickEvent += OnDailyRewardConfirmButtonClick;
		m_dailyRewardPanel.BtnGreat.ClickSound = m_sharedPanels.SharedPanelsElements.m_sndGoldReward;
	
		m_panelManager.ShowPanel(m_dailyRewardPanel);
		OnShowPanel(this, null);
	}
	
	private bool m_bDailyRewardWasGiven = false;
	
	private void TryToGiveDailyReward()
	{
		DateTime timeNow = DateTime.Now;
		
		// A start time that decodes to DateTime.MinValue means no reward day has been recorded
		// yet. The elapsed spans use TimeSpan.MinValue to mean unknown.
		DateTime dailyRewardStartLocalTime = DateTime.FromBinary(Game.SharedState.DailyRewardStartLocalTime);
		TimeSpan timePassedLocal = dailyRewardStartLocalTime != DateTime.MinValue ? timeNow - dailyRewardStartLocalTime : TimeSpan.MinValue;
		
		DateTime dailyRewardStartServerTime = DateTime.FromBinary(Game.SharedState.DailyRewardStartServerTime);
		// The server elapsed time is known only when there is both a valid current server time and
		// a stored server start time.
		DateTime timeNowServer = Game.MainServerCommunications.HaveValidServerTime() ? Game.MainServerCommunications.GetServerTime() : DateTime.MinValue;
		TimeSpan timePassedServer = timeNowServer != DateTime.MinValue && dailyRewardStartServerTime != DateTime.MinValue ? timeNowServer - dailyRewardStartServerTime : TimeSpan.MinValue;
		
		bool bPlayedSeriouslySinceLastBonus = Game.SharedState.PlayedSeriouslySinceLastBonus;
		
		// On the first run this only starts the clock at day 0; no panel is shown and nothing is
		// paid.
		if(dailyRewardStartLocalTime == DateTime.MinValue)	//first time
		{
			CompleteDailyRewardDay(timeNow, timeNowServer, 0);
		}
		else if(CanGiveDailyRewardForNonFirstTime(timeNow, dailyRewardStartLocalTime, timePassedLocal, timeNowServer, timePassedServer, bPlayedSeriouslySinceLastBonus))
		{
			// Counts the run onward, or restarts it when too much time has passed; the panel and
			// the payout then use this number.
			int nDaysCompleted = CalculateNewDailyRewardDaysCompleted(timePassedLocal);
			
			CompleteDailyRewardDay(timeNow, timeNowServer, nDaysCompleted);
			CreateAndShowDailyRewardPanel(nDaysCompleted);
			
			// Clearing this makes the next check that relies on local time alone wait for another
			// serious game.
			Game.SharedState.PlayedSeriouslySinceLastBonus = false;
			m_bDailyRewardWasGiven = true;
		}
	}
	
	/// <summary>
	/// Stores the moment of this award. serverTime is MinValue when no valid server time was
	/// available, which makes the next server span unknown.
	/// </summary>
	private void CompleteDailyRewardDay(DateTime currentTime, DateTime serverTime, int nDaysCompleted)
	{
		Game.SharedState.DailyRewardStartLocalTime = currentTime.ToBinary();
		Game.SharedState.DailyRewardStartServerTime = serverTime.ToBinary();
		Game.SharedState.DailyRewardDaysCompleted = nDaysCompleted;
	}
	
	/// <summary>
	/// Examples: 3 days completed and 20 hours later gives 4. 5 completed gives 6, which is over 5
	/// and restarts at 1. 2 completed but 50 hours later also restarts at 1.
	/// </summary>
	private int CalculateNewDailyRewardDaysCompleted(TimeSpan localTimePassed)
	{
		int nDaysCompleted = Game.SharedState.DailyRewardDaysCompleted + 1;
		if(IsMarathonRestartNeeded(localTimePassed, nDaysCompleted))
			nDaysCompleted = 1;
		
		return nDaysCompleted;
	}
	
	/// <summary>
	/// The run restarts when more than 48 local hours have passed since the last award, or when the
	/// count would pass day 5.
	/// </summary>
	private bool IsMarathonRestartNeeded(TimeSpan localTimePassed, int nDaysCompleted)
	{
		if(localTimePassed.TotalHours > 48)
			return true;
		
		if(nDaysCompleted > 5)
			return true;
		
		return false;
	}
	
	/// <summary>
	/// With no days completed the reward is always allowed. Otherwise, a known server span must be
	/// at least 12 hours; 11.5 hours refuses. When the server span is unknown, local time must be
	/// at least 12 hours and the player must have played seriously since the last bonus. A known
	/// server span decides alone.
	/// </summary>
	private bool CanGiveDailyRewardForNonFirstTime(DateTime currentTime, DateTime localTime, TimeSpan localTimePassed, DateTime serverTimeNew, TimeSpan serverTimePassed, bool bPlayedSeriouslySinceLastBonus)
	{
		if(Game.SharedState.DailyRewardDaysCompleted == 0)
		{
			return true;
		}
		
		if(serverTimePassed != TimeSpan.MinValue)
		{
			if(serverTimePassed.TotalHours < 12)
				return false;
		}
		else
		{
			if(localTimePassed.TotalHours < 12)
				return false;
			
			if(!bPlayedSeriouslySinceLastBonus)
				return false;
		}
		
		return true;
	}

	// One time offers
	private void ShowOneTimeOfferPanel()
	{
		// Opens the offer through the panel manager, then raises the shared panels' show event,
		// which SetupWorld routes to OnShowPanel.
		m_panelManager.ShowPanel(m_oneTimeOfferPanel);
		m_sharedPanels.RaiseOnShowPanelEvent();
	}

	/// <summary>
	/// Once the fade is done, and the reward message is not already the current panel, this asks
	/// Game for pending income and shows the message whenever some exists.
	/// </summary>
	protected void CheckForRewards()
	{
		if(m_fade.IsDone() && m_panelManager.CurrentPanel != m_sharedPanels.MessageReward)
		{
			IngameResourcesIncome income = Game.GetIngameResourcesIncome();
			if(income != null)
			{
				m_sharedPanels.MessageReward.Setup(income);
				OnShowPanel(this, null);
				m_panelManager.ShowPanel(m_sharedPanels.MessageReward);
			}
		}
	}
	
	/// <summary>
	/// True when an offer has started and its remaining time is zero or less. The first time this
	/// holds, the offer is marked ended and CheckForRewardsAndUpdates is cleared, which stops
	/// CheckForDailyRewardsAndUpdates until something sets the flag again.
	/// </summary>
	private void CheckForExistingOneTimeOfferEnd()
	{
		bool bOneTimeOfferStillInProgress = Game.SharedState.OneTimeOfferStarted && 
			Game.SharedState.OneTimeOfferRemainingTime <= TimeSpan.Zero;
		
		if(bOneTimeOfferStillInProgress && !Game.SharedState.OneTimeOfferEnded)
		{
			Game.SharedState.OneTimeOfferEnded = true;
			Game.SharedState.CheckForRewardsAndUpdates = false;
		}
	}

	/// <summary>
	/// Acts once for each time CheckForRewardsAndUpdates is set, waiting until the fade is done, no
	/// panel is current and no one-time offer is running. It then tries the daily reward and clears
	/// the flag.
	/// </summary>
	protected void CheckForDailyRewardsAndUpdates()
	{
		if(Game.SharedState.CheckForRewardsAndUpdates && m_fade.IsDone() && m_panelManager.CurrentPanel == null &&
			!Game.SharedState.OneTimeOfferInProgress)
		{
			CheckForNewVersion();
			TryToGiveDailyReward();
			Game.SharedState.CheckForRewardsAndUpdates = false;
		}
	}
	
	/// <summary>
	/// Runs on the first frame after the fade is done and clears its flag whatever the result, so
	/// the start check happens once per scene.
	/// </summary>
	private void CheckForNewOneTimeOfferStart()
	{
		if(m_bCheckForOneTimeOfferStart && m_fade.IsDone())
		{
			if(CanStartNewOneTimeOffer())
			{
				Game.SharedState.OneTimeOfferStartLocalTime = DateTime.Now;
				Game.SharedState.OneTimeOfferStartSide = Game.SharedState.Side;
				ShowOneTimeOfferPanel();
			}
			
			m_bCheckForOneTimeOfferStart = false;
		}
	}
	
	private bool CanStartNewOneTimeOffer()
	{
		return false;
	}

	//Tutorial Highlights
	protected void CheckHelperForCurrencyBoxEntity(Entity2D entity, EHelper eHelper)
	{
		// Hit test against the entity's box, widened by the sensitivity multipliers. With width
		// 100 and a multiplier of 1.5 the half-width is 75, so a stylus 70 units from the centre
		// horizontally counts.
		FixedPoint fHalfWidth = entity.Width * 0.5f * Consts.Campaign.CurrencyBox.SensitivityAreaWidthMult;
		FixedPoint fHalfHeight = entity.Height * 0.5f * Consts.Campaign.CurrencyBox.SensitivityAreaHeightMult;
		
		FixedVector2 vCenterDelta = new FixedVector2(MathFixed.Abs(entity.CenterPos.x - (FixedPoint)Game.Stylus.PosX), MathFixed.Abs(entity.CenterPos.y - (FixedPoint)Game.Stylus.PosY));
		if(vCenterDelta.x < fHalfWidth)
		{
			if(vCenterDelta.y < fHalfHeight)
			{
				// The help bubble appears 70·FixY from the entity's centre. The currency and
				// battle button groups are then reset and their ClickAndMiss flag is set.
				FixedVector2 vMessagePos = entity.CenterPos + new FixedVector2(0, 70 * FixY);
				Helper.Show(new Helper.HelperStrings(Game.SharedState.Texts, Game.SharedState.Side, eHelper), vMessagePos, true);

                m_sharedPanels.CurrencyBoxes.RelatedButtons.Reset();
                m_sharedPanels.CurrencyBoxes.RelatedButtons.ClickAndMiss = true;

                m_battleMap.BattleButtons.Reset();
                m_battleMap.BattleButtons.ClickAndMiss = true;
            }
		}
	}
    /// <summary>
    /// Opens context help after a long, still press. Powerups and the gold and diamond bars are
    /// checked when the hold time is reached; the star bar is checked on release.
    /// </summary>
    protected void UpdateHelper(FixedPoint fDeltaTime)
    {
        //Use Helper to tell player what each button is for
        if (Game.Stylus.IsDown)
        {
            // First frame of a press: hide any open help and remember where the press started.
            if (m_fStylusDownTime == 0.0f)
            {
                if (Helper.Visible)
                {
                    Helper.Hide();
                }
                m_vStylusDownPos = new Vector2(Game.Stylus.PosX, Game.Stylus.PosY);
            }
            
            // Comparing the hold time before and after adding this frame fires the check only on
            // the frame that crosses ItemHoldDuration. With a 0.5-second duration and 0.2-second
            // frames, the times run 0.2, 0.4, 0.6, and the check fires at 0.6.
            bool wasLongEnough = m_fStylusDownTime > Consts.UI.Helper.ItemHoldDuration;
            m_fStylusDownTime += fDeltaTime;
            
            bool isLongEnough = m_fStylusDownTime > Consts.UI.Helper.ItemHoldDuration;
            
            if (!wasLongEnough && isLongEnough)
            {
                Vector2 vMousePos = new Vector2(Game.Stylus.PosX, Game.Stylus.PosY);
                FixedPoint fDeltaPos = ((FixedVector2)vMousePos - m_vStylusDownPos).Magnitude();
                // The press must not have moved farther than the double-tap activation distance,
                // so a drag does not open help.
                if (fDeltaPos < Consts.UI.DoubleTap.ActivationDistance*FixNoStretch)
                {
					CheckHelperForPowerups(m_sharedPanels.PowerupsPanelForCampaign);
					CheckHelperForPowerups(m_sharedPanels.PowerupsPanelForMultiplayer);
					
					CheckHelperForCurrencyBoxEntity(m_sharedPanels.CurrencyBoxes.SpriteGoldBar, EHelper.Gold);
					CheckHelperForCurrencyBoxEntity(m_sharedPanels.CurrencyBoxes.SpriteDiamondBar, EHelper.Diamonds);
                }
            }
        }
        else
        {
            // On the first frame after a press ends, the star bar is tested against the release
            // position; the timer is then zeroed.
            if (m_fStylusDownTime != 0.0f)
            {
				CheckHelperForCurrencyBoxEntity(m_sharedPanels.CurrencyBoxes.SpriteStarBar, EHelper.Stars);
            }
            m_fStylusDownTime = 0.0f;
        }

        Helper.Update(fDeltaTime);
	}
	
	/// <summary>
	/// Acts only when the panel is visible and its buttons are not already flagged. The FloatValue
	/// of the button under the stylus indexes Powerups, and help for that item appears 60·FixY from
	/// the button's centre.
	/// </summary>
	protected void CheckHelperForPowerups(PowerupsPanel powerupsPanel)
	{
		if (powerupsPanel.Visible && !powerupsPanel.PowerupButtons.ClickAndMiss)
		{
			Button button = (powerupsPanel.PowerupButtons.FindButtonAtPoint(Game.Stylus.PosX, Game.Stylus.PosY));
			if(button != null)
			{
				Powerup powerup = powerupsPanel.Powerups[(int)button.FloatValue];
				FixedVector2 vMessagePos = button.Entity.CenterPos + new FixedVector2(0, -60 * FixY);
				Helper.Show(new Helper.HelperStrings(Game.SharedState.Texts, Game.SharedState.Side, powerup.EMarketItem), vMessagePos, true);

				powerupsPanel.PowerupButtons.Reset();
                powerupsPanel.PowerupButtons.ClickAndMiss = true;
			}
		}
	}
	
	//Daily Reward Code
	public static int GetDailyRewardSum(int nDay)
	{
		// nDay is zero-based. Days 0 to 3 give the day one to day four gold amounts; any other
		// value, 4 and up or negative, gives the day-five diamond amount.
		int nSum;
		switch(nDay)
		{
			case 0: nSum = Consts.DailyRewards.DayOneGold; break;
			case 1: nSum = Consts.DailyRewards.DayTwoGold; break;
			case 2: nSum = Consts.DailyRewards.DayThreeGold; break;
			case 3: nSum = Consts.DailyRewards.DayFourGold; break;
			default: nSum = Consts.DailyRewards.DayFiveDiamonds; break;
		}
		
		return nSum;
	}
	
	/// <summary>
	/// nDay is the one-based count from the panel, so day 1 reads index 0. The currency is chosen
	/// separately: above DiamondsDayNum the sum goes to diamonds, otherwise to gold. The
	/// transaction is logged with a "Day N" label.
	/// </summary>
	protected void GiveDailyReward(int nDay)
	{
		int nSum = GetDailyRewardSum(nDay - 1);
		if(nDay > Consts.DailyRewards.DiamondsDayNum)
		{
			Game.SharedState.PlayerDiamonds.Inc(nSum);
            Game.MainServerCommunications.SendIngameTransactionMessage("CampaignMap", "Reward", "Daily", "Day " + nDay.ToString(), nSum, "Diamonds");
		}
		else
		{
			Game.SharedState.PlayerGold.Inc(nSum);
            Game.MainServerCommunications.SendIngameTransactionMessage("CampaignMap", "Reward", "Daily", "Day " + nDay.ToString(), nSum, "Gold");
		}
	}
	
	//Facebook Login functions
	protected void OnFacebookConnected()
	{
		// Pays nothing unless publishing is possible. The rewarded flag makes the gold and diamond
		// bonus a one-time payment.
		if(!Game.MainServerCommunications.CanPublishOnFacebook())
			return;
		
		if(!Game.SharedState.FacebookLoginRewarded)
		{
			Game.SharedState.PlayerGold.Inc(Consts.SocialBonuses.FacebookLoginGold);
			Game.SharedState.PlayerDiamonds.Inc(Consts.SocialBonuses.FacebookLoginDiamonds);
            Game.MainServerCommunications.SendIngameTransactionMessage("CampaignMap", "Reward", "Login", "Facebook", Consts.SocialBonuses.FacebookLoginGold, "Gold");
            Game.MainServerCommunications.SendIngameTransactionMessage("CampaignMap", "Reward", "Login", "Facebook", Consts.SocialBonuses.FacebookLoginDiamonds, "Diamonds");
			Game.SharedState.FacebookLoginRewarded = true;
			Game.SoundPlayer.PlayOneShot(m_sharedPanels.SharedPanelsElements.m_sndGoldReward);
		}
	}

	//Twitter Login functions
	protected void OnTwitterConnected(string username)
	{
		// One-time gold and diamond bonus guarded by TwitterLoginRewarded, with no permission
		// check before it.
		if(!Game.SharedState.TwitterLoginRewarded)
		{
			Game.SharedState.PlayerGold.Inc(Consts.SocialBonuses.TwitterLoginGold);
			Game.SharedState.PlayerDiamonds.Inc(Consts.SocialBonuses.TwitterLoginDiamonds);
            Game.MainServerCommunications.SendIngameTransactionMessage("CampaignMap", "Reward", "Login", "Twitter", Consts.SocialBonuses.TwitterLoginGold, "Gold");
            Game.MainServerCommunications.SendIngameTransactionMessage("CampaignMap", "Reward", "Login", "Twitter", Consts.SocialBonuses.TwitterLoginDiamonds, "Diamonds");
			Game.SharedState.TwitterLoginRewarded = true;
			Game.SoundPlayer.PlayOneShot(m_sharedPanels.SharedPanelsElements.m_sndGoldReward);
		}
	}
	
	protected void OnTwitterFailed(string strError)
	{
		
	}
	
	protected void OnLoginWithFacebookClick(object sender, EventArgs e)
	{
	}

	protected void OnLoginWithTwitterClick(object sender, EventArgs e)
	{
	}

	protected void OnLoginWithBtnClick(object sender, EventArgs e)
	{

	}

    /// <summary>
    /// Hides the map's first-pay button with alpha 0 while the panel is open; OnCloseFirstPayPanel
    /// restores it. The first-pay event is raised only for the iOS purchase style.
    /// </summary>
    protected void OnFirstPayBtnClick(object sender, EventArgs e)
    {
		if(m_lockOtherEvent)
			return;
		
		xmAnalytics.OpenPromoMenu();
        if (m_campaignMapButtons.BtnFirstPay != null)
        {
            m_campaignMapButtons.BtnFirstPay.SetAlphaForAllStates(0);
        }
        m_panelManager.ShowPanel(m_firstPayPanel);
		OnShowPanel(this, null);
        if (Define.g_purchaseStyle == Define.PURCHASE_STYLE.iOS_PURCHASE)
        {
            RaiseFirstPayEventHandle();
        }
    }
	
	//Opens the Achievements Panel
	protected void OnAchievementsButtonClick(object sender, EventArgs e)
	{
		// Like the other panel openers, this is ignored while the guided prompt holds
		// m_lockOtherEvent; OnShowPanel then dims the map.
		if(m_lockOtherEvent)
			return;
		
		m_panelManager.ShowPanel(m_achievementsPanel);
		OnShowPanel(this, null);
	}
	
	//Opens One time offer Timer Button Panel
	private void OnOneTimeOfferTimerButtonClicked(object sender, EventArgs e)
	{
		// Does not show the offer panel again when it is already the current panel.
		if(m_panelManager.CurrentPanel != m_oneTimeOfferPanel)
			ShowOneTimeOfferPanel();
	}
	
	//Opens the Options Panel
	protected void OnOptionsButtonClick(object sender, EventArgs e)
	{
		// Logs through the error channel on every click, before the lock check.
		Debug.LogError("OnOptionsButtonClick");
		if(m_lockOtherEvent)
			return;
		
		m_panelManager.ShowPanel(m_optionsPanel);
		OnShowPanel(this, null);
	}
	
	//Opens the About Company Panel
	protected void OnAboutCompanyButtonClick(object sender, EventArgs e)
	{
		if(m_lockOtherEvent)
			return;
		
		m_panelManager.ShowPanel(m_AboutCompanyPanel);
		OnShowPanel(this, null);
	}
	
	//Opens the Other Games Panel
	protected void OnMoreGamesButtonClick(object sender, EventArgs e)
	{
		if(m_lockOtherEvent)
			return;
		
		// Opens an external web page in the browser instead of a panel; OnShowPanel still hides
		// the map buttons and dims the map.
		Application.OpenURL("http://www.play.cn");
		OnShowPanel(this, null);
	}
	
	//Sets the Notification State
	protected void OnOptionNotificationsCheckboxClick(object sender, EventArgs e)
	{
		// Toggles from the stored setting rather than the checkbox, so after each click the box
		// and the shared state agree.
		bool bEnabled = !Game.SharedState.NotificationsEnabled;
		m_optionsPanel.Notifications.Checked = bEnabled;
		Game.SharedState.NotificationsEnabled = bEnabled;
	}
	//Sets the Music Setting
	protected void OnOptionMusicCheckboxClick(object sender, EventArgs e)
	{
		// Music and sound also set their volume at once: the default volume when enabled, 0 when
		// disabled.
		m_optionsPanel.Music.Checked = !Game.SharedState.MusicEnabled;
		Game.SharedState.MusicEnabled = m_optionsPanel.Music.Checked;
		Game.MusicPlayer.volume = Game.SharedState.MusicEnabled ? Consts.DefaultMusicVolume.ToFloat() : 0.0f;
	}
	//Sets the Sound Setting
	protected void OnOptionSoundCheckboxClick(object sender, EventArgs e)
	{
		m_optionsPanel.Sound.Checked = !Game.SharedState.SoundEnabled;
		Game.SharedState.SoundEnabled = m_optionsPanel.Sound.Checked;
		Game.SoundPlayer.volume = Game.SharedState.SoundEnabled ? Consts.DefaultSoundVolume.ToFloat() : 0.0f;
	}
	
	//Gives the reward for the completed days of the Daily Rewards
	protected void OnDailyRewardConfirmButtonClick(object sender, EventArgs e)
	{
		// Pays for the day count the panel was built with, then closes the panel.
		GiveDailyReward(m_dailyRewardPanel.CompletedDays);
		
		m_panelManager.CloseCurrentPanel();
	}
	
	/// <summary>
	/// Opens the update page URL from the server layer, then closes the current panel.
	/// </summary>
	protected void OnNewVersionButtonClick(object sender, EventArgs e)
	{
		Application.OpenURL(Game.MainServerCommunications.GetNewVersionURL());
		m_panelManager.CloseCurrentPanel();	
	}
	
	/// <summary>
	/// Cycles LastDifficulty through its first four values, wrapping from 3 back to 0 (2 goes to 3,
	/// 3 goes to 0), and turns off the difficulty hint. UpdateDifficultyLevel may then reset
	/// Impossible to Easy.
	/// </summary>
	protected void OnDifficultyButtonClick(object sender, EventArgs e)
	{
		SharedState sharedState = Game.SharedState;
		
		Game.SharedState.ShowSelectDifficulty = false;
		sharedState.LastDifficulty = (EDifficulty)((int)sharedState.LastDifficulty + 1 < 4 ? (int)sharedState.LastDifficulty + 1 : 0);
		
		UpdateDifficultyLevel();
	}
	
	/// <summary>
	/// Uses the completion flag of the current side's last battle, then refreshes the missions
	/// panel text so it matches the clamped value.
	/// </summary>
	protected void UpdateDifficultyLevel()
	{
		SharedState sharedState = Game.SharedState;
		bool completedLastBattle = (sharedState.Side == ESide.Order ? sharedState.CompletedLastOrderBattle : sharedState.CompletedLastChaosBattle);
		
		// Don't allow the hardest level unless the last battle is completed
		if(sharedState.LastDifficulty == EDifficulty.Impossible && !completedLastBattle)
		{
			sharedState.LastDifficulty = EDifficulty.Easy;
		}

		m_missionsPanel.UpdateDifficultyText();
	}
	

	/// <summary>
	/// Quit path. It pushes the current panel aside and fades out with no pending action, so
	/// OnFadeFinished loads nothing. It then marks the shared panels as quitting and asks Game to
	/// quit after a second. QuitButtonClick below does the same for outside callers.
	/// </summary>
	protected void OnConfirmQuitButtonClick(object sender, EventArgs e)
	{
		m_panelManager.PushCurrentPanelByItself();
		m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeOut);
		m_sharedPanels.QuittingGame = true;
		Game.QuitAfterOneSecond();
	}
	public void QuitButtonClick()
	{
		m_panelManager.PushCurrentPanelByItself();
		m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeOut);
		m_sharedPanels.QuittingGame = true;
		Game.QuitAfterOneSecond();
	}
	/// <summary>
	/// The back button acts like a panel close button.
	/// </summary>
	public void ClickBackButton()
	{
		m_sharedPanels.OnPanelCloseButtonClick(this, null);
	}
	
	//Loading Screen
	protected void StartFadingOutWithLoading(ESide side)
	{
		// side is the side being loaded; it picks the loading texture. When it differs from the
		// current side, as in a side change, the other side's font is used.
		bool bIsOrderSide = (side == ESide.Order);
		bool bAsOtherSide = (side != Game.SharedState.Side);
		
		FastTexture texLoading = bIsOrderSide ? m_texLoadingOrder : m_texLoadingChaos;
		// The loading art sits at D20_AboveFade, over the fade rectangle. The fade itself runs
		// with the current side.
		m_fade.SetFadeTexture(Game.World, texLoading, false, true, (int)EDepth.D20_AboveFade);
		m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeOut);
		
		AngelFont font = bAsOtherSide ? m_otherSideCommonElements.FontSmall : m_commonElements.FontSmall;
		m_textLoading = Global.Helper.CreateLoadingText(Game.World, Game.SharedState.Texts, font, side, 0f, (int)EDepth.D21_Topmost);
		m_textLoading.Value = m_textLoading.Value + "...";
		m_textLoading.ResizeToFitTextFixNoStretch();
		Debug.Log(m_textLoading.Value);
		// Text and logo are created transparent. UpdateWorld sets their alpha to the fade's visual
		// phase each frame, and Update animates the dots.
		m_spriteBattleTowersLogo = Global.Helper.CreateLoadingLogo(Game.World, m_texBattleTowersLogo, side, 0f, (int)EDepth.D21_Topmost);
		m_spriteBattleTowersLogo.Alpha = 0f;
	}
	/// <summary>
	/// Refreshes the powerup timers. On the Order side's map 0 it starts at once through the
	/// normal-start path; otherwise it shows the campaign powerups panel, whose start buttons lead
	/// on to the fade.
	/// </summary>
	protected void OnMissionAccepted(object sender, EventArgs e)
	{
		m_sharedPanels.PowerupsPanelForCampaign.UpdatePowerupTimers();
		
		if (Game.SharedState.Side == ESide.Order && Game.SharedState.MapNumber == 0)
		{
			m_sharedPanels.OnNormalStartButtonClick(this, null);
		}
		else
		{
			m_panelManager.ShowPanel(m_sharedPanels.PowerupsPanelForCampaign);
		}
	}
	
	/// <summary>
	/// Adds the time spent on the map to TotalSecondsMainMenu, stores the map number and next
	/// stage, and writes the shared state before LoadLevel so the next scene can read it. For the
	/// Order side with battle 3, this loads StoryOrderMap3 with GameplayOrder as the next stage.
	/// </summary>
	protected void LoadSingleplayerLevel()
	{
		Game.MusicPlayer.clip = m_musicPause;
        Game.MusicPlayer.Play();
		
		Game.SharedState.TotalSecondsMainMenu += Time.timeSinceLevelLoad;
		
		Game.SharedState.MapNumber = m_nSelectedBattle;
		Game.SharedState.NextStageName = "Gameplay" + Game.SharedState.Side.ToString();
		Game.WriteSharedState();
		Game.LoadLevel("Story" + Game.SharedState.Side.ToString() + "Map" + m_nSelectedBattle);
	}
    //Multiplayer with Robot 1 is also Singleplayer
    protected void loadSingleRobotPlayerLevel()
    {
        // Same flow with game type SingleMultiplayer and the fixed map 20, e.g. StoryChaosMap20.
        // MapNumber is left as it was.
        Game.MusicPlayer.clip = m_musicPause;
        Game.MusicPlayer.Play();

        Game.SharedState.TotalSecondsMainMenu += Time.timeSinceLevelLoad;
        Game.SharedState.GameType = EGameType.SingleMultiplayer;
        Game.SharedState.NextStageName = "Gameplay" + Game.SharedState.Side.ToString();
        Game.WriteSharedState();
		
        Game.LoadLevel("Story" + Game.SharedState.Side.ToString() + "Map" + 20);
    }
    /// <summary>
    /// Multiplayer always uses map 1, e.g. DuelOrderMap1 on the Order side.
    /// </summary>
    protected void LoadMultiplayerLevel()
	{
		Game.MusicPlayer.clip = m_musicPause;
        Game.MusicPlayer.Play();
		
		Game.SharedState.TotalSecondsMainMenu += Time.timeSinceLevelLoad;
        Game.SharedState.GameType = EGameType.Multiplayer;
		m_nSelectedBattle = 1;
        Game.SharedState.MapNumber = m_nSelectedBattle;
		Game.SharedState.NextStageName = "Gameplay" + Game.SharedState.Side.ToString();
		Game.WriteSharedState();
		
		Game.LoadLevel("Duel" + Game.SharedState.Side.ToString() + "Map" + m_nSelectedBattle);
	}
	
	/// <summary>
	/// The tutorial always uses map 0 and the scene Tutorial plus the current side plus Map. The
	/// side comes from the shared state, not from the Order loading art chosen by
	/// OnReplayTutorialConfirmClick.
	/// </summary>
	protected void LoadTutorialLevel()
	{
		Game.MusicPlayer.clip = m_musicPause;
        Game.MusicPlayer.Play();
		
		Game.SharedState.TotalSecondsMainMenu += Time.timeSinceLevelLoad;
		Game.SharedState.MapNumber = 0;
		Game.SharedState.NextStageName = "Tutorial" + Game.SharedState.Side.ToString();
		Game.WriteSharedState();
		Game.LoadLevel("Tutorial" + Game.SharedState.Side.ToString() + "Map");
	}
	
	/// <summary>
	/// Prime31 response callback: it logs the error and stops, or logs the result object.
	/// </summary>
	void completionHandler(string error, object result)
	{
		Global.Log("Got response from server.");
		if (error != null)
		{
			Debug.LogError(error);
			return;
		}

		Prime31.Utils.logObject(result);
	}
	
	/// <summary>
	/// The order of steps matters. StartFadingOutWithLoading gets the new side while
	/// SharedState.Side still holds the old one, so it shows the new side's loading art with the
	/// other side's font. Side is switched afterwards, so ChangeSides, which runs when the fade
	/// ends, loads the new side's map.
	/// </summary>
	protected void OnChangeSide(object sender, EventArgs e)
	{
		if(m_lockOtherEvent)
			return;
		
		OnShowPanel(this, null);
		m_eOnFadeFinishAction = EOnFadeFinishAction.ChangeSides;
		ESide newSide = ItemDataManager.GetEnemySide(Game.SharedState.Side);
		StartFadingOutWithLoading(newSide);
		Game.SharedState.Side = newSide;
	}
	protected void ChangeSides()
	{
		// After switching to Chaos, for example, this loads CampaignMapChaos with CampaignMapChaos
		// as the next stage.
		Game.SharedState.NextStageName = "CampaignMap" + Game.SharedState.Side.ToString();
		Game.WriteSharedState();
		Game.LoadLevel("CampaignMap" + Game.SharedState.Side.ToString());
	}
	
	/// <summary>
	/// Runs the action stored before the fade-out started. Nothing, which covers the first fade-in
	/// and quitting, does nothing. Progress is sent to the server before every level load except a
	/// side change.
	/// </summary>
	protected void OnFadeFinished(object sender, EventArgs e)
	{
		switch(m_eOnFadeFinishAction)
		{
			case EOnFadeFinishAction.Singleplayer:
				Game.MainServerCommunications.SendProgressUpdate();
				LoadSingleplayerLevel();
				break;
			case EOnFadeFinishAction.Multiplayer:
				Game.MainServerCommunications.SendProgressUpdate();
				LoadMultiplayerLevel();
				break;
			case EOnFadeFinishAction.ChangeSides:
				ChangeSides();
				break;
			case EOnFadeFinishAction.Tutorial:
				Game.MainServerCommunications.SendProgressUpdate();
				LoadTutorialLevel();
				break;
		}
	}
	
	/// <summary>
	/// Pushes the panel aside, sets Tutorial as the pending action, passes false to the
	/// push-notification wrapper, and fades out with the Order loading art.
	/// </summary>
	protected void OnReplayTutorialConfirmClick(object sender, EventArgs e)
	{
		if(m_lockOtherEvent)
			return;
		
		Game.SoundPlayer.PlayOneShot(m_sndPlayGame);
        m_panelManager.PushCurrentPanelByItself();
		m_eOnFadeFinishAction = EOnFadeFinishAction.Tutorial;
		Wrappers.CallFn_onInsightCenterPushesEnabled(false);
		StartFadingOutWithLoading(ESide.Order);
	}

    /// <summary>
    /// Opens the side selection panel, whose Order and Chaos buttons lead to the two handlers
    /// below.
    /// </summary>
    protected void OnWishToStartPlayMultiplayer(object sender, EventArgs e)
	{
		if(m_lockOtherEvent)
			return;
		Debug.Log("To Multiplayer");
        m_panelManager.ShowPanel(SelectSides);
		OnShowPanel(this, null);
	}
    /// <summary>
    /// On the Order side, the first call switches the shared fade handler to multiplayer, sets map
    /// 1 and the multiplayer game type, and asks for action server info; later calls skip that
    /// block. It then starts the country score refresh and location detection and opens the
    /// multiplayer powerups panel. On the other side it stores ToMultiplay = 5 and changes sides,
    /// and SetupWorld on the new map calls this again.
    /// </summary>
    protected void OnWishToPlayMultiplayerOrder(object sender, EventArgs e)
    {
		xmAnalytics.OpenMultiMenu();
		if (Game.SharedState.Side == ESide.Order)
		{
			if (Game.SharedState.GameType != EGameType.Multiplayer)
			{
				m_sharedPanels.OnFadeEvent -= OnFadeToStartSingleplayer;
				m_sharedPanels.OnFadeEvent += OnFadeToPlayMultiplayer;
				Game.SharedState.MapNumber = 1;
				Game.SharedState.GameType = EGameType.Multiplayer;
				
				Game.MainServerCommunications.RequestUpdateActionServerInfo();
			}
		
			m_sharedPanels.PowerupsPanelForMultiplayer.UpdatePowerupTimers();
			
			xmAnalytics.OpenOrderSpellMenu();
			m_sharedPanels.GeographicalScoringData.StartRefreshingCountriesWithScores();
			m_sharedPanels.DeviceLocationDetector.StartLocationDetection();
			m_panelManager.ShowPanel(m_sharedPanels.PowerupsPanelForMultiplayer);
			OnShowPanel(this, null);
		}
		else
		{
			UnityEngine.PlayerPrefs.SetInt("ToMultiplay", 5);
			OnChangeSide(null, null);
		}
    }
	/// <summary>
	/// Chaos counterpart of the handler above; only the side check and the analytics call differ.
	/// </summary>
	protected void OnWishToPlayMultiplayerChaos(object sender, EventArgs e)
	{
		if (Game.SharedState.Side == ESide.Chaos)
		{
			if (Game.SharedState.GameType != EGameType.Multiplayer)
			{
				m_sharedPanels.OnFadeEvent -= OnFadeToStartSingleplayer;
				m_sharedPanels.OnFadeEvent += OnFadeToPlayMultiplayer;
				Game.SharedState.MapNumber = 1;
				Game.SharedState.GameType = EGameType.Multiplayer;
				
				Game.MainServerCommunications.RequestUpdateActionServerInfo();
			}
		
			m_sharedPanels.PowerupsPanelForMultiplayer.UpdatePowerupTimers();
			
			xmAnalytics.OpenChaosSpellMenu();
			m_sharedPanels.GeographicalScoringData.StartRefreshingCountriesWithScores();
			m_sharedPanels.DeviceLocationDetector.StartLocationDetection();
			m_panelManager.ShowPanel(m_sharedPanels.PowerupsPanelForMultiplayer);
			OnShowPanel(this, null);
		}
		else
		{
			UnityEngine.PlayerPrefs.SetInt("ToMultiplay", 5);
			OnChangeSide(null, null);
		}
	}

	/// <summary>
	/// When returning from multiplayer, this restores the singleplayer fade handler and the
	/// Campaign game type before handling the battle.
	/// </summary>
	protected void OnBattleButtonClick(object sender, EventArgs e)
	{
		if(m_lockOtherEvent)
			return;
		
		if (Game.SharedState.GameType != EGameType.Campaign)
		{
			m_sharedPanels.OnFadeEvent += OnFadeToStartSingleplayer;
			m_sharedPanels.OnFadeEvent -= OnFadeToPlayMultiplayer;
			Game.SharedState.GameType = EGameType.Campaign;
		}
		
		// The button's FloatValue is the battle index. The AI shop level is index/5 on Chaos and
		// (index-1)/5 on Order, floored at 0. Order button 11 gives 2; Order button 0 gives 0
		// because -1/5 truncates to 0; Chaos button 4 gives 0.
		RelatedButtons.ButtonSelectedEventArgs eventArgs = (RelatedButtons.ButtonSelectedEventArgs)e;
		Button selectedButton = eventArgs.GetSelectedButton();
		int i = (int)selectedButton.FloatValue;
		
		ItemDataManager.ms_nAIShopLevel = Game.SharedState.Side == ESide.Order ? Math.Max(0, (i - 1) / 5) : Math.Max(0, i / 5);
		
		OnShowPanel(this, null);
		
		// On Order, button 0 is the tutorial and opens the replay confirmation. Other Order
		// buttons shift down by one, so button 6 selects map 5.
		if (Game.SharedState.Side == ESide.Order)
		{
			if ((int)selectedButton.FloatValue == 0)
			{
				m_panelManager.ShowPanel(m_messageConfirmToReplayTutorial);
				return;				
			}
			i--;
		}
		
		// The same index goes to the accept button, the selected battle and MapNumber before the
		// missions list is refreshed.
		m_missionsPanel.BtnRight.FloatValue = i;
		
		m_nSelectedBattle = i;
		Game.SharedState.MapNumber = i;
		
		m_missionsPanel.UpdateMissions();

		m_panelManager.ShowPanel(m_missionsPanel);

	}
	
	/// <summary>
	/// Hides the map buttons, then calls the Android activity's CallExit method through JNI.
	/// </summary>
	protected void OnShowQuitMessage(object sender, EventArgs e)
	{
		OnShowPanel(this, null);
		
		using (AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				currentActivity.Call("CallExit");
			}
		}
	}
	
	/// <summary>
	/// Runs whenever a panel opens. If the guided prompt is at step one and the shop opens from the
	/// shared panels, it moves to step two. The shop's gold, diamond and selection events are
	/// hooked, the first mask and caption go away, the hand moves over the shop, and mask two
	/// starts fading in. Every call hides the map buttons, dims the map and turns off zoom;
	/// OnHidePanel undoes this.
	/// </summary>
	protected void OnShowPanel(object sender, EventArgs e)
	{
        if (PlayerPrefs.HasKey("OpenPromptPanel") && PlayerPrefs.GetInt("OpenPromptPanel") == 0 && sender is SharedPanels)
        {//This code is used to guide players to changing left and right directions and to operating sufficient coins and diamonds.

            m_sharedPanels.ShopPanelCenter.SelectedItem = EMarketplaceItem.Warrior_Mercenary;
            m_sharedPanels.ShopPanelCenter.GoldEvevt += OnGoldEvevtBuy;
            m_sharedPanels.ShopPanelCenter.DiamondsEvent += OnDiamondsEventBuy;
            m_sharedPanels.ShopPanelCenter.ShopInput.SelectItemChangeHandle += OnSelectItemChangeHandle;

            // Any exception from the prompt objects is swallowed, so opening the panel carries on.
            try
            {
                if (m_mask1 != null) m_mask1.Deactivate();
                if (m_infoPrompUp1 != null) m_infoPrompUp1.SetAlpha(0f);
                if (m_infoPic != null) 
                {
                    // The hand's step-two position depends on the layout: both phone layouts share
                    // one point, and the tablet layout uses its own.
                    if (m_screenStyle == SCREENSTYLE.SCREEN_640_1136) m_infoPic.CenterPos = new FixedVector2(450 * FixNoStretch, 250 * FixNoStretch);
                    else if (m_screenStyle == SCREENSTYLE.SCREEN_640_960) m_infoPic.CenterPos = new FixedVector2(450 * FixNoStretch, 250 * FixNoStretch);
                    else m_infoPic.CenterPos = new FixedVector2(430.08f * FixNoStretch, 307.2f * FixNoStretch);
                    }
            }
            catch (System.Exception) { }
            m_maskAnimation2 = true;
        }
        else
        {
        }

        m_campaignMapButtons.Visible = false;
        m_battleMap.Dim = true;
        m_bZoomEnabled = false;
	}
    /// <summary>
    /// Prompt step after a gold purchase. It releases the scroll lock, hooks the shop's left and
    /// right scroll events, hides mask three and its caption and the hand, and shows the scroll
    /// arrows with their caption and text box.
    /// </summary>
    protected void OnGoldEvevtBuy(object sender, EventArgs e)
    {
        if (PlayerPrefs.HasKey("OpenPromptPanel") && PlayerPrefs.GetInt("OpenPromptPanel") == 0)
        {
            m_lockScrollEvent = false;
            m_sharedPanels.ShopPanelCenter.ShopInput.LeftScrollEventHandle += OnLeftScrollEventHandle;
            m_sharedPanels.ShopPanelCenter.ShopInput.RightScrollEventHandle += OnRightScrollEventHandle;
            try{
            if (m_mask3 != null) m_mask3.Deactivate();
            if (m_infoPrompUp3 != null) m_infoPrompUp3.SetAlpha(0f);
            if (m_leftBtn != null)
            {
                m_leftBtn.Alpha = 0f;
                m_rightBtn.Alpha = 0f;
            }
            if (m_infoPic != null)
            {
                m_infoPic.Alpha = 0f;
            }
            if (m_leftBtn != null) m_leftBtn.Alpha = 1f;
            if (m_rightBtn != null) m_rightBtn.Alpha = 1f;
            if (m_infoPrompUp4 != null) m_infoPrompUp4.SetAlpha(1f);
            if (m_infoPrompUpPic != null) m_infoPrompUpPic.Alpha = 1f;
            }catch (System.Exception) { }
        }
    }
    /// <summary>
    /// Diamond-purchase counterpart of OnGoldEvevtBuy, doing the same steps.
    /// </summary>
    protected void OnDiamondsEventBuy(object sender, EventArgs e)
    {
        if (PlayerPrefs.HasKey("OpenPromptPanel") && PlayerPrefs.GetInt("OpenPromptPanel") == 0)
        {
            m_lockScrollEvent = false;
            m_sharedPanels.ShopPanelCenter.ShopInput.LeftScrollEventHandle += OnLeftScrollEventHandle;
            m_sharedPanels.ShopPanelCenter.ShopInput.RightScrollEventHandle += OnRightScrollEventHandle;
            if (m_mask3 != null) m_mask3.Deactivate();
            if (m_infoPrompUp3 != null) m_infoPrompUp3.SetAlpha(0f);
            if (m_leftBtn != null)
            {
                m_leftBtn.Alpha = 0f;
                m_rightBtn.Alpha = 0f;
            }
            if (m_infoPic != null)
            {
                m_infoPic.Alpha = 0f;
            }
            if (m_leftBtn != null) m_leftBtn.Alpha = 1f;
            if (m_rightBtn != null) m_rightBtn.Alpha = 1f;
			if (m_infoPrompUp4 != null) m_infoPrompUp4.SetAlpha(1f);
            if (m_infoPrompUpPic != null) m_infoPrompUpPic.Alpha = 1f;
        }
    }
    /// <summary>
    /// Last prompt step. A scroll in either direction hides the arrows and caption, unlocks the
    /// other handlers and sets OpenPromptPanel to 1, so the prompt never starts again.
    /// </summary>
    protected void OnLeftScrollEventHandle(object sender, EventArgs e)
    {
        if (PlayerPrefs.HasKey("OpenPromptPanel") && PlayerPrefs.GetInt("OpenPromptPanel") == 0)
        {
            if (m_leftBtn != null) m_leftBtn.Alpha = 0f;
            if (m_rightBtn != null) m_rightBtn.Alpha = 0f;
            if (m_infoPrompUp4 != null) m_infoPrompUp4.SetAlpha(0f);
            if (m_infoPrompUpPic != null) m_infoPrompUpPic.Alpha = 0f;
            m_lockOtherEvent = false;
            if(PlayerPrefs.HasKey("OpenPromptPanel")) PlayerPrefs.SetInt("OpenPromptPanel", 1);
        }
    }
    /// <summary>
    /// Same steps as the left scroll.
    /// </summary>
    protected void OnRightScrollEventHandle(object sender, EventArgs e)
    {
        if (PlayerPrefs.HasKey("OpenPromptPanel") && PlayerPrefs.GetInt("OpenPromptPanel") == 0)
        {
            if (m_leftBtn != null) m_leftBtn.Alpha = 0f;
            if (m_rightBtn != null) m_rightBtn.Alpha = 0f;
            if (m_infoPrompUp4 != null) m_infoPrompUp4.SetAlpha(0f);
            if (m_infoPrompUpPic != null) m_infoPrompUpPic.Alpha = 0f;
            m_lockOtherEvent = false;
            if (PlayerPrefs.HasKey("OpenPromptPanel")) PlayerPrefs.SetInt("OpenPromptPanel", 1);
        }
    }
	/// <summary>
	/// Called from UpdateWorld when no panel is visible or hidden. It restores the map unless a
	/// multiplayer fade has cleared m_bAllowMapButtons.
	/// </summary>
	protected void OnHidePanel(object sender, EventArgs e)
	{
		if (m_bAllowMapButtons)
		{
			m_campaignMapButtons.Visible = true;
			m_battleMap.Dim = false;
			m_bZoomEnabled = true;
		}
	}

    /// <summary>
    /// Restores the first-pay button hidden when the panel opened. Once FirstPayBtn is 1, the
    /// button is removed from the map instead.
    /// </summary>
    protected void OnCloseFirstPayPanel(object sender, EventArgs e)
    {
        if (m_campaignMapButtons.BtnFirstPay != null)
            m_campaignMapButtons.BtnFirstPay.SetAlphaForAllStates(1);
        
        if (PlayerPrefs.GetInt("FirstPayBtn") == 1)
        {
            m_campaignMapButtons.HideFirstPay();
        }
    }
    protected void OnRestoreBtnPay(object sender, EventArgs e)
    {
	}

    /// <summary>
    /// With FirstPayBtn at 1, this calls the Android activity's Pay method with no argument and
    /// returns. Otherwise it calls Pay with a product string and logs the promotion click.
    /// </summary>
    protected void OnBuyFirstPay(object sender, EventArgs e)
    {
        if (PlayerPrefs.GetInt("FirstPayBtn") == 1)
        {
            using (AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    currentActivity.Call("Pay");
                }
            }
            return;
        }

        using (AndroidJavaClass up2 = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject currentActivity2 = up2.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                currentActivity2.Call("Pay", "001");
            }
        }
		xmAnalytics.ClickPromotionBuyBtn();
    }

    /// <summary>
    /// Prompt step three, when another shop item is selected. Mask two and its caption go away, the
    /// hand moves to a position for the layout, and mask three and its caption start fading in
    /// through Update.
    /// </summary>
    protected void OnSelectItemChangeHandle(object sender, EventArgs e)
    {
        try{
        if (m_mask2 != null) m_mask2.Deactivate();
        if (m_infoPrompUp2 != null) m_infoPrompUp2.SetAlpha(0f);
        if (m_infoPic != null) 
        {
            if (m_screenStyle == SCREENSTYLE.SCREEN_640_1136) m_infoPic.CenterPos = new FixedVector2(700 * FixNoStretch, 450 * FixNoStretch);
            else if (m_screenStyle == SCREENSTYLE.SCREEN_640_960) m_infoPic.CenterPos = new FixedVector2(Screen.width * 0.62f * FixNoStretch, Screen.height * 0.75f * FixNoStretch);
            else m_infoPic.CenterPos = new FixedVector2(593.92f * FixNoStretch, 514.56f * FixNoStretch);
        }
        }catch (System.Exception) { }
        m_maskAnimation3 = true;
        m_openArea = true;
    }
	/// <summary>
	/// Default fade handler for campaign starts. It plays the start sound, pushes the panel aside,
	/// records Singleplayer and fades out with the current side's loading art.
	/// </summary>
	protected void OnFadeToStartSingleplayer(object sender, EventArgs e)
	{
		Game.SoundPlayer.PlayOneShot(m_sndPlayGame);
        m_panelManager.PushCurrentPanelByItself();
		m_eOnFadeFinishAction = EOnFadeFinishAction.Singleplayer;
		StartFadingOutWithLoading(Game.SharedState.Side);
	}

    
    /// <summary>
    /// Order of work each frame: the battle map's early update runs before the base stage update.
    /// Then come the reward and offer checks, each panel's update, the hint bubbles and the
    /// loading-screen alpha. After those run the map-restore check, the long-press helper, and last
    /// the stability test driver.
    /// </summary>
    public override void UpdateWorld(World world, FixedPoint fDeltaTime)
    {
		m_battleMap.EarlyUpdate(fDeltaTime);

        base.UpdateWorld(world, fDeltaTime);
		
		CheckForRewards();
        CheckForExistingOneTimeOfferEnd();
		
		CheckForDailyRewardsAndUpdates();
		CheckForNewOneTimeOfferStart();
		
		m_sharedPanels.UpdateSharedPanels(fDeltaTime);

		m_selectSides.Update(fDeltaTime);
		m_achievementsPanel.Update(fDeltaTime);
		m_achievementsPanelLeft.Update(fDeltaTime);
		m_achievementsPanelRight.Update(fDeltaTime);

        m_oneTimeOfferTimer.Update(fDeltaTime);
		
		m_campaignMapButtons.Update(fDeltaTime);
		
		m_missionsPanel.Update(fDeltaTime);
		m_dialogConfirmQuit.Update(fDeltaTime);
		m_messageConfirmToReplayTutorial.Update(fDeltaTime);
		
		m_oneTimeOfferPanel.Update(fDeltaTime);
		m_optionsPanel.Update(fDeltaTime);
		m_AboutCompanyPanel.Update(fDeltaTime);
        m_firstPayPanel.Update(fDeltaTime);
		
		// The shop hint shows only while the first-time or offer flag is set, and then only when
		// no current panel is visible and the fade's visual phase is at its maximum.
		if (m_tapToShopMessage != null)
		{
            if (Game.SharedState.ShowClickOnShopFirstTime || Game.SharedState.ShowClickOnShopOffer)
            {
                m_tapToShopMessage.Visible = ((m_panelManager.CurrentPanel != null && m_panelManager.CurrentPanel.Visible) || !m_fade.VisualPhase.IsAtMax()) ? false : true;
                m_tapToShopMessage.UpdateBasic(fDeltaTime);
		    }
            else
            {
                m_tapToShopMessage.Hide();
            }
        }
		
		// The difficulty hint sits 160 scaled units left of the difficulty button while the
		// missions panel is fully shown and the choice is still pending.
		if (m_tapDifficultyMessage != null)
		{
			if (m_missionsPanel.VisibilityPhase.IsAtMax() && Game.SharedState.ShowSelectDifficulty)
			{
				Entity2D buttonEntity = m_missionsPanel.BtnLeft.Entity;
				FixedVector2 vCenterPosNextTo = buttonEntity.CenterPos + new FixedVector2(-160 * FixNoStretch, 20 * FixNoStretch);
				m_tapDifficultyMessage.ShowNextTo(vCenterPosNextTo);
				m_tapDifficultyMessage.UpdateBasic(fDeltaTime);
			}
			else
			{
				m_tapDifficultyMessage.Hide();
			}
		}

        // The powerup hints appear only on map 1, outside multiplayer, with the campaign powerups
        // panel fully shown. They first point at the repair spell until it is selected, then at
        // the three start buttons side by side; otherwise all four are hidden.
        if (m_tapRepairMessage != null)
        {
            if (Game.SharedState.MapNumber == 1 && m_sharedPanels.PowerupsPanelForCampaign.VisibilityPhase.IsAtMax() && Game.SharedState.GameType != EGameType.Multiplayer)
            {
				if (!m_sharedPanels.PowerupsPanelForCampaign.IsRepairSelected())
				{
					m_tapRepairMessage.ShowNextTo(m_sharedPanels.PowerupsPanelForCampaign.CenterPos + new FixedVector2(-385 * FixNoStretch, 55 * FixNoStretch));
					m_tapRepairMessage.UpdateBasic(fDeltaTime);
					m_tapNormalStartMessage.Hide();
					m_tapBetterStartMessage.Hide();
					m_tapBestStartMessage.Hide();
				}
				else
				{
					
					m_tapNormalStartMessage.ShowNextTo(m_sharedPanels.PowerupsPanelForCampaign.CenterPos + new FixedVector2(-395 * FixNoStretch, 195 * FixNoStretch));
					m_tapNormalStartMessage.UpdateBasic(fDeltaTime);
					
					m_tapBetterStartMessage.ShowNextTo(m_sharedPanels.PowerupsPanelForCampaign.CenterPos + new FixedVector2(-180 * FixNoStretch, 195 * FixNoStretch));
					m_tapBetterStartMessage.UpdateBasic(fDeltaTime);
					
					m_tapBestStartMessage.ShowNextTo(m_sharedPanels.PowerupsPanelForCampaign.CenterPos + new FixedVector2(30 * FixNoStretch, 195 * FixNoStretch));
					m_tapBestStartMessage.UpdateBasic(fDeltaTime);
					
					m_tapRepairMessage.Hide();
				}
            }
            else
            {
                m_tapRepairMessage.Hide();
				m_tapNormalStartMessage.Hide();
				m_tapBetterStartMessage.Hide();
				m_tapBestStartMessage.Hide();
            }
        }

		// The daily reward panel is created only when a reward is shown, hence the null check.
		if (m_dailyRewardPanel != null)
		{
			m_dailyRewardPanel.Update(fDeltaTime);
		}
		if (m_messageNewVersionIsAvailable != null)
		{
			m_messageNewVersionIsAvailable.Update(fDeltaTime);
		}
		m_systemInfoPrivacyPolicy.Update(fDeltaTime);
		m_systemInfoTermsOfService.Update(fDeltaTime);
		m_battleMap.Update(fDeltaTime);
		
		// The loading text and logo follow the fade's visual phase, so they appear as the screen
		// fades out.
		if(m_textLoading != null)
		{
			m_textLoading.Alpha = m_fade.VisualPhase.Value;
		}
		
		if(m_spriteBattleTowersLogo != null)
		{
			m_spriteBattleTowersLogo.Alpha = m_fade.VisualPhase.Value;
		}
		
		// The map comes back only when the panel manager has no hidden panels and its current
		// panel is missing or not visible.
		if(m_panelManager.GetHiddenPanelsCount() == 0 && (m_panelManager.CurrentPanel == null || !m_panelManager.CurrentPanel.Visible))
		{
			OnHidePanel(this, null);
		}

        UpdateHelper(fDeltaTime);

        #region Stability Testing

        // Automated stability test that acts once every 5 seconds after DebugStabilityTimer. In
        // the first 30 seconds of the level it closes the current panel, or opens the shop when
        // none is open. After that it presses normal start if the powerups panel is up, adding 55
        // seconds so the next action waits 60. Failing that, it accepts the mission, closes any
        // other panel, or clicks the battle button with the highest FloatValue.
        if (Game.SharedState.DebugStabilityTesting)
        {
                if (Game.SharedState.DebugStabilityTimer + 5 < Time.timeSinceLevelLoad)
                {
                    if (Time.timeSinceLevelLoad <= 30)
                    {
                        if (m_panelManager.CurrentPanel != null)
                        {
                            
                            m_sharedPanels.OnPanelCloseButtonClick(null, null);
                        }
                        else
                        {
                           
                            m_sharedPanels.OnShowShopPanel(null, null);
                        }
                    }
                    else
                    {
                        if (m_sharedPanels.PowerupsPanelForCampaign.Visible)
                        {
                            
                            m_sharedPanels.PowerupsPanelForCampaign.BtnNormalStart.RaiseOnClickEvent();
							Game.SharedState.DebugStabilityTimer += 55;
                        }
                        else if (m_missionsPanel.Visible)
                        {
                           
                            m_missionsPanel.BtnRight.RaiseOnClickEvent();
                        }
                        else if (m_panelManager.CurrentPanel != null)
                        {
                            m_sharedPanels.OnPanelCloseButtonClick(null, null);
                        }
                        else
                        {
                            //find last level to click on 'em
                            Button maxButton = null;
                            // Keeps the button with the highest battle index; the first button
                            // fills maxButton while it is still null.
                            foreach (Button butt in m_battleMap.BattleButtons.List)
                            {
                                if (maxButton == null || maxButton.FloatValue < butt.FloatValue)
                                {
                                    maxButton = butt;
                                }
                            }
                            
                            if (maxButton != null)
                            {
                                
                                m_battleMap.BattleButtons.RaiseOnClickEvent(maxButton);
                            }
                        }
                    }
					Game.SharedState.DebugStabilityTimer += 5;
                }
            }
        #endregion

    }
	
	/// <summary>
	/// Unity immediate-mode GUI, called for each GUI event. The password field edits
	/// SharedState.PrivatePassword directly and allows at most 12 characters. GUI.skin.textField
	/// and GUI.skin.window are the skin's own style objects, so the alignment, size and font set
	/// here stay on the skin.
	/// </summary>
	public void OnGUI()
	{
		if (m_sharedPanels != null && m_sharedPanels.PasswordDialog != null)
		{
			Rect rectWindow = m_sharedPanels.PasswordDialog.RectPassword;
			
			GUIStyle styleTextField = GUI.skin.textField;
			styleTextField.alignment = TextAnchor.MiddleCenter;
			styleTextField.fontSize = 28;
			styleTextField.fontStyle = FontStyle.Bold;
			
			Game.SharedState.PrivatePassword = GUI.PasswordField(rectWindow, Game.SharedState.PrivatePassword, '*', 12, styleTextField);
		}
		
		if (m_systemInfoPrivacyPolicy != null && m_systemInfoTermsOfService != null)
		{
			// The privacy policy wins when both windows are visible. The window rectangle is the
			// panel background centred on the panel: centre (400, 300) with a 600×400 background
			// gives Rect(100, 100, 600, 400). FocusWindow keeps window 0 in front.
			if (m_systemInfoPrivacyPolicy.VisibilityPhase.Value > 0 || m_systemInfoTermsOfService.VisibilityPhase.Value > 0)
			{
				SystemInfoWindow systemInfoWindow = m_systemInfoPrivacyPolicy.VisibilityPhase.Value > 0 ? m_systemInfoPrivacyPolicy : m_systemInfoTermsOfService;
				string texTitle = systemInfoWindow.SpecialTitle;
				
				GUIStyle styleWindow = GUI.skin.window;
				styleWindow.font = m_fontSystemTitle;
				
				Rect rectWindow = new Rect((systemInfoWindow.CenterPos.x-systemInfoWindow.SpritePanelBackground.Width*0.5f).ToFloat(), (systemInfoWindow.CenterPos.y-systemInfoWindow.SpritePanelBackground.Height*0.5f).ToFloat(), systemInfoWindow.SpritePanelBackground.Width.ToFloat(), systemInfoWindow.SpritePanelBackground.Height.ToFloat());
				GUI.Window(0, rectWindow, DoMyWindow, texTitle, styleWindow);
				GUI.FocusWindow(0);
			}
			else
			{
				m_vTextAreaScrollPosition = Vector2.zero;
			}
		}
	}

    /// <summary>
    /// Coroutine: waits 0.1 seconds, sends progress, then loads the robot singleplayer level.
    /// </summary>
    IEnumerator LoadSinglePVP()
    {
        yield return new WaitForSeconds(0.1f);
        Game.MainServerCommunications.SendProgressUpdate();
        loadSingleRobotPlayerLevel();
    }
	
	/// <summary>
	/// Window body drawn by GUI.Window, choosing the window by the same rule as OnGUI. The scroll
	/// view is 20 pixels narrower and 50 shorter than the panel. That leaves room for a 100×20
	/// close button centred 26 pixels from the bottom, which plays the click and closes the current
	/// panel.
	/// </summary>
	protected void DoMyWindow(int windowID)
	{
		SystemInfoWindow systemInfoWindow = m_systemInfoPrivacyPolicy.VisibilityPhase.Value > 0 ? m_systemInfoPrivacyPolicy : m_systemInfoTermsOfService;
        
		float width = systemInfoWindow.SpritePanelBackground.Width.ToFloat();
		float height = systemInfoWindow.SpritePanelBackground.Height.ToFloat();
		
		string strText = systemInfoWindow.InfoText;
		
        m_vTextAreaScrollPosition = GUILayout.BeginScrollView(m_vTextAreaScrollPosition, GUILayout.Width(width-20), GUILayout.Height(height-50));
		GUI.skin.box.wordWrap = true;
		GUI.skin.box.font = m_fontSystemText;
		GUILayout.Box(strText);


        GUILayout.EndScrollView();


		// A copy of the button style, so the font change applies only to this button.
		GUIStyle styleCloseButton = new GUIStyle(GUI.skin.button);
		styleCloseButton.font = m_fontSystemText;
        if (GUI.Button(new Rect(width / 2 - 50, height - 26,
			100, 20), Game.SharedState.Texts.GetText("Close"), styleCloseButton))
        {
			Game.SoundPlayer.PlayOneShot(m_sndMenuClick);
			m_panelManager.CloseCurrentPanel();
        }

    }

    /// <summary>
    /// Parses a '*'-separated purchase result. When field 1 is 8.00, field 2 is 0 and the current
    /// currency is FirstPay, it credits 48 diamonds and 9999 gold. Fields are read by position;
    /// "x*8.00*0" qualifies.
    /// </summary>
    protected void OnFirstPaySucceed(string info)
    {
        string[] temp = info.Split(new char[] { '*' });
        Debug.Log("temp[1] is : " + temp[1]);
        if (temp[1] != null && temp[1] != string.Empty && temp[2] != null && temp[2] == "0" && Game.SharedState.m_eCurrency == ECurrency.FirstPay && temp[1] == "8.00")
        {
            Game.SharedState.PlayerDiamonds.Inc(48);
            Game.SharedState.PlayerGold.Inc(9999); 
        }
    }
	
	private void OnEnable()
	{
	}
	
	private void OnDisable()
	{
	}

    /// <summary>
    /// Starts the prompt coroutine by name with a one-second delay; the coroutine picks the layout
    /// first and then waits.
    /// </summary>
    private void Awake()
    {
        this.StartCoroutine("OpenPromptPanel", 1f);
    }
    
    private void Start()
    {
    }

    /// <summary>
    /// Chooses a layout group: exactly 960×640 and 1136×640 get their own layouts, and sizes that
    /// are whole multiples of 1024×768, such as 2048×1536, get the tablet layout. Anything else
    /// falls back to 1136×640. After the delay, the prompt starts only once ever (no
    /// OpenPromptPanel key), on the Order side, after a victory, with exactly two won Order maps.
    /// </summary>
    private IEnumerator OpenPromptPanel(float time)
    {
        if (Screen.width == 960 && Screen.height == 640)
        {
            m_screenStyle = SCREENSTYLE.SCREEN_640_960;
        }
        else if (Screen.width == 1136 && Screen.height == 640)
        {
            m_screenStyle = SCREENSTYLE.SCREEN_640_1136;
        }
        else if ((Screen.width % 1024 == 0) && (Screen.height % 768 == 0))
        {
            m_screenStyle = SCREENSTYLE.SCREEN_768_1024;
        }
        else
        {
            m_screenStyle = SCREENSTYLE.SCREEN_640_1136;
        }

        yield return new WaitForSeconds(time);
        if (Game != null && !PlayerPrefs.HasKey("OpenPromptPanel") && Game.SharedState.WonOrderMaps == 2 && Game.SharedState.Side == ESide.Order && Game.SharedState.LastGame == ELastGame.Victory)
        {	
            // Key value 0 marks the prompt as running. Both locks are set, so other handlers
            // ignore clicks until the scroll step or SkipTutorial releases them.
            PlayerPrefs.SetInt("OpenPromptPanel", 0);
            m_lockScrollEvent = true;
            m_lockOtherEvent = true;
            // Step one (mask one, the hand and the first caption) is built only if step two has
            // not already started.
            if (!m_maskAnimation2)
            {
                m_mask1 = Game.World.Sprites.Create();
                m_mask1.Texture = m_commonElements.m_texTutorials[0];
                m_mask1.ResizeToTextureFixNoStretch();
                m_mask1.Depth = 40;
                if (m_screenStyle == SCREENSTYLE.SCREEN_640_1136)
                {
                    m_mask1.CenterPos = new FixedVector2(525 * FixNoStretch, 360 * FixNoStretch);
                    m_mask1.Width = 1200 * FixNoStretch;
                    m_mask1.Height = 900 * FixNoStretch;
                }
                else if (m_screenStyle == SCREENSTYLE.SCREEN_640_960)
                {
                    m_mask1.CenterPos = new FixedVector2(525 * FixNoStretch, 360 * FixNoStretch);
                    m_mask1.Width = 1200 * FixNoStretch;
                    m_mask1.Height = 900 * FixNoStretch;
                }
                else
                {
                    m_mask1.CenterPos = new FixedVector2(525 * FixNoStretch, 360 * FixNoStretch);
                    m_mask1.Width = 1200 * FixNoStretch;
                    m_mask1.Height = 900 * FixNoStretch;
                }
                m_mask1.Alpha = 0f;
                m_maskAnimation1 = true;

                m_infoPic = Game.World.Sprites.Create();
                m_infoPic.Texture = m_tutorialElements.m_texHandFloating;
                m_infoPic.ResizeToTextureFixNoStretch();
                m_infoPic.Depth = 41;
                if (m_screenStyle == SCREENSTYLE.SCREEN_640_1136) m_infoPic.CenterPos = new FixedVector2(120 * FixNoStretch, 80 * FixNoStretch);
                else if (m_screenStyle == SCREENSTYLE.SCREEN_640_960) m_infoPic.CenterPos = new FixedVector2(120 * FixNoStretch, 80 * FixNoStretch);
                else m_infoPic.CenterPos = new FixedVector2(122.88f * FixNoStretch, 115.200005f * FixNoStretch);
                m_maskAnimation1 = true;

                m_infoPrompUp1 = new InfoText(Game.World, m_commonElements.FontSmall, Game.SharedState.Side, 0.9f);
                m_infoPrompUp1.Allignment = InfoText.EAlignment.Center;
                if (m_screenStyle == SCREENSTYLE.SCREEN_640_1136) m_infoPrompUp1.SetText(new Vector2(350 * (float)FixNoStretch, 100 * (float)FixNoStretch), new FixedVector2(1024 * FixNoStretch, 1024 * FixNoStretch), Game.SharedState.Texts.GetText("ClickToUpDataPanel"));
                else if (m_screenStyle == SCREENSTYLE.SCREEN_640_960) m_infoPrompUp1.SetText(new Vector2(350 * (float)FixNoStretch, 100 * (float)FixNoStretch), new FixedVector2(1024 * FixNoStretch, 1024 * FixNoStretch), Game.SharedState.Texts.GetText("ClickToUpDataPanel"));
                else m_infoPrompUp1.SetText(new Vector2(350 * (float)FixNoStretch, 100 * (float)FixNoStretch), new FixedVector2(1024 * FixNoStretch, 1024 * FixNoStretch), Game.SharedState.Texts.GetText("ClickToUpDataPanel"));
                m_infoPrompUp1.SetDepth(41);
                m_infoPrompUp1.SetColour(Global.Consts.UI.FontColour.OrderDiamondsCurrency);
                m_infoPrompUp1.OverallScale = 1.2f;
                m_infoPrompUp1.RowSpacingMult = 1.0f;
                m_infoPrompUp1.SetAlpha(1f);
            }

            // Step two objects stay transparent until OnShowPanel starts mask two.
            if (!m_maskAnimation3)
            {
                m_mask2 = Game.World.Sprites.Create();
                m_mask2.Texture = m_commonElements.m_texTutorials[1];
                m_mask2.ResizeToTextureFixNoStretch();
                m_mask2.Depth = 40;
                if (m_screenStyle == SCREENSTYLE.SCREEN_640_1136)
                {
                    m_mask2.CenterPos = new FixedVector2(425 * FixNoStretch, 262 * FixNoStretch);
                    m_mask2.Width = 1000 * FixNoStretch;
                    m_mask2.Height = 720 * FixNoStretch;
                }
                else if (m_screenStyle == SCREENSTYLE.SCREEN_640_960)
                {
                    m_mask2.CenterPos = new FixedVector2(Screen.width * 0.42f * FixNoStretch, Screen.height * 0.44f * FixNoStretch);
                    m_mask2.Width = Screen.width * FixNoStretch;
                    m_mask2.Height = Screen.height * FixNoStretch;
                }
                else
                {
                    m_mask2.CenterPos = new FixedVector2(399.36f * FixNoStretch, 330.24f * FixNoStretch);
                    m_mask2.Width = 1024 * FixNoStretch;
                    m_mask2.Height = 768 * FixNoStretch;
                }
                m_mask2.Alpha = 0f;

                m_infoPrompUp2 = new InfoText(Game.World, m_commonElements.FontSmall, Game.SharedState.Side, 0.9f);
                m_infoPrompUp2.Allignment = InfoText.EAlignment.Center;
                if (m_screenStyle == SCREENSTYLE.SCREEN_640_1136) m_infoPrompUp2.SetText(new Vector2(Screen.width / 2 * (float)FixNoStretch, Screen.height * 0.65f * (float)FixNoStretch), new FixedVector2(1024 * FixNoStretch, 1024 * FixNoStretch), Game.SharedState.Texts.GetText("UpPowerData"));
                else if (m_screenStyle == SCREENSTYLE.SCREEN_640_960) m_infoPrompUp2.SetText(new Vector2(Screen.width / 2 * (float)FixNoStretch, Screen.height * 0.6f * (float)FixNoStretch), new FixedVector2(1024 * FixNoStretch, 1024 * FixNoStretch), Game.SharedState.Texts.GetText("UpPowerData"));
                else m_infoPrompUp2.SetText(new Vector2(512 * (float)FixNoStretch, 499.19998f * (float)FixNoStretch), new FixedVector2(1024 * FixNoStretch, 1024 * FixNoStretch), Game.SharedState.Texts.GetText("UpPowerData"));
                m_infoPrompUp2.SetDepth(41);
                m_infoPrompUp2.SetColour(Global.Consts.UI.FontColour.OrderDiamondsCurrency);
                m_infoPrompUp2.OverallScale = 1.2f;
                m_infoPrompUp2.RowSpacingMult = 1.0f;
                m_infoPrompUp2.SetAlpha(0f);
            }

            // Step three and the scroll step are built on every start of the prompt, all
            // transparent; OnSelectItemChangeHandle and the purchase handlers reveal them.
            m_mask3 = Game.World.Sprites.Create();
            m_mask3.Texture = m_commonElements.m_texTutorials[2];
            m_mask3.ResizeToTextureFixNoStretch();
            m_mask3.Depth = 40;
            if (m_screenStyle == SCREENSTYLE.SCREEN_640_1136)
            {
                m_mask3.CenterPos = new FixedVector2(430 * FixNoStretch, 250 * FixNoStretch);
                m_mask3.Width = 1000 * FixNoStretch;
                m_mask3.Height = 600 * FixNoStretch;
            }
            else if (m_screenStyle == SCREENSTYLE.SCREEN_640_960)
            {
                m_mask3.CenterPos = new FixedVector2(Screen.width * 0.43f * FixNoStretch, Screen.height * 0.425f * FixNoStretch);
                m_mask3.Width = Screen.width * FixNoStretch;
                m_mask3.Height = Screen.height * FixNoStretch;
            }
            else
            {
                m_mask3.CenterPos = new FixedVector2(399.36f * FixNoStretch, 276.48f * FixNoStretch);
                m_mask3.Width = 1024 * FixNoStretch;
                m_mask3.Height = 768 * FixNoStretch;
            }
            m_mask3.Alpha = 0f;

            m_leftBtn = Game.World.Sprites.Create();
            m_leftBtn.Texture = m_tutorialElements.m_texNarrators[7];
            m_leftBtn.ResizeToTextureFixNoStretch();
            m_leftBtn.Depth = 41;
            m_leftBtn.Scale = 1.0f;
            if (m_screenStyle == SCREENSTYLE.SCREEN_640_1136) m_leftBtn.CenterPos = new FixedVector2(325 * FixNoStretch, 200 * FixNoStretch);
            else if (m_screenStyle == SCREENSTYLE.SCREEN_640_960) m_leftBtn.CenterPos = new FixedVector2(Screen.width * 0.3f * FixNoStretch, Screen.height * 0.3f * FixNoStretch);
            else m_leftBtn.CenterPos = new FixedVector2(286.72f * FixNoStretch, 230.40001f * FixNoStretch);
            m_leftBtn.Alpha = 0f;

            m_rightBtn = Game.World.Sprites.Create();
            m_rightBtn.Texture = m_tutorialElements.m_texNarrators[8];
            m_rightBtn.ResizeToTextureFixNoStretch();
            m_rightBtn.Depth = 41;
            m_rightBtn.Scale = 1.0f;
            if (m_screenStyle == SCREENSTYLE.SCREEN_640_1136) m_rightBtn.CenterPos = new FixedVector2(525 * FixNoStretch, 200 * FixNoStretch);
            else if (m_screenStyle == SCREENSTYLE.SCREEN_640_960) m_rightBtn.CenterPos = new FixedVector2(Screen.width * 0.535f * FixNoStretch, Screen.height * 0.3f * FixNoStretch);
            else m_rightBtn.CenterPos = new FixedVector2(512f * FixNoStretch, 230.40001f * FixNoStretch);
            m_rightBtn.Alpha = 0f;

            m_infoPrompUp4 = new InfoText(Game.World, m_commonElements.FontSmall, Game.SharedState.Side, 0.9f);
            m_infoPrompUp4.Allignment = InfoText.EAlignment.Center;
            if (m_screenStyle == SCREENSTYLE.SCREEN_640_1136) m_infoPrompUp4.SetText(new Vector2(Screen.width / 2 * (float)FixNoStretch, Screen.height * 0.6f * (float)FixNoStretch), new FixedVector2(1024 * FixNoStretch, 1024 * FixNoStretch), Game.SharedState.Texts.GetText("ScrollToLeftAndRight"));
            else if (m_screenStyle == SCREENSTYLE.SCREEN_640_960) m_infoPrompUp4.SetText(new Vector2(Screen.width / 2 * (float)FixNoStretch, Screen.height * 0.6f * (float)FixNoStretch), new FixedVector2(1024 * FixNoStretch, 1024 * FixNoStretch), Game.SharedState.Texts.GetText("ScrollToLeftAndRight"));
            else m_infoPrompUp4.SetText(new Vector2(512 * (float)FixNoStretch, 460.80002f * (float)FixNoStretch), new FixedVector2(1024 * FixNoStretch, 1024 * FixNoStretch), Game.SharedState.Texts.GetText("ScrollToLeftAndRight"));
            m_infoPrompUp4.SetDepth(41);
            m_infoPrompUp4.SetColour(Color.black);
            m_infoPrompUp4.OverallScale = 1.2f;
            m_infoPrompUp4.RowSpacingMult = 1.0f;
            m_infoPrompUp4.SetAlpha(0f);

            m_infoPrompUpPic = Game.World.Sprites.Create();
            m_infoPrompUpPic.Texture = m_tutorialElements.m_texTextBoxes[1];
            m_infoPrompUpPic.ResizeToTextureFixNoStretch();
            m_infoPrompUpPic.Depth = 40;
            if (m_screenStyle == SCREENSTYLE.SCREEN_640_1136) m_infoPrompUpPic.CenterPos = new FixedVector2(Screen.width / 2 * (float)FixNoStretch, Screen.height * 0.59f * (float)FixNoStretch);
            else if (m_screenStyle == SCREENSTYLE.SCREEN_640_960) m_infoPrompUpPic.CenterPos = new FixedVector2(Screen.width / 2 * (float)FixNoStretch, Screen.height * 0.59f * (float)FixNoStretch);
            else m_infoPrompUpPic.CenterPos = new FixedVector2(512 * (float)FixNoStretch, 453.12f * (float)FixNoStretch);
            // The text box is stretched to 2.4 times its texture width.
            m_infoPrompUpPic.Width *= 2.4f;
            m_infoPrompUpPic.Alpha = 0f;

            m_infoPrompUp3 = new InfoText(Game.World, m_commonElements.FontSmall, Game.SharedState.Side, 0.9f);
            m_infoPrompUp3.Allignment = InfoText.EAlignment.Center;
            if (m_screenStyle == SCREENSTYLE.SCREEN_640_1136) m_infoPrompUp3.SetText(new Vector2(Screen.width / 2 * (float)FixNoStretch, Screen.height * 0.85f * (float)FixNoStretch), new FixedVector2(1024 * FixNoStretch, 1024 * FixNoStretch), Game.SharedState.Texts.GetText("PayGoldForUpdateData"));
            else if (m_screenStyle == SCREENSTYLE.SCREEN_640_960) m_infoPrompUp3.SetText(new Vector2(Screen.width * 0.45f * (float)FixNoStretch, Screen.height * 0.82f * (float)FixNoStretch), new FixedVector2(1024 * FixNoStretch, 1024 * FixNoStretch), Game.SharedState.Texts.GetText("PayGoldForUpdateData"));
            else m_infoPrompUp3.SetText(new Vector2(460.8f * (float)FixNoStretch, 610.56f * (float)FixNoStretch), new FixedVector2(1024 * FixNoStretch, 1024 * FixNoStretch), Game.SharedState.Texts.GetText("PayGoldForUpdateData"));
            m_infoPrompUp3.SetDepth(41);
            m_infoPrompUp3.SetColour(Global.Consts.UI.FontColour.OrderDiamondsCurrency);
            m_infoPrompUp3.OverallScale = 1.2f;
            m_infoPrompUp3.RowSpacingMult = 1.0f;
            m_infoPrompUp3.SetAlpha(0f);
        }
    }

    /// <summary>
    /// Hides every prompt object, stops all mask animations, releases m_lockOtherEvent and marks
    /// the prompt done if its key exists. m_lockScrollEvent is left unchanged.
    /// </summary>
    public void SkipTutorial()
    {
        if (m_infoPrompUp1 != null) m_infoPrompUp1.SetAlpha(0f);
        if (m_infoPrompUp2 != null) m_infoPrompUp2.SetAlpha(0f);
        if (m_infoPrompUp3 != null) m_infoPrompUp3.SetAlpha(0f);
        if (m_infoPrompUp4 != null) m_infoPrompUp4.SetAlpha(0f);
        if (m_infoPrompUpPic != null) m_infoPrompUpPic.Alpha = 0f;
        if (m_mask1 != null) m_mask1.Alpha = 0f;
        if (m_infoPic != null) m_infoPic.Alpha = 0f;
        if (m_mask2 != null) m_mask2.Alpha = 0f;
        if (m_mask3 != null) m_mask3.Alpha = 0f;
        if (m_leftBtn != null) m_leftBtn.Alpha = 0f;
        if (m_rightBtn != null) m_rightBtn.Alpha = 0f;
        m_maskAnimation1 = false;
        m_maskAnimation2 = false;
        m_maskAnimation3 = false;
        m_lockOtherEvent = false;
        if(PlayerPrefs.HasKey("OpenPromptPanel")) PlayerPrefs.SetInt("OpenPromptPanel", 1);
    }

    /// <summary>
    /// Unity per-frame animation for the prompt and the loading text, separate from UpdateWorld.
    /// Each active mask gains 0.03 alpha per frame, so from 0 it passes 1.0 after 34 frames and
    /// stops. Masks two and three also set their captions fully visible.
    /// </summary>
    private void Update()
    {
        if (m_maskAnimation1 && m_mask1 != null && m_mask1.Activated)
        {
            m_mask1.Alpha += 0.03f;
            if (m_mask1.Alpha > 1.0f)
            {
                m_maskAnimation1 = false;
            }
        }
        if (m_maskAnimation2 && m_mask2 != null && m_mask2.Activated)
        {
            m_mask2.Alpha += 0.03f;
            if (m_mask2.Alpha > 1.0f)
            {
                m_maskAnimation2 = false;
            }
            m_infoPrompUp2.SetAlpha(1f);
        }
        if (m_maskAnimation3 && m_mask3 != null && m_mask3.Activated)
        {
            m_mask3.Alpha += 0.03f;
            if (m_mask3.Alpha > 1.0f)
            {
                m_maskAnimation3 = false;
            }
            m_infoPrompUp3.SetAlpha(1f);
        }
        // The hand pulses: its scale grows by 0.015 per frame up to 1.6, then shrinks back to 1.2,
        // and repeats.
        if (m_infoPic != null)
        {
            if (m_scaleState == SCALECHANGE.TOLARGE)
            {
                m_infoPic.Scale += 0.015f;
                if (m_infoPic.Scale.ToFloat() >= 1.6f)
                {
                    m_scaleState = SCALECHANGE.TOSMALL;
                }
            }
            else
            {
                m_infoPic.Scale -= 0.015f;
                if (m_infoPic.Scale.ToFloat() <= 1.2f)
                {
                    m_scaleState = SCALECHANGE.TOLARGE;
                }
            }
        }
        // Both arrows pulse together between 1.0 and 1.4 at 0.01 per frame, with the left arrow's
        // scale deciding when to turn.
        if (m_leftBtn != null && m_rightBtn != null)
        {
            if (m_scrollBtnState == SCALECHANGE.TOLARGE)
            {
                m_leftBtn.Scale += 0.01f;
                m_rightBtn.Scale += 0.01f;
                if (m_leftBtn.Scale.ToFloat() >= 1.4f)
                {
                    m_scrollBtnState = SCALECHANGE.TOSMALL;
                }
            }
            else
            {
                m_leftBtn.Scale -= 0.01f;
                m_rightBtn.Scale -= 0.01f;
                if (m_leftBtn.Scale.ToFloat() <= 1.0f)
                {
                    m_scrollBtnState = SCALECHANGE.TOLARGE;
                }
            }
        }
        // Every 0.05 seconds the counter advances and the suffix cycles through ".  ", ".. ",
        // "..." and "   ", always three characters, after the Loading text.
        if (m_textLoading != null)
        {
            if (Time.time >= (float)m_currentTime + 0.05f)
            {
                string text = string.Empty;
                m_TextAnimationNum++;
                if (m_TextAnimationNum == 1)
                {
                    text = ".  ";
                }
                else if (m_TextAnimationNum == 2)
                {
                    text = ".. ";
                }
                else if (m_TextAnimationNum == 3)
                {
                    text = "...";
                }
                else
                {
                    m_TextAnimationNum = 0;
                    text = "   ";
                }
                m_textLoading.Value = Game.SharedState.Texts.GetText("Loading") + text;
                m_textLoading.ResizeToFitTextFixNoStretch();
                m_currentTime = Time.time;
            }
        }
    }
}
