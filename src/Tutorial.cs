/*
 * Runs the scripted Order-side tutorial battle. The constructor gathers the battle's subsystems,
 * Setup creates the hand and arrow sprites and prepares the level, and Update is then called every
 * frame. Each frame, Update ticks the helper box and the skip dialog, restores the scene saved
 * when that dialog was opened, and, while the dialog is closed, advances the step machine in
 * UpdateOrderTutorial, the cinematic strips and the bobbing arrows. UpdateOrderTutorial walks
 * ETutorialPart one value at a time through m_nTutorialPart; most steps either fire once or poll a
 * battle counter, and all of them are gated by the story manager's visibility and wait phase.
 * Setup must run before Update, because the step code and the arrow animation use the sprites it
 * creates.
 */
using System;
using System.Collections.Generic;

[System.Reflection.ObfuscationAttribute(ApplyToMembers = false)]
public class Tutorial
{
    #region ETutorialPart
    /// <summary>
    /// The steps of the tutorial, in play order. m_nTutorialPart holds the index and each step
    /// moves to the next with ++, so the order of these values is the script's order. Inserting,
    /// removing or reordering a value changes which step follows which.
    /// </summary>
    public enum ETutorialPart {
        /// <summary>
        /// Index 0. A new Tutorial starts here because m_nTutorialPart starts at its default of
        /// zero.
        /// </summary>
        Start,
        ChaosIsInvading,
        GoblinAttack,
        SpawnGoblins,
        GoblinAttackCinematic,
        WaitForGoblinsToDie,
        CallForAttack,
        ShowTopBar,
        ShowAttackInfo,
        WaitForAttack,
        MoveFollowWarriors,
        WeakenTheirDefenses,
        AskToTargetTower,
        WaitForTargetTower,
        WaitTilTowerIsDestroyed,
        WhatThe,
        KillBurn,
        OrcsDefending,
        WhatHaveYouDone,
        ItWasNecessary,
        Silence,
        RetreatToHeal,
        ShowTopBar2,
        AskForRetreat,
        WaitForRetreat,
        MoveFollowRetreat,
        ChaosWillAttack,
        AskToBuildTowers,
        MoveToTower1BuildingPlace,
        SetupTowerPurchase,
        ScrollToTower,
        InfoBuyTower1,
        WaitTillTower1Built,
        MoveToTower2BuildingPlace,
        InfoBuyTower2,
        WaitTillTower2Built,
        MoveToTower3BuildingPlace,
        InfoBuyTower3,
        WaitTillTower3Built,
        FadeOutToMainCamp,
        RotateAndZoom,
        FadeInToMainCamp,
        ShowOrcsAttacking,
        DefendTheCastle,
        TargetOrc,
        WaitForTargetOrc,
        MoveToMiddleTower,
        WaitForLastOrcToDie,
        MoveToOrcSoul,
        DescribeSouls,
        PraiseTheLord,
        Counterattack,
        MoveToPaladinPurchase,
        SetupPaladinPurchase,
        ScrollToPaladin,
        AskToBuyThreePaladins,
        WaitForPaladinPurchase,
        ReadyForAttack,
        VeryWell,
        ShowTopBar3,
        ShowAttackInfo2,
        WaitForAttack2,
        MoveFollowWarriors2,
        DestroyMainCamp,
        AskToTargetMainCamp,
        WaitForTargetMainCamp,
        /// <summary>
        /// The last step. It increments m_nTutorialPart once more, so the counter moves past every
        /// value here; no case matches after that, and the switch does nothing on later frames.
        /// </summary>
        WaitTillCampIsDestroyed,
    };
    #endregion

    #region PreviousState

    // When the story is hidden - game is paused - we want to restore the state as before

    protected class PreviousState
    {
        /// <summary>
        /// One snapshot of the tutorial's visible state, taken by ToggleSkipMessage when the skip
        /// dialog opens. RestoreTutorial applies it once and then drops it, so a null
        /// m_previousState means there is nothing waiting to be restored.
        /// </summary>
        public bool m_bHandVisible;
        public bool m_bArrowVisible;
        public bool m_bStoryVisible;
        public bool m_bCinematicStripsVisible;
        /// <summary>
        /// The overlay type is kept separately from its visibility. RestoreTutorial shows the
        /// overlay again only when it was visible and this type is not None.
        /// </summary>
        public Overlay.EType m_eOverlayType;
        public bool m_bOverlayVisible;
        /// <summary>
        /// Records whether the battle was already frozen before the dialog opened. HideTutorial
        /// freezes it regardless, so RestoreTutorial unfreezes only when this is false.
        /// </summary>
        public bool m_bFrozen;
        public bool m_bStylusEnabled;
        public bool m_bHelperVisible;
        public bool m_bSkippable;

        /// <summary>
        /// The parameter order differs from the field order: helper visibility comes fourth and
        /// cinematic strips fifth. Callers must pass their arguments in this order, not in the
        /// order the fields are declared.
        /// </summary>
        public PreviousState(
            bool bHandVisible, 
            bool bArrowVisible, 
            bool bStoryVisible, 
            bool bHelperVisible, 
            bool bCinematicVisible,
            bool bOverlayVisible, 
            Overlay.EType eOverlayType, 
            bool bFrozen, 
            bool bStylusEnabled,
            bool bSkippable
            )
        {
            m_bArrowVisible = bArrowVisible;
            m_bHandVisible = bHandVisible;
            m_bStoryVisible = bStoryVisible;
            m_bCinematicStripsVisible = bCinematicVisible;
            m_eOverlayType = eOverlayType;
            m_bOverlayVisible = bOverlayVisible;
            m_bFrozen = bFrozen;
            m_bStylusEnabled = bStylusEnabled;
            m_bHelperVisible = bHelperVisible;
            m_bSkippable = bSkippable;
        }
    }

    #endregion

    /// <summary>
    /// Owning battle. Nearly every step reads or changes state through it: freezing, overlay,
    /// camera, GUI flags, statistics and logging.
    /// </summary>
    protected Battle m_battle;
    /// <summary>
    /// Texture set for the hand, arrow and cinematic strips, taken from the battle.
    /// </summary>
    protected TutorialElements m_elements;
    protected Stylus m_stylus;
    protected World m_world;
    protected StoryManager m_storyManager;
    protected BattleMarket m_marketplace;
    protected BattleInput m_battleInput;
    /// <summary>
    /// The player's side, taken from shared state at construction. GetNearestBuildingPlace uses it
    /// to pick which base to measure from and which building places to search.
    /// </summary>
    protected ESide m_eSide;

    protected Texts m_texts;
    protected CinematicStrips m_cinematicStrips;

    /// <summary>
    /// Index into ETutorialPart for the current step. It only ever grows, one step at a time.
    /// </summary>
    protected int m_nTutorialPart;

    protected LevelObjModel m_targetButchery;
    protected LevelObjModel m_targetCastle;

    /// <summary>
    /// Hand position on screen before m_vHandOffset is added. UpdateHandMovement sets it to the
    /// start point, to a point between start and target, or to the marketplace drag target.
    /// </summary>
    protected FixedVector2 m_vHandPos;
    /// <summary>
    /// Offset added to the hand position by MoveHand. Setup derives it from the hand texture size
    /// so the sprite's fingertip, not its centre, lands on the target.
    /// </summary>
    protected FixedVector2 m_vHandOffset;
    protected HelperMessageBox m_messageHelper;
    protected ChoiceBox m_dialogSkip;

    /// <summary>
    /// Camera look-at point shared across steps. Some steps compute it and later steps reuse it as
    /// a rotation pivot, for example RotateAndZoom and MoveFollowWarriors2.
    /// </summary>
    protected FixedVector3 m_vLookPos = FixedVector2.zero;
    /// <summary>
    /// Where the hand demo begins: horizontally centred, 60 times Stage.FixNoStretch in from the
    /// screen height.
    /// </summary>
    protected FixedVector2 m_vHandStartingPos = new FixedVector2(Stage.ScreenWidth / 2, Stage.ScreenHeight - 60 * Stage.FixNoStretch);
    protected Sprite2D m_spriteHand;
    protected Sprite2D m_spriteGlow;
    
    /// <summary>
    /// Progress of the hand's travel from the start point to the drag target. Together with
    /// m_HandPickReleasePhase it selects the demo stage in UpdateHandMovement.
    /// </summary>
    protected Phase m_HandMovementPhase = new Phase();
    /// <summary>
    /// Rises during the pick animation and falls during the release animation. The thresholds 0.6
    /// and 0.3 on its value decide when the hand shows its touching texture.
    /// </summary>
    protected Phase m_HandPickReleasePhase = new Phase();
    /// <summary>
    /// Timer shared by the ShowOrcsAttacking and DescribeSouls steps. Each resets it to MIN when it
    /// finishes, so the next step that uses it starts from zero.
    /// </summary>
    protected Phase m_FollowPhase = new Phase();
    /// <summary>
    /// Spawning progress of the opening goblin wave. SpawnGoblins scales its value by the goblin
    /// count to decide how many goblins should exist so far.
    /// </summary>
    protected Phase m_GoblinSpawnPhase = new Phase();
    /// <summary>
    /// Delay before the hand demo appears during a purchase prompt. It is reset after each tower
    /// purchase so every prompt gets its own delay.
    /// </summary>
    protected Phase m_suggestionDelayPhase = new Phase();

    protected Phase m_ArrowAppearingPhase = new Phase();
    /// <summary>
    /// Backing field of MakeArrowsAppear. While true, UpdateArrows advances the appearing phase and
    /// scales visible arrows.
    /// </summary>
    protected bool m_bMakeArrowsAppear;

    /// <summary>
    /// Base position of each arrow. UpdateArrows reads one entry per arrow sprite, so this array
    /// needs at least as many entries as SpriteArrows has.
    /// </summary>
    protected FixedVector2[] m_vArrowPos = new FixedVector2[Global.Consts.Tutorial.Arrow.Count];
    /// <summary>
    /// Replaced in Setup by a three-element array of created sprites. Until Setup runs, the entries
    /// are null.
    /// </summary>
    protected Sprite2D[] m_spriteArrows = new Sprite2D[Global.Consts.Tutorial.Arrow.Count];

    protected Phase m_ArrowMovementPhase = new Phase();
    /// <summary>
    /// How many goblins SpawnGoblins has already created. Each call starts from this index, so
    /// goblins spawned earlier are not spawned again.
    /// </summary>
    protected int m_nSpawnedGoblinCount;

    /// <summary>
    /// Time that has passed while neither the story nor the helper box was showing. It accumulates
    /// in UpdateOrderTutorial and is also exposed for outside writes.
    /// </summary>
    protected FixedPoint m_fTechnicalTimePassed = 0;

    /// <summary>
    /// Snapshot taken when the skip dialog opens. Update restores it once the dialog has fully
    /// faded out; skipping the tutorial discards it instead.
    /// </summary>
    protected PreviousState m_previousState;

    /// <summary>
    /// Wires the tutorial to the battle's subsystems and builds the helper box, the skip dialog and
    /// the cinematic strips. Sprites are not created here; Setup does that.
    /// </summary>
    public Tutorial(Battle battle)
    {
        m_battle = battle;
        m_texts = m_battle.Game.SharedState.Texts;

        m_elements = battle.TutorialElements;

        m_world = battle.Game.World;
        m_stylus = battle.Game.Stylus;
        m_marketplace = battle.BattleGUI.Marketplace;

        m_battleInput = battle.BattleInput;

        m_storyManager = m_battle.StoryManager;
        m_eSide = battle.Game.SharedState.Side;

        // Context-help box that shows the tutorial's instruction texts. Update ticks it every
        // frame, even while the skip dialog is open.
        m_messageHelper = new HelperMessageBox(battle, battle.CommonElements.m_texContextHelp, battle.m_sndContextHelpPopup, battle.CommonElements.FontSmall, 19);

        // Confirmation dialog with two buttons. The first button skips the tutorial and the second
        // resumes it, as wired just below.
        m_dialogSkip = new ChoiceBox(battle, battle.CommonElements,
            380 * Stage.FixNoStretch, 140 * Stage.FixNoStretch,
            battle.CommonElements.m_texBtnEmpty[4],
            null, 19,
            m_texts.GetText("Skiptitle"), m_texts.GetText("DoYouWantToSkip"),
            m_texts.GetText("Skip"), m_texts.GetText("ResumeTutorial"));

        // Skip ends the battle and heads to the campaign map. Resume calls ToggleSkipMessage,
        // which closes the dialog, and Update then restores the saved scene.
        m_dialogSkip.BtnChoice1.OnClickEvent += OnSkipTutorialButtonClick;
        m_dialogSkip.BtnChoice2.OnClickEvent += OnResumeTutorialButtonClick;

        m_cinematicStrips = new CinematicStrips(m_world, m_battle, m_elements, 19);

        // The top bar and the marketplace start hidden; later steps reveal each one when it is
        // taught.
        HideGUI();

        // Keeps the screenshot button hidden for the whole tutorial battle.
        m_battle.BattleGUI.ScreenshotBtnCanBeVisible = false;

        m_battle.Game.LogTutorialStep(1, "Started");

        // Turns the camera 90 degrees around the first castle. This assumes the level holds a
        // castle. The Start step later rotates it back by 50 degrees over time.
        m_battle.CameraSoul.Rotate(m_world.LevelObjs.List(ELevelObj.Castle).First.Value.Position, 90);
    }

