/*
 * Runs the after-battle results screen. On entry it updates battle statistics, campaign progress
 * and a running FPS average, and computes the gold and diamond rewards. It also builds the
 * missions panel, shared panels, hint bubbles and a fade. Each frame, UpdateWorld steps the
 * EEndGameStage machine: it shows the panel, pays diamonds one at a time, then counts gold up, and
 * a tap jumps to paying everything through ForceGiveAllRewardsRightNow. Exit handlers store a
 * follow-up in m_eOnFadeFinishedAction and start a fade-out. OnFadeFinished then pays anything
 * still pending, saves shared state and loads the next scene or stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ClashOfLights;

/// <summary>
/// A Stage driven through SetupWorld, UpdateWorld and CleanupWorld; SetupWorld has to run first,
/// since UpdateWorld uses the missions panel, shared panels and fade it creates.
/// </summary>
public class EndGame : Stage
{
	/// <summary>
	/// Named drawing layers listed from lowest to highest; MAX equals the count of layers declared
	/// before it.
	/// </summary>
	public enum EDepth
	{
		D00_Default,
		D01_Background,
		D02_ResultBox,
		D03_Results,
		D11_ShopPanel,
		D11_ShopStuff1,
		D11_ShopStuff2,
		D11_ShopStuff3,
		D12_CurrencyPanel,
		D12_CurrencyStuff1,
		D12_CurrencyStuff2,
		D12_CurrencyStuff3,
		D13_MissionPanel,
		D13_MissionStuff1,
		D13_MissionStuff2,
		D13_MissionStuff3,
		D14_PowerupsPanel,
		D14_PowerupsStuff1,
		D14_PowerupsStuff2,
		D14_PowerupsStuff3,
		D14_PowerupsStuff4,
		D14_PowerupsStuff5,
		D14_PowerupsStuff6,
		D14_PowerupsStuff7,
		D15_PurchasePanel,
		D15_PurchaseStuff1,
		D15_PurchaseStuff2,
		D15_PurchaseStuff3,
		D16_LoginPanel,
		D16_LoginPanelStuff1,
		D16_LoginpanelStuff2,
		D17_MessageBox,
		D19_Fade,
		D20_AboveFade,
		D21_Topmost,
		MAX
	}

	/// <summary>
	/// What OnFadeFinished does when a fade completes; Nothing is the value during the opening
	/// fade-in, so the end of that fade loads nothing.
	/// </summary>
	protected enum EOnFadeFinishAction
	{
		Nothing,
		CampaignMap,
		Replay,
		EndCampaign
	}

	/// <summary>
	/// Steps of the reward animation, advanced in declaration order by EndGameAnimations.
	/// BeforeDiamondsReward skips to BeforeGoldReward when no diamonds are due, and
	/// ForceGiveAllRewardsRightNow jumps straight to AfterGoldDelay.
	/// </summary>
	protected enum EEndGameStage
	{
		InitialDelay,
		ShowThePanel,
		BeforeDiamondsReward,
		GiveDiamonds,
		BeforeGoldReward,
		ShowGoldReward,
		AfterGoldDelay,
		TheEnd
	}

	/// <summary>
	/// Set by the replay and campaign-map exits just before their fade-out starts; read by
	/// OnFadeFinished when that fade ends.
	/// </summary>
	protected EOnFadeFinishAction m_eOnFadeFinishedAction = EOnFadeFinishAction.Nothing;

	protected EEndGameStage m_eEndGameStage = EEndGameStage.InitialDelay;

	/// <summary>
	/// Gold total captured when BeforeGoldReward ends; ShowGoldReward counts the panel up to this
	/// amount.
	/// </summary>
	protected int m_nPlayersGoldRewardMax;

	/// <summary>
	/// Gold already paid by ShowGoldReward, so each frame pays only the difference between the
	/// amount now shown and this running total.
	/// </summary>
	protected int m_nPlayersGoldRewardGiven;

	public FastTexture m_texPureWhite;

	public FastTexture m_texLoading;

	public FastTexture m_texBattleTowersLogo;

	public FastTexture m_texBackground;

	public FastTexture[] m_texVirality;

	public FastTexture m_texShareWithFriends;

	public FastTexture m_texTapHere;

	public AudioClip m_sndMenuClick;

	public AudioClip m_sndPlayGame;

	public AudioClip m_music;

	public AudioClip m_musicPause;

	public AudioClip m_sndContextHelpPopup;

	public AudioClip m_sndStarReward;

	protected Fade m_fade;

	protected World m_world;

	protected Text m_textLoading;

	protected Sprite2D m_spriteBackground;

	protected Sprite2D m_spriteShop;

	protected Text m_textDamageReceived;

	private Sprite2D m_spriteBattleTowersLogo;

	protected EndGameMissionsPanel m_missionsPanel;

	protected LoginPanel m_loginPanel;

	protected Helper m_Helper;

	protected MissionsPanelElements m_missionsElements;

	protected CommonElements m_commonElements;

	protected LoginPanelElements m_loginPanelElements;

	protected SharedPanels m_sharedPanels;

	/// <summary>
	/// Progress within the current EEndGameStage; ReadyForNextStage advances it and resets it to
	/// MIN on each stage change.
	/// </summary>
	protected Phase m_stagePhase = new Phase(Phase.MIN);

	protected PanelManager m_panelManager = new PanelManager();

	/// <summary>
	/// Static backing delegates: subscriptions belong to the class rather than to one instance, so
	/// they outlive any single EndGame screen.
	/// </summary>
	private static EventHandler m_FadeToPlayMultiplayer;

	private static EventHandler m_FadeToStartSingleplayer;

	protected ChoiceBox m_messageLikeGame;

	protected MessageBox m_messageRateOrFeedback;

	protected TapHereMessage m_tapToShopMessage;

	protected TapHereMessage m_tapRepairMessage;

	protected TapHereMessage m_tapNormalStartMessage;

	protected TapHereMessage m_tapBetterStartMessage;

	protected TapHereMessage m_tapBestStartMessage;

	/// <summary>
	/// Set in SetupWorld when either side wins the last campaign map; it makes the map exit choose
	/// EndCampaign instead of CampaignMap.
	/// </summary>
	protected bool m_bFinishedCampaign;

	protected bool m_bFailedTutorialLevel;

	/// <summary>
	/// Latches after the first stylus release on this screen, so the skip-rewards check acts only
	/// once.
	/// </summary>
	protected bool m_bClickedOnMissionsPanel;

	/// <summary>
	/// One of the conditions AskToRateTheGame needs before the like-the-game prompt is offered.
	/// </summary>
	protected bool m_bCanShowRateTheGame;

	/// <summary>
	/// Seconds the stylus has been held in the current press; UpdateHelper sets it back to zero
	/// whenever the stylus is up.
	/// </summary>
	protected FixedPoint m_fStylusDownTime = 0f;

	protected bool m_bStylusWasDownLastFrame;

	/// <summary>
	/// Explicit add and remove keep handlers in the static delegate; Delegate.Combine and
	/// Delegate.Remove each build a new delegate, and removing a handler that is not present leaves
	/// the list as it was.
	/// </summary>
	public static event EventHandler FadeToPlayMultiplayer
	{
		add
		{
			m_FadeToPlayMultiplayer =
			(EventHandler)System.Delegate.Combine(m_FadeToPlayMultiplayer, value);
		}
		remove
		{
			m_FadeToPlayMultiplayer =
			(EventHandler)System.Delegate.Remove(m_FadeToPlayMultiplayer, value);
		}
	}

	public static event EventHandler FadeToStartSingleplayer
	{
		add
		{
			m_FadeToStartSingleplayer =
			(EventHandler)System.Delegate.Combine(m_FadeToStartSingleplayer, value);
		}
		remove
		{
			m_FadeToStartSingleplayer =
			(EventHandler)System.Delegate.Remove(m_FadeToStartSingleplayer, value);
		}
	}

	public Helper Helper
	{
		get { return m_Helper; }
	}

	public CommonElements CommonElements
	{
		get { return m_commonElements; }
	}

	public LoginPanelElements LoginPanelElements
	{
		get { return m_loginPanelElements; }
	}

	public SharedPanels SharedPanels
	{
		get
		{
			return m_sharedPanels;
		}
		set
		{
			m_sharedPanels = value;
		}
	}

	/// <summary>
	/// The null check skips the call when nobody subscribed; handlers receive null event arguments,
	/// so they must not depend on e.
	/// </summary>
	public void RaiseFadeToPlayMultiplayer()
	{
		if (m_FadeToPlayMultiplayer != null)
		{
			EventArgs e = null;
			m_FadeToPlayMultiplayer(this, e);
		}
	}

	public void RaiseFadeToStartSingleplayer()
	{
		if (m_FadeToStartSingleplayer != null)
		{
			EventArgs e = null;
			m_FadeToStartSingleplayer(this, e);
		}
	}

	/// <summary>
	/// Prepares each texture field of this class before any sprite uses it; the logo alone gets a
	/// scale other than 1.
	/// </summary>
	protected void SetupFastTextures()
	{
		m_texBackground.Setup(1f);
		m_texLoading.Setup(1f);
		m_texPureWhite.Setup(1f);
		m_texBattleTowersLogo.Setup(0.71289f);
		m_texShareWithFriends.Setup(1f);
		m_texTapHere.Setup(1f);
		FastTexture.SetupFastTextures(m_texVirality, 1f);
	}

	public override void SetupWorld(World world)
	{
		base.SetupWorld(world);
		FixedPoint fMinutesPlayed = Game.SharedState.TotalSecondsPlayed / 60f;
		// Chance of a fresh shop offer grows with battle length. For 300 s: minutes 5, (5 - 0.9) *
		// 2 = 8.2, 8.2^0.9 ≈ 6.65, and / 100 ≈ 0.066. The 1E-05 floor keeps the base positive for
		// battles under 0.9 minutes, and the clamp caps the chance at 0.25, reached near 18.8
		// minutes.
		FixedPoint chance = MathFixed.Clamp(MathFixed.Pow(MathFixed.Max(1E-05f, (fMinutesPlayed - 0.9f) * 2f), 0.9f) / 100f, 0f, 0.25f);
		Game.SharedState.ShopOffers.GenerateNewRandomOffer(Game.SharedState.ItemManager, Game.SharedState.Side, chance);
		SetupFastTextures();

		// Kept for StartFadeoutToLoadingScreen, which later creates the loading text and logo in
		// this world.
		m_world = world;
		// Each element set is loaded for the player's side and has its textures prepared before
		// the panels built below use it.
		m_missionsElements = ElementsManager.GetElements<MissionsPanelElements>("MissionsPanelElements", Game.SharedState.Side);
		ElementsManager.SetupTextures(m_missionsElements);
		m_commonElements = ElementsManager.GetElements<CommonElements>("CommonElements", Game.SharedState.Side);
		ElementsManager.SetupTextures(m_commonElements);
		m_loginPanelElements = ElementsManager.GetElements<LoginPanelElements>("LoginPanelElements", Game.SharedState.Side);
		ElementsManager.SetupTextures(m_loginPanelElements);
		Game.MusicPlayer.clip = m_music;
		Game.MusicPlayer.Play();
		Game.MainServerCommunications.SendBattleFinishedMessage();
		// Menu and story timers restart here; TotalSecondsPlayed stays as it is, because the FPS
		// average and CalculateRewards below still read it.
		Game.SharedState.TotalSecondsMainMenu = 0f;
		Game.SharedState.TotalSecondsStory = 0f;
		// Battle FPS is frames over seconds; a battle of 1 s or less counts as 0 FPS.
		FixedPoint fBattleFPS = Game.SharedState.TotalSecondsPlayed > 1f ? ((FixedPoint)Game.SharedState.TotalFramesRendered / Game.SharedState.TotalSecondsPlayed) : 0f;
		// A battle's weight rises linearly to 0.1 at 420 s and stays there. For 210 s it is 0.05;
		// with a stored weight of 0.5 the share is 0.1. A 30 FPS battle then moves an average of
		// 50 to 30 * 0.1 + 50 * 0.9 = 48, and the stored weight becomes 0.55.
		FixedPoint fSampleWeight = MathFixed.Lerp(0f, 0.1f, MathFixed.Clamp(Game.SharedState.TotalSecondsPlayed, 0f, 420f) / 420f);
		// A stored weight under 0.01 means no usable history, so the first measured battle
		// replaces the average outright.
		FixedPoint fNewSampleShare = (Game.SharedState.AverageFPSWeight < 0.01f) ? 1f : MathFixed.Clamp01(fSampleWeight / Game.SharedState.AverageFPSWeight);
		Game.SharedState.AverageFramesPerSecond = fBattleFPS * fNewSampleShare + Game.SharedState.AverageFramesPerSecond * (1f - fNewSampleShare);
		// Accumulated weight saturates at 1, so later battles shift the average by at most fSampleWeight each.
		Game.SharedState.AverageFPSWeight = MathFixed.Clamp01(Game.SharedState.AverageFPSWeight + fSampleWeight);
		// Stamps each spell chosen for the battle with the current time, then empties the
		// selection so the next battle starts with none.
		foreach (EMarketplaceItem key in Game.SharedState.SelectedSpellsWithCostsInGold.Keys)
		{
			SpellItemData spellItemData = Game.SharedState.ItemManager.GetItemData(key) as SpellItemData;
			spellItemData.LastUseDateTime = DateTime.Now;
		}
		Game.SharedState.SelectedSpellsWithCostsInGold.Clear();
		m_sharedPanels = new SharedPanels(this, m_commonElements, m_panelManager, m_sndMenuClick, 4);
		// Routes the shared panels' fade request to OnFadeOutToReplay, so a start chosen inside
		// those panels begins the replay fade-out from this stage.
		m_sharedPanels.OnFadeEvent += OnFadeOutToReplay;
		m_sharedPanels.SetupSharedPanels(m_commonElements);
		// Hidden positions put these panels at x = -ScreenWidth / 2 at their visible height, so
		// they hide by sliding left; on a 1280-wide screen that is x = -640.
		m_sharedPanels.PowerupsPanelForCampaign.HiddenPanelPos = new FixedVector2((FixedPoint)(-Stage.ScreenWidth / 2), m_sharedPanels.PowerupsPanelForCampaign.VisiblePanelPos.y);
		m_sharedPanels.PowerupsPanelForMultiplayer.HiddenPanelPos = new FixedVector2((FixedPoint)(-Stage.ScreenWidth / 2), m_sharedPanels.PowerupsPanelForMultiplayer.VisiblePanelPos.y);
		m_sharedPanels.PasswordDialog.HiddenPanelPos = new FixedVector2((FixedPoint)(-Stage.ScreenWidth / 2), m_sharedPanels.PasswordDialog.VisiblePanelPos.y);
		// Multiplayer statistics: automatch games (no private password) and private games keep
		// separate win and loss counters.
		if (Game.SharedState.GameType == EGameType.Multiplayer || Game.SharedState.GameType == EGameType.SingleMultiplayer)
		{
			if (!Game.SharedState.UsePrivatePassword)
			{
				if (Game.SharedState.LastGame == ELastGame.Victory)
				{
					Game.SharedState.TotalAutomatchVictories++;
				}
				else
				{
					Game.SharedState.TotalAutomatchDefeats++;
				}
			}
			else if (Game.SharedState.LastGame == ELastGame.Victory)
			{
				Game.SharedState.TotalPrivateVictories++;
			}
			else
			{
				Game.SharedState.TotalPrivateDefeats++;
			}
		}
		// Winning the last campaign map marks the campaign finished for this screen and sets that
		// side's completion flag.
		if (Game.SharedState.GameType == EGameType.Campaign && Game.SharedState.LastGame == ELastGame.Victory && Game.SharedState.MapNumber == Global.Consts.Campaign.BattleMap.LastMapIndex)
		{
			if (Game.SharedState.Side == ESide.Order)
			{
				m_bFinishedCampaign = true;
				if (!Game.SharedState.CompletedLastOrderBattle)
				{
					Game.SharedState.CompletedLastOrderBattle = true;
				}
			}
			else
			{
				m_bFinishedCampaign = true;
				if (!Game.SharedState.CompletedLastChaosBattle)
				{
					Game.SharedState.CompletedLastChaosBattle = true;
				}
			}
		}
		// Rewards are fixed here, before the panel shows them; the animation only moves them from
		// RewardGold and RewardDiamonds into the player's balances.
		CalculateRewards();
		m_spriteBackground = world.Sprites.Create();
		m_spriteBackground.Texture = m_texBackground;
		m_spriteBackground.ResizeToFullScreenKeepAspectRatio();
		m_spriteBackground.Depth = 1;
		m_missionsPanel = new EndGameMissionsPanel(this, m_missionsElements, m_commonElements, null, 3);
		if (Game.SharedState.Side == ESide.Order)
		{
			m_missionsPanel.Title = ((Game.SharedState.LastGame == ELastGame.Victory) ? Game.SharedState.Texts.GetText("MajesticVictory") : Game.SharedState.Texts.GetText("MisfortunateDefeat"));
		}
		else
		{
			m_missionsPanel.Title = ((Game.SharedState.LastGame == ELastGame.Victory) ? Game.SharedState.Texts.GetText("GloriousVictory") : Game.SharedState.Texts.GetText("UnluckyFailure"));
		}
		// The visible position hugs the right edge with a 20-unit margin scaled by FixNoStretch.
		// The hidden position keeps that x at y = 800 * FixY, so the panel slides vertically.
		m_missionsPanel.VisiblePanelPos = new FixedVector2(ScreenWidth - m_missionsPanel.SpritePanelBackground.Width / 2f - 20f * Stage.FixNoStretch, m_missionsPanel.VisiblePanelPos.y);
		m_missionsPanel.HiddenPanelPos = new FixedVector2(m_missionsPanel.VisiblePanelPos.x, 800f * Stage.FixY);
		// Buttons swap with the result: after a win, left replays and right goes to the map; after
		// a loss it is the reverse. ClickBackButton and the stability test depend on this mapping
		// to find the map button.
		if (Game.SharedState.LastGame == ELastGame.Victory)
		{
			m_missionsPanel.BtnLeft.OnClickEvent += OnDesireToReplay;
			m_missionsPanel.BtnRight.OnClickEvent += OnToCampaignMapClick;
			xmAnalytics.at_OnLevelComplete("" + Game.SharedState.MapNumber, "win");
			xmAnalytics.at_ClicUIBtn("ui_sucess_55");
		}
		else
		{
			m_missionsPanel.BtnLeft.OnClickEvent += OnToCampaignMapClick;
			m_missionsPanel.BtnRight.OnClickEvent += OnDesireToReplay;
			xmAnalytics.at_OnLevelComplete("" + Game.SharedState.MapNumber, "lose");
			xmAnalytics.at_ClicUIBtn("ui_fail_33");
		}
		m_missionsPanel.RelatedButtons.DefaultClickSound = m_sndMenuClick;
		m_missionsPanel.Update(0.01f);
		// The shop hint may not be created; UpdateWorld checks it for null before using it.
		m_tapToShopMessage = InviteToShopFactory.CreateTapHereMessageIfNeeded(this, Game.SharedState, m_texTapHere, m_commonElements.FontSmall, 16);
		// Repair and start-type hints exist only for Order. UpdateWorld tests just
		// m_tapRepairMessage for null before using all four, so they are created together.
		if (Game.SharedState.Side == ESide.Order)
		{
			m_tapRepairMessage = new TapHereMessage(this, m_texTapHere, m_commonElements.FontSmall, Game.SharedState.Texts.GetText("TapOnSpell"), 24);
			m_tapRepairMessage.FlipBubbleHorizontaly();
			m_tapNormalStartMessage = new TapHereMessage(this, m_texTapHere, m_commonElements.FontSmall, Game.SharedState.Texts.GetText("TapNormalStart"), 24);
			m_tapNormalStartMessage.FlipBubbleHorizontaly();
			m_tapBetterStartMessage = new TapHereMessage(this, m_texTapHere, m_commonElements.FontSmall, Game.SharedState.Texts.GetText("TapBetterStart"), 24);
			m_tapBetterStartMessage.FlipBubbleHorizontaly();
			m_tapBestStartMessage = new TapHereMessage(this, m_texTapHere, m_commonElements.FontSmall, Game.SharedState.Texts.GetText("TapBestStart"), 24);
			m_tapBestStartMessage.FlipBubbleHorizontaly();
		}

		m_Helper = new Helper(world, this, m_commonElements.m_texContextHelp, m_sndContextHelpPopup, m_commonElements.FontSmall, 34);
		// Campaign mode here means only that no private password is set, whatever GameType is.
		bool isCampaignMode = !Game.SharedState.UsePrivatePassword;
		Game.SharedState.Achievements.Init(Game, Game.SharedState.Side, isCampaignMode, null);
		// Rounds to whole seconds and splits them into minutes and seconds; for example, 125.6 s
		// becomes 126 s, which is 2 min 6 s.
		int nSeconds = MathFixed.FloorToInt(Game.SharedState.TotalSecondsPlayed + 0.5f);
		int nMinutes = nSeconds / 60;
		nSeconds -= nMinutes * 60;
		// A full-screen rectangle at alpha 0 and depth 32 is the fade layer. Its Update is hooked
		// to UpdateEvent so it advances with the stage, and FinishedEvent drives OnFadeFinished.
		Rectangle2D rectangle2D = world.Rectangles.Create();
		rectangle2D.ResizeToFullScreen();
		rectangle2D.Alpha = 0f;
		rectangle2D.Depth = 32;
		m_fade = new Fade(rectangle2D);
		m_fade.FinishedEvent += OnFadeFinished;
		UpdateEvent += m_fade.Update;
		if (Game.SharedState.GameType == EGameType.Campaign && Game.SharedState.LastGame == ELastGame.Victory)
		{
			bool bNewMapWon = false;
			if (Game.SharedState.Side == ESide.Order)
			{
				// Order's MapNumber is its battle marker less one (marker 0 is the tutorial), so its
				// first map not yet won is WonOrderMaps - 1, and Chaos's is WonChaosMaps: each counter
				// advances only when that map or a later one is won.
				if (Game.SharedState.MapNumber + 1 >= Game.SharedState.WonOrderMaps)
				{
					Game.SharedState.WonOrderMaps++;
					bNewMapWon = true;
				}
			}
			else if (Game.SharedState.MapNumber >= Game.SharedState.WonChaosMaps)
			{
				Game.SharedState.WonChaosMaps++;
				bNewMapWon = true;
			}
			int nWonMaps = Game.SharedState.WonOrderMaps + Game.SharedState.WonChaosMaps;
			// A new win with a combined total of 1 means this is the player's first won map on
			// either side.
			if (bNewMapWon && nWonMaps == 1)
			{
				Wrappers.CallFn_onEffectivePlaying();
			}
			Wrappers.CallFn_sendOfferWallOffersRequest(nWonMaps);
			if (bNewMapWon)
			{
				Wrappers.CallFn_onNewMapCompleted(nWonMaps);
				Wrappers.CallFn_onSetPlayerLevel(nWonMaps);
			}
		}
		// Currency boxes stay disabled until MakeSureMissionsPanelIsVisible first shows the
		// missions panel.
		m_sharedPanels.CurrencyBoxes.Enabled = false;
		Game.SharedState.GoldSpentOnPowerups = 0;
		Game.SharedState.BattleStartType = EBattleStartType.Unknown;
		PostOpenGraph();
		Wrappers.CallFn_onPageView("EndGame");
		Wrappers.CallFn_onLogGameEvent("EndGame Map" + Game.SharedState.MapNumber + " " + Game.SharedState.LastGame);
		Wrappers.CallFn_onInsightCenterPushesEnabled(true);
		// This fade-in ends with m_eOnFadeFinishedAction still Nothing, so OnFadeFinished takes no
		// action for it.
		m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeIn);
		// Starting point for the five-second steps of the stability-test loop in UpdateWorld.
		Game.SharedState.DebugStabilityTimer = (FixedPoint)Time.timeSinceLevelLoad;

		// Stages named for a defeat open the shop one second after setup, through ToStore.
		if (name == "EndGameOrderDefeat" || name == "EndGameChaosDefeat")
			StartCoroutine(ToStore());
	}

	/// <summary>
	/// Coroutine: waits one second of scaled game time, then opens the shop panel as if its button
	/// had been pressed.
	/// </summary>
	private IEnumerator ToStore()
	{
		yield return new WaitForSeconds(1.0f);
		SharedPanels.OnShowShopPanel(null, null);
	}

	/// <summary>
	/// Removes the Twitter handlers only after a non-multiplayer victory, and cleans up
	/// achievements before the base stage cleanup runs.
	/// </summary>
	public override void CleanupWorld(World world)
	{
		if (Game.SharedState.LastGame == ELastGame.Victory && Game.SharedState.GameType != EGameType.Multiplayer)
		{
			TwitterManager.loginSucceededEvent -= OnTwitterConnected;
			TwitterManager.loginFailedEvent -= OnTwitterFailed;
		}
		Game.SharedState.Achievements.Cleanup();
		base.CleanupWorld(world);
	}

	/// <summary>
	/// Runs only while Facebook publishing is allowed. It adds last battle's per-item uses into the
	/// running totals, so those totals grow only while publishing is possible, and posts one story
	/// per used item by type.
	/// </summary>
	protected void PostOpenGraph()
	{
		if (Game.MainServerCommunications.CanPublishOnFacebook())
		{
			for (int i = 0; i < 34; i++)
			{
				if (Game.SharedState.LastBattleMarketItemUses[i] != 0)
				{
					Game.SharedState.TotalMarketplaceItemUses[i] += Game.SharedState.LastBattleMarketItemUses[i];
					int nTotalUses = Game.SharedState.TotalMarketplaceItemUses[i];
					if (nTotalUses > 0)
					{
						EMarketplaceItem dwMarketID = (EMarketplaceItem)i;
						// Warriors, buildings, and spells or enchantments each get their own kind
						// of post; other item types post nothing.
						switch (Marketplace.GetMarketplaceItemType(dwMarketID))
						{
						case EMarketplaceItemType.Warrior:
							OpenGraph.PostRecruitedWarriors(dwMarketID, nTotalUses, Game.SharedState);
							break;
						case EMarketplaceItemType.Building:
							OpenGraph.PostConstructedBuildings(dwMarketID, nTotalUses, Game.SharedState);
							break;
						case EMarketplaceItemType.Spell:
						case EMarketplaceItemType.Enchantment:
							OpenGraph.PostFavouriteSpell(dwMarketID, nTotalUses, Game.SharedState);
							break;
						}
					}
				}
			}
			// The star count posted is current stars plus reward diamonds not yet paid, since in
			// the campaign each paid diamond later adds a star.
			if (Game.SharedState.RewardDiamonds.Get() != 0)
			{
				OpenGraph.PostCollectedStars(Game.SharedState.PlayerStars.Get() + Game.SharedState.RewardDiamonds.Get(), Game.SharedState);
			}
		}
	}

	/// <summary>
	/// Hit test: the stylus must lie within half the entity's size, scaled by the sensitivity
	/// multipliers, on both axes. With a 100-wide bar and a multiplier of 1.2, the half width is
	/// 60, so a touch 59 units from the centre counts and 61 does not. On a hit, help opens 70 *
	/// FixNoStretch off the centre in y.
	/// </summary>
	protected void CheckHelperForCurrencyBoxEntity(Entity2D entity, EHelper eHelper)
	{
		FixedPoint fHalfWidth = entity.Width * 0.5f * Global.Consts.Campaign.CurrencyBox.SensitivityAreaWidthMult;
		FixedPoint fHalfHeight = entity.Height * 0.5f * Global.Consts.Campaign.CurrencyBox.SensitivityAreaHeightMult;
		FixedVector2 vDistance = new FixedVector2(MathFixed.Abs(entity.CenterPos.x - Game.Stylus.PosX), MathFixed.Abs(entity.CenterPos.y - Game.Stylus.PosY));
		if (vDistance.x < fHalfWidth && vDistance.y < fHalfHeight)
		{
			FixedVector2 pos = entity.CenterPos + new FixedVector2(0f, 70f * Stage.FixNoStretch);
			Helper.Show(new Helper.HelperStrings(Game.SharedState.Texts, Game.SharedState.Side, eHelper), pos, true);
			// Resets the box's buttons and sets ClickAndMiss on them, the same pair
			// CheckHelperForPowerups applies to powerup buttons after showing help.
			m_sharedPanels.CurrencyBoxes.RelatedButtons.Reset();
			m_sharedPanels.CurrencyBoxes.RelatedButtons.ClickAndMiss = true;
		}
	}

	/// <summary>
	/// Skips the reward animation on the first stylus release, meaning a frame where it was down
	/// last frame and is up now. Until then each frame only records the down state, and after the
	/// skip the latch stops further checks.
	/// </summary>
	protected void CheckIfClickedToSkipRewardAnim(Stylus stylus)
	{
		if (!m_bClickedOnMissionsPanel)
		{
			if (m_bStylusWasDownLastFrame && !stylus.IsDown)
			{
				if (m_panelManager.CurrentPanel == null)
				{
					MakeSureMissionsPanelIsVisible();
				}
				ForceGiveAllRewardsRightNow();
				m_bClickedOnMissionsPanel = true;
			}
			else
			{
				m_bStylusWasDownLastFrame = Game.Stylus.IsDown;
			}
		}
	}

	/// <summary>
	/// Long-press help: at the start of a press any open bubble is hidden. On the frame the held
	/// time first passes ItemHoldDuration, the powerup, gold and diamond checks run once. On
	/// release after any press, however short, the star bar is checked, and the timer then resets.
	/// </summary>
	protected void UpdateHelper(FixedPoint fDeltaTime)
	{
		if (Game.Stylus.IsDown)
		{
			if (m_fStylusDownTime == 0f && Helper.Visible)
			{
				Helper.Hide();
			}
			// Comparing before and after adding the delta makes the checks fire on exactly one
			// frame per press.
			bool bWasHeldLongEnough = m_fStylusDownTime > Global.Consts.UI.Helper.ItemHoldDuration;
			m_fStylusDownTime += fDeltaTime;
			bool bIsHeldLongEnough = m_fStylusDownTime > Global.Consts.UI.Helper.ItemHoldDuration;
			if (!bWasHeldLongEnough && bIsHeldLongEnough)
			{
				CheckHelperForPowerups(m_sharedPanels.PowerupsPanelForCampaign);
				CheckHelperForPowerups(m_sharedPanels.PowerupsPanelForMultiplayer);
				CheckHelperForCurrencyBoxEntity(m_sharedPanels.CurrencyBoxes.SpriteGoldBar, EHelper.Gold);
				CheckHelperForCurrencyBoxEntity(m_sharedPanels.CurrencyBoxes.SpriteDiamondBar, EHelper.Diamonds);
			}
		}
		else
		{
			if (m_fStylusDownTime != 0f)
			{
				CheckHelperForCurrencyBoxEntity(m_sharedPanels.CurrencyBoxes.SpriteStarBar, EHelper.Stars);
			}
			m_fStylusDownTime = 0f;
		}
		m_Helper.Update(fDeltaTime);
	}

	/// <summary>
	/// Acts only on a visible panel whose buttons are not already in ClickAndMiss. The button's
	/// FloatValue is the index into Powerups, and the bubble is placed 60 * FixY from the button
	/// centre.
	/// </summary>
	protected void CheckHelperForPowerups(PowerupsPanel powerupsPanel)
	{
		if (powerupsPanel.Visible && !powerupsPanel.PowerupButtons.ClickAndMiss)
		{
			Button button = powerupsPanel.PowerupButtons.FindButtonAtPoint(Game.Stylus.PosX, Game.Stylus.PosY);
			if (button != null)
			{
				Powerup powerup = powerupsPanel.Powerups[(int)button.FloatValue];
				FixedVector2 pos = button.Entity.CenterPos + new FixedVector2(0f, -60f * Stage.FixY);
				Helper.Show(new Helper.HelperStrings(Game.SharedState.Texts, Game.SharedState.Side, powerup.EMarketItem), pos, true);
				powerupsPanel.PowerupButtons.Reset();
				powerupsPanel.PowerupButtons.ClickAndMiss = true;
			}
		}
	}

	/// <summary>
	/// The back key mirrors the on-screen buttons. On the missions panel it presses whichever
	/// button was wired to OnToCampaignMapClick (right after a win, left after a loss). On the
	/// login panel it closes that panel; otherwise the shared panels close the current one. It does
	/// nothing while no panel is visible.
	/// </summary>
	public void ClickBackButton()
	{
		if (m_panelManager == null || m_panelManager.CurrentPanel == null || !m_panelManager.CurrentPanel.Visible)
		{
			return;
		}
		if (m_panelManager.CurrentPanel == m_missionsPanel)
		{
			if (Game.SharedState.LastGame == ELastGame.Victory)
			{
				m_missionsPanel.BtnRight.RaiseOnClickEvent();
			}
			else
			{
				m_missionsPanel.BtnLeft.RaiseOnClickEvent();
			}
		}
		else if (m_panelManager.CurrentPanel == m_loginPanel)
		{
			m_loginPanel.BtnClose.RaiseOnClickEvent();
		}
		else
		{
			m_sharedPanels.OnPanelCloseButtonClick(this, null);
		}
	}

	/// <summary>
	/// Switches to multiplayer and loads the duel scene named from side and map, e.g. the Order
	/// side on map 3 gives DuelOrderMap3. Shared state is written first so the next stage name is
	/// stored before the load.
	/// </summary>
	protected void LoadMultilayerLevel()
	{
		Game.MusicPlayer.clip = m_musicPause;
		Game.MusicPlayer.Play();
		Game.SharedState.TotalSecondsMainMenu += Time.timeSinceLevelLoad;
		Game.SharedState.GameType = EGameType.Multiplayer;
		Game.SharedState.NextStageName = "Gameplay" + Game.SharedState.Side;
		Game.WriteSharedState();
		string levelName = "Duel" + Game.SharedState.Side + "Map" + Game.SharedState.MapNumber;
		Game.LoadLevel(levelName);
	}

	/// <summary>
	/// Clears the private password and marks a normal start. Then it shows the login panel, starts
	/// at once for Order on MapNumber 0, or opens the campaign or multiplayer powerups panel. The
	/// second branch also calls FadeToPlay first, and e must be a ButtonSelectedEventArgs, since
	/// the cast result is used without a check.
	/// </summary>
	protected void OnDesireToReplay(object sender, EventArgs e)
	{
		Game.SharedState.UsePrivatePassword = false;
		Game.SharedState.BattleStartType = EBattleStartType.Normal;
		if (Game.SharedState.GameType != EGameType.Multiplayer && Game.SharedState.GameType != EGameType.SingleMultiplayer && Game.SharedState.MapNumber == 1 && Game.SharedState.Side == ESide.Order)
		{
			xmAnalytics.ClickRetryBtn();
			RelatedButtons.ButtonSelectedEventArgs buttonSelectedEventArgs = e as RelatedButtons.ButtonSelectedEventArgs;
			Button selectedButton = buttonSelectedEventArgs.GetSelectedButton();
			if (ConnectionNeeded())
			{
				m_loginPanel.ClickedMissionsPanelButton = selectedButton;
				m_panelManager.ShowPanel(m_loginPanel);
			}
			else
			{
				m_sharedPanels.PowerupsPanelForCampaign.UpdatePowerupTimers();
				if (Game.SharedState.Side == ESide.Order && Game.SharedState.MapNumber == 0 && Game.SharedState.GameType != EGameType.Multiplayer && Game.SharedState.GameType != EGameType.SingleMultiplayer)
				{
					m_sharedPanels.OnNormalStartButtonClick(this, null);
				}
				else if (Game.SharedState.GameType != EGameType.Multiplayer && Game.SharedState.GameType != EGameType.SingleMultiplayer)
				{
					m_panelManager.ShowPanel(m_sharedPanels.PowerupsPanelForCampaign);
				}
				else
				{
					Game.MainServerCommunications.RequestUpdateActionServerInfo();
					m_panelManager.ShowPanel(m_sharedPanels.PowerupsPanelForMultiplayer);
				}
			}
		}
		else
		{
			m_sharedPanels.FadeToPlay();
			xmAnalytics.ClickRetryBtn();
			RelatedButtons.ButtonSelectedEventArgs buttonSelectedEventArgs = e as RelatedButtons.ButtonSelectedEventArgs;
			Button selectedButton = buttonSelectedEventArgs.GetSelectedButton();
			if (ConnectionNeeded())
			{
				m_loginPanel.ClickedMissionsPanelButton = selectedButton;
				m_panelManager.ShowPanel(m_loginPanel);
			}
			else
			{
				m_sharedPanels.PowerupsPanelForCampaign.UpdatePowerupTimers();
				if (Game.SharedState.Side == ESide.Order && Game.SharedState.MapNumber == 0 && Game.SharedState.GameType != EGameType.Multiplayer && Game.SharedState.GameType != EGameType.SingleMultiplayer)
				{
					m_sharedPanels.OnNormalStartButtonClick(this, null);
				}
				else if (Game.SharedState.GameType != EGameType.Multiplayer && Game.SharedState.GameType != EGameType.SingleMultiplayer)
				{
					m_panelManager.ShowPanel(m_sharedPanels.PowerupsPanelForCampaign);
				}
				else
				{
					Game.MainServerCommunications.RequestUpdateActionServerInfo();
					m_panelManager.ShowPanel(m_sharedPanels.PowerupsPanelForMultiplayer);
				}
			}
		}
	}

	/// <summary>
	/// SingleMultiplayer falls through to the campaign panel; only Multiplayer returns the
	/// multiplayer one.
	/// </summary>
	public PowerupsPanel GetActivePowerupsPanel()
	{
		if (Game.SharedState.GameType == EGameType.Multiplayer)
		{
			return m_sharedPanels.PowerupsPanelForMultiplayer;
		}
		return m_sharedPanels.PowerupsPanelForCampaign;
	}

	protected void CalculateRewards()
	{
		// Gold is round((8 * the larger of warrior or building damage)^0.72); for 500 damage,
		// 4000^0.72 ≈ 392, cut to a quarter (98) on a defeat.
		int nGold = Mathf.RoundToInt(Mathf.Pow(Mathf.Max(Game.SharedState.DamageDoneByPlayerWarriors, Game.SharedState.DamageDoneByPlayerBuildings) * 8f, 0.72f));
		if (Game.SharedState.LastGame == ELastGame.Defeat)
		{
			nGold = Mathf.RoundToInt((float)nGold * 0.25f);
		}
		int nDiamonds = 0;
		// Automatch diamonds: 3 for a win of 420 s or less, 2 for a longer win, 1 for a defeat
		// over 420 s, 0 for a shorter one. Private games give none. Campaign games give one per
		// completed mission, which RewardForNextDiamondAndStar later pairs with that mission's
		// star.
		if (Game.SharedState.GameType == EGameType.Multiplayer || Game.SharedState.GameType == EGameType.SingleMultiplayer)
		{
			if (!Game.SharedState.UsePrivatePassword)
			{
				int nSeconds = MathFixed.RoundToInt(Game.SharedState.TotalSecondsPlayed);
				bool bShortBattle = nSeconds <= 420;
				if (Game.SharedState.LastGame == ELastGame.Victory)
				{
					nDiamonds += 2;
					if (bShortBattle)
					{
						nDiamonds++;
					}
				}
				else if (!bShortBattle)
				{
					nDiamonds++;
				}
			}
		}
		else
		{
			nDiamonds = Game.SharedState.CompletedMissionsList.Count;
		}
		// Stored as pending rewards and reported to the server right away, before the animation
		// pays any of it out.
		Game.SharedState.RewardGold.Set(nGold);
		Game.SharedState.RewardDiamonds.Set(nDiamonds);
		Game.MainServerCommunications.SendIngameTransactionMessage("EndGame", "Reward", "Combat", "-", nGold, "Gold");
		if (Game.SharedState.GameType == EGameType.Multiplayer || Game.SharedState.GameType == EGameType.SingleMultiplayer)
		{
			Game.MainServerCommunications.SendIngameTransactionMessage("EndGame", "Reward", "Multiplayer", "-", nDiamonds, "Diamonds");
		}
		else
		{
			Game.MainServerCommunications.SendIngameTransactionMessage("EndGame", "Reward", "Missions", "-", nDiamonds, "Diamonds");
		}
	}

	/// <summary>
	/// Reuses the rate-or-feedback box: a Yes here wires its confirm button to the rating handler,
	/// while OnLikeGameNoClick retitles the same box for feedback.
	/// </summary>
	protected void OnLikeGameYesClick(object sender, EventArgs e)
	{
		m_panelManager.CloseCurrentPanel();
		m_messageRateOrFeedback.BtnConfirm.OnClickEvent += OnRateTheGameClick;
		m_panelManager.ShowPanel(m_messageRateOrFeedback);
	}

	/// <summary>
	/// Opens the store page, stops future prompts, then continues through the campaign-map exit.
	/// </summary>
	protected void OnRateTheGameClick(object sender, EventArgs e)
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.talritec.battletowersandroid");
		Game.SharedState.DontAskToRateAgain = true;
		OnFadeOutToCampaignMap(sender, e);
	}

	/// <summary>
	/// Changes the title, message and confirm label of the shared box and refits the label before
	/// showing it for feedback.
	/// </summary>
	protected void OnLikeGameNoClick(object sender, EventArgs e)
	{
		m_panelManager.CloseCurrentPanel();
		m_messageRateOrFeedback.Title = Game.SharedState.Texts.GetText("Feedback");
		m_messageRateOrFeedback.Message.SetText(Game.SharedState.Texts.GetText("WouldYouLikeToSendFeedback"));
		m_messageRateOrFeedback.TextConfirm.Value = Game.SharedState.Texts.GetText("Sure");
		m_messageRateOrFeedback.TextConfirm.ResizeToFitTextFixNoStretch();
		m_messageRateOrFeedback.BtnConfirm.OnClickEvent += OnFeedbackEmailClick;
		m_panelManager.ShowPanel(m_messageRateOrFeedback);
	}

	/// <summary>
	/// Declining also stops future prompts before continuing to the campaign map.
	/// </summary>
	protected void OnCloseRatingAndDontAskAgainClick(object sender, EventArgs e)
	{
		Game.SharedState.DontAskToRateAgain = true;
		OnFadeOutToCampaignMap(sender, e);
	}

	protected void OnFeedbackEmailClick(object sender, EventArgs e)
	{
		Application.OpenURL("mailto:feedback@studio.example?subject=Feedback&body=I%27d%20like%20to%20let%20you%20know%20that%3A");
		Game.SharedState.DontAskToRateAgain = true;
		OnFadeOutToCampaignMap(sender, e);
	}

	/// <summary>
	/// Replay exit: plays the start sound, settles the panel stack, records Replay for
	/// OnFadeOutFinished to act on, and starts the fade to the loading screen.
	/// </summary>
	protected void OnFadeOutToReplay(object sender, EventArgs e)
	{
		Game.SoundPlayer.PlayOneShot(m_sndPlayGame);
		m_panelManager.FlushHiddenPanels();
		m_panelManager.PushCurrentPanelByItself();
		m_eOnFadeFinishedAction = EOnFadeFinishAction.Replay;
		StartFadeoutToLoadingScreen();
		xmAnalytics.at_LevelRestart("" + Game.SharedState.MapNumber, "2");
	}

	/// <summary>
	/// All conditions must hold: prompting allowed on this screen, not declined before, a win, a
	/// map number at least LowestMapNumToRateTheGame, and not Multiplayer.
	/// </summary>
	protected bool AskToRateTheGame()
	{
		return m_bCanShowRateTheGame && !Game.SharedState.DontAskToRateAgain && Game.SharedState.LastGame == ELastGame.Victory && Game.SharedState.MapNumber >= Global.Consts.UI.EndGame.LowestMapNumToRateTheGame && Game.SharedState.GameType != EGameType.Multiplayer;
	}

	/// <summary>
	/// A qualifying win shows the like-the-game prompt instead of leaving, and its answers reach
	/// OnFadeOutToCampaignMap later. Otherwise a try-multiplayer mode is reset to Normal before
	/// leaving.
	/// </summary>
	protected void OnToCampaignMapClick(object sender, EventArgs e)
	{
		xmAnalytics.ClickGiveupBtn();
		if (AskToRateTheGame())
		{
			m_panelManager.ShowPanel(m_messageLikeGame);
			return;
		}
		if (Game.SharedState.m_eTry == ETryMultiplayer.ETryMultiplayer)
		{
			Game.SharedState.m_eTry = ETryMultiplayer.Normal;
		}
		OnFadeOutToCampaignMap(sender, e);
	}

	/// <summary>
	/// Picks EndCampaign after the last map was won, otherwise CampaignMap, and starts the fade;
	/// OnFadeFinished acts on the choice. e must carry the selected button, since the cast result
	/// is dereferenced.
	/// </summary>
	protected void OnFadeOutToCampaignMap(object sender, EventArgs e)
	{
		RelatedButtons.ButtonSelectedEventArgs buttonSelectedEventArgs = e as RelatedButtons.ButtonSelectedEventArgs;
		Button selectedButton = buttonSelectedEventArgs.GetSelectedButton();
		if (ConnectionNeeded())
		{
			m_loginPanel.ClickedMissionsPanelButton = selectedButton;
			m_panelManager.ShowPanel(m_loginPanel);
			return;
		}
		m_eOnFadeFinishedAction = ((!m_bFinishedCampaign) ? EOnFadeFinishAction.CampaignMap : EOnFadeFinishAction.EndCampaign);
		StartFadeoutToLoadingScreen();
		m_panelManager.PushBackCurrentPanelByItself();
	}

	protected bool ConnectionNeeded()
	{
		if (m_loginPanel == null)
		{
			return false;
		}
		return false;
	}

	/// <summary>
	/// Progress is MapNumber + 1 maps completed over the campaign map count; MapNumber 4 with a
	/// count of 20 gives 5 * 100 / 20 = 25%. The {map title} and {number} placeholders in the
	/// side's texts are then replaced.
	/// </summary>
	protected string GetFacebookPostString()
	{
		int nMapsCompleted = Game.SharedState.MapNumber + 1;
		string mapName = m_missionsPanel.GetMapName();
		int nProgressPercent = Mathf.RoundToInt((float)nMapsCompleted * 100f / (float)Global.Consts.Campaign.BattleMap.Count);
		bool bOrder = Game.SharedState.Side == ESide.Order;
		string strFirstLine = Game.SharedState.Texts.GetText((!bOrder) ? "OurFearlessWarriors" : "OurFaithfulWarriors").Replace("{map title}", mapName);
		string strSecondLine = Game.SharedState.Texts.GetText((!bOrder) ? "ChaosSideCampaignIsNow" : "OrderSideCampaignIsNow").Replace("{number}", nProgressPercent.ToString());
		return strFirstLine + " " + strSecondLine;
	}

	/// <summary>
	/// Same progress figure as the Facebook text, using the shorter texts and a fixed suffix
	/// appended at the end.
	/// </summary>
	protected string GetTwitterPostString()
	{
		int nMapsCompleted = Game.SharedState.MapNumber + 1;
		int nProgressPercent = Mathf.RoundToInt((float)nMapsCompleted * 100f / (float)Global.Consts.Campaign.BattleMap.Count);
		bool bOrder = Game.SharedState.Side == ESide.Order;
		string strFirstLine = Game.SharedState.Texts.GetText("MapIsConquered").Replace("{map title}", m_missionsPanel.GetMapName());
		string strSecondLine = Game.SharedState.Texts.GetText((!bOrder) ? "ChaosCampaignIsNow" : "OrderCampaignIsNow").Replace("{number}", nProgressPercent.ToString());
		string hashtags = "#Android #AndroidGames #TalriTec http://short.example/battle_twp";
		return strFirstLine + " " + strSecondLine + " " + hashtags;
	}

	/// <summary>
	/// The fade texture goes on depth 33 and the loading text and logo on 34. UpdateWorld then sets
	/// their alpha from the fade's VisualPhase each frame, so they appear as the fade-out proceeds.
	/// </summary>
	protected void StartFadeoutToLoadingScreen()
	{
		m_fade.SetFadeTexture(Game.World, m_texLoading, false, true, 33);
		m_textLoading = Global.Helper.CreateLoadingText(m_world, Game.SharedState.Texts, m_commonElements.FontSmall, Game.SharedState.Side, 0f, 34);
		m_textLoading.Value = "载入中...";
		m_textLoading.ResizeToFitTextFixNoStretch();
		m_spriteBattleTowersLogo = Global.Helper.CreateLoadingLogo(m_world, m_texBattleTowersLogo, Game.SharedState.Side, 0f, 34);
		m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeOut);
	}

	/// <summary>
	/// Advances the side's achievement once per map, guarded by that map's Facebook flag; the Chaos
	/// branch runs only when the side is Chaos.
	/// </summary>
	protected void MarkFacebookPostDone()
	{
		if (Game.SharedState.Side == ESide.Order && !Game.SharedState.OrderFacebookRewardedMapsArray[Game.SharedState.MapNumber])
		{
			Game.SharedState.OrderFacebookRewardedMapsArray[Game.SharedState.MapNumber] = true;
			Game.SharedState.Achievements.Find(EOrderAchievementType.Harbinger).Progress++;
		}
		else if (Game.SharedState.Side == ESide.Chaos && !Game.SharedState.ChaosFacebookRewardedMapsArray[Game.SharedState.MapNumber])
		{
			Game.SharedState.ChaosFacebookRewardedMapsArray[Game.SharedState.MapNumber] = true;
			Game.SharedState.Achievements.Find(EChaosAchievementType.Propaganda).Progress++;
		}
	}

	/// <summary>
	/// Sets the map's Twitter flag for the side and advances the same achievement that a Facebook
	/// post does.
	/// </summary>
	protected void MarkTwitterPostDone()
	{
		switch (Game.SharedState.Side)
		{
		case ESide.Order:
			Game.SharedState.OrderTwitterRewardedMapsArray[Game.SharedState.MapNumber] = true;
			Game.SharedState.Achievements.Find(EOrderAchievementType.Harbinger).Progress++;
			break;
		case ESide.Chaos:
			Game.SharedState.ChaosTwitterRewardedMapsArray[Game.SharedState.MapNumber] = true;
			Game.SharedState.Achievements.Find(EChaosAchievementType.Propaganda).Progress++;
			break;
		}
	}

	/// <summary>
	/// Starts a fade-out without setting m_eOnFadeFinishedAction, so the fade ends with whichever
	/// action was stored last.
	/// </summary>
	protected void OnButtonSelected(object sender, EventArgs e)
	{
		m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeOut);
		Game.SoundPlayer.PlayOneShot(m_sndMenuClick);
	}

	/// <summary>
	/// Returns early unless publishing is allowed. The login bonus is paid once, guarded by
	/// FacebookLoginRewarded, and logged to both the wrapper and the server. The login panel is
	/// then refreshed and the share prompt switched off.
	/// </summary>
	protected void OnFacebookConnected()
	{
		if (!Game.MainServerCommunications.CanPublishOnFacebook())
		{
			return;
		}
		if (!Game.SharedState.FacebookLoginRewarded)
		{
			Game.SharedState.PlayerGold.Inc(Global.Consts.SocialBonuses.FacebookLoginGold);
			Wrappers.CallFn_onEarningGameCurrency(Global.Consts.SocialBonuses.FacebookLoginGold, false);
			Game.SharedState.PlayerDiamonds.Inc(Global.Consts.SocialBonuses.FacebookLoginDiamonds);
			Wrappers.CallFn_onEarningGameCurrency(Global.Consts.SocialBonuses.FacebookLoginDiamonds, true);
			Game.MainServerCommunications.SendIngameTransactionMessage("EndGame", "Reward", "Login", "Facebook", Global.Consts.SocialBonuses.FacebookLoginGold, "Gold");
			Game.MainServerCommunications.SendIngameTransactionMessage("EndGame", "Reward", "Login", "Facebook", Global.Consts.SocialBonuses.FacebookLoginDiamonds, "Diamonds");
			Game.SharedState.FacebookLoginRewarded = true;
			Game.SoundPlayer.PlayOneShot(m_sharedPanels.SharedPanelsElements.m_sndGoldReward);
		}
		m_loginPanel.ConnectedToFacebook = true;
		m_loginPanel.UpdateConnectionButtons();
		m_loginPanel.UpdateClosingTimerTrigger();
		Game.MainServerCommunications.CheckFacebookIDandEmail();
		Wrappers.CallFn_onFacebookConnected();
		Game.SharedState.ShowShareWithFriends = false;
	}

	/// <summary>
	/// Form for callers without a username; it forwards null.
	/// </summary>
	protected void OnTwitterConnected()
	{
		OnTwitterConnected(null);
	}

	/// <summary>
	/// Same pattern as OnFacebookConnected with the Twitter bonus and flag, but without a
	/// publishing check.
	/// </summary>
	protected void OnTwitterConnected(string username)
	{
		Game.FollowTalriTecOnTwitter();
		if (!Game.SharedState.TwitterLoginRewarded)
		{
			Game.SharedState.PlayerGold.Inc(Global.Consts.SocialBonuses.TwitterLoginGold);
			Wrappers.CallFn_onEarningGameCurrency(Global.Consts.SocialBonuses.TwitterLoginGold, false);
			Game.SharedState.PlayerDiamonds.Inc(Global.Consts.SocialBonuses.TwitterLoginDiamonds);
			Wrappers.CallFn_onEarningGameCurrency(Global.Consts.SocialBonuses.TwitterLoginDiamonds, true);
			Game.MainServerCommunications.SendIngameTransactionMessage("EndGame", "Reward", "Login", "Twitter", Global.Consts.SocialBonuses.TwitterLoginGold, "Gold");
			Game.MainServerCommunications.SendIngameTransactionMessage("EndGame", "Reward", "Login", "Twitter", Global.Consts.SocialBonuses.TwitterLoginDiamonds, "Diamonds");
			Game.SharedState.TwitterLoginRewarded = true;
			Game.SoundPlayer.PlayOneShot(m_sharedPanels.SharedPanelsElements.m_sndGoldReward);
		}
		m_loginPanel.ConnectedToTwitter = true;
		m_loginPanel.UpdateConnectionButtons();
		m_loginPanel.UpdateClosingTimerTrigger();
		Wrappers.CallFn_onTwitterConnected();
		Game.SharedState.ShowShareWithFriends = false;
	}

	protected void OnTwitterFailed(string strError)
	{
		Wrappers.CallFn_onShowToast(strError);
	}

	protected void OnLoginWithFacebookClick(object sender, EventArgs e)
	{
	}

	protected void OnLoginWithTwitterClick(object sender, EventArgs e)
	{
	}

	/// <summary>
	/// Pays out everything still pending at once. Switching to AfterGoldDelay first stops
	/// EndGameAnimations from paying more. All remaining gold goes through RewardGold, and diamonds
	/// are paid one at a time until none remain, so each campaign diamond still earns its star. The
	/// server is told once, and only if something was paid.
	/// </summary>
	public void ForceGiveAllRewardsRightNow()
	{
		if (m_panelManager.CurrentPanel == null)
		{
			MakeSureMissionsPanelIsVisible();
		}
		SwitchToEndgameStage(EEndGameStage.AfterGoldDelay);
		int nGold = Game.SharedState.RewardGold.Get();
		if (nGold > 0)
		{
			RewardGold(nGold);
		}
		int nDiamondsGiven = 0;
		while (Game.SharedState.RewardDiamonds.Get() > 0)
		{
			RewardForNextDiamondAndStar();
			nDiamondsGiven++;
		}
		if (nGold > 0 || nDiamondsGiven > 0)
		{
			Game.MainServerCommunications.SendProgressUpdate();
		}
	}

	/// <summary>
	/// Where the login panel was opened from decides what follows. From the missions panel's left
	/// button it opens the campaign powerups panel, or starts at once for Order on MapNumber 0.
	/// From anywhere else it fades to the campaign map or the end of the campaign. The panel's
	/// check-box states are saved either way.
	/// </summary>
	public void OnLoginPanelCloseButtonClick(object sender, EventArgs e)
	{
		if (m_loginPanel.ClickedMissionsPanelButton == m_missionsPanel.BtnLeft)
		{
			m_panelManager.CloseCurrentPanel();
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
		else
		{
			m_eOnFadeFinishedAction = ((!m_bFinishedCampaign) ? EOnFadeFinishAction.CampaignMap : EOnFadeFinishAction.EndCampaign);
			StartFadeoutToLoadingScreen();
			m_panelManager.PushBackCurrentPanelByItself();
		}
		Game.SharedState.LastFacebookBoxChecked = m_loginPanel.ConnectedToFacebook;
		Game.SharedState.LastTwitterBoxChecked = m_loginPanel.ConnectedToTwitter;
		Game.SharedState.ShowShareWithFriends = false;
	}

	/// <summary>
	/// Each exit first pays any unpaid rewards, so leaving mid-animation loses nothing. CampaignMap
	/// also rolls a shop offer at chance 0.01 and writes state before loading. Replay loads the
	/// duel scene for Multiplayer or try-multiplayer, otherwise the last gameplay scene.
	/// EndCampaign switches stage without loading a level.
	/// </summary>
	protected void OnFadeFinished(object sender, EventArgs e)
	{
		switch (m_eOnFadeFinishedAction)
		{
		case EOnFadeFinishAction.CampaignMap:
			ForceGiveAllRewardsRightNow();
			Game.SharedState.ShopOffers.GenerateNewRandomOffer(Game.SharedState.ItemManager, Game.SharedState.Side, 0.01f);
			Game.SharedState.NextStageName = "CampaignMap" + Game.SharedState.Side;
			Game.WriteSharedState();
			Game.LoadLevel("CampaignMap" + Game.SharedState.Side);
			break;
		case EOnFadeFinishAction.Replay:
			ForceGiveAllRewardsRightNow();
			if (Game.SharedState.GameType == EGameType.Multiplayer || Game.SharedState.m_eTry == ETryMultiplayer.ETryMultiplayer)
			{
				LoadMultilayerLevel();
				break;
			}
			Game.SharedState.NextStageName = "Gameplay" + Game.SharedState.Side;
			Game.WriteSharedState();
			Game.MusicPlayer.clip = m_musicPause;
			Game.MusicPlayer.Play();
			Game.LoadLevel(Game.LastGameplaySceneName);
			break;
		case EOnFadeFinishAction.EndCampaign:
			ForceGiveAllRewardsRightNow();
			Game.SharedState.NextStageName = "EndCampaignScreen" + Game.SharedState.Side;
			Game.FindAndSwitchToStage("EndCampaignScreen" + Game.SharedState.Side);
			break;
		}
	}

	/// <summary>
	/// Advances the stage phase by fDeltaTime over fDuration. On reaching max it resets to MIN,
	/// moves to eNextStage and returns true, so callers run their one-off step on that frame.
	/// </summary>
	protected bool ReadyForNextStage(FixedPoint fDeltaTime, FixedPoint fDuration, EEndGameStage eNextStage)
	{
		m_stagePhase.Increment(fDeltaTime, fDuration);
		if (m_stagePhase.IsAtMax())
		{
			m_stagePhase.Value = Phase.MIN;
			m_eEndGameStage = eNextStage;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Jumps to a stage with a fresh phase, bypassing the timing.
	/// </summary>
	protected void SwitchToEndgameStage(EEndGameStage eStage)
	{
		m_stagePhase.Value = Phase.MIN;
		m_eEndGameStage = eStage;
	}

	/// <summary>
	/// Moves one diamond from pending to the player and adds it to the panel counter. Outside
	/// multiplayer it also takes the first index in CompletedMissionsList, marks that mission
	/// complete on this map, shows its star, adds a star, and rechecks upgrades and unlocks. This
	/// needs the list to be non-empty, which holds while RewardDiamonds stays equal to the list's
	/// count as CalculateRewards set it.
	/// </summary>
	protected void RewardForNextDiamondAndStar()
	{
		SharedState sharedState = Game.SharedState;
		sharedState.RewardDiamonds.Dec(1);
		sharedState.PlayerDiamonds.Inc(1);
		Wrappers.CallFn_onEarningGameCurrency(1, true);
		m_missionsPanel.DiamondsReward.Price++;
		m_sharedPanels.CurrencyBoxes.CurrencyDiamonds.Update(Global.Consts.Campaign.CurrencyBox.ValueChangeUpAnimationDuration, Game.SharedState.PlayerDiamonds.Get());
		if (Game.SharedState.GameType != EGameType.Multiplayer && Game.SharedState.GameType != EGameType.SingleMultiplayer)
		{
			int mapNumber = sharedState.MapNumber;
			int nMissionIndex = sharedState.CompletedMissionsList[0];
			// Remove takes out the first entry equal to the index, which is the one just read from
			// the front.
			sharedState.CompletedMissionsList.Remove(nMissionIndex);
			MapMissions mapMissions = ((sharedState.Side != ESide.Order) ? sharedState.ChaosMissionLists[mapNumber] : sharedState.OrderMissionLists[mapNumber]);
			mapMissions.AllMissionsList[nMissionIndex].Completed = true;
			m_missionsPanel.MissionBars.RewardStar(nMissionIndex);
			Game.SoundPlayer.PlayOneShot(m_sndStarReward);
			sharedState.PlayerStars.Inc(1);
			int nStars = Game.SharedState.PlayerStars.Get();
			m_sharedPanels.CurrencyBoxes.CurrencyStars.Update(Global.Consts.Campaign.CurrencyBox.ValueChangeUpAnimationDuration, nStars);
			m_sharedPanels.ShopPanelCenter.UpdateUpgrades();
			m_sharedPanels.ShopPanelLeft.UpdateUpgrades();
			m_sharedPanels.ShopPanelRight.UpdateUpgrades();
			CheckAndUnlockSpellsForStars();
		}
	}

	/// <summary>
	/// For each index below MaxPowerups, the own-side item is made available once the player's
	/// stars meet its StarsRequired, and its campaign button is unlocked. Buttons still locked show
	/// their star cost, and available ones show 0. The opposing side's item at the same index
	/// follows the same star rule but touches no button. MaxPowerups must not exceed the arrays' 8
	/// entries.
	/// </summary>
	protected void CheckAndUnlockSpellsForStars()
	{
		EMarketplaceItem[] aeOwnSideItems = ((Game.SharedState.Side == ESide.Order) ? new EMarketplaceItem[8]
		{
			EMarketplaceItem.Spell_Sprint,
			EMarketplaceItem.Spell_Might,
			EMarketplaceItem.Spell_Heal,
			EMarketplaceItem.Spell_Duplicate,
			EMarketplaceItem.Enchantment_Repair,
			EMarketplaceItem.Enchantment_DoubleEffort,
			EMarketplaceItem.Enchantment_Armour,
			EMarketplaceItem.Enchantment_Explosives
		} : new EMarketplaceItem[8]
		{
			EMarketplaceItem.Spell_Berserker,
			EMarketplaceItem.Spell_StoneSkin,
			EMarketplaceItem.Spell_Invisibility,
			EMarketplaceItem.Spell_Reanimate,
			EMarketplaceItem.Enchantment_PatchUp,
			EMarketplaceItem.Enchantment_Fear,
			EMarketplaceItem.Enchantment_Spikes,
			EMarketplaceItem.Enchantment_Overwork
		});
		EMarketplaceItem[] aeOtherSideItems = ((Game.SharedState.Side == ESide.Order) ? new EMarketplaceItem[8]
		{
			EMarketplaceItem.Spell_Berserker,
			EMarketplaceItem.Spell_StoneSkin,
			EMarketplaceItem.Spell_Invisibility,
			EMarketplaceItem.Spell_Reanimate,
			EMarketplaceItem.Enchantment_PatchUp,
			EMarketplaceItem.Enchantment_Fear,
			EMarketplaceItem.Enchantment_Spikes,
			EMarketplaceItem.Enchantment_Overwork
		} : new EMarketplaceItem[8]
		{
			EMarketplaceItem.Spell_Sprint,
			EMarketplaceItem.Spell_Might,
			EMarketplaceItem.Spell_Heal,
			EMarketplaceItem.Spell_Duplicate,
			EMarketplaceItem.Enchantment_Repair,
			EMarketplaceItem.Enchantment_DoubleEffort,
			EMarketplaceItem.Enchantment_Armour,
			EMarketplaceItem.Enchantment_Explosives
		});
		for (int i = 0; i < Global.Consts.Campaign.MaxPowerups; i++)
		{
			EMarketplaceItem eItem = aeOwnSideItems[i];
			SpellItemData spellItemData = Game.SharedState.ItemManager.GetItemData(eItem) as SpellItemData;
			int starsRequired = spellItemData.StarsRequired;
			if (Game.SharedState.PlayerStars.Get() >= starsRequired)
			{
				Game.SharedState.ItemManager.GetItemData(eItem).Available = true;
				m_sharedPanels.PowerupsPanelForCampaign.Powerups[i].Unlock();
			}
			m_sharedPanels.PowerupsPanelForCampaign.Powerups[i].CostDiamonds = (Game.SharedState.ItemManager.GetItemData(eItem).Available ? 0 : starsRequired);
			eItem = aeOtherSideItems[i];
			spellItemData = Game.SharedState.ItemManager.GetItemData(eItem) as SpellItemData;
			starsRequired = spellItemData.StarsRequired;
			if (Game.SharedState.PlayerStars.Get() >= starsRequired)
			{
				Game.SharedState.ItemManager.GetItemData(eItem).Available = true;
			}
		}
	}

	/// <summary>
	/// Moves nGiveGold from pending to the player's gold, adds it to the panel counter, and
	/// refreshes the currency box and shop upgrade states. A zero amount still refreshes them,
	/// which ShowGoldReward relies on each frame.
	/// </summary>
	protected void RewardGold(int nGiveGold)
	{
		m_missionsPanel.GoldReward.Price += nGiveGold;
		Game.SharedState.PlayerGold.Inc(nGiveGold);
		Wrappers.CallFn_onEarningGameCurrency(nGiveGold, false);
		Game.SharedState.RewardGold.Dec(nGiveGold);
		m_sharedPanels.CurrencyBoxes.CurrencyGold.Update(Global.Consts.Campaign.CurrencyBox.ValueChangeUpAnimationDuration, Game.SharedState.PlayerGold.Get());
		m_sharedPanels.ShopPanelCenter.UpdateUpgrades();
		m_sharedPanels.ShopPanelLeft.UpdateUpgrades();
		m_sharedPanels.ShopPanelRight.UpdateUpgrades();
	}

	/// <summary>
	/// Shows the missions panel once and enables the currency boxes that SetupWorld disabled; it
	/// does nothing if the panel is already visible.
	/// </summary>
	protected void MakeSureMissionsPanelIsVisible()
	{
		if (!m_missionsPanel.Visible)
		{
			m_panelManager.ShowPanel(m_missionsPanel);
			m_sharedPanels.CurrencyBoxes.Enabled = true;
		}
	}

	/// <summary>
	/// Called every frame from UpdateWorld; each case waits on its own timing constant from
	/// Global.Consts.UI.EndGame.Animations.
	/// </summary>
	protected void EndGameAnimations(FixedPoint fDeltaTime)
	{
		switch (m_eEndGameStage)
		{
		case EEndGameStage.InitialDelay:
			ReadyForNextStage(fDeltaTime, Global.Consts.UI.EndGame.Animations.InitialDelay, EEndGameStage.ShowThePanel);
			break;
		case EEndGameStage.ShowThePanel:
			if (ReadyForNextStage(fDeltaTime, Global.Consts.UI.EndGame.Animations.ShowThePanelDelay, EEndGameStage.BeforeDiamondsReward))
			{
				MakeSureMissionsPanelIsVisible();
			}
			break;
		// With no diamonds due, the stage skips straight to the gold steps without waiting.
		case EEndGameStage.BeforeDiamondsReward:
			if (Game.SharedState.RewardDiamonds.Get() == 0)
			{
				m_eEndGameStage = EEndGameStage.BeforeGoldReward;
			}
			else if (ReadyForNextStage(fDeltaTime, Global.Consts.UI.EndGame.Animations.BeforeDiamondsReward, EEndGameStage.GiveDiamonds))
			{
				// Leaves the phase at MAX rather than MIN as GiveDiamonds begins, so its first
				// check starts from a full phase.
				m_stagePhase.Value = Phase.MAX;
			}
			break;
		case EEndGameStage.GiveDiamonds:
			// Loops on itself: each completed delay pays one diamond and restarts the phase, and
			// the break leaves the switch before the stage can change. Once none remain, the stage
			// moves to BeforeGoldReward.
			if (ReadyForNextStage(fDeltaTime, Global.Consts.UI.EndGame.Animations.GiveDiamondsDelay, EEndGameStage.GiveDiamonds))
			{
				if (Game.SharedState.RewardDiamonds.Get() > 0)
				{
					RewardForNextDiamondAndStar();
					break;
				}
				m_eEndGameStage = EEndGameStage.BeforeGoldReward;
			}
			break;
		case EEndGameStage.BeforeGoldReward:
			if (ReadyForNextStage(fDeltaTime, Global.Consts.UI.EndGame.Animations.BeforeGoldDelay, EEndGameStage.ShowGoldReward))
			{
				// Captures the total to count up to, and plays the gold sound only when there is
				// gold to show.
				m_nPlayersGoldRewardMax = Game.SharedState.RewardGold.Get();
				if (Game.SharedState.RewardGold.Get() != 0)
				{
					Game.SoundPlayer.PlayOneShot(m_sharedPanels.SharedPanelsElements.m_sndGoldReward);
				}
			}
			break;
		case EEndGameStage.ShowGoldReward:
		{
			ReadyForNextStage(fDeltaTime, Global.Consts.UI.EndGame.Animations.ShowGoldReward, EEndGameStage.AfterGoldDelay);
			// The shown fraction is 1 - InvValue^4, forced to 1 once the stage has moved on so the
			// final amount is exact. For a reward of 400 and InvValue 0.5, 1 - 0.0625 = 0.9375
			// gives 375 shown; with 100 already given, this frame pays 275.
			float fShownFraction = ((m_eEndGameStage == EEndGameStage.AfterGoldDelay) ? 1f : (1f - Mathf.Pow(m_stagePhase.InvValue.ToFloat(), 4f)));
			int nGoldShown = Mathf.RoundToInt((float)m_nPlayersGoldRewardMax * fShownFraction);
			int nGoldToGive = nGoldShown - m_nPlayersGoldRewardGiven;
			m_nPlayersGoldRewardGiven += nGoldToGive;
			RewardGold(nGoldToGive);
			break;
		}
		case EEndGameStage.AfterGoldDelay:
			ReadyForNextStage(fDeltaTime, Global.Consts.UI.EndGame.Animations.AfterGoldDelay, EEndGameStage.TheEnd);
			break;
		case EEndGameStage.TheEnd:
			break;
		}
	}

	/// <summary>
	/// Shows the income message only when the fade is done, a panel other than that message is
	/// fully shown, and the game reports pending income.
	/// </summary>
	protected void CheckForRewards()
	{
		if (m_fade.IsDone() && m_panelManager.CurrentPanel != m_sharedPanels.MessageReward && m_panelManager.CurrentPanel != null && m_panelManager.CurrentPanel.VisibilityPhase.IsAtMax())
		{
			IngameResourcesIncome ingameResourcesIncome = Game.GetIngameResourcesIncome();
			if (ingameResourcesIncome != null)
			{
				m_sharedPanels.MessageReward.Setup(ingameResourcesIncome);
				m_panelManager.ShowPanel(m_sharedPanels.MessageReward);
			}
		}
	}

	/// <summary>
	/// The reward animation runs before the panels update, so amounts paid this frame appear in the
	/// same frame's panel update; the skip and help checks come after.
	/// </summary>
	public override void UpdateWorld(World world, FixedPoint fDeltaTime)
	{
		base.UpdateWorld(world, fDeltaTime);
		EndGameAnimations(fDeltaTime);
		if (m_eEndGameStage == EEndGameStage.TheEnd)
		{
			CheckForRewards();
		}
		m_missionsPanel.Update(fDeltaTime);
		if (m_loginPanel != null)
		{
			m_loginPanel.Update(fDeltaTime);
		}
		m_sharedPanels.UpdateSharedPanels(fDeltaTime);
		if (m_tapToShopMessage != null)
		{
			// The shop hint follows the missions panel's visibility while either shop-hint flag is
			// set; otherwise it hides.
			if (Game.SharedState.ShowClickOnShopFirstTime || Game.SharedState.ShowClickOnShopOffer)
			{
				m_tapToShopMessage.Visible = m_missionsPanel.Visible;
				m_tapToShopMessage.UpdateBasic(fDeltaTime);
			}
			else
			{
				m_tapToShopMessage.Hide();
			}
		}
		if (m_tapRepairMessage != null)
		{
			// Applies on MapNumber 1 outside multiplayer, with the campaign powerups panel fully
			// shown. Before Repair is selected only the repair hint shows; afterwards the three
			// start hints show beside their buttons. Otherwise all four hide.
			if (Game.SharedState.MapNumber == 1 && m_sharedPanels.PowerupsPanelForCampaign.VisibilityPhase.IsAtMax() && Game.SharedState.GameType != EGameType.Multiplayer && Game.SharedState.GameType != EGameType.SingleMultiplayer)
			{
				if (!m_sharedPanels.PowerupsPanelForCampaign.IsRepairSelected())
				{
					m_tapRepairMessage.ShowNextTo(m_sharedPanels.PowerupsPanelForCampaign.CenterPos + new FixedVector2(-385f * Stage.FixNoStretch, 55f * Stage.FixNoStretch));
					m_tapRepairMessage.UpdateBasic(fDeltaTime);
					m_tapNormalStartMessage.Hide();
					m_tapBetterStartMessage.Hide();
					m_tapBestStartMessage.Hide();
				}
				else
				{
					m_tapNormalStartMessage.ShowNextTo(m_sharedPanels.PowerupsPanelForCampaign.CenterPos + new FixedVector2(-395f * Stage.FixNoStretch, 195f * Stage.FixNoStretch));
					m_tapNormalStartMessage.UpdateBasic(fDeltaTime);
					m_tapBetterStartMessage.ShowNextTo(m_sharedPanels.PowerupsPanelForCampaign.CenterPos + new FixedVector2(-180f * Stage.FixNoStretch, 195f * Stage.FixNoStretch));
					m_tapBetterStartMessage.UpdateBasic(fDeltaTime);
					m_tapBestStartMessage.ShowNextTo(m_sharedPanels.PowerupsPanelForCampaign.CenterPos + new FixedVector2(30f * Stage.FixNoStretch, 195f * Stage.FixNoStretch));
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
		// The loading text and logo exist only after StartFadeoutToLoadingScreen has run.
		if (m_textLoading != null)
		{
			m_textLoading.Alpha = m_fade.VisualPhase.Value;
		}
		if (m_spriteBattleTowersLogo != null)
		{
			m_spriteBattleTowersLogo.Alpha = m_fade.VisualPhase.Value;
		}
		// The rate box is updated under the like box's null check, so both need to be created
		// together.
		if (m_messageLikeGame != null)
		{
			m_messageLikeGame.Update(fDeltaTime);
			m_messageRateOrFeedback.Update(fDeltaTime);
		}
		CheckIfClickedToSkipRewardAnim(Game.Stylus);
		UpdateHelper(fDeltaTime);
		// Stability testing acts once per 5 s of level time. During the first 30 s it toggles the
		// centre shop open and closed; afterwards it presses the missions panel's map button or
		// closes the current shared panel. Adding 5 instead of setting the timer to now keeps the
		// steps on a fixed grid.
		if (Game.SharedState.DebugStabilityTesting && (FixedPoint)Time.timeSinceLevelLoad > Game.SharedState.DebugStabilityTimer + 5f)
		{
			if (Time.timeSinceLevelLoad > 30f)
			{
				if (m_missionsPanel.Visible)
				{
					if (Game.SharedState.LastGame == ELastGame.Victory)
					{
						m_missionsPanel.BtnRight.RaiseOnClickEvent();
					}
					else
					{
						m_missionsPanel.BtnLeft.RaiseOnClickEvent();
					}
				}
				else
				{
					m_sharedPanels.OnPanelCloseButtonClick(null, null);
				}
			}
			else if (m_panelManager.CurrentPanel == m_sharedPanels.ShopPanelCenter)
			{
				m_sharedPanels.OnPanelCloseButtonClick(null, null);
			}
			else
			{
				m_sharedPanels.OnShowShopPanel(null, null);
			}
			Game.SharedState.DebugStabilityTimer += 5f;
		}
	}

	/// <summary>
	/// Draws the password field with Unity's immediate-mode GUI each time OnGUI runs, writing edits
	/// straight into PrivatePassword (at most 12 characters, masked with '*'). The style changed is
	/// GUI.skin.textField itself, so the size and alignment carry over to other text fields drawn
	/// with that skin.
	/// </summary>
	public void OnGUI()
	{
		if (m_sharedPanels != null && m_sharedPanels.PasswordDialog != null)
		{
			Rect rectPassword = m_sharedPanels.PasswordDialog.RectPassword;
			GUIStyle gUIStyle = GUI.skin.textField;
			gUIStyle.alignment = TextAnchor.MiddleCenter;
			gUIStyle.fontSize = 28;
			gUIStyle.fontStyle = FontStyle.Bold;
			Game.SharedState.PrivatePassword = GUI.PasswordField(rectPassword, Game.SharedState.PrivatePassword, '*', 12, gUIStyle);
		}
	}
}
