/*
 * Runs as the per-scene controller: it sets up services that outlive scene loads, drives the
 * current stage every frame, and passes app lifecycle events on to the stages. Start creates or
 * reuses the shared-state and audio objects and a static platform wrapper, then builds the server,
 * stage and GUI helpers. On its first frame, Update switches to SharedState.NextStageName and
 * afterwards ticks the stage manager. Pause, resume and back-key events only set flags, and Update
 * handles them on a later frame, skipping the frame right after any stage switch. Pending rewards
 * from offer walls, purchases and server gifts are queued as strings in SharedState and handed out
 * one at a time through GetIngameResourcesIncome and OnIngameResourcesIncomeGiven.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class Game : MonoBehaviour
{
    public IOpenGraph OpenGraph { get; private set; }

    public static AndroidWrappers AndroidWrappers
    {
        get { return ms_androidWrappers; }
    }

    public InAppPurchases InAppPurchases
    {
        get { return m_inAppPurchases; }
    }

    public SharedState SharedState
    {
        get { return m_sharedState; }
        // The setter replaces the reference that every other member of this class reads through
        // m_sharedState.
        set { m_sharedState = value; }
    }

    public GlobalScoreTracker GlobalScoreTracker { get; private set; }

    public PlayersScoreTracker PlayersScoreTracker { get; private set; }

    public SharedStateManager SharedStateManager
    {
        get { return m_sharedStateManager; }
    }

    public StageManager StageManager
    {
        get { return m_stageManager; }
    }

    public World World
    {
        get { return m_world; }
    }
    /// <summary>
    /// Throws away the old World and builds a fresh one whose rectangle, sprite and text managers
    /// each have a capacity of 100 and are filled up front.
    /// </summary>
    public void ResetWorld()
    {
        m_world = new World();

        m_world.Rectangles = new WorldRectangle2DManager(m_world, 100);
        m_world.Rectangles.AllocateMax();

        m_world.Sprites = new WorldSprite2DManager(m_world, 100);
        m_world.Sprites.AllocateMax();

        m_world.Texts = new WorldTextManager(m_world, 100);
        m_world.Texts.AllocateMax();
    }

    public Stylus Stylus
    {
        get { return m_stylus; }
    }

    public MainServerCommunications MainServerCommunications
    {
        get { return m_mainServerCommunications; }
    }

    public ActionServer ActionServer
    {
        get { return m_actionServer; }
    }

    public string LastGameplaySceneName
    {
        get { return m_strFirstSceneName; }
        set { m_strFirstSceneName = value; }
    }

    public GUIRenderer GUIRenderer
    {
        get { return m_GUIRenderer; }
    }

    public AudioSource MusicPlayer
    {
        get { return m_musicPlayer; }
    }

    public AudioSource SoundPlayer
    {
        get { return m_soundPlayer; }
    }

    /// <summary>
    /// The current stage is cleaned up before the asynchronous load starts, so it is not left
    /// running against a scene that is being replaced.
    /// </summary>
    public void LoadLevel(string strName)
    {
        StageManager.CleanupCurrentStage();

        m_LoadingAsync = Application.LoadLevelAsync(strName);
    }

    public void OpenMilaZoFacebookPage()
    {
        Application.OpenURL("https://www.facebook.com/pages/Example-Studio/100000000000000");
    }

    public void OpenMilaZoTwitterPage()
    {
        Application.OpenURL("https://twitter.com/#!/examplestudio");
    }

    public EABTestingGroup GetABTestingGroup()
    {
        return IsInFirstABTestingGroup() ? EABTestingGroup.First : EABTestingGroup.Second;
    }

    /// <summary>
    /// Takes the low bit of the first character of the device ID: 'a' (97) is odd, so that device
    /// is in the first group, and '0' (48) is even, so that device is in the second. An empty ID
    /// falls back to the first group.
    /// </summary>
    public bool IsInFirstABTestingGroup()
    {
        bool bIsInFirst = true;

        string strDeviceID = GetDeviceUniqueID();
        if (strDeviceID.Length > 0)
        {
            bIsInFirst = (strDeviceID[0] & 1) == 1;
        }

        return bIsInFirst;
    }

    public string GetDeviceUniqueID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    protected void LoadSharedState()
    {
        m_sharedStateManager.LoadSharedState();
    }


    public void AndroidFlurryLogEvent(string strEvent)
    {

    }
    
    /// <summary>
    /// Formats the step as a two-digit number, a dot and the name, so step 3 "Intro" becomes
    /// "03.Intro". It reports this to the server and the platform, and marks the tutorial complete
    /// when the step equals 20.
    /// </summary>
    public void LogTutorialStep(int nStep, string strStep)
    {
        string strStepPrefix = string.Format
        (
            "{0:00}.{1}", nStep, strStep
        );
        m_mainServerCommunications.SendTutorialStepMessage(strStepPrefix);
        Wrappers.CallFn_onLogGameEvent("Tutorial " + strStepPrefix);
        const int fixTotalTutorialSteps = 20;
        var bTutorialCompletedNow = nStep == fixTotalTutorialSteps;

        AndroidWrappers.CallFn_onTutorialProgress(nStep, fixTotalTutorialSteps, bTutorialCompletedNow, false);

        // Note: memorize the current step
        m_nLastTutorialStep = nStep;
    }

    /// <summary>
    /// Reports the skip together with the last logged step; the completed flag is true only if that
    /// step was step 20.
    /// </summary>
    public void LogTutorialSkip()
    {
        Wrappers.CallFn_onLogGameEvent("Tutorial skipped");

        const int fixTotalTutorialSteps = 20;
        var bTutorialCompleted = m_nLastTutorialStep == fixTotalTutorialSteps;
        AndroidWrappers.CallFn_onTutorialProgress(m_nLastTutorialStep, fixTotalTutorialSteps, bTutorialCompleted, true);
    }

    public void WriteSharedState()
    {
        m_sharedStateManager.SaveSharedState();
    }

    /// <summary>
    /// Returns null when the "Texts/Texts" asset cannot be loaded, so callers must check the
    /// result.
    /// </summary>
    public static Texts SlowlyBuildAllTexts()
    {
        TextAsset textAsset = Global.Helper.GetTextAsset("Texts/Texts");
        if (textAsset != null)
        {
            return new Texts(textAsset);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The first scene has no "SharedState" object yet, so the scene's "NewSharedState" is renamed,
    /// kept across scene loads and filled from storage. Later scenes find the surviving object and
    /// destroy their own new copy. The stored state is therefore loaded only once per process. In
    /// the first case the scene must contain "NewSharedState", or the rename fails.
    /// </summary>
    protected void FindOrCreateSharedState()
    {
        string strSharedState = "SharedState";
        string strNewSharedState = "NewSharedState";

        m_sharedStateManager = new SharedStateManager(this);
        GameObject sharedStateObject = GameObject.Find(strSharedState);
        GameObject newSharedStateObject = GameObject.Find(strNewSharedState);
        
        if (sharedStateObject == null)
        {
            newSharedStateObject.name = "SharedState";
            m_sharedState = newSharedStateObject.GetComponent<SharedState>();
            DontDestroyOnLoad(newSharedStateObject);
            LoadSharedState();
        }
        else
        {
            m_sharedState = sharedStateObject.GetComponent<SharedState>();
            
            Destroy(newSharedStateObject);
        }
    }

    protected void FindOrCreateFacebook()
    {
        bool bUsingExternalFacebookController = false;
    }


    protected void FindOrCreateTwitter()
    {
        string strTwitterAndroidManager = "TwitterAndroidManager";
        GameObject twitter = GameObject.Find(strTwitterAndroidManager);
        
        if (twitter == null)
        {
            twitter = new GameObject(strTwitterAndroidManager);
        }
    }

    /// <summary>
    /// Uses the same reuse-or-create pattern for the music and sound sources, so they survive scene
    /// loads. Volumes come from SharedState, which must already be set; a disabled channel gets
    /// volume 0.
    /// </summary>
    protected void FindOrCreateAudioPlayers()
    {
        string strMusicSource = "MusicSource";
        string strSoundSource = "SoundSource";

        GameObject musicSourceObject = GameObject.Find(strMusicSource);
        
        if (musicSourceObject == null)
        {
            musicSourceObject = new GameObject(strMusicSource);
            m_musicPlayer = musicSourceObject.AddComponent(typeof(AudioSource)) as AudioSource;
            DontDestroyOnLoad(musicSourceObject);
        }
        else
        {
            m_musicPlayer = musicSourceObject.GetComponent<AudioSource>();
        }
        m_musicPlayer.loop = true;
        m_musicPlayer.volume = SharedState.MusicEnabled ? Global.Consts.DefaultMusicVolume.ToFloat() : 0.0f;

        GameObject soundSourceObject = GameObject.Find(strSoundSource);
        
        if (soundSourceObject == null)
        {
            soundSourceObject = new GameObject(strSoundSource);
            m_soundPlayer = soundSourceObject.AddComponent(typeof(AudioSource)) as AudioSource;
            DontDestroyOnLoad(soundSourceObject);
        }
        else
        {
            m_soundPlayer = soundSourceObject.GetComponent<AudioSource>();
        }
        m_soundPlayer.volume = SharedState.SoundEnabled ? Global.Consts.DefaultSoundVolume.ToFloat() : 0.0f;
    }

    /// <summary>
    /// Appends an entry of the form letter:count, using "|" between entries, so gold 150 and then
    /// diamonds 5 give "G:150|D:5". GetIngameResourcesIncome reads the entries back in that order.
    /// </summary>
    public void AddPendingCurrencyNotification(char firstCurrencyLetter, int nItemsCountTotal)
    {
        string strPurchaseNotification = firstCurrencyLetter + ":" + nItemsCountTotal.ToString();
        if (SharedState.PendingPurchaseNotifications.Length > 0)
        {
            SharedState.PendingPurchaseNotifications += "|";
        }
        SharedState.PendingPurchaseNotifications += strPurchaseNotification;
    }

    protected void FindOrCreateInAppPurchases()
    {
    }

    /// <summary>
    /// A lazy static singleton: onGameStart is sent only when the wrapper is first created, not
    /// again when later scenes call this.
    /// </summary>
    public static void FindOrCreateAndroidWrappers()
    {
        if (ms_androidWrappers == null)
        {
            ms_androidWrappers = new AndroidWrappers();
            ms_androidWrappers.CallFn_onGameStart();
        }
    }

    /// <summary>
    /// Returns the longest remaining recharge among available spell or enchantment items, or -1
    /// when no notification should be scheduled. For each item, the seconds elapsed since its last
    /// use are subtracted from its TimeTillFree value and the result is rounded up. Items already
    /// recharged give a negative or zero value, so they never raise the maximum above 0.
    /// </summary>
    protected int GetSecondsTillSpellsRecharge()
    {
        // Note: find the longest time till one of the equipped spells/enchantments recharges
        int nSecondsTillLastSpellRecharge = 0;
        int nEquippedOrderSpellsCount = 0;
        int nEquippedChaosSpellsCount = 0;
        foreach (EMarketplaceItem eItem in Enum.GetValues(typeof(EMarketplaceItem)))
        {
            EMarketplaceItemType eItemType = global::Marketplace.GetMarketplaceItemType(eItem);
            if ((eItemType == EMarketplaceItemType.Enchantment) || (eItemType == EMarketplaceItemType.Spell))
            {
                ItemData item_data = m_sharedState.ItemManager.GetItemData(eItem);
                SpellItemData spell_data = item_data as SpellItemData;
                // Only available items that really are SpellItemData are counted and timed; others
                // are ignored.
                if((item_data.Available != false) && (spell_data != null))
                {
                    ESide eItemSide = global::Marketplace.GetMarketplaceItemSide(eItem);
                    if (eItemSide == ESide.Order)
                    {
                        nEquippedOrderSpellsCount++;
                    }
                    if (eItemSide == ESide.Chaos)
                    {
                        nEquippedChaosSpellsCount++;
                    }
                    TimeSpan SpellCooldown = DateTime.Now - spell_data.LastUseDateTime;
                    FixedPoint fApplicationPauseTimeInSeconds = (FixedPoint)SpellCooldown.TotalSeconds;
                    int nSpellTechnicalTimeTillFreeInMinutes = spell_data.TimeTillFree;
                    int nSpellTimeTillFreeOnThatDayInSeconds = MathFixed.CeilToInt((FixedPoint)nSpellTechnicalTimeTillFreeInMinutes - fApplicationPauseTimeInSeconds);
                    nSecondsTillLastSpellRecharge = Mathf.Max(nSecondsTillLastSpellRecharge, nSpellTimeTillFreeOnThatDayInSeconds);
                }
            }
        }
        // -1 is returned unless at least one side has two or more counted items.
        if ((nEquippedOrderSpellsCount < 2) && (nEquippedChaosSpellsCount < 2))
        {
            // Note: one or zero spells cannot disbalance the game
            return -1;
        }
        if (nSecondsTillLastSpellRecharge == 0)
        {
            // Note: do not notificate if all spells are ready
            return -1;
        }

        // Note: if nSecondsTillLastSpellRecharge is too small reasign it
        nSecondsTillLastSpellRecharge = Mathf.Max(nSecondsTillLastSpellRecharge, 3600);
        return nSecondsTillLastSpellRecharge;
    }


    /// <summary>
    /// Acts only on the change from focused to unfocused; repeated focus losses do nothing. The
    /// flag is static and starts false, so a focus loss before any focus gain is ignored. Nothing
    /// happens until the platform wrapper exists.
    /// </summary>
    protected void OnApplicationFocus(bool bGotFocus)
    {
        if (ms_androidWrappers != null)
        {
            if ((bGotFocus == false) && (ms_bApplicationHadFocus == true))
            {
                if (m_sharedState.NotificationsEnabled)
                {
                    // A result of -1 from GetSecondsTillSpellsRecharge is passed on unchanged.
                    Wrappers.CallFn_onShowNotification(this, GetSecondsTillSpellsRecharge());
                }
                Wrappers.CallFn_onSessionStop();
            }
            ms_bApplicationHadFocus = bGotFocus;
        }
    }

    protected void DebugLogMonoVersion()
    {
        Type type = Type.GetType("Mono.Runtime");
        if (type != null)
        {
            MethodInfo method = type.GetMethod("GetDisplayName", BindingFlags.NonPublic | BindingFlags.Static);
            if (method != null)
            {
            }
        }
    }

    /// <summary>
    /// Only completed achievements add to the totals. Any currency other than Diamonds is added to
    /// gold.
    /// </summary>
    protected void CollectAchievementRewards(Achievement achievement, ref int rnDiamonds, ref int rnGold)
    {
        if (achievement.IsCompleted())
        {
            Achievement.Reward reward = achievement.GetReward();
            if (reward.Currency == ECurrency.Diamonds)
            {
                rnDiamonds = rnDiamonds + reward.Amount;
            }
            else
            {
                rnGold = rnGold + reward.Amount;
            }
        }
    }

    /// <summary>
    /// Runs once: it pays out every completed Order and Chaos achievement, skipping the Unknown
    /// entries, and then clears the flag that gates it.
    /// </summary>
    protected void RewardForPreviousAchievements()
    {
        if (!m_sharedState.RewardForPreviousAchievements)
        {
            return;
        }

        int nGold = 0;
        int nDiamonds = 0;

        foreach (object value in Enum.GetValues(typeof(EOrderAchievementType)))
        {
            EOrderAchievementType eOrderAchievement = (EOrderAchievementType)value;
            if (eOrderAchievement == EOrderAchievementType.Unknown)
            {
                continue;
            }

            Achievement achievement = m_sharedState.Achievements.Find(eOrderAchievement);
            if (achievement != null)
            {
                CollectAchievementRewards(achievement, ref nDiamonds, ref nGold);
            }
        }

        foreach (object value in Enum.GetValues(typeof(EChaosAchievementType)))
        {
            EChaosAchievementType eChaosAchievement = (EChaosAchievementType)value;
            if (eChaosAchievement == EChaosAchievementType.Unknown)
            {
                continue;
            }

            Achievement achievement = m_sharedState.Achievements.Find(eChaosAchievement);
            if (achievement != null)
            {
                CollectAchievementRewards(achievement, ref nDiamonds, ref nGold);
            }
        }

        if (nGold > 0)
        {
            // Each currency becomes one pending notification holding the summed amount, and is
            // also reported as a transaction.
            AddPendingCurrencyNotification('G', nGold);
            MainServerCommunications.SendIngameTransactionMessage("Game", "Unlock", "Achievement", "For old unlocks", nGold, "Gold");
        }
        if (nDiamonds > 0)
        {
            AddPendingCurrencyNotification('D', nDiamonds);
            MainServerCommunications.SendIngameTransactionMessage("Game", "Unlock", "Achievement", "For old unlocks", nDiamonds, "Diamonds");
        }

        m_sharedState.RewardForPreviousAchievements = false;
    }

    /// <summary>
    /// Set again on each stage switch, so Update skips one frame of pause, resume and stage
    /// processing after the switch.
    /// </summary>
    protected bool m_bIgnoreFirstUpdate = true;

    protected Stylus m_stylus = new Stylus();
    protected GUIRenderer m_GUIRenderer = new GUIRenderer();

    protected static AndroidWrappers ms_androidWrappers;
    protected InAppPurchases m_inAppPurchases;
    private SharedState m_sharedState;
    protected SharedStateManager m_sharedStateManager;
    protected StageManager m_stageManager;
    protected World m_world;
    protected MainServerCommunications m_mainServerCommunications;
    protected ActionServer m_actionServer;
    
    protected AudioSource m_musicPlayer;
    protected AudioSource m_soundPlayer;

    protected IngameResourcesIncome m_ingameResourcesIncome;

    /// <summary>
    /// Starts at 0, so a skip before any logged step reports step 0.
    /// </summary>
    protected int m_nLastTutorialStep;

    protected bool m_bBackKeyPressed;
    /// <summary>
    /// True at start, so the first Update loads the stage named in SharedState.NextStageName.
    /// </summary>
    protected bool m_bSwitchToNextState = true;
    private AsyncOperation m_LoadingAsync;
    /// <summary>
    /// Static, so the last known focus survives across the Game instances of different scenes.
    /// </summary>
    protected static bool ms_bApplicationHadFocus;
    protected bool m_bAndroidPause;
    /// <summary>
    /// The pause and resume flags record platform events; Update runs the real handlers on its next
    /// processed frame.
    /// </summary>
    protected bool m_bCallOnPauseLater;
    protected bool m_bCallOnResumeLater;

    /// <summary>
    /// Throttles how often GetIngameResourcesIncome polls its sources.
    /// </summary>
    protected Phase m_phaseIngameResourcesIncomeCheck = new Phase();
    protected bool m_bDebugAllowUpdate = true;

    /// <summary>
    /// Static backing field for LastGameplaySceneName, so the value persists across scene loads.
    /// </summary>
    protected static string m_strFirstSceneName = string.Empty;
    /// <summary>
    /// Shared by OnApplicationQuit and QuitAfterOneSecond, so the quit sequence runs only once per
    /// process.
    /// </summary>
    protected static bool ms_bCanQuit = true;

    /// <summary>
    /// The order matters: shared state must exist before the audio players read its sound flags,
    /// and the stage manager is created before the yield. This means it is ready by the time Update
    /// first runs.
    /// </summary>
    private IEnumerator Start()
    {
        // Resets any speed-up left over from earlier, but leaves slow-motion values below 1
        // untouched.
        if (Time.timeScale > 1.0f)
        {
            Time.timeScale = 1.0f;
        }

        int nSeed = (int)Global.Math.GetUnixTimestamp();
        UnityEngine.Random.seed = nSeed;

        Stage.UpdateFixVariables();

        FindOrCreateSharedState();
        Game.FindOrCreateAndroidWrappers();

        FindOrCreateAudioPlayers();

        SetQualityLevel();

        m_mainServerCommunications = new MainServerCommunications(this);
        m_actionServer = new ActionServer(this);

        // Intro scenes skip purchases, social setup, remote notifications, achievement syncing and
        // the old-achievement payout.
        if (!Application.loadedLevelName.StartsWith("Intro", StringComparison.Ordinal))
        {
            FindOrCreateInAppPurchases();
            FindOrCreateFacebook();
            FindOrCreateTwitter();

            Wrappers.CallFn_RegisterForRemoteNotifications();

            SharedState.Achievements.UpdateGameCenter(ESide.Order, true);
            SharedState.Achievements.UpdateGameCenter(ESide.Chaos, true);

            RewardForPreviousAchievements();
        }

        if (SharedState.NextStageName.StartsWith("Gameplay"))
        {
            LastGameplaySceneName = Application.loadedLevelName;
        }

        m_GUIRenderer.Start();
        m_stageManager = new StageManager(this);
        yield return null;
    }
    

    protected void SetQualityLevel()
    {
    }

    /// <summary>
    /// If no object has that name, the stage is not switched, but the next Update is still skipped.
    /// </summary>
    public void FindAndSwitchToStage(string strStageName)
    {
        GameObject stageObject = GameObject.Find(strStageName);
        if (stageObject != null)
        {
            Stage stage = stageObject.GetComponent<Stage>();
            StageManager.SwitchToStage(stage);
        }

        m_bIgnoreFirstUpdate = true;
    }

    /// <summary>
    /// Saves progress and shows the recharge notification, then waits one second of scaled game
    /// time before quitting the application.
    /// </summary>
    protected IEnumerator QuitAfterOneSecondCoroutine()
    {
        m_mainServerCommunications.SendProgressUpdate();
        WriteSharedState();
        MainServerCommunications.StopSending();

        if (m_sharedState.NotificationsEnabled)
        {
            Wrappers.CallFn_onShowNotification(this, GetSecondsTillSpellsRecharge());
        }
        Wrappers.CallFn_onSessionStop();
        Wrappers.CallFn_onGameQuit();

        yield return new WaitForSeconds(1.0f);
        Debug.LogError("tuichu !!!!!");
        Application.Quit();
    }

    public void OnApplicationQuit()
    {
        if (ms_bCanQuit)
        {
            // Reuses the focus-loss path for the notification and session stop; that path does
            // nothing unless the app had focus.
            OnApplicationFocus(false);
            ms_androidWrappers.CallFn_onGameQuit();
            ms_bCanQuit = false;
        }
    }

    public void QuitAfterOneSecond()
    {
        if (ms_bCanQuit)
        {
            StartCoroutine(QuitAfterOneSecondCoroutine());
            ms_bCanQuit = false;
        }
    }

    /// <summary>
    /// On pause, the pause time is recorded and progress is saved at once; stage handling is left
    /// to OnActualPause. On resume, a resume is queued only if a pause was recorded first.
    /// </summary>
    public void OnApplicationPause(bool bPause)
    {
        if (bPause)
        {
            SharedState.TimeOnPause = DateTime.Now;

            m_bAndroidPause = true;
            m_bCallOnPauseLater = true;

            m_mainServerCommunications.SendProgressUpdate();
            WriteSharedState();
        }
        else
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            if (m_bAndroidPause)
            {
                m_bAndroidPause = false;
                m_bCallOnResumeLater = true;
            }
        }
    }

    /// <summary>
    /// A battle is paused unless its pause menu is already visible. An end-game stage pays out all
    /// its rewards right away.
    /// </summary>
    protected void OnActualPause()
    {
        if (m_stageManager.StageCurrent is Battle)
        {
            Battle battle = m_stageManager.StageCurrent as Battle;
            if (battle.IsPausedMenuVisible() == false)
            {
                battle.ForcePauseGameNow();
            }
        }
        else if (m_stageManager.StageCurrent is EndGame)
        {
            EndGame endgame = m_stageManager.StageCurrent as EndGame;
            endgame.ForceGiveAllRewardsRightNow();
        }
    }

    /// <summary>
    /// If the pause lasted longer than the CheckForRewardsAndUpdatesCooldown setting, a reward and
    /// update check is requested. TimeOnPause is then reset to now, so the next measurement starts
    /// from this resume.
    /// </summary>
    protected void OnActualResume()
    {
        FixedPoint fApplicationPauseTimeInSeconds = (FixedPoint)(DateTime.Now - SharedState.TimeOnPause).TotalSeconds;
        if (fApplicationPauseTimeInSeconds > (FixedPoint)Global.Consts.CheckForRewardsAndUpdatesCooldown)
        {
            SharedState.CheckForRewardsAndUpdates = true;
        }
        SharedState.TimeOnPause = DateTime.Now;

        if (m_stageManager.StageCurrent is CampaignMap)
        {
            CampaignMap campaign = m_stageManager.StageCurrent as CampaignMap;
            campaign.SharedPanels.PowerupsPanelForCampaign.UpdatePowerupTimers();
            campaign.SharedPanels.PowerupsPanelForMultiplayer.UpdatePowerupTimers();
        }
        else if (m_stageManager.StageCurrent is EndGame)
        {
            EndGame endgame = m_stageManager.StageCurrent as EndGame;
            endgame.SharedPanels.PowerupsPanelForCampaign.UpdatePowerupTimers();
            endgame.SharedPanels.PowerupsPanelForMultiplayer.UpdatePowerupTimers();
        }
        else if (m_stageManager.StageCurrent is Battle)
        {
            Battle battle = m_stageManager.StageCurrent as Battle;
            battle.GameplayMusic.OnPauseGameplay();
        }
        ms_androidWrappers.CallFn_onSessionStart();
    }

    /// <summary>
    /// The current stage must be a Battle, because the cast result is used without a null check.
    /// During a loading screen, only the Play state clicks Play; otherwise the pause button is
    /// toggled.
    /// </summary>
    public void ToggleGameplayPause()
    {
        Battle battle = m_stageManager.StageCurrent as Battle;

        if (battle.BattleGUI.LoadingToPlay.State != LoadingToPlay.EState.None)
        {
            if (battle.BattleGUI.LoadingToPlay.State == LoadingToPlay.EState.Play)
            {
                battle.BattleGUI.LoadingToPlay.ClickPlayButton();
            }
        }
        else
        {
            battle.BattleGUI.TogglePauseButton();
        }
    }

    protected void FollowOnTwitter(string strScreenName)
    {

    }

    /// <summary>
    /// Chooses a regional account by the start of the platform locale (pt_BR, ja_JP, ko_KR), then
    /// by the game locale for RU. The default branch follows two accounts.
    /// </summary>
    public void FollowTalriTecOnTwitter()
    {
        string strDefaultLocale = Wrappers.CallFn_getDefaultLocale();
        if (strDefaultLocale.StartsWith("pt_BR", StringComparison.Ordinal))
        {
            FollowOnTwitter("ExamplePubBR");
        }
        else if (strDefaultLocale.StartsWith("ja_JP", StringComparison.Ordinal))
        {
            FollowOnTwitter("ExamplePub_JP");
        }
        else if (strDefaultLocale.StartsWith("ko_KR", StringComparison.Ordinal))
        {
            FollowOnTwitter("ExamplePub_KR");
        }
        else if (Global.Helper.GetCurrentGameLocale() == EGameLocale.RU)
        {
            FollowOnTwitter("ExamplePubRU");
        }
        else
        {
            FollowOnTwitter("ExamplePub");
            FollowOnTwitter("ExamplePub_Mobile");
        }
    }

    public void OnAndroidBackKeyPress()
    {
        m_bBackKeyPressed = true;
    }

    /// <summary>
    /// The back press is cleared after handling, even when the current stage has no back action.
    /// </summary>
    protected void ClickBackButton()
    {
        if (m_stageManager.StageCurrent is Battle)
        {
            ToggleGameplayPause();
        }
        else if (m_stageManager.StageCurrent is EndGame)
        {
            EndGame endgame = m_stageManager.StageCurrent as EndGame;
            endgame.ClickBackButton();
        }
        else if (m_stageManager.StageCurrent is CampaignMap)
        {
            CampaignMap campaign = m_stageManager.StageCurrent as CampaignMap;
            campaign.ClickBackButton();
        }


        m_bBackKeyPressed = false;
    }
    /// <summary>
    /// The value argument is not read; the call only has an effect while the campaign map is the
    /// current stage.
    /// </summary>
    public  void EndGameFromEclipse( string value)
    {
    
        if (m_stageManager.StageCurrent is CampaignMap)
        {
            CampaignMap campaign = m_stageManager.StageCurrent as CampaignMap;
            campaign.QuitButtonClick();
        }
    }
    [Obfuscation( Exclude = true )]
    public void onICRequestToStallCPU( string strUnused )
    {
        // While set, Update skips stylus input, key polling and back-button handling, but it still
        // ticks the stage manager.
        m_bReduceCPUusage = true;
    }
    
    [Obfuscation( Exclude = true )]
    public void onICAllowToResumeCPU( string strUnused )
    {
        m_bReduceCPUusage = false;
    }

    protected bool m_bReduceCPUusage;

    /// <summary>
    /// Each frame does these steps in order: a stage switch if one is pending, input, the skip
    /// check after a switch, the queued pause and resume handlers, the stage manager tick, and
    /// finally any back-key action.
    /// </summary>
    public void Update()
    {
        if (m_bSwitchToNextState)
        {
            FindAndSwitchToStage(m_sharedState.NextStageName);
            m_bSwitchToNextState = false;
        }

        if (!m_bReduceCPUusage)
        {
            m_stylus.Update();
            // Escape and Menu only set the back-key flag; ClickBackButton runs later in the same
            // frame, after the stage has updated.
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
            {
                Debug.LogError("Quit");
                OnAndroidBackKeyPress();
            }
        }

        if (m_bIgnoreFirstUpdate == true)
        {
            m_bIgnoreFirstUpdate = false;
            return;
        }

        if (m_bCallOnPauseLater)
        {
            m_bCallOnPauseLater = false;
            OnActualPause();
        }

        if (m_bCallOnResumeLater)
        {
            m_bCallOnResumeLater = false;
            OnActualResume();
        }

        m_stageManager.Update();
        if (m_bBackKeyPressed && !m_bReduceCPUusage)
        {
            ClickBackButton();
        }
    }

    /// <summary>
    /// Draws particles only on repaint events, or when no GUI event is current, as when called from
    /// a camera's post-render.
    /// </summary>
    public void OnParticlesRender()
    {
        Stage stage = m_stageManager.StageCurrent;
        if (stage != null)
        {
            if ((Event.current == null) || (Event.current.type == EventType.repaint))
            {
                stage.RenderParticles(World);
            }
        }
    }

    public void OnGUIRender()
    {
        if (m_stageManager.StageCurrent != null)
        {
            m_GUIRenderer.Render(World);
        }
    }


    /// <summary>
    /// Logs the error if there is one; otherwise it dumps the result object.
    /// </summary>
    private void completionHandler(string error, object result)
    {
        Global.Log("Got response from server.");

        if (error != null)
            Debug.LogError(error);
        else
            Prime31.Utils.logObject(result);
    }

    /// <summary>
    /// Returns the pending income, which stays cached until OnIngameResourcesIncomeGiven clears it.
    /// New sources are polled only on calls where the phase completes a cycle. The priority order
    /// is offer wall, then the first pending purchase, then the next unreceived gift.
    /// </summary>
    public IngameResourcesIncome GetIngameResourcesIncome()
    {
        if (m_ingameResourcesIncome != null)
        {
            return m_ingameResourcesIncome;
        }

        if (m_phaseIngameResourcesIncomeCheck.IncrementCycled((FixedPoint)Time.deltaTime) == false)
        {
            return m_ingameResourcesIncome;
        }

        string strOfferWallReward = Wrappers.CallFn_getPendingOfferWallReward();
        if (strOfferWallReward.Length > 0)
        {
            m_ingameResourcesIncome = new IngameResourcesIncome();
            m_ingameResourcesIncome.m_eReason = IngameResourcesIncome.EReason.SpecialOffer;
            // Reads the amount from the third character onward and the currency from the first, so
            // "D:25" gives 25 diamonds; any letter other than D or d gives gold.
            m_ingameResourcesIncome.m_nAmount = int.Parse(strOfferWallReward.Substring(2));
            bool bDiamonds = (strOfferWallReward[0] == 'D') || (strOfferWallReward[0] == 'd');
            m_ingameResourcesIncome.m_eCurrency = bDiamonds ? ECurrency.Diamonds : ECurrency.Gold;
            m_ingameResourcesIncome.m_strInfo = string.Empty;
        }

        if ((m_ingameResourcesIncome == null) && (m_sharedState.PendingPurchaseNotifications.Length > 0))
        {
            string[] aPurchaseNotifications = m_sharedState.PendingPurchaseNotifications.Split(new string[] { "|" }, StringSplitOptions.None);
            string[] aPurchaseNotificationParts = aPurchaseNotifications[0].Split(new string[] { ":" }, StringSplitOptions.None);

            m_ingameResourcesIncome = new IngameResourcesIncome();
            m_ingameResourcesIncome.m_eReason = IngameResourcesIncome.EReason.Purchase;
            m_ingameResourcesIncome.m_nAmount = int.Parse(aPurchaseNotificationParts[1]);
            // Only the first entry is taken, so "G:150|D:5" gives 150 gold now and leaves D:5 for
            // later.
            m_ingameResourcesIncome.m_eCurrency = (aPurchaseNotificationParts[0] == "G") ? ECurrency.Gold : ECurrency.Diamonds;
            m_ingameResourcesIncome.m_strInfo = string.Empty;
        }

        // The lengths of the two raw strings are compared, not their entry counts. The number of
        // gifts already received is used as the index of the next gift: received "G:10;" and total
        // "G:10;D:3;" give index 1, which is 3 diamonds.
        if ((m_ingameResourcesIncome == null) && (m_mainServerCommunications.GetGifts().Length > m_sharedState.ReceivedGifts.Length))
        {
            string[] aReceivedGifts = m_sharedState.ReceivedGifts.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            string[] aTotalGifts = m_mainServerCommunications.GetGifts().Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

            int nReceivedGiftsIndex = aReceivedGifts.Length;
            string strGift = aTotalGifts[nReceivedGiftsIndex];

            ECurrency eECurrency = (strGift[0] == 'G') ? ECurrency.Gold : ECurrency.Diamonds;
            int nAmount = int.Parse(strGift.Substring(2));
            
            m_ingameResourcesIncome = new IngameResourcesIncome();
            m_ingameResourcesIncome.m_eReason = IngameResourcesIncome.EReason.Gift;
            m_ingameResourcesIncome.m_nAmount = nAmount;
            m_ingameResourcesIncome.m_eCurrency = eECurrency;
            m_ingameResourcesIncome.m_strInfo = m_sharedState.Texts.GetText("GiftThankYou");
        }

        return m_ingameResourcesIncome;
    }

    /// <summary>
    /// Dequeues whatever GetIngameResourcesIncome returned, so the next call can surface a new
    /// income.
    /// </summary>
    public void OnIngameResourcesIncomeGiven()
    {
        if (m_ingameResourcesIncome == null)
        {
            return;
        }

        if (m_ingameResourcesIncome.m_eReason == IngameResourcesIncome.EReason.SpecialOffer)
        {
            AndroidWrappers.CallFn_onOfferWallRewardReceived();
        }
        else if (m_ingameResourcesIncome.m_eReason == IngameResourcesIncome.EReason.Purchase)
        {
            // Removes the first entry and joins the rest back together, so "G:150|D:5" becomes
            // "D:5".
            string[] aPurchaseNotifications = m_sharedState.PendingPurchaseNotifications.Split(new string[] { "|" }, StringSplitOptions.None);
            string strPurchaseNotificationsRestored = string.Empty;
            for (int i = 1; i < aPurchaseNotifications.Length; ++i)
            {
                if (strPurchaseNotificationsRestored.Length > 0)
                {
                    strPurchaseNotificationsRestored += "|";
                }
                strPurchaseNotificationsRestored += aPurchaseNotifications[i];
            }

            m_sharedState.PendingPurchaseNotifications = strPurchaseNotificationsRestored;
        }
        else if (m_ingameResourcesIncome.m_eReason == IngameResourcesIncome.EReason.Gift)
        {
            string[] aReceivedGifts = m_sharedState.ReceivedGifts.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            string[] aTotalGifts = m_mainServerCommunications.GetGifts().Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

            int nReceivedGiftsIndex = aReceivedGifts.Length;
            string strGift = aTotalGifts[nReceivedGiftsIndex];

            // Appending the gift with its separator makes the received count move on by one, so
            // the next call picks the following gift.
            m_sharedState.ReceivedGifts += strGift + ';';
        }

        m_ingameResourcesIncome = null;
    }

    public bool CheckNetworkConnecting()
    {
        // Treats any reachability other than NotReachable as connected.
        return (Application.internetReachability == NetworkReachability.NotReachable) ? false : true;
    }

}