    public StoryManager StoryManager
    {
        get { return m_storyManager; }
    }

    public CinematicStrips CinematicStrips
    {
        get { return m_cinematicStrips; }
        set { m_cinematicStrips = value; }
    }

    public int TutorialPart
    {
        get { return m_nTutorialPart; }
    }

    public Phase FollowPhase
    {
        get { return m_FollowPhase; }
        set { m_FollowPhase = value; }
    }

    public ChoiceBox DialogSkip
    {
        get { return m_dialogSkip; }
    }

    public Sprite2D SpriteHand
    {
        get { return m_spriteHand; }
    }

    public Sprite2D SpriteGlow
    {
        get { return m_spriteGlow; }
    }

    /// <summary>
    /// Arrows only grow in while this is true. See UpdateArrows and GetArrowsScale.
    /// </summary>
    public bool MakeArrowsAppear
    {
        get
        {
            return m_bMakeArrowsAppear;
        }
        set
        {
            // Writing the same value again does nothing, so setting true while already true does
            // not restart the grow-in animation.
            if (m_bMakeArrowsAppear != value)
            {
                m_bMakeArrowsAppear = value;

                if (m_bMakeArrowsAppear)
                {
                    // Restarts the grow-in from its beginning only on a change from false to true.
                    m_ArrowAppearingPhase.Value = Phase.MIN;
                }
            }
        }
    }

    public FixedVector2[] ArrowPos
    {
        get { return m_vArrowPos; }
    }

    public Sprite2D[] SpriteArrows
    {
        get { return m_spriteArrows; }
    }

    /// <summary>
    /// Read and writable from outside. UpdateOrderTutorial adds frame time to it only while the
    /// story and the helper are both hidden.
    /// </summary>
    public FixedPoint TechnicalTimePassed
    {
        get { return m_fTechnicalTimePassed; }
        set { m_fTechnicalTimePassed = value; }
    }

    /// <summary>
    /// Draws the demo hand at m_vHandPos plus the fingertip offset. The pressed texture is used
    /// when bIsDown is true and the open one otherwise, and the sprite is always made fully opaque.
    /// </summary>
    public void MoveHand(bool bIsDown)
    {
        if (bIsDown)
        {
            SpriteHand.Texture = m_elements.m_texHandTouching;
        }
        else
        {
            SpriteHand.Texture = m_elements.m_texHandFloating;
        }

        SpriteHand.Alpha = 1;
        SpriteHand.CenterPos = m_vHandPos + m_vHandOffset;
    }

    /// <summary>
    /// Marks every marketplace entry of this item type as allowed in the tutorial and refreshes its
    /// availability. Duplicate entries are all enabled; an item with no entry changes nothing.
    /// </summary>
    public void EnableItem(EMarketplaceItem eItem)
    {
        foreach (var item in m_marketplace.AllItems)
        {
            if (item.Item == eItem)
            {
                item.AvailableForTutorial = true;
                item.UpdateItemAvailability();
            }
        }
    }

    /// <summary>
    /// Mirror of EnableItem. It clears the tutorial flag on every matching entry and refreshes each
    /// one, so the item goes back to being locked.
    /// </summary>
    public void DisableItem(EMarketplaceItem eItem)
    {
        foreach (var item in m_marketplace.AllItems)
        {
            if (item.Item == eItem)
            {
                item.AvailableForTutorial = false;
                item.UpdateItemAvailability();
            }
        }
    }

    /// <summary>
    /// Restores every living Order warrior to full health and moves it to one fixed point. Warriors
    /// whose health is exactly zero are left where they are.
    /// </summary>
    public void TeleportKnightsToCastle()
    {
        foreach (var warrior in m_world.Warriors.List(ESide.Order))
        {
            if (warrior.HealthNow != 0)
            {
                warrior.HealthNow = warrior.HealthMax;
                // SetAllPositions is called with a Unity vector rather than a fixed-point one.
                // Every warrior gets the same coordinates, so they stack on one spot.
                warrior.Soul.SetAllPositions(new UnityEngine.Vector3(-21.5f, 0, 0));
            }
        }
    }

    /// <summary>
    /// Finishes every guard tower in the level at once. The build time is shrunk to 0.01, one
    /// update of 0.01 is run, and health is filled. It runs at FadeInToMainCamp, while the screen
    /// is faded out.
    /// </summary>
    public void CompleteTowersInstantly()
    {
        foreach (var tower in m_world.LevelObjs.List(ELevelObj.GuardTower))
        {
            // The build time is set equal to the update step below, so that single update spans
            // the whole build.
            tower.Soul.BuildTime = 0.01f;
            tower.Soul.Update(0.01f);
            tower.HealthNow = tower.HealthMax;
        }
    }

    /// <summary>
    /// Queues five warrior batches at the first main camp: two Orc batches and then three Mutant
    /// batches. Each batch is registered with God right after being added. bSpawnNow is passed
    /// through unchanged to every add.
    /// </summary>
    public void AddChaosWarriors(bool bSpawnNow)
    {
        var home = m_battle.Game.World.LevelObjs.FindFirstLevelObj(ELevelObj.MainCamp);

        // The third argument is 4 for the Orc batches and 3 for the Mutant batches, and each add
        // is paired with one RegisterNewWarriorCreated call.
        m_battle.God.AddWarriorToBuilding(home, EWarrior.Orc, 4, bSpawnNow);
        m_battle.God.RegisterNewWarriorCreated(EWarrior.Orc);

        m_battle.God.AddWarriorToBuilding(home, EWarrior.Orc, 4, bSpawnNow);
        m_battle.God.RegisterNewWarriorCreated(EWarrior.Orc);

        m_battle.God.AddWarriorToBuilding(home, EWarrior.Mutant, 3, bSpawnNow);
        m_battle.God.RegisterNewWarriorCreated(EWarrior.Mutant);

        m_battle.God.AddWarriorToBuilding(home, EWarrior.Mutant, 3, bSpawnNow);
        m_battle.God.RegisterNewWarriorCreated(EWarrior.Mutant);

        m_battle.God.AddWarriorToBuilding(home, EWarrior.Mutant, 3, bSpawnNow);
        m_battle.God.RegisterNewWarriorCreated(EWarrior.Mutant);
    }

    /// <summary>
    /// Places five Paladins straight into the field at random points along the x axis. Each one is
    /// forced to attack, has no home building, is set to level 4 and starts at full health.
    /// </summary>
    public void SpawnOrderReinforcements()
    {
        for (var i = 0; i < 5; i++)
        {
            // UnityEngine.Random.value lies between 0 and 1, so x lands between -45 and -42. For
            // example, a value of 0.5 gives x = -43.5.
            FixedVector3 vPos = FixedVector3.Lerp(
                new FixedVector3(-45, 0, 0), 
                new FixedVector3(-42, 0, 0), 
                UnityEngine.Random.value);

            // Swaps y and z, the same step SpawnGoblins uses. Both are zero here, so the swap
            // leaves the position as it was.
            FixedPoint fTemp = vPos.z;
            vPos.z = vPos.y;
            vPos.y = fTemp;

            var pWarrior = m_battle.God.SpawnWarriorInFieldNow(EWarrior.Paladin, vPos);
            var pSoul = pWarrior.Soul;

            // Clearing Home, together with ForceAttack, keeps the unit tied to no building.
            // SpawnGoblins uses the same pattern.
            pSoul.ForceAttack = true;
            pSoul.Home = null;

            // UpdateLevelStats runs after Level is set so the stats match the new level. Health is
            // filled only afterwards, so it uses the updated maximum.
            pSoul.Level = 4;
            pSoul.UpdateLevelStats();

            pWarrior.HealthNow = pWarrior.HealthMax;

            m_battle.God.ResetWarriorAnimationSpeeds(pWarrior);
        }
    }
    
    /// <summary>
    /// Sets both maximum and current health of every warrior of one type to fHp, so they end up at
    /// full health at the new cap. It is used to soften Knights and Orcs to 50 during the script.
    /// </summary>
    public void SetWarriorsHp(EWarrior eWarrior, FixedPoint fHp)
    {
        foreach (var warrior in m_world.Warriors.List(eWarrior))
        {
            warrior.HealthMax = warrior.HealthNow = fHp;
        }
    }

    /// <summary>
    /// Tops up the goblin wave to match m_GoblinSpawnPhase. Goblins are spawned from index
    /// m_nSpawnedGoblinCount up to phase value times the goblin count, so repeated calls add only
    /// the missing ones.
    /// </summary>
    public void SpawnGoblins()
    {
        // The cast truncates. With a goblin count of 6 and a phase value of 0.5, nEnd is 3; a
        // later value of 0.7 gives 4.2, so nEnd is 4.
        var nEnd = (int)(m_GoblinSpawnPhase.Value * Global.Consts.Tutorial.GoblinAttackerCount);
        FixedVector3 vPos;
        for (var i = m_nSpawnedGoblinCount; i < nEnd; i++)
        {
            // The row offset depends on nEnd at the moment of spawning. Continuing the example
            // with count 6: when nEnd is 3 and nothing has spawned yet, i = 0, 1, 2 get offsets
            // 0.75, 0.25 and -0.25; when nEnd later reaches 4, i = 3 gets 1.0 - 1.5 = -0.5.
            FixedPoint fOffset = (FixedPoint)(nEnd * 0.25f - i * 0.5f);
            // Even indices get x = -10 and odd indices x = -8, which staggers the column into two
            // lines.
            vPos = new FixedVector3(-9 + ((i % 2 == 0) ? -1 : 1), 0, -5 + fOffset);

            // Swaps the computed depth from z into y and leaves zero in z before the warrior is
            // spawned.
            FixedPoint fTemp = vPos.z;
            vPos.z = vPos.y;
            vPos.y = fTemp;

            var pWarrior = m_battle.God.SpawnWarriorInFieldNow(EWarrior.Goblin, vPos);
            var pSoul = pWarrior.Soul;

            pSoul.ForceAttack = true;
            pSoul.Home = null;

            pSoul.Level = 1;
            pSoul.UpdateLevelStats();

            // Every goblin has 1 health, so any hit kills it. GoblinAttackCinematic waits for the
            // kill counter to reach the goblin count.
            pWarrior.HealthNow = pWarrior.HealthMax = 1;
            pWarrior.Summoned = false;

            m_battle.God.ResetWarriorAnimationSpeeds(pWarrior);

            // Counted one goblin at a time, so the next call resumes exactly where this one
            // stopped.
            m_nSpawnedGoblinCount++;
        }
    }

