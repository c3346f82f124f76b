/*
 * Runs one battle scene on top of Stage. SetupWorld builds the god, pools, level objects, GUI
 * element sets, marketplace lists, tutorial or intro scripting and, in multiplayer, the network
 * manager, in an order where later steps read what earlier steps created. UpdateWorld drives each
 * frame: network or debug-key handling, a fixed-step simulation over level object and warrior
 * souls, the AI and projectiles, and then GUI, overlay, end-game animation and achievement checks.
 * Player actions such as building, buying warriors, casting spells and enchantments, targeting,
 * attack/defend and selling arrive through public methods that change the world directly in single
 * player or queue a network command in multiplayer. The game state field gates pause, freeze and
 * end-game behaviour, and the fade's finished callback loads the next scene chosen from that
 * state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ClashOfLights;

/// <summary>
/// Stage subclass that owns every per-battle manager and exposes them through the read-only
/// properties below. Most of those fields stay null until SetupWorld assigns them, and multiplayer
/// level objects only exist after LateInitEverythingForMultiplayer.
/// </summary>
public class Battle : Stage
{
	//===============================================================================
	public enum EDepth
	{
		/// <summary>
		/// Draw depths, passed to sprites, rectangles and text as int casts. Values rise by one per
		/// member, and because the name number D03 appears twice, every member from
		/// D03_FlyingResourcesText on has a value one above the number in its name:
		/// D03_FlyingResourcesText is 4, D22_Fade is 23, D29_SpecialOffer is 30 and MAX is 31. The
		/// end-game text sprite is placed one depth step above the end-game picture.
		/// </summary>
		D00_Default = 0,

		D01_Background,
		D02_ProgressBarFrame,
		D03_ProgressBar,
		D03_FlyingResourcesText,
		D04_AchievementsBase,
		D05_AchievementsExtra,
		D06_LowestPanel,
		D07_LowestButtons,
		D08_LowestTextFrame,
		D09_ObjectivesPanel,
		D10_ObjectivesPanelText,
		D11_Middle,
		D12_Tutorial,
		D13_BellowDialog1,
		D14_BellowDialog2,
		D15_BellowDialog3,
		D16_Dialog,
		D17_Buttons,
		D18_AboveButtons,
		D19_Top,
		D20_AboveTop,
		D21_BelowFade,
		D22_Fade,
		D23_AboveFade,
		D24_Topmost,
		D25_Last,

		/// <summary>
		/// SetupLoading places the full-screen loading background at D26_Loading and its text, logo
		/// and loading picture at D27_LoadingInfo.
		/// </summary>
		D26_Loading,
		D27_LoadingInfo,
		D28_LoadingFade,

		D29_SpecialOffer,

		MAX,
	};

	/// <summary>
	/// Set on the component in the scene. SetupWorld clears it on map 2 once the player can already
	/// buy a Temple; while it stays true, SetupWorld loads the tutorial elements and builds a
	/// StoryManager and a BattleIntro, both of which UpdateWorld then updates every frame.
	/// </summary>
	public bool HasBattleIntro;

	public FastTexture m_texPureWhite;

	// Textures.
	protected ProjectilesTailRenderer m_projectilesTailRenderer;
	public FastTexture m_texObjectivePanel;
	public FastTexture[] m_texAllGUIPics;
	public FastTexture m_texLoading;
	public FastTexture m_texBattleTowersLogo;
	public FastTexture m_texBtnScreenshot;
	public FastTexture m_texScreenshotFrame;
	public FastTexture m_texBtnSell;
	public FastTexture m_texBtnSellDisabled;
	public FastTexture m_texSlaveInCage;
	public FastTexture[] m_texAllResources;
	public FastTexture m_texEndInDefeat;
	public FastTexture m_texEndInVictory;
	public FastTexture m_texDefeatText;
	public FastTexture m_texVictoryText;
	public FastTexture[] m_texAllEnchantments;
	public FastTexture m_texBigResourceFood;
	public FastTexture m_texBigResourceSpell;
	public Texture2D[] m_texAllWarriorTextures;
	/// <summary>
	/// Handed to the ProjectilesTailRenderer built in SetupWorld; RenderParticles draws the tails
	/// from the projectiles manager's state and the lights' brightness.
	/// </summary>
	public Texture2D[] m_texProjectileTails;
	public FastTexture m_texQRcode;

	// Sounds.
	protected FrequentSoundsManager m_frequentSoundsManager;
	public AudioClip m_sndGoldReward;
	public AudioClip m_sndUnlockItem;
	public AudioClip m_sndFanfareDefeat;
	public AudioClip m_sndFanfareVictory;
	public AudioClip m_sndItemAttach;
	public AudioClip m_sndItemSnap;
	public AudioClip m_sndMenuClick;
	public AudioClip m_sndBoughtBuilding;
	public AudioClip m_sndBoughtWarrior;
	public AudioClip m_sndBoughtEnchantment;
	public AudioClip m_sndCannonTowerFire;
	public AudioClip m_sndGuardTowerFire;
	public AudioClip m_sndPoisonTowerFire;
	public AudioClip m_sndScoutTowerFire;
	public AudioClip m_sndChaosBuildingComplete;
	public AudioClip[] m_sndChaosBuildingDamageList;
	public AudioClip m_sndChaosBuildingDestroyed;
	public AudioClip m_sndOrderBuildingComplete;
	public AudioClip[] m_sndOrderBuildingDamageList;
	public AudioClip m_sndOrderBuildingDestroyed;
	public AudioClip m_sndSelected;
	public AudioClip m_sndSellBuilding;
	public AudioClip m_sndPauseResume;
	public AudioClip m_sndOrderDeath1;
	public AudioClip m_sndOrderDeath2;
	public AudioClip[] m_sndOrderWarriorHitSoundsList;
	public AudioClip m_sndChaosDeath1;
	public AudioClip m_sndChaosDeath2;
	public AudioClip[] m_sndChaosWarriorHitSoundsList;
	public AudioClip m_musicMorning;
	public AudioClip m_musicDay;
	public AudioClip m_musicEvening;
	public AudioClip m_musicNight;
	public AudioClip m_musicPause;
	public AudioClip m_sndContextHelpPopup;
	public AudioClip[] m_sndEnchantments;
	/// <summary>
	/// Created in SetupWorld. UpdateWorld feeds it the battle time every frame, PauseGame,
	/// FreezeGame and their counterparts call its pause and resume hooks, and the end-game
	/// animation stops it before playing the result clip.
	/// </summary>
	protected GameplayMusic m_gameplayMusic;
	public AudioClip m_musicMarketplaceScrollLoop;
	/// <summary>
	/// Looping audio source added in Start at zero volume. UpdateMarketplaceAudio only changes its
	/// volume, so the clip keeps playing for the whole scene and becomes audible only while the
	/// marketplace scrolls quickly.
	/// </summary>
	protected AudioSource m_marketplaceScrollLoop;

	// Prefabs.
	public GameObject m_prfbTargetBuilding;
	public GameObject m_prfbSelectedEntity;
	public GameObject m_prfbSelectedTowerRange;
	public GameObject m_prfbSpellRange;
	public GameObject m_prfbBuildingPlaceChaos;
	public GameObject m_prfbBuildingPlaceOrder;
	public GameObject m_prfbMercenary;
	public GameObject m_prfbKnight;
	public GameObject m_prfbPaladin;
	public GameObject m_prfbGoblin;
	public GameObject m_prfbOrc;
	public GameObject m_prfbMutant;
	/// <summary>
	/// GetLevelObjPrefab searches these arrays by their LevelObjData component, so every entry
	/// needs that component and each building type should appear once per side.
	/// </summary>
	public GameObject[] m_prfbOrderLevelObjs;
	public GameObject[] m_prfbChaosLevelObjs;
	public GameObject[] m_prfbOtherObjects;
	public GameObject[] m_prfbTowerProjectiles;

	// Battle elements.
	protected Sprite2D m_endGameMainSprite;
	protected Sprite2D m_endGameTextSprite;

	// Dynamic members.
	protected EBattleType m_eBattleType;
	protected StoryManager m_storyManager;
	protected TutorialElements m_tutorialElements;
	protected MarketplaceElements m_marketElements;
	protected CommonElements m_commonElements;
	protected SharedPanelsElements m_sharedElements;
	protected MissionsPanelElements m_missionsElements;
	protected LoginPanelElements m_loginPanelElements;
	protected ShopElements m_shopElements;
	protected AchievementsElements m_achievementsElements;
	protected NetworkManager m_networkManager;
	protected RelatedButtons m_relatedButtons;
	protected BattleResources m_gameResourcesCurrent; // The players' actual supply of resources.
	protected BattleInput m_battleInput;
	/// <summary>
	/// Holds the visual and effective targeting of models per side. FindRandomModelToAttack reads
	/// its targeted-model lists and the force-attack methods use its targeted count as the odds
	/// divisor.
	/// </summary>
	protected TargetingManager m_targetingManager = new TargetingManager();
	protected Overlay m_overlay = new Overlay();
	protected God m_god;
	protected ItemDataManager m_itemManager;
	protected EGameState m_eGameState;
	protected CameraSoul m_cameraSoul;
	/// <summary>
	/// Advanced only inside the fixed physics step, so day time, combat effectiveness, music and
	/// the daily achievement checks follow simulated time, not frame count.
	/// </summary>
	protected BattleTime m_battleTime = new BattleTime();
	protected AI m_AI = new AI();
	protected Helper m_Helper;
	/// <summary>
	/// Set to MAX when a side switches from attacking to defending. GetWarriorRetreatHealth returns
	/// this value only while that side is not attacking; the field starts at MAX as well.
	/// </summary>
	protected Phase m_orderRetreatPhase = new Phase( Phase.MAX );
	protected Phase m_chaosRetreatPhase = new Phase( Phase.MAX );
	protected Model m_selectedEntityMarker;
	protected Model m_selectedTowerRange;
	protected Lights m_lights = new Lights();
	protected Entity3D m_lastSelectedEntity;
	protected LevelObjSoul m_levelObjSoulWithSellBtn;
	protected QuickInfo m_quickInfo;
	/// <summary>
	/// While true, IsTutorialEnabled reads the scene name once and caches the answer in
	/// m_bIsTutorialEnabled, then clears this flag.
	/// </summary>
	protected bool m_bDetectTutorial = true;
	/// <summary>
	/// Attack mode per side: true means the side's warriors leave the main building to attack.
	/// Changes go through UpdateSpawningFlag so the attack and retreat side effects run exactly on
	/// transitions.
	/// </summary>
	protected bool m_bSpawnOrderWarriors = false;
	protected bool m_bSpawnChaosWarriors = false;
	protected bool m_bSelectingEnabled = true;
	protected bool m_bTargetingEnabled = true;
	protected bool m_bIsTutorialEnabled;
	protected bool m_bMultiplayer;
	protected DateTime m_timeStartConnectingToServer;
	protected bool m_bCanOrderUseFaith;
	protected bool m_bCanChaosUseRage;
	/// <summary>
	/// Multiplies the frame delta at the start of the simulation part of UpdateWorld. Function keys
	/// on Windows builds change it, and InitEndGame resets it to 1 so the end animation plays at
	/// normal speed.
	/// </summary>
	protected FixedPoint m_fDebugTimeMult = 1;
	/// <summary>
	/// When set, SellBuilding raises m_bSoldBuilding, letting other code that set this flag learn
	/// afterwards that a sale took place.
	/// </summary>
	protected bool m_bCheckIfSold;
	protected bool m_bSoldBuilding;
	protected BattleStatistics m_battleStatistics = new BattleStatistics();
	/// <summary>
	/// End-game timing, driven by UpdateEndGameState: the delay phase gates sprite creation, this
	/// phase drives the picture's alpha and scale, and the before-fade phase starts the fade so it
	/// finishes together with the animation.
	/// </summary>
	protected Phase m_endGamePhase = new Phase();
	protected Phase m_endGameDelayPhase = new Phase();
	protected Phase m_endGameBeforeFadePhase = new Phase();
	protected ProjectilesManager m_projectilesManager;
	protected Phase m_updateMarketplacePrices = new Phase();
	/// <summary>
	/// Advanced on a ten-second cycle of simulated time by AutoSpawnWarriors.
	/// </summary>
	protected Phase m_autospawnWeakWarriors = new Phase( Phase.MIN );
	protected Phase m_checkForWarriorsToAttackTargetedBuilding = new Phase( Phase.MIN );
	protected int m_nLeveledUpWarriorsForTutorial;
	protected WarriorSoul m_bLeveledWarriorSoul;
	protected MissionStatus m_missionStatus;
	/// <summary>
	/// Items the local player may buy. SetupMarketplaceItems fills it and MakeSurePlayerCanPurchase
	/// adds entries only when absent; IsMarketplaceItemAvailableForPlayer and GetOfferItem search
	/// it linearly.
	/// </summary>
	protected List<EMarketplaceItem> m_playerMarketplaceItems = new List<EMarketplaceItem>();
	public Texture2D m_texZombie;
	public Texture2D m_texStoneSkin;
	public Material m_matAlphaBlend;

	// Battle GUI.
	protected Fade m_fade;
	/// <summary>
	/// Passed with the current resources to BattleGUI.Update every frame.
	/// </summary>
	protected BattleResources m_gameResourcesIncome; // The income from structures per second.
	protected BattleGUI m_battleGUI;
	protected AudioClip m_sndEndGame;
	protected FastTexture m_texEndGameMain;
	protected FastTexture m_texEndGameText;
	protected ValidMarketplaceItems m_validMarketplaceItems;
	protected Tutorial m_tutorial;
	protected BattleIntro m_battleIntro;
	protected bool m_bSelectingOnlyOrcsEnabled;
	protected AutoSpawn m_autoSpawn;

	protected Rectangle2D m_background;
	protected Text m_textLoading;
	protected Sprite2D m_spriteLoading;
	protected Sprite2D m_spriteBattleTowersLogo;
	protected FixedVector3 m_vSelectingThisWarriorPos = FixedVector3.zero;
	protected FixedVector3 m_vSelectingThisBuildingPos = FixedVector3.zero;
	protected bool m_bNetworkLag;
	/// <summary>
	/// Target amount, in seconds, of buffered network commands. When the buffer falls to or below
	/// it the physics steps slow down; the target grows while the buffer stays low and shrinks
	/// otherwise, bounded by 0 and ReservedMovieTimeLimit.
	/// </summary>
	protected float m_fReservedMovieTime;
	protected FixedPoint m_fResourcesSpentTotal = 0;
	/// <summary>
	/// Simulation time still owed. Frame time is added and each fixed step subtracts its real-time
	/// cost, so a leftover fraction carries into the next frame; it is zeroed whenever the network
	/// reports that play cannot continue.
	/// </summary>
	protected FixedPoint m_fPhysicsTime = 0;
	/// <summary>
	/// Set by ToggleCombat when the player switches to defending. The daily Siege check clears it
	/// and skips the award for that day.
	/// </summary>
	protected bool m_bClickedDefendButtonToday;
	/// <summary>
	/// Remembers that PauseGame interrupted a freeze, so ResumeGame can freeze the game again once
	/// the pause ends.
	/// </summary>
	protected bool m_bPreviouslyFrozen;
	/// <summary>
	/// Flipped every physics step in multiplayer; network commands run only on the steps where it
	/// turns true, which is every second step.
	/// </summary>
	protected bool m_bExecuteMultiplayerCommands = true;
	protected Statistics m_stats;
	protected int m_nStatMeasureCount;
	protected int m_nDebugOrderFood;

	// Achievements.
	protected FixedPoint m_fDaysInGamePassed = ( FixedPoint ) 0;
	/// <summary>
	/// Accumulates simulated time and is reset by ToggleCombat; LurkingEvil needs five full days of
	/// it without a combat toggle.
	/// </summary>
	protected FixedPoint m_fTimeWithoutAttacking = ( FixedPoint ) 0;
	protected Phase m_phaseAchievementsUpdate = new Phase();
	/// <summary>
	/// Per-item counts; GetMarketplaceItemCount reads a missing key as 0.
	/// </summary>
	protected Dictionary<EMarketplaceItem, int> m_allMarketplaceItemsCount = new Dictionary<EMarketplaceItem, int>();
	

	/// <summary>
	/// Remaining survival time in simulated seconds, set from InitialSettings. It counts down only
	/// while Playing with the top GUI visible, and InitEndGame zeroes it so the objective panel
	/// hides after the game ends.
	/// </summary>
	protected FixedPoint m_fTimeToSurvive = 0;

	protected Phase m_statUpdatePhase = new Phase( Phase.MAX );

	/// <summary>
	/// Time.time of the last loading-text animation step, compared in Update against a 0.1 s
	/// interval.
	/// </summary>
	protected FixedPoint m_currentTime = ( FixedPoint ) 0;
	protected FixedPoint m_TextAnimationNum = 0;
	protected Phase m_allWarriorsHealPhase = new Phase( Phase.MIN );

	/// <summary>
	/// Tier per side, seeded from the castle and main camp levels by InitAllLevelObjs and raised by
	/// IncTier when either is upgraded. GetTier reads a missing side as tier 1.
	/// </summary>
	protected Dictionary<ESide, int> m_nTierList = new Dictionary<ESide, int>();
	/// <summary>
	/// Lets the stability test start an attack once per noon (Order) or night (Chaos) and re-arms
	/// at the opposite time of day.
	/// </summary>
	protected bool m_bDebugAttackAllowed = true;

	//===============================================================================
	public FrequentSoundsManager FrequentSoundsManager
	{
		get { return m_frequentSoundsManager; }
		set { m_frequentSoundsManager = value; }
	}

	//===============================================================================
	public GameplayMusic GameplayMusic 
	{
		get { return m_gameplayMusic; }
		set { m_gameplayMusic = value;	}
	}

	//===============================================================================
	public EBattleType BattleType {
		get { return m_eBattleType;	}
		set { m_eBattleType = value; }
	}

	//===============================================================================
	public StoryManager StoryManager
	{
		get { return m_storyManager; }
	}

	//===============================================================================
	public TutorialElements TutorialElements
	{
		get { return m_tutorialElements; }
	}

	//===============================================================================
	public MarketplaceElements MarketElements
	{
		get { return m_marketElements; }
	}

	//===============================================================================
	public CommonElements CommonElements
	{
		get { return m_commonElements; }
	}

	//===============================================================================
	public SharedPanelsElements SharedElements
	{
		get { return m_sharedElements; }
	}

	//===============================================================================
	public MissionsPanelElements MissionElements
	{
		get { return m_missionsElements; }
	}

	//===============================================================================
	public LoginPanelElements LoginPanelElements
	{
		get { return m_loginPanelElements; }
	}

	//===============================================================================
	public ShopElements ShopElements
	{
		get { return m_shopElements; }
	}

	//===============================================================================
	public AchievementsElements AchievementsElements
	{
		get { return m_achievementsElements; }
	}

	//===============================================================================
	public TargetingManager TargetingManager
	{
		get { return m_targetingManager; }
	}

	//===============================================================================
	public NetworkManager NetworkManager
	{
		get { return m_networkManager; }
	}

	//===============================================================================
	public Overlay Overlay
	{
		get { return m_overlay; }
	}

	//===============================================================================
	public RelatedButtons RelatedButtons { 
		get { return m_relatedButtons; }
		set { m_relatedButtons = value; }
	}

	//===============================================================================
	public BattleResources GameResourcesCurrent {
		get { return m_gameResourcesCurrent; }
	}

	//===============================================================================
	public BattleInput BattleInput {
		get { return m_battleInput; }
	}

	//===============================================================================
	public God God {
		get { return m_god; }
	}

	//===============================================================================
	public ItemDataManager ItemManager {
		get { return m_itemManager; }
	}

	//===============================================================================
	public EGameState GameState {
		get { return m_eGameState; }
		set { m_eGameState = value; }
	}

	//===============================================================================
	public CameraSoul CameraSoul {
		get { return m_cameraSoul; }
	}

	//===============================================================================
	public Helper Helper {
		get { return m_Helper; }
	}

	//===============================================================================
	public BattleTime BattleTime {
		get { return m_battleTime; }
	}

	//===============================================================================
	public AI AI {
		get { return m_AI; }
	}

	//===============================================================================
	public Lights Lights
	{
		get { return m_lights; }
	}

	//===============================================================================
	public QuickInfo QuickInfo
	{
		get { return m_quickInfo; }
	}

	//===============================================================================
	public bool SpawnOrderWarriors
	{
		get { return m_bSpawnOrderWarriors; }
	}

	//===============================================================================
	public bool SpawnChaosWarriors
	{
		get { return m_bSpawnChaosWarriors; }
	}

	//===============================================================================
	public bool IsTutorialEnabled()
	{
		// The scene name is read on the first call only; later calls return the cached value, so
		// the tutorial flag cannot change during the scene.
		if ( m_bDetectTutorial ) {
			m_bIsTutorialEnabled = Application.loadedLevelName.StartsWith( "Tutorial" );
			m_bDetectTutorial = false;
		}

		return m_bIsTutorialEnabled;
	}

	//===============================================================================
	public bool Multiplayer { 
		get { return m_bMultiplayer; }
	}

	//===============================================================================
	public bool CanOrderUseFaith {
		get { return m_bCanOrderUseFaith; }
	}

	//===============================================================================
	public bool CanChaosUseRage {
		get { return m_bCanChaosUseRage; }
	}

	//===============================================================================
	public bool SelectingEnabled
	{
		get { return m_bSelectingEnabled; }
		set { m_bSelectingEnabled = value; }
	}

	//===============================================================================
	public bool TargetingEnabled
	{
		get { return m_bTargetingEnabled; }
		set { m_bTargetingEnabled = value; }
	}

	//===============================================================================
	public bool CheckIfSold
	{
		get { return m_bCheckIfSold; }
		set { m_bCheckIfSold = value; }
	}

	//===============================================================================
	public bool SoldBuilding
	{
		get { return m_bSoldBuilding; }
		set { m_bSoldBuilding = value; }
	}

	//===============================================================================
	public ProjectilesManager ProjectilesManager
	{
		get { return m_projectilesManager; }
	}	

	//===============================================================================
	public FixedPoint DebugTimeMult { get { return m_fDebugTimeMult; } }

	//===============================================================================
	public void MakeSurePlayerCanPurchase( EMarketplaceItem eItem )
	{
		// Adds the item only if absent, so repeated calls keep a single entry.
		if ( !m_playerMarketplaceItems.Contains( eItem ) ) m_playerMarketplaceItems.Add( eItem );
	}

	//===============================================================================
	public int LeveledWarriorsForTutorial
	{
		get { return m_nLeveledUpWarriorsForTutorial; }
		set { m_nLeveledUpWarriorsForTutorial = value; }
	}

	//===============================================================================
	public WarriorSoul LeveledWarriorSoul
	{
		get { return m_bLeveledWarriorSoul; }
		set { m_bLeveledWarriorSoul = value; }
	}

	//===============================================================================
	public BattleStatistics BattleStatistics
	{
		get { return m_battleStatistics; }
	}

	//===============================================================================
	public MissionStatus MissionStatus
	{
		get { return m_missionStatus; }
	}

	//===============================================================================
	public Fade Fade
	{
		get { return m_fade; }
		set { m_fade = value; }
	}

	//===============================================================================
	public BattleGUI BattleGUI
	{
		get { return m_battleGUI; }
	}

	//===============================================================================
	public Tutorial Tutorial
	{
		get { return m_tutorial; }
	}

	//===============================================================================
	public BattleIntro BattleIntro
	{
		get { return m_battleIntro; }
	}

	//===============================================================================
	public bool SelectingOnlyOrcsEnabled
	{
		get { return m_bSelectingOnlyOrcsEnabled; }
		set { m_bSelectingOnlyOrcsEnabled = value; }
	}

	//===============================================================================
	public FixedVector3 SelectingThisWarriorPos
	{
		get { return m_vSelectingThisWarriorPos; }
		set { m_vSelectingThisWarriorPos = value; }
	}

	//===============================================================================
	public FixedVector3 SelectingThisBuildingPos
	{
		get { return m_vSelectingThisBuildingPos; }
		set { m_vSelectingThisBuildingPos = value; }
	}

	//===============================================================================
	public AutoSpawn AutoSpawn
	{
		get { return m_autoSpawn; }
		set { m_autoSpawn = value; }
	}

	//===============================================================================
	public void  UpdateSurvivalTimer(FixedPoint fDeltaTime)
	{
		// The on-screen number is floored before the decrement, so 12.7 remaining seconds shows
		// 12. Once the timer reaches 0, the game leaves Playing or the top GUI hides, the
		// objective panel is hidden.
		if ( m_eGameState == EGameState.Playing && m_fTimeToSurvive > 0 && m_battleGUI.TopGuiVisible )
		{
			int nTimeToSurvive = MathFixed.FloorToInt( m_fTimeToSurvive );
			
			m_battleGUI.UpdateObjectiveText( nTimeToSurvive );
			m_battleGUI.ObjectiveVisible = true;
			m_fTimeToSurvive -= fDeltaTime;
		}
		else m_battleGUI.ObjectiveVisible = false;
	}

	//===============================================================================
	public void SetMarketplaceItemCount( EMarketplaceItem eItem, int nCount )
	{
		// Overwrites an existing count rather than adding to it.
		if ( m_allMarketplaceItemsCount.ContainsKey( eItem ) ) m_allMarketplaceItemsCount[ eItem ] = nCount;
		else m_allMarketplaceItemsCount.Add( eItem, nCount );
	}

	//===============================================================================
	public int GetMarketplaceItemCount( EMarketplaceItem eItem )
	{
		int nCount = m_allMarketplaceItemsCount.ContainsKey( eItem ) ? m_allMarketplaceItemsCount[ eItem ] : 0;
		return nCount;
	}

	//===============================================================================
	public bool ApplySpellAtPosition( FixedVector3 vPosition,  ESpell eSpell )
	{
		// Returns true when at least one warrior was affected. Side and radius come from the item
		// data. A warrior counts as inside when its centre lies within the spell radius plus its
		// own radius, compared in squared form to avoid a square root.
		bool bApplied = false;
		ESide eSide = ItemDataManager.GetSpellSide( eSpell );
		FixedPoint fApplyRange = ItemManager.GetSpellArea( eSpell );

		switch ( eSpell )
		{
		case ESpell.Heal:
		case ESpell.Sprint:
		case ESpell.Might:
		case ESpell.Berserker:
		case ESpell.StoneSkin:
		case ESpell.Invisibility:
			{
				LinkedList<WarriorModel> listWarriors = Game.World.Warriors.List( eSide );
			
				foreach ( WarriorModel warriorModel in listWarriors )
				{
					// Example: spell radius 3 and warrior radius 0.5 give 3.5, squared 12.25; a
					// warrior offset by (3, 2) has squared distance 13 and is skipped, one offset
					// by (3, 1) has 10 and is buffed.
					FixedPoint fRadSum = fApplyRange + warriorModel.Radius;
					FixedPoint fRadSumSq = fRadSum * fRadSum;

					// Dead warriors and ghosts are never buffed; Duplicate below marks its copies
					// as ghosts, so copies can't receive these spells.
					if ( warriorModel.HealthNow > 0f && !warriorModel.Ghost && ( warriorModel.Position - vPosition ).SqrMagnitude() <= fRadSumSq )
					{
						warriorModel.Soul.AddSpell( eSpell );
						bApplied = true;
					}
				}
			}
			break;

		case ESpell.Duplicate:
			{
				// Targets are gathered first and spawned only after the side list has been fully
				// enumerated, so the copies created by this cast are not walked by the gathering
				// loop.
				LinkedList<WarriorModel> listWarriorsToDuplicate = new LinkedList<WarriorModel>();

				{
					LinkedList<WarriorModel> listWarriors = Game.World.Warriors.List( eSide );

					foreach ( WarriorModel warriorModel in listWarriors )
					{
						FixedPoint fRadSum = fApplyRange + warriorModel.Radius;
						FixedPoint fRadSumSq = fRadSum * fRadSum;

						if ( warriorModel.HealthNow > 0f && !warriorModel.Ghost && ( warriorModel.Position - vPosition ).SqrMagnitude() <= fRadSumSq )
						{
							listWarriorsToDuplicate.AddLast( warriorModel );
						}
					}
				}

				int nDuplicateCount = listWarriorsToDuplicate.Count;
				bApplied = nDuplicateCount > 0;
				// MightyTwins progress grows by the number of copies made in this cast, zero
				// included.
				Game.SharedState.Achievements.Find( EOrderAchievementType.MightyTwins ).Progress += nDuplicateCount;

				foreach ( WarriorModel warriorModelToDuplicate in listWarriorsToDuplicate )
				{
					// Each copy is offset on the ground plane by 2v − 1 per axis from a
					// Global.NetRandom draw v, so v = 0.25 moves it by −0.5; the height offset is
					// 0.
					FixedVector3 vGroundOffset = new FixedVector3(
						Global.NetRandom.GetValue( "Battle(704-A).TryCastSpell()" ) * 2 - 1,
						Global.NetRandom.GetValue( "Battle(704-B).TryCastSpell()" ) * 2 - 1,
						0
					);

					// The copy inherits the original's level and current and maximum health, has
					// no home building, is forced to attack, and is marked summoned and ghost,
					// which also excludes it from later buff and duplicate casts.
					WarriorModel newWarrior = God.SpawnWarriorInFieldNow( warriorModelToDuplicate.Warrior, warriorModelToDuplicate.Position + vGroundOffset );
					newWarrior.Soul.Level = warriorModelToDuplicate.Soul.Level;
					newWarrior.HealthNow = warriorModelToDuplicate.HealthNow;
					newWarrior.HealthMax = warriorModelToDuplicate.HealthMax;
					newWarrior.Soul.Home = null;
					newWarrior.Soul.ForceAttack = true;
					newWarrior.Soul.UpdateLevelStats();
					newWarrior.Summoned = true;
					newWarrior.Ghost = true;
				}
			}
			break;

		case ESpell.Reanimate:
			{
				LinkedList<WarriorModel> listWarriorsToReanimate = new LinkedList<WarriorModel>();

				{
					// Reanimate scans every warrior of both sides, not only the spell's side;
					// CanBeReanimated decides which bodies qualify.
					LinkedList<WarriorModel> listWarriors = Game.World.Warriors.ListAll;

					foreach ( WarriorModel warriorModel in listWarriors )
					{
						FixedPoint fRadSum = fApplyRange + warriorModel.Radius;
						FixedPoint fRadSumSq = fRadSum * fRadSum;

						if ( warriorModel.Soul.CanBeReanimated() && ( warriorModel.Position - vPosition ).SqrMagnitude() <= fRadSumSq )
						{
							listWarriorsToReanimate.AddLast( warriorModel );
						}
					}
				}

				int nReanimatedCount = listWarriorsToReanimate.Count;
				// NeedMoreBrains needs 40 or more bodies in a single cast. Undying gets one step
				// on every cast made once the battle total reaches 100, so each later cast keeps
				// adding progress.
				if ( nReanimatedCount >= 40 ) Game.SharedState.Achievements.Find( EChaosAchievementType.NeedMoreBrains ).Progress++;

				bApplied = nReanimatedCount > 0;
				BattleStatistics.ReanimatedWarriors += nReanimatedCount;
				if ( BattleStatistics.ReanimatedWarriors >= 100 ) Game.SharedState.Achievements.Find( EChaosAchievementType.Undying ).Progress++;

				foreach ( WarriorModel warriorModelToReanimate in listWarriorsToReanimate )
				{
					// The corpse is sent to its grave and dropped from the dead-souls manager
					// before its replacement spawns at the same spot.
					warriorModelToReanimate.Soul.DescendToGraveNow();
					Game.World.DeadWarriorSoulsManager.MakeSureToNotUse( warriorModelToReanimate.Soul );

					// Spawn new warrior at position
					WarriorModel newWarrior = God.SpawnWarriorInFieldNow( warriorModelToReanimate.Warrior, warriorModelToReanimate.Position );
					newWarrior.Soul.Level = warriorModelToReanimate.Soul.Level;
					// Unlike Duplicate, a reanimated warrior starts at full health.
					newWarrior.HealthNow = warriorModelToReanimate.HealthMax;
					newWarrior.HealthMax = warriorModelToReanimate.HealthMax;
					newWarrior.Soul.Home = null;
					newWarrior.Soul.ForceAttack = true;
					newWarrior.Soul.UpdateLevelStats();
					newWarrior.Summoned = true;

					// An Order body is converted: it moves from the Order list to the Chaos list
					// through its stored list node, switches side, heads for an enemy building,
					// and is removed from the selectable list so it no longer appears among
					// selectable models.
					if ( newWarrior.Side == ESide.Order )
					{
						Game.World.Warriors.List( ESide.Order ).Remove( newWarrior.WarriorNodes.m_bySideListNode );
						newWarrior.WarriorNodes.m_bySideListNode = Game.World.Warriors.List( ESide.Chaos ).AddLast( newWarrior );
						newWarrior.Side = ESide.Chaos;
						newWarrior.Soul.TryToAttackRandomEnemyBuildingAndReturnHomeLater();

						if ( newWarrior.SelectableNode != null )
						{
							Game.World.AllSelectablesList.Remove( newWarrior.SelectableNode );
							newWarrior.SelectableNode = null;
						}
					}

					// Level stats are recomputed after the possible side change; then the zombie
					// texture, the Reanimate spell entry and the reanimate attack-speed, damage
					// and run-speed multipliers are applied on top of them.
					newWarrior.Soul.UpdateLevelStats();
					newWarrior.TexZombie = m_texZombie;
					newWarrior.Zombie = true;
					newWarrior.Soul.AddSpell( ESpell.Reanimate );
					newWarrior.Soul.AttackSpeedMult *= Global.Consts.Battle.Spells.Effect.ReanimateAttackSpeedMult;
					newWarrior.DamageMult *= Global.Consts.Battle.Spells.Effect.ReanimateDamageMult;
					newWarrior.Soul.Speed *= Global.Consts.Battle.Spells.Effect.ReanimateRunSpeedMult;
				}
			}
			break;
		}


		return bApplied;
	}

	//===============================================================================
	public bool ApplyEnchantAtPosition( FixedVector3 vPosition,  EEnchantment eEnchant )
	{
		// Buildings of the enchantment's side receive it when CanApplyEnchantment allows and their
		// centre is within the area plus their radius, using plain distance here. The result is
		// true if any building was enchanted; the Fear warrior handling below does not affect it.
		bool bApplied = false;
		ESide eSide = ItemDataManager.GetEnchantSide( eEnchant );
		FixedPoint fApplyRange = m_itemManager.GetEnchantmentArea( eEnchant );

		{
			// Levelobjs.
			LinkedList<LevelObjModel> listLevelObjs = Game.World.LevelObjs.List( eSide );

			foreach ( LevelObjModel levelObjModel in listLevelObjs )
			{
				LevelObjSoul levelObjSoul = levelObjModel.Soul;

				if ( levelObjSoul.CanApplyEnchantment( eEnchant ) )
				{
					if ( ( levelObjModel.Position - vPosition ).Magnitude() <= fApplyRange + levelObjModel.Radius )
					{
						bApplied = true;

						// Repairs only count toward the battle statistics when cast on the local
						// player's side.
						if ( eSide == Game.SharedState.Side )
						{
							if ( eEnchant == EEnchantment.Repair || eEnchant == EEnchantment.PatchUp )
							{
								BattleStatistics.RepairedBuildings++;
							}
						}

						levelObjSoul.ApplyEnchantment( eEnchant );
					}
				}
			}
		}

		{
			// Units.
			if ( eEnchant == EEnchantment.Fear )
			{
				// Fear scans Order warriors only. Those inside the area that are moving or
				// attacking pick a random enemy building and step back; those outside are
				// re-routed only when their current target is a building already under Fear.
				LinkedList<WarriorModel> listWarriors = Game.World.Warriors.List( ESide.Order );

				foreach ( WarriorModel warriorModel in listWarriors )
				{
					if ( ( warriorModel.Position - vPosition ).Magnitude() <= fApplyRange + warriorModel.Radius )
					{
						if ( warriorModel.Soul.State == EWarriorState.Moving || warriorModel.Soul.State == EWarriorState.Attacking )
						{
							warriorModel.Soul.TryToAttackRandomEnemyBuildingAndReturnHomeLater();

							// Step back.
							FixedPoint fReachDist = warriorModel.Radius * Global.Consts.Battle.Warriors.CloseToTargetDistanceMult;

							// Step length is speed^1.5 times a random factor 0.5 + 0.5r: with
							// speed 4 the base is 8, so the step is 4 when r is 0 and 8 when r is
							// 1.
							FixedPoint fStepBack = MathFixed.Pow( warriorModel.Soul.Speed, 1.5f ) * ( 0.5f + 0.5f * Global.NetRandom.GetValue( "Battle(815).ApplyEnchantAtPosition()" ) );
							// A warrior exactly on the cast point has no direction to normalise,
							// so it is pushed along +X instead.
							FixedVector2 vAwayFromApplyCenter = ( warriorModel.Position != vPosition ) ? ( ( FixedVector2 ) warriorModel.Position - ( FixedVector2 ) vPosition ).normalized : ( FixedVector2 ) new Vector2( 1.0f, 0.0f );
							FixedVector2 vWaypointPos = ( FixedVector2 ) warriorModel.Position + vAwayFromApplyCenter * fStepBack;
							// The reach distance, warrior radius times CloseToTargetDistanceMult,
							// is passed with the step-back point as the new waypoint.
							warriorModel.Soul.SetWaypoint( new Waypoint( vWaypointPos, fReachDist ) );
						}
					}
					else
					{
						LevelObjModel levelObjModel = warriorModel.Soul.Target as LevelObjModel;

						if ( levelObjModel != null && levelObjModel.Soul.Enchantment == EEnchantment.Fear )
						{
							warriorModel.Soul.TryToAttackRandomEnemyBuildingAndReturnHomeLater();
						}
					}
				}
			}
		}

		return bApplied;
	}

	//===============================================================================
	public void Start() 
	{
		// Creates the sound manager, whose master volume SetupWorld sets from the sound option,
		// and the looping marketplace scroll source, started muted so later code only has to
		// change its volume.
		m_frequentSoundsManager = new FrequentSoundsManager( gameObject, 4 );

		m_marketplaceScrollLoop = gameObject.AddComponent<AudioSource>();
		m_marketplaceScrollLoop.clip = m_musicMarketplaceScrollLoop;
		m_marketplaceScrollLoop.loop = true;
		m_marketplaceScrollLoop.volume = 0;
		m_marketplaceScrollLoop.Play();
	}

	//===============================================================================
	protected void SetupMarketplaceItems()
	{
		// Without a "Marketplace" scene object carrying ValidMarketplaceItems the method returns
		// early and the player list stays empty. Tutorials get a fixed set of five items;
		// otherwise each valid item for the player's side is added, except spells and enchantments
		// missing from SelectedSpellsWithCostsInGold.
		GameObject objValidMarketplaceItems = GameObject.Find( "Marketplace" );

		if ( objValidMarketplaceItems == null ) return;

		m_validMarketplaceItems = objValidMarketplaceItems.GetComponent<ValidMarketplaceItems>();
		if ( m_validMarketplaceItems == null ) return;

		CheckEnabledMarketplaceItemsValidity();

		if ( IsTutorialEnabled() )
		{
			// Setup available marketplace items depending on tutorial.
			MakeSurePlayerCanPurchase( EMarketplaceItem.Building_Cottage );
			MakeSurePlayerCanPurchase( EMarketplaceItem.Building_GuardTower );
			MakeSurePlayerCanPurchase( EMarketplaceItem.Warrior_Mercenary );
			MakeSurePlayerCanPurchase( EMarketplaceItem.Warrior_Knight );
			MakeSurePlayerCanPurchase( EMarketplaceItem.Warrior_Paladin );
		}
		else if ( Game.SharedState.Side == ESide.Order )
		{
			// Setup available order marketplace items.
			EMarketplaceItem[] validItemArray = m_itemManager.GetValidOrderItemArray();

			foreach ( EMarketplaceItem eItem in validItemArray )
			{
				bool bIsSpell = ( Marketplace.GetSpellType( eItem ) != ESpell.Unknown );
				bool bIsEnchantment = ( ( Marketplace.GetEnchantmentType( eItem ) != EEnchantment.Unknown ) );
				// Buildings and warriors count as "other" and are always allowed; a spell or
				// enchantment needs an entry in the selected-spells dictionary. These loops add
				// without a duplicate check.
				bool bIsOther = !bIsSpell && !bIsEnchantment;

				if ( bIsOther || Game.SharedState.SelectedSpellsWithCostsInGold.ContainsKey( eItem ) )
				{
					m_playerMarketplaceItems.Add( eItem );
				}
			}
		}
		else
		{
			// Setup available chaos marketplace items.
			EMarketplaceItem[] validItemArray = m_itemManager.GetValidChaosItemArray();

			foreach ( EMarketplaceItem eItem in validItemArray )
			{
				bool bIsSpell = ( Marketplace.GetSpellType( eItem ) != ESpell.Unknown );
				bool bIsEnchantment = ( ( Marketplace.GetEnchantmentType( eItem ) != EEnchantment.Unknown ) );
				bool bIsOther = !bIsSpell && !bIsEnchantment;

				if ( bIsOther || Game.SharedState.SelectedSpellsWithCostsInGold.ContainsKey( eItem ) )
				{
					m_playerMarketplaceItems.Add( eItem );
				}
			}
		}
	}

	//===============================================================================
	protected void CheckEnabledMarketplaceItemsValidity()
	{
	}

	//===============================================================================
	protected void PreloadShaders()
	{
		// Make sure the shaders are loaded in advance.
		Shader a = Shader.Find( "Self-Illumin/Diffuse" );
		Shader b = Shader.Find( "Mobile/Particles/Alpha Blended" );
	}

	//===============================================================================
	public bool IsMarketplaceItemAvailableForPlayer( EMarketplaceItem eMarketplaceItem )
	{
		// Linear scan of the player list; the cost grows with the number of purchasable items.
		foreach( EMarketplaceItem eMarketItem in m_playerMarketplaceItems )
		{
			if ( eMarketplaceItem == eMarketItem ) return true;
		}

		return false;
	}

	//===============================================================================
	public bool IsMarketplaceItemAvailableForAI( EMarketplaceItem eMarketplaceItem )
	{
		// The opponent's availability comes from the scene's ValidMarketplaceItems array, which
		// SetupMarketplaceItems stores only when the Marketplace object exists.
		foreach ( EMarketplaceItem eItem in m_validMarketplaceItems.m_validItemsArray )
		{
			if ( eMarketplaceItem == eItem ) return true;
		}

		return false;
	}

	//===============================================================================
	public bool IsMarketplaceItemAvailable( EMarketplaceItem eMarketplaceItem )
	{
		// Routes by the item's side: the local player's side uses the player list and the other
		// side the scene's AI list. In SetupWorld this means the opponent's faith and rage checks
		// reflect what the AI may use.
		ESide eMarketItemSide = Marketplace.GetMarketplaceItemSide( eMarketplaceItem );

		bool bAvailable = ( eMarketItemSide == Game.SharedState.Side ) ? IsMarketplaceItemAvailableForPlayer( eMarketplaceItem ) : IsMarketplaceItemAvailableForAI( eMarketplaceItem );

		return bAvailable;
	}

	//===============================================================================
	protected void ReduceSizeIfPractical( ref Texture2D texture )
	{
		// Only textures wider than the screen are touched. The replacement is exactly screen width
		// by screen height in RGB24, sampled bilinearly, so a 2048-wide texture on a 1024×768
		// screen becomes 1024×768 even if its aspect ratio differed, and any alpha channel is
		// dropped.
		if ( texture.width > Stage.ScreenWidth )
		{
			int width = Stage.ScreenWidth;
			int height = Stage.ScreenHeight;

			Texture2D newTexture = new Texture2D( width, height, TextureFormat.RGB24, false );

			for ( int y = 0; y < height; y++ )
			{
				for ( int x = 0; x < width; x++ )
				{
					newTexture.SetPixel( x, y, texture.GetPixelBilinear( ( float )x / ( float )width, ( float )y / ( float )height ) );
				}
			}

			// Apply(false, true) uploads the pixels without mipmaps and makes the new texture no
			// longer readable from script.
			newTexture.Apply( false, true );

			texture = newTexture;
		}
	}

	//===============================================================================
	public void SetupFastTextures()
	{
		// SetupWorld calls this before creating any sprite or element set. The argument is a
		// per-texture scale passed through unchanged; the screenshot frame is only set up outside
		// tutorials.
		FastTexture.SetupFastTextures( m_texAllEnchantments, 0.66667f );
		FastTexture.SetupFastTextures( m_texAllGUIPics, 0.66667f );
		FastTexture.SetupFastTextures( m_texAllResources, 0.66667f );

		m_texBtnScreenshot.Setup( 0.66667f );
		m_texBtnSell.Setup( 0.66667f );
		m_texBtnSellDisabled.Setup( 0.66667f );
		m_texEndInDefeat.Setup( 1 );
		m_texEndInVictory.Setup( 1 );
		m_texDefeatText.Setup( 1 );
		m_texVictoryText.Setup( 1 );
		m_texLoading.Setup( 1 );
		m_texObjectivePanel.Setup( 1 );
		m_texPureWhite.Setup( 1 );
		m_texSlaveInCage.Setup( 0.66667f );

		if ( !IsTutorialEnabled() )
		{
			m_texScreenshotFrame.Setup( 1 );
		}

		m_texBigResourceFood.Setup( 1 );
		m_texBigResourceSpell.Setup( 1 );
		m_texBattleTowersLogo.Setup( 0.71289f );
		m_texQRcode.Setup( 0.66667f );

	}

	//===============================================================================
	public override void SetupWorld( World world )
	{
		// Order matters throughout: textures before sprites, the item manager before
		// SetupMarketplaceItems, InitPoolsAndManagers before level objects exist, the resources
		// object before initial settings and the GUI, and the marketplace lists before the faith
		// and rage availability checks.
		base.SetupWorld( world );
		
		SetupFastTextures();

		// Per-item use counters for this battle; TryBuild indexes it by the integer value of
		// EMarketplaceItem, so any item value used there must stay below the array length.
		Game.SharedState.LastBattleMarketItemUses = new int[ 34 ];

		m_frequentSoundsManager.MasterVolume = Game.SharedState.SoundEnabled ? 1 : 0;

		m_gameplayMusic = new GameplayMusic( this, gameObject, Game.MusicPlayer, m_musicMorning, m_musicDay, m_musicEvening, m_musicNight, m_musicPause );
		m_gameplayMusic.PreloadGameplayMusic( m_battleTime.CurrentDayTime, m_battleTime.DayTimePhase.Value );

		PreloadShaders();

		m_missionStatus = new MissionStatus( this );

		m_projectilesManager = new ProjectilesManager( this );
		m_projectilesTailRenderer = new ProjectilesTailRenderer(m_texProjectileTails);
		m_bMultiplayer = Game.SharedState.GameType == EGameType.Multiplayer;
		// Start of the connection timer that UpdateWorld compares against the action server
		// timeouts; it is reset each time a restart is started.
		m_timeStartConnectingToServer = DateTime.Now;

		// The god is created before pools and level objects, and world.God is set so world-side
		// code can reach the same instance.
		m_god = new God( Game, this, world );
		world.God = m_god;

		// The item manager comes from shared state and has to be set before SetupMarketplaceItems
		// reads the valid item arrays from it.
		m_itemManager = Game.SharedState.ItemManager;
		SetupMarketplaceItems();

		SmartCamera smartCamera = m_god.CreateSmartCamera();
		m_cameraSoul = smartCamera.Soul;
		smartCamera.LookAt = new Vector3( 0, 0, 0 );
		smartCamera.Reset();

		// Creates the level object, warrior and model managers and the text pools; every later
		// step that creates models depends on them.
		InitPoolsAndManagers( world );

		// The state becomes Playing before loading is shown, because ForceShowLoadingNow and
		// PauseGame only act when the game is Playing.
		m_eGameState = EGameState.Playing;

		m_relatedButtons = new RelatedButtons( Game.Stylus, Game.SoundPlayer );
		m_relatedButtons.DefaultClickSound = m_sndMenuClick;
		UpdateEvent += m_relatedButtons.Update;

		// Single player builds level objects from the scene now; multiplayer waits for
		// LateInitEverythingForMultiplayer, which also seeds the tier list.
		if ( !Multiplayer ) InitAllLevelObjs();

		m_gameResourcesCurrent = new BattleResources();
		// Needs the resources object created just above and the level objects, since it buys
		// starting warriors into the castle and main camp.
		SetupUsingInitialSettings( world );

		m_marketElements = ElementsManager.GetElements<MarketplaceElements>( "MarketplaceElements",Game.SharedState.Side );
		ElementsManager.SetupTextures( m_marketElements );

		// Tutorial elements are loaded for both tutorials and battle intros; the overlay setup
		// below reads their highlight textures.
		if ( IsTutorialEnabled() || HasBattleIntro )
		{
			m_tutorialElements = ElementsManager.GetElements<TutorialElements>( "TutorialElements" );
			ElementsManager.SetupTextures( m_tutorialElements );
		}

		if ( !IsTutorialEnabled() ) {
			m_missionsElements = ElementsManager.GetElements<MissionsPanelElements>( "MissionsPanelElements", Game.SharedState.Side );
			ElementsManager.SetupTextures( m_missionsElements );
		}

		m_loginPanelElements = ElementsManager.GetElements<LoginPanelElements>( "LoginPanelElements", Game.SharedState.Side );
		ElementsManager.SetupTextures( m_loginPanelElements );
		m_commonElements = ElementsManager.GetElements<CommonElements>( "CommonElements", Game.SharedState.Side );
		ElementsManager.SetupTextures( m_commonElements );
		m_sharedElements = ElementsManager.GetElements<SharedPanelsElements>( "SharedPanelsElements", Game.SharedState.Side );
		ElementsManager.SetupTextures( m_sharedElements );
		m_shopElements = ElementsManager.GetElements<ShopElements>( "ShopElements", Game.SharedState.Side );
		ElementsManager.SetupTextures( m_shopElements );
		m_achievementsElements = ElementsManager.GetElements<AchievementsElements>( "AchievementsElements", Game.SharedState.Side );
		ElementsManager.SetupTextures( m_achievementsElements );

		// BattleGUI receives the live resources object, so it reads the same instance that the
		// initial settings and later purchases change.
		m_battleGUI = new BattleGUI( Game, this, m_sndMenuClick, m_gameResourcesCurrent, m_relatedButtons );

		string unlockedString = Game.SharedState.Texts.GetText( "AchievementUnlocked" );
		m_quickInfo = new QuickInfo( world, m_achievementsElements, unlockedString, m_commonElements.FontSmall, 5 );
		m_quickInfo.m_battle = this;

		// Achievements connect to the online service only for multiplayer games without a private
		// password; new completions call OnNewAchievementCompleted, which uses the quick info
		// panel created just above.
		bool connectToBattleTowers =  Multiplayer && !Game.SharedState.UsePrivatePassword;
		Game.SharedState.Achievements.Init( Game, Game.SharedState.Side, connectToBattleTowers, OnNewAchievementCompleted );

		// The fade is a full-screen rectangle at D22_Fade that starts transparent; its
		// FinishedEvent drives scene changes in OnFadeFinished, and UpdateEvent advances it each
		// frame.
		Rectangle2D background = world.Rectangles.Create();
		background.ResizeToFullScreen();
		background.Alpha = 0;
		background.Depth = (int) EDepth.D22_Fade;
		m_fade = new Fade( background );
		m_fade.FinishedEvent += OnFadeFinished;
		UpdateEvent += m_fade.Update;

		// The overlay runs in tutorial mode for tutorials and intros; its basic strength follows
		// the GUI's overlay phase until InitEndGame switches it to the before-fade phase.
		m_overlay.Init( world, m_lights, IsTutorialEnabled() || HasBattleIntro, (int) EDepth.D17_Buttons );
		m_overlay.PhaseBasicOverlayStrength = m_battleGUI.OverlayPhase;

		// Rotate the order level objects to face the castle.
		if ( m_eBattleType != EBattleType.EndlessSurvival || Game.SharedState.Side == ESide.Order )
		{
			// Unless this is endless survival played as Chaos, the map must hold exactly one
			// castle, and every other Order level object is turned around Z to face it.
			System.Diagnostics.Debug.Assert( world.LevelObjs.List( ELevelObj.Castle ).Count == 1 );

			LevelObjModel mainLevelObj = world.LevelObjs.FindFirstLevelObj( ELevelObj.Castle );

			foreach ( LevelObjModel levelObjModel in world.LevelObjs.List( ESide.Order ) )
			{
				if ( levelObjModel.LevelObj != ELevelObj.Castle )
				{
					levelObjModel.Rotation = Global.Math.FindRotationAroundZ( levelObjModel.Position, mainLevelObj.Position );
				}
			}
		}

		if ( m_eBattleType != EBattleType.EndlessSurvival || Game.SharedState.Side == ESide.Chaos )
		{
			// Likewise exactly one main camp is expected unless endless survival is played as
			// Order.
			System.Diagnostics.Debug.Assert( world.LevelObjs.List( ELevelObj.MainCamp ).Count == 1 );
		}

		// The physics step, Reanimate and the castle upgrade path all use this manager.
		world.DeadWarriorSoulsManager = new DeadWarriorSoulsManager( this );

		m_autoSpawn = new AutoSpawn();
		m_autoSpawn.Init( this );

		if ( !Multiplayer ) 
		{
			// Multiplayer moves the camera later, after LateInitEverythingForMultiplayer has
			// created the level objects.
			MoveCameraToLookAtMainBuilding();
		}

		m_gameResourcesIncome = new BattleResources();
		m_battleGUI.Setup( world );

		// Reset statistics.
		Game.SharedState.TotalSecondsPlayed = 0;
		// These shared totals are per battle and restart at zero; UpdateSharedStateOnEndGame
		// writes the played time at the end.
		Game.SharedState.TotalFramesRendered = 0;
		Game.SharedState.BuildingsLost = 0;
		Game.SharedState.DamageDoneByPlayerWarriors = 0;
		Game.SharedState.DamageDoneByPlayerBuildings = 0;
		Game.SharedState.ResourcesSpent = 0;

		m_lights.Init( BattleTime, Game.SharedState.Side );

		// Each check goes through IsMarketplaceItemAvailable, so items of the player's side use
		// the player list and those of the opponent the AI list.
		bool bOrderArmourAvailable = IsMarketplaceItemAvailable( EMarketplaceItem.Enchantment_Armour );
		bool bOrderRepairAvailable = IsMarketplaceItemAvailable( EMarketplaceItem.Enchantment_Repair );
		bool bOrderExplosivesAvailable = IsMarketplaceItemAvailable( EMarketplaceItem.Enchantment_Explosives );
		bool bOrderParatroopersAvailable = IsMarketplaceItemAvailable( EMarketplaceItem.Enchantment_DoubleEffort );
		bool bOrderHealAvailable = IsMarketplaceItemAvailable( EMarketplaceItem.Spell_Heal );
		bool bOrderSprintAvailable = IsMarketplaceItemAvailable( EMarketplaceItem.Spell_Sprint );
		bool bOrderMightAvailable = IsMarketplaceItemAvailable( EMarketplaceItem.Spell_Might );
		bool bOrderDuplicateAvailable = IsMarketplaceItemAvailable( EMarketplaceItem.Spell_Duplicate );
		bool bOrderChiefPaladinAvailable = IsMarketplaceItemAvailable( EMarketplaceItem.Warrior_ChiefPaladin );

		bool bChaosDecayAvailable = IsMarketplaceItemAvailable( EMarketplaceItem.Enchantment_Fear );
		bool bChaosOverworkAvailable = IsMarketplaceItemAvailable( EMarketplaceItem.Enchantment_Overwork );
		bool bChaosPatchUpAvailable = IsMarketplaceItemAvailable( EMarketplaceItem.Enchantment_PatchUp );
		bool bChaosSpikesAvailable = IsMarketplaceItemAvailable( EMarketplaceItem.Enchantment_Spikes );
		bool bChaosFrenzyAvailable = IsMarketplaceItemAvailable( EMarketplaceItem.Spell_Berserker );
		bool bChaosSkinAvailable = IsMarketplaceItemAvailable( EMarketplaceItem.Spell_StoneSkin );
		bool bChaosObscureAvailable = IsMarketplaceItemAvailable( EMarketplaceItem.Spell_Invisibility );
		bool bChaosReanimateAvailable = IsMarketplaceItemAvailable( EMarketplaceItem.Spell_Reanimate );
		bool bChaosSuperMutantAvailable = IsMarketplaceItemAvailable( EMarketplaceItem.Warrior_SuperMutant );

		// A side shows its spiritual resource only if at least one item that spends it is
		// available. ShowFaith and ShowRage are static members of BattleResources, so the choice
		// applies to every BattleResources instance.
		m_bCanOrderUseFaith = bOrderArmourAvailable || bOrderRepairAvailable || bOrderExplosivesAvailable || bOrderParatroopersAvailable ||
							  bOrderHealAvailable || bOrderSprintAvailable || bOrderMightAvailable || bOrderDuplicateAvailable || bOrderChiefPaladinAvailable;

		m_bCanChaosUseRage = bChaosDecayAvailable || bChaosOverworkAvailable || bChaosPatchUpAvailable || bChaosSpikesAvailable ||
							 bChaosFrenzyAvailable || bChaosSkinAvailable || bChaosObscureAvailable || bChaosReanimateAvailable || bChaosSuperMutantAvailable;

		BattleResources.ShowFaith = m_bCanOrderUseFaith;
		BattleResources.ShowRage = m_bCanChaosUseRage;

		// AI setup.
		if ( !m_bMultiplayer ) {
			// The AI is initialised only in single player.
			m_AI.Init( this, Game );
		}

		m_targetingManager.Init( this );
		// BattleInput takes the marketplace from the GUI, so it has to be created after
		// m_battleGUI.
		m_battleInput = new BattleInput( this, world, m_relatedButtons, Game.Stylus, m_battleGUI.Marketplace );

		// Setup tutorial.
		if ( HasBattleIntro && Game.SharedState.MapNumber == 2 && m_playerMarketplaceItems.Contains( EMarketplaceItem.Building_Temple ) )
		{
			// On map 2 the intro is dropped when the player can already buy a Temple.
			HasBattleIntro = false;
		}

		// Tutorial and intro each create tutorial overlay textures, a StoryManager at
		// D18_AboveButtons and their own script object, and force the pause music.
		if ( IsTutorialEnabled() )
		{
			// Setup battle overlay.
			m_overlay.CreateTutorialTextures( m_tutorialElements.m_tex2DTutorialHighlights );

			// Setup story manager.
			m_storyManager = new StoryManager( world, this, m_relatedButtons, m_sndContextHelpPopup, Game.SharedState.Side,( int ) EDepth.D18_AboveButtons );

			// Setup tutorials scripting for this battle.
			m_tutorial = new Tutorial( this );
			m_tutorial.Setup( world, (int) EDepth.D18_AboveButtons, (int) EDepth.D19_Top );
			
			m_gameplayMusic.ForcePlayPauseMusic = true;
		}

		if ( HasBattleIntro )
		{
			// Setup battle overlay.
			m_overlay.CreateTutorialTextures( m_tutorialElements.m_tex2DTutorialHighlights );

			// Setup story manager.
			m_storyManager = new StoryManager( world, this, m_relatedButtons, m_sndContextHelpPopup, Game.SharedState.Side, (int) EDepth.D18_AboveButtons );

			// Setup tutorials scripting for this battle.
			m_battleIntro = new BattleIntro( this );
			m_battleIntro.Setup( world, (int) EDepth.D18_AboveButtons, (int) EDepth.D19_Top );

			m_gameplayMusic.ForcePlayPauseMusic = true;
		}

		// Init building items.
		UpdateMarketplaceBuildingItemsUsageInMap();

		// Init warrior spell items.
		m_battleGUI.Marketplace.UpdateCanUseWarriorsSpellInMap();

		// The context helper draws at D19_Top and is hidden by pause, freeze and the end of the
		// game.
		m_Helper = new Helper( world, this, m_commonElements.m_texContextHelp, m_sndContextHelpPopup, m_commonElements.FontSmall, ( int ) EDepth.D19_Top );

		// Multiplayer modes pause behind the LoadingToPlay screen until UpdateWorld sees that play
		// can start; other modes show loading through ForceShowLoadingNow, which also pauses
		// because the state is Playing.
		if ( Game.SharedState.GameType == EGameType.Multiplayer || Game.SharedState.GameType == EGameType.SingleMultiplayer )
		{
			PauseGame();
			m_battleGUI.LoadingToPlay.ShowNow();
		}
		else if ( Game.SharedState.GameType == EGameType.QuickGame )
		{
			ForceShowLoadingNow();
		}
		else
		{
			ForceShowLoadingNow();
		}

		// Reports a page view named "Battle" through the wrapper.
		Wrappers.CallFn_onPageView( "Battle" );

		// Init untis and levelobj bar visibility.
		foreach ( LevelObjModel levelObjModel in Game.World.LevelObjs.ListAll )
		{
			levelObjModel.Soul.Update( 0 );
		}

		foreach ( WarriorModel warriorModel in Game.World.Warriors.ListAll )
		{
			warriorModel.Soul.Update( 0 );
		}

		// Hide castle/maincamp purchase in 3rd tier.
		if ( GetTier( ESide.Order ) == 3 && Game.SharedState.Side == ESide.Order )
		{
			// At tier 3 the player's own main building item is removed from the marketplace,
			// matching what TryBuild does when an upgrade reaches tier 3.
			m_battleGUI.Marketplace.Remove( EMarketplaceItem.Building_Castle );
		}

		if ( GetTier( ESide.Chaos ) == 3 && Game.SharedState.Side == ESide.Chaos )
		{
			m_battleGUI.Marketplace.Remove( EMarketplaceItem.Building_MainCamp );
		}

		if ( m_bMultiplayer )
		{
			// Networking starts only after the rest of the battle has been set up.
			m_networkManager = new NetworkManager();
			m_networkManager.Start( this, Game );
			Game.ActionServer.Start();
		}

	}

	protected void OnNewAchievementCompleted( object sender, EventArgs eventArgs )
	{
		// Treats the args as NewAchievementEventArgs, shows the unlocked achievement in the quick
		// info panel and plays the unlock sound.
		AchievementsCollection.NewAchievementEventArgs args = eventArgs as AchievementsCollection.NewAchievementEventArgs;
		Achievement ach = args.GetAchievement();
		QuickInfo.ShowAchievement( ach );
		Game.SoundPlayer.PlayOneShot( m_sndUnlockItem );
	}

	//===============================================================================
	protected void MoveCameraToLookAtMainBuilding()
	{
		// Takes the first castle or main camp of the player's side; the list must not be empty.
		ELevelObj eLevelObj = ( Game.SharedState.Side == ESide.Order ) ? ELevelObj.Castle : ELevelObj.MainCamp;
		LevelObjModel mainBuildingModel = Game.World.LevelObjs.List( eLevelObj ).First.Value;

		m_cameraSoul.MoveToLookAtEntity( mainBuildingModel );
	}

	//===============================================================================
	public override void CleanupWorld( World world )
	{
		// GUI and achievements are cleaned up before the base Stage cleanup runs.
		m_battleGUI.Cleanup( world );
		Game.SharedState.Achievements.Cleanup();
		base.CleanupWorld( world );

	}

	//===============================================================================
	protected void UpdateMarketplaceBuildingItemsUsageInMap()
	{
		// Validate building marketplace items usage.
		int tier = GetTier( Game.SharedState.Side );

		// The marketplace recomputes which building items can be used from the player's current
		// tier; this runs after setup and after every build, upgrade, destruction and disposal
		// notification.
		m_battleGUI.Marketplace.UpdateCanUseBuildingItemsInMap( tier );
	}

	//===============================================================================
	protected void SetupLoading( ESide eSide )
	{
		// Builds a loading screen: a full-screen background tinted by side but transparent, and
		// loading text, logo and loading picture fully opaque. Once m_textLoading exists, Update
		// animates the text.
		m_background = Game.World.Rectangles.Create();
		m_background.ResizeToFullScreenKeepAspectRatio();
		m_background.Colour = ( eSide == ESide.Order ) ? Global.Consts.Fade.Colours.Order : Global.Consts.Fade.Colours.Chaos;
		m_background.Depth = ( int ) EDepth.D26_Loading;
		m_background.Alpha = 0;

		m_textLoading = Global.Helper.CreateLoadingText( Game.World, Game.SharedState.Texts, m_commonElements.FontSmall, Game.SharedState.Side, 1, ( int ) EDepth.D27_LoadingInfo );
		m_spriteBattleTowersLogo = Global.Helper.CreateLoadingLogo( Game.World, m_texBattleTowersLogo, Game.SharedState.Side, 1, ( int ) EDepth.D27_LoadingInfo );

		m_spriteLoading = Game.World.Sprites.Create();
		m_spriteLoading.Texture = m_texLoading;
		m_spriteLoading.ResizeToFullScreenKeepAspectRatio();
		m_spriteLoading.Depth = ( int ) EDepth.D27_LoadingInfo;
		m_spriteLoading.Alpha = 1;
	}


	/// <summary>
	/// Unity per-frame hook, separate from UpdateWorld. Every 0.1 s of Time.time it steps a counter
	/// 1, 2, 3 to append one to three dots to the loading text, and at 4 resets it to 0 with no
	/// dots, so the cycle repeats every four ticks (0.4 s). Each new value is also written to the
	/// log.
	/// </summary>
	void Update()
	{
		if ( m_textLoading != null )
		{
			if ( ( FixedPoint ) Time.time >= m_currentTime + ( FixedPoint ) 0.1f )
			{


				string s = string.Empty;
				m_TextAnimationNum ++;

				if ( m_TextAnimationNum == 1 )
				{
					s = ".";
				}
				else if ( m_TextAnimationNum == 2 )
				{
					s = "..";
				}
				else if ( m_TextAnimationNum == 3 )
				{
					s = "...";
				}
				else
				{
					m_TextAnimationNum = 0;
					s = string.Empty;
				}
				m_textLoading.Value = "载入中" + s;
				Debug.Log(m_textLoading.Value);
				m_currentTime = ( FixedPoint ) Time.time;
			}
		}

	}


	//===============================================================================
	protected void SetupUsingInitialSettings( World world )
	{
		// Reads InitialSettings components from the "InitialSettings" scene object. Campaign and
		// multiplayer modes expect exactly one component, quick games exactly two to blend
		// between; any other count, another game type or a missing object leaves the defaults.
		GameObject objInitialSettings = GameObject.Find( "InitialSettings" );

		if ( objInitialSettings != null )
		{
			InitialSettings[] arrSettings = objInitialSettings.GetComponents<InitialSettings>();

			switch ( Game.SharedState.GameType )
			{
				case EGameType.Campaign:
				case EGameType.Multiplayer:
				case EGameType.SingleMultiplayer:
				{
					if ( arrSettings.Length == 1 )
					{
						// Undefined keeps the battle time's current day time.
						if ( arrSettings[0].StartingTime != EDayTime.Undefined )
						{
							m_battleTime.CurrentDayTime = arrSettings[ 0 ].StartingTime;
						}

						if ( arrSettings[ 0 ].m_fTimeToSurvive != 0.0f )
						{
							// Survival time is given in days: times day-time length and day-times
							// per day it becomes seconds, so for example 2 days with 4 day-times
							// of 30 s each give 240 s.
							m_fTimeToSurvive = arrSettings[ 0 ].m_fTimeToSurvive * Global.Consts.Battle.Time.DayTimeDuration * Global.Consts.Battle.Time.DayTimesPerDay;
						}

						m_eBattleType = arrSettings[ 0 ].m_eBattleType;

						if( Game.SharedState.GameType == EGameType.Campaign )
						{
							// Map progress is 0 at FirstMapIndex and 1 at LastMapIndex, linear
							// between; with example indices 0 and 19, map 5 gives 5/19. It picks a
							// point between the early and late difficulty values of the chosen
							// level.
							FixedPoint fMapProgress = ( FixedPoint ) ( Global.Consts.Campaign.BattleMap.FirstMapIndex - Game.SharedState.MapNumber ) / ( FixedPoint ) ( Global.Consts.Campaign.BattleMap.FirstMapIndex - Global.Consts.Campaign.BattleMap.LastMapIndex );

							if ( Game.SharedState.Side == ESide.Order )
							{
								// Unfair and Impossible share one curve, with Impossible raised
								// further below; other difficulty values leave
								// SharedState.Difficulty unchanged.
								switch ( Game.SharedState.LastDifficulty )
								{
									case EDifficulty.Easy:
										Game.SharedState.Difficulty = MathFixed.Lerp(
											Global.Consts.Battle.DifficultyMods.OrderEarlyEasy,
											Global.Consts.Battle.DifficultyMods.OrderLateEasy,
											fMapProgress );
										break;

									case EDifficulty.Hard:
										Game.SharedState.Difficulty = MathFixed.Lerp(
											Global.Consts.Battle.DifficultyMods.OrderEarlyHard,
											Global.Consts.Battle.DifficultyMods.OrderLateHard,
											fMapProgress );
										break;

									case EDifficulty.Unfair:
									case EDifficulty.Impossible:
										Game.SharedState.Difficulty = MathFixed.Lerp(
											Global.Consts.Battle.DifficultyMods.OrderEarlyUnfair,
											Global.Consts.Battle.DifficultyMods.OrderLateUnfair,
											fMapProgress );
										break;
								}
							}
							else 
							{
								switch ( Game.SharedState.LastDifficulty )
								{
									case EDifficulty.Easy:
										Game.SharedState.Difficulty = MathFixed.Lerp(
											Global.Consts.Battle.DifficultyMods.ChaosEarlyEasy,
											Global.Consts.Battle.DifficultyMods.ChaosLateEasy,
											fMapProgress );
										break;

									case EDifficulty.Hard:
										Game.SharedState.Difficulty = MathFixed.Lerp(
											Global.Consts.Battle.DifficultyMods.ChaosEarlyHard,
											Global.Consts.Battle.DifficultyMods.ChaosLateHard,
											fMapProgress );
										break;

									case EDifficulty.Unfair:
									case EDifficulty.Impossible:
										Game.SharedState.Difficulty = MathFixed.Lerp(
											Global.Consts.Battle.DifficultyMods.ChaosEarlyUnfair,
											Global.Consts.Battle.DifficultyMods.ChaosLateUnfair,
											fMapProgress );
										break;
								}
							}

							// Maps whose number modulo 5 is 4 (4, 9, 14, …) are boss levels and
							// get a flat difficulty bonus, clamped to 0..1 like the Impossible
							// bonus after it.
							bool bBossLevel = Game.SharedState.MapNumber % 5 == 4;
							if ( bBossLevel ) {
								Game.SharedState.Difficulty = MathFixed.Clamp01( Game.SharedState.Difficulty + Global.Consts.Battle.DifficultyMods.BossLevelDifficultyAdd );
							}

							if ( Game.SharedState.LastDifficulty == EDifficulty.Impossible ) {
								Game.SharedState.Difficulty = MathFixed.Clamp01( Game.SharedState.Difficulty + Global.Consts.Battle.DifficultyMods.ImpossibleDifficultyAdd );
							}
						}

						// Starting resources are set, not added, so the start bonuses below build
						// on these values.
						m_gameResourcesCurrent.SetResource( EBattleResource.OrderFood, arrSettings[ 0 ].m_nOrderFood );
						m_gameResourcesCurrent.SetResource( EBattleResource.Faith, arrSettings[ 0 ].m_nFaith );
						m_gameResourcesCurrent.SetResource( EBattleResource.ChaosFood, arrSettings[ 0 ].m_nChaosFood );
						m_gameResourcesCurrent.SetResource( EBattleResource.Rage, arrSettings[ 0 ].m_nBlood );

						// Castle.
						LevelObjModel castleObjModel = world.LevelObjs.FindFirstLevelObj( ELevelObj.Castle );

						if ( castleObjModel != null )
						{
							// Starting warriors go into the castle and main camp; a missing
							// building skips that side's warriors.
							TryPurchaseWarriorInBuilding( castleObjModel, EWarrior.Mercenary, arrSettings[ 0 ].m_nMercenaries );
							TryPurchaseWarriorInBuilding( castleObjModel, EWarrior.Knight, arrSettings[ 0 ].m_nKnights );
							TryPurchaseWarriorInBuilding( castleObjModel, EWarrior.Paladin, arrSettings[ 0 ].m_nPaladins );
						}

						// Main camp.
						LevelObjModel mainCampObjModel = world.LevelObjs.FindFirstLevelObj( ELevelObj.MainCamp );

						if ( mainCampObjModel != null )
						{
							TryPurchaseWarriorInBuilding( mainCampObjModel, EWarrior.Goblin, arrSettings[ 0 ].m_nGoblins );
							TryPurchaseWarriorInBuilding( mainCampObjModel, EWarrior.Orc, arrSettings[ 0 ].m_nOrcs );
							TryPurchaseWarriorInBuilding( mainCampObjModel, EWarrior.Mutant, arrSettings[ 0 ].m_nMutants );
						}

						if ( Game.SharedState.GameType == EGameType.Campaign )
						{
							// Start bonuses.
							if ( Game.SharedState.Side == ESide.Order )
							{
								// Start bonuses for an Order player: a difficulty bonus for Easy
								// or Hard, then the Better or Best start type (Best also adds
								// knights), and on Impossible extra Chaos orcs plus Chaos food and
								// rage that grow with the map number.
								switch ( Game.SharedState.LastDifficulty )
								{
									case EDifficulty.Easy:
										m_gameResourcesCurrent.Increment( EBattleResource.OrderFood, Global.Consts.Battle.StartBonuses.Easy.PlayerFoodBonus );
										m_gameResourcesCurrent.Increment( EBattleResource.Faith, Global.Consts.Battle.StartBonuses.Easy.PlayerSpiritualBonus );
										break;

									case EDifficulty.Hard:
										m_gameResourcesCurrent.Increment( EBattleResource.OrderFood, Global.Consts.Battle.StartBonuses.Hard.PlayerFoodBonus );
										m_gameResourcesCurrent.Increment( EBattleResource.Faith, Global.Consts.Battle.StartBonuses.Hard.PlayerSpiritualBonus );
										break;
								}

								if ( Game.SharedState.BattleStartType == EBattleStartType.Better )
								{
									m_gameResourcesCurrent.Increment( EBattleResource.OrderFood, Global.Consts.Battle.StartBonuses.Better.OrderFood );
									m_gameResourcesCurrent.Increment( EBattleResource.Faith, Global.Consts.Battle.StartBonuses.Better.Faith );
								}
								else if ( Game.SharedState.BattleStartType == EBattleStartType.Best )
								{
									m_gameResourcesCurrent.Increment( EBattleResource.OrderFood, Global.Consts.Battle.StartBonuses.Best.OrderFood );
									m_gameResourcesCurrent.Increment( EBattleResource.Faith, Global.Consts.Battle.StartBonuses.Best.Faith );

									if ( castleObjModel != null )
									{
										TryPurchaseWarriorInBuilding( castleObjModel, EWarrior.Knight, Global.Consts.Battle.StartBonuses.Best.Knights );
									}
								}

								if ( Game.SharedState.LastDifficulty == EDifficulty.Impossible )
								{
									TryPurchaseWarriorInBuilding( mainCampObjModel, EWarrior.Orc, Global.Consts.Battle.StartBonuses.Impossible.Orcs );

									// Example with invented constants: start 100 and 20 per map on
									// map 7 give 100 + 140 = 240 extra Chaos food for the
									// opponent.
									int nFoodFromMapNumber = Global.Consts.Battle.StartBonuses.Impossible.ChaosFoodStart + Global.Consts.Battle.StartBonuses.Impossible.ChaosFoodPerMap * Game.SharedState.MapNumber;
									int nRageFromMapNumber = Global.Consts.Battle.StartBonuses.Impossible.RageStart + Global.Consts.Battle.StartBonuses.Impossible.RagePerMap * Game.SharedState.MapNumber;

									m_gameResourcesCurrent.Increment( EBattleResource.ChaosFood, nFoodFromMapNumber );
									m_gameResourcesCurrent.Increment( EBattleResource.Rage, nRageFromMapNumber );
								}
							}
							else
							{
								// Mirror of the Order branch with the roles swapped: the Chaos
								// player gets Chaos bonuses, and Impossible strengthens the castle
								// and the Order resources.
								switch ( Game.SharedState.LastDifficulty )
								{
									case EDifficulty.Easy:
										m_gameResourcesCurrent.Increment( EBattleResource.ChaosFood, Global.Consts.Battle.StartBonuses.Easy.PlayerFoodBonus );
										m_gameResourcesCurrent.Increment( EBattleResource.Rage, Global.Consts.Battle.StartBonuses.Easy.PlayerSpiritualBonus );
										break;

									case EDifficulty.Hard:
										m_gameResourcesCurrent.Increment( EBattleResource.ChaosFood, Global.Consts.Battle.StartBonuses.Hard.PlayerFoodBonus );
										m_gameResourcesCurrent.Increment( EBattleResource.Rage, Global.Consts.Battle.StartBonuses.Hard.PlayerSpiritualBonus );
										break;
								}

								if ( Game.SharedState.BattleStartType == EBattleStartType.Better )
								{
									m_gameResourcesCurrent.Increment( EBattleResource.ChaosFood, Global.Consts.Battle.StartBonuses.Better.ChaosFood );
									m_gameResourcesCurrent.Increment( EBattleResource.Rage, Global.Consts.Battle.StartBonuses.Better.Rage );
								}
								else if ( Game.SharedState.BattleStartType == EBattleStartType.Best )
								{
									m_gameResourcesCurrent.Increment( EBattleResource.ChaosFood, Global.Consts.Battle.StartBonuses.Best.ChaosFood );
									m_gameResourcesCurrent.Increment( EBattleResource.Rage, Global.Consts.Battle.StartBonuses.Best.Rage );

									if ( mainCampObjModel != null )
									{
										TryPurchaseWarriorInBuilding( mainCampObjModel, EWarrior.Orc, Global.Consts.Battle.StartBonuses.Best.Orcs );
									}
								}

								if ( Game.SharedState.LastDifficulty == EDifficulty.Impossible )
								{
									TryPurchaseWarriorInBuilding( castleObjModel, EWarrior.Knight, Global.Consts.Battle.StartBonuses.Impossible.Knights );

									int nFoodFromMapNumber = Global.Consts.Battle.StartBonuses.Impossible.OrderFoodStart + Global.Consts.Battle.StartBonuses.Impossible.OrderFoodPerMap * Game.SharedState.MapNumber;
									int nRageFromMapNumber = Global.Consts.Battle.StartBonuses.Impossible.FaithStart + Global.Consts.Battle.StartBonuses.Impossible.FaithPerMap * Game.SharedState.MapNumber;

									m_gameResourcesCurrent.Increment( EBattleResource.OrderFood, nFoodFromMapNumber );
									m_gameResourcesCurrent.Increment( EBattleResource.Faith, nRageFromMapNumber );
								}
							}
						}
					}
				}
				break;

				case EGameType.QuickGame:
				{
					if ( arrSettings.Length == 2 )
					{
						FixedPoint fMapProgress = 0;

						// Both bounds are 0.5, so the mapping is a step: a difficulty at or below
						// 0.5 gives progress 1, taking the second component's values, and anything
						// above gives 0, taking the first. For example 0.3 uses the second
						// component and 0.8 the first.
						FixedPoint nPreference = 0.5f;
						FixedPoint nMin = MathFixed.Min( nPreference, nPreference );
						FixedPoint nMax = MathFixed.Max( nPreference, nPreference );
						FixedPoint fDifficulty = Game.SharedState.Difficulty;

						if ( fDifficulty <= nMin )
						{
							fMapProgress = ( nPreference < nPreference ) ? 0.0f : 1.0f;
						}
						else if ( fDifficulty >= nMax )
						{
							fMapProgress = ( nPreference < nPreference ) ? 1.0f : 0.0f;
						}
						else if( nPreference != nPreference )
						{
							fMapProgress = ( fDifficulty - nPreference ) / ( nPreference - nPreference );
						}

						// Each resource and warrior count is lerped between the two components and
						// rounded; with progress exactly 0 or 1 it equals one component's value.
						int nResValue = MathFixed.RoundToInt( MathFixed.Lerp( arrSettings[0].m_nOrderFood, arrSettings[1].m_nOrderFood, fMapProgress ) );
						m_gameResourcesCurrent.SetResource( EBattleResource.OrderFood,  nResValue);

						nResValue = MathFixed.RoundToInt( MathFixed.Lerp( arrSettings[0].m_nFaith, arrSettings[1].m_nFaith, fMapProgress ) );
						m_gameResourcesCurrent.SetResource( EBattleResource.Faith,nResValue );

						nResValue = MathFixed.RoundToInt( MathFixed.Lerp( arrSettings[0].m_nChaosFood, arrSettings[1].m_nChaosFood, fMapProgress ) );
						m_gameResourcesCurrent.SetResource( EBattleResource.ChaosFood,nResValue );

						nResValue = MathFixed.RoundToInt( MathFixed.Lerp( arrSettings[0].m_nBlood, arrSettings[1].m_nBlood, fMapProgress ) );
						m_gameResourcesCurrent.SetResource( EBattleResource.Rage,nResValue);
						
						{
							// Castle.
							LevelObjModel castleObjModel = world.LevelObjs.FindFirstLevelObj( ELevelObj.Castle );

							if ( castleObjModel != null )
							{
								int nWarriors = MathFixed.RoundToInt( MathFixed.Lerp( arrSettings[0].m_nMercenaries, arrSettings[1].m_nMercenaries, fMapProgress ) );
								TryPurchaseWarriorInBuilding( castleObjModel, EWarrior.Mercenary, nWarriors );

								nWarriors = MathFixed.RoundToInt( MathFixed.Lerp( arrSettings[0].m_nKnights, arrSettings[1].m_nKnights, fMapProgress ) );
								TryPurchaseWarriorInBuilding( castleObjModel, EWarrior.Knight, nWarriors );

								nWarriors = MathFixed.RoundToInt( MathFixed.Lerp( arrSettings[0].m_nPaladins, arrSettings[1].m_nPaladins, fMapProgress ) );
								TryPurchaseWarriorInBuilding( castleObjModel, EWarrior.Paladin, nWarriors );
							}
						}

						{
							// Main camp.
							LevelObjModel mainCampObjModel = world.LevelObjs.FindFirstLevelObj( ELevelObj.MainCamp );

							if ( mainCampObjModel != null )
							{
								int nWarriors = MathFixed.RoundToInt( MathFixed.Lerp( arrSettings[0].m_nGoblins, arrSettings[1].m_nGoblins, fMapProgress ) );
								TryPurchaseWarriorInBuilding( mainCampObjModel, EWarrior.Goblin, nWarriors );

								nWarriors = MathFixed.RoundToInt( MathFixed.Lerp( arrSettings[0].m_nOrcs, arrSettings[1].m_nOrcs, fMapProgress ) );
								TryPurchaseWarriorInBuilding( mainCampObjModel, EWarrior.Orc, nWarriors );

								nWarriors = MathFixed.RoundToInt( MathFixed.Lerp( arrSettings[0].m_nMutants, arrSettings[1].m_nMutants, fMapProgress ) );
								TryPurchaseWarriorInBuilding( mainCampObjModel, EWarrior.Mutant, nWarriors );
							}
						}
					}
				}
				break;
			}
		}
	}

	//===============================================================================
	public void SetSpawningWarriors( ESide eSide, bool bShouldSpawn )
	{
		// All attack/defend changes go through UpdateSpawningFlag so the transition side effects
		// run; ToggleCombat calls this directly only in single player.
		if ( eSide == ESide.Order )
		{
			UpdateSpawningFlag( ref m_bSpawnOrderWarriors, bShouldSpawn, ESide.Order );

		}
		else
		{
			UpdateSpawningFlag( ref m_bSpawnChaosWarriors, bShouldSpawn, ESide.Chaos );
		}
	}

	//==============================================================================================================
	protected void SafetyDistanceCheck()
	{
		foreach ( LevelObjModel modelA in Game.World.LevelObjs.ListAll )
		{
			foreach ( LevelObjModel modelB in Game.World.LevelObjs.ListAll )
			{
				if ( modelA != modelB )
				{
					if ( modelA.LevelObj != ELevelObj.Prop && modelB.LevelObj != ELevelObj.Prop )
					{
						FixedPoint fRadiusA = ItemDataManager.GetBoundingRadius( modelA.LevelObj, modelA.Side, modelA.Radius );
						FixedPoint fRadiusB = ItemDataManager.GetBoundingRadius( modelB.LevelObj, modelB.Side, modelB.Radius );
						FixedPoint fSumRad = fRadiusA + fRadiusB;

						FixedPoint vDist = ( modelA.Position - modelB.Position ).Magnitude();

						if ( vDist <= fSumRad )
						{
						}
					}
				}
			}
		}
	}


	//==============================================================================================================
	public void ForcePauseGameNow()
	{
		// Acts only while Playing and outside tutorials: toggles the pause button and jumps the
		// marketplace, GUI and any open pause or surrender panel phases straight to MAX instead of
		// animating them.
		if ( m_eGameState == EGameState.Playing && !IsTutorialEnabled() )
		{
			m_battleGUI.TogglePauseButton();
			m_battleGUI.Marketplace.HidingPhase.Value = Phase.MAX;
			m_battleGUI.GUIPhase.Value = Phase.MAX;

			if ( m_battleGUI.PauseMissionsPanel.Visible )
			{
				m_battleGUI.PauseMissionsPanel.VisibilityPhase.Value = Phase.MAX;
			}

			if ( m_battleGUI.MessageBoxSurrender.Visible )
			{
				m_battleGUI.MessageBoxSurrender.VisibilityPhase.Value = Phase.MAX;
			}
		}
	}

	//==============================================================================================================
	public void SwitchToTime( EDayTime eDayTime, FixedPoint fPhaseValue )
	{
		// Day time, its phase and the music are changed together so the music matches the new time
		// at once.
		m_battleTime.CurrentDayTime = eDayTime;
		m_battleTime.DayTimePhase.Value = fPhaseValue;
		m_gameplayMusic.UpdateAfterTimeChange( eDayTime, fPhaseValue );
	}

	//==============================================================================================================
	public void ForceShowLoadingNow()
	{
		// Only acts while Playing: pauses, hides the marketplace outside tutorials and shows the
		// loading-to-play screen immediately.
		if ( m_eGameState == EGameState.Playing )
		{
			PauseGame();

			if ( !IsTutorialEnabled() ) {
				m_battleGUI.Marketplace.HidingPhase.Value = Phase.MAX;
			}

			m_battleGUI.LoadingToPlay.ShowNow();
		}
	}

	//==============================================================================================================
	protected void UpdateSpawningFlag( ref bool rbSpawningWarriors, bool bShouldSpawnWarriors, ESide eSide )
	{
		// Acts only on transitions. Defend to attack: the main building releases all waiting
		// warriors, and each live warrior not forced to attack forgets its bad building and picks
		// a random enemy building. Attack to defend: the side's retreat phase goes to MAX and
		// every targeted enemy level object is untargeted visually and effectively. Repeating the
		// current state only stores the flag again.
		if ( bShouldSpawnWarriors && !rbSpawningWarriors )
		{
			// End of defending, start of attacking.
			ELevelObj eLevelObj = ( eSide == ESide.Order ) ? ELevelObj.Castle : ELevelObj.MainCamp;

			if ( Game.World.LevelObjs.List( eLevelObj ).Count > 0 )
			{
				LevelObjModel levelObjModel = Game.World.LevelObjs.List( eLevelObj ).First.Value;
				levelObjModel.Soul.StartSpawningAllWaitingWarriors();
			}

			foreach ( WarriorModel warriorModel in Game.World.Warriors.List( eSide ) )
			{
				if ( warriorModel.HealthNow > 0 && !warriorModel.Soul.ForceAttack )
				{
					WarriorSoul warriorSoul = warriorModel.Soul;
					warriorSoul.BadBuilding = null;
					warriorSoul.TryToAttackRandomEnemyBuildingAndReturnHomeLater();
				}
			}
		}
		else if ( !bShouldSpawnWarriors )
		{
			if ( rbSpawningWarriors )
			{
				// End of attacking, start of defending.
				if ( eSide == ESide.Order )
				{
					m_orderRetreatPhase.Value = Phase.MAX;
				}
				else
				{
					m_chaosRetreatPhase.Value = Phase.MAX;
				}

				// Deselect all enemy targets.
				ESide eEnemySide = ItemDataManager.GetEnemySide( eSide );

				foreach ( LevelObjModel levelObjModel in Game.World.LevelObjs.List( eEnemySide ) )
				{
					if ( levelObjModel.Targeted )
					{
						m_targetingManager.SetVisualTargeting( levelObjModel, false );
						m_targetingManager.SetEffectiveTargeting( levelObjModel,eEnemySide, false );
					}
				}
			}
		}

		rbSpawningWarriors = bShouldSpawnWarriors;
	}

	//==============================================================================================================
	public bool CheckForSuperchargedOffer()
	{
		// Never offered in multiplayer modes. Otherwise the player's side must be at or past its
		// minimum map, outside a tutorial, hold at least the diamond price, and pass a
		// UnityEngine.Random roll of at least MinChanceToShow, drawn on every call. It stores the
		// chosen item in the GUI and returns false when no upgradable item exists.
		if ( Game.SharedState.GameType == EGameType.Multiplayer || Game.SharedState.GameType == EGameType.SingleMultiplayer )
		{
			return false;
		}

		bool bIsOrderMapValid = Game.SharedState.Side == ESide.Order && Game.SharedState.MapNumber >= Global.Consts.SuperOfferPanel.MinMapToShowOrder;
		bool bIsChaosMapValid = Game.SharedState.Side == ESide.Chaos && Game.SharedState.MapNumber >= Global.Consts.SuperOfferPanel.MinMapToShowChaos;

		FixedPoint fRndChance = (FixedPoint) UnityEngine.Random.value;
		bool bEnoughMoney = Game.SharedState.PlayerDiamonds.Get() >= Global.Consts.SuperOfferPanel.PriceDiamonds;

		if ( bIsOrderMapValid || bIsChaosMapValid )
		{
			if ( !IsTutorialEnabled() && bEnoughMoney && fRndChance >= Global.Consts.SuperOfferPanel.MinChanceToShow && ( Game.SharedState.GameType != EGameType.Multiplayer ) )
			{
				m_battleGUI.OfferItem = GetOfferItem();
				if ( m_battleGUI.OfferItem == EMarketplaceItem.Unknown ) return false;
				return true;
			}
		}

		return false;
	}

	//==============================================================================================================
	protected EMarketplaceItem GetOfferItem()
	{
		// Picks uniformly with UnityEngine.Random among the player's warriors and buildings that
		// still have fewer than 20 total upgrades; returns Unknown when none qualify.
		List<EMarketplaceItem> allBuildings = new List<EMarketplaceItem>();
		foreach ( EMarketplaceItem eMarketplaceItem in m_playerMarketplaceItems )
		{
			if ( CanUpgradeItem( eMarketplaceItem ) )
			{
				allBuildings.Add( eMarketplaceItem );
			}
		}
		
		if ( allBuildings.Count != 0 )
		{
			int nIndex = UnityEngine.Random.Range( 0, allBuildings.Count );
			return allBuildings[ nIndex ];
		}

		return EMarketplaceItem.Unknown;
	}

	//==============================================================================================================
	protected bool CanUpgradeItem( EMarketplaceItem eItem )
	{
		// Only warriors and buildings can be upgraded; every other item type returns false.
		EMarketplaceItemType eType = Marketplace.GetMarketplaceItemType( eItem );
		if ( eType == EMarketplaceItemType.Warrior || eType == EMarketplaceItemType.Building )
		{
			UpgradableItemData itemData = Game.SharedState.ItemManager.GetItemData( eItem ) as UpgradableItemData;
			int currentUpgradesCount = itemData.GetTotalUpgradesCount();
			if ( currentUpgradesCount < 20 )
			{
				return true;
			}
		}

		return false;
	}

	//==============================================================================================================
	protected void SetupAndLoadAfterTutorial( ESide eTutorialSide )
	{
		// After a tutorial the next side and stage are always Order and its campaign map, whatever
		// side the loading screen uses.
		SetupLoading( eTutorialSide );
		Game.SharedState.NextSide = ESide.Order;
		Game.SharedState.NextStageName = "CampaignMapOrder";
		Game.WriteSharedState();
		Game.LoadLevel("CampaignMapOrder") ;
	}

	//==============================================================================================================
	private void OnFadeFinished( object sender, EventArgs e )
	{
		// The game state chosen before the fade decides the next scene. At the end of a game,
		// shared state is saved with NextStageName built from the side and last result (for
		// example "EndGameOrderVictory") and the side's end-game scene loads; an Order tutorial
		// goes to the Order campaign map instead. Other states do nothing here.
		switch ( m_eGameState )
		{
			case EGameState.EndGame:
				{
					if ( Game.SharedState.Side == ESide.Chaos )
					{
						Game.SharedState.NextStageName = "EndGameChaos" + Game.SharedState.LastGame.ToString();
						Game.WriteSharedState();
						Game.LoadLevel( "EndGameChaos" );
					}
					else
					{
						if ( IsTutorialEnabled() )
						{
							SetupAndLoadAfterTutorial( ESide.Order );
						}
						else
						{
							Game.SharedState.NextStageName = "EndGameOrder" + Game.SharedState.LastGame.ToString();
							Game.WriteSharedState();

							Game.LoadLevel( "EndGameOrder" );
						}
					}
				}
				break;

			case EGameState.GoToRestart:
				{
					Game.WriteSharedState();
					// Restart saves shared state and reloads the current scene by name.
					Application.LoadLevel( Application.loadedLevelName );
				}
				break;

			case EGameState.GoToCampaignMap:
				{
					GoToCampaignMap();
				}
				break;
		}
	}

	//==============================================================================================================
	public void GoToCampaignMap()
	{
		// Saves shared state with the side's campaign map as next stage before loading it.
		if ( Game.SharedState.Side == ESide.Chaos )
		{
			Game.SharedState.NextStageName = "CampaignMapChaos";
			Game.WriteSharedState();
			Game.LoadLevel( "CampaignMapChaos" );
		}
		else
		{
			Game.SharedState.NextStageName = "CampaignMapOrder";
			Game.WriteSharedState();
			Game.LoadLevel( "CampaignMapOrder" );
		}
	}

	//==============================================================================================================
	public bool CanBuildAtSelectedLocation( LevelObjModel selectedLevelObj, ELevelObj eBuildingToBuild )
	{
		// The place must be on the building's side and be either an empty building place or the
		// same building type (an upgrade). Upgrades need a soul in Building or Normal state and a
		// level below the limit: LevelCap for castle and main camp, otherwise the side's tier
		// limited by LevelCap. So at tier 2 a level-2 cottage cannot be upgraded until the main
		// building reaches tier 3.
		if ( selectedLevelObj == null ) return false;

		ESide levelObjSide = ItemDataManager.GetLevelObjSide( eBuildingToBuild );

		// Side should match.
		if ( selectedLevelObj.Side != levelObjSide )
		{
			return false;
		}

		// If object currently exists it should match the type of object to be created.
		if ( selectedLevelObj.LevelObj != ELevelObj.BuildingPlace && selectedLevelObj.LevelObj != eBuildingToBuild )
		{
			return false;
		}

		int tier;

		switch ( eBuildingToBuild )
		{
			case ELevelObj.Castle:
			case ELevelObj.MainCamp:
				tier = Global.Consts.Battle.LevelObjs.LevelUp.LevelCap;
				break;
			default:
				tier = Math.Min( GetTier( levelObjSide ), Global.Consts.Battle.LevelObjs.LevelUp.LevelCap );
				break;
		}

		// If this is an upgrade, the instance has to be collapsed or live
		// and the level has to be less than the maximum.
		if ( selectedLevelObj.LevelObj == eBuildingToBuild )
		{
			if ( selectedLevelObj.Soul == null ||
				( selectedLevelObj.Soul.LevelObjState != ELevelObjState.Building && selectedLevelObj.Soul.LevelObjState != ELevelObjState.Normal ) ||
				selectedLevelObj.Soul.Level >= tier )
			{
				return false;
			}
		}

		// Can build/upgrade at the given level object instance.
		return true;
	}

	//===============================================================================
	public void NotifyPlayerSpentResources( EBattleResource eGameResource, FixedPoint fAmount )
	{
		// Only the running total is kept; the resource type is not used.
		m_fResourcesSpentTotal += fAmount;
	}

	//===============================================================================
	public GameObject GetLevelObjPrefab( ELevelObj eLevelObj )
	{
		// Searches the side's prefab array for a LevelObjData of the requested type and returns
		// null if none matches.
		ESide levelObjSide = ItemDataManager.GetLevelObjSide( eLevelObj );
		GameObject[] arrPrfbLevelObjs = ( levelObjSide == ESide.Order ) ? m_prfbOrderLevelObjs : m_prfbChaosLevelObjs;
		foreach ( GameObject prfbLevelObj in arrPrfbLevelObjs )
		{
			LevelObjData levelObjData = prfbLevelObj.GetComponent<LevelObjData>();
			if ( levelObjData.m_levelObj == eLevelObj ) return prfbLevelObj;
		}
		return null;
	}

	//===============================================================================
	public bool TryBuild( GameObject prfbLevelObj, LevelObjModel place )
	{
		// Returns true on a new building or an upgrade. On an empty place it builds, shows the GUI
		// and refreshes marketplace usage, counting player builds in the statistics and
		// LastBattleMarketItemUses. On an existing building of the same type it raises the level
		// and applies the upgrade steps below.
		LevelObjData objData = prfbLevelObj.GetComponent<LevelObjData>();

		if ( objData == null )
		{
			return false;
		}

		ELevelObj eBuildingToBuild = objData.m_levelObj;

		if ( !CanBuildAtSelectedLocation( place, eBuildingToBuild ) )
		{
			return false;
		}

		if ( place.LevelObj == ELevelObj.BuildingPlace )
		{
			// Build.
			if ( place.Side == Game.SharedState.Side ) {
				BattleStatistics.BuiltPlayerBuildings++;
				Game.SharedState.LastBattleMarketItemUses[ ( int ) Marketplace.GetMarketplaceItem( eBuildingToBuild ) ]++;
			}
			LevelObjModel newLevelObj = m_god.BuildAtBuildingPlace( place, prfbLevelObj );
			newLevelObj.Soul.ShowGUI();
			NotifyLevelObjConstructed( newLevelObj );
			return true;
		}
		else if ( place.LevelObj == eBuildingToBuild )
		{
			// Caps the build phase at 1 − JumpToTime / BuildTime, so an upgrade restarts
			// construction no later than that point; for example BuildTime 10 and JumpToTime 2 cap
			// it at 0.8.
			place.Soul.LevelObjPhase.Value = MathFixed.Min( place.Soul.LevelObjPhase.Value, 1f - Global.Consts.Battle.LevelObjs.Spawning.JumpToTime / place.Soul.BuildTime );
			place.Soul.LevelObjState = ELevelObjState.Building;

			// Level up.
			place.Soul.Level++;

			// Reaching the level cap counts a max-level statistic by building type, towers only
			// for the player's own side; any other new level counts as a levelled building.
			if ( place.Soul.Level == Global.Consts.Battle.LevelObjs.LevelUp.LevelCap )
			{
				switch ( place.Soul.Model.LevelObj )
				{
					case ELevelObj.Cottage:
						BattleStatistics.MaxLvlCottages++;
						break;
					case ELevelObj.Temple:
						BattleStatistics.MaxLvlTemples++;
						break;
					case ELevelObj.GuardTower:
					case ELevelObj.CannonTower:
					case ELevelObj.ScoutTower:
					case ELevelObj.PoisonTower:
						if ( place.Side == Game.SharedState.Side ) BattleStatistics.MaxLvlTowers++;
						break;
					case ELevelObj.Slaughterhouse:
						BattleStatistics.MaxLvlSlaughterhouses++;
						break;
					case ELevelObj.SlavesCage:
						BattleStatistics.MaxLvlSlaveCages++;
						break;

					default:
						break;
				}
			}
			else
			{
				BattleStatistics.LeveledBuildings++;
			}

			// In the case of the main camp and castle, increase the tier.
			if ( eBuildingToBuild == ELevelObj.MainCamp || eBuildingToBuild == ELevelObj.Castle )
			{
				// Castle or main camp upgrades raise the side's tier. At tier 3 the player's own
				// main building item leaves the marketplace, and the dead warrior souls manager is
				// told the new main building level.
				ESide eSide = ItemDataManager.GetLevelObjSide( eBuildingToBuild );

				IncTier( eSide );

				if ( GetTier( eSide ) == 3 && Game.SharedState.Side == eSide )
				{
					EMarketplaceItem eItem = Marketplace.GetMarketplaceItem( eBuildingToBuild );
					m_battleGUI.Marketplace.Remove( eItem );
				}

				// If castle was upgraded update dead warriors.
				Game.World.DeadWarriorSoulsManager.UpdateMainBuildingLevel( eBuildingToBuild );
			}

			m_god.UpdateModelAndTexture( place );

			// Update marketplace items usage in place.
			UpdateMarketplaceBuildingItemsUsageInMap();

			// Level up health.
			FixedPoint fMaxHealth = Game.SharedState.ItemManager.GetLevelObjHealth( eBuildingToBuild );
			// Health grows by the difference between consecutive level multipliers, with the level
			// already incremented: base 1000, HealthMaxMult 1.5 and new level 3 give 1000 × (2.25
			// − 1.5) = 750, then capped at HealthMax.
			FixedPoint fHealthGain = fMaxHealth * ( MathFixed.Pow( Global.Consts.Battle.LevelObjs.LevelUp.HealthMaxMult, ( FixedPoint ) ( place.Soul.Level - 1 ) ) - MathFixed.Pow( Global.Consts.Battle.LevelObjs.LevelUp.HealthMaxMult, ( FixedPoint ) ( place.Soul.Level - 2 ) ) );
			place.HealthNow = MathFixed.Min( place.HealthNow + fHealthGain, place.HealthMax );

			if ( place.Side == Game.SharedState.Side ) {
				// LevelUp runs only for buildings on the local player's side.
				place.Soul.LevelUp();
			}
			return true;
		}

		return false;
	}

	//===============================================================================
	public void BuildAtGivenPosition( Vector3 vGroundPosition, GameObject prfbLevelObj )
	{
		// Unlike TryBuild, no side, place or tier checks are made and no statistics or marketplace
		// refresh follow.
		LevelObjData objData = prfbLevelObj.GetComponent<LevelObjData>();

		if ( objData == null )
		{
			return;
		}

		// Build.
		LevelObjModel newLevelObj = m_god.BuildAtGivenPlace( vGroundPosition, prfbLevelObj );
		newLevelObj.Soul.ShowGUI();
	}

	//===============================================================================
	public void ToggleCombat()
	{
		// bDefending is true when the side is currently attacking, so the click switches to
		// defending, and vice versa. Each click counts an action and resets the time without
		// attacking; switching to attack adds Aggresiveness progress. Multiplayer sends a
		// "<Side>Defend" or "<Side>Attack" command instead of changing the flag here.
		BattleStatistics.CombatButtonClicks++;
		m_fTimeWithoutAttacking = 0;

		BattleStatistics.Actions++;

		bool bDefending = ShouldSpawnWarriors( Game.SharedState.Side );
		m_bClickedDefendButtonToday = bDefending;

		if (!bDefending) Game.SharedState.Achievements.Find( EChaosAchievementType.Aggresiveness ).Progress++;

		if ( Multiplayer )
		{
			NetworkManager.AddCommand( Game.SharedState.Side.ToString() + ((bDefending) ? "Defend" : "Attack" ) );
		}
		else
		{
			SetSpawningWarriors( Game.SharedState.Side, !bDefending );
		}
	}

	//===============================================================================
	public int GetTier( ESide eSide )
	{
		// A side with no entry yet reads as tier 1.
		if ( !m_nTierList.ContainsKey( eSide ) ) return 1;
		return m_nTierList[ eSide ];
	}

	//===============================================================================
	public void IncTier( ESide eSide )
	{
		// Requires an existing entry, created by InitAllLevelObjs; for a side missing from the
		// dictionary the indexer throws here even though GetTier would read it as 1.
		m_nTierList[ eSide ]++;
	}

	//===============================================================================
	public int GetUpgradableLevelObjTotalCount( ELevelObj eLevelObj, ESide eSide )
	{
		int nCount = 0;

		// Counts live buildings of the type and side whose level is below their limit: LevelCap
		// for main buildings, the side's tier for everything else.
		int tier = ( eLevelObj == ELevelObj.Castle || eLevelObj == ELevelObj.MainCamp ) ? Global.Consts.Battle.LevelObjs.LevelUp.LevelCap : GetTier( eSide );
		foreach ( LevelObjModel levelObjModel in Game.World.LevelObjs.List( eLevelObj ) )
		{
			if ( levelObjModel.Side == eSide && levelObjModel.HealthNow > 0 && levelObjModel.Soul.Level < tier )
			{
				++nCount;
			}
		}

		return nCount;
	}

	//===============================================================================
	public int GetLevelObjTotalCount( ELevelObj eLevelObj, ESide eSide )
	{
		// Counts buildings of the type and side regardless of health.
		int nCount = 0;

		foreach ( LevelObjModel levelObjModel in Game.World.LevelObjs.List( eLevelObj ) )
		{
			if ( levelObjModel.Side == eSide )
			{
				++nCount;
			}
		}

		return nCount;
	}

	//===============================================================================
	public int GetEnchantmentsInUseCount( EEnchantment eEnchantment )
	{
		int nCount = 0;
		// Counts level objects of the enchantment's side currently carrying it.
		ESide eSide = ItemDataManager.GetEnchantSide( eEnchantment );

		foreach ( LevelObjModel levelObjModel in Game.World.LevelObjs.List( eSide ) )
		{
			if ( levelObjModel.Soul.Enchantment == eEnchantment )
			{
				++nCount;
			}
		}

		return nCount;
	}

	//===============================================================================
	public int GetLevelObjTotalCount( ELevelObj eLevelObj, ref FixedPoint rfUsedBuildingSlots )
	{
		// Uses the building type's own side and delegates to the overload below.
		ESide eSide = ItemDataManager.GetLevelObjSide( eLevelObj );
		return GetLevelObjTotalCount( eLevelObj, eSide, ref rfUsedBuildingSlots );
	}

	//===============================================================================
	public int GetLevelObjTotalCount( ELevelObj eLevelObj, ESide eSide, ref FixedPoint rfUsedBuildingSlots )
	{
		int nCount = 0;
		int nBuildings = 0;
		int nFreeBuildingSlots = 0;


		// Counts live buildings of the type and, as a side result, the share of the side's level
		// objects that are not empty building places: 6 of them and 2 empty places give 0.75.
		// Props on that side count as buildings here.
		foreach ( LevelObjModel levelObjModel in Game.World.LevelObjs.List( eSide ) )
		{
			ELevelObj eLevelObjInGrid = levelObjModel.LevelObj;

			if ( eLevelObjInGrid == ELevelObj.BuildingPlace )
			{
				++nFreeBuildingSlots;
			}
			else
			{
				++nBuildings;
			}

			if ( eLevelObjInGrid == eLevelObj && levelObjModel.HealthNow > 0 )
			{
				++nCount;
			}
		}

		rfUsedBuildingSlots = ( ( FixedPoint ) nBuildings ) / ( nBuildings + nFreeBuildingSlots );

		return nCount;
	}

	//===============================================================================
	public bool TryPurchaseWarriorInMainBuilding( EWarrior eWarrior )
	{
		// Requires a live main building in Normal state, and FindFirstLevelObj must find one for
		// the warrior's side.
		ESide eSide = ItemDataManager.GetWarriorSide( eWarrior );
		ELevelObj eMainBuilding = ( eSide == ESide.Order ) ? ELevelObj.Castle : ELevelObj.MainCamp;
		LevelObjModel mainBuilding = Game.World.LevelObjs.FindFirstLevelObj( eMainBuilding );

		if ( mainBuilding.HealthNow > 0 && mainBuilding.Soul.LevelObjState == ELevelObjState.Normal )
		{
			return TryPurchaseWarriorInBuilding( mainBuilding, eWarrior );
		}

		return false;
	}

	//===============================================================================
	public bool TryPurchaseWarrior( EWarrior eWarrior, FixedVector3 vGroundPos, LevelObjModel mainBuilding )
	{
		// ChiefPaladins and SuperMutants spawn directly in the field at the given position. Other
		// warriors join the given building, spawning at once only if their side is attacking, and
		// count as purchased only when the building returned a new entry.
		bool bPurchased = false;

		if ( eWarrior == EWarrior.ChiefPaladin || eWarrior == EWarrior.SuperMutant )
		{
			// Net ChiefPaladins and SuperMutants are spawned in the field.
			God.SpawnWarriorInFieldNow( eWarrior, vGroundPos );

			bPurchased = true;
		}
		else
		{
			ESide eWarriorSide = ItemDataManager.GetWarriorSide( eWarrior );
			bool bShouldSpawn = ShouldSpawnWarriors( eWarriorSide );

			WarriorInBuilding newWarrior = God.AddWarriorToBuilding( mainBuilding, eWarrior, bShouldSpawn );

			if ( newWarrior != null )
			{
				God.RegisterNewWarriorCreated( eWarrior );
				bPurchased = true;
			}
		}

		return bPurchased;
	}

	//===============================================================================
	public bool TryPurchaseWarriorInBuilding( LevelObjModel building, EWarrior eWarriorToBuy, int nCount )
	{
		// Buys one warrior at a time. The single-warrior overload shown always returns true, so
		// this adds exactly nCount warriors and returns true, and zero or negative counts add
		// none.
		while ( nCount-- > 0 )
		{
			bool bPurchased = TryPurchaseWarriorInBuilding( building, eWarriorToBuy );

			if ( !bPurchased )
			{
				return false;
			}
		}

		return true;
	}

	//===============================================================================
	public bool TryPurchaseWarriorInBuilding( LevelObjModel building, EWarrior eWarriorToBuy )
	{
		// Adds the warrior, spawning it at once if its side is attacking, and registers it as
		// created; no cost is charged here.
		ESide eWarriorSide = ItemDataManager.GetWarriorSide( eWarriorToBuy );
		bool bShouldSpawn = ShouldSpawnWarriors( eWarriorSide );
		
		m_god.AddWarriorToBuilding( building, eWarriorToBuy, bShouldSpawn );
		m_god.RegisterNewWarriorCreated( eWarriorToBuy );
		return true;
	}

	//===============================================================================
	private Vector2 GetPerpendicularLeft( Vector2 vector )
	{
		// Rotates 90° counter-clockwise: (1, 0) becomes (0, 1).
		return new Vector2( -vector.y, vector.x );
	}

	//===============================================================================
	public void SetupPause()
	{
		// Sets Paused, hides the helper and forces the basic overlay; PauseGame adds the music and
		// animation handling.
		m_eGameState = EGameState.Paused;
		m_Helper.Hide();
		m_overlay.ForceShowBasic = true;
	}

	//===============================================================================
	public Model FindRandomModelToAttack( FixedVector3 vFromPosition, ESide eWarriorSide, LevelObjModel badBuilding, bool bFocusOnTargeted )
	{
		// With bFocusOnTargeted, walks the targeted enemy models and keeps a running pick: the
		// k-th valid candidate replaces it when a NetRandom range draw from 0 to k gives 0.
		// Buildings qualify when alive, destructible, not the bad building and not under Fear;
		// warriors when alive with a soul. Without a pick it falls back to the world's
		// ChooseTargetBuilding.
		int nLowestDistanceCount = 0;
		Model newTarget = null;
		
		ESide eEnemySide = ItemDataManager.GetEnemySide( eWarriorSide );

		LinkedList<Model> selectedModelList = ( eEnemySide == ESide.Order ) ? m_targetingManager.m_targetedOrderModelsList : m_targetingManager.m_targetedChaosModelsList;

		if ( bFocusOnTargeted )
		{
			// With only one model targeted the bad building is ignored, so a lone targeted
			// building can still be chosen even if this warrior had marked it bad.
			if ( selectedModelList.Count == 1 ) 
			{
				badBuilding = null;
			}

			foreach ( Model model in selectedModelList )
			{
				if ( model.HealthNow > 0 && model.Side != eWarriorSide )
				{
					LevelObjModel selectedLevelObj = model as LevelObjModel;

					if ( selectedLevelObj != null )
					{
						if ( selectedLevelObj != badBuilding && selectedLevelObj.Destructable )
						{
							LevelObjSoul soul = selectedLevelObj.Soul;

							if ( soul != null && soul.Enchantment != EEnchantment.Fear )
							{
								nLowestDistanceCount++;

								bool bPickModel = ( Global.NetRandom.Range( 0, nLowestDistanceCount, "Battle(2087).FindRandomModelToAttack()" ) == 0 );

								if ( bPickModel )
								{
									newTarget = selectedLevelObj;
								}
							}
						}
					}
					else
					{
						WarriorModel selectedWarrior = model as WarriorModel;

						if ( selectedWarrior != null )
						{
							WarriorSoul soul = selectedWarrior.Soul;

							if ( soul != null )
							{
								nLowestDistanceCount++;

								bool bPickModel = ( Global.NetRandom.Range( 0, nLowestDistanceCount, "Battle(2106).FindRandomModelToAttack()" ) == 0 );

								if ( bPickModel )
								{
									newTarget = selectedWarrior;
								}
							}
						}
					}
				}
			}
		}

		if ( newTarget == null )
		{
			newTarget = Game.World.LevelObjs.ChooseTargetBuilding( vFromPosition, eEnemySide, badBuilding, bFocusOnTargeted );
		}

		return newTarget;
	}

	//===============================================================================
	public void NotifyWarriorReturnedHome( WarriorModel warrior )
	{
		MakeSureNoOneTargetsWarrior( warrior );
	}

	//===============================================================================
	public void EndGameInVictory( bool bNow )
	{
		// LastGame is set on every call, while InitEndGame acts only on the first. bNow puts the
		// delay phase just below MAX so the next UpdateEndGameState increment completes it and the
		// result appears without the usual delay.
		InitEndGame( m_texEndInVictory, m_texVictoryText, m_sndFanfareVictory );
		Game.SharedState.LastGame = ELastGame.Victory;

		if ( bNow )
		{
			m_endGameDelayPhase.Value = Phase.MAX - FixedPoint.Epsilon;
		}
	}

	//===============================================================================
	public void EndGameInDefeat( bool bNow )
	{
		InitEndGame( m_texEndInDefeat, m_texDefeatText, m_sndFanfareDefeat );
		Game.SharedState.LastGame = ELastGame.Defeat;

		if ( bNow )
		{
			m_endGameDelayPhase.Value = Phase.MAX - FixedPoint.Epsilon;
		}
	}

	//===============================================================================
	public void NotifyLevelObjDestroyed( LevelObjModel model )
	{
		// Ignored once the game is over. Targeting cleanup runs for every object, but props and
		// neutral objects stop there. Statistics split by side; losing the castle or main camp
		// ends the game as a victory or defeat for the player's side, moves the camera to the ruin
		// and sends a Won or Lost command in multiplayer.
		ELevelObj eLevelObj = model.LevelObj;
		ESide eSide = model.Side;

		if ( m_eGameState == EGameState.EndGame )
		{
			return;
		}
		// Deselect all targets that target the destroyed level object.
		MakeSureNoOneTargetsLevelObj( model );

		if ( model.LevelObj == ELevelObj.Prop || model.Side == ESide.Neutral ) return;

		if ( eSide == Game.SharedState.Side )
		{
			Game.SharedState.BuildingsLost++;
			BattleStatistics.DestroyedPlayerBuildings++;
		}
		else
		{
			// Enemy buildings destroyed while MissionStatus reports fast-destruction time are also
			// counted separately.
			if ( MissionStatus.IsFastDestructionTime() ) BattleStatistics.DestroyedBuildingsBeforeTimer++;
			BattleStatistics.DestroyedEnemyBuildings++;
		}

		if ( IsTutorialEnabled() )
		{
			m_tutorial.OnLevelObjDestroyed( eLevelObj );
		}

		if ( eSide == ESide.Order && eLevelObj == ELevelObj.Castle )
		{
			m_cameraSoul.MoveToLookAtEntity( model, Global.Consts.Battle.Camera.MoveToLookAtMainBuildingInTheEndTime );

			if ( Game.SharedState.Side == ESide.Chaos )
			{
				if ( Multiplayer ) NetworkManager.AddCommand( Game.SharedState.Side.ToString() + "Won" );
				EndGameInVictory( false );
			}
			else
			{
				if ( Multiplayer ) NetworkManager.AddCommand( Game.SharedState.Side.ToString() + "Lost" );
				EndGameInDefeat( false );
			}

			m_Helper.Hide();
		}
		else if ( eSide == ESide.Chaos && eLevelObj == ELevelObj.MainCamp )
		{
			m_cameraSoul.MoveToLookAtEntity( model, Global.Consts.Battle.Camera.MoveToLookAtMainBuildingInTheEndTime );

			if ( Game.SharedState.Side == ESide.Order )
			{
				if ( Multiplayer ) NetworkManager.AddCommand( Game.SharedState.Side.ToString() + "Won" );
				EndGameInVictory( false );
			}
			else
			{
				if ( Multiplayer ) NetworkManager.AddCommand( Game.SharedState.Side.ToString() + "Lost" );
				EndGameInDefeat( false );
			}

			m_Helper.Hide();
		}

		// Update marketplace items usage in removed place.
		UpdateMarketplaceBuildingItemsUsageInMap();
	}

	//===============================================================================
	public void NotifyLevelObjConstructed( LevelObjModel model )
	{
		// Update marketplace items usage in constructed  place.
		UpdateMarketplaceBuildingItemsUsageInMap();
	}

	//===============================================================================
	public void PauseGame()
	{
		// From Playing: pauses, switches the music and stops warrior animations. From Frozen,
		// animations and music are already stopped, so only the pause setup runs and the freeze is
		// remembered for ResumeGame. Other states are ignored.
		if ( m_eGameState == EGameState.Playing )
		{
			SetupPause();
			m_gameplayMusic.OnPauseGameplay();

			foreach ( WarriorModel warriorModel in Game.World.Warriors.ListAll )
			{
				m_god.PauseWarriorAnimations( warriorModel );
			}
		}
		else if ( m_eGameState == EGameState.Frozen )
		{
			m_bPreviouslyFrozen = true;
			SetupPause();
		}
	}

	//===============================================================================
	public void ResumeGame()
	{
		// Only from Paused. Animation speeds are reset for all warriors, then a remembered freeze
		// is reapplied through FreezeGame, which stops them again.
		if ( m_eGameState == EGameState.Paused )
		{
			m_eGameState = EGameState.Playing;
			m_gameplayMusic.OnResumeGameplay();

			foreach ( WarriorModel warriorModel in Game.World.Warriors.ListAll )
			{
				God.ResetWarriorAnimationSpeeds( warriorModel );
			}
			m_overlay.ForceShowBasic = false;

			if ( m_bPreviouslyFrozen )
			{
				m_bPreviouslyFrozen = false;
				FreezeGame();
			}
		}
	}

	//===============================================================================
	public void FreezeGame()
	{
		// Only from Playing. Switches the music player to the pause clip unless it is already
		// playing that clip.
		if ( m_eGameState == EGameState.Playing )
		{
			m_eGameState = EGameState.Frozen;
			m_Helper.Hide();
			m_gameplayMusic.OnPauseGameplay();

			if ( Game.MusicPlayer.clip != m_musicPause || !Game.MusicPlayer.isPlaying )
			{
				Game.MusicPlayer.clip = m_musicPause;
				Game.MusicPlayer.Play();
			}

			foreach ( WarriorModel warriorModel in Game.World.Warriors.ListAll )
			{
				m_god.PauseWarriorAnimations( warriorModel );
			}
		}
	}

	//===============================================================================
	public void UnfreezeGame()
	{
		// Only from Frozen; restores music and warrior animation speeds.
		if ( m_eGameState == EGameState.Frozen )
		{
			m_eGameState = EGameState.Playing;
			m_gameplayMusic.OnResumeGameplay();

			foreach ( WarriorModel warriorModel in Game.World.Warriors.ListAll )
			{
				God.ResetWarriorAnimationSpeeds( warriorModel );
			}
		}
	}

	//===============================================================================
	public void RestartLevel()
	{
		// Only from the paused state; the reload itself happens in OnFadeFinished once the fade
		// out completes.
		if ( m_eGameState == EGameState.Paused )
		{
			m_eGameState = EGameState.GoToRestart;
			m_fade.StartFading( Game.SharedState.Side, Fade.Type.FadeOut );
		}
	}

	//===============================================================================
	public void QuitGameplay()
	{
		// Only from Paused. Multiplayer sends a surrender command and stops the action server
		// playing; the battle then ends as a defeat without the end-game animation or achievement
		// checks, and the fade leads to OnFadeFinished's end-game branch.
		if ( m_eGameState == EGameState.Paused )
		{
			if ( Multiplayer )
			{
				// Inform your opponent  that you surrended.
				NetworkManager.AddCommand( Game.SharedState.Side.ToString() + "Surrender" );
				Game.ActionServer.Playing = false;
			}
			m_eGameState = EGameState.EndGame;
			Game.SharedState.LastGame = ELastGame.Defeat;
			UpdateSharedStateOnEndGame();
			m_fade.StartFading( Game.SharedState.Side, Fade.Type.FadeOut ); 
		}
	}

	//===============================================================================
	protected void ForceNearbyWarriorsToAttackLevelObj( LevelObjModel targetedBuilding )
	{
		// Attackers are the side opposite the building, or the local player's side for neutral
		// buildings; no distance check is made. Each live, non-berserk warrior moving to an attack
		// waypoint is redirected when a NetRandom draw over the targeted-model count gives 0, so
		// more targeted models divert fewer warriors to each. Under Fear only ChiefPaladins
		// respond. Redirected warriors drop this building as their bad building and return home
		// afterwards.
		ESide eMyEnemySide = ( targetedBuilding.Side == ESide.Neutral ) ? Game.SharedState.Side : ItemDataManager.GetEnemySide( targetedBuilding.Side );
		ESide eMySide = ItemDataManager.GetEnemySide( eMyEnemySide );

		int nTargetedModelsCount = m_targetingManager.TargetedModelsCount( eMySide ); ;

		foreach ( WarriorModel warriorModel in Game.World.Warriors.List( eMyEnemySide ) )
		{
			if ( targetedBuilding.Soul.Enchantment == EEnchantment.Fear && warriorModel.Warrior != EWarrior.ChiefPaladin )
			{
				continue;
			}

			if ( warriorModel.HealthNow > 0 )
			{
				WarriorSoul warriorSoul = warriorModel.Soul;

				if ( warriorSoul != null )
				{
					
					// Berserkers on the other side are not affected.
					if ( warriorSoul.SpellsManager.GetSpellsEffect( ESpell.Berserker ) > 0 ) {
						continue;
					}

					AttackWaypoint warriorAttackWaypoint = warriorSoul.Waypoint as AttackWaypoint;

					if ( warriorSoul.State == EWarriorState.Moving && warriorAttackWaypoint != null )
					{
						bool bChangeOpponentSpeed = Global.NetRandom.Range( 0, nTargetedModelsCount, "Battle(2337).ForceNearbyWarriorsToAttackLevelObj()" ) == 0;
						if ( bChangeOpponentSpeed )
						{
							if ( warriorSoul.BadBuilding == targetedBuilding )
							{
								warriorSoul.BadBuilding = null;
							}

							warriorSoul.RunToAttackBuildingNow( targetedBuilding );
							warriorSoul.ReturnHomeLater();
						}
					}
				}
			}
		}
	}

	//===============================================================================
	protected void ForceNearbyWarriorsToAttackWarrior( WarriorModel targetedWarrior )
	{
		// Same selection as the building version, without the Fear and bad-building handling.
		ESide eMyEnemySide = ( targetedWarrior.Side == ESide.Neutral ) ? Game.SharedState.Side : ItemDataManager.GetEnemySide( targetedWarrior.Side );
		ESide eMySide = ItemDataManager.GetEnemySide( eMyEnemySide );

		int nTargetedModelsCount = m_targetingManager.TargetedModelsCount( eMySide ); ;

		// Find nearby warrior on warrior's side.
		foreach ( WarriorModel warriorModel in Game.World.Warriors.List( eMyEnemySide ) )
		{
			if ( warriorModel.HealthNow > 0 )
			{
				WarriorSoul warriorSoul = warriorModel.Soul;

				if ( warriorSoul != null )
				{
					// Berserkers on the other side are not affected.
					if ( warriorSoul.SpellsManager.GetSpellsEffect( ESpell.Berserker ) > 0 ) {
						continue;
					}

					AttackWaypoint warriorAttackWaypoint = warriorSoul.Waypoint as AttackWaypoint;

					if ( warriorSoul.State == EWarriorState.Moving && warriorAttackWaypoint != null )
					{
						bool bChangeOpponentSpeed = Global.NetRandom.Range( 0, nTargetedModelsCount, "Battle(2374).ForceNearbyWarriorsToAttackWarrior()" ) == 0;
						if ( bChangeOpponentSpeed )
						{
							warriorSoul.RunToAttackWarriorNow( targetedWarrior );
							warriorSoul.ReturnHomeLater();
						}
					}
				}
			}
		}
	}

	//===============================================================================
	protected void EncourageWarriorsAvoidAttackingModel( Model untargetedModel )
	{
		// Anything that is not a level object is handled as a warrior.
		if ( untargetedModel is LevelObjModel )
		{
			EncourageWarriorsToAvoidAttackLevelObj( untargetedModel as LevelObjModel );
		}
		else
		{
			EncourageWarriorsAvoidAttackWarrior( untargetedModel as WarriorModel );
		}

	}

	//===============================================================================
	protected void EncourageWarriorsToAvoidAttackLevelObj( LevelObjModel untargetedBuilding )
	{
		// For each live, non-berserk warrior whose attack waypoint targets this building's soul,
		// the building becomes its bad building. Moving warriors also get a new target from
		// FindRandomModelToAttack, which skips the bad building; they switch only when the result
		// differs, then return home later and look for enemy warriors.
		ESide eMyEnemySide = ( untargetedBuilding.Side == ESide.Neutral ) ? Game.SharedState.Side : ItemDataManager.GetEnemySide( untargetedBuilding.Side );

		LevelObjSoul untargetedBuildingSoul = untargetedBuilding.Soul;

		if ( untargetedBuildingSoul == null ) return;

		// Find nearby warrior on warrior's side.
		foreach ( WarriorModel warriorModel in Game.World.Warriors.List( eMyEnemySide ) )
		{
			if ( warriorModel.HealthNow > 0 )
			{
				WarriorSoul warriorSoul = warriorModel.Soul;

				if ( warriorSoul != null )
				{
					// Berserkers on the other side are not affected.
					if ( warriorSoul.SpellsManager.GetSpellsEffect( ESpell.Berserker ) > 0 ) {
						continue;
					}

					AttackWaypoint warriorAttackWaypoint = warriorSoul.Waypoint as AttackWaypoint;

					if ( warriorAttackWaypoint != null )
					{
						// Safety check just in case.
						LevelObjSoul warriorLevelObjTarget = warriorAttackWaypoint.Target as LevelObjSoul;

						if ( warriorLevelObjTarget == untargetedBuildingSoul )
						{
							warriorSoul.BadBuilding = untargetedBuilding;

							if ( warriorSoul.State == EWarriorState.Moving )
							{
								// Berserkers were skipped above, so this is always true here and
								// the search focuses on targeted models.
								bool berserk = warriorSoul.SpellsManager.GetSpellsEffect( ESpell.Berserker ) == 0;
								Model newTarget = FindRandomModelToAttack( warriorModel.Position, warriorModel.Side, warriorSoul.BadBuilding,berserk );

								bool newTargetIsNotSameAsBadBuilding = ( newTarget != untargetedBuilding );

								if ( newTargetIsNotSameAsBadBuilding )
								{
									warriorSoul.RunToAttackModelNow( newTarget );
									warriorSoul.ReturnHomeLater();
									warriorSoul.LookForEnemyWarriorsToAttack();
								}
							}
						}
					}
				}
			}
		}
	}

	//===============================================================================
	protected void EncourageWarriorsAvoidAttackWarrior( WarriorModel untargetedWarrior )
	{
		// Also clears any vengeance link to the untargeted warrior. Moving warriors whose attack
		// waypoint targets it are sent to a new target from FindRandomModelToAttack without
		// comparing it to the old one.
		ESide eMyEnemySide = ( untargetedWarrior.Side == ESide.Neutral ) ? Game.SharedState.Side : ItemDataManager.GetEnemySide( untargetedWarrior.Side );

		WarriorSoul untargetedWarriorSoul = untargetedWarrior.Soul;

		if ( untargetedWarriorSoul == null ) return;

		// Find nearby warrior on warrior's side.
		foreach ( WarriorModel warriorModel in Game.World.Warriors.List( eMyEnemySide ) )
		{
			if ( warriorModel.HealthNow > 0 )
			{
				WarriorSoul warriorSoul = warriorModel.Soul;

				if ( warriorSoul != null )
				{
					// Berserkers on the other side are not affected.
					if ( warriorSoul.SpellsManager.GetSpellsEffect( ESpell.Berserker ) > 0 ) {
						continue;
					}

					if ( warriorSoul.VengenceModel == untargetedWarrior ) {
						warriorSoul.VengenceModel = null;
					}

					AttackWaypoint warriorAttackWaypoint = warriorSoul.Waypoint as AttackWaypoint;

					if ( warriorAttackWaypoint != null )
					{
						WarriorSoul warriorWarriorTarget = warriorAttackWaypoint.Target as WarriorSoul;

						if ( warriorWarriorTarget == untargetedWarriorSoul && warriorSoul.State == EWarriorState.Moving )
						{
							bool berserk = warriorSoul.SpellsManager.GetSpellsEffect( ESpell.Berserker ) == 0;
							Model newTarget = FindRandomModelToAttack( warriorModel.Position, warriorModel.Side, warriorSoul.BadBuilding,berserk );

							warriorSoul.RunToAttackModelNow( newTarget );
							warriorSoul.ReturnHomeLater();
							warriorSoul.LookForEnemyWarriorsToAttack();
						}
					}
				}
			}
		}
	}

	//===============================================================================
	public void CheckForWarriorsToAttackTargetedModel( Model targetModel )
	{
		if ( targetModel is LevelObjModel )
		{
			CheckForWarriorsToAttackTargetedLevelObj( targetModel as LevelObjModel );
		}
		else
		{
			CheckForWarriorsToAttackTargetedWarrior( targetModel as WarriorModel );
		}
	}
	
	//===============================================================================
	public void CheckForWarriorsToAttackTargetedLevelObj( LevelObjModel targetModel )
	{
		if ( targetModel != null )
		{
			LevelObjSoul targetSoul = targetModel.Soul;

			if ( targetSoul != null )
			{
				ForceNearbyWarriorsToAttackLevelObj( targetModel );
			}
		}
	}

	//===============================================================================
	public void CheckForWarriorsToAttackTargetedWarrior( WarriorModel targetModel )
	{
		if ( targetModel != null )
		{
			WarriorSoul targetSoul = targetModel.Soul;

			if ( targetSoul != null )
			{
				ForceNearbyWarriorsToAttackWarrior( targetModel );
			}
		}
	}

	//===============================================================================
	public void CheckForWarriorsToNotAttackUntargetedModel( Model untargetModel )
	{
		if ( untargetModel is LevelObjModel )
		{
			CheckForWarriorsToNotAttackUntargetedLevelObj( untargetModel as LevelObjModel );

		}
		else
		{
			CheckForWarriorsToNotAttackUntargetedWarrior( untargetModel as WarriorModel );
		}
	}

	//===============================================================================
	public void CheckForWarriorsToNotAttackUntargetedLevelObj( LevelObjModel untargetLevelObj )
	{
		if ( untargetLevelObj != null )
		{
			LevelObjSoul soul = untargetLevelObj.Soul;

			if ( soul != null )
			{
				EncourageWarriorsToAvoidAttackLevelObj( untargetLevelObj );
			}
		}
	}

	//===============================================================================
	public void CheckForWarriorsToNotAttackUntargetedWarrior( WarriorModel untargetWarrior )
	{
		if ( untargetWarrior != null )
		{
			WarriorSoul soul = untargetWarrior.Soul;

			if ( soul != null )
			{
				EncourageWarriorsAvoidAttackWarrior( untargetWarrior );
			}
		}
	}

	//===============================================================================
	public void ToggleTargeting( Model targetModel )
	{
		// Own-side models and those the targeting manager rejects are ignored. Visual targeting
		// changes immediately; the effective change and warrior redirection happen locally in
		// single player, or through a network command carrying the model's unique ID in
		// multiplayer.
		if ( targetModel.Side == Game.SharedState.Side )
		{
			return;
		}

		if ( !m_targetingManager.CanTargetModel( targetModel ) )
		{
			return;
		}

		bool targeted = targetModel.Targeted;
		bool bTarget = !targeted;

		Game.SoundPlayer.PlayOneShot( m_sndMenuClick );

		if ( bTarget )
		{
			m_battleStatistics.TargetingUsed++;
		}

		m_targetingManager.SetVisualTargeting( targetModel, bTarget );

		if ( Multiplayer )
		{
			NetworkManager.AddTargetBuildingCommand( bTarget, targetModel.UniqueID );
		}
		else
		{
			ESide eOpponentSide = ItemDataManager.GetEnemySide( Game.SharedState.Side );
			m_targetingManager.SetEffectiveTargeting( targetModel, eOpponentSide, bTarget );

			if ( bTarget )
			{
				CheckForWarriorsToAttackTargetedModel( targetModel );
			}
			else
			{
				CheckForWarriorsToNotAttackUntargetedModel( targetModel );
			}
		}
	}

	//===============================================================================
	protected void UpdateEndGameState( FixedPoint fDeltaTime )
	{
		// Does nothing until InitEndGame stores the end-game texture. The delay phase runs over
		// ShowDelay; when it completes, the picture and text sprites are created centred and
		// transparent, the music stops and the end-game clip plays.
		if ( m_texEndGameMain != null && ! m_endGameDelayPhase.IsAtMax() )
		{
			m_endGameDelayPhase.Increment( fDeltaTime, Global.Consts.UI.EndGameTexture.ShowDelay );
		}

		if ( m_endGameDelayPhase.IsAtMax() && m_endGameMainSprite == null )
		{
			m_endGameMainSprite = Game.World.Sprites.Create();
			m_endGameMainSprite.Texture = m_texEndGameMain;
			m_endGameMainSprite.ResizeToTextureFixNoStretch();
			m_endGameMainSprite.CenterPos = ( FixedVector2 ) new Vector2( Stage.ScreenWidth / 2, Stage.ScreenHeight * 0.5f );
			m_endGameMainSprite.Depth = ( int ) EDepth.D20_AboveTop;
			m_endGameMainSprite.Alpha = 0;

			m_endGameTextSprite = Game.World.Sprites.Create();
			m_endGameTextSprite.Texture = m_texEndGameText;
			m_endGameTextSprite.ResizeToTextureFixNoStretch();
			m_endGameTextSprite.CenterPos = m_endGameMainSprite.CenterPos;
			m_endGameTextSprite.Depth =  m_endGameMainSprite.Depth + 1;
			m_endGameTextSprite.Alpha = 0;

			m_gameplayMusic.Stop();
			Game.SoundPlayer.PlayOneShot( m_sndEndGame );
		}

		if ( m_endGameMainSprite != null )
		{
			if ( !m_endGamePhase.IsAtMax() )
			{
				m_endGamePhase.Increment( fDeltaTime, Global.Consts.UI.EndGameTexture.TotalDuration );
		
				// Phase is turned back into seconds since the animation started.
				FixedPoint fCurrentTime = m_endGamePhase.Value * Global.Consts.UI.EndGameTexture.TotalDuration;

				// Alpha ramps linearly to 1 over FadeInTime and then stays there.
				m_endGameMainSprite.Alpha = MathFixed.Min( 1, fCurrentTime / Global.Consts.UI.EndGameTexture.FadeInTime );

				// The grow phase fills over ZoomInTime. The bump phase climbs from 0 to 1 until
				// ScaleBumpPhaseAt and falls back to 0 at the end: with ScaleBumpPhaseAt 0.8, grow
				// values 0.4 and 0.9 both give 0.5. The bump adds Strength × sin(bump × π/2).
				Phase phasePuffGrow = new Phase( MathFixed.Min( Phase.MAX, fCurrentTime / Global.Consts.UI.EndGameTexture.ZoomInTime ) );
				Phase phasePuff = new Phase( ( phasePuffGrow.Value <= Global.Consts.UI.EndGameTexture.ScaleBumpPhaseAt ) ? ( phasePuffGrow.Value / Global.Consts.UI.EndGameTexture.ScaleBumpPhaseAt ) : ( 1 - phasePuffGrow.Value ) / ( 1 - Global.Consts.UI.EndGameTexture.ScaleBumpPhaseAt ) );
				FixedPoint fScaleBump = Global.Consts.UI.EndGameTexture.ScaleBumpStrength * MathFixed.Sin( phasePuff.Value * MathFixed.PI * 0.5f );

				// After ZoomInTime a second phase runs to the end of the animation and is squared,
				// so the final zoom starts slowly and speeds up.
				Phase phaseZoom = new Phase( ( fCurrentTime <= Global.Consts.UI.EndGameTexture.ZoomInTime ) ? 0 : ( fCurrentTime - Global.Consts.UI.EndGameTexture.ZoomInTime ) / ( Global.Consts.UI.EndGameTexture.TotalDuration - Global.Consts.UI.EndGameTexture.ZoomInTime ) );
				phaseZoom.Value *= phaseZoom.Value;
					
				// Scale blends ScaleMin into ScaleTargetNormal with the grow phase, then adds the
				// zoom share of (ScaleTargetFinal − ScaleTargetNormal) and the bump; the text
				// sprite copies the picture's alpha and scale.
				m_endGameMainSprite.Scale = Global.Consts.UI.EndGameTexture.ScaleMin * phasePuffGrow.InvValue + Global.Consts.UI.EndGameTexture.ScaleTargetNormal * phasePuffGrow.Value + ( Global.Consts.UI.EndGameTexture.ScaleTargetFinal - Global.Consts.UI.EndGameTexture.ScaleTargetNormal ) * phaseZoom.Value + fScaleBump;

				m_endGameTextSprite.Alpha = m_endGameMainSprite.Alpha;
				m_endGameTextSprite.Scale = m_endGameMainSprite.Scale;
			}

			if ( !m_endGameBeforeFadePhase.IsAtMax() )
			{
				// The fade starts FadeOutTime before the animation ends so both finish together;
				// it uses NextSide's colours when a next side is set.
				FixedPoint beforeFadeDuration = Global.Consts.UI.EndGameTexture.TotalDuration - Global.Consts.Fade.FadeOutTime.Default;
				m_endGameBeforeFadePhase.Increment( fDeltaTime, beforeFadeDuration );

				if ( m_endGameBeforeFadePhase.IsAtMax() )
				{
					ESide eSide = ( Game.SharedState.NextSide != ESide.Unknown ) ? Game.SharedState.NextSide : Game.SharedState.Side;
					m_fade.StartFading( eSide, Fade.Type.FadeOut );
				}
			}
		}
	}

	//===============================================================================
	public bool IsGamePaused()
	{
		return m_eGameState == EGameState.Paused;
	}

	//===============================================================================
	public bool IsGameFrozen()
	{
		return m_eGameState == EGameState.Frozen;
	}

	//===============================================================================
	public bool IsPausedMenuVisible()
	{
		// Reads the cached tutorial flag directly; IsTutorialEnabled has already filled it during
		// SetupWorld.
		bool bVisible = ( m_bIsTutorialEnabled ) ? false : m_battleGUI.PauseMissionsPanel.Visible || m_battleGUI.MessageBoxSurrender.Visible;
		return bVisible;
	}

	//===============================================================================
	protected void AutoSpawnWarriors( FixedPoint fDeltaTime )
	{
		// The periodic phase advances on a ten-second cycle, and AutoSpawn receives every physics
		// step.
		if ( m_autospawnWeakWarriors.IncrementCycled( fDeltaTime, 10 ) )
		{
		}

		m_autoSpawn.Update( fDeltaTime );
	}

	//===============================================================================
	public void SetDebugTimeMult( FixedPoint fNewTimeMult )
	{
		// Warrior animation speeds are reset when the multiplier changes, except while frozen, so
		// frozen animations stay stopped.
		if ( m_fDebugTimeMult != fNewTimeMult )
		{
			m_fDebugTimeMult = fNewTimeMult;

			if ( !IsGameFrozen() )
			{
				foreach ( WarriorModel warriorModel in Game.World.Warriors.ListAll )
				{
					m_god.ResetWarriorAnimationSpeeds( warriorModel );
				}
			}
		}
	}

	//===============================================================================
	protected void HealAllWarriorsInBuildingsList( List<WarriorInBuilding> listOfWarriorsInBuilding )
	{
		// Heals a HealAtHome share of maximum health, capped at the maximum: with HealAtHome 0.1,
		// 50 of 100 becomes 60.
		foreach ( WarriorInBuilding warriorInBuilding in listOfWarriorsInBuilding )
		{
			warriorInBuilding.HealthNow = MathFixed.Min( warriorInBuilding.HealthNow + warriorInBuilding.HealAtHome * warriorInBuilding.HealthMax, warriorInBuilding.HealthMax );
		}
	}

	//===============================================================================
	protected void HealAllWarriorsInBuilding( LevelObjModel building )
	{
		HealAllWarriorsInBuildingsList( building.Soul.AllWarriorsWaiting.List );
		HealAllWarriorsInBuildingsList( building.Soul.AllWarriorsSpawning.List );
	}

	//===============================================================================
	protected void HealAllWarriorsInMainBuildings( World world, FixedPoint fDeltaTime )
	{
		// Runs once per AllWarriorsHealDelay of simulated time for warriors waiting or spawning in
		// the castle and main camp.
		if ( m_allWarriorsHealPhase.IncrementCycled( fDeltaTime, Global.Consts.Battle.Warriors.AllWarriorsHealDelay ) )
		{
			LevelObjModel model = world.LevelObjs.FindFirstLevelObj( ELevelObj.Castle );

			if ( model != null )
			{
				HealAllWarriorsInBuilding( model );
			}

			model = world.LevelObjs.FindFirstLevelObj( ELevelObj.MainCamp );

			if ( model != null )
			{
				HealAllWarriorsInBuilding( model );
			}
		}
	}

	//===============================================================================
	protected void DisableAttackIfNoWarriorsLeft( ESide eSide )
	{
		// An attacking side whose live warriors have zero total strength switches back to
		// defending; UpdateWorld checks both sides after each physics step.
		bool bAttacking = ShouldSpawnWarriors( eSide );

		if ( bAttacking )
		{
			bool anyAlive = God.GetLiveWarriorsTotalStrength( eSide ) > 0;
			if ( !anyAlive )
			{
				SetSpawningWarriors( eSide, false );
			}
		}
	}

	//===============================================================================
	protected void UpdateAchievements( FixedPoint fDeltaTime )
	{
		// Time without attacking grows every frame; the remaining checks run once per cycle of the
		// achievements phase.
		m_fTimeWithoutAttacking += fDeltaTime;

		if ( m_phaseAchievementsUpdate.IncrementCycled( fDeltaTime ) == true )
		{
			// One day is over
			if ( m_fDaysInGamePassed != ( FixedPoint ) m_battleTime.DaysInGame )
			{
				// A new day: Siege progresses when Chaos kept attacking without the player
				// switching to defend that day, and the daily building damage total restarts.
				m_fDaysInGamePassed  = ( FixedPoint ) m_battleTime.DaysInGame;
			
				if ( m_bClickedDefendButtonToday ) {
					m_bClickedDefendButtonToday = false;
				} else if ( ShouldSpawnWarriors( ESide.Chaos ) ) {
					Game.SharedState.Achievements.Find( EChaosAchievementType.Siege ).Progress++;
				}
				BattleStatistics.TotalPlayerBuildingDamageToday = 0;
			}

			if ( Game.SharedState.Side == ESide.Order ) {
			
				// Survivor needs five or more days without hiring any Order warrior.
				if ( !Game.SharedState.Achievements.Find( EOrderAchievementType.Survivor ).IsCompleted() ) {
					int hiredWarriorsCount = BattleStatistics.PurchasedMercenaries + BattleStatistics.PurchasedKnights + BattleStatistics.PurchasedPaladins;
					if ( hiredWarriorsCount == 0 && m_battleTime.DaysInGame >= 5 ) {
						Game.SharedState.Achievements.Find( EOrderAchievementType.Survivor ).Progress++;
					}
				}

			} else {
				// Overfed hellspawn
				if ( m_gameResourcesCurrent.GetResource( EBattleResource.ChaosFood ) >= 9999 ) {
					// Glutton needs 9999 or more Chaos food.
					Game.SharedState.Achievements.Find( EChaosAchievementType.Glutton ).Progress++;
				}

				LevelObjModel mainBuilding = null;
				if ( Game.SharedState.Side == ESide.Order ) {
					mainBuilding = Game.World.LevelObjs.List( ELevelObj.Castle ).First.Value;
				}
				if ( Game.SharedState.Side == ESide.Chaos ) {
					mainBuilding = Game.World.LevelObjs.FindFirstLevelObj( ELevelObj.MainCamp );
				}

				if ( mainBuilding != null ) {
					// EvilishConfidence needs 25 or more warriors waiting or spawning in the main
					// building.
					int readyToAttackWarriorsCountInMain = mainBuilding.Soul.AllWarriorsSpawning.List.Count + mainBuilding.Soul.AllWarriorsWaiting.List.Count;
					if ( readyToAttackWarriorsCountInMain >= 25 ) {
						Game.SharedState.Achievements.Find( EChaosAchievementType.EvilishConfidence ).Progress++;
					}
				}

				// LurkingEvil needs five full days of simulated time since the last combat toggle.
				if ( m_fTimeWithoutAttacking >= 5 * Global.Consts.Battle.Time.DayTimesPerDay * Global.Consts.Battle.Time.DayTimeDuration ) {
					Game.SharedState.Achievements.Find( EChaosAchievementType.LurkingEvil ).Progress++;
				}
			}

			// 3000 or more damage to player buildings in one day marks the battle as heavily
			// attacked for the Phoenix and SecondWind end-game checks.
			if ( BattleStatistics.TotalPlayerBuildingDamageToday >= 3000 ) {
				BattleStatistics.PlayerWasHeavilyAttacked = true;
			}
		}
	}

	//===============================================================================
	protected void UpdateStatistics( FixedPoint fDeltaTime )
	{
	}

	//===============================================================================
	public override void UpdateWorld(World world,FixedPoint fDeltaTime) 
	{
		// Per frame: base update, then network handling or debug keys, then the scaled delta
		// drives music, camera, input, the fixed-step simulation unless paused or frozen,
		// per-frame visuals unless paused, and finally GUI, end-game and achievement work.
		base.UpdateWorld( world,fDeltaTime );

		if ( m_bMultiplayer )
		{
			// While the network allows play, a waiting loading screen fades out and the game
			// resumes unless a pause menu is open. While it does not, the cancel button follows
			// the action server, and during Undefined, Connecting or Initializing the connection
			// is restarted after the timeouts below.
			m_networkManager.Update( fDeltaTime );
	
			if ( m_networkManager.CanPlay() )
			{
				if ( m_battleGUI.LoadingToPlay.State == LoadingToPlay.EState.WaitForOpponent )
				{
					m_battleGUI.LoadingToPlay.StartFadeout( true );

					if ( !IsPausedMenuVisible() )
					{
						ResumeGame();
					}
				}
			}
			else
			{
				if ( m_battleGUI.LoadingToPlay.State == LoadingToPlay.EState.WaitForOpponent )
				{
					bool bCancelEnabled = Game.ActionServer.IsCancelEnabled();
					m_battleGUI.LoadingToPlay.SetButtonEnabled( bCancelEnabled );

					if ( !m_battleGUI.LoadingToPlay.IsButtonEnabled() )
					{
						Game.ActionServer.ConfirmCancelIsLocked();
					}

					switch ( ActionServer.State )
					{
						case ActionServer.EState.Undefined:
						case ActionServer.EState.Connecting:
						case ActionServer.EState.Initializing:
							// Wall-clock seconds since the last connection attempt began. A
							// restart needs this past ForcedDelayToRestartConnection and either
							// past the ping timeout or communications already stopped; the timer
							// resets only when the restart actually starts.
							float fTimeToConnect = ( float ) ( DateTime.Now - m_timeStartConnectingToServer ).TotalSeconds;

							if ( fTimeToConnect > Global.Consts.ActionServer.TimeSinceLastPingToRestartConnection || Game.ActionServer.StopCommunications )
							{
								if ( fTimeToConnect > Global.Consts.ActionServer.ForcedDelayToRestartConnection )
								{
									if ( Global.Consts.DetailedLogs )
									{
										Global.Log( "Connecting to server takes too long..." );
										Global.Log( "StopCommunications..." );
									}

									Game.ActionServer.StopCommunications = true;

									if ( ActionServer.StartCoRoutime )
									{
										Game.ActionServer.Start();
										m_timeStartConnectingToServer = DateTime.Now;
									}
								}
							}
							break;
					}
				}
				else if ( m_battleGUI.LoadingToPlay.State == LoadingToPlay.EState.Play && m_eGameState == EGameState.Playing )
				{
					// If play had begun and the action server reports StartCoRoutime, the match
					// ends in immediate defeat.
					if ( ActionServer.StartCoRoutime )
					{
						EndGameInDefeat( true );
					}
				}

			}
		}
		else
		{
			// Windows editor and player builds: F1 sets the time multiplier to 1 and each
			// following key halves it, down to 1/2048 on F12.
			if ( Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer )
			{
				if ( Input.GetKeyDown( KeyCode.F1 ) ) SetDebugTimeMult( 1 );
				if ( Input.GetKeyDown( KeyCode.F2 ) ) SetDebugTimeMult( 0.5f );
				if ( Input.GetKeyDown( KeyCode.F3 ) ) SetDebugTimeMult( 0.25f );
				if ( Input.GetKeyDown( KeyCode.F4 ) ) SetDebugTimeMult( 0.125f );
				if ( Input.GetKeyDown( KeyCode.F5 ) ) SetDebugTimeMult( 0.0625f );
				if ( Input.GetKeyDown( KeyCode.F6 ) ) SetDebugTimeMult( 0.03125f );
				if ( Input.GetKeyDown( KeyCode.F7 ) ) SetDebugTimeMult( 0.015625f );
				if ( Input.GetKeyDown( KeyCode.F8 ) ) SetDebugTimeMult( 0.0078125f );
				if ( Input.GetKeyDown( KeyCode.F9 ) ) SetDebugTimeMult( 0.00390625f );
				if ( Input.GetKeyDown( KeyCode.F10 ) ) SetDebugTimeMult( 0.001953125f );
				if ( Input.GetKeyDown( KeyCode.F11 ) ) SetDebugTimeMult( 0.0009765625f );
				if ( Input.GetKeyDown( KeyCode.F12 ) ) SetDebugTimeMult( 0.00048828125f );
			}
		}
		
		// Everything after this point uses the scaled delta.
		fDeltaTime *= m_fDebugTimeMult;

		m_gameplayMusic.Update( m_battleTime );

		m_cameraSoul.Update( fDeltaTime );

		UpdateStatistics( fDeltaTime );

		if ( m_battleInput != null )
		{
			// The scroll sound needs BattleInput, which only exists once SetupWorld has run.
			UpdateMarketplaceAudio();
		}

		// Update BattleData.
		if ( !IsGamePaused() )
		{
			if ( m_eGameState != EGameState.EndGame && m_battleInput != null )
			{
				// Input is ignored after the end game and, in multiplayer, until the network's
				// current frame is non-negative; the camera is then updated again with zero time.
				if ( !m_bMultiplayer || m_networkManager.CurrentFrame >= 0 )
				{
					m_battleInput.Update( fDeltaTime );
					m_cameraSoul.Update( 0 );
				}
			}

			if ( !IsGameFrozen() )
			{
				Game.SharedState.TotalFramesRendered++;

				FixedPoint fPhysicsUpdateStep = Global.Consts.Battle.Physics.FixedUpdateStep.Default;
				FixedPoint fPhysicsUpdateStepInSeconds = fPhysicsUpdateStep;

				// Frame time enters the accumulator only when play is possible.
				m_fPhysicsTime += ( !Multiplayer || m_networkManager.CanPlay() ) ? fDeltaTime : 0;

				while ( m_fPhysicsTime > 0 && ( !Multiplayer || m_networkManager.CanPlay() ) )
				{
					if ( m_bMultiplayer )
					{
						// Multiplayer paces the simulation by how many seconds of buffered command
						// data are available compared with m_fReservedMovieTime.
						FixedPoint fMovieReserveTimeInSeconds = m_networkManager.GetMovieAvailableInSeconds();
						fPhysicsUpdateStepInSeconds = fPhysicsUpdateStep;
						FixedPoint fPhysicsUpdateSpeedMult = 1;

						if ( fMovieReserveTimeInSeconds <= (FixedPoint) m_fReservedMovieTime )
						{
							// At or below the reserve, rmd = 1 − available/reserve, squared, lerps
							// toward MinPhysicsSpeedTimeMult: half the reserve gives 0.25, a
							// quarter of the way. A reserve of 0.01 or less uses the full
							// slowdown.
							FixedPoint fPhysicsSpeedRmd = ( m_fReservedMovieTime <= 0.01f ) ? 1 : 1 - fMovieReserveTimeInSeconds / (FixedPoint) m_fReservedMovieTime;
							fPhysicsSpeedRmd *= fPhysicsSpeedRmd;

							fPhysicsUpdateSpeedMult = MathFixed.Lerp( 1, Global.Consts.ActionServer.MinPhysicsSpeedTimeMult, fPhysicsSpeedRmd );
						}
						else if ( fMovieReserveTimeInSeconds >= Global.Consts.ActionServer.MaxPhysicsSpeedAtTime )
						{
							// At or above MaxPhysicsSpeedAtTime the maximum multiplier applies.
							fPhysicsUpdateSpeedMult = Global.Consts.ActionServer.MaxPhysicsSpeedTimeMult;
						}
						else
						{
							// Between the two, the squared share of how far the buffer is past the
							// reserve ramps the multiplier from 1 toward MaxPhysicsSpeedTimeMult.
							FixedPoint fPhysicsSpeedRmd = ( fMovieReserveTimeInSeconds - (FixedPoint) m_fReservedMovieTime ) / (FixedPoint) ( Global.Consts.ActionServer.MaxPhysicsSpeedAtTime - m_fReservedMovieTime );
							fPhysicsSpeedRmd *= fPhysicsSpeedRmd;

							fPhysicsUpdateSpeedMult = MathFixed.Lerp( 1, Global.Consts.ActionServer.MaxPhysicsSpeedTimeMult, fPhysicsSpeedRmd );
						}

						fPhysicsUpdateStepInSeconds /= fPhysicsUpdateSpeedMult;
					}

					if ( m_bMultiplayer )
					{
						// Network commands run on every second step.
						m_bExecuteMultiplayerCommands = !m_bExecuteMultiplayerCommands;

						if ( m_bExecuteMultiplayerCommands )
						{
							m_networkManager.ExecuteCommands();
						}
					}
					
					// Order within a step: battle time, auto-spawn, dead souls, level object
					// souls, warrior souls, god, spell glows, the AI unless the game has ended,
					// healing, flattening old objects, projectiles, then the no-warriors check.
					// Each step uses the unscaled fixed step.
					m_battleTime.Update( fPhysicsUpdateStep );

					AutoSpawnWarriors( fPhysicsUpdateStep );

					world.DeadWarriorSoulsManager.Update( fPhysicsUpdateStep );

					foreach ( LevelObjModel levelObjModel in Game.World.LevelObjs.ListAll )
					{
						// An exception from one soul is caught and dropped, so the remaining souls
						// still update in this step.
						try
						{
							levelObjModel.Soul.Update( fPhysicsUpdateStep );
						}	
						catch ( Exception )
						{
						}
					}

					foreach ( WarriorModel warriorModel in Game.World.Warriors.ListAll )
					{
						try
						{
							warriorModel.Soul.Update( fPhysicsUpdateStep );
						}
						catch ( Exception )
						{
						}
					}

					m_god.Update( fPhysicsUpdateStep );
					world.SpellGlowManager.Update( fPhysicsUpdateStep );

					if ( m_eGameState != EGameState.EndGame )
					{
						m_AI.Update( fPhysicsUpdateStep );
					}

					HealAllWarriorsInMainBuildings( world, fPhysicsUpdateStep );

					m_god.FlattenOldLevelObjs();

					m_projectilesManager.Update( fPhysicsUpdateStep );

					// Stop attacking when a side has no warriors left.
					DisableAttackIfNoWarriorsLeft( ESide.Order );
					DisableAttackIfNoWarriorsLeft( ESide.Chaos );

					// Time is paid back using the step divided by the speed multiplier, while the
					// simulation was advanced by the unscaled step. A multiplier above 1 therefore
					// empties the accumulator slower and runs more steps per second of real time;
					// a multiplier below 1 runs fewer.
					m_fPhysicsTime -= fPhysicsUpdateStepInSeconds;

		
				}

				if ( m_bMultiplayer )
				{
					bool bCanPlay = m_networkManager.CanPlay();

					if ( !bCanPlay )
					{
						// When play cannot continue, any owed time is dropped so the simulation
						// does not catch up in a burst later.
						m_fPhysicsTime = 0;
					}

					if ( m_networkManager.CurrentFrame >= 0 )
					{
						FixedPoint fMovieReserveTimeInSeconds = m_networkManager.GetMovieAvailableInSeconds();

						// The reserve target rises with frame time while buffered data is at or
						// below LowMovieReserveTimeMult times the target, capped at
						// ReservedMovieTimeLimit, and falls otherwise, floored at 0.
						if ( fMovieReserveTimeInSeconds <= (FixedPoint) m_fReservedMovieTime * Global.Consts.ActionServer.LowMovieReserveTimeMult )
						{
							m_fReservedMovieTime += fDeltaTime.ToFloat() * Global.Consts.ActionServer.IncreaseReservedMovieTimeMult;
							m_fReservedMovieTime = Mathf.Min( m_fReservedMovieTime, Global.Consts.ActionServer.ReservedMovieTimeLimit );
						}
						else
						{
							m_fReservedMovieTime -= fDeltaTime.ToFloat() * Global.Consts.ActionServer.DecreaseReservedMovieTimeMult;
							m_fReservedMovieTime = Mathf.Max( m_fReservedMovieTime, 0 );
						}
					}
				}
			}

			// A battle intro updates the story manager every frame; a tutorial updates it only
			// while its skip dialog is fully hidden.
			if ( m_battleIntro != null )
			{
				StoryManager.Update( fDeltaTime,Game.Stylus );
			}

			if ( m_tutorial != null )
			{
				if ( m_tutorial.DialogSkip.VisibilityPhase.IsAtMin() )
				{
					m_storyManager.Update( fDeltaTime, Game.Stylus );
				}

				m_tutorial.Update( fDeltaTime );
			}

			m_lights.Update();

			// Flying resource texts, soul GUIs and targeting update with the delta times the debug
			// multiplier, and the flying texts stop while paused.
			FixedPoint fTimeToUpdateGui = m_eGameState != EGameState.Paused ? fDeltaTime * m_fDebugTimeMult : 0;
			world.FlyingResourcesTexts.Update( fTimeToUpdateGui );
			world.FlyingResourcesText2Ds.Update( fTimeToUpdateGui );

			foreach ( LevelObjModel levelObjModel in world.LevelObjs.ListAll )
			{
				LevelObjSoul levelObjSoul = levelObjModel.Soul;
				levelObjSoul.UpdateGUI(fDeltaTime*m_fDebugTimeMult);
			}

			foreach ( WarriorModel warriorModel in world.Warriors.ListAll )
			{
				WarriorSoul warriorSoul = warriorModel.Soul;
				warriorSoul.UpdateGUI(fDeltaTime*m_fDebugTimeMult);
			}

			m_targetingManager.Update( fDeltaTime * m_fDebugTimeMult );
		}

		// GUI, quick info, intro, survival timer, end-game animation, helper and overlay run even
		// while the game is paused.
		m_battleGUI.Update( m_gameResourcesCurrent, m_gameResourcesIncome, fDeltaTime, IsPausedMenuVisible() );
		m_quickInfo.Update( fDeltaTime );

		if ( m_battleIntro != null )
		{
			m_battleIntro.Update( fDeltaTime );
		}

		if ( m_eBattleType == EBattleType.Survival )
		{
			UpdateSurvivalTimer( fDeltaTime );
		}

		UpdateEndGameState( fDeltaTime );

		m_Helper.Update( fDeltaTime );

		// Achievement checks wait, in multiplayer, until the network's current frame is
		// non-negative.
		if ( !m_bMultiplayer || m_networkManager.CurrentFrame >= 0 )
		{
			UpdateAchievements( fDeltaTime );
		}

		m_overlay.Update();

		// Stability test mode acts every 5 s of level time: it unpauses a paused game, points the
		// camera at a random level object, and buys and attacks once per noon for Order or night
		// for Chaos, buying one warrior per started hour since startup, so 1.5 hours gives 2.
		if ( Game.SharedState.DebugStabilityTesting && ( FixedPoint ) Time.timeSinceLevelLoad > Game.SharedState.DebugStabilityTimer + 5 )
		{
			if ( m_eGameState == EGameState.Paused )
			{
				// Wait for the game to unpause before going on with the next test
				Game.ToggleGameplayPause();
			}
			else if ( m_eGameState == EGameState.Playing )
			{
				// Rotate camera
				LevelObjModel pick = null;
				foreach ( LevelObjModel testLevelObj in Game.World.LevelObjs.ListAll )
				{
					// The first object is always taken and each later one replaces it when a
					// random value times the object count is below 1.
					if ( pick == null || UnityEngine.Random.value * Game.World.LevelObjs.ListAll.Count < 1 )
					{
						pick = testLevelObj;
					}
				}
				if ( pick != null )
				{
					m_cameraSoul.MoveToLookAtEntity( pick, 1 );
				}

				// Toggle attacking
				if ( Game.SharedState.Side == ESide.Order )
				{
					if ( m_battleTime.CurrentDayTime == EDayTime.Noon && m_bDebugAttackAllowed )
					{
						LevelObjModel mainBuildingModel = Game.World.LevelObjs.FindFirstLevelObj( ELevelObj.Castle );

						if ( mainBuildingModel != null )
						{
							// Purchase warriors
							int amount = Mathf.CeilToInt( Time.realtimeSinceStartup / 3600f );
							TryPurchaseWarriorInBuilding( mainBuildingModel, EWarrior.Knight, amount );
						}

						m_bDebugAttackAllowed = false;
						SetSpawningWarriors( ESide.Order, true );
					}
					else if ( m_battleTime.CurrentDayTime == EDayTime.Night )
					{
						m_bDebugAttackAllowed = true;
					}
				}
				else
				{
					if ( m_battleTime.CurrentDayTime == EDayTime.Night && m_bDebugAttackAllowed )
					{
						LevelObjModel mainBuildingModel = Game.World.LevelObjs.FindFirstLevelObj( ELevelObj.MainCamp );

						if ( mainBuildingModel != null )
						{
							// Purchase warriors
							int amount = Mathf.CeilToInt( Time.realtimeSinceStartup / 3600f );
							TryPurchaseWarriorInBuilding( mainBuildingModel, EWarrior.Orc, amount );
						}

						m_bDebugAttackAllowed = false;
						SetSpawningWarriors( ESide.Chaos, true );
					}
					else if ( m_battleTime.CurrentDayTime == EDayTime.Noon )
					{
						m_bDebugAttackAllowed = true;
					}
				}
			}

			// The timer advances by a fixed 5 s, so after a long gap several checks run on
			// consecutive frames until it catches up.
			Game.SharedState.DebugStabilityTimer += 5;
		}
		

	}



	//===============================================================================
	public void MakeSureNoOneTargetsWarrior( WarriorModel noTargetWarrior )
	{
		// Clears every reference to the warrior: enemy warriors' targets (only when it has a
		// soul), enemy level objects' target model, visual and effective targeting, and
		// projectiles; then the marketplace recomputes where warrior spells can be used.
		WarriorSoul noTargetWarriorSoul = noTargetWarrior.Soul;
		ESide eNoTargetSide = noTargetWarrior.Side;
		ESide eEnemySide = ItemDataManager.GetEnemySide( eNoTargetSide );

		// Make sure no enemy hits this.
		if ( noTargetWarriorSoul != null )
		{
			foreach ( WarriorModel warriorModel in Game.World.Warriors.List( eEnemySide ) )
			{
				WarriorSoul warriorSoul = warriorModel.Soul;

				warriorSoul.MakeSureToNotTarget( noTargetWarrior );
			}
		}

		foreach ( LevelObjModel levelObjModel in Game.World.LevelObjs.List( eEnemySide ) )
		{
			if ( levelObjModel.Soul.TargetModel == noTargetWarrior )
			{
				levelObjModel.Soul.TargetModel = null;
			}
		}

		TargetingManager.SetVisualTargeting( noTargetWarrior, false );
		TargetingManager.SetEffectiveTargeting( noTargetWarrior, noTargetWarrior.Side, false );

		m_projectilesManager.MakeSureToNotTarget( noTargetWarrior );

		// Update marketplace items usage in removed place.
		m_battleGUI.Marketplace.UpdateCanUseWarriorsSpellInMap();
	}

	//===============================================================================
	public void MakeSureNoOneTargetsLevelObj( LevelObjModel levelObjModel )
	{
		// For a castle or main camp its side is recorded so every warrior of that side is killed
		// below; any other object gives Unknown, which matches no warrior.
		ESide eDestructedMainSide = ( levelObjModel.LevelObj == ELevelObj.Castle || levelObjModel.LevelObj == ELevelObj.MainCamp ) ? levelObjModel.Side : ESide.Unknown;

		// Go through all managers objects.
		foreach ( WarriorModel warriorModel in Game.World.Warriors.ListAll )
		{
			WarriorSoul warriorSoul = warriorModel.Soul;
			warriorSoul.MakeSureToNotUse( levelObjModel );

			if ( warriorModel.Side == eDestructedMainSide )
			{
				// Let warriors die.
				warriorSoul.HitOnlyByWeaklings = false;
				// HitOnlyByWeaklings is cleared first, then damage equal to current health is
				// applied at the warrior's own position.
				warriorSoul.TakeDamage( warriorModel.Position, warriorModel.HealthNow );
			}
		}

		foreach ( LevelObjModel sameLevelObjModel in  Game.World.LevelObjs.ListAll )
		{
			LevelObjSoul sameLevelObjSoul = sameLevelObjModel.Soul;
			sameLevelObjSoul.MakeSureToNotUse( levelObjModel );

			// Warriors in any building whose home is the removed object lose their home and are
			// registered as killed, but stay in the building's lists.
			foreach ( WarriorInBuilding warriorInBuilding in sameLevelObjModel.Soul.AllWarriorsWaiting.List )
			{
				if ( warriorInBuilding.Home == levelObjModel )
				{
					warriorInBuilding.Home = null;
					God.RegisterWarriorKilled( warriorInBuilding.Warrior );
				}
			}

			foreach ( WarriorInBuilding warriorInBuilding in sameLevelObjModel.Soul.AllWarriorsSpawning.List )
			{
				if ( warriorInBuilding.Home == levelObjModel )
				{
					warriorInBuilding.Home = null;
					God.RegisterWarriorKilled( warriorInBuilding.Warrior );
				}
			}
		}

		if ( levelObjModel.Side != Game.SharedState.Side )
		{
			TargetingManager.SetVisualTargeting( levelObjModel, false );
		}

		TargetingManager.SetVisualTargeting( levelObjModel, false );
		TargetingManager.SetEffectiveTargeting( levelObjModel, levelObjModel.Side, false );
		Game.World.DeadWarriorSoulsManager.MakeSureToNotUse( levelObjModel );
		m_projectilesManager.MakeSureToNotTarget( levelObjModel );
	}

	//===============================================================================
	public void NotifyWarriorIsDisposed( WarriorModel warrior )
	{
		MakeSureNoOneTargetsWarrior( warrior );
	}

	//===============================================================================
	public void NotifyLevelObjIsDisposed( LevelObjModel levelObj )
	{
		// Update marketplace items usage in removed place.
		UpdateMarketplaceBuildingItemsUsageInMap();
	}

	//===============================================================================
	public void NotifyBloodIncomeFromDamage( int nBlood )
	{
		// Damage converts to rage by DamageToBloodMult and is rounded: with 0.2, 37 damage gives
		// 7, added toward the rage maximum.
		nBlood = MathFixed.RoundToInt( nBlood * Global.Consts.Battle.Resources.DamageToBloodMult );
		GameResourcesCurrent.IncrementTowardsMax( EBattleResource.Rage, nBlood );
	}

	//===============================================================================
	public void NotifyFaithChange( int nFaith )
	{
		// Only the amount actually added, as returned by IncrementTowardsMax, counts toward
		// HighPriest.
		int increased =GameResourcesCurrent.IncrementTowardsMax( EBattleResource.Faith, nFaith );
		OnGainFaith( increased );
	}

	//===============================================================================
	public void NotifyOrderFoodChange( int nOrderFood )
	{
		GameResourcesCurrent.IncrementTowardsMax( EBattleResource.OrderFood, nOrderFood );
	}

	//===============================================================================
	protected void OnDeathAchievements( bool bEnemyDeath )
	{
		// Enemy deaths: Butcher every time; OneManArmy and HordeOfOne both step once the battle
		// has 10 or more kills and one of the player's warriors has 10 kills itself; Killer from
		// 10 kills and Purge from 100 step again on every later kill. Own losses: CannonFodder
		// from 100 losses, again on each later loss.
		if ( bEnemyDeath )
		{
			// Butcher.
			Game.SharedState.Achievements.Find( EChaosAchievementType.Butcher ).Progress++;

			// One man army | Horde of one.
			bool bIsNotCompleted = ( Game.SharedState.Side == ESide.Order ) ? ( !Game.SharedState.Achievements.Find( EOrderAchievementType.OneManArmy ).IsCompleted() ) : ( !Game.SharedState.Achievements.Find( EChaosAchievementType.HordeOfOne ).IsCompleted() );

			if ( bIsNotCompleted && BattleStatistics.KilledEnemies >= 10 )
			{
				foreach( WarriorModel warriorModel in Game.World.Warriors.List( Game.SharedState.Side ) )
				{
					if( warriorModel.Soul.KillCount >= 10 )
					{
						Game.SharedState.Achievements.Find( EOrderAchievementType.OneManArmy ).Progress++;
						Game.SharedState.Achievements.Find( EChaosAchievementType.HordeOfOne ).Progress++;
						break;
					}
				}
			}
			
			// Seriously?
			if ( BattleStatistics.KilledEnemies >= 10 ) {
				Game.SharedState.Achievements.Find( EChaosAchievementType.Killer ).Progress++;
			}

			// Just wow.
			if ( BattleStatistics.KilledEnemies >= 100 ) {
				Game.SharedState.Achievements.Find( EChaosAchievementType.Purge ).Progress++;
			}
		}
		else
		{
			// Cannon fodder.
			if ( BattleStatistics.LostUnits >= 100 ) {
				Game.SharedState.Achievements.Find( EChaosAchievementType.CannonFodder ).Progress++;
			}
		}
	}

	//===============================================================================
	public void NotifyWarriorDied( EWarrior eWarrior )
	{
		// The side comes from the warrior type; unlike the model overload, this one does not clear
		// targeting.
		bool bEnemyDeath = !( ItemDataManager.GetWarriorSide( eWarrior )== Game.SharedState.Side );

		if ( bEnemyDeath )
		{
			BattleStatistics.KilledEnemies++;
		}
		else
		{
			BattleStatistics.LostUnits++;
		}

		OnDeathAchievements( bEnemyDeath );
	}

	//===============================================================================
	public void NotifyWarriorDied( WarriorModel warrior )
	{
		bool bEnemyDeath = !( warrior.Side == Game.SharedState.Side );

		if ( bEnemyDeath )
		{
			BattleStatistics.KilledEnemies++;
		}
		else
		{
			BattleStatistics.LostUnits++;
		}

		MakeSureNoOneTargetsWarrior( warrior );
		OnDeathAchievements( bEnemyDeath );
	}
	
	//===============================================================================
	public void UpdateLevelObjHp( EMarketplaceItem eItem )
	{
		// Keeps each building's health fraction across the stat refresh: 60 of 100 with a new
		// maximum of 150 becomes 90.
		ELevelObj eLevelObj = Marketplace.GetLevelObjType( eItem );
		foreach ( LevelObjModel levelObjModel in Game.World.LevelObjs.List( eLevelObj ) )
		{
			// Get soul hp procent.
			FixedPoint fLevelObjHpProc = levelObjModel.HealthNow /levelObjModel.HealthMax;

			// Refresh the soul HP.
			levelObjModel.Soul.UpdateLevelObj( levelObjModel );

			// Give the model the same procent HP.
			levelObjModel.HealthNow = levelObjModel.HealthMax * fLevelObjHpProc;
		}
	}

	//==============================================================================================================
	public bool ShouldSpawnWarriors( ESide eSide )
	{
		// Neutral and other sides return false.
		switch ( eSide )
		{
			case ESide.Order: return m_bSpawnOrderWarriors; 
			case ESide.Chaos: return m_bSpawnChaosWarriors; 
		}

		return false;
	}

	//===============================================================================
	public void DeselectedIfSelected( LevelObjModel levelObjModel )
	{
		if ( m_battleInput.SelectedModel ==  levelObjModel )
		{
			m_battleInput.SelectedModel = null;

			if ( SelectingEnabled )
			{
				UpdateEntitySelection();
			}
		}
	}

	//===============================================================================
	public void UpdateEntitySelection()
	{
		// With a selection: plays the select sound when it changes, counts an action, places the
		// marker scaled by the model radius, shows or removes the tower range ring, moves the sell
		// button, and moves the camera to a warrior unless it was picked during a drag. Without
		// one, all markers and the sell button are removed.
		if ( m_battleInput != null && m_battleInput.SelectedModel != null )
		{
			LevelObjModel selectedLevelObj = m_battleInput.SelectedModel as LevelObjModel;
			LevelObjSoul selectedLevelObjSoul = ( selectedLevelObj != null ) ? selectedLevelObj.Soul : null;

			if ( m_battleInput.SelectedModel != m_lastSelectedEntity )
			{
				m_lastSelectedEntity = m_battleInput.SelectedModel;
				Game.SoundPlayer.PlayOneShot( m_sndSelected );
			}
			BattleStatistics.Actions++;

			// Update selection sprite.
			if ( m_selectedEntityMarker == null )
			{
				m_selectedEntityMarker = Game.World.Models.Create( m_prfbSelectedEntity );
			}

			m_selectedEntityMarker.Position = new FixedVector3( m_battleInput.SelectedModel.Position.x, m_battleInput.SelectedModel.Position.y, Global.Consts.Battle.OtherObjects.BuildingSelectMarker.PosZ );
			m_selectedEntityMarker.Scale = m_battleInput.SelectedModel.Radius * Global.Consts.Battle.OtherObjects.BuildingSelectMarker.Scale;

			// Update tower range graphic.
			FixedPoint fAttackRange = ( selectedLevelObjSoul != null ) ? m_itemManager.GetBuildingFiringRange( selectedLevelObjSoul.Model.LevelObj ) : 0;

			// Increase range if casted explosives spell over building.
			if ( selectedLevelObjSoul != null && selectedLevelObjSoul.Enchantment == EEnchantment.Explosives ) {
				// Explosives enlarge the ring by the enchantment's radius multiplier.
				fAttackRange *= Game.SharedState.ItemManager.GetEnchantmentEffect( EEnchantment.Explosives, Global.Consts.Battle.Enchantments.Effect.ExplosivesRadiusMult );
			}

			// A selection with range 0 drops any ring left from the previous selection.
			if ( fAttackRange == 0 && m_selectedTowerRange != null )
			{
				Game.World.Models.Destroy( m_selectedTowerRange );
				m_selectedTowerRange = null;
			}
			else if ( fAttackRange > 0 )
			{
				if ( m_selectedTowerRange == null )
				{
					m_selectedTowerRange = Game.World.Models.Create( m_prfbSelectedTowerRange );
				}

				m_selectedTowerRange.Position = new FixedVector3( m_battleInput.SelectedModel.Position.x, m_battleInput.SelectedModel.Position.y, Global.Consts.Battle.OtherObjects.TowerRangeMarker.PosZ );
				m_selectedTowerRange.Scale = fAttackRange * Global.Consts.Battle.OtherObjects.TowerRangeMarker.Scale;
			}

			// Update selected level object's sell button
			if ( m_levelObjSoulWithSellBtn != selectedLevelObjSoul )
			{
				// The sell button moves only when the selected soul changes; it is shown for the
				// player's own Normal-state buildings other than main buildings, empty places and
				// props.
				if ( m_levelObjSoulWithSellBtn != null )
				{
					if ( m_levelObjSoulWithSellBtn.GUI != null )
					{
						m_levelObjSoulWithSellBtn.GUI.SellButton.Hide();
					}
					m_levelObjSoulWithSellBtn = null;
				}

				if ( selectedLevelObjSoul != null && selectedLevelObjSoul.LevelObjState == ELevelObjState.Normal && selectedLevelObjSoul.GUI != null )
				{
					ESide eSelectedSide = m_battleInput.SelectedModel.Side;
					ELevelObj eSelectedBuildingType = selectedLevelObj != null ? selectedLevelObj.LevelObj : ELevelObj.Unknown;
					bool bCanShowButton = IsSellButtonVisible();

					if ( eSelectedSide == Game.SharedState.Side
						&& eSelectedBuildingType != ELevelObj.Castle
						&& eSelectedBuildingType != ELevelObj.MainCamp
						&& eSelectedBuildingType != ELevelObj.BuildingPlace
						&& eSelectedBuildingType != ELevelObj.Prop
						&& bCanShowButton
						&& !selectedLevelObjSoul.GUI.SellButton.IsVisible() )
					{
						m_levelObjSoulWithSellBtn = selectedLevelObjSoul;
						selectedLevelObjSoul.GUI.SellButton.Show( m_relatedButtons );
					}
				}
			}

			WarriorModel selectedLevelObjAsWarrior = m_battleInput.SelectedModel as WarriorModel;
			EWarrior eSelectedWarrior = ( selectedLevelObjAsWarrior != null ) ? selectedLevelObjAsWarrior.Warrior : EWarrior.Unknown;

			if ( eSelectedWarrior != EWarrior.Unknown && m_battleInput.StylusDownReason != BattleInput.EStylusDownReason.Drag && m_battleInput.StylusDownReason != BattleInput.EStylusDownReason.DragOrSelect )
			{
				m_cameraSoul.MoveToLookAtEntity( m_battleInput.SelectedModel );
			}
		}
		else
		{
			m_lastSelectedEntity = null;

			// Hide all visual gameplay cues.
			if ( m_selectedEntityMarker != null )
			{
				Game.World.Models.Destroy( m_selectedEntityMarker );
				m_selectedEntityMarker = null;
			}

			if ( m_selectedTowerRange != null )
			{
				Game.World.Models.Destroy( m_selectedTowerRange );
				m_selectedTowerRange = null;
			}

			if ( m_levelObjSoulWithSellBtn != null )
			{
				if ( m_levelObjSoulWithSellBtn.GUI != null )
				{
					m_levelObjSoulWithSellBtn.GUI.SellButton.Hide();
				}

				m_levelObjSoulWithSellBtn = null;
			}
		}
	}

	//===============================================================================
	public void TryToSellSelectedBuilding()
	{
		LevelObjModel selectedLevelObj =  m_battleInput.SelectedModel as LevelObjModel;

		if ( CanSellBuilding( selectedLevelObj ) )
		{
			SellBuilding( selectedLevelObj );
			Game.SharedState.Achievements.Find( EOrderAchievementType.Broker ).Progress++;
		}
	}

	//===============================================================================
	public void SellBuilding( LevelObjModel building )
	{
		// Refund = max(1, round(cost × level × SellMult × health fraction)) in the side's food:
		// cost 100, level 2, SellMult 0.5 and 75% health give 75. The building then collapses at
		// zero health and every reference to it is cleared.
		if ( m_bCheckIfSold )
		{
			m_bSoldBuilding = true;
		}

		FixedPoint fCost = ( FixedPoint ) Game.SharedState.ItemManager.GetBuildingCost( building.LevelObj );
		FixedPoint fSellProc = building.HealthNow / building.HealthMax;
		int nSellValue = Math.Max( 1, MathFixed.RoundToInt( fCost * building.Soul.Level * Global.Consts.Battle.LevelObjs.SellMult * fSellProc ) );
		EBattleResource eResource = ( ( building.Side == ESide.Order ) ? EBattleResource.OrderFood : EBattleResource.ChaosFood );

		m_gameResourcesCurrent.IncrementTowardsMax( eResource, nSellValue );

		if ( Game.SharedState.Side == building.Side )
		{
			FlyingResourcesText flyingResourcesText = Game.World.FlyingResourcesTexts.Create();
			FixedVector3 popUpTextPos = building.Position + new FixedVector3(0,0,building.Height);
			flyingResourcesText.Setup( popUpTextPos, eResource, Mathf.FloorToInt( nSellValue ) );
		}

		building.Soul.HideGUI();
		building.Soul.Collapse();
		building.HealthNow = 0;
		MakeSureNoOneTargetsLevelObj( building );
	}

	//===============================================================================
	protected FixedPoint LessInMiddle( FixedPoint fValue )
	{
		// Pushes values away from 0.5: v becomes 0.5 ± (|2(v − 0.5)|^0.3)/2, so 0.75 maps to about
		// 0.91 and 0.25 to about 0.09, while 0, 0.5 and 1 stay put.
		FixedPoint sign = ( fValue < 0.5f ) ? -1 : 1;
		fValue = MathFixed.Pow( MathFixed.Abs( fValue - 0.5f ) * 2, 0.3f ) / 2 * sign + 0.5f;
		return fValue;
	}

	//===============================================================================
	public FixedPoint GetCombatEffectiveness( ESide eSide, bool bSummoned )
	{
		// Summoned warriors always get 0.5. Order rises from Low to High across the morning, peaks
		// at 1 mid-noon, falls to Low across the evening and dips to 0 mid-night; Chaos mirrors
		// this and peaks at night. Values meet at each day-time boundary, so there are no jumps.
		FixedPoint fEffectiveness = 0;
			
		if ( bSummoned ) {
			return 0.5f;
		}

		if ( eSide == ESide.Order )
		{
			switch ( m_battleTime.CurrentDayTime )
			{
				case EDayTime.Morning:
					fEffectiveness = MathFixed.Lerp( Global.Consts.Battle.Time.CombatEffectivenessLow, Global.Consts.Battle.Time.CombatEffectivenessHigh, m_battleTime.DayTimePhase.Value );
					break;

				case EDayTime.Noon:
					fEffectiveness = MathFixed.Lerp( Global.Consts.Battle.Time.CombatEffectivenessHigh, 1f, GetStrongerMiddleEffect( m_battleTime.DayTimePhase.Value ) );
					break;

				case EDayTime.Evening:
					fEffectiveness = MathFixed.Lerp( Global.Consts.Battle.Time.CombatEffectivenessHigh, Global.Consts.Battle.Time.CombatEffectivenessLow, m_battleTime.DayTimePhase.Value );
					break;

				case EDayTime.Night:
					fEffectiveness = MathFixed.Lerp( Global.Consts.Battle.Time.CombatEffectivenessLow, 0f, GetStrongerMiddleEffect( m_battleTime.DayTimePhase.Value ) ); ;
					break;
			}
		}
		else
		{
			switch ( m_battleTime.CurrentDayTime )
			{
				case EDayTime.Morning:
					fEffectiveness = MathFixed.Lerp( Global.Consts.Battle.Time.CombatEffectivenessHigh, Global.Consts.Battle.Time.CombatEffectivenessLow, m_battleTime.DayTimePhase.Value );
					break;

				case EDayTime.Noon:
					fEffectiveness = MathFixed.Lerp( Global.Consts.Battle.Time.CombatEffectivenessLow, 0f, GetStrongerMiddleEffect( m_battleTime.DayTimePhase.Value ) );
					break;

				case EDayTime.Evening:
					fEffectiveness = MathFixed.Lerp( Global.Consts.Battle.Time.CombatEffectivenessLow, Global.Consts.Battle.Time.CombatEffectivenessHigh, m_battleTime.DayTimePhase.Value );
					break;

				case EDayTime.Night:
					fEffectiveness = MathFixed.Lerp( Global.Consts.Battle.Time.CombatEffectivenessHigh, 1f, GetStrongerMiddleEffect( m_battleTime.DayTimePhase.Value ) );
					break;
			}
		}

		return fEffectiveness;
	}

	//===============================================================================
	public FixedPoint GetDifficultyMult( ESide eSide )
	{
		// The player's side gets 1 − difficulty and the opponent gets difficulty itself:
		// difficulty 0.7 gives 0.3 and 0.7. Multiplayer always returns 1.
		if ( Multiplayer ) {
			return 1;
		}

		FixedPoint fDifficultyMult = ( Game.SharedState.Side == eSide ) ? ( 1f - Game.SharedState.Difficulty ) : Game.SharedState.Difficulty;
		return fDifficultyMult;
	}

	//===============================================================================
	public FixedPoint GetHitStrength( ESide eSide )
	{
		FixedPoint fDifficultyMult = GetDifficultyMult( eSide );
		FixedPoint fArg = fDifficultyMult;
		// Lerps DamageMin to DamageMax by that multiplier; in multiplayer both sides get
		// DamageMax.
		FixedPoint fResult = MathFixed.Lerp( Global.Consts.Battle.Difficulty.DamageMin, Global.Consts.Battle.Difficulty.DamageMax, fArg ); 
		return fResult;
	}

	//===============================================================================
	public FixedPoint GetWarriorRetreatHealth( ESide eSide )
	{
		// Zero while the side is attacking; otherwise the side's retreat phase value, which
		// UpdateSpawningFlag sets to MAX when attacking ends.
		bool bPreservingWarriors = ( eSide == ESide.Order ) ? m_bSpawnOrderWarriors : m_bSpawnChaosWarriors;

		if ( bPreservingWarriors )
		{
			return 0;
		}

		return ( eSide == ESide.Order ) ? m_orderRetreatPhase.Value : m_chaosRetreatPhase.Value;
	}

	//===============================================================================
	protected FixedPoint GetStrongerMiddleEffect( FixedPoint fValue )
	{
		// 1 − |2(v − 0.5)|^2.5: 0 at the edges, 1 at 0.5 and about 0.82 at 0.25, so the peak is
		// broad.
		fValue = 1 - MathFixed.Pow( MathFixed.Abs( ( fValue - 0.5f ) * 2 ), 2.5f );
		return fValue;
	}

	//===============================================================================
	protected bool IsSellButtonVisible()
	{
		return true;
	}

	//===============================================================================
	public bool CanSellBuilding( LevelObjModel levelObjModel )
	{
		// Rejects null, destroyed, unlevelled or main buildings, soul-less objects and anything
		// not in Normal state.
		if ( levelObjModel == null )
		{
			return false;
		}

		// Can't sell buildings that were blown up.
		if ( levelObjModel.HealthNow == 0 || levelObjModel.HealthMax == 0 )
		{
			return false;
		}

		// Can't sell buildings without levels.
		ELevelObj eBuildingToSell = levelObjModel.LevelObj;

		if ( eBuildingToSell == ELevelObj.BuildingPlace || eBuildingToSell == ELevelObj.Castle || eBuildingToSell == ELevelObj.MainCamp || eBuildingToSell == ELevelObj.Unknown )
		{
			return false;
		}

		LevelObjSoul levelObjSoul = levelObjModel.Soul;

		if ( levelObjSoul == null )
		{
			return false;
		}

		if ( levelObjSoul.LevelObjState != ELevelObjState.Normal )
		{
			return false;
		}

		// Buildings with warriors waiting or spawning inside cannot be sold.
		bool bWarriorTrainedInHere = ( levelObjSoul.AllWarriorsSpawning.List.Count + levelObjSoul.AllWarriorsWaiting.List.Count > 0 );

		if ( bWarriorTrainedInHere )
		{
			return false;
		}

		return true;
	}

	//===============================================================================
	protected void InitAllLevelObjs()
	{
		// Creates a level object model for each scene object tagged LevelObj and then destroys
		// that scene object. Objects are first sorted by a hash of their ground position, so
		// creation order depends on positions rather than on the order FindGameObjectsWithTag
		// returns.
		List<GameObject> objParentList = new List<GameObject>();

		foreach ( GameObject objParent in GameObject.FindGameObjectsWithTag("LevelObj") )
		{
			objParentList.Add( objParent );
		}

		objParentList.Sort( ( GameObject objA, GameObject objB ) =>
		{
			Vector3 vecA = new Vector3(objA.transform.position.x, objA.transform.position.z, 0 );
			Vector3 vecB = new Vector3(objB.transform.position.x, objB.transform.position.z, 0 );

			int nHashA = Global.Math.GetPositionXYHashCode( vecA );
			int nHashB = Global.Math.GetPositionXYHashCode( vecB );
			int nOrder = nHashA.CompareTo( nHashB );

			return nOrder;
		} );

		foreach ( GameObject objParent in objParentList )
		{
			LevelObjData levelObjData = objParent.GetComponent<LevelObjData>();

			if ( levelObjData == null )
			{
			}

			// The Y-up scene position becomes the game's ground plane: x and z become the ground
			// coordinates and y the height, and the Y euler angle becomes the rotation.
			Vector3 pos = new Vector3( objParent.transform.position.x, objParent.transform.position.z, objParent.transform.position.y );
			FixedPoint fRot = objParent.transform.rotation.eulerAngles.y;
			LevelObjModel levelObjModel = m_god.CreateLevelObj( objParent.gameObject, levelObjData.m_level, pos, fRot );
			// The scene's health value scales the created health, rounded and floored at 0:
			// created health 400 with factor 0.5 starts at 200.
			levelObjModel.HealthNow = Math.Max( 0, MathFixed.RoundToInt( levelObjModel.HealthNow * levelObjData.m_health ) );

			if ( levelObjModel.LevelObj != ELevelObj.BuildingPlace )
			{
				levelObjModel.Soul.ShowGUI();
			}

			if ( levelObjModel.Side == ESide.Chaos ) {
				// Chaos buildings get a random facing from UnityEngine.Random.
				levelObjModel.Rotation = UnityEngine.Random.Range( 0f, 360f );
			}

			// Hide build effect.
			levelObjModel.Soul.ResourceProductionPhase.Value = 0;

			UnityEngine.GameObject.Destroy( objParent );
		}

		// The tier list is seeded from the castle and main camp levels, so both must exist.
		// Dictionary.Add throws on a repeated key, so this may run once per battle: SetupWorld
		// runs it in single player and LateInitEverythingForMultiplayer in multiplayer.
		LevelObjModel tempObj = Game.World.LevelObjs.FindFirstLevelObj( ELevelObj.Castle );
		m_nTierList.Add( ESide.Order, tempObj.Soul.Level );
		tempObj = Game.World.LevelObjs.FindFirstLevelObj( ELevelObj.MainCamp );
		m_nTierList.Add( ESide.Chaos, tempObj.Soul.Level );

		if ( !m_bMultiplayer ) {
			Game.World.LevelObjs.RecalculateAllAITowerValues();
		}
	}

	//===============================================================================
	public void LateInitEverythingForMultiplayer( string strShopData )
	{
		// Builds the network item manager from the shop data string and links it to the local one,
		// restarts Model.NextUniqueID at 1 and resets NetRandom before creating level objects,
		// then performs the camera, marketplace and dead-soul setup that single player did in
		// SetupWorld.
		if ( Multiplayer )
		{
			// Init network prices.
			Game.SharedState.NetworkItemManager = new ItemDataManager( Game.SharedState.Texts );
			Game.SharedState.NetworkItemManager.SetItemsData( strShopData );
			Game.SharedState.ItemManager.NetworkItemManager = Game.SharedState.NetworkItemManager;

			// Init the new nextuniqueID seed in the models.
			Model.NextUniqueID = 1;
			Global.NetRandom.Reset();

			// Inits the buildings and warriors.
			InitAllLevelObjs();
			MoveCameraToLookAtMainBuilding();
			UpdateMarketplaceBuildingItemsUsageInMap();
			Game.World.DeadWarriorSoulsManager.UpdateMainBuildingLevel( ELevelObj.Castle );
			Game.World.DeadWarriorSoulsManager.UpdateMainBuildingLevel( ELevelObj.MainCamp );
		}
	}

	//===============================================================================
	protected void InitPoolsAndManagers( World world )
	{
		// Pool sizes: one selection marker, tower range and spell range each, and one target
		// marker per possible building of a side; AllocateMax creates them all up front.
		world.LevelObjs = new WorldLevelObjManager( this );
		world.Warriors = new WorldWarriorsManager( this );
		world.Models = new WorldModelManager( world );

		world.Models.InitPool( m_prfbSelectedEntity, 1 );
		world.Models.InitPool( m_prfbSelectedTowerRange, 1 );
		world.Models.InitPool( m_prfbSpellRange, 1 );
		world.Models.InitPool( m_prfbTargetBuilding, Global.Consts.Battle.LevelObjs.MaxCountPerSide );

		world.Models.AllocateMax();

		world.FlyingResourcesTexts = new FlyingResourcesTexts( this, 50, 4 );
		world.FlyingResourcesTexts.AllocateMax();
		world.FlyingResourcesText2Ds = new FlyingResourcesText2Ds( this, 50, 4 );
		world.FlyingResourcesText2Ds.AllocateMax();

		world.SpellGlowManager = new SpellGlowManager( this );
	}

	//===============================================================================
	public void OnGainFaith( FixedPoint fFaith )
	{
		// Faith is rounded to whole points before adding HighPriest progress.
		int nFaith = MathFixed.RoundToInt( fFaith );
		Game.SharedState.Achievements.Find( EOrderAchievementType.HighPriest ).Progress += nFaith;	
	}

	//===============================================================================
	protected void CheckMissionCompletion()
	{
		// Adds the index of each active mission that ended Success or DoableOrWin and was not
		// already completed on this map; AllStarsCollectedForCurrentSide counts these for the
		// current map.
		SharedState state = Game.SharedState;
		int nMapNumber = state.MapNumber;

		MapMissions mapMissions = ( state.Side == ESide.Order ) ? state.OrderMissionLists[ nMapNumber ] : state.ChaosMissionLists[ nMapNumber ];
		int nMissionsCount = MissionStatus.GetActiveMissionsCount();

		for ( int nMission = 0; nMission < nMissionsCount; nMission++ )
		{
			MissionStatus.EStatus eMission = MissionStatus.GetStatus( nMission );

			if ( eMission == MissionStatus.EStatus.Success || eMission == MissionStatus.EStatus.DoableOrWin )
			{
				if ( !mapMissions.AllMissionsList[ nMission ].Completed )
				{
					state.CompletedMissionsList.Add( nMission );
				}
			}
		}
	}

	//===============================================================================
	protected bool AllStarsCollectedForCurrentSide()
	{
		// Counts completed stars over maps 0 to LastMapIndex, treating this battle's newly
		// completed missions on the current map as completed, and compares the total with
		// BattleMap.Count × MaxStars.
		bool bOrder = Game.SharedState.Side == ESide.Order;

		int nStarsGathered = 0;
		int nStarsCount = Global.Consts.Campaign.BattleMap.Count * Global.Consts.Campaign.MaxStars;

		for ( int nMapIndex = 0; nMapIndex <= Global.Consts.Campaign.BattleMap.LastMapIndex; nMapIndex++ )
		{
			MapMissions mapMissions = ( bOrder ) ? Game.SharedState.OrderMissionLists[ nMapIndex ] : Game.SharedState.ChaosMissionLists[ nMapIndex ];
		
			for ( int nMission = 0; nMission < Global.Consts.Campaign.MaxStars; nMission++ )
			{
				if ( mapMissions.AllMissionsList[ nMission ].Completed || (nMapIndex == Game.SharedState.MapNumber && Game.SharedState.CompletedMissionsList.Contains( nMission ) ))
				{
					nStarsGathered++;
				}
			}
		}

		return ( nStarsGathered >= nStarsCount );
	}

	//===============================================================================
	protected bool AllOrderWarriorsMaxLevel()
	{
		// True only when every Order warrior in the field and in the castle's spawning and waiting
		// lists is at LevelCap; with no warriors at all it also returns true.
		LinkedList<WarriorModel> allLeftWarriors = Game.World.Warriors.List( ESide.Order );

		foreach ( WarriorModel warriorModel in allLeftWarriors )
		{
			if ( warriorModel.Soul.Level < Global.Consts.Battle.Warriors.LevelCap )
			{
				return false;
			}
		}

		LevelObjModel levelObjCastle = Game.World.LevelObjs.List( ELevelObj.Castle ).First.Value;

		if ( levelObjCastle != null )
		{
			foreach ( WarriorInBuilding warriorInBuilding in levelObjCastle.Soul.AllWarriorsSpawning.List )
			{
				if ( warriorInBuilding.Level < Global.Consts.Battle.Warriors.LevelCap )
				{
					return false;
				}
			}

			foreach ( WarriorInBuilding warriorInBuilding in levelObjCastle.Soul.AllWarriorsWaiting.List )
			{
				if ( warriorInBuilding.Level < Global.Consts.Battle.Warriors.LevelCap )
				{
					return false;
				}
			}
		}

		return true;
	}

	//===============================================================================
	protected int GetTotalWarriorsCount( EWarrior eWarrior )
	{
		// Field warriors of the type plus those spawning or waiting in the side's main building.
		int nCount = Game.World.Warriors.List(eWarrior).Count;
		ESide eSide = ItemDataManager.GetWarriorSide( eWarrior );
		ELevelObj mainBuilding = ( eSide == ESide.Order ) ? ELevelObj.Castle : ELevelObj.MainCamp;
		LevelObjModel levelObjMain = Game.World.LevelObjs.List( mainBuilding ).First.Value;

		if ( levelObjMain != null )
		{
			nCount += levelObjMain.Soul.AllWarriorsSpawning.GetCount( eWarrior );
			nCount += levelObjMain.Soul.AllWarriorsWaiting.GetCount( eWarrior );
		}

		return nCount;
	}

	//===============================================================================
	protected void CheckEndGameAchievements()
	{
		// Called once from InitEndGame outside tutorials, using final unit counts (field plus main
		// building) and the battle statistics.
		ESide eMySide = Game.SharedState.Side;
		ESide eMyEnemySide = ItemDataManager.GetEnemySide( eMySide );

		// Check if enemy is dead.
		ELevelObj eMyEnemyMainBuilding = ( eMyEnemySide == ESide.Order ) ? ELevelObj.Castle : ELevelObj.MainCamp;
		LevelObjModel levelObjEnemyMain = Game.World.LevelObjs.List( eMyEnemyMainBuilding ).First.Value;
		// A missing or zero-health main building counts as dead.
		bool bEnemyForeverDead = ( ( levelObjEnemyMain == null ) || levelObjEnemyMain.HealthNow <= 0 );

		// Check if you are dead.
		ELevelObj eMyMainBuilding = ( eMySide == ESide.Order ) ? ELevelObj.Castle : ELevelObj.MainCamp;
		LevelObjModel levelObjMyMain = Game.World.LevelObjs.List( eMyMainBuilding ).First.Value;
		bool bYouForeverDead = ( ( levelObjMyMain == null ) || levelObjMyMain.HealthNow <= 0 );

		// Check if enemy was annihilated entirely.
		bool bEnemyAnnihilated = !Game.World.LevelObjs.AnyBuildingsStanding( eMyEnemySide );

		// Check if you won.
		bool bYouWon = ( Game.SharedState.LastGame == ELastGame.Victory );

		// Check unit counts.
		bool bUnitCountNoneOfMercenary = GetTotalWarriorsCount( EWarrior.Mercenary ) == 0;
		bool bUnitCountStrLT4OfMercenary = GetTotalWarriorsCount( EWarrior.Mercenary ) <= 3;
		bool bUnitCountStrLT6OfMercenary = GetTotalWarriorsCount( EWarrior.Mercenary ) <= 5;

		bool bUnitCountNoneOfKnight = GetTotalWarriorsCount( EWarrior.Knight ) == 0;
		bool bUnitCountFewOfKnight = GetTotalWarriorsCount( EWarrior.Knight ) == 2;

		bool bUnitCountNoneOfPaladin = GetTotalWarriorsCount( EWarrior.Paladin ) == 0;
		bool bUnitCountOneOfPaladin = GetTotalWarriorsCount( EWarrior.Paladin ) == 1;

		bool bUnitCountNoneOfGoblin = GetTotalWarriorsCount( EWarrior.Goblin ) == 0;
		bool bUnitCountFewOfGoblin = GetTotalWarriorsCount( EWarrior.Goblin ) == 2;

		bool bUnitCountNoneOfOrc = GetTotalWarriorsCount( EWarrior.Orc ) == 0;

		bool bUnitCountNoneOfMutant = GetTotalWarriorsCount( EWarrior.Mutant ) == 0;
		bool bUnitCountOneOfMutant = GetTotalWarriorsCount( EWarrior.Mutant ) == 1;
		bool bUnitCountAnyOfMutant = GetTotalWarriorsCount( EWarrior.Mutant ) >= 1;

		// Check time spent in battle.
		int nTimeInSecondsPlayed = MathFixed.RoundToInt( Game.SharedState.TotalSecondsPlayed );

		// Check if difficulty is high.
		bool bHighDifficulty = ( Game.SharedState.LastDifficulty == EDifficulty.Unfair || Game.SharedState.LastDifficulty == EDifficulty.Impossible );

		// Tally up endgame results.
		if ( bEnemyAnnihilated )
		{
			// Annihilation awards: Splendid for at most five mercenaries and no knights or
			// paladins, Glory for exactly two goblins and no orcs or mutants.
			if ( bUnitCountStrLT6OfMercenary && bUnitCountNoneOfKnight && bUnitCountNoneOfPaladin )
			{
				Game.SharedState.Achievements.Find( EOrderAchievementType.Splendid ).Progress++;
			}

			if ( bUnitCountFewOfGoblin && bUnitCountNoneOfOrc && bUnitCountNoneOfMutant )
			{
				Game.SharedState.Achievements.Find( EChaosAchievementType.Glory ).Progress++;
			}
		}

		if ( bEnemyForeverDead )
		{
			// Mission Accomplished
			if ( Game.SharedState.MapNumber == Global.Consts.Campaign.BattleMap.LastMapIndex )
			{
				// Winning on the last map steps the campaign achievements; doing it within 10
				// minutes of battle time on Unfair or Impossible adds TooEasy and PieceOfCake.
				Game.SharedState.Achievements.Find( EOrderAchievementType.Victor ).Progress++;
				Game.SharedState.Achievements.Find( EChaosAchievementType.Conqueror ).Progress++;

				FixedPoint fPlayedMinutes = m_battleTime.GetTimeAsSecondsFloat() / 60;

				if ( fPlayedMinutes <= 10 && bHighDifficulty )
				{
					Game.SharedState.Achievements.Find( EOrderAchievementType.TooEasy ).Progress++;
					Game.SharedState.Achievements.Find( EChaosAchievementType.PieceOfCake ).Progress++;
				}	
			}
				
			// Cant touch this!
			if ( m_battleStatistics.TargetingUsed == 0 ) {
				Game.SharedState.Achievements.Find( EChaosAchievementType.TotalChaos ).Progress++;
			}

			// King/Monster
			if ( AllStarsCollectedForCurrentSide() )
			{
				Game.SharedState.Achievements.Find( EOrderAchievementType.YourMajesty ).Progress++;
				Game.SharedState.Achievements.Find( EChaosAchievementType.GloriousOverlord ).Progress++;
			}

			if ( bHighDifficulty )
			{
				// Band of thugs
				if ( bUnitCountStrLT4OfMercenary && bUnitCountNoneOfKnight && bUnitCountNoneOfPaladin )
				{
					Game.SharedState.Achievements.Find( EOrderAchievementType.BandOfThugs ).Progress++;
				}

				// Knightly couple
				if ( bUnitCountNoneOfMercenary && bUnitCountFewOfKnight && bUnitCountNoneOfPaladin )
				{
					Game.SharedState.Achievements.Find( EOrderAchievementType.KnightlyCouple ).Progress++;
				}
			}

			// A hero is you!
			if ( bUnitCountNoneOfMercenary && bUnitCountNoneOfKnight && bUnitCountOneOfPaladin )
			{
				Game.SharedState.Achievements.Find( EOrderAchievementType.Hero ).Progress++;
			}

			// Greenskin childhood
			if ( bUnitCountNoneOfGoblin && bUnitCountNoneOfOrc && bUnitCountOneOfMutant )
			{
				Game.SharedState.Achievements.Find( EChaosAchievementType.Nemesis ).Progress++;
			}

			// None shall pass
			if ( bUnitCountNoneOfOrc && bUnitCountNoneOfMutant )
			{
				Game.SharedState.Achievements.Find( EChaosAchievementType.MightyMinions ).Progress++;
			}
			
			// Eveyone for themselves
			if ( BattleStatistics.PurchasedBuildings == 0 )
			{
				Game.SharedState.Achievements.Find( EChaosAchievementType.Berserk ).Progress++;
			}

			// Too weak
			if ( AllOrderWarriorsMaxLevel() )
			{
				Game.SharedState.Achievements.Find( EOrderAchievementType.RoyalArmy ).Progress++;
			}

			// The day time at the end decides SolarPowered and Everstrong at noon, NightWatch and
			// NightCrawlers at night.
			switch ( m_battleTime.CurrentDayTime )
			{
				case EDayTime.Noon:
					Game.SharedState.Achievements.Find( EOrderAchievementType.SolarPowered ).Progress++;
					Game.SharedState.Achievements.Find( EChaosAchievementType.Everstrong ).Progress++;
					break;

				case EDayTime.Night:
					Game.SharedState.Achievements.Find( EOrderAchievementType.NightWatch ).Progress++;
					Game.SharedState.Achievements.Find( EChaosAchievementType.NightCrawlers ).Progress++;
					break;
			}

			if ( BattleStatistics.LostUnits == 0 )
			{
				Game.SharedState.Achievements.Find( EOrderAchievementType.SafetyFirst ).Progress++;

				// Order vs Chaos
				if ( Game.SharedState.Side == ESide.Order && bUnitCountAnyOfMutant ) {
					Game.SharedState.Achievements.Find( EOrderAchievementType.FlawlessTactics ).Progress++;
				}
			}

			// Less than three minutes|Fast burst
			if ( nTimeInSecondsPlayed <= 180 )
			{
				// Within 180 s of play; Blitz also needs at most five purchased greenskins on
				// Unfair or Impossible.
				Game.SharedState.Achievements.Find( EChaosAchievementType.Trivial ).Progress++;
				Game.SharedState.Achievements.Find( EChaosAchievementType.FastAndFurious ).Progress++;

				int nTotalGreenskins = BattleStatistics.PurchasedGoblins + BattleStatistics.PurchasedOrcs + BattleStatistics.PurchasedMutants;

				if ( nTotalGreenskins <= 5 && bHighDifficulty ) {
					Game.SharedState.Achievements.Find( EChaosAchievementType.Blitz ).Progress++;
				}
			}

			// First-turn deployment
			if ( BattleStatistics.CombatButtonClicks <= 1 )
			{
				Game.SharedState.Achievements.Find( EOrderAchievementType.Avalanche ).Progress++;
				Game.SharedState.Achievements.Find( EOrderAchievementType.Unstoppable ).Progress++;
			}

			if ( BattleStatistics.PlayerWasHeavilyAttacked )
			{
				Game.SharedState.Achievements.Find( EOrderAchievementType.Phoenix ).Progress++;
				Game.SharedState.Achievements.Find( EChaosAchievementType.SecondWind ).Progress++;
			}

			// Immovable Force
			if ( bUnitCountNoneOfMercenary && bUnitCountNoneOfKnight && bUnitCountNoneOfPaladin )
			{
				Game.SharedState.Achievements.Find( EOrderAchievementType.Immortals ).Progress++;
			}

			// Noob
			if ( BattleStatistics.PurchasedGuardTowers == 0 && BattleStatistics.PurchasedCannonTowers == 0 )
			{
				Game.SharedState.Achievements.Find( EOrderAchievementType.OutOfAmmunition ).Progress++;
			}
		}

		// Braveheart steps for every finished battle.
		Game.SharedState.Achievements.Find( EOrderAchievementType.Braveheart ).Progress++;

		// Veteran
		if ( bYouForeverDead || bEnemyForeverDead )
		{
			Game.SharedState.Achievements.Find( EOrderAchievementType.Veteran ).Progress++;
		}

		// Lucky
		if ( !Game.SharedState.Achievements.Find( EOrderAchievementType.Lucky ).IsCompleted() )
		{
			// Lucky and Anihilator are streaks: a victory adds one and anything else resets to 0,
			// until the achievement is completed.
			if ( Game.SharedState.LastGame == ELastGame.Victory ) {
				Game.SharedState.Achievements.Find( EOrderAchievementType.Lucky ).Progress++;
			} else {
				Game.SharedState.Achievements.Find( EOrderAchievementType.Lucky ).Progress = 0;
			}
		}

		// Played time in whole seconds accumulates on both sides' time achievements.
		Game.SharedState.Achievements.Find( EOrderAchievementType.Indoctrinated ).Progress += nTimeInSecondsPlayed;
		Game.SharedState.Achievements.Find( EChaosAchievementType.Possessed ).Progress += nTimeInSecondsPlayed;

		// Master Camper
		if ( bYouWon && nTimeInSecondsPlayed > 1200 ) {
			Game.SharedState.Achievements.Find( EOrderAchievementType.MasterCamper ).Progress++;
		}

		// Wipe out
		if ( !Game.SharedState.Achievements.Find( EChaosAchievementType.Anihilator ).IsCompleted() )
		{
			if ( bYouWon ) {
				Game.SharedState.Achievements.Find( EChaosAchievementType.Anihilator ).Progress++;
			} else {
				Game.SharedState.Achievements.Find( EChaosAchievementType.Anihilator ).Progress = 0;
			}
		}
	}

	//===============================================================================
	public void InitEndGame( FastTexture texEndGameMain, FastTexture texEndGameText, AudioClip sndEndGame )
	{
		// Clears the completed missions list on every call; everything else runs only on the first
		// call, keyed on the end-game texture still being unset.
		Game.SharedState.CompletedMissionsList.Clear();

		if ( m_texEndGameMain == null )
		{
			m_sndEndGame = sndEndGame;
			m_texEndGameMain = texEndGameMain;
			m_texEndGameText = texEndGameText;

			// Shared state and achievements are updated before the state becomes EndGame; mission
			// completion is checked only for campaign victories.
			UpdateSharedStateOnEndGame();

			if ( !IsTutorialEnabled() )
			{
				CheckEndGameAchievements();

				if ( sndEndGame == m_sndFanfareVictory && Game.SharedState.GameType == EGameType.Campaign )
				{
					CheckMissionCompletion();
				}
			}

			m_fTimeToSurvive = 0;

			// A paused game is resumed so music and animations run again, and the state is then
			// forced to EndGame.
			if ( m_eGameState == EGameState.Paused )
			{
				ResumeGame();
			}

			m_eGameState = EGameState.EndGame;

			if ( Game.Stylus.IsDown )
			{
				// Pretend stylus is up so battle input can finish up stylus dragging, like letting go of the scroll panel.
				Game.Stylus.IsDown = false;
				m_battleInput.Update( 0 );
				Game.Stylus.IsDown = true;
			}

			SetDebugTimeMult( 1 );

			if ( m_tutorial != null )
			{
				m_tutorial.CinematicStrips.Visible = false;
				m_tutorial.CinematicStrips.FastFwdEnabled = false;
			}

			// The overlay strength follows the before-fade phase from here on, scaled by a 0.65
			// alpha multiplier and forced visible.
			m_overlay.PhaseBasicOverlayStrength = m_endGameBeforeFadePhase;
			m_overlay.AlphaMult = 0.65f;
			m_overlay.ForceShowBasic = true;
		}
	}

	//===============================================================================
	public void UpdateSharedStateOnEndGame()
	{
		// Multiplayer uses the total length of recorded network commands as play time, single
		// player the battle clock; reaching SignificantBattleDuration sets
		// PlayedSeriouslySinceLastBonus.
		FixedPoint fTimePlayed = m_bMultiplayer ? m_networkManager.GetMovieTotalLengthInSeconds() : m_battleTime.GetTimeAsSecondsFloat();
		Game.SharedState.TotalSecondsPlayed = fTimePlayed;

		if ( fTimePlayed >= Global.Consts.Battle.SignificantBattleDuration )
		{
			Game.SharedState.PlayedSeriouslySinceLastBonus = true;
		}
	}

	//===============================================================================
	public override void RenderParticles(World world)
	{
		// Tails are drawn only when the world has an active camera.
		if ( world.ActiveCamera != null )
		{
			m_projectilesTailRenderer.Render( m_projectilesManager, world.ActiveCamera.Position, Lights.Brightness);
		}

	}

	//===============================================================================
	protected void UpdateMarketplaceAudio()
	{
		// Volume = clamp((|scroll speed| − AutoScrollSpeed) / 4000, 0, 1) × default volume: 2000
		// above the auto speed gives half. It is muted while paused, frozen, dragging a
		// marketplace item, after the end game, or with sound off.
		FixedPoint fAutoScrollSpeed = Global.Consts.UI.Marketplace.AutoScrollSpeed;
		FixedPoint fPitchVelocity = MathFixed.Min( 1, MathFixed.Max( 0, MathFixed.Abs( m_battleInput.MarketplaceAutoScrollSpeed ) - fAutoScrollSpeed ) / 4000 );
		fPitchVelocity *= Game.SharedState.SoundEnabled ? Global.Consts.DefaultSoundVolume : 0;

		m_marketplaceScrollLoop.volume = ( IsGamePaused() || IsGameFrozen() || m_battleInput.StylusDownReason == BattleInput.EStylusDownReason.MarketplaceItem || m_eGameState == EGameState.EndGame ) ? 0 : fPitchVelocity.ToFloat();
	}

	//==============================================================================================================
	public void ShowAchievementMessage( EBattleResource e, int num )
	{
		// Diamonds pop up at x 250 and other resources at 150, both 140 units below the screen
		// height, all scaled by FixNoStretch.
		FixedVector2 pos = ( FixedVector2 ) new FixedVector3( ( ( e == EBattleResource.Diamond ) ? 250 : 150 ) * Stage.FixNoStretch, Stage.ScreenHeight - 140 * Stage.FixNoStretch );
		FlyingResourcesText2D flyingResourcesText2D = Game.World.FlyingResourcesText2Ds.Create();
		flyingResourcesText2D.Setup( pos, e, num );
	}

	//===============================================================================
	public void loadSingleRobotPlayerLevel()
	{
		// Switches to the single-multiplayer mode, records "Gameplay" plus the side name as next
		// stage, saves, and loads the side's story scene for map 20.
		Game.SharedState.GameType = EGameType.SingleMultiplayer;
		Game.SharedState.NextStageName = "Gameplay" + Game.SharedState.Side.ToString();
		Game.WriteSharedState();
		Game.LoadLevel("Story" + Game.SharedState.Side.ToString() + "Map" + 20);
	}

}
