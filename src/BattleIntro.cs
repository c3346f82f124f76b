/*
 * Runs three scripted battle tutorials as frame-by-frame step machines, and the shared map number
 * picks which one: upgrading the castle, casting a repair, or unlocking the temple. Update is the
 * per-frame entry. Each tutorial method first runs UpdatePlayerInput. Then, only when no story
 * text is showing and the story manager's wait has run out, it executes the step named by
 * m_nIntroPart and usually advances it by one. Steps flip switches on the battle, its input, GUI,
 * overlay and story manager, and they restrict the marketplace, which Setup switches off at the
 * start and each EndIntro step re-enables. A hand sprite and arrow sprites show the player what to
 * tap, and HideIntro with RestoreIntro save and bring back that visible state around a pause.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Reflection.Obfuscation(ApplyToMembers = false)]
public class BattleIntro
{
    /// <summary>
    /// Set the first time the SpeedUpUI step runs, so its one-time setup is not repeated while that
    /// step keeps polling for the button. Nothing here clears it, so the setup happens once per
    /// instance; m_HaveToSpeedNormal below plays the same role for SpeedNormalUI.
    /// </summary>
    private bool m_HaveToSpeedUp = false;
    private bool m_HaveToSpeedNormal = false;

    /// <summary>
    /// Steps of the castle-upgrade tutorial in the order they run. m_nIntroPart is cast to this
    /// type and incremented, so inserting or reordering members changes the sequence. EndIntro
    /// advances into DoNothing, which is the resting state once the tutorial is over.
    /// </summary>
    protected enum ECastleUpgradePart
    {
        Start,
        IWantYouToFight,
        OneLastThing,
        AskToUpgradeCastle,
        MoveToCastleUpgrade,
        SetupCastleUpgrade,
        ScrollToCastle,
        AskToUpgradeCastle2,
        WaitForCastleUpgrade,
        RememberYouCanUpgrade,
        NowDestroyMainCamp,
        SpeedUpUI,
        SpeedNormalUI,
        EndIntro,
        DoNothing
    }

    /// <summary>
    /// Steps of the repair tutorial, read the same way through m_nIntroPart: order is the sequence,
    /// and DoNothing is the idle state after EndIntro.
    /// </summary>
    protected enum ERepairUsagePart
    {
        Start,
        OhNoOurBuildings,
        WeWillNotSurvive,
        ItsOkWeCanRepair,
        MoveToRepair,
        SetupRepair,
        ScrollToRepair,
        AskToRepair,
        WaitForRepair,
        TheseBuildings,
        NowLetsDefeat,
        EndIntro,
        DoNothing
    }

    /// <summary>
    /// Steps of the temple tutorial. Unlike the other two sequences, ClickUnlock can go back to
    /// WaitForPanel by assigning the index directly when the unlock did not happen.
    /// </summary>
    protected enum ETempleUnlockPart
    {
        Start,
        MLord,
        WeDontHaveTemple,
        UnlockTempleNow,
        SetupTempleUnlock,
        ScrollToTemple,
        ClickOnTemple,
        WaitForClick,
        WaitForPanel,
        ClickUnlock,
        EndIntro,
        DoNothing
    }

    /// <summary>
    /// Snapshot of what the tutorial showed when HideIntro ran. RestoreIntro reads it back once and
    /// then discards it. Visibility is kept as booleans, so a sprite that was half transparent
    /// comes back fully opaque.
    /// </summary>
    protected class PreviousState
    {
        public bool m_bHandVisible;
        public bool m_bArrowVisible;
        public bool m_bStoryVisible;
        public bool m_bCinematicStripsVisible;
        public Overlay.EType m_eOverlayType;
        public bool m_bOverlayVisible;
        public bool m_bFrozen;
        public bool m_bStylusEnabled;
        public bool m_bHelperVisible;

        /// <summary>
        /// The parameter order differs from the field order: story and helper come before the
        /// cinematic and overlay flags. Call sites must follow this list, as HideIntro does.
        /// </summary>
        public PreviousState
        (
            bool bHandVisible,
            bool bArrowVisible,
            bool bStoryVisible,
            bool bHelperVisible,
            bool bCinematicVisible,
            bool bOverlayVisible,
            Overlay.EType eOverlayType,
            bool bFrozen,
            bool bStylusEnabled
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
        }
    }

    protected Battle                    m_battle;
    protected TutorialElements          m_elements;
    protected Stylus                    m_stylus;
    protected World                     m_world;
    protected StoryManager              m_storyManager;
    protected BattleMarket              m_marketplace;
    protected BattleInput               m_battleInput;
    /// <summary>
    /// Side cached at construction, used by GetNearestBuildingPlace. UpdatePlayerInput reads
    /// SharedState.Side afresh each frame instead.
    /// </summary>
    protected ESide                     m_eSide;
    protected Texts                     m_texts;
    /// <summary>
    /// Index of the current step. All three tutorials share it and read it through whichever step
    /// enum the map selects. It starts at 0, which is Start in each enum.
    /// </summary>
    protected int                       m_nIntroPart;

    protected LevelObjModel             m_targetButchery;
    protected LevelObjModel             m_targetCastle;

    /// <summary>
    /// Point the hand demonstrates. MoveHand adds m_vHandOffset, which Setup computes from the hand
    /// sprite's size.
    /// </summary>
    protected FixedVector2              m_vHandPos;
    protected FixedVector2              m_vHandOffset;
    protected HelperMessageBox          m_messageHelper;
    protected Sprite2D                  m_spriteHand;
    protected bool                      m_bMakeArrowsAppear;
    /// <summary>
    /// Non-null only between HideIntro and the next RestoreIntro. Update uses the null check to
    /// decide whether a restore is pending.
    /// </summary>
    protected PreviousState             m_previousState;
    
    /// <summary>
    /// Caches the battle subsystems the steps touch every frame. It ends with HideGUI, so the top
    /// GUI and marketplace stay hidden until a step shows them.
    /// </summary>
    public BattleIntro(Battle battle)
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

        // Message box for the short "tap here" instructions that steps show with ShowInfo and hide
        // once the player complies. Update ticks it every frame, even while the tutorial steps are
        // paused.
        m_messageHelper = new HelperMessageBox
		(
			battle,
			battle.CommonElements.m_texContextHelp,
			battle.m_sndContextHelpPopup,
			battle.CommonElements.FontSmall,
			19
		);

        HideGUI();
    }

    public StoryManager StoryManager { get { return m_storyManager; } }

    /// <summary>
    /// Start point of each hand demonstration: horizontally centred, 60 scaled units above the
    /// bottom of the screen.
    /// </summary>
    protected FixedVector2 m_vHandStartingPos = new FixedVector2((FixedPoint)(Stage.ScreenWidth / 2), (FixedPoint)Stage.ScreenHeight - 60 * Stage.FixNoStretch);
    /// <summary>
    /// Progress of the hand travelling from the start point to the drag target. The pick/release
    /// phase below tracks the press at each end of that trip.
    /// </summary>
    protected Phase m_HandMovementPhase = new Phase();
    protected Phase m_HandPickReleasePhase = new Phase();

    protected Phase m_FollowPhase = new Phase();
    public Phase FollowPhase { get { return m_FollowPhase; } set { m_FollowPhase = value; } }

    /// <summary>
    /// Fills only while no hand demonstration is showing. Once full, the demonstration may restart
    /// even after purchases were made. Nothing in this class resets it.
    /// </summary>
    protected Phase m_suggestionDelayPhase = new Phase();

    protected FixedPoint m_fTimeMult = 1;
    public FixedPoint TimeMult { get { return m_fTimeMult; } set { m_fTimeMult = value; } }

    protected Phase m_ArrowAppearingPhase = new Phase();

    /// <summary>
    /// One stored centre per arrow, sized by the global arrow count. UpdateArrows bobs each arrow
    /// sprite around its entry.
    /// </summary>
    protected FixedVector2[] m_vArrowPos = new FixedVector2[Global.Consts.Tutorial.Arrow.Count];

    public Sprite2D SpriteHand { get { return m_spriteHand; } }
    public bool MakeArrowsAppear
    {
        get { return m_bMakeArrowsAppear; }
        set
        {
            // Only a change from false to true restarts the appearing phase, so setting true again
            // does not replay the scale pop.
            if (m_bMakeArrowsAppear != value)
            {
                m_bMakeArrowsAppear = value;

                if (m_bMakeArrowsAppear)
                {
                    m_ArrowAppearingPhase.Value = Phase.MIN;
                }
            }
        }
    }
    public FixedVector2[] ArrowPos { get { return m_vArrowPos; } }
    /// <summary>
    /// Setup replaces this with a three-element array of created sprites. Before Setup runs, the
    /// entries are null.
    /// </summary>
    protected Sprite2D[] m_spriteArrows = new Sprite2D[Global.Consts.Tutorial.Arrow.Count];
    public Sprite2D[] SpriteArrows { get { return m_spriteArrows; } }
    protected Phase m_ArrowMovementPhase = new Phase();

    /// <summary>
    /// Entries that DisableAllItems switched off, kept so EnableAllItems can give back what the
    /// player had. Nothing clears this list.
    /// </summary>
    protected List<MarketplaceItem> m_playerMarketItems = new List<MarketplaceItem>();

    /// <summary>
    /// Turns a 0..1 cycle phase into a bump that is 0 at both ends and 1 halfway. For example, 0.25
    /// gives 4×0.0625 = 0.25, 0.5 gives 1, and 0.75 gives 0.25 again. UpdateArrows scales it by the
    /// movement distance, so each arrow slides out and back once per cycle.
    /// </summary>
    protected FixedPoint ArrowDelta(FixedPoint fPhase)
    {
        FixedPoint fDelta;
        if (fPhase < (FixedPoint)0.5f)
        {
            fDelta = 4 * fPhase * fPhase;
        }
        else
        {
            fDelta = 4 * (1 - fPhase) * (1 - fPhase);
        }

        return fDelta;
    }

    /// <summary>
    /// Scale curve for the arrow pop-in: a linear ramp from LinearMin to LinearMax plus a sine
    /// term. The sine is zero at phase 0 and phase 1 (sin 0 and sin π) and strongest where phase³
    /// is 0.5, about phase 0.79. So the extra SinMult is strongest late in the animation and the
    /// scale ends exactly at LinearMax.
    /// </summary>
    protected FixedPoint GetArrowsScale(FixedPoint phaseValue)
    {

        FixedPoint fAdditionalLinearScale =

            MathFixed.Lerp
            (
                Global.Consts.Tutorial.Narrator.Scale.LinearMin,
                Global.Consts.Tutorial.Narrator.Scale.LinearMax,
                phaseValue
            );

        FixedPoint fSinMult =

            MathFixed.Sin
                (
                    phaseValue * phaseValue * phaseValue * MathFixed.PI
                )
                    * Global.Consts.Tutorial.Narrator.Scale.SinMult;

        return fAdditionalLinearScale + fSinMult;
    }

    /// <summary>
    /// Advances the shared arrow phases once per frame, then places and scales every arrow sprite
    /// from them. Arrows are hidden or shown only through their alpha, which steps set elsewhere.
    /// </summary>
    protected void UpdateArrows(FixedPoint fDeltaTime)
    {
        if (MakeArrowsAppear)
        {
            // The duration is divided by 2.5, so the pop-in takes 40% of the configured fade-in
            // time.
            m_ArrowAppearingPhase.Increment(fDeltaTime, Global.Consts.Tutorial.Arrow.FadeInDuration / (FixedPoint)2.5f);
        }

        // The cycled increment wraps back to the start, so the bob repeats for as long as this
        // runs.
        m_ArrowMovementPhase.IncrementCycled(fDeltaTime, Global.Consts.Tutorial.Arrow.AnimationDuration);

        FixedPoint fDelta = ArrowDelta(m_ArrowMovementPhase.Value);

        for (int i = 0; i < SpriteArrows.Length; i++)
        {
            // The same offset is added to and then subtracted from the stored position, so the
            // midpoint taken below is m_vArrowPos[i] itself. The visible motion comes only from
            // the ArrowDelta term.
            FixedVector2 vRotDir1 =
                new FixedVector2(MathFixed.Cos(SpriteArrows[i].Rotation), MathFixed.Cos(SpriteArrows[i].Rotation))
                    * Global.Consts.Tutorial.Arrow.MovementMultiplier;

            FixedVector2 vArrowPos1 = m_vArrowPos[i] + vRotDir1;

            FixedVector2 vRotDir2 =
                new FixedVector2(MathFixed.Cos(SpriteArrows[i].Rotation), MathFixed.Cos(SpriteArrows[i].Rotation))
                    * Global.Consts.Tutorial.Arrow.MovementMultiplier;

            FixedVector2 vArrowPos2 = m_vArrowPos[i] - vRotDir2;

            // That term pushes the arrow along the (cos, sin) direction of its rotation by
            // ArrowDelta times Movement. At mid-cycle, where the delta is 1, the arrow is a full
            // Movement away from its stored point.
            SpriteArrows[i].CenterPos =
                new FixedVector2
                (
                    (vArrowPos1.x + vArrowPos2.x) / 2,
                    (vArrowPos1.y + vArrowPos2.y) / 2
                )
                +
                (
                    fDelta * Global.Consts.Tutorial.Arrow.Movement *
                    new FixedVector2
                    (
                        MathFixed.Cos(SpriteArrows[i].Rotation),
                        MathFixed.Sin(SpriteArrows[i].Rotation)
                    )
                );

            if (MakeArrowsAppear)
            {
                // Only arrows currently visible get the pop-in scale. Hidden ones keep whatever
                // scale they had.
                if (SpriteArrows[i].Alpha != 0)
                {
                    SpriteArrows[i].Scale = GetArrowsScale(m_ArrowAppearingPhase.Value) * 1;
                }
            }
        }
    }

    /// <summary>
    /// Picks the touching or floating texture to show a press, forces the hand fully opaque, and
    /// places it at m_vHandPos plus the Setup offset. Callers set m_vHandPos first.
    /// </summary>
    public void MoveHand(bool bIsDown)
    {
        if (bIsDown)
            SpriteHand.Texture = m_elements.m_texHandTouching;
        else
            SpriteHand.Texture = m_elements.m_texHandFloating;

        SpriteHand.Alpha = 1;
        SpriteHand.CenterPos = m_vHandPos + m_vHandOffset;
    }

    /// <summary>
    /// Switches on every marketplace entry of this kind, not only the first match, and calls
    /// UpdateItemAvailability on each one changed.
    /// </summary>
    public void EnableItem(EMarketplaceItem eItem)
    {
        foreach (MarketplaceItem item in m_marketplace.AllItems)
        {
            if (item.Item == eItem)
            {
                item.Available = true;
                item.UpdateItemAvailability();
            }
        }
    }

    /// <summary>
    /// Items switched off only through this method are not recorded. EnableAllItems brings them
    /// back only if DisableAllItems had already recorded them.
    /// </summary>
    public void DisableItem(EMarketplaceItem eItem)
    {
        foreach (MarketplaceItem item in m_marketplace.AllItems)
        {
            if (item.Item == eItem)
            {
                item.Available = false;
                item.UpdateItemAvailability();
            }
        }
    }

    /// <summary>
    /// Only entries that are currently available get switched off and recorded. A second call adds
    /// nothing unless some were re-enabled in between, in which case they are appended again.
    /// </summary>
    public void DisableAllItems()
    {
        foreach (MarketplaceItem item in m_marketplace.AllItems)
        {
            if (item.Available)
            {
                item.Available = false;
                m_playerMarketItems.Add(item);
                item.UpdateItemAvailability();
            }
        }
    }

    /// <summary>
    /// Re-enables by item kind through EnableItem, so every entry of a recorded kind comes back on.
    /// That includes one later switched off with DisableItem. The list is kept, so repeated calls
    /// set the same flags again.
    /// </summary>
    public void EnableAllItems()
    {
        foreach (MarketplaceItem item in m_playerMarketItems)
        {
            EnableItem(item.Item);
        }
    }

    /// <summary>
    /// Runs only while the story manager is not Hideable, which the steps use to mean that a player
    /// action is awaited. It keeps the hand demonstration going while a purchase is expected. As
    /// soon as any armed action is seen, it sets Hideable and hides the story, which also stops
    /// these checks on later frames.
    /// </summary>
    public void UpdatePlayerInput(FixedPoint fDeltaTime)
    {
        if (!m_storyManager.Hideable)
        {
            // Attack counts when the player's own side is set to spawn warriors and ClickAttack is
            // armed. For example, playing Order with SpawnOrderWarriors true and ClickAttack true
            // satisfies it. The defend check below uses the same spawn flag, but false.
            bool bStatusALPlayerAttacking =
                ((m_battle.Game.SharedState.Side == ESide.Order)
                ? m_battle.SpawnOrderWarriors
                : m_battle.SpawnChaosWarriors) && m_storyManager.ClickAttack;

            bool bStatusARPlayerDefending =
                !((m_battle.Game.SharedState.Side == ESide.Order)
                ? m_battle.SpawnOrderWarriors
                : m_battle.SpawnChaosWarriors) && m_storyManager.ClickDefend;

            // Targeting counts when the enemy side's targeted list is not empty: the Chaos list
            // for an Order player, the Order list otherwise.
            bool bStatusDPlayerAttacking = (m_battle.Game.SharedState.Side == ESide.Order)
                        ? ((m_battle.TargetingManager.m_targetedChaosModelsList.Count > 0) && m_storyManager.ClickTarget)
                        : ((m_battle.TargetingManager.m_targetedOrderModelsList.Count > 0) && m_storyManager.ClickTarget);

            // Purchase goals need more than two, so they are met by the third tower or paladin.
            // The two checks below instead detect that none has been bought yet.
            bool bStatusTPlayerPurchasedTowers = (m_battle.BattleStatistics.PurchasedGuardTowers > 2 && m_storyManager.PurchaseTower);
            bool bStatusPPlayerPurchasedPaladins = (m_battle.BattleStatistics.PurchasedPaladins > 2 && m_storyManager.PurchasePaladins);

            bool bStatusSuggestedTowersToBePurchased = (m_battle.BattleStatistics.PurchasedGuardTowers == 0 && m_storyManager.PurchaseTower);
            bool bStatusSuggestedPaladinsToBePurchased = (m_battle.BattleStatistics.PurchasedPaladins == 0 && m_storyManager.PurchasePaladins);

            bool bStatusPlayerPurchasingPaladinsOrTowers = m_storyManager.PurchaseTower || m_storyManager.PurchasePaladins;



            bool bStatusClickSpeedUp = m_storyManager.ClickSpeedUpBtn;
            bool bStatusClickNormal = m_storyManager.ClickNormalBtn;




            // The hand demonstration runs while a purchase is expected and either nothing has been
            // bought yet or the suggestion delay has filled. For example, after the first paladin
            // the demonstration stops, the else branch fills the delay over SuggestionDelay, and
            // then the demonstration resumes for good.
            if (bStatusPlayerPurchasingPaladinsOrTowers && (m_suggestionDelayPhase.IsAtMax() || bStatusSuggestedTowersToBePurchased || bStatusSuggestedPaladinsToBePurchased))
            {
                UpdateHandMovement(fDeltaTime);
            }
            else
            {
                // While the delay fills, the hand is hidden and both phases are reset, so the next
                // demonstration starts from the pick stage.
                m_suggestionDelayPhase.Increment(fDeltaTime, Global.Consts.Tutorial.SuggestionDelay);

                m_HandMovementPhase.Value = Phase.MIN;
                m_HandPickReleasePhase.Value = Phase.MIN;
                SpriteHand.Alpha = 0;
            }

            if (bStatusALPlayerAttacking ||
                bStatusARPlayerDefending ||
                bStatusDPlayerAttacking ||
                bStatusTPlayerPurchasedTowers ||
                bStatusPPlayerPurchasedPaladins ||
                bStatusClickNormal ||
                bStatusClickSpeedUp)
            {
                m_storyManager.Hideable = true;
                m_storyManager.HideStory();
            }
        }
    }

    /// <summary>
    /// At most one step executes per frame, and only when no story is visible and the story wait
    /// has finished. Story steps call Wait, so the next step begins only after the player dismisses
    /// the text and the wait runs out. Polling steps (scrolling, waiting for the upgrade, the two
    /// speed buttons) stay on the same index until their condition holds.
    /// </summary>
    public void UpdateCastleUpgradeTutorial(FixedPoint fDeltaTime)
    {
        UpdatePlayerInput(fDeltaTime);

        if (!m_battle.StoryManager.Visible && m_battle.StoryManager.WaitPhase.IsAtMax())
        {
            FixedVector3 vBattlePos;
            // Shared by the cases that move the camera; each one assigns them before use.
            FixedPoint fCameraShiftingDuration = 0;

            switch ((ECastleUpgradePart)m_nIntroPart)
            {
                // Locks selection, input and market scrolling before any text appears, then waits
                // 1 before the first story line.
                case ECastleUpgradePart.Start:
                    {
                        m_battle.SelectingEnabled = false;
                        m_battleInput.BattleMarket.SelectingEnabled = false;
                        m_battleInput.Enabled = false;
                        m_battleInput.MarketScrollEnabled = false;

                        m_storyManager.Wait(1);

                        ++m_nIntroPart;
                    }
                    break;
                case ECastleUpgradePart.IWantYouToFight:
                    {
                        m_storyManager.Skippable = true;
                        m_storyManager.CustomPos = Global.Consts.Tutorial.Position.Left;
                        m_storyManager.Narrator = ETutorialNarrator.OrderExperiencedCommander;
                        m_storyManager.ShowStory(m_texts.GetText("IWantYouToFight"));
                        m_battle.Overlay.Show(Overlay.EType.Basic);

                        // The game is frozen from here through the story lines and stays frozen
                        // until WaitForCastleUpgrade unfreezes it.
                        m_battle.FreezeGame();

                        m_storyManager.Wait();

                        ++m_nIntroPart;
                    }
                    break;

                case ECastleUpgradePart.OneLastThing:
                    {
                        m_storyManager.Skippable = true;
                        m_storyManager.ShowStory(m_texts.GetText("OneLastThing"));
                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_storyManager.Wait();

                        ++m_nIntroPart;
                    }
                    break;

                case ECastleUpgradePart.AskToUpgradeCastle:
                    {
                        m_storyManager.Skippable = true;
                        m_storyManager.ShowStory(m_texts.GetText("UpgradeOurCastle"));
                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_storyManager.Wait();

                        ++m_nIntroPart;
                    }
                    break;

                // Aims the camera at mid-height of the first castle in the list. The step does not
                // wait for the camera to arrive: the marketplace setup runs on the next frame that
                // passes the gate.
                case ECastleUpgradePart.MoveToCastleUpgrade:
                    {
                        m_storyManager.Skippable = false;
                        m_battle.Overlay.Hide();

                        LevelObjModel castle = m_world.LevelObjs.List(ELevelObj.Castle).First.Value;

                        vBattlePos = castle.Position + new FixedVector3(0, castle.Height / 2, 0);

                        // Travel time grows with distance: the required move's length is divided
                        // by 12, so a move of length 36 takes 3.
                        fCameraShiftingDuration = m_battle.CameraSoul.MoveRequiredToLookAt(vBattlePos).Magnitude() / 12;
                        m_battle.CameraSoul.MoveToLookAtPos(vBattlePos, fCameraShiftingDuration);

                        ++m_nIntroPart;
                    }
                    break;


                case ECastleUpgradePart.SetupCastleUpgrade:
                    {
                        // Since Setup switched every item off, the castle is the only entry
                        // enabled here. The scroll toward it is prepared for the next step.
                        m_battle.BattleGUI.MarketplaceCanBeVisible = true;

                        EnableItem(EMarketplaceItem.Building_Castle);
                        m_marketplace.SetupScrollToMarketplaceItem(EMarketplaceItem.Building_Castle);

                        ++m_nIntroPart;
                    }
                    break;

                case ECastleUpgradePart.ScrollToCastle:
                    {
                        // Scrolls a little each frame until the castle sits in the centre. It then
                        // sets TargetDragPos (x 400, y MaxWarriorDragDistY, both scaled), which
                        // UpdateHandMovement uses as the hand's destination.
                        if (m_marketplace.CenterItem != EMarketplaceItem.Building_Castle)
                        {
                            m_marketplace.ScrollMarketplaceToItem(fDeltaTime, EMarketplaceItem.Building_Castle);
                        }
                        else
                        {
                            m_marketplace.TargetDragPos = new FixedVector2(400 * Stage.FixX, Global.Consts.Tutorial.MaxWarriorDragDistY * Stage.FixY);
                            ++m_nIntroPart;
                        }
                    }
                    break;

                // Hideable false turns the UpdatePlayerInput checks back on. PurchasePaladins
                // marks a purchase as expected, which starts the hand demonstration. Free dragging
                // stays off while LimitedItemDrag is set.
                case ECastleUpgradePart.AskToUpgradeCastle2:
                    {
                        m_battle.FreezeGame();
                        m_messageHelper.ShowInfo
                        (
                            new FixedVector2(200 * Stage.FixNoStretch, Stage.ScreenHeight / 2),
                                             m_texts.GetText("UpgradeTheCastle")
                        );
                        m_battle.Overlay.Show(Overlay.EType.BuyWarriors);
                        m_storyManager.Hideable = false;
                        m_storyManager.PurchasePaladins = true;
                        m_storyManager.Skippable = true;
                        m_battleInput.Enabled = true;
                        m_battleInput.DragEnabled = false;
                        m_battleInput.LimitedItemDrag = true;

                        ++m_nIntroPart;
                    }
                    break;


                // Polls the battle statistic each frame, and any upgrade above zero ends the wait.
                // Clearing PurchasePaladins stops the hand demonstration, and the game runs
                // unfrozen during the 1 wait before the reminder.
                case ECastleUpgradePart.WaitForCastleUpgrade:
                    {
                        if (m_battle.BattleStatistics.UpgradedCastle > 0)
                        {
                            m_messageHelper.Hide();

                            SpriteHand.Alpha = 0;

                            m_storyManager.PurchasePaladins = false;
                            m_storyManager.Skippable = false;

                            m_battleInput.Enabled = false;
                            m_battle.UnfreezeGame();
                            m_battle.Overlay.Hide();

                            m_storyManager.Wait(1);

                            ++m_nIntroPart;
                        }
                    }
                    break;

                // Hideable true keeps UpdatePlayerInput idle during the plain story lines that
                // follow.
                case ECastleUpgradePart.RememberYouCanUpgrade:
                    {
                        m_battle.FreezeGame();

                        HideGUI();

                        m_storyManager.Skippable = true;
                        m_storyManager.Hideable = true;
                        m_storyManager.ShowStory(m_texts.GetText("RememberYouCanUpgrade"));
                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_storyManager.Wait();

                        ++m_nIntroPart;
                    }
                    break;

                case ECastleUpgradePart.NowDestroyMainCamp:
                    {
                        m_storyManager.Skippable = true;
                        m_storyManager.ShowStory(m_texts.GetText("NowDestroyMainCamp"));
                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_storyManager.Wait();

                        ++m_nIntroPart;
                    }
                    break;

                // The setup runs once, guarded by m_HaveToSpeedUp, while the button check runs
                // every frame, because no story is shown to close the gate. On the frame the flag
                // is set, UpdatePlayerInput has already run, hidden the story and set Hideable.
                // This case then advances and clears the flag, so the next step does not see a
                // stale click.
                case ECastleUpgradePart.SpeedUpUI:
                {
                    if(m_HaveToSpeedUp == false)
                    {
                        m_HaveToSpeedUp = true;

                        ShowGUI();
                        m_battle.Overlay.Show(Overlay.EType.SeeedUp);
                        m_battle.FreezeGame();
                        m_messageHelper.ShowInfo
                            (
                            new FixedVector2(200 * Stage.FixNoStretch, Stage.ScreenHeight / 2),
                            "点击加快游戏进行速度"
                            );
                        
                        m_storyManager.Hideable = false;
                        m_storyManager.Skippable = true;
                        m_battleInput.Enabled = true;
                        m_battleInput.DragEnabled = false;
                    }

                    if(m_storyManager.ClickSpeedUpBtn == true)
                    {
                        ++m_nIntroPart;

                        m_storyManager.ClickSpeedUpBtn = false;
                    }
                }
                break;

                // Same pattern for ClickNormalBtn. Setting Hideable false again re-arms the click
                // check in UpdatePlayerInput.
                case ECastleUpgradePart.SpeedNormalUI:
                {
                    if (m_HaveToSpeedNormal == false)
                    {
                        m_HaveToSpeedNormal = true;

                        ShowGUI();
                        m_battle.Overlay.Show(Overlay.EType.SeeedUp);
                        m_battle.FreezeGame();
                        m_messageHelper.ShowInfo
                            (
                            new FixedVector2(200 * Stage.FixNoStretch, Stage.ScreenHeight / 2),
                            "再次点击恢复正常速度"
                            );

                        m_storyManager.Hideable = false;
                        m_storyManager.Skippable = true;
                        m_battleInput.Enabled = true;
                        m_battleInput.DragEnabled = false;
                    }

                    if (m_storyManager.ClickNormalBtn == true)
                    {
                        ++m_nIntroPart;

                        m_storyManager.ClickNormalBtn = false;
                    }
                }
                break;

                // Lifts every restriction the steps imposed, gives back the player's marketplace
                // items and clears HasBattleIntro. Advancing into DoNothing makes this run only
                // once.
                case ECastleUpgradePart.EndIntro:
                {
                    m_messageHelper.Hide();
                    ShowGUI();
                    EnableAllItems();

                    m_battle.GameplayMusic.ForcePlayPauseMusic = false;
                    m_battle.UnfreezeGame();
                    m_battle.Overlay.Hide();

                    m_battle.SelectingEnabled = true;
                    m_battleInput.Enabled = true;
                    m_battleInput.MarketScrollEnabled = true;

                    m_battleInput.DragEnabled = true;
                    m_battleInput.LimitedItemDrag = false;
                    m_battle.BattleGUI.AttackEnabled = true;
                    m_battle.HasBattleIntro = false;
                    m_battle.BattleGUI.ScreenshotBtnCanBeVisible = true;

                    m_battleInput.BattleMarket.SelectingEnabled = true;

                    ++m_nIntroPart;
                }
                break;

                case ECastleUpgradePart.DoNothing:
                break;
            }
        }
    }

    /// <summary>
    /// Uses the same gate and one-step-per-frame flow as the other tutorials. Here the player is
    /// steered through the purchase panel: the method treats IsAtMin of its visibility phase as
    /// closed and IsAtMax as fully open.
    /// </summary>
    public void UpdateTempleUnlockTutorial(FixedPoint fDeltaTime)
    {
        UpdatePlayerInput(fDeltaTime);

        if (!m_battle.StoryManager.Visible && m_battle.StoryManager.WaitPhase.IsAtMax())
        {
            switch ((ETempleUnlockPart)m_nIntroPart)
            {
                case ETempleUnlockPart.Start:
                    {
                        m_battle.SelectingEnabled = false;
                        m_battleInput.Enabled = false;
                        m_battleInput.MarketScrollEnabled = false;
                        m_battle.BattleGUI.ScreenshotBtnCanBeVisible = false;
                        // Limits market selection to the temple until EndIntro clears it.
                        m_battleInput.BattleMarket.OnlyTempleSelectable = true;
                        
                        m_storyManager.Wait(1);

                        ++m_nIntroPart;
                    }
                    break;

                case ETempleUnlockPart.MLord:
                    {
                        m_storyManager.Skippable = true;
                        m_storyManager.Narrator = ETutorialNarrator.OrderGirlScared;

                        m_storyManager.ShowStory(m_texts.GetText("MLord"));

                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_battle.FreezeGame();

                        m_storyManager.Wait();

                        ++m_nIntroPart;
                    }
                    break;

                case ETempleUnlockPart.WeDontHaveTemple:
                    {
                        m_storyManager.Skippable = true;
                        m_storyManager.Narrator = ETutorialNarrator.OrderSoldier;

                        m_storyManager.ShowStory(m_texts.GetText("Unfortunately"));

                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_battle.FreezeGame();

                        m_storyManager.Wait();

                        ++m_nIntroPart;
                    }
                    break;

                case ETempleUnlockPart.UnlockTempleNow:
                    {
                        m_storyManager.Skippable = true;
                        m_storyManager.CustomPos = Global.Consts.Tutorial.Position.Left;
                        m_storyManager.Narrator = ETutorialNarrator.OrderExperiencedCommander;
                        m_storyManager.ShowStory(m_texts.GetText("WeCanUnlock"));
                        m_battle.Overlay.Show(Overlay.EType.Basic);

                        m_battle.FreezeGame();

                        m_storyManager.Wait();

                        ++m_nIntroPart;
                    }
                    break;

                // Unlike the other tutorials, the temple item is not enabled here. Its
                // availability is the outcome that ClickUnlock checks through IsItemAvailable.
                case ETempleUnlockPart.SetupTempleUnlock:
                    {
                        m_battle.BattleGUI.MarketplaceCanBeVisible = true;

                        m_marketplace.SetupScrollToMarketplaceItem(EMarketplaceItem.Building_Temple);

                        ++m_nIntroPart;
                    }
                    break;

                case ETempleUnlockPart.ScrollToTemple:
                    {
                        if (m_marketplace.CenterItem != EMarketplaceItem.Building_Temple)
                        {
                            m_marketplace.ScrollMarketplaceToItem(fDeltaTime, EMarketplaceItem.Building_Temple);
                        }
                        else
                        {
                            m_marketplace.TargetDragPos = new FixedVector2(400 * Stage.FixX, Global.Consts.Tutorial.MaxWarriorDragDistY * Stage.FixY);
                            ++m_nIntroPart;
                        }
                    }
                    break;

                case ETempleUnlockPart.ClickOnTemple:
                    {
                        m_battle.FreezeGame();
                        m_messageHelper.ShowInfo
                        (
                            new FixedVector2(200 * Stage.FixNoStretch, Stage.ScreenHeight / 2),
                            m_texts.GetText("TapOnTemple")
                        );
                        m_battle.Overlay.Show(Overlay.EType.ShowTemple);
                        m_storyManager.Skippable = true;
                        m_battleInput.Enabled = true;
                        m_battleInput.DragEnabled = false;
                        m_battleInput.LimitedItemDrag = true;

                        // The panel stays in tutorial mode until EndIntro turns it off.
                        m_battle.BattleGUI.InGamePurchasePanel.TutorialMode = true;

                        ++m_nIntroPart;
                    }
                    break;

                // Advances as soon as the panel's visibility leaves its minimum, that is, once the
                // player's tap has started opening it. Overlay updates are stopped while the panel
                // is handled.
                case ETempleUnlockPart.WaitForClick:
                    {
                        if (!m_battle.BattleGUI.InGamePurchasePanel.VisibilityPhase.IsAtMin())
                        {
                            m_battle.Overlay.Show(Overlay.EType.Basic);
                            m_battle.Overlay.UpdateEnabled = false;
                            m_messageHelper.Hide();

                            ++m_nIntroPart;
                        }
                    }
                    break;

                // Until the panel is fully open, its Visible flag is forced on each frame. Once it
                // is open, arrow 0 is pointed at a fixed scaled position with rotation 4 and the
                // GUI is hidden.
                case ETempleUnlockPart.WaitForPanel:
                    {
                        if (m_battle.BattleGUI.InGamePurchasePanel.VisibilityPhase.IsAtMax())
                        {
                            m_vArrowPos[0] = new FixedVector2(645 * Stage.FixNoStretch, 400 * Stage.FixY);
                            m_spriteArrows[0].Alpha = 1;
                            m_spriteArrows[0].Rotation = 4;

                            HideGUI();

                            ++m_nIntroPart;
                        }
                        else
                        {
                            m_battle.BattleGUI.InGamePurchasePanel.Visible = true;
                        }
                    }
                    break;

                // When the panel starts closing, the arrow is hidden and the plain overlay
                // returns. When it is fully closed, the branch below depends on whether the temple
                // has become available.
                case ETempleUnlockPart.ClickUnlock:
                    {
                        if (!m_battle.BattleGUI.InGamePurchasePanel.VisibilityPhase.IsAtMax())
                        {   
                            m_spriteArrows[0].Alpha = 0;
                            m_battle.Overlay.Show(Overlay.EType.Basic);
                            m_battle.BattleGUI.ScreenshotBtnCanBeVisible = false;

                            HideGUI();
                        }

                        if (m_battle.BattleGUI.InGamePurchasePanel.VisibilityPhase.IsAtMin())
                        {
                            if (IsItemAvailable(EMarketplaceItem.Building_Temple))
                            {
                                m_storyManager.Skippable = true;
                                m_storyManager.Narrator = ETutorialNarrator.OrderGirlNormal;
                                m_storyManager.ShowStory(m_texts.GetText("Wonderful"));
                                m_battle.Overlay.Show(Overlay.EType.Basic);
                                m_battle.Overlay.UpdateEnabled = true;

                                m_battle.FreezeGame();
                                m_battleInput.Enabled = true;

                                m_storyManager.Wait();

                                ++m_nIntroPart;
                            }
                            else
                            {   /*User has tried to click on the item and failed. Need to try again*/
                                if (!m_battle.IsGamePaused())
                                {   /*User closed the panel therefore giving back to him the ability to click on this*/
                                    m_battle.BattleGUI.InGamePurchasePanel.Visible = true;
                                    // Assigning the index directly sends the step machine back one
                                    // step, so the arrow is shown again once the panel is fully
                                    // reopened.
                                    m_nIntroPart = (int)ETempleUnlockPart.WaitForPanel;
                                }
                            }
                        }
                    }
                    break;

                // Ends the panel's tutorial mode and the temple-only selection, then performs the
                // same full unlock as the other EndIntro steps.
                case ETempleUnlockPart.EndIntro:
                    {
                        m_battle.BattleGUI.InGamePurchasePanel.TutorialMode = false;
                        m_battleInput.BattleMarket.OnlyTempleSelectable = false;
                        ShowGUI();
                        EnableAllItems();
                        
                        m_battle.GameplayMusic.ForcePlayPauseMusic = false;
                        m_battle.UnfreezeGame();
                        m_battle.Overlay.Hide();

                        m_battle.SelectingEnabled = true;
                        m_battleInput.Enabled = true;
                        m_battleInput.MarketScrollEnabled = true;

                        m_battleInput.DragEnabled = true;
                        m_battleInput.LimitedItemDrag = false;
                        m_battle.BattleGUI.AttackEnabled = true;
                        m_battle.HasBattleIntro = false;
                        m_battle.BattleGUI.ScreenshotBtnCanBeVisible = true;

                        m_battleInput.BattleMarket.SelectingEnabled = true;

                        ++m_nIntroPart;
                    }
                    break;

                case ETempleUnlockPart.DoNothing:
                    break;
            }
        }
    }

    /// <summary>
    /// Follows the castle-upgrade flow, but drives the repair enchantment and the RepairedBuildings
    /// counter, and frames the castle together with a cottage.
    /// </summary>
    public void UpdateRepairUsageTutorial(FixedPoint fDeltaTime)
    {
        UpdatePlayerInput(fDeltaTime);

        if (!m_battle.StoryManager.Visible && m_battle.StoryManager.WaitPhase.IsAtMax())
        {
            FixedVector3 vBattlePos;
            FixedPoint fCameraShiftingDuration = 0;

            switch ((ERepairUsagePart)m_nIntroPart)
            {
                case ERepairUsagePart.Start:
                    {
                        m_battle.SelectingEnabled = false;
                        m_battleInput.Enabled = false;
                        m_battleInput.MarketScrollEnabled = false;
                        m_battle.BattleGUI.ScreenshotBtnCanBeVisible = false;
                        m_battleInput.BattleMarket.SelectingEnabled = false;

                        m_storyManager.Wait(1);

                        ++m_nIntroPart;
                    }
                    break;

                case ERepairUsagePart.OhNoOurBuildings:
                    {
                        m_storyManager.Skippable = true;
                        m_storyManager.Narrator = ETutorialNarrator.OrderGirlScared;

                        m_storyManager.ShowStory(m_texts.GetText("OhNoOurBuildings"));

                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_battle.FreezeGame();

                        m_storyManager.Wait();

                        ++m_nIntroPart;
                    }
                    break;

                case ERepairUsagePart.WeWillNotSurvive:
                    {
                        m_storyManager.Skippable = true;
                        m_storyManager.Narrator = ETutorialNarrator.OrderSoldier;

                        m_storyManager.ShowStory(m_texts.GetText("WeWillNotSurvive"));

                        m_battle.Overlay.Show(Overlay.EType.Basic);

                        m_storyManager.Wait();

                        ++m_nIntroPart;
                    }
                    break;

                case ERepairUsagePart.ItsOkWeCanRepair:
                    {
                        m_storyManager.Skippable = true;
                        m_storyManager.CustomPos = Global.Consts.Tutorial.Position.Left;
                        m_storyManager.Narrator = ETutorialNarrator.OrderExperiencedCommander;
                        m_storyManager.ShowStory(m_texts.GetText("ItsOkWeCanRepair"));
                        m_battle.Overlay.Show(Overlay.EType.Basic);

                        m_storyManager.Wait();

                        ++m_nIntroPart;
                    }
                    break;

                case ERepairUsagePart.MoveToRepair:
                    {
                        m_storyManager.Skippable = false;
                        m_battle.Overlay.Hide();

                        LevelObjModel castle = m_world.LevelObjs.List(ELevelObj.Castle).First.Value;
                        LevelObjModel cottage = m_world.LevelObjs.List(ELevelObj.Cottage).First.Value;
                        // Camera borders are ignored for this framing move. TheseBuildings turns
                        // them back on.
                        m_battle.CameraSoul.IgnoreBorders = true;
                        // Looks at the midpoint of the first castle and the first cottage, raised
                        // by half the castle's height. For example, a castle at x 0 and a cottage
                        // at x 20 give x 10.
                        vBattlePos = (castle.Position + cottage.Position) / 2 + new FixedVector3(0, castle.Height / 2, 0);

                        fCameraShiftingDuration = m_battle.CameraSoul.MoveRequiredToLookAt(vBattlePos).Magnitude() / 12;
                        m_battle.CameraSoul.MoveToLookAtPos(vBattlePos, fCameraShiftingDuration);

                        ++m_nIntroPart;
                    }
                    break;


                case ERepairUsagePart.SetupRepair:
                    {
                        m_battle.BattleGUI.MarketplaceCanBeVisible = true;

                        EnableItem(EMarketplaceItem.Enchantment_Repair);
                        m_marketplace.SetupScrollToMarketplaceItem(EMarketplaceItem.Enchantment_Repair);

                        ++m_nIntroPart;
                    }
                    break;

                case ERepairUsagePart.ScrollToRepair:
                    {
                        if (m_marketplace.CenterItem != EMarketplaceItem.Enchantment_Repair)
                        {
                            m_marketplace.ScrollMarketplaceToItem(fDeltaTime, EMarketplaceItem.Enchantment_Repair);
                        }
                        else
                        {
                            m_marketplace.TargetDragPos = new FixedVector2(400 * Stage.FixX, Global.Consts.Tutorial.MaxWarriorDragDistY * Stage.FixY);
                            ++m_nIntroPart;
                        }
                    }
                    break;

                // The instruction box sits near the top (y 120 scaled) instead of mid-height as in
                // the castle flow.
                case ERepairUsagePart.AskToRepair:
                    {
                        m_battle.FreezeGame();
                        m_messageHelper.ShowInfo
                        (
                            new FixedVector2(200 * Stage.FixNoStretch, 120 * Stage.FixNoStretch),
                            m_texts.GetText("CastTheRepair")
                        );
                        m_battle.Overlay.Show(Overlay.EType.BuyWarriors);
                        m_storyManager.Hideable = false;
                        m_storyManager.PurchasePaladins = true;
                        m_storyManager.Skippable = true;
                        m_battleInput.Enabled = true;
                        m_battleInput.DragEnabled = false;
                        m_battleInput.LimitedItemDrag = true;

                        ++m_nIntroPart;
                    }
                    break;


                // Polls the repaired-buildings count. Once it is above zero, the hand
                // demonstration stops and the camera travels back to mid-height of the castle,
                // again taking distance divided by 12.
                case ERepairUsagePart.WaitForRepair:
                    {
                        if (m_battle.BattleStatistics.RepairedBuildings > 0)
                        {
                            m_messageHelper.Hide();

                            SpriteHand.Alpha = 0;

                            m_storyManager.PurchasePaladins = false;
                            m_storyManager.Skippable = false;

                            m_battleInput.Enabled = false;
                            m_battle.UnfreezeGame();
                            m_battle.Overlay.Hide();


                            LevelObjModel castle = m_world.LevelObjs.List(ELevelObj.Castle).First.Value;

                            vBattlePos = castle.Position + new FixedVector3(0, castle.Height / 2, 0);

                            fCameraShiftingDuration = m_battle.CameraSoul.MoveRequiredToLookAt(vBattlePos).Magnitude() / 12;
                            m_battle.CameraSoul.MoveToLookAtPos(vBattlePos, fCameraShiftingDuration);

                            m_storyManager.Wait(1);

                            ++m_nIntroPart;
                        }
                    }
                    break;

                case ERepairUsagePart.TheseBuildings:
                    {
                        m_battle.FreezeGame();

                        HideGUI();

                        m_battle.CameraSoul.IgnoreBorders = false;

                        m_storyManager.Skippable = true;
                        m_storyManager.Hideable = true;
                        m_storyManager.ShowStory(m_texts.GetText("TheseBuildings"));
                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_storyManager.Wait();

                        ++m_nIntroPart;
                    }
                    break;

                // The freeze, hidden GUI and border setting are already in effect from the
                // previous step, so these calls set the same values again.
                case ERepairUsagePart.NowLetsDefeat:
                    {
                        m_battle.FreezeGame();

                        HideGUI();

                        m_battle.CameraSoul.IgnoreBorders = false;

                        m_storyManager.Skippable = true;
                        m_storyManager.Hideable = true;
                        m_storyManager.ShowStory(m_texts.GetText("NowLetsDefeat"));
                        m_battle.Overlay.Show(Overlay.EType.Basic);
                        m_storyManager.Wait();

                        ++m_nIntroPart;
                    }
                    break;

                // Performs the same full unlock as the castle flow, then moves into DoNothing so
                // it runs once.
                case ERepairUsagePart.EndIntro:
                    {
                        ShowGUI();
                        EnableAllItems();
                        
                        m_battle.GameplayMusic.ForcePlayPauseMusic = false;
                        m_battle.UnfreezeGame();
                        m_battle.Overlay.Hide();

                        m_battle.SelectingEnabled = true;
                        m_battleInput.Enabled = true;
                        m_battleInput.MarketScrollEnabled = true;

                        m_battleInput.DragEnabled = true;
                        m_battleInput.LimitedItemDrag = false;
                        m_battle.BattleGUI.AttackEnabled = true;
                        m_battle.HasBattleIntro = false;
                        m_battle.BattleGUI.ScreenshotBtnCanBeVisible = true;

                        m_battleInput.BattleMarket.SelectingEnabled = true;

                        ++m_nIntroPart;
                    }
                    break;

                case ERepairUsagePart.DoNothing:
                    break;
            }
        }
    }

    /// <summary>
    /// True if any entry of this kind is available. False when no entry matches or every match is
    /// off.
    /// </summary>
    protected bool IsItemAvailable(EMarketplaceItem eItem)
    {
        foreach (MarketplaceItem item in m_marketplace.AllItems)
        {
            if (item.Item == eItem && item.Available)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only grants the "can be visible" permission for the top GUI and the marketplace. HideGUI
    /// below withdraws both.
    /// </summary>
    public void ShowGUI()
    {
        m_battle.BattleGUI.TopGuiCanBeVisible = true;
        m_battle.BattleGUI.MarketplaceCanBeVisible = true;
    }

    public void HideGUI()
    {
        m_battle.BattleGUI.TopGuiCanBeVisible = false;
        m_battle.BattleGUI.MarketplaceCanBeVisible = false;
    }

    /// <summary>
    /// Chooses the castle kind from the cached side, takes the first castle of that kind, and
    /// returns the building place of that side nearest to it.
    /// </summary>
    public LevelObjModel GetNearestBuildingPlace()
    {
        ELevelObj eOurCastle = m_eSide == ESide.Order ? ELevelObj.Castle : ELevelObj.CastleChaos;

        LevelObjModel ourCastle = m_world.LevelObjs.List(eOurCastle).First.Value;

        LevelObjModel buildingPlace = m_world.LevelObjs.FindNearestLevelObjToPos(ourCastle.Position, ELevelObj.BuildingPlace, m_eSide);

        return buildingPlace;
    }

    /// <summary>
    /// Loops a demonstration of dragging an item. First the hand presses at the start point while
    /// the pick phase fills. Next it travels to TargetDragPos while the movement phase fills. Then
    /// it lifts while the pick phase drains at the target. Finally the else branch resets the
    /// movement phase, so the next frame starts the press again.
    /// </summary>
    public void UpdateHandMovement(FixedPoint fDeltaTime)
    {
        // While the player holds a selected item, the demonstration is reset and hidden so it does
        // not compete with the real drag.
        if (m_marketplace.SelectedItem != null)
        {
            m_HandMovementPhase.Value = Phase.MIN;
            m_HandPickReleasePhase.Value = Phase.MIN;
            SpriteHand.Alpha = FixedPoint.Zero;
            return;
        }

        if (m_HandMovementPhase.IsAtMin() && !m_HandPickReleasePhase.IsAtMax())
        {
            m_HandPickReleasePhase.Increment(fDeltaTime, Global.Consts.Tutorial.Demo.PickDuration);
            m_vHandPos = m_vHandStartingPos;

            // The hand shows as pressed once the pick phase passes 0.6. During release it stays
            // pressed until the phase drops below 0.3.
            if (m_HandPickReleasePhase.Value > 0.6f)
                MoveHand(true);
            else
                MoveHand(false);
        }
        else if (m_HandMovementPhase.IsAtMax() && !m_HandPickReleasePhase.IsAtMin())
        {
            m_HandPickReleasePhase.Decrement(fDeltaTime, Global.Consts.Tutorial.Demo.ReleaseDuration);
            m_vHandPos = m_marketplace.TargetDragPos;

            if (m_HandPickReleasePhase.Value > 0.3f)
                MoveHand(true);
            else
                MoveHand(false);
        }
        else if (!m_HandMovementPhase.IsAtMax())
        {
            m_HandMovementPhase.Increment(fDeltaTime, Global.Consts.Tutorial.Demo.NormalDuration);
            // Squaring the phase eases the hand in: at phase 0.5 it has covered 0.25 of the way.
            m_vHandPos =
                FixedVector2.Lerp(
                    m_vHandStartingPos,
                    m_marketplace.TargetDragPos,
                    MathFixed.Pow(m_HandMovementPhase.Value, 2.0f));
            MoveHand(true);
        }
        else
        {
            m_HandMovementPhase.Value = Phase.MIN;
            MoveHand(false);
        }
    }

    /// <summary>
    /// Must run before Update, since the update paths write to the hand and arrow sprites created
    /// here. It disables attacking and records and switches off the player's marketplace items. It
    /// also creates the hand and three arrows, all fully transparent.
    /// </summary>
    public void Setup(World world, int nHandDepth, int nArrowDepth)
    {
        m_battle.BattleGUI.AttackEnabled = false;

        m_spriteHand = world.Sprites.Create();
        m_spriteHand.Texture = m_elements.m_texHandFloating;
        m_spriteHand.ResizeToTextureFix();
        m_spriteHand.Depth = nHandDepth;
        m_spriteHand.Alpha = 0;

        // The hand is shifted by a third of its width and a third of its height minus 5. For
        // example, a 90×90 sprite with FixX and FixY of 1 gives (30, 25).
        m_vHandOffset =
            new FixedVector2
            (
                m_spriteHand.Width / 3 * Stage.FixX,
                m_spriteHand.Height / 3 - 5 * Stage.FixY
            );

        DisableAllItems();

        m_spriteArrows = new Sprite2D[3];
        for (int i = 0; i < m_spriteArrows.Length; ++i)
        {
            m_spriteArrows[i] = world.Sprites.Create();
            m_spriteArrows[i].Texture = m_elements.m_texOrderArrow;
            m_spriteArrows[i].ResizeToTextureFix();
            m_spriteArrows[i].Depth = nArrowDepth;
            m_spriteArrows[i].Alpha = 0.0f;
        }

        m_battle.BattleGUI.ScreenshotBtnCanBeVisible = false;
    }

    /// <summary>
    /// Brings back the state saved by HideIntro. The game is unfrozen only if it was not frozen
    /// then; otherwise the freeze from HideIntro stays. Camera movement is always re-enabled, and
    /// clearing the snapshot makes this run once per hide.
    /// </summary>
    public void RestoreIntro()
    {
        m_spriteHand.Alpha = m_previousState.m_bHandVisible ? 1 : 0;
        m_spriteArrows[0].Alpha = m_previousState.m_bArrowVisible ? 1 : 0;
        m_messageHelper.Visible = m_previousState.m_bHelperVisible;

        // ShowStory is called without text, so whatever story content the manager still holds is
        // shown again.
        if (m_previousState.m_bStoryVisible)
        {
            m_storyManager.ShowStory();
        }

        if (m_previousState.m_bOverlayVisible && m_previousState.m_eOverlayType != Overlay.EType.None)
        {
            m_battle.Overlay.Show(m_previousState.m_eOverlayType);
        }
        else
        {
            m_battle.Overlay.Hide();
        }

        if (!m_previousState.m_bFrozen)
        {
            m_battle.UnfreezeGame();
        }

        m_stylus.Enabled = m_previousState.m_bStylusEnabled;

        m_battle.CameraSoul.MovementEnabled = true;

        m_previousState = null;
    }

    /// <summary>
    /// Saves what is currently shown, then blanks the hand, arrow 0, story and helper, shows the
    /// plain overlay, freezes the game and stops camera movement. Only arrow 0 is saved and hidden;
    /// other arrows are left as they are.
    /// </summary>
    public void HideIntro()
    {
        m_previousState = new PreviousState(
            m_spriteHand.Alpha != 0,
            m_spriteArrows[0].Alpha != 0,
            m_storyManager.Visible,
            m_messageHelper.Visible,
            false,
            m_battle.Overlay.Visible,
            m_battle.Overlay.Type,
            m_battle.IsGameFrozen(),
            m_stylus.Enabled);

        m_spriteHand.Alpha = 0;
        m_spriteArrows[0].Alpha = 0;

        m_storyManager.HideStory();

        m_battle.Overlay.Show(Overlay.EType.Basic);
        m_battle.FreezeGame();

        m_messageHelper.Visible = false;

        m_storyManager.Skippable = true;

        m_battle.CameraSoul.MovementEnabled = false;
    }

    /// <summary>
    /// The helper box is ticked every frame. Everything else waits until the pause-missions panel
    /// and surrender box are fully closed and the game is not paused. At that point a pending
    /// snapshot is restored first, before the tutorial step runs.
    /// </summary>
    public void Update(FixedPoint fDeltaTime)
    {
        m_messageHelper.Update(fDeltaTime);

        if (m_battle.BattleGUI.PauseMissionsPanel.VisibilityPhase.IsAtMin() && !m_battle.IsGamePaused() && m_battle.BattleGUI.MessageBoxSurrender.VisibilityPhase.IsAtMin())
        {
            if (m_previousState != null)
            {
                RestoreIntro();
            }

            if (!m_battle.BattleGUI.PauseMissionsPanel.Visible)
            {
                // Map numbers other than 0, 1 and 2 run no tutorial step, though the arrows still
                // animate.
                switch (m_battle.Game.SharedState.MapNumber)
                {
                    case 0: // Castle upgrade
                        UpdateCastleUpgradeTutorial(fDeltaTime);
                        break;

                    case 1: // Repair
                        UpdateRepairUsageTutorial(fDeltaTime);
                        break;

                    case 2: // Temple unlock
                        UpdateTempleUnlockTutorial(fDeltaTime);
                        break;
               }

                UpdateArrows(fDeltaTime);
            }
        }
    }
}