    /// <summary>
    /// Runs every tutorial frame, before the story gate in UpdateOrderTutorial. While the story
    /// cannot be hidden by the player, it plays the hand drag demo during purchase prompts and
    /// hides the story once the action the current step asked for has happened.
    /// </summary>
    public void UpdatePlayerInput(FixedPoint fDeltaTime)
    {
        // Prompt steps set Hideable to false. Once it is true again, this whole method does
        // nothing.
        if (!m_storyManager.Hideable)
        {
            // Each flag means that a requested action has been seen. For attack, the player's side
            // is spawning warriors; for defend, it has stopped; for targeting, an enemy model is
            // targeted. For a purchase, more than 2 of that item have been bought, so only the
            // third purchase counts.
            bool 
                bAttackApplied = ((m_battle.Game.SharedState.Side == ESide.Order) ? m_battle.SpawnOrderWarriors : m_battle.SpawnChaosWarriors) && m_storyManager.ClickAttack,
                bDefendApplied = !((m_battle.Game.SharedState.Side == ESide.Order) ? m_battle.SpawnOrderWarriors : m_battle.SpawnChaosWarriors) && m_storyManager.ClickDefend,
                bTargetingApplied = ((m_battle.Game.SharedState.Side == ESide.Order) ? m_battle.TargetingManager.m_targetedChaosModelsList.Count : m_battle.TargetingManager.m_targetedOrderModelsList.Count) > 0 && m_storyManager.ClickTarget,
                bPurchaseTowerApplied = m_battle.BattleStatistics.PurchasedGuardTowers > 2 && m_storyManager.PurchaseTower,
                bPurchasePaladinApplied = m_battle.BattleStatistics.PurchasedPaladins > 2 && m_storyManager.PurchasePaladins;

            // True while a purchase prompt is open and nothing of that kind has been bought yet.
            // In that case the hand demo shows without waiting for the suggestion delay.
            bool
                notenoughMoney_towers = m_battle.BattleStatistics.PurchasedGuardTowers == 0 && m_storyManager.PurchaseTower,
                notenoughMoney_paladins = m_battle.BattleStatistics.PurchasedPaladins == 0 && m_storyManager.PurchasePaladins;


            // The hand demo runs only during a tower or paladin prompt, and only after the
            // suggestion delay has run out or while no purchase has been made.
            if ((m_storyManager.PurchaseTower || m_storyManager.PurchasePaladins) && (m_suggestionDelayPhase.IsAtMax() || notenoughMoney_towers || notenoughMoney_paladins))
            {
                UpdateHandMovement(fDeltaTime);
            }
            else
            {
                // Until the demo is due, the delay timer keeps counting up and both hand phases
                // are held at MIN, so the demo always starts from the pick stage.
                m_suggestionDelayPhase.Increment(fDeltaTime, Global.Consts.Tutorial.SuggestionDelay);

                m_HandMovementPhase.Value = Phase.MIN;
                m_HandPickReleasePhase.Value = Phase.MIN;

                SpriteHand.Alpha = 0;
            }

            // Any satisfied request makes the story hideable again, which also turns this method
            // off, and the story is hidden immediately.
            if ((bAttackApplied || bDefendApplied || bTargetingApplied || bPurchaseTowerApplied || bPurchasePaladinApplied))
            {
                m_storyManager.Hideable = true;
                m_storyManager.HideStory();
            }
        }
    }

    /// <summary>
    /// The step machine. It advances only while the story is hidden and the story manager's wait
    /// phase is at its maximum. Steps either fire once and increment, or poll a condition each
    /// frame and increment once it holds.
    /// </summary>
    public void UpdateOrderTutorial(FixedPoint fDeltaTime)
    {
        // Input checks run even while a story panel is showing or a wait is pending, so the demo
        // and the auto-hide can act during those frames.
        UpdatePlayerInput(fDeltaTime);

        if (!m_battle.StoryManager.Visible)
        {
            // Time counts only when neither the story nor the helper box is on screen.
            if (!m_messageHelper.Visible)
            {
                m_fTechnicalTimePassed += fDeltaTime;
            }

            // Wait and Wait(seconds) on the story manager hold the machine here until the wait
            // phase fills, so a step that calls Wait delays the next step.
            if (m_battle.StoryManager.WaitPhase.IsAtMax())
            {
                FixedPoint fCameraMoveTime = 0;

                string sSpawnWarriorTutorialText;

                LevelObjModel pTempLevelObj;
                Model pTempModel;

                // The integer step is cast to the enum. Once the counter is past the last value,
                // no case matches and nothing happens.
                switch ((ETutorialPart)m_nTutorialPart)
                {

                    #region ----------- CHAPTER 1. ORCS ARE INVADING; COGNITIVE DISSONANCE -------------

                    // Opening cinematic. On its first frame it locks the marketplace, turns off
                    // selection and input, shows the strips and swings the camera around the
                    // castle. Goblins are then spawned over 1.5 seconds.
                    case ETutorialPart.Start:
                        // The setup block runs only while the spawn phase is still at MIN, which
                        // in practice is the first frame, because the Increment below moves the
                        // phase off MIN.
                        if (m_GoblinSpawnPhase.IsAtMin())
                        {
                            m_battle.BattleGUI.Marketplace.LockMarketplaceItems = true;
                            m_cinematicStrips.Visible = true;
                            
                            m_battle.SelectingEnabled = false;
                            m_battleInput.Enabled = false;
                            m_battleInput.MarketScrollEnabled = false;
                            m_battleInput.DragEnabled = false;

                            m_cinematicStrips.FastFwdEnabled = true;

                            pTempLevelObj = m_world.LevelObjs.List(ELevelObj.Castle).First.Value;
                            m_battle.CameraSoul.MoveToLookAtPos(pTempLevelObj.Position);
                            m_battle.CameraSoul.Rotate(pTempLevelObj.Position, -50, 3);
                        }

                        // Each frame advances the spawn phase over a 1.5 second span and tops up
                        // the goblins to match it. Once the phase is full, the next step is
                        // delayed by 1.5 seconds.
                        if (!m_GoblinSpawnPhase.IsAtMax())
                        {
                            m_GoblinSpawnPhase.Increment(fDeltaTime, 1.5f);
                            SpawnGoblins();
                        }
                        else
                        {
                            m_storyManager.Wait(1.5f);
                            m_nTutorialPart++;
                        }
                        break;

                    // First story panel. The battle freezes behind a basic overlay until the
                    // player dismisses the text.
                    case ETutorialPart.ChaosIsInvading:
                        m_storyManager.Skippable = true;
                        m_storyManager.Narrator = ETutorialNarrator.OrderGirlScared;
                        m_storyManager.ShowStory(m_texts.GetText("EveryoneGoblinsAreAttacking"));
                        
                        // From here on, most story steps show the Basic overlay and freeze the
                        // battle while the narrator speaks; later action steps undo both.
                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_battle.FreezeGame();
                        
                        m_storyManager.Wait();
                        m_battle.Game.LogTutorialStep(2, "GoblinsAttack");
                        m_nTutorialPart++;
                        break;

                    // Switches the story manager to the Chaos side before the goblin line is
                    // shown.
                    case ETutorialPart.GoblinAttack:
                        m_storyManager.Side = ESide.Chaos;
                        m_storyManager.Narrator = ETutorialNarrator.ChaosGoblin;
                        m_storyManager.ShowStory(m_texts.GetText("DeathToAllHumans"));
                        m_nTutorialPart++;
                        break;

                    // Releases the freeze and the overlay so the goblin wave can play out while
                    // the camera turns.
                    case ETutorialPart.SpawnGoblins:
                        m_storyManager.Skippable = false;
                        m_cinematicStrips.FastFwdEnabled = true;

                        pTempLevelObj = m_world.LevelObjs.List(ELevelObj.Castle).First.Value;
                        // Rotates the camera by -40 around the castle, passing the extra timing
                        // arguments 3.5 and 0.8.
                        m_battle.CameraSoul.Rotate(pTempLevelObj.Position, -40, 3.5f, 0.8f);

                        m_battle.UnfreezeGame();
                        m_battle.Overlay.Hide();

                        m_nTutorialPart++;
                        break;

                    // Polls until at least as many enemies have died as goblins were spawned.
                    case ETutorialPart.GoblinAttackCinematic:
                        if (m_battle.BattleStatistics.KilledEnemies >= Global.Consts.Tutorial.GoblinAttackerCount)
                        {
                            m_nTutorialPart++;
                        }
                        break;

                    // Adds a one-second pause before the call to attack.
                    case ETutorialPart.WaitForGoblinsToDie:
                        m_storyManager.Wait(1);
                        m_nTutorialPart++;
                        break;

                    // The Chaos-side goblin panel left the story on the Chaos side, so the side is
                    // switched back to Order after this text is shown.
                    case ETutorialPart.CallForAttack:
                        m_storyManager.Skippable = true;
                        m_battle.FreezeGame();

                        m_storyManager.Narrator = ETutorialNarrator.OrderRecklessCommander;
                        m_storyManager.ShowStory(m_texts.GetText("TheyWantWar"));
                        m_storyManager.Side = ESide.Order;

                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_storyManager.Wait();

                        m_nTutorialPart++;
                        break;

                    // Ends the cinematic look and lets the top bar appear, then waits 0.75 seconds
                    // so the bar is in place before the attack prompt.
                    case ETutorialPart.ShowTopBar:
                        m_battle.Overlay.Hide();
                        // Resets the battle's debug time multiplier to 1.
                        m_battle.SetDebugTimeMult(1);
                        m_cinematicStrips.Visible = false;

                        m_battleInput.Enabled = false;

                        m_storyManager.Skippable = false;

                        m_battle.BattleGUI.TopGuiCanBeVisible = true;
                        m_storyManager.Wait(0.75f);

                        m_nTutorialPart++;
                        break;

                    // First attack prompt. It enables the attack button, points arrow 0 at it, and
                    // sets ClickAttack so UpdatePlayerInput can hide the story once warriors
                    // spawn.
                    case ETutorialPart.ShowAttackInfo:
                        m_storyManager.Skippable = false;

                        m_battle.BattleGUI.AttackEnabled = true;
                        m_cinematicStrips.FastFwdEnabled = false;

                        m_messageHelper.ShowInfo(new FixedVector2(200 * Stage.FixNoStretch, Stage.ScreenHeight / 2), m_texts.GetText("TapCombatButton"));
                        // Arrow 0's resting point, in screen units scaled by Stage.FixX and
                        // Stage.FixY. UpdateArrows bobs the arrow along its rotation from here.
                        ArrowPos[0] = new FixedVector2(340 * Stage.FixX, 130 * Stage.FixY);
                        SpriteArrows[0].Alpha = 1;
                        SpriteArrows[0].Rotation = 5.4f;
                        m_battle.StoryManager.ClickAttack = true;

                        m_battle.Game.LogTutorialStep(5, "AskAttack1");

                        m_nTutorialPart++;
                        break;

                    // Polls for the player to start spawning warriors. Until then, the combat
                    // overlay is shown again every frame.
                    case ETutorialPart.WaitForAttack:
                        if (m_battle.SpawnOrderWarriors)
                        {
                            m_messageHelper.Hide();

                            m_battle.BattleGUI.AttackEnabled = false;
                            m_battle.StoryManager.ClickAttack = false;
                            SpriteArrows[0].Alpha = 0;

                            m_battle.Overlay.Hide();
                            m_storyManager.Skippable = false;
                            m_battle.UnfreezeGame();

                            m_battle.Game.LogTutorialStep(6, "DoneAttack1");

                            m_nTutorialPart++;
                        }
                        else
                        {
                            m_battle.Overlay.Show(Overlay.EType.OrderCombat);
                        }
                        break;

                    // Back to cinematic mode. Knights are set to 50 health, and the camera travels
                    // to look at the middle of the scout tower.
                    case ETutorialPart.MoveFollowWarriors:
                        HideGUI();
                        SetWarriorsHp(EWarrior.Knight, 50);

                        m_storyManager.Skippable = false;
                        m_cinematicStrips.Visible = true;
                        m_cinematicStrips.FastFwdEnabled = true;

                        m_battle.Overlay.Hide();

                        pTempModel = m_world.LevelObjs.List(ELevelObj.ScoutTower).First.Value;
                        m_vLookPos = pTempModel.Position + new FixedVector3(0, pTempModel.Height / 2, 0);
                        // Travel time is distance divided by 4, so a 20-unit camera move takes 5
                        // time units. The Wait below lasts exactly as long, so the next step
                        // starts when the camera arrives.
                        fCameraMoveTime = m_battle.CameraSoul.MoveRequiredToLookAt(m_vLookPos).Magnitude() / 4;
                        m_battle.CameraSoul.MoveToLookAtPos(m_vLookPos, fCameraMoveTime, new UnityEngine.Vector2(3, 0), new UnityEngine.Vector2(0, -8));
                        m_storyManager.Wait(fCameraMoveTime);

                        m_nTutorialPart++;
                        break;

                    // Story panel. The scout tower is also made destructible here, so the
                    // targeting that follows can destroy it.
                    case ETutorialPart.WeakenTheirDefenses:
                        m_battle.FreezeGame();
                        m_storyManager.Skippable = true;
                        m_storyManager.Narrator = ETutorialNarrator.OrderRecklessCommander;
                        m_storyManager.ShowStory(m_texts.GetText("LetsStartByDestroying"));
                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_storyManager.Wait();

                        m_world.LevelObjs.List(ELevelObj.ScoutTower).First.Value.Destructable = true;

                        m_nTutorialPart++;
                        break;

                    // Targeting prompt for the scout tower. It waits in this case until the stylus
                    // is up, so a press that is still held does not go into the prompt.
                    case ETutorialPart.AskToTargetTower:
                        if (!m_stylus.IsDown)
                        {
                            m_messageHelper.ShowInfo(new FixedVector2(180 * Stage.FixNoStretch, 200 * Stage.FixNoStretch), m_texts.GetText("TapOnTower"));
                            ArrowPos[0] = new FixedVector2(330 * Stage.FixX, 290 * Stage.FixY);
                            SpriteArrows[0].Alpha = 1;
                            SpriteArrows[0].Rotation = 5.6f;
                            m_storyManager.ClickTarget = true;
                            m_storyManager.Hideable = false;

                            m_battleInput.Enabled = true;

                            m_cinematicStrips.Visible = false;

                            var pBuilding = m_world.LevelObjs.List(ELevelObj.ScoutTower).First.Value;
                            // Marks the tower's position for the selection feature;
                            // WaitForTargetTower clears it back to zero afterwards.
                            m_battle.SelectingThisBuildingPos = pBuilding.Position;

                            m_battle.Overlay.Show(Overlay.EType.TargetTower);

                            m_battle.Game.LogTutorialStep(7, "AskTargetTower");

                            m_nTutorialPart++;
                        }

                        break;

                    // Polls the Chaos targeting list. Any targeted Chaos model satisfies it, and
                    // the game then resumes with input and targeting turned off.
                    case ETutorialPart.WaitForTargetTower:
                        if (m_battle.TargetingManager.m_targetedChaosModelsList.Count > 0)
                        {
                            m_messageHelper.Hide();
                            m_battle.UnfreezeGame();
                            m_cinematicStrips.Visible = true;
                            m_cinematicStrips.FastFwdEnabled = true;

                            m_battle.StoryManager.ClickTarget = false;
                            m_battle.SelectingThisBuildingPos = UnityEngine.Vector3.zero;
                            m_battle.TargetingEnabled = false;
                            m_battleInput.Enabled = false;
                            m_storyManager.Skippable = false;
                            m_battle.Overlay.Hide();
                            SpriteArrows[0].Alpha = 0;

                            m_battle.Game.LogTutorialStep(8, "DoneTargetTower");

                            m_nTutorialPart++;
                        }
                        break;

                    // Waits for the first destroyed enemy building, then pans the camera toward x
                    // = 13 plus the tutorial camera offset, at the same speed of distance divided
                    // by 4.
                    case ETutorialPart.WaitTilTowerIsDestroyed:
                        if (m_battle.BattleStatistics.DestroyedEnemyBuildings > 0)
                        {
                            m_vLookPos = new UnityEngine.Vector3(13, 0, 0) + Global.Consts.Tutorial.CameraOffset;
                            fCameraMoveTime = m_battle.CameraSoul.MoveRequiredToLookAt(m_vLookPos).Magnitude() / 4;
                            m_battle.CameraSoul.MoveToLookAtPos(m_vLookPos, fCameraMoveTime);
                            m_storyManager.Wait(fCameraMoveTime);

                            m_nTutorialPart++;
                        }
                        break;

                    // Chaos reaction scene: two Chaos panels in a row, the second shown after the
                    // first is dismissed.
                    case ETutorialPart.WhatThe:
                        m_storyManager.Skippable = true;
                        m_battle.FreezeGame();
                        m_storyManager.Side = ESide.Chaos;
                        m_storyManager.Narrator = ETutorialNarrator.ChaosCommander;
                        m_storyManager.ShowStory(m_texts.GetText("WhatThe"));
                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_storyManager.Wait();

                        m_nTutorialPart++;
                        break;

                    case ETutorialPart.KillBurn:
                        m_storyManager.Narrator = ETutorialNarrator.ChaosCommander;
                        m_storyManager.ShowStory(m_texts.GetText("ThoseArmoredSlugs"));
                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_storyManager.Wait();

                        m_nTutorialPart++;
                        break;

                    // Unfreezes the battle and switches the AI to forced attacks, then lets the
                    // fight run for 5 seconds with the strips on.
                    case ETutorialPart.OrcsDefending:

                        m_battle.UnfreezeGame();
                        m_battle.AI.Tactician.Rules = Tactician.ERules.ForceAttacks;
                        m_storyManager.Skippable = false;
                        m_cinematicStrips.Visible = true;
                        m_cinematicStrips.FastFwdEnabled = true;

                        m_battle.Overlay.Hide();

                        m_storyManager.Wait(5);
                        m_nTutorialPart++;
                        break;

                    // Order dialogue made of four panels (this one and the next three), each
                    // freezing the battle behind the basic overlay.
                    case ETutorialPart.WhatHaveYouDone:
                        m_battle.FreezeGame();
                        m_storyManager.Skippable = true;
                        m_storyManager.Side = ESide.Order;
                        m_storyManager.Narrator = ETutorialNarrator.OrderExperiencedCommander;
                        m_storyManager.ShowStory(m_texts.GetText("WhatIsHappening"));
                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_storyManager.Wait();

                        m_nTutorialPart++;
                        break;

                    case ETutorialPart.ItWasNecessary:
                        m_storyManager.Narrator = ETutorialNarrator.OrderRecklessCommander;
                        m_storyManager.ShowStory(m_texts.GetText("CaptainItWasNecessary"));
                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_storyManager.Wait();

                        m_nTutorialPart++;
                        break;

                    case ETutorialPart.Silence:
                        m_storyManager.Narrator = ETutorialNarrator.OrderExperiencedCommander;
                        m_storyManager.ShowStory(m_texts.GetText("AfterAllWeDid"));
                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_storyManager.Wait();

                        m_nTutorialPart++;
                        break;

                    case ETutorialPart.RetreatToHeal:
                        m_storyManager.Narrator = ETutorialNarrator.OrderExperiencedCommander;
                        m_storyManager.ShowStory(m_texts.GetText("RetreatTheWarriors"));
                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_storyManager.Wait();

                        m_nTutorialPart++;
                        break;

                    // Shows the top bar again before the retreat prompt, with the same 0.75 second
                    // settle wait as ShowTopBar.
                    case ETutorialPart.ShowTopBar2:
                        m_storyManager.Skippable = false;
                        m_cinematicStrips.Visible = false;

                        m_battle.BattleGUI.TopGuiCanBeVisible = true;
                        m_storyManager.Wait(0.75f);

                        m_nTutorialPart++;
                        break;

                    // Retreat prompt. ClickDefend makes UpdatePlayerInput hide the story once the
                    // player's side stops spawning warriors, which is the same attack button
                    // toggled back.
                    case ETutorialPart.AskForRetreat:
                        m_battle.FreezeGame();
                        m_storyManager.Skippable = true;
                        ArrowPos[0] = new FixedVector2(340 * Stage.FixX, 130 * Stage.FixY);
                        SpriteArrows[0].Alpha = 1;
                        SpriteArrows[0].Rotation = 5.4f;
                        m_battle.BattleGUI.AttackEnabled = true;

                        m_battle.StoryManager.Hideable = false;
                        m_battle.StoryManager.ClickDefend = true;
                        m_messageHelper.ShowInfo(new FixedVector2(200 * Stage.FixNoStretch, Stage.ScreenHeight / 2), m_texts.GetText("TapCombatButtonToRetreat"));

                        m_battle.Overlay.Show(Overlay.EType.OrderCombat);

                        m_battle.Game.LogTutorialStep(9, "AskRetreat");

                        m_nTutorialPart++;
                        break;

                    // Polls until Order spawning is off, then clears the prompt and waits one
                    // second.
                    case ETutorialPart.WaitForRetreat:
                        if (!m_battle.SpawnOrderWarriors)
                        {
                            m_battle.UnfreezeGame();
                            HideGUI();

                            m_storyManager.Skippable = false;
                            m_cinematicStrips.Visible = true;

                            m_messageHelper.Hide();
                            m_battle.Overlay.Hide();

                            m_battle.BattleGUI.AttackEnabled = false;
                            SpriteArrows[0].Alpha = 0;

                            m_battle.StoryManager.ClickDefend = false;

                            m_cinematicStrips.FastFwdEnabled = true;

                            m_storyManager.Wait(1);

                            m_battle.Game.LogTutorialStep(10, "DoneRetreat");

                            m_nTutorialPart++;
                        }
                        break;

                    // The AI goes back to staying in its castle while the camera follows the
                    // retreat toward x = -7 plus the camera offset.
                    case ETutorialPart.MoveFollowRetreat:
                        m_battle.AI.Tactician.Rules = Tactician.ERules.SitInCastle;

                        m_vLookPos = new UnityEngine.Vector3(-7, 0, 0) + Global.Consts.Tutorial.CameraOffset;
                        fCameraMoveTime = m_battle.CameraSoul.MoveRequiredToLookAt(m_vLookPos).Magnitude() / 4;
                        m_battle.CameraSoul.MoveToLookAtPos(m_vLookPos, fCameraMoveTime, new UnityEngine.Vector2(3, 0), new UnityEngine.Vector2(0, 5));
                        m_storyManager.Wait(fCameraMoveTime);
                        m_nTutorialPart++;

                        break;

                    // Two more Order panels: the warning, then the order to build towers.
                    case ETutorialPart.ChaosWillAttack:
                        m_battle.FreezeGame();
                        m_storyManager.Skippable = true;

                        m_storyManager.Narrator = ETutorialNarrator.OrderSoldier;
                        m_storyManager.ShowStory(m_texts.GetText("ItsGettingDark"));
                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_storyManager.Wait();

                        m_nTutorialPart++;
                        break;

                    case ETutorialPart.AskToBuildTowers:
                        m_storyManager.Narrator = ETutorialNarrator.OrderExperiencedCommander;
                        m_storyManager.ShowStory(m_texts.GetText("DontPanic"));
                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_storyManager.Wait();

                        m_nTutorialPart++;
                        break;

                    // Moves the camera to the building place nearest the enemy base at a speed of
                    // distance divided by 14. No Wait is set; SetupTowerPurchase polls the camera
                    // instead.
                    case ETutorialPart.MoveToTower1BuildingPlace:
                        m_battle.UnfreezeGame();
                        m_storyManager.Skippable = false;

                        m_vLookPos = GetNearestBuildingPlace().Position;
                        fCameraMoveTime = m_battle.CameraSoul.MoveRequiredToLookAt(m_vLookPos).Magnitude() / 14;
                        m_battle.CameraSoul.MoveToLookAtPos(m_vLookPos, fCameraMoveTime);

                        m_battle.Overlay.Hide();

                        m_nTutorialPart++;
                        break;

                    // Waits for the camera move to finish, then opens the marketplace, prepares
                    // the scroll to the guard tower and turns off highlighting on every building
                    // place.
                    case ETutorialPart.SetupTowerPurchase:
                        if (m_battle.CameraSoul.MovePhase.IsAtMax())
                        {
                            m_cinematicStrips.Visible = false;

                            m_battle.BattleGUI.MarketplaceCanBeVisible = true;

                            m_marketplace.SetupScrollToMarketplaceItem(EMarketplaceItem.Building_GuardTower);

                            foreach (var pBuildingPlace in m_world.LevelObjs.List(ELevelObj.BuildingPlace))
                            {
                                pBuildingPlace.CanBeHighlighted = false;
                            }

                            m_nTutorialPart++;
                        }
                        break;

                    // Scrolls the marketplace a little each frame until the guard tower is the
                    // centre item.
                    case ETutorialPart.ScrollToTower:
                        if (m_marketplace.CenterItem != EMarketplaceItem.Building_GuardTower)
                        {
                            m_marketplace.ScrollMarketplaceToItem(fDeltaTime, EMarketplaceItem.Building_GuardTower);
                        }
                        else
                        {
                            var pNearestPlace = GetNearestBuildingPlace();
                            pNearestPlace.CanBeHighlighted = true;

                            // The nearest place's world position is projected to the screen and
                            // becomes the hand demo's drop target.
                            m_marketplace.TargetDragPos = (FixedVector2)m_world.ActiveCamera.GetWorldToScreen(pNearestPlace.Position).Value;

                            EnableItem(EMarketplaceItem.Building_GuardTower);

                            m_nTutorialPart++;
                            break;
                        }
                        break;

                    // First of three tower prompts. It freezes the battle, fills the text's
                    // placeholder with 3, turns on PurchaseTower for the hand demo, and allows
                    // only limited item dragging.
                    case ETutorialPart.InfoBuyTower1:
                        sSpawnWarriorTutorialText = m_texts.GetText("BuildThreeGuardTowers").Replace("{0}", "3");
                        m_messageHelper.ShowInfo(new FixedVector2(200 * Stage.FixNoStretch, Stage.ScreenHeight / 2), sSpawnWarriorTutorialText);

                        m_battle.Overlay.Show(Overlay.EType.BuildTower);

                        m_battle.FreezeGame();
                        
                        m_storyManager.Hideable = false;

                        m_storyManager.PurchaseTower = true;
                        m_storyManager.Skippable = true;

                        m_battleInput.Enabled = true;
                        m_battleInput.DragEnabled = false;
                        // DragEnabled is off and LimitedItemDrag is on, so only dragging a
                        // marketplace item is possible during the prompt.
                        m_battleInput.LimitedItemDrag = true;

                        m_battle.Game.LogTutorialStep(11, "Ask3Towers");

                        m_nTutorialPart++;
                        break;

                    // Advances as soon as the purchased tower count is no longer zero.
                    case ETutorialPart.WaitTillTower1Built:

                        if (m_battle.BattleStatistics.PurchasedGuardTowers != 0)
                        {

                            m_battle.Overlay.Hide();
                            m_messageHelper.Hide();

                            SpriteHand.Alpha = 0;

                            m_storyManager.PurchaseTower = false;
                            m_storyManager.Skippable = false;
                            m_battle.UnfreezeGame();

                            m_storyManager.Wait(1.5f);
                            // The wait is started and its phase is then set straight to its
                            // maximum, so the gate in UpdateOrderTutorial lets the next step run
                            // on the following frame.
                            m_storyManager.WaitPhase.Value = Phase.MAX;

                            // Resets the suggestion delay so the next tower prompt again waits
                            // before showing the hand.
                            m_suggestionDelayPhase.Value = Phase.MIN;
                            
                            m_nTutorialPart++;
                        }
                        break;

                    // Second tower. The stylus is disabled during the camera move, and
                    // InfoBuyTower2 turns it back on when the move ends.
                    case ETutorialPart.MoveToTower2BuildingPlace:
                        m_battle.UnfreezeGame();
                        // Keeps the player from acting while the camera is still travelling.
                        m_stylus.Enabled = false;

                        pTempModel = GetNearestBuildingPlace();
                        ((LevelObjModel)pTempModel).CanBeHighlighted = true;
                        m_vLookPos = pTempModel.Position;

                        fCameraMoveTime = m_battle.CameraSoul.MoveRequiredToLookAt(m_vLookPos).Magnitude() / 14;

                        m_battle.CameraSoul.MoveToLookAtPos(m_vLookPos, fCameraMoveTime);
                        m_storyManager.Wait(fCameraMoveTime);
                        m_battle.Overlay.Hide();

                        m_nTutorialPart++;
                        break;

                    // Runs once the camera has arrived. Same setup as InfoBuyTower1, with the
                    // placeholder filled with 2.
                    case ETutorialPart.InfoBuyTower2:
                        if (m_battle.CameraSoul.MovePhase.IsAtMax())
                        {
                            m_battle.FreezeGame();
                            m_stylus.Enabled = true;

                            sSpawnWarriorTutorialText = m_texts.GetText("BuildThreeGuardTowers").Replace("{0}", "2");
                            m_messageHelper.ShowInfo(new FixedVector2(200 * Stage.FixNoStretch, Stage.ScreenHeight / 2), sSpawnWarriorTutorialText);

                            m_battle.Overlay.Show(Overlay.EType.BuildTower);

                            m_storyManager.Hideable = false;

                            m_storyManager.PurchaseTower = true;
                            m_storyManager.Skippable = true;

                            m_battleInput.Enabled = true;
                            m_battleInput.DragEnabled = false;
                            m_battleInput.LimitedItemDrag = true;

                            m_nTutorialPart++;

                        }
                        break;

                    case ETutorialPart.WaitTillTower2Built:

                        // Advances once the purchased tower count moves off 1.
                        if (m_battle.BattleStatistics.PurchasedGuardTowers != 1)
                        {
                            m_battle.Overlay.Hide();
                            m_messageHelper.Hide();

                            SpriteHand.Alpha = 0;

                            m_storyManager.PurchaseTower = false;
                            m_storyManager.Skippable = false;
                            m_battle.UnfreezeGame();

                            m_storyManager.Wait(1.5f);
                            m_storyManager.WaitPhase.Value = Phase.MAX;

                            m_suggestionDelayPhase.Value = Phase.MIN;

                            m_nTutorialPart++;
                        }
                        break;

                    // Third tower: the same camera move as the second, again with the stylus off.
                    case ETutorialPart.MoveToTower3BuildingPlace:
                        m_battle.UnfreezeGame();
                        m_stylus.Enabled = false;

                        pTempModel = GetNearestBuildingPlace(); 
                        ((LevelObjModel)pTempModel).CanBeHighlighted = true;
                        m_vLookPos = pTempModel.Position;

                        fCameraMoveTime = m_battle.CameraSoul.MoveRequiredToLookAt(m_vLookPos).Magnitude() / 14;

                        m_battle.CameraSoul.MoveToLookAtPos(m_vLookPos, fCameraMoveTime);
                        m_storyManager.Wait(fCameraMoveTime);
                        m_battle.Overlay.Hide();

                        m_nTutorialPart++;
                        break;

                    // Once the camera has arrived, shows the last tower prompt, using a different
                    // text key with the placeholder filled with 1.
                    case ETutorialPart.InfoBuyTower3:
                        if (m_battle.CameraSoul.MovePhase.IsAtMax())
                        {
                            m_battle.FreezeGame();
                            m_stylus.Enabled = true;
                            m_storyManager.Skippable = true;

                            sSpawnWarriorTutorialText = m_texts.GetText("BuildOne").Replace("{0}", "1");
                            m_messageHelper.ShowInfo(new FixedVector2(200 * Stage.FixNoStretch, Stage.ScreenHeight / 2), sSpawnWarriorTutorialText);

                            m_battle.Overlay.Show(Overlay.EType.BuildTower);

                            m_storyManager.Hideable = false;

                            m_storyManager.PurchaseTower = true;

                            m_battleInput.Enabled = true;
                            m_battleInput.DragEnabled = false;
                            m_battleInput.LimitedItemDrag = true;

                            m_nTutorialPart++;
                        }
                        break;


                    case ETutorialPart.WaitTillTower3Built:

                        // Advances once the purchased tower count moves off 2, then logs that
                        // three towers are done.
                        if (m_battle.BattleStatistics.PurchasedGuardTowers != 2)
                        {
                            m_battle.Overlay.Hide();
                            m_messageHelper.Hide();

                            SpriteHand.Alpha = 0;

                            m_storyManager.PurchaseTower = false;
                            m_storyManager.Skippable = false;
                            m_battle.UnfreezeGame();

                            m_storyManager.Wait(1.5f);
                            m_storyManager.WaitPhase.Value = Phase.MAX;

                            m_battle.Game.LogTutorialStep(12, "Done3Towers");

                            m_suggestionDelayPhase.Value = Phase.MIN;

                            m_nTutorialPart++;

                        }
                        break;

                    // Fades the screen out over 1.5 seconds and hides the GUI. The AI returns to
                    // forced attacks, and guard towers become unavailable again.
                    case ETutorialPart.FadeOutToMainCamp:
                       
                        m_battle.Fade.StartFading(ESide.Neutral, Fade.Type.FadeOut, 1.5f);
                        HideGUI();

                        m_storyManager.Skippable = false;
                        m_cinematicStrips.FastFwdEnabled = true;

                        m_battle.AI.Tactician.Rules = Tactician.ERules.ForceAttacks;

                        m_battle.Overlay.Hide();
                        // Removes the tutorial permission granted in ScrollToTower.
                        DisableItem(EMarketplaceItem.Building_GuardTower);

                        m_storyManager.Wait(2f);

                        m_nTutorialPart++;

                        break;

                    // While the screen is dark, turns the camera 90 degrees around the last look
                    // point and zooms by 1.5 about the screen centre.
                    case ETutorialPart.RotateAndZoom:
                        m_battle.CameraSoul.Rotate(m_vLookPos, 90);
                        m_battle.CameraSoul.Zoom(1.5f, new FixedVector2(Stage.ScreenWidth / 2, Stage.ScreenHeight / 2));

                        m_nTutorialPart++;

                        break;

                    // Night scene setup behind the fade. Towers are finished, Order warriors are
                    // healed and gathered, time switches to night, and the camera jumps to the orc
                    // nearest the castle before the fade-in.
                    case ETutorialPart.FadeInToMainCamp:
                        m_storyManager.Skippable = false;

                        // Both calls act on the whole level. CompleteTowersInstantly finishes
                        // every guard tower and TeleportKnightsToCastle moves every living Order
                        // warrior.
                        CompleteTowersInstantly();
                        TeleportKnightsToCastle();

                        m_battle.SwitchToTime(EDayTime.Night, 0.5f);

                        pTempModel = m_world.Warriors.FindNearestWarrior(
                            m_world.LevelObjs.List(ELevelObj.Castle).First.Value.Position,
                            EWarrior.Orc);

                        m_vLookPos = pTempModel.Position + new FixedVector3(0, pTempModel.Height / 2, 0);
                        m_battle.CameraSoul.MoveToLookAtPos(m_vLookPos);

                        m_battle.Fade.StartFading(ESide.Neutral, Fade.Type.FadeIn, 1.0f);

                        // Among Order structures, only the castle can be destroyed from here on.
                        foreach (var pStructure in m_world.LevelObjs.List(ESide.Order))
                        {
                            pStructure.Destructable = (pStructure.LevelObj == ELevelObj.Castle) ? true : false;
                        }

                        m_nTutorialPart++;
                        break;

                    // Follows the orc nearest the castle for 4 seconds, rotating back by 90 and
                    // zooming out by 2/3 on the first frame.
                    case ETutorialPart.ShowOrcsAttacking:
                        // The setup runs while the follow phase is at MIN, which is only the first
                        // frame, because the phase advances just below.
                        if (m_FollowPhase.IsAtMin())
                        {
                            m_cinematicStrips.Visible = true;
                            m_cinematicStrips.FastFwdEnabled = true;

                            m_battle.CameraSoul.Rotate(m_vLookPos, -90, 4f);
                            m_battle.CameraSoul.Zoom(2f / 3, 4f, 1, new FixedVector2(Stage.ScreenWidth / 2, Stage.ScreenHeight / 2));

                        }

                        if (!m_FollowPhase.IsAtMax())
                        {
                            m_FollowPhase.Increment(fDeltaTime, 4f);
                        }
                        else
                        {
                            // Resets the shared follow timer so DescribeSouls starts from zero.
                            m_FollowPhase.Value = Phase.MIN;
                            m_nTutorialPart++;
                        }
                        // Every frame, including the last one, the camera re-aims at the orc
                        // nearest the castle and that orc's position is handed to the selection
                        // feature.
                        pTempModel = m_world.Warriors.FindNearestWarrior(
                            m_world.LevelObjs.List(ELevelObj.Castle).First.Value.Position,
                            EWarrior.Orc);

                        m_vLookPos = pTempModel.Position + new FixedVector3(0, pTempModel.Height / 2, 0);
                        m_battle.SelectingThisWarriorPos = pTempModel.Position;
                        // A divisor of 8 makes the camera catch up quickly: a 16-unit gap is
                        // closed in 2.
                        fCameraMoveTime = m_battle.CameraSoul.MoveRequiredToLookAt(m_vLookPos).Magnitude() / 8;
                        
                        m_battle.CameraSoul.MoveToLookAtPos(m_vLookPos, fCameraMoveTime);
                        break;

                    // Orcs are set to 50 health before the focus-fire panel, and input is disabled
                    // until the targeting prompt.
                    case ETutorialPart.DefendTheCastle:
                        m_storyManager.Skippable = true;
                        m_storyManager.Hideable = true;
                        m_battle.FreezeGame();

                        SetWarriorsHp(EWarrior.Orc, 50);

                        m_storyManager.Narrator = ETutorialNarrator.OrderExperiencedCommander;
                        m_storyManager.ShowStory(m_texts.GetText("Focus fire"));
                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_storyManager.Wait();

                        m_battleInput.Enabled = false;

                        m_nTutorialPart++;
                        break;

                    // Enables targeting limited to orcs. The prompt itself is shown in
                    // WaitForTargetOrc.
                    case ETutorialPart.TargetOrc:
                        // Forcing the stylus up lets WaitForTargetOrc's prompt branch run on its
                        // first frame.
                        m_stylus.IsDown = false;
                        m_storyManager.ClickTarget = false;
                        m_battleInput.DragEnabled = false;


                        m_battle.SelectingOnlyOrcsEnabled = true;
                        m_battle.TargetingEnabled = true;

                        m_battle.Game.LogTutorialStep(13, "AskTargetOrc");

                        m_nTutorialPart++;

                        break;

                    // Advances once any Chaos model is targeted. Until then, whenever the stylus
                    // is up, it shows and refreshes the orc prompt.
                    case ETutorialPart.WaitForTargetOrc:
                        if (m_battle.TargetingManager.m_targetedChaosModelsList.Count > 0)
                        {
                            m_messageHelper.Hide();
                            m_battle.UnfreezeGame();
                            m_battle.StoryManager.ClickTarget = false;
                            m_battle.SelectingThisWarriorPos = FixedVector2.zero;
                            m_battle.Overlay.Hide();
                            SpriteArrows[0].Alpha = 0;

                            m_battle.Game.LogTutorialStep(14, "DoneTargetOrc");

                            m_nTutorialPart++;
                        }
                        else if (!m_stylus.IsDown)
                        {
                            // The text and the 1.5 zoom are applied only when the helper box is
                            // not already showing, so they are not repeated every frame; the
                            // arrow, flags and overlay are set again each frame.
                            if (!m_messageHelper.Visible)
                            {
                                m_messageHelper.ShowInfo(new FixedVector2(180 * Stage.FixNoStretch, 200 * Stage.FixNoStretch), m_texts.GetText("TapOnOrc"));
                                m_battle.CameraSoul.Zoom(1.5f, 1, 2, new FixedVector2(Stage.ScreenWidth / 2, Stage.ScreenHeight / 2));

                            }
                            ArrowPos[0] = new FixedVector2(330 * Stage.FixX, 300 * Stage.FixY);
                            SpriteArrows[0].Alpha = 1;
                            SpriteArrows[0].Rotation = 5.4f;
                            m_storyManager.ClickTarget = true;
                            m_storyManager.Hideable = false;
                            m_battleInput.Enabled = true;

                            m_cinematicStrips.Visible = false;

                            m_battle.Overlay.Show(Overlay.EType.TargetUnit);
                        }
                        break;

                    // Moves the camera toward x = -14 plus the camera offset at distance divided
                    // by 6, and undoes the earlier 1.5 zoom with a 2/3 zoom.
                    case ETutorialPart.MoveToMiddleTower:
                        m_cinematicStrips.Visible = true;
                        m_cinematicStrips.FastFwdEnabled = true;

                        m_vLookPos = new UnityEngine.Vector3(-14, 0, 0) + Global.Consts.Tutorial.CameraOffset;
                        fCameraMoveTime = m_battle.CameraSoul.MoveRequiredToLookAt(m_vLookPos).Magnitude() / 6;
                        m_battle.CameraSoul.Zoom(2f / 3, 1, 2, new FixedVector2(Stage.ScreenWidth / 2, Stage.ScreenHeight / 2));

                        m_battle.CameraSoul.MoveToLookAtPos(m_vLookPos, fCameraMoveTime);
                        m_storyManager.Wait(fCameraMoveTime);

                        m_nTutorialPart++;

                        break;

                    // Waits for two kills beyond the goblin count. A dead orc soul must also
                    // exist, because a zero position is taken to mean no orc soul yet, and
                    // MoveToOrcSoul aims the camera at that position.
                    case ETutorialPart.WaitForLastOrcToDie:
                        if (m_battle.BattleStatistics.KilledEnemies >= Global.Consts.Tutorial.GoblinAttackerCount + 2
                            && m_world.DeadWarriorSoulsManager.GetFirstDeadWarriorSoulPos(EWarrior.Orc) != FixedVector3.zero) // Safety
                        {

                            m_battle.UnfreezeGame();

                            m_storyManager.Wait(1.0f);

                            m_nTutorialPart++;
                        }

                        break;

                    // Turns off the orc-only selection, targeting and input, then flies the camera
                    // to the first dead orc soul at distance divided by 10.
                    case ETutorialPart.MoveToOrcSoul:

                        m_battle.SelectingOnlyOrcsEnabled = false;
                        m_battle.SelectingThisWarriorPos = UnityEngine.Vector3.zero;
                        m_battle.TargetingEnabled = false;
                        m_battleInput.Enabled = false;
                        m_storyManager.Skippable = true;

                        m_vLookPos = m_world.DeadWarriorSoulsManager.GetFirstDeadWarriorSoulPos(EWarrior.Orc) + Global.Consts.Tutorial.CameraOffset;
                        fCameraMoveTime = m_battle.CameraSoul.MoveRequiredToLookAt(m_vLookPos).Magnitude() / 10;
                        m_battle.CameraSoul.MoveToLookAtPos(m_vLookPos, fCameraMoveTime);
                        m_storyManager.Wait(fCameraMoveTime);

                        m_nTutorialPart++;

                        break;

                    // Shows the soul explanation for 7 seconds. The camera stays on the soul, with
                    // z forced to 0, and the ShowSoul overlay is shown again every frame.
                    case ETutorialPart.DescribeSouls:

                        if (m_FollowPhase.IsAtMin())
                        {
                            m_battle.UnfreezeGame();

                            m_messageHelper.ShowInfo(new FixedVector2(180 * Stage.FixNoStretch, 160 * Stage.FixNoStretch), m_texts.GetText("DeadWarriorSouls"));
                            m_battle.CameraSoul.Zoom(1.5f, 1, 2, new FixedVector2(Stage.ScreenWidth / 2, Stage.ScreenHeight / 2));

                            m_cinematicStrips.FastFwdEnabled = false;
                            m_battle.SetDebugTimeMult(1);
                        }

                        if (!m_FollowPhase.IsAtMax())
                        {
                            m_FollowPhase.Increment(fDeltaTime, 7f);
                        }
                        else
                        {
                            m_FollowPhase.Value = Phase.MIN;
                            m_battle.CameraSoul.Zoom(2f / 3, 1, 2, new FixedVector2(Stage.ScreenWidth / 2, Stage.ScreenHeight / 2));

                            m_nTutorialPart++;
                        }
                        m_vLookPos = m_world.DeadWarriorSoulsManager.GetFirstDeadWarriorSoulPos(EWarrior.Orc) + Global.Consts.Tutorial.CameraOffset;
                        // Only z is cleared to 0; x and y of the soul position plus the camera
                        // offset are kept.
                        m_vLookPos = new FixedVector3(m_vLookPos.x, m_vLookPos.y, 0);
                        m_battle.CameraSoul.MoveToLookAtPos(m_vLookPos);
                        m_battle.Overlay.Show(Overlay.EType.ShowSoul);

                        break;

                    // Hides the soul explanation and shows two panels in a row: praise, then the
                    // call to counterattack.
                    case ETutorialPart.PraiseTheLord:
                        m_messageHelper.Hide();
                        m_storyManager.Skippable = true;
                        m_battle.FreezeGame();

                        m_storyManager.Narrator = ETutorialNarrator.OrderSoldier;
                        m_storyManager.ShowStory(m_texts.GetText("PraiseTheLord"));
                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_storyManager.Wait();

                        m_nTutorialPart++;
                        break;

                    case ETutorialPart.Counterattack:
                        m_storyManager.Narrator = ETutorialNarrator.OrderExperiencedCommander;
                        m_storyManager.ShowStory(m_texts.GetText("WeMustCounterAttack"));
                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_storyManager.Wait();

                        m_nTutorialPart++;
                        break;

                    // Moves the camera to the middle of the castle at distance divided by 12.
                    // ScrollToPaladin waits for this move before offering the paladin.
                    case ETutorialPart.MoveToPaladinPurchase:
                        m_storyManager.Skippable = false;

                        m_battle.Overlay.Hide();

                        m_cinematicStrips.FastFwdEnabled = false;

                        LevelObjModel pCastle = m_world.LevelObjs.List(ELevelObj.Castle).First.Value;
                        m_vLookPos = pCastle.Position + new FixedVector3(0, pCastle.Height / 2, 0);
                        fCameraMoveTime = m_battle.CameraSoul.MoveRequiredToLookAt(m_vLookPos).Magnitude() / 12;
                        m_battle.CameraSoul.MoveToLookAtPos(m_vLookPos, fCameraMoveTime);

                        m_nTutorialPart++;
                        break;

                    // Opens the marketplace and prepares the scroll to the paladin entry.
                    case ETutorialPart.SetupPaladinPurchase:
                        m_battle.BattleGUI.MarketplaceCanBeVisible = true;
                        m_cinematicStrips.Visible = false;

                        m_marketplace.SetupScrollToMarketplaceItem(EMarketplaceItem.Warrior_Paladin);

                        m_nTutorialPart++;
                        break;

                    // Scrolls until the paladin is centred, then waits for the castle camera move
                    // as well before setting the drag target and enabling the paladin.
                    case ETutorialPart.ScrollToPaladin:
                        if (m_marketplace.CenterItem != EMarketplaceItem.Warrior_Paladin)
                        {
                            m_marketplace.ScrollMarketplaceToItem(fDeltaTime, EMarketplaceItem.Warrior_Paladin);
                        }
                        else
                        {
                            if (m_battle.CameraSoul.MovePhase.IsAtMax())
                            {
                                // Unlike the tower, the paladin's drop target is a fixed screen
                                // point, using the tutorial's maximum warrior drag height.
                                m_marketplace.TargetDragPos = new FixedVector2(400 * Stage.FixX, Global.Consts.Tutorial.MaxWarriorDragDistY * Stage.FixY);
                                EnableItem(EMarketplaceItem.Warrior_Paladin);

                                m_nTutorialPart++;
                            }
                            break;
                        }
                        break;

                    // Paladin prompt. It freezes the battle, turns on PurchasePaladins for the
                    // hand demo, and limits input to item dragging. The placeholder is filled with
                    // 1 here, and WaitForPaladinPurchase rewrites the text on the frames after.
                    case ETutorialPart.AskToBuyThreePaladins:
                        m_battle.FreezeGame();

                        sSpawnWarriorTutorialText = m_texts.GetText("RecruitPaladins").Replace("{0}", "1");
                        m_messageHelper.ShowInfo(new FixedVector2(200 * Stage.FixNoStretch, Stage.ScreenHeight / 2), sSpawnWarriorTutorialText);

                        m_battle.Overlay.Show(Overlay.EType.BuyWarriors);

                        m_storyManager.Hideable = false;

                        m_storyManager.PurchasePaladins = true;
                        m_storyManager.Skippable = true;

                        m_battleInput.Enabled = true;
                        m_battleInput.DragEnabled = false;
                        m_battleInput.LimitedItemDrag = true;

                        m_battle.Game.LogTutorialStep(15, "Ask3Paladins");

                        m_nTutorialPart++;
                        break;

                    // Advances once more than 2 paladins are bought, which is the third purchase.
                    // Until then, it rewrites the helper text every frame with the number still
                    // needed.
                    case ETutorialPart.WaitForPaladinPurchase:
                        if (m_battle.BattleStatistics.PurchasedPaladins > 2)
                        {
                            m_messageHelper.Hide();

                            SpriteHand.Alpha = 0;

                            m_storyManager.PurchasePaladins = false;
                            m_storyManager.Skippable = false;

                            m_battle.UnfreezeGame();

                            m_battle.Game.LogTutorialStep(16, "Done3Paladins");

                            m_nTutorialPart++;
                        }
                        else
                        {
                            // With one paladin bought this is 2, and the plural text is used with
                            // 2; with two bought it is 1, and the singular text is used.
                            var nPaladinsLeftToPurchase = 3-m_battle.BattleStatistics.PurchasedPaladins;

                            sSpawnWarriorTutorialText = (nPaladinsLeftToPurchase == 1) 
                                ? m_texts.GetText("RecruitPaladin")
                                : m_texts.GetText("RecruitPaladins");

                            sSpawnWarriorTutorialText = sSpawnWarriorTutorialText.Replace("{0}", nPaladinsLeftToPurchase.ToString());

                            m_messageHelper.Message.SetText(sSpawnWarriorTutorialText);
                        }
                        break;

                    // Closes the purchase phase. The strips return, the GUI hides, input goes off,
                    // and the paladin is locked again before the next panel.
                    case ETutorialPart.ReadyForAttack:
                        m_cinematicStrips.Visible = true;

                        m_battle.FreezeGame();
                        HideGUI();

                        m_storyManager.Skippable = true;
                        m_battleInput.Enabled = false;
                        m_storyManager.Hideable = true;

                        DisableItem(EMarketplaceItem.Warrior_Paladin);

                        m_storyManager.Narrator = ETutorialNarrator.OrderSoldier;
                        m_storyManager.ShowStory(m_texts.GetText("WeAreStrongAndReady"));

                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_storyManager.Wait();
                        m_nTutorialPart++;
                        break;

                    case ETutorialPart.VeryWell:
                        m_storyManager.Narrator = ETutorialNarrator.OrderExperiencedCommander;
                        m_storyManager.ShowStory(m_texts.GetText("VeryWell"));
                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_storyManager.Wait();
                        m_nTutorialPart++;
                        break;

                    case ETutorialPart.ShowTopBar3:

                        m_storyManager.Skippable = false;
                        m_cinematicStrips.Visible = false;

                        m_battle.BattleGUI.TopGuiCanBeVisible = true;
                        m_storyManager.Wait(0.75f);

                        m_nTutorialPart++;
                        break;

                    // Second attack prompt, with the same arrow placement as the first. This time
                    // the story can be skipped.
                    case ETutorialPart.ShowAttackInfo2:
                        m_storyManager.Skippable = true;
                        m_battle.BattleGUI.AttackEnabled = true;

                        m_messageHelper.ShowInfo(new FixedVector2(200 * Stage.FixNoStretch, Stage.ScreenHeight / 2), m_texts.GetText("OrderStrongestDayAttack"));
                        ArrowPos[0] = new FixedVector2(340 * Stage.FixX, 130 * Stage.FixY);
                        SpriteArrows[0].Alpha = 1;
                        SpriteArrows[0].Rotation = 5.4f;
                        m_battle.StoryManager.ClickAttack = true;

                        m_battleInput.Enabled = false;

                        // Among Chaos structures, only the main camp can be destroyed from here
                        // on.
                        foreach (var pStructure in m_world.LevelObjs.List(ESide.Chaos))
                        {
                            pStructure.Destructable = (pStructure.LevelObj == ELevelObj.MainCamp) ? true : false;
                        }

                        m_battle.Game.LogTutorialStep(17, "AskAttack2");

                        m_nTutorialPart++;
                        break;

                    // Polls for Order spawning in the same way as WaitForAttack, with the combat
                    // overlay shown again each frame until then.
                    case ETutorialPart.WaitForAttack2:
                        if (m_battle.SpawnOrderWarriors)
                        {
                            m_messageHelper.Hide();

                            m_battle.BattleGUI.AttackEnabled = false;
                            m_battle.StoryManager.ClickAttack = false;
                            SpriteArrows[0].Alpha = 0;

                            m_battle.Overlay.Hide();
                            m_storyManager.Skippable = false;
                            m_battle.UnfreezeGame();

                            m_battle.Game.LogTutorialStep(18, "DoneAttack2");

                            m_nTutorialPart++;
                        }
                        else
                        {
                            m_battle.Overlay.Show(Overlay.EType.OrderCombat);
                        }
                        break;

                    // Sends the camera to the main camp at distance divided by 5, with rotation,
                    // move and zoom all lasting that same time, and waits for it.
                    case ETutorialPart.MoveFollowWarriors2:
                        HideGUI();

                        m_cinematicStrips.Visible = true;
                        m_cinematicStrips.FastFwdEnabled = true;

                        m_battle.Overlay.Hide();

                        var vMainCampPos = m_world.LevelObjs.List(ELevelObj.MainCamp).First.Value.Position;
                        fCameraMoveTime = m_battle.CameraSoul.MoveRequiredToLookAt(vMainCampPos).Magnitude() / 5;
                        // The rotation pivots on the previous look point, because m_vLookPos is
                        // only reassigned on the next line.
                        m_battle.CameraSoul.Rotate(m_vLookPos, 90, fCameraMoveTime);
                        m_vLookPos = vMainCampPos + new UnityEngine.Vector3(-3, 0, 0);
                        m_battle.CameraSoul.MoveToLookAtPos(m_vLookPos, fCameraMoveTime);
                        m_battle.CameraSoul.Zoom(1.5f, fCameraMoveTime, 1, new FixedVector2(Stage.ScreenWidth / 2, Stage.ScreenHeight / 2));
                        m_storyManager.Wait(fCameraMoveTime);

                        m_nTutorialPart++;

                        break;

                    // Story panel before the final targeting prompt.
                    case ETutorialPart.DestroyMainCamp:
                        m_storyManager.Skippable = true;
                        m_battle.FreezeGame();
                        m_storyManager.Narrator = ETutorialNarrator.OrderExperiencedCommander;
                        m_storyManager.ShowStory(m_texts.GetText("WeMustDestroyMainCamp"));
                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_storyManager.Wait();

                        m_nTutorialPart++;
                        break;

                    // Main camp targeting prompt, shown once the stylus is up. The helper text is
                    // shown only when the box is not already visible.
                    case ETutorialPart.AskToTargetMainCamp:
                        if (!m_stylus.IsDown)
                        {
                            if (!m_messageHelper.Visible)
                            {
                                m_messageHelper.ShowInfo(new FixedVector2(180 * Stage.FixNoStretch, 200 * Stage.FixNoStretch), m_texts.GetText("TapTheMainCamp"));
                            }

                            ArrowPos[0] = new FixedVector2(300 * Stage.FixX, 300 * Stage.FixY);
                            SpriteArrows[0].Alpha = 1;
                            SpriteArrows[0].Rotation = 5.6f;
                            m_storyManager.ClickTarget = true;
                            m_storyManager.Hideable = false;

                            m_cinematicStrips.Visible = false;
                            m_battle.TargetingEnabled = true;
                            m_battleInput.Enabled = true;

                            m_battle.Overlay.Show(Overlay.EType.MainCamp);

                            m_battle.Game.LogTutorialStep(19, "AskTargetMainCamp");

                            m_nTutorialPart++;
                        }
                        break;

                    // Advances on any targeted Chaos model, then hides the prompt and returns to
                    // cinematic mode.
                    case ETutorialPart.WaitForTargetMainCamp:
                        if (m_battle.TargetingManager.m_targetedChaosModelsList.Count > 0)
                        {
                            m_messageHelper.Hide();
                            m_battle.Overlay.Hide();
                            m_battle.UnfreezeGame();
                            m_battle.StoryManager.ClickTarget = false;
                            m_battle.SelectingThisBuildingPos = UnityEngine.Vector3.zero;
                            m_battleInput.Enabled = false;
                            m_storyManager.Skippable = false;
                            m_cinematicStrips.Visible = true;
                            SpriteArrows[0].Alpha = 0;

                            m_nTutorialPart++;
                        }
                        break;

                    // Final step. It marks the tutorial complete in shared state, logs it, slowly
                    // turns the camera half around the main camp and calls the completion hook.
                    case ETutorialPart.WaitTillCampIsDestroyed:
                        m_cinematicStrips.FastFwdEnabled = true;
                        // Completion is recorded here, before the main camp falls.
                        // OnSkipTutorialButtonClick sets the same flag.
                        m_battle.Game.SharedState.CompletedTutorial = true;
                        m_battle.Game.LogTutorialStep(20, "Finished");


                        m_vLookPos = m_world.LevelObjs.List(ELevelObj.MainCamp).First.Value.Position;
                        m_battle.CameraSoul.Rotate(m_vLookPos, -180, 10);

                        Wrappers.CallFn_onTutorialPassed();
                        // Moves past the last enum value, so the switch stops matching any case.
                        m_nTutorialPart++;

                        break;

                    #endregion
                }
            }
        }
    }

    /// <summary>
    /// Lets both the top bar and the marketplace appear; nothing in the step machine calls it.
    /// </summary>
    public void ShowGUI()
    {
        m_battle.BattleGUI.TopGuiCanBeVisible = true;
        m_battle.BattleGUI.MarketplaceCanBeVisible = true;
    }

    /// <summary>
    /// Hides the top bar and marketplace together. Steps that then need only one of them turn that
    /// flag back on directly.
    /// </summary>
    public void HideGUI()
    {
        m_battle.BattleGUI.TopGuiCanBeVisible = false;
        m_battle.BattleGUI.MarketplaceCanBeVisible = false;
    }

    /// <summary>
    /// Finds the building place on the player's side that is nearest the enemy base. For Order the
    /// distance is measured from the main camp; for any other side it is measured from the castle.
    /// </summary>
    public LevelObjModel GetNearestBuildingPlace()
    {
        // Assumes at least one base object of the chosen kind exists in the level.
        var eBase = (m_eSide == ESide.Order) ? ELevelObj.MainCamp : ELevelObj.Castle;
        var pBase = m_world.LevelObjs.List(eBase).First.Value;
        var pNearestPlace = m_world.LevelObjs.FindNearestLevelObjToPos(pBase.Position, ELevelObj.BuildingPlace, m_eSide);

        return pNearestPlace;
    }

    /// <summary>
    /// One loop of the drag demo: pick at the start point, travel to TargetDragPos, release there,
    /// then reset and repeat. Whenever a marketplace item is selected, the loop is cut short and
    /// the hand hides.
    /// </summary>
    public void UpdateHandMovement(FixedPoint fDeltaTime)
    {
        // While the player is already dragging an item, the demo resets to its beginning, so it
        // restarts cleanly once the item is dropped.
        if (m_marketplace.SelectedItem != null)
        {
            m_HandMovementPhase.Value = Phase.MIN;
            m_HandPickReleasePhase.Value = Phase.MIN;
            SpriteHand.Alpha = 0;
            return;
        }

        // Pick stage, at the start point while the travel phase is at MIN. The hand shows as
        // pressed once the pick phase passes 0.6.
        if (m_HandMovementPhase.IsAtMin() && !m_HandPickReleasePhase.IsAtMax()) // pick animation
        {
            m_HandPickReleasePhase.Increment(fDeltaTime, Global.Consts.Tutorial.Demo.PickDuration);
            m_vHandPos = m_vHandStartingPos;

            if (m_HandPickReleasePhase.Value > 0.6f)
            {
                MoveHand(true);
            }
            else
            {
                MoveHand(false);
            }
        }
        else if (m_HandMovementPhase.IsAtMax() && !m_HandPickReleasePhase.IsAtMin())//release animation
        {
            // Release stage, at the target. The same phase now counts down, and the hand stays
            // pressed until it drops to 0.3.
            m_HandPickReleasePhase.Decrement(fDeltaTime, Global.Consts.Tutorial.Demo.ReleaseDuration);
            m_vHandPos = m_marketplace.TargetDragPos;

            if (m_HandPickReleasePhase.Value > 0.3f)
            {
                MoveHand(true);
            }
            else
            {
                MoveHand(false);
            }
        }
        else if(!m_HandMovementPhase.IsAtMax()) // move animation
        {
            // Travel stage. It is reached when the pick phase is full and the travel phase is not;
            // the hand is drawn pressed throughout.
            m_HandMovementPhase.Increment(fDeltaTime, Global.Consts.Tutorial.Demo.NormalDuration);
            // Squaring the phase eases in: at a phase value of 0.5 the hand has covered 0.25 of
            // the distance, and at 0.9 it has covered 0.81.
            m_vHandPos = FixedVector2.Lerp(
                m_vHandStartingPos,
                m_marketplace.TargetDragPos,
                MathFixed.Pow(m_HandMovementPhase.Value, 2));

            MoveHand(true);
        }
        else
        {
            // Travel is full and release is done, so the travel phase returns to MIN and the next
            // frame starts a new pick.
            m_HandMovementPhase.Value = Phase.MIN;
            MoveHand(false);
        }
    }

    #region ARROWS
    /// <summary>
    /// Bounce curve for the arrows. It is 0 at phase 0 and phase 1 and peaks at 1 at phase 0.5; for
    /// example 0.25 gives 0.25 and 0.75 gives 0.25.
    /// </summary>
    protected FixedPoint ArrowDelta(FixedPoint fPhase)
    {
        FixedPoint fDelta;
        if (fPhase < 0.5f)
        {
            // Both halves meet at 0.5 with value 1, so the arrow has no jump at mid cycle.
            fDelta = 4 * fPhase * fPhase;
        }
        else
        {
            fDelta = 4 * (1 - fPhase) * (1 - fPhase);
        }

        return fDelta;
    }

    /// <summary>
    /// Scale during the arrow grow-in: a straight line from LinearMin to LinearMax, plus a sine
    /// bump scaled by SinMult.
    /// </summary>
    protected FixedPoint GetArrowsScale(FixedPoint phaseValue)
    {
        FixedPoint fLinearPart = MathFixed.Lerp(
            Global.Consts.Tutorial.Narrator.Scale.LinearMin,
            Global.Consts.Tutorial.Narrator.Scale.LinearMax,
            phaseValue);

        // The sine term is zero at phase 0 and phase 1 and peaks where the cubed phase is 0.5, at
        // a phase of about 0.79. The start and end scales are therefore exactly LinearMin and
        // LinearMax.
        FixedPoint fSinPart = MathFixed.Sin(phaseValue * phaseValue * phaseValue * MathFixed.PI) * Global.Consts.Tutorial.Narrator.Scale.SinMult;

        return fLinearPart + fSinPart;
    }

    /// <summary>
    /// Per frame, it advances the grow-in and the looping bounce, then places each arrow at its
    /// base position shifted along its own rotation by the bounce amount.
    /// </summary>
    protected void UpdateArrows(FixedPoint fDeltaTime)
    {
        // The grow-in runs 2.5 times faster than FadeInDuration on its own.
        if (MakeArrowsAppear)
        {
            m_ArrowAppearingPhase.Increment(fDeltaTime, Global.Consts.Tutorial.Arrow.FadeInDuration / 2.5f);
        }

        // The bounce phase loops, so the arrows keep moving for as long as this runs.
        m_ArrowMovementPhase.IncrementCycled(fDeltaTime, Global.Consts.Tutorial.Arrow.AnimationDuration);
        var fDelta = ArrowDelta(m_ArrowMovementPhase.Value);

        for (int i = 0; i < SpriteArrows.Length; i++)
        {
            FixedPoint fSinOfRotation = MathFixed.Sin(SpriteArrows[i].Rotation);
            FixedPoint fCosOfRotation = MathFixed.Cos(SpriteArrows[i].Rotation);
            // vMoveTo and vMoveFrom are the base position plus and minus the same vector, so the
            // midpoint used below is always the base position itself.
            FixedVector2 vRotationVector = new FixedVector2(fCosOfRotation, fCosOfRotation) * Global.Consts.Tutorial.Arrow.MovementMultiplier;

            FixedVector2 vMoveTo = m_vArrowPos[i] + vRotationVector;
            FixedVector2 vMoveFrom = m_vArrowPos[i] - vRotationVector;

            FixedPoint fX = fDelta * Global.Consts.Tutorial.Arrow.Movement * fCosOfRotation;
            FixedPoint fY = fDelta * Global.Consts.Tutorial.Arrow.Movement * fSinOfRotation;

            // The final position is the base position plus the bounce offset along cos and sin of
            // the rotation. With a bounce value of 1 the arrow sits Movement units along its
            // heading.
            SpriteArrows[i].CenterPos = new FixedVector2((vMoveTo.x + vMoveFrom.x) / 2 + fX, (vMoveTo.y + vMoveFrom.y) / 2 + fY);

            // Scale changes only during the grow-in and only for arrows that are visible, so
            // hidden arrows keep their last scale.
            if (MakeArrowsAppear && SpriteArrows[i].Alpha != 0f)
            {
                SpriteArrows[i].Scale = GetArrowsScale(m_ArrowAppearingPhase.Value) * 1f;
            }
        }
    }
    #endregion

    /// <summary>
    /// Called when a level object is destroyed. Losing either the castle or the main camp clears
    /// the overlay, the story and all arrows, and adds one to the Sage achievement's progress.
    /// </summary>
    public void OnLevelObjDestroyed(ELevelObj eLevelObj)
    {
        if (eLevelObj == ELevelObj.Castle || eLevelObj == ELevelObj.MainCamp)
        {
            m_battle.Overlay.Hide();
            m_storyManager.HideStory();

            foreach (var pSprite in SpriteArrows)
            {
                pSprite.Alpha = 0;
            }

            // This achievement lookup runs for both the castle and the main camp.
            m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.Sage).Progress += 1;
        }

    }

    /// <summary>
    /// One-time preparation after construction. It sets the AI to stay home, sets the daytime,
    /// locks the three teachable items, creates the hand and three arrow sprites at the given
    /// depths, and sets the health of the main camp and scout tower.
    /// </summary>
    public void Setup(World world, int nHandDepth, int nArrowDepth)
    {
        // Sets the AI to stay in its castle. Cleanup resets it to normal AI.
        m_battle.AI.Tactician.Rules = Tactician.ERules.SitInCastle;

        m_battle.BattleTime.CurrentDayTime = EDayTime.Noon;
        // Starts at noon with the day-time phase at 0.85.
        m_battle.BattleTime.DayTimePhase.Value = 0.85f;

        DisableItem(EMarketplaceItem.Warrior_Knight);
        DisableItem(EMarketplaceItem.Warrior_Paladin);
        DisableItem(EMarketplaceItem.Building_GuardTower);

        m_battle.BattleGUI.AttackEnabled = false;

        // The hand sprite starts transparent; MoveHand makes it visible only while the demo runs.
        m_spriteHand = world.Sprites.Create();
        m_spriteHand.Texture = m_elements.m_texHandFloating;
        m_spriteHand.ResizeToTextureFix();
        m_spriteHand.Depth = nHandDepth;
        m_spriteHand.Alpha = 0f;

        // Offsets the hand by a third of its width and height (minus 5 times Stage.FixY
        // vertically), so MoveHand places the fingertip area rather than the sprite centre on the
        // target.
        m_vHandOffset = new FixedVector2(
            m_spriteHand.Width / 3 * Stage.FixX,
            m_spriteHand.Height / 3 - 5 * Stage.FixY);

        // Gives the main camp 100 health and the scout tower 50 before play begins.
        var pMainCamp = m_world.LevelObjs.List(ELevelObj.MainCamp).First.Value;
        pMainCamp.HealthNow = 100;
        pMainCamp.HealthMax = 100;

        var pScoutTower = m_world.LevelObjs.List(ELevelObj.ScoutTower).First.Value;
        pScoutTower.HealthNow = 50;
        pScoutTower.HealthMax = 50;

        // Exactly three arrows are created, all hidden. Only arrow 0 is used by the steps, while
        // UpdateArrows moves all three.
        m_spriteArrows = new Sprite2D[3];
        for (var i = 0; i < m_spriteArrows.Length; i++)
        {
            m_spriteArrows[i] = world.Sprites.Create();
            m_spriteArrows[i].Texture = m_elements.m_texOrderArrow;
            m_spriteArrows[i].ResizeToTextureFix();
            m_spriteArrows[i].Depth = nArrowDepth;
            m_spriteArrows[i].Alpha = 0f;
        }
    }

    /// <summary>
    /// Restores the normal AI when the tutorial battle is torn down.
    /// </summary>
    public void Cleanup()
    {
        m_battle.AI.Tactician.Rules = Tactician.ERules.NormalAI;
    }

    /// <summary>
    /// Applies the snapshot taken when the skip dialog opened, then clears it. Update calls this
    /// once, after the dialog has fully faded out.
    /// </summary>
    protected void RestoreTutorial()
    {
        // Visibility was saved as true or false, so each alpha comes back as 1 or 0, not its exact
        // earlier value.
        m_spriteHand.Alpha = m_previousState.m_bHandVisible ? 1 : 0;
        m_spriteArrows[0].Alpha = m_previousState.m_bArrowVisible ? 1 : 0;
        m_cinematicStrips.Alpha = m_previousState.m_bCinematicStripsVisible ? 1 : 0;

        m_messageHelper.Visible = m_previousState.m_bHelperVisible;

        m_storyManager.Skippable = m_previousState.m_bSkippable;

        // The story is re-shown only if it was showing; if it was not, it stays as HideTutorial
        // left it.
        if (m_previousState.m_bStoryVisible)
        {
            m_storyManager.ShowStory();
        }

        // An overlay that was visible but had type None is hidden rather than shown.
        if (m_previousState.m_bOverlayVisible && m_previousState.m_eOverlayType != Overlay.EType.None)
        {
            m_battle.Overlay.Show(m_previousState.m_eOverlayType);
        }
        else
        {
            m_battle.Overlay.Hide();
        }

        // HideTutorial froze the game, so it stays frozen only if it was frozen before the dialog
        // opened.
        if (!m_previousState.m_bFrozen)
        {
            m_battle.UnfreezeGame();
        }

        m_stylus.Enabled = m_previousState.m_bStylusEnabled;
        // Camera movement is always turned back on here, whatever it was before, because
        // HideTutorial always turned it off.
        m_battle.CameraSoul.MovementEnabled = true;

        // Clearing the snapshot stops Update from restoring it again on the next frame.
        m_previousState = null;
    }

    /// <summary>
    /// Clears the tutorial visuals while the skip dialog is open. It freezes the game behind a
    /// basic overlay and locks the camera. RestoreTutorial undoes this.
    /// </summary>
    protected void HideTutorial()
    {
        m_spriteHand.Alpha = 0;
        m_spriteArrows[0].Alpha = 0;
        m_storyManager.HideStory();
        m_cinematicStrips.Alpha = 0;

        // This overlay and freeze apply no matter what the current step had shown.
        m_battle.Overlay.Show(Overlay.EType.Basic);
        m_battle.FreezeGame();
        m_messageHelper.Visible = false;

        m_storyManager.Skippable = false;
        // Stops camera movement while the dialog is up; RestoreTutorial turns it back on.
        m_battle.CameraSoul.MovementEnabled = false;
    }

    /// <summary>
    /// Opens or closes the skip dialog. Closing is allowed at any time. Opening requires the dialog
    /// to be fully faded out and the battle not to be in its end state; it also takes the snapshot
    /// and hides the tutorial.
    /// </summary>
    public void ToggleSkipMessage()
    {
        if (m_dialogSkip.Visible)
        {
            m_dialogSkip.Visible = false;
        }
        else if (m_dialogSkip.VisibilityPhase.IsAtMin() && m_battle.GameState != EGameState.EndGame)
        {
            // The snapshot must be taken before HideTutorial runs, because HideTutorial changes
            // the very values being saved.
            m_dialogSkip.Visible = true;

            m_previousState = new PreviousState(
                m_spriteHand.Alpha != 0, m_spriteArrows[0].Alpha != 0, m_storyManager.Visible, 
                m_messageHelper.Visible, m_cinematicStrips.Alpha != 0,
                m_battle.Overlay.Visible, m_battle.Overlay.Type, m_battle.IsGameFrozen(), m_stylus.Enabled, m_storyManager.Skippable);

            // Hides everything right after saving, so the snapshot holds the state from before
            // hiding.
            HideTutorial();

            // Update skips the strips while the dialog is visible, so a zero-time update makes
            // their new alpha take effect right away.
            m_cinematicStrips.Update(0);
        }
    }

    /// <summary>
    /// Resume only closes the dialog. The scene is restored later by Update, once the dialog's
    /// fade-out reaches its minimum.
    /// </summary>
    protected void OnResumeTutorialButtonClick(object sender, EventArgs e)
    {
        ToggleSkipMessage();
    }

    /// <summary>
    /// Ends the tutorial from the skip dialog. The snapshot is dropped so nothing is restored, the
    /// battle is switched to the campaign map state, and the tutorial is marked complete.
    /// </summary>
    protected void OnSkipTutorialButtonClick(object sender, EventArgs e)
    {
        m_dialogSkip.Visible = false;
        // With the snapshot gone, Update's restore check stays false after the dialog fades.
        m_previousState = null;

        m_battle.GameState = EGameState.GoToCampaignMap;
        m_battle.UpdateSharedStateOnEndGame();

        m_battle.Game.SharedState.CompletedTutorial = true;

        // Fades out using the player's side.
        m_battle.Fade.StartFading(m_battle.Game.SharedState.Side, Fade.Type.FadeOut);

        m_battle.Game.LogTutorialSkip();
    }


    /// <summary>
    /// Per-frame entry point. The helper box and the dialog always tick. The tutorial itself
    /// advances only when the dialog's visibility phase is at its minimum and the dialog is not set
    /// visible.
    /// </summary>
    public void Update(FixedPoint fDeltaTime)
    {
        m_messageHelper.Update(fDeltaTime);
        
        m_dialogSkip.Update(fDeltaTime);
        // While the dialog is fading in, showing or fading out, the step machine, strips and
        // arrows all stand still.
        if (m_dialogSkip.VisibilityPhase.IsAtMin())
        {
            // Restoring waits until the fade-out is complete, so the saved scene does not come
            // back while the dialog is still on screen.
            if (m_previousState != null)
            {
                RestoreTutorial();
            }
            // On the frame the dialog is opened, its phase is still at the minimum, but Visible is
            // already true, so this check keeps the step machine from running that frame.
            if (!m_dialogSkip.Visible)
            {
                UpdateOrderTutorial(fDeltaTime);
                m_cinematicStrips.Update(fDeltaTime);
                UpdateArrows(fDeltaTime);
            }
        }
    }
}
