/*
 * Runs one building's life in a battle, tick by tick. Update counts down any enchantment, then, by
 * state, raises the building while it is built, runs production, firing, healing and warrior
 * release while it stands, and shrinks it while it collapses. TakeDamage feeds back into this: it
 * slows reload and production, disables selling for a while and calls Collapse at zero health.
 * Build, reload, aiming, production, sell and enchantment progress are each a Phase advanced by
 * elapsed time. Warriors inside sit in two containers: waiting ones can be trained or tortured,
 * and spawning ones are released one per delay.
 */
using UnityEngine;
using System.Collections.Generic;


public class LevelObjSoul : ModelSoul
{
    /// <summary>
    /// Created lazily by ShowGUI and set back to null by HideGUI. Several update paths check it for
    /// null first, so code that reaches it must allow for a building that has no GUI yet.
    /// </summary>
    protected LevelObjGUI m_levelObjGUI = null;
    /// <summary>
    /// Target carried from one firing attempt to the next. FireAtEnemies may keep it,
    /// UpdateFiringAtEnemies clears it after each hit, and MakeSureToNotUse drops it when that
    /// building is being removed.
    /// </summary>
    protected Model m_targetModel = null;
    /// <summary>
    /// Counts Poison Tower shots inside the current rapid series. It wraps at Level + 1 and is
    /// reset to zero whenever no target is found.
    /// </summary>
    protected int m_nRapidFireCount;

    /// <summary>
    /// Shake and damage-shading strength. TakeDamage sets it to 1, and UpdateModelColour lowers it
    /// to 0 over one shake duration.
    /// </summary>
    protected FixedPoint m_fDamageStrength = 0.0f;
    protected ELevelObjState m_eLevelObjState = ELevelObjState.Unknown;

    protected Phase m_aimingPhase = new Phase();

    protected FixedPoint m_fReloadTime = 0.0f;
    /// <summary>
    /// Starts at MAX, so a newly created building counts as already reloaded.
    /// </summary>
    protected Phase m_reloadPhase = new Phase( Phase.MAX );

    protected Phase m_resourceProductionPhase = new Phase( Phase.MIN );
    /// <summary>
    /// MAX means selling is allowed. DisableSellButton drops it to MIN on each hit, and
    /// UpdateSellButton climbs it back.
    /// </summary>
    protected Phase m_disabledSellButtonPhase = new Phase( Phase.MAX );
    /// <summary>
    /// Cached result of GetEffectiveResourceProductionTime. Zero means the building has no
    /// production cycle, and in that case CheckForPossibilityToResurrect runs without being forced.
    /// </summary>
    protected FixedPoint m_fResourceProductionTime = 0;
    protected bool m_bResurrectWarriors = false;

    protected Phase m_levelObjPhase = new Phase();
    protected FixedPoint m_fBuildTime = 0.0f;
    protected bool m_bPlayedBuildingCompleteSound = false;

    protected UnityEngine.Color m_normalColour = UnityEngine.Color.white;

    protected EEnchantment m_eEnchantment = EEnchantment.Unknown;
    protected Phase m_EnchantmentPhase = new Phase( Phase.MIN );

    protected FixedPoint m_fTimeToHealWarrior = 0;
    /// <summary>
    /// Spawn timer that can go negative. Each release subtracts the spawn delay, so the next
    /// release waits until the elapsed time has paid that delay back.
    /// </summary>
    protected FixedPoint m_fTimeToSpawnWarrior = 0;
    protected int m_nCreatedWarriors = 0;

    /// <summary>
    /// Warriors held inside and not yet released. The Slaves Cage tortures these, training raises
    /// their level, and Collapse or StartSpawningAllWaitingWarriors moves them to the spawning
    /// container.
    /// </summary>
    protected WarriorsInBuildingContainer m_allWarriorsWaiting = new WarriorsInBuildingContainer();
    protected WarriorsInBuildingContainer m_allWarriorsSpawning = new WarriorsInBuildingContainer();
    protected Phase m_lookForWarriorsPhase = new Phase();

    public LevelObjSoul( Game game, Battle battle, LevelObjModel model, God god )
    {
        m_game = game;
        m_battle = battle;
        m_model = model;
        m_god = god;

        // The build phase starts at MIN and the reload phase at MAX. The build time is read once
        // here from the item manager, using the building type of the model passed in.
        LevelObjPhase.Value = Phase.MIN;
        LevelObjState = ELevelObjState.Unknown;

        AimingPhase.Value = Phase.MIN;
        ReloadPhase.Value = Phase.MAX;


        BuildTime = m_game.SharedState.ItemManager.GetConstructionTime(model.LevelObj);
        DamageStrength = 0.0f;
    }

    public FixedPoint DamageStrength { get { return m_fDamageStrength; } set { m_fDamageStrength = value; } }

    public LevelObjGUI GUI { get { return m_levelObjGUI; }  set { m_levelObjGUI = value; } }

    public Model TargetModel { get { return m_targetModel; } set { m_targetModel = value; } }

    public Phase AimingPhase { get { return m_aimingPhase; } set { m_aimingPhase = value; } }

    public Phase ReloadPhase { get { return m_reloadPhase; } set { m_reloadPhase = value; } }

    public Phase ResourceProductionPhase { get { return m_resourceProductionPhase; } set { m_resourceProductionPhase = value; } }

    public Phase LevelObjPhase { get { return m_levelObjPhase; } set { m_levelObjPhase = value; } }

    public ELevelObjState LevelObjState { get { return m_eLevelObjState; } set { m_eLevelObjState = value; } }

    public FixedPoint BuildTime { get { return m_fBuildTime; } set { m_fBuildTime = value; } }

    public new LevelObjModel Model { get { return m_model as LevelObjModel; } set { m_model = value; } }

    public EEnchantment Enchantment { get { return m_eEnchantment; } }
    public Phase EnchantmentPhase { get { return m_EnchantmentPhase; } }

    public WarriorsInBuildingContainer AllWarriorsWaiting { get { return m_allWarriorsWaiting; } set { m_allWarriorsWaiting = value; } }
    public WarriorsInBuildingContainer AllWarriorsSpawning { get { return m_allWarriorsSpawning; } set { m_allWarriorsSpawning = value; } }

    public bool PlayedBuildingCompleteSound { get { return m_bPlayedBuildingCompleteSound; } set { m_bPlayedBuildingCompleteSound = value; } }

    public void StartBuilding()
    {
        // Resets the building for a fresh construction. It starts at level 1 with no experience,
        // and its production time and reload time are taken again from the item manager. The
        // aiming phase gets a new Phase object rather than a reset value, so any reference kept to
        // the old object through AimingPhase stops tracking it.
        m_levelObjPhase.Value = Phase.MIN;
        m_eLevelObjState = ELevelObjState.Building;
        m_aimingPhase = new Phase( Phase.MIN );
        m_resourceProductionPhase.Value = Phase.MIN;

        ExperienceNow = 0;
        Level = 1;

        m_fResourceProductionTime = GetEffectiveResourceProductionTime();
        m_fReloadTime = Game.SharedState.ItemManager.GetBuildingReloadTime(Model.LevelObj);

        m_targetModel = null;
        m_nCreatedWarriors = 0;
        m_bResurrectWarriors = false;

        m_bPlayedBuildingCompleteSound = false;

        // Re-registers the model in the level-object grid, so position lookups see the rebuilt
        // building.
        m_game.World.LevelObjs.Grid.UpdateModelPosition( Model );
    }

    public bool CanApplyEnchantment( EEnchantment eEnchantment )
    {
        // Enchantments can only be applied while the building is being built or is standing. A
        // collapsing building, or one in the Unknown state, always refuses.
        if ( m_eLevelObjState != ELevelObjState.Building && m_eLevelObjState != ELevelObjState.Normal )
        {
            return false;
        }

        ELevelObj eBuilding = Model.LevelObj;
        if ( eBuilding == ELevelObj.Unknown || eBuilding == ELevelObj.Null )
        {
            return false;
        }

        // The choice depends on the enchantment kind. Armour, Repair and Double Effort need an
        // Order building, and Patch Up, Fear, Spikes and Overwork need a Chaos building.
        // Explosives checks only the building type: Guard Tower, Cannon Tower or Castle. Any other
        // enchantment is refused.
        switch ( eEnchantment )
        {
        case EEnchantment.Armour:
        case EEnchantment.Repair:
        case EEnchantment.DoubleEffort:
            return ( Model.Side == ESide.Order ); // only Order side

        case EEnchantment.Explosives:
            return ( eBuilding == ELevelObj.GuardTower ||
                     eBuilding == ELevelObj.CannonTower ||
                     eBuilding == ELevelObj.Castle ); // only Order defensive buildings

        case EEnchantment.PatchUp:
        case EEnchantment.Fear:
        case EEnchantment.Spikes:
        case EEnchantment.Overwork:
            return ( Model.Side == ESide.Chaos ); // only Chaos side

        default:
            return false;
        }
    }

    protected int GetCannonTowersWithExplosivesCount()
    {
        // Counts every Cannon Tower in the world whose current enchantment is Explosives. The
        // tower that is applying Explosives is included, because ApplyEnchantment stores the new
        // enchantment before it starts the effect.
        int nCount = 0;

        WorldLevelObjManager levelObjsManager = m_battle.Game.World.LevelObjs;
        foreach ( LevelObjModel levelObjModel in levelObjsManager.List( ELevelObj.CannonTower ) )
        {
            if ( levelObjModel.Soul.Enchantment == EEnchantment.Explosives )
            {
                nCount++;
            }
        }

        return nCount;
    }

    protected void StartEffectOfEnchantment( EEnchantment eEnchantment )
    {
        switch ( eEnchantment )
        {
        case EEnchantment.Explosives:
            // The Ultimate Power achievement advances when Explosives lands on a Cannon Tower and
            // at least five Cannon Towers, this one included, now carry it. Entity selection is
            // then refreshed, because Explosives also changes this building's firing range.
            if ( Model.LevelObj == ELevelObj.CannonTower && GetCannonTowersWithExplosivesCount() >= 5 )
            {
                m_battle.Game.SharedState.Achievements.Find( EOrderAchievementType.UltimatePower ).Progress++;
            }

            m_battle.UpdateEntitySelection();
            break;
        }

        // Every new enchantment on the Main Camp advances the Shaman achievement, whatever its
        // kind. Refreshing an enchantment the building already has does not reach this code,
        // because ApplyEnchantment calls StartEffectOfEnchantment only when the enchantment
        // changes.
        if ( Model.LevelObj == ELevelObj.MainCamp )
        {
            m_battle.Game.SharedState.Achievements.Find( EChaosAchievementType.Shaman ).Progress++;
        }
    }

    protected void EndEffectOfEnchantment( EEnchantment eEnchantment )
    {
        switch ( eEnchantment )
        {
        case EEnchantment.Explosives:
            m_battle.UpdateEntitySelection();
            break;
        }
    }

    public void LevelUp()
    {
        // Only shows the floating level-up text, and only for buildings on the player's side. It
        // does not change the level. Level 2 shows one message, and any other level shows the
        // top-level message.
        if ( m_game.SharedState.Side == Model.Side )
        {
            FlyingResourcesText flyingResourcesText = m_game.World.FlyingResourcesTexts.Create();
            FixedVector3 position = Model.Position + new FixedVector3( 0, Model.Height, 0 );
            string strText = string.Empty;

            switch ( Model.Soul.Level )
            {
            case 2:
                strText = m_battle.Game.SharedState.Texts.GetText( "BuildingLevel2" );
                break;

            default:
                strText = m_battle.Game.SharedState.Texts.GetText( "BuildingTopLevel" );
                break;
            }

            flyingResourcesText.SetupPositveTextFlyUp( position, strText );
        }
    }

    public void ApplyEnchantment( EEnchantment eEnchantment )
    {
        // Applying a different enchantment first ends the old one's effect, then starts the new
        // one. Applying the same enchantment again only restarts its timer at MAX. Either way the
        // GUI is shown, so the enchantment icon appears.
        if ( m_eLevelObjState == ELevelObjState.Building || m_eLevelObjState == ELevelObjState.Normal )
        {
            if ( m_eEnchantment != eEnchantment )
            {
                if ( m_eEnchantment != EEnchantment.Unknown )
                {
                    EndEffectOfEnchantment( m_eEnchantment );
                }

                m_eEnchantment = eEnchantment;
                StartEffectOfEnchantment( m_eEnchantment );
            }

            m_EnchantmentPhase.Value = Phase.MAX;

            ShowGUI();
        }
    }

    public void RemoveEnchantment()
    {
        // The end effect runs before the field is cleared, because EndEffectOfEnchantment needs to
        // know which enchantment is ending. The phase is set to MAX so the next enchantment starts
        // with a full timer.
        if ( m_eEnchantment != EEnchantment.Unknown )
        {
            EndEffectOfEnchantment( m_eEnchantment );
        }

        if ( m_levelObjGUI != null )
        {
            m_levelObjGUI.LevelObjEnchantment.Hide();
        }

        m_eEnchantment = EEnchantment.Unknown;
        m_EnchantmentPhase.Value = Phase.MAX;
    }

    public void ShowGUI()
    {
        // Builds the GUI on first use. After HideGUI, a later ShowGUI builds a new one. The
        // enchantment icon is shown only when an enchantment is active.
        if ( m_levelObjGUI == null )
        {
            m_levelObjGUI = new LevelObjGUI( Battle, Game.World, base.Model );
        }

        m_levelObjGUI.HealthBar.Show();

        if ( m_eEnchantment != EEnchantment.Unknown )
        {
            m_levelObjGUI.LevelObjEnchantment.Show();
        }
    }

    public void HideGUI()
    {
        // Hides each GUI element before dropping the reference, because once the field is null,
        // nothing in this code can reach those elements to hide them.
        if ( m_levelObjGUI != null )
        {
            m_levelObjGUI.HealthBar.Hide();
            m_levelObjGUI.LevelObjEnchantment.Hide();
            m_levelObjGUI.SellButton.Hide();
            m_levelObjGUI.ReloadBar.Hide();
            m_levelObjGUI.ProductionBar.Hide();
            m_levelObjGUI.SlaveInCage.Hide();

            m_levelObjGUI = null;
        }
    }

    protected void ForceSpawnAllWarriorsNow()
    {
        // Moves all waiting warriors into the spawning container, then queues one delayed spawn
        // for each spawning entry, including entries that were already spawning. The queueing runs
        // only when there was at least one waiting warrior.
        if ( AllWarriorsWaiting.List.Count > 0 )
        {
            StartSpawningAllWaitingWarriors();

            for ( int i = 0; i < AllWarriorsSpawning.List.Count; ++i )
            {
                m_god.SpawnRandomWarriorFromBuildingLater( Model );
            }
        }
    }

    public void Collapse()
    {
        // The order matters. RemoveEnchantment hides the enchantment icon through the GUI before
        // HideGUI drops the GUI. The build phase is set to MAX and the state to Collapsing so that
        // Update starts shrinking from full size. The model is also taken out of selection, so it
        // can no longer be picked.
        RemoveEnchantment();

        HideGUI();

        Model.Highlighting = LevelObjModel.EHighlighting.None;

        m_levelObjPhase.Value = Phase.MAX;
        m_eLevelObjState = ELevelObjState.Collapsing;
        UpdateLevelObj( Model );

        m_battle.DeselectedIfSelected( Model );
        if ( Model.SelectableNode != null )
        {
            Game.World.AllSelectablesList.Remove( Model.SelectableNode );
        }

        Model.SelectableNode = null;

        ForceSpawnAllWarriorsNow();
    }

    public void KillAllWarriorsInside()
    {
        // Empties both containers by taking random entries until none is left. Every warrior is
        // registered as killed rather than being released.
        for ( WarriorInBuilding deadWarrior = AllWarriorsSpawning.TakeRandom(); deadWarrior != null; deadWarrior = AllWarriorsSpawning.TakeRandom() )
        {
            m_god.RegisterWarriorKilled( deadWarrior.Warrior );
        }

        for ( WarriorInBuilding deadWarrior = AllWarriorsWaiting.TakeRandom(); deadWarrior != null; deadWarrior = AllWarriorsWaiting.TakeRandom() )
        {
            m_god.RegisterWarriorKilled( deadWarrior.Warrior );
        }
    }

    public override void TakeDamage( FixedVector3 vAttackerPosition, FixedPoint fOriginalDamage )
    {
        FixedPoint damage = fOriginalDamage;

        FixedPoint nHealthNow = Model.HealthNow;
        // A building already at zero health ignores further hits. This keeps destruction rewards,
        // sounds and Collapse from running a second time.
        if ( nHealthNow == 0.0f )
        {
            return;
        }

        DisableSellButton();


        // Armour scales the incoming damage by the enchantment effect from the item manager. The
        // result is then rounded at random: with 7.3 damage, the floor is 7 and the fraction is
        // 0.3, so 8 damage is dealt when the roll is below 0.3, and 7 otherwise. The roll comes
        // from Global.NetRandom, the same source the other gameplay rolls in this class use.
        if ( m_eEnchantment == EEnchantment.Armour )
        {
            damage *= Game.SharedState.ItemManager.GetEnchantmentEffect( EEnchantment.Armour, Global.Consts.Battle.Enchantments.Effect.Armour );
        }

        damage = MathFixed.FloorToInt( damage ) + ( ( damage - MathFixed.FloorToInt( damage ) > Global.NetRandom.GetValue( "WarriorSoul(374).TakeDamage()" ) ) ? 1.0f : 0.0f ); // make sure to take even small darmage after damage multipliers are applied
        // Damage is capped at the current health, so the blood income and the daily statistics
        // count only the health actually removed.
        damage = MathFixed.Min( damage, nHealthNow );

        nHealthNow = MathFixed.Max( 0.0f, nHealthNow - damage );
        Model.HealthNow = nHealthNow;

        int nDamage = MathFixed.RoundToInt( damage );
        if ( nDamage > 0 )
        {
            m_battle.NotifyBloodIncomeFromDamage( nDamage );
        }


        if ( Model.Side == Game.SharedState.Side )
        {
            m_battle.BattleStatistics.TotalPlayerBuildingDamageToday += damage;
        }


        m_fDamageStrength = 1.0f;

        // A hit pushes reload and production progress backwards. The penalty is
        // (ProductivityPenaltyDamageAdd + damage) / HealthMax × ProductivityPenaltyMult, so the
        // same damage costs a small building more progress than a large one. The penalty is
        // skipped for a timer whose effective time is zero.
        FixedPoint fProductivityPenalty = ( ( Global.Consts.Battle.LevelObjs.ProductivityPenaltyDamageAdd + damage ) / Model.HealthMax ) * Global.Consts.Battle.LevelObjs.ProductivityPenaltyMult;

        FixedPoint fEffectiveReloadTime = GetEffectiveReloadTime();
        if ( fEffectiveReloadTime > 0.0f )
        {
            m_reloadPhase.Decrement( fProductivityPenalty, fEffectiveReloadTime );
        }

        FixedPoint fEffectiveResourceProductionTime = GetEffectiveResourceProductionTime();
        if ( fEffectiveResourceProductionTime > 0.0f )
        {
            m_resourceProductionPhase.Decrement( fProductivityPenalty, fEffectiveResourceProductionTime );
        }


        bool bIsOrderBuilding = ( Model.Side == ESide.Order );

        if ( nHealthNow == 0 )
        {
            // The Demolisher achievements advance only when the destroyed building is not on the
            // player's side. The faith and Chaos food rewards are looked up from the building type
            // and its current level, and each floating text appears only if that resource is
            // visible to the player's side.
            if ( Model.Side != Game.SharedState.Side )
            {
                m_battle.Game.SharedState.Achievements.Find( EChaosAchievementType.Demolisher ).Progress++;
                m_battle.Game.SharedState.Achievements.Find( EChaosAchievementType.Demolisher1000 ).Progress++;
            }

            God.NotifyBuildingDestroyed( Model );


            {
                int nFaith = m_battle.ItemManager.GetLevelObjFaithOnDestruction( Model.LevelObj, Level );
                if ( nFaith != 0 )
                {
                    God.NotifyFaithChange( nFaith );

                    if ( BattleResources.IsResourceProductionVisible( EBattleResource.Faith, m_game.SharedState.Side ) )
                    {
                        FlyingResourcesText flyingResourcesText = m_game.World.FlyingResourcesTexts.Create();
                        FixedVector3 position = Model.Position;
                        flyingResourcesText.Setup( position, EBattleResource.Faith, nFaith );
                    }
                }
            }

            {
                int nChaosReward = Game.SharedState.ItemManager.GetLevelObjChaosFoodOnDestruction( Model.LevelObj, Level );
                if ( nChaosReward != 0 )
                {
                    m_battle.GameResourcesCurrent.IncrementTowardsMax( EBattleResource.ChaosFood, nChaosReward );

                    if ( BattleResources.IsResourceProductionVisible( EBattleResource.ChaosFood, m_game.SharedState.Side ) )
                    {
                        FlyingResourcesText flyingResourcesText = m_game.World.FlyingResourcesTexts.Create();
                        FixedVector3 position = Model.Position;
                        flyingResourcesText.Setup( position, EBattleResource.ChaosFood, nChaosReward );
                    }
                }
            }


            if ( bIsOrderBuilding )
            {
                m_game.SoundPlayer.PlayOneShot( m_battle.m_sndOrderBuildingDestroyed );
            }
            else
            {
                m_game.SoundPlayer.PlayOneShot( m_battle.m_sndChaosBuildingDestroyed );
            }

            // Collapse runs last, after the rewards and sound, because it clears the enchantment
            // and GUI and changes the state.
            Collapse();
        }
        else
        {
            AudioClip sound = null;
            if ( bIsOrderBuilding )
            {
                // Picks a random damage sound from the side's list. It uses UnityEngine.Random, so
                // the choice does not draw from Global.NetRandom. The volume comes from the
                // original damage before Armour: at or below the lower threshold it gets the
                // minimum volume, at or above the upper threshold it gets the maximum, and a
                // damage halfway between the thresholds gets the volume halfway between. With
                // sound disabled the volume becomes 0.
                sound = m_battle.m_sndOrderBuildingDamageList[Random.Range(0, m_battle.m_sndOrderBuildingDamageList.Length)];
            }
            else
            {
                sound = m_battle.m_sndChaosBuildingDamageList[Random.Range(0, m_battle.m_sndChaosBuildingDamageList.Length)];
            }

            FixedPoint originalDamageVolume = 0.0f;
            if ( fOriginalDamage <= Global.Consts.Audio.Volume.BuildingDamageForEffectsMin )
            {
                originalDamageVolume = Global.Consts.Audio.Volume.BuildingDamageEffectsMin;
            }
            else if ( fOriginalDamage >= Global.Consts.Audio.Volume.BuildingDamageForEffectsMax )
            {
                originalDamageVolume = Global.Consts.Audio.Volume.BuildingDamageEffectsMax;
            }
            else
            {
                originalDamageVolume = Global.Consts.Audio.Volume.BuildingDamageEffectsMin +
                    ( Global.Consts.Audio.Volume.BuildingDamageEffectsMax - Global.Consts.Audio.Volume.BuildingDamageEffectsMin ) * ( fOriginalDamage - Global.Consts.Audio.Volume.BuildingDamageForEffectsMin ) / ( Global.Consts.Audio.Volume.BuildingDamageForEffectsMax - Global.Consts.Audio.Volume.BuildingDamageForEffectsMin );
            }

            originalDamageVolume *= m_battle.Game.SharedState.SoundEnabled ? Global.Consts.DefaultSoundVolume : 0.0f;

            m_battle.FrequentSoundsManager.Play( sound, originalDamageVolume );


            // Reload when damaged slave cage
            if ( Model.LevelObj == ELevelObj.SlavesCage && !m_reloadPhase.IsAtMax() )
            {
                // A damaged Slaves Cage that is partway through reloading starts its reload again
                // from MIN.
                m_reloadPhase.Value = Phase.MIN;
            }
        }
    }


    public static FixedPoint GetResurrectTime( LevelObjModel mainBuilding, WarriorInBuilding deadWarrior )
    {
        // A higher resurrecting building level shortens the time. Level 1 gives 1 / (0.5 + 0.5) =
        // 1, level 2 gives 1 / 1.5 ≈ 0.67, and level 3 gives 0.5. The warrior's base resurrect
        // time is also multiplied by ResurrectTimeMult raised to (effective level − 1), so a
        // level-1 warrior keeps its base time.
        FixedPoint fRatioBonus = 1.0f / ( 0.5f + 0.5f * mainBuilding.Soul.Level );
        FixedPoint fResurrectTime = ItemDataManager.GetWarriorResurrectTime( deadWarrior.Warrior );
        int nWarriorLevel = ItemDataManager.GetWarriorEffectiveLevel( deadWarrior.Level );
        FixedPoint fResurrectLevelMult = Global.Consts.Battle.Warriors.LevelUp.ResurrectTimeMult;

        FixedPoint fResult = fResurrectTime * MathFixed.Pow( fResurrectLevelMult, nWarriorLevel - 1 ) * fRatioBonus;
        return fResult;
    }

    protected FixedPoint GetEffectiveResourceProductionTime()
    {
        FixedPoint fResult = 0.0f;

        // Only the listed building types get a cycle time. Any other type returns 0, and
        // UpdateResourceProduction then skips it unless it is resurrecting. Castle and Main Camp
        // use the resurrect time of the soul reserved for them while they are resurrecting, and
        // the item manager's value otherwise.
        switch ( Model.LevelObj )
        {
        case ELevelObj.Castle:
        case ELevelObj.MainCamp:
            if ( m_bResurrectWarriors )
            {
                fResult = GetResurrectTime( Model, m_game.World.DeadWarriorSoulsManager.GetWarriorAboutToResurrect( Model ) );
            }
            else
            {
                fResult = Game.SharedState.ItemManager.GetBuildingProductionSpeed(Model.LevelObj);
            }
            break;

        case ELevelObj.Cottage:
        case ELevelObj.Temple:
        case ELevelObj.Slaughterhouse:
        case ELevelObj.SlavesCage:
            fResult = Game.SharedState.ItemManager.GetBuildingProductionSpeed(Model.LevelObj) ;
            break;
        }

        // Damage stretches the cycle time. Full health gives ×1, zero health gives
        // DamageSlowDownMax, and half health lands halfway between the two. A zero HealthMax keeps
        // ×1, which avoids dividing by zero. Double Effort or Overwork then applies its own
        // multiplier from the item manager.
        FixedPoint fDamageMult = ( Model.HealthMax == 0.0f ) ? 1.0f : MathFixed.Lerp( Global.Consts.Battle.LevelObjs.Production.DamageSlowDownMax, 1.0f, Model.HealthNow / Model.HealthMax );
        fResult *= fDamageMult;

        FixedPoint fMult = 1.0f;
        switch ( Model.Soul.Enchantment )
        {
        case EEnchantment.DoubleEffort:
            fMult = Game.SharedState.ItemManager.GetEnchantmentEffect( EEnchantment.DoubleEffort, Global.Consts.Battle.Enchantments.Effect.DoubleEffortTimeMult );
            break;

        case EEnchantment.Overwork:
            fMult = Game.SharedState.ItemManager.GetEnchantmentEffect( EEnchantment.Overwork, Global.Consts.Battle.Enchantments.Effect.OverworkEffortTimeMult );
            break;
        }
        fResult *= fMult;

        return fResult;
    }

    protected FixedPoint GetWeaponDamage( FixedPoint fEffectiveness )
    {
        FixedPoint fMin = m_battle.ItemManager.GetBuildingDamageMin(Model.LevelObj);
        FixedPoint fMax = m_battle.ItemManager.GetBuildingDamageMax(Model.LevelObj);

        // Linear blend between the building's minimum and maximum damage. For example, with a
        // minimum of 10, a maximum of 20 and an effectiveness of 0.5, the result is 15.
        FixedPoint fResult = fMin + ( fMax - fMin ) * fEffectiveness;
        return fResult;
    }

    protected Model FireAtEnemies( Model targetModel )
    {
        // Explosives widens the firing range by an item-manager multiplier before any search.
        ESide side = Model.Side;
        ESide eOppositeSide = ( side == ESide.Order ) ? ESide.Chaos : ESide.Order;

        LinkedList<Model> oppositeTargetedModelsList = ( eOppositeSide == ESide.Order ) ? m_battle.TargetingManager.m_targetedOrderModelsList : m_battle.TargetingManager.m_targetedChaosModelsList;
        FixedPoint fShootDistance = m_battle.ItemManager.GetBuildingFiringRange(Model.LevelObj);

        if ( Enchantment == EEnchantment.Explosives )
        {
            fShootDistance *= Game.SharedState.ItemManager.GetEnchantmentEffect( EEnchantment.Explosives, Global.Consts.Battle.Enchantments.Effect.ExplosivesRadiusMult );
        }

        WarriorModel randomEnemyWarriorModel = targetModel as WarriorModel;
        LevelObjModel randomEnemyLevelObjModel = targetModel as LevelObjModel;

        int nObjFound = 0;
        // Chooses one in-range enemy from the opposite side's targeted list, giving each candidate
        // a chance to replace the current pick. If Range(0, n) returns each of its n values with
        // the same chance, the nth candidate wins with chance 1/n, so three candidates each end up
        // picked one time in three. The range is compared as a squared distance, so no square root
        // is needed.
        foreach ( Model targetedModel in oppositeTargetedModelsList )
        {
            if ( ( targetedModel.Position - Model.Position ).SqrMagnitude() <= ( fShootDistance * fShootDistance ) )
            {
                if ( targetedModel.Side != side )
                {
                    ++nObjFound;
                    bool bShouldReplaceObj = ( Global.NetRandom.Range( 0, nObjFound, "LevelObjSoul(614).FireAtEnemies()" ) == 0 );
                    if ( bShouldReplaceObj )
                    {
                        if ( ( targetedModel as LevelObjModel ) != null )
                        {
                            randomEnemyLevelObjModel = targetedModel as LevelObjModel;
                            randomEnemyWarriorModel = null;
                        }
                        else
                        {
                            randomEnemyWarriorModel = targetedModel as WarriorModel;
                            randomEnemyLevelObjModel = null;
                        }
                    }
                }
            }
        }

        // When no building was picked, there are fallbacks in order. A carried warrior is kept if
        // it is still alive and in range. Otherwise any enemy warrior in range is searched for,
        // and only after that the nearest enemy building within range. A building that was passed
        // in and not replaced is kept without a range or health check.
        if ( randomEnemyLevelObjModel == null )
        {
            if ( randomEnemyWarriorModel != null )
            {
                FixedPoint fDistance = ( randomEnemyWarriorModel.Position - Model.Position ).Magnitude();
                if ( fDistance > fShootDistance || randomEnemyWarriorModel.HealthNow <= 0.0f )
                {
                    randomEnemyWarriorModel = null;
                }
            }

            if ( randomEnemyWarriorModel == null )
            {
                switch ( Model.LevelObj )
                {
                case ELevelObj.GuardTower:
                case ELevelObj.CannonTower:
                case ELevelObj.MainCamp:
                case ELevelObj.Slaughterhouse:
                case ELevelObj.SlavesCage:
                case ELevelObj.ScoutTower:
                case ELevelObj.PoisonTower:
                    break;
                }

                randomEnemyWarriorModel = m_god.World.Warriors.FindAnyWarriorWithinRange( new FixedVector2( Model.Position.x, Model.Position.y ), fShootDistance, eOppositeSide );
            }
            else
            {
            }
        }


        if ( randomEnemyWarriorModel == null && randomEnemyLevelObjModel == null )
        {
            FixedVector2 vPosition = (FixedVector2)Model.Position;
            randomEnemyLevelObjModel = m_god.World.LevelObjs.FindNearestBuilding( vPosition, eOppositeSide );

            if ( randomEnemyLevelObjModel != null )
            {
                FixedPoint fDistance = ( randomEnemyLevelObjModel.Position - Model.Position ).Magnitude();
                if ( fDistance > fShootDistance )
                {
                    randomEnemyLevelObjModel = null;
                }
            }
        }


        if ( randomEnemyWarriorModel != null || randomEnemyLevelObjModel != null )
        {
            // Damage is the weapon blend at the battle's hit strength for this side, times the
            // level damage multiplier, times the Explosives bonus when that enchantment is active.
            // A Poison Tower also adds poison to warrior targets: PoisonPerDartDamage ×
            // DamageMult^(Level − 1), so a level-3 tower gets twice the DamageMult factor.
            FixedPoint fDamageMult = Model.DamageMult;
            FixedPoint fMaxHitStrength = m_battle.GetHitStrength( Model.Side );
            FixedPoint fDamage = GetWeaponDamage( fMaxHitStrength ) * fDamageMult;
            if ( m_eEnchantment == EEnchantment.Explosives )
            {
                fDamage *= Game.SharedState.ItemManager.GetEnchantmentEffect( EEnchantment.Explosives, Global.Consts.Battle.Enchantments.Effect.ExplosivesDamageMult );
            }

            FixedPoint fPoisonDamage = 0;

            if ( randomEnemyWarriorModel != null )
            {
                if ( Model.LevelObj == ELevelObj.PoisonTower )
                {
                    fPoisonDamage = Global.Consts.Battle.Warriors.PoisonPerDartDamage * MathFixed.Pow( Global.Consts.Battle.LevelObjs.LevelUp.DamageMult, Level - 1 );
                }

                targetModel = randomEnemyWarriorModel;
            }
            else
            {
                targetModel = randomEnemyLevelObjModel;
            }

            m_battle.ProjectilesManager.FireProjectile( Model, targetModel, fDamage, fPoisonDamage );

            AudioClip sound = null;
            switch ( Model.LevelObj )
            {
            case ELevelObj.Castle:
            case ELevelObj.GuardTower:
                sound = m_battle.m_sndGuardTowerFire;
                break;
            case ELevelObj.CannonTower:
                sound = m_battle.m_sndCannonTowerFire;
                break;
            case ELevelObj.ScoutTower:
            case ELevelObj.MainCamp:
                sound = m_battle.m_sndScoutTowerFire;
                break;
            case ELevelObj.PoisonTower:
                sound = m_battle.m_sndPoisonTowerFire;
                break;
            }

            // Firing sounds share one volume: the default sound volume when sound is on, or 0 when
            // it is off, scaled by the building-fire factor. Building types missing from the
            // switch play a null clip.
            FixedPoint level = ( m_battle.Game.SharedState.SoundEnabled ? Global.Consts.DefaultSoundVolume : 0.0f ) * Global.Consts.Audio.Volume.BuildingFireEffects;

            m_battle.FrequentSoundsManager.Play( sound, level );
        }

        // Returns the target that was fired at. If nothing was found, it returns the value that
        // was passed in.
        return targetModel;
    }

    protected int GetHighProductionButcheriesCount()
    {
        int nCount = 0;

        // For each Slaughterhouse, works out what it would produce right now: the base quantity
        // plus the number of dead souls, times 1 + (level − 1) × ProductionAdd, rounded. Those
        // reaching 100 are counted. For example, if the base plus souls is 60 and ProductionAdd is
        // 0.5, a level-3 house gives 60 × 2 = 120 and counts.
        int nOverallWarriorsCount = m_game.World.DeadWarriorSoulsManager.List.Count; // dead soul managers list
        FixedPoint fBasePerSecond = Game.SharedState.ItemManager.GetBuildingProductionQuantity(ELevelObj.Slaughterhouse);
        FixedPoint fBasePerSecondWithWarriors = fBasePerSecond + nOverallWarriorsCount;
        WorldLevelObjManager levelObjsManager = m_battle.Game.World.LevelObjs;
        foreach ( LevelObjModel levelObjModel in levelObjsManager.List( ELevelObj.Slaughterhouse ) )
        {
            int nBuildingLevel = levelObjModel.Soul.Level;
            int nProducedFood = MathFixed.RoundToInt( fBasePerSecondWithWarriors * ( 1.0f + ( nBuildingLevel - 1 ) * Global.Consts.Battle.LevelObjs.LevelUp.ProductionAdd ) );

            if ( nProducedFood >= 100 )
            {
                nCount++;
            }
        }

        return nCount;
    }

    protected int ProduceResource( EBattleResource eResource, FixedPoint fAmount, int nBuildingLevel )
    {
        // Applies the same level scaling, then adds the amount to the battle's resources up to the
        // cap, and from then on uses the amount actually added. Faith notifications and the
        // floating text use the capped amount. The Meatlovers check uses the uncapped amount, and
        // it needs five or more high-producing Slaughterhouses.
        int nProducedResource = MathFixed.RoundToInt( fAmount * ( 1.0f + ( nBuildingLevel - 1 ) * Global.Consts.Battle.LevelObjs.LevelUp.ProductionAdd ) );

        int nProducedResourceAfterMaxLimit = MathFixed.RoundToInt( m_battle.GameResourcesCurrent.IncrementTowardsMax( eResource, nProducedResource ) );

        if ( eResource == EBattleResource.Faith )
        {
            m_battle.OnGainFaith( nProducedResourceAfterMaxLimit );
        }

        if ( eResource == EBattleResource.ChaosFood && nProducedResource >= 100 )
        {
            int nCount = GetHighProductionButcheriesCount();
            if ( nCount >= 5 )
            {
                m_battle.Game.SharedState.Achievements.Find( EChaosAchievementType.Meatlovers ).Progress++;
            }
        }

        if ( BattleResources.IsResourceProductionVisible( eResource, m_battle.Game.SharedState.Side ) )
        {
            FlyingResourcesText flyingResourcesText = m_battle.Game.World.FlyingResourcesTexts.Create();
            FixedVector3 position = Model.Position + new FixedVector3( 0, 0, Model.Height * Global.Consts.UI.FlyingResourcesText.InitialLevelObjHeightMult );
            flyingResourcesText.Setup( position, eResource, nProducedResourceAfterMaxLimit );
        }

        return nProducedResourceAfterMaxLimit;
    }

    protected void ProduceWarrior( EWarrior eWarrior )
    {
        m_god.AddWarriorToBuilding( Model, eWarrior, true );
        m_god.RegisterNewWarriorCreated( eWarrior );
    }

    protected void TrainWarriorsInBuilding( FixedPoint fGiveXP )
    {
        // Adds the rounded XP to every waiting warrior. A warrior levels up only when its XP goes
        // strictly above the maximum, so 90 + 15 = 105 against 100 leaves 5 and adds one level,
        // while exactly 100 does not. At most one level is gained per call.
        foreach ( WarriorInBuilding deadWarrior in m_allWarriorsWaiting.List )
        {
            deadWarrior.ExperienceNow += MathFixed.RoundToInt( fGiveXP );

            if ( deadWarrior.ExperienceNow > deadWarrior.ExperienceMax )
            {
                deadWarrior.ExperienceNow -= deadWarrior.ExperienceMax;
                deadWarrior.Level++;

                deadWarrior.ExperienceMax = ItemDataManager.GetWarriorLevelUpExperience( deadWarrior.Warrior, deadWarrior.Level - 1 );

                // A warrior reaching the level cap moves to the spawning container and takes the
                // first Castle as home. The loop ends right away because the list it is walking
                // has just lost an element. Any later warriors in the list are trained again on
                // the next call.
                if ( deadWarrior.Level == Global.Consts.Battle.Warriors.LevelCap )
                {
                    m_allWarriorsSpawning.Add( deadWarrior );
                    m_allWarriorsWaiting.List.Remove( deadWarrior );

                    LevelObjModel castle = m_battle.Game.World.LevelObjs.FindFirstLevelObj( ELevelObj.Castle );
                    deadWarrior.Home = castle;

                    break;
                }
            }
        }
    }

    protected int GetOrderBuildingsCount()
    {
        int nCount = 0;

        LinkedList<LevelObjModel> allOrderBuildingsList = m_game.World.LevelObjs.List( ESide.Order );
        foreach ( LevelObjModel orderLevelObj in allOrderBuildingsList )
        {
            // Counts Order buildings with health above zero. A standing Temple counts itself.
            if ( orderLevelObj.HealthNow > 0 )
            {
                nCount++;
            }
        }

        return nCount;
    }

    protected void ProduceSomeResources()
    {
        FixedPoint fProduceQuantity = Game.SharedState.ItemManager.GetBuildingProductionQuantity(Model.LevelObj);

        switch ( Model.LevelObj )
        {
            case ELevelObj.MainCamp:
                ProduceResource( EBattleResource.ChaosFood, fProduceQuantity, Model.Soul.Level );
                break;
            case ELevelObj.Slaughterhouse:
                // A Slaughterhouse adds one unit per dead soul in the world, and a Temple adds one
                // per living Order building. For example, a Temple with quantity 3 and four living
                // Order buildings produces 7 before level scaling. Building types not listed
                // produce nothing.
                int nOverallWarriorsCount = m_game.World.DeadWarriorSoulsManager.List.Count;
                ProduceResource( EBattleResource.ChaosFood, fProduceQuantity + nOverallWarriorsCount, Model.Soul.Level );
                break;
            case ELevelObj.SlavesCage:
                ProduceResource( EBattleResource.Rage, fProduceQuantity, Model.Soul.Level );
                break;
            case ELevelObj.Castle:
                ProduceResource( EBattleResource.OrderFood, fProduceQuantity, Model.Soul.Level );
                break;
            case ELevelObj.Cottage:
                ProduceResource( EBattleResource.OrderFood, fProduceQuantity, Model.Soul.Level );
                break;
            case ELevelObj.Temple:
                int nOrderBuildingsCount = GetOrderBuildingsCount();
                ProduceResource( EBattleResource.Faith, fProduceQuantity + nOrderBuildingsCount, Model.Soul.Level );
                break;
        }
    }

    protected void RepairOverTime( FixedPoint fHealPerSecond, FixedPoint fDeltaTime )
    {
        // The heal rate is a fraction of HealthMax per second, capped at full health. For example,
        // 0.02 per second over 0.5 seconds on 1000 maximum health adds 10.
        Model.HealthNow = MathFixed.Min( Model.HealthNow + fDeltaTime * fHealPerSecond * Model.HealthMax, Model.HealthMax );
    }

    public void UpdateGUI( FixedPoint fDeltaTime )
    {
        if ( m_levelObjGUI != null )
        {
            m_levelObjGUI.Update( fDeltaTime );
        }
    }

    public void MakeSureToNotUse( LevelObjModel levelObj )
    {
        if ( m_targetModel != null )
        {

        }

        if ( m_targetModel == levelObj )
        {
            m_targetModel = null;
        }
    }

    protected void SlaveCageTorture()
    {
        // The torture delay, raised further by Overwork, scales both the health damage and the
        // poison damage. The prisoner is taken out of the waiting container first; the caller has
        // already checked that it is not empty. Health damage is a random blend of the min and max
        // fractions of the warrior's maximum health, times the building's DamageMult. The total is
        // then randomly rounded like building damage and capped at the prisoner's health.
        FixedPoint fMultiplier = Global.Consts.Battle.LevelObjs.Weapons.SlavesCageTortureDelay;

        if ( m_eEnchantment == EEnchantment.Overwork )
        {
            fMultiplier *= Game.SharedState.ItemManager.GetEnchantmentEffect( EEnchantment.Overwork, Global.Consts.Battle.Enchantments.Effect.OverworkReloadMult );
        }

        WarriorInBuilding warrior = m_allWarriorsWaiting.TakeRandom();

        FixedPoint fSlaveCageMaxDamage = MathFixed.Lerp( Global.Consts.Battle.LevelObjs.Weapons.Damage.SlavesCageMin, Global.Consts.Battle.LevelObjs.Weapons.Damage.SlavesCageMax, Global.NetRandom.GetValue( "LevelObjSoul(894).SlaveCageTorture()" ) ) * warrior.HealthMax * fMultiplier;
        fSlaveCageMaxDamage *= Model.DamageMult;
        FixedPoint fPoisonDamage = warrior.PoisonDamage * fMultiplier;
        FixedPoint fDamageToApply = fSlaveCageMaxDamage + fPoisonDamage;
        fDamageToApply = MathFixed.FloorToInt( fDamageToApply ) + ( ( fDamageToApply - MathFixed.FloorToInt( fDamageToApply ) > Global.NetRandom.GetValue( "LevelObjSoul(899).SlaveCageTorture()" ) ) ? 1.0f : 0.0f ); // make sure to take even small darmage after damage multipliers are applied
        fDamageToApply = MathFixed.Min( fDamageToApply, warrior.HealthNow );

        warrior.HealthNow -= fDamageToApply;

        // For a summoned prisoner, the bonus is added only after health has been reduced. It
        // therefore raises only the damage reported to statistics and notifications.
        if ( warrior.Summoned )
        {
            FixedPoint fBonusDamage = Global.Consts.Battle.Spells.Effect.DuplicateHeathLoss * Model.HealthMax * fMultiplier;
            fDamageToApply += fBonusDamage;
        }


        int nDamageToApply = MathFixed.RoundToInt( fDamageToApply );
        if ( nDamageToApply > 0 )
        {
            if ( Model.Side == Game.SharedState.Side )
            {
                Game.SharedState.DamageDoneByPlayerBuildings += nDamageToApply;
            }

            God.NotifyDamageDoneToWarrior( warrior.Warrior, nDamageToApply );
        }


        // A surviving prisoner goes back into the waiting container. Its health bar is updated,
        // and the cage produces Rage at the prisoner rate. Inquisitor progress increases by the
        // Rage actually added after the cap.
        if ( warrior.HealthNow > 0 )
        {
            m_allWarriorsWaiting.Add( warrior );

            m_levelObjGUI.SlaveInCage.Health = warrior.HealthNow / warrior.HealthMax;

            FixedPoint fProduceQuantity = m_battle.ItemManager.GetBuildingProductionQuantity(ELevelObj.SlavesCage);
            FixedPoint fRageGained = fProduceQuantity * Global.Consts.Battle.LevelObjs.Production.Rage.SlavesCageWithPrisonerMult;
            int nActualRageGained = ProduceResource( EBattleResource.Rage, fRageGained, Model.Soul.Level );

            m_battle.Game.SharedState.Achievements.Find( EChaosAchievementType.Inquisitor ).Progress += nActualRageGained;
        }
        else
        {
            // A prisoner that dies is not put back. Chaos food is paid only for a prisoner that
            // was not summoned, and the amount grows with its level. A kill is registered only for
            // a warrior that has a home. The reload is restarted, and a dead soul is spawned at
            // the cage.
            Battle.BattleStatistics.KilledInSlaveCage++;

            if ( ( warrior.Warrior == EWarrior.Paladin ) && ( warrior.Level == Global.Consts.Battle.Warriors.LevelCap ) )
            {
                m_battle.Game.SharedState.Achievements.Find( EChaosAchievementType.WastedTalent ).Progress++;
            }

            warrior.PoisonDamage = 0;

            if ( !warrior.Summoned )
            {
                int nChaosRewardForKill = MathFixed.RoundToInt( m_battle.ItemManager.GetWarriorChaosFoodOnKill( warrior.Warrior ) * ItemDataManager.GetWarriorDeathRewardMult( warrior.Level ) );
                if ( nChaosRewardForKill != 0 )
                {
                    m_battle.GameResourcesCurrent.IncrementTowardsMax( EBattleResource.ChaosFood, nChaosRewardForKill );

                    if ( BattleResources.IsResourceProductionVisible( EBattleResource.ChaosFood, m_game.SharedState.Side ) )
                    {
                        FlyingResourcesText flyingResourcesText = m_game.World.FlyingResourcesTexts.Create();
                        FixedVector3 position = Model.Position;
                        flyingResourcesText.Setup( position, EBattleResource.ChaosFood, nChaosRewardForKill );
                    }
                }
            }


            // inform about order warrior dead
            if ( warrior.Home != null ) // if this is warrior is a spell-spawned warrior - no notifications
            {
                m_god.RegisterWarriorKilled( warrior.Warrior );
            }

            m_levelObjGUI.SlaveInCage.Hide();
            m_reloadPhase.Value = Phase.MIN;

            m_battle.NotifyWarriorDied( warrior.Warrior );
            m_game.World.DeadWarriorSoulsManager.SpawnNewSoul( Model.Position, warrior, null );
        }
    }

    protected void DisableSellButton()
    {
        // Each hit sets the phase to MIN, so every new hit restarts the full no-sell wait.
        m_disabledSellButtonPhase.Value = Phase.MIN;

        if ( m_levelObjGUI != null )
        {
            m_levelObjGUI.SellButton.Enabled = false;
        }
    }

    protected void EnableSellButton()
    {
        m_disabledSellButtonPhase.Value = Phase.MAX;

        if ( m_levelObjGUI != null )
        {
            m_levelObjGUI.SellButton.Enabled = true;
        }
    }

    public override void Update( FixedPoint fDeltaTime )
    {
        // The enchantment timer counts down from MAX over the enchantment's duration. The time
        // left is the duration times the phase value. During the last FadeOutTime seconds the icon
        // fades, so with 1 second of fade and 0.25 seconds left its transparency is 0.25.
        if ( m_eEnchantment != EEnchantment.Unknown )
        {
            FixedPoint fEnchantmentTime = Game.SharedState.ItemManager.GetEnchantmentDuration( m_eEnchantment );
            m_EnchantmentPhase.Decrement( fDeltaTime, fEnchantmentTime );

            if ( m_EnchantmentPhase.IsAtMin() )
            {
                RemoveEnchantment();
            }
            else
            {
                FixedPoint fLeftTime = ( fEnchantmentTime * m_EnchantmentPhase.Value );
                if ( fLeftTime < Global.Consts.UI.Enchantment.FadeOutTime )
                {
                    FixedPoint fTransparency = fLeftTime / Global.Consts.UI.Enchantment.FadeOutTime;

                    if ( m_levelObjGUI != null )
                    {
                        m_levelObjGUI.LevelObjEnchantment.SetTransparency( fTransparency );
                    }
                }
            }
        }

        switch ( m_eLevelObjState )
        {
        case ELevelObjState.Building:
            // Health growth ends JumpToTime seconds before construction ends. For example, with
            // BuildTime 10 and JumpToTime 2, the limit is 0.8, so build phase 0.4 maps to 0.5.
            // Each tick adds maximum health × (1 − SpawnHealthMult) × the change in that mapped
            // value. On the first tick, where the old value is 0, health is first set to the
            // starting share SpawnHealthMult.
            FixedPoint fWaitingHealthPhase = 1.0f - Global.Consts.Battle.LevelObjs.Spawning.JumpToTime / BuildTime;
            FixedPoint fOldPhaseSpawning = MathFixed.InverseLerp( 0.0f, fWaitingHealthPhase, m_levelObjPhase.Value );

            FixedPoint fConstructionSpeed = fDeltaTime / m_fBuildTime;

            if ( m_eEnchantment == EEnchantment.DoubleEffort )
            {
                fConstructionSpeed *= Game.SharedState.ItemManager.GetEnchantmentEffect( EEnchantment.DoubleEffort, Global.Consts.Battle.Enchantments.Effect.DoubleEffortConstructionSpeedMult );
            }

            // Overwork speeds up construction but also damages the building, and that damage can
            // destroy it. Once Collapse has changed the state, the rest of the construction step
            // is skipped.
            if ( m_eEnchantment == EEnchantment.Overwork )
            {
                fConstructionSpeed *= Game.SharedState.ItemManager.GetEnchantmentEffect( EEnchantment.Overwork, Global.Consts.Battle.Enchantments.Effect.OverworkConstructionSpeedMult );
                TakeDamageFromOverwork( fDeltaTime );
                if ( m_eLevelObjState != ELevelObjState.Building )
                {
                    break;
                }
            }

            m_levelObjPhase.Increment( fConstructionSpeed );
            FixedPoint fNewPhaseSpawning = MathFixed.InverseLerp( 0.0f, fWaitingHealthPhase, m_levelObjPhase.Value );

            UpdateLevelObj( Model );

            FixedPoint fMaxHealth = Game.SharedState.ItemManager.GetLevelObjHealth(Model.LevelObj);
            fOldPhaseSpawning = fMaxHealth * ( 1.0f - Global.Consts.Battle.LevelObjs.SpawnHealthMult ) * fOldPhaseSpawning;
            fNewPhaseSpawning = fMaxHealth * ( 1.0f - Global.Consts.Battle.LevelObjs.SpawnHealthMult ) * fNewPhaseSpawning;

            if ( fOldPhaseSpawning == 0.0f )
            {
                Model.HealthNow = fMaxHealth * Global.Consts.Battle.LevelObjs.SpawnHealthMult;
            }

            Model.HealthNow += ( fNewPhaseSpawning - fOldPhaseSpawning );


            // Finishing construction switches to Normal and marks the completion sound as handled,
            // so a build that jumps straight to the end makes no sound. Otherwise the sound plays
            // once, when RaiseToTime seconds or less remain.
            if ( m_levelObjPhase.IsAtMax() )
            {
                m_eLevelObjState = ELevelObjState.Normal;
                m_bPlayedBuildingCompleteSound = true;

                if ( m_battle.SelectingEnabled )
                {
                    m_battle.UpdateEntitySelection();
                }
            }


            if ( !m_bPlayedBuildingCompleteSound )
            {
                FixedPoint fRemainingBuildTime = ( BuildTime * m_levelObjPhase.InvValue );
                if ( fRemainingBuildTime <= Global.Consts.Battle.LevelObjs.Spawning.RaiseToTime )
                {
                    ESide side = m_model.Side;
                    AudioClip sound = ( side == ESide.Order ) ? m_battle.m_sndOrderBuildingComplete : m_battle.m_sndChaosBuildingComplete;
                    m_game.SoundPlayer.PlayOneShot( sound );

                    m_bPlayedBuildingCompleteSound = true;
                }
            }

            break;

        case ELevelObjState.Normal:
            // A standing building updates its sell cooldown, production, firing, enchantment
            // healing or damage, and warrior release, in that order, on every tick.
            UpdateSellButton( fDeltaTime );
            UpdateResourceProduction( fDeltaTime );
            UpdateFiringAtEnemies( fDeltaTime );
            ApplyUpgradesEffect( fDeltaTime );
            UpdateSpawnWarriors( fDeltaTime );

            break;

        case ELevelObjState.Collapsing:
            // A collapse takes BuildTime × CollapseMult seconds. As the phase falls, the height
            // and width scales blend toward their collapsed values. At MIN the building is handed
            // over for flattening.
            FixedPoint fCollapseTime = m_fBuildTime * Global.Consts.Battle.LevelObjs.CollapseMult;
            m_levelObjPhase.Decrement( fDeltaTime, fCollapseTime );

            if ( m_levelObjPhase.IsAtMin() )
            {
                God.AddLevelObjForFlattening( Model );

                if ( m_levelObjGUI != null )
                {
                    HideGUI();
                }
            }
            else
            {
                Model.ScaleUp = MathFixed.Lerp( 1.0f, Global.Consts.Battle.LevelObjs.CollapsedScaleUp, 1.0f - m_levelObjPhase.Value );
                Model.ScaleSides = MathFixed.Lerp( 1.0f, Global.Consts.Battle.LevelObjs.CollapsedScaleSides, 1.0f - m_levelObjPhase.Value );
            }
            break;
        }

        UpdateModelColour( fDeltaTime );
    }

    protected bool HaveWarriorsReturningHome()
    {
        LinkedList<WarriorModel> orderWarriorModels = m_battle.Game.World.Warriors.List( ESide.Order );
        foreach ( WarriorModel orderWarriorModel in orderWarriorModels )
        {
            // True when any living Order warrior has this building as its home.
            if ( orderWarriorModel.HealthNow > 0 && orderWarriorModel.Soul.Home == Model )
            {
                return true;
            }
        }

        return false;
    }

    protected void UpdateModelColour( FixedPoint fDeltaTime )
    {
        if ( m_eLevelObjState == ELevelObjState.Collapsing )
        {
            FixedPoint fCollapseTime = m_fBuildTime * Global.Consts.Battle.LevelObjs.CollapseMult;

            // While collapsing, the shading strength equals InvValue times the collapse time
            // divided by that same time, so it follows InvValue, capped at 1. Otherwise the damage
            // shading decays with m_fDamageStrength, and once that reaches zero the shading is set
            // to 0.
            FixedPoint fValue = m_levelObjPhase.InvValue;
            fValue *= fCollapseTime;
            FixedPoint fShadingStrength = ( fValue >= fCollapseTime ) ? 1.0f : ( fValue / fCollapseTime );
            Model.CollapseShadingStrength = fShadingStrength;
        }
        else if ( m_fDamageStrength > 0.0f )
        {
            m_fDamageStrength = MathFixed.Max( 0.0f, m_fDamageStrength - fDeltaTime / Global.Consts.Battle.LevelObjs.Damage.SingleShakeDuration.Default );
            Model.DamageShadingStrength = MathFixed.Min( m_fDamageStrength, 1.0f );
        }
        else
        {
            Model.DamageShadingStrength = 0.0f;
        }
    }

    protected void ApplyUpgradesEffect( FixedPoint fDeltaTime )
    {
        if ( m_eEnchantment == EEnchantment.Repair )
        {
            // Repair and Patch Up heal a share of maximum health per second. The Castle and the
            // Main Camp use their own rates. This runs only while the building is Normal; during
            // construction, Overwork damage is applied in Update instead.
            FixedPoint fRepair = ( Model.LevelObj == ELevelObj.Castle ) ? Global.Consts.Battle.Enchantments.Effect.RepairCastle : Global.Consts.Battle.Enchantments.Effect.RepairNormal;
            FixedPoint fHealPerSecond = Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Repair, fRepair);
            RepairOverTime( fHealPerSecond, fDeltaTime );
        }

        if ( m_eEnchantment == EEnchantment.PatchUp )
        {
            FixedPoint fRepair = ( Model.LevelObj == ELevelObj.MainCamp ) ? Global.Consts.Battle.Enchantments.Effect.PatchUpMainCamp : Global.Consts.Battle.Enchantments.Effect.PatchUpNormal;
            FixedPoint fHealPerSecond = Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.PatchUp, fRepair);
            RepairOverTime( fHealPerSecond, fDeltaTime );
        }

        if ( m_eEnchantment == EEnchantment.Overwork )
        {
            TakeDamageFromOverwork( fDeltaTime );
        }
    }

    protected void UpdateSpawnWarriors( FixedPoint fDeltaTime )
    {
        // Releases warriors only while some are spawning and the battle allows spawning for this
        // side. The timer starts at 0, so the first release happens on the first such tick. With a
        // 1-second delay and 0.3-second ticks, the timer after a release goes −0.7, −0.4, −0.1,
        // then 0.2, which releases the next warrior. At most one warrior is released per tick.
        bool isSpawnNeeded = m_allWarriorsSpawning.List.Count > 0 && m_battle.ShouldSpawnWarriors( Model.Side );

        if ( isSpawnNeeded )
        {
            m_fTimeToSpawnWarrior += fDeltaTime;

            if ( m_fTimeToSpawnWarrior >= 0.0f )
            {
                m_god.SpawnRandomWarriorFromBuildingLater( Model );
                m_fTimeToSpawnWarrior -= Global.Consts.Battle.Warriors.SpawnDelay;
            }
        }
    }

    protected FixedPoint GetEffectiveReloadTime()
    {
        // Damage stretches the reload the same way it stretches production, but blends toward
        // DamageSlowDownReloadMax. Overwork and Double Effort then apply their multipliers.
        FixedPoint fDamageMult = ( Model.HealthMax == 0.0f ) ? 1.0f : MathFixed.Lerp( Global.Consts.Battle.LevelObjs.Weapons.DamageSlowDownReloadMax, 1.0f, Model.HealthNow / Model.HealthMax );

        FixedPoint fReloadTime = m_fReloadTime * fDamageMult;

        if ( m_eEnchantment == EEnchantment.Overwork )
        {
            fReloadTime *= Global.Consts.Battle.Enchantments.Effect.OverworkReloadMult;
        }

        if ( m_eEnchantment == EEnchantment.DoubleEffort )
        {
            fReloadTime *= Game.SharedState.ItemManager.GetEnchantmentEffect( EEnchantment.DoubleEffort, Global.Consts.Battle.Enchantments.Effect.DoubleEffortReloadMult );
        }

        return fReloadTime;
    }

    protected void UpdateFiringAtEnemies( FixedPoint fDeltaTime )
    {
        // Buildings with no reload time never fire, and Patch Up pauses firing. Once reloaded, the
        // aiming phase must complete a cycle before a shot is attempted. A target set beforehand
        // restarts the reload right away.
        if ( m_fReloadTime > 0.0f && Enchantment != EEnchantment.PatchUp )
        {
            FixedPoint fReloadTime = GetEffectiveReloadTime();

            m_reloadPhase.Increment( fDeltaTime, fReloadTime );

            if ( m_reloadPhase.IsAtMax() )
            {
                if ( m_aimingPhase.IncrementCycled( fDeltaTime, Global.Consts.Battle.LevelObjs.Weapons.AimingTimeMax ) )
                {
                    if ( m_targetModel != null )
                    {
                        m_reloadPhase.Value = 0.0f;
                        m_aimingPhase.Value = Phase.MAX;
                    }

                    m_targetModel = FireAtEnemies( m_targetModel );

                    // if we have found an enemy
                    if ( m_targetModel != null )
                    {
                        m_reloadPhase.Value = 0.0f;
                        m_aimingPhase.Value = Phase.MAX;

                        m_targetModel = null;

                        // Poison Tower shots come in series of Level + 1. For example, at level 2
                        // the counter runs 1, 2, 0: the first two shots are followed by the short
                        // rapid reload, and the third by the full reload. If no target is found,
                        // the full reload comes back and the series starts again.
                        if ( Model.LevelObj == ELevelObj.PoisonTower )
                        {
                            int nShootSeries = ( Level + 1 );
                            m_nRapidFireCount = ( m_nRapidFireCount + 1 ) % nShootSeries;

                            m_fReloadTime = ( m_nRapidFireCount == 0 ) ? Game.SharedState.ItemManager.GetBuildingReloadTime(Model.LevelObj) : Global.Consts.Battle.LevelObjs.Weapons.ReloadTime.RapidReload;
                        }
                    }
                    else // can't find any target
                    {
                        m_fReloadTime = Game.SharedState.ItemManager.GetBuildingReloadTime(Model.LevelObj);
                        m_nRapidFireCount = 0;
                    }
                }

                m_levelObjGUI.ReloadBar.Hide();
            }


            if ( !m_reloadPhase.IsAtMax() )
            {
                // The reload bar fades over the final FadeOutTime seconds. The time left is
                // computed from the raw reload time, so the health and enchantment multipliers do
                // not affect it.
                FixedPoint fTimeLeft = ( 1.0f - m_reloadPhase.Value ) * m_fReloadTime;
                FixedPoint fAlpha =
                    ( fTimeLeft < Global.Consts.UI.ReloadWeaponsBar.FadeOutTime ) ?
                        ( fTimeLeft / Global.Consts.UI.ReloadWeaponsBar.FadeOutTime ) : 1.0f;

                m_levelObjGUI.ReloadBar.Show();
                m_levelObjGUI.ReloadBar.FrontAlpha = Global.Consts.UI.ReloadWeaponsBar.FrontAlpha * fAlpha;
                m_levelObjGUI.ReloadBar.BackAlpha = Global.Consts.UI.ReloadWeaponsBar.BackAlpha * fAlpha;
                m_levelObjGUI.ReloadBar.Progress = m_reloadPhase.Value;
            }
        }
    }

    public bool IsAbleToResurrect()
    {
        switch ( Model.LevelObj )
        {
        case ELevelObj.Castle:
        case ELevelObj.MainCamp:
            return true;
        default:
            return false;
        }
    }

    public void CheckForPossibilityToResurrect( bool bForceCheck )
    {
        // Runs only when the building has no production cycle, or when forced. A soul is reserved
        // only for Castle or Main Camp, because the && stops the reservation call for any other
        // building. Then the cycle time is recomputed, and the production bar takes the resurrect
        // colour, the default colour, or is hidden.
        if ( m_fResourceProductionTime == 0.0f || bForceCheck )
        {
            m_bResurrectWarriors = IsAbleToResurrect() && m_game.World.DeadWarriorSoulsManager.ReserveSoulForResurrect( Model );
            m_fResourceProductionTime = GetEffectiveResourceProductionTime();

            if ( m_levelObjGUI != null )
            {
                if ( m_bResurrectWarriors )
                {
                    m_levelObjGUI.ProductionBar.Colour = ( Model.Side == ESide.Order ) ? Global.Consts.UI.ResourceProductionBar.OrderResurrectColour : Global.Consts.UI.ResourceProductionBar.ChaosResurrectColour;
                }
                else if ( Model.LevelObj == ELevelObj.Castle || Model.LevelObj == ELevelObj.MainCamp )
                {
                    m_levelObjGUI.ProductionBar.Colour = Global.Consts.UI.ResourceProductionBar.DefaultColour;
                }
                else
                {
                    m_levelObjGUI.ProductionBar.Hide();
                }
            }
        }
    }

    protected void UpdateResourceProduction( FixedPoint fDeltaTime )
    {
        if ( m_fResourceProductionTime > 0.0f || m_bResurrectWarriors )
        {
            if ( Enchantment != EEnchantment.PatchUp )
            {
                // The cycle time is recomputed every tick because health and enchantment change
                // it. When a cycle completes, exactly one action runs: resurrect the reserved
                // soul, torture a waiting prisoner in the Slaves Cage, or produce resources.
                // Resurrecting and producing both check again whether to reserve the next soul.
                m_fResourceProductionTime = GetEffectiveResourceProductionTime();

                if ( m_resourceProductionPhase.IncrementCycled( fDeltaTime, m_fResourceProductionTime ) )
                {
                    if ( m_bResurrectWarriors )
                    {
                        m_game.World.DeadWarriorSoulsManager.ResurrectReservedSoul( Model );
                        CheckForPossibilityToResurrect( true );
                    }
                    else if ( Model.LevelObj == ELevelObj.SlavesCage && m_allWarriorsWaiting.List.Count > 0 )
                    {
                        SlaveCageTorture();
                    }
                    else
                    {
                        ProduceSomeResources();
                        CheckForPossibilityToResurrect( true );
                    }
                }

                // The production bar is shown only for buildings on the player's side.
                if ( Model.Side == m_game.SharedState.Side && m_fResourceProductionTime > 0.0f )
                {
                    m_levelObjGUI.ProductionBar.Show();
                    m_levelObjGUI.ProductionBar.Progress = m_resourceProductionPhase.Value;
                }
            }
        }
    }

    protected void UpdateSellButton( FixedPoint fDeltaTime )
    {
        if ( !m_disabledSellButtonPhase.IsAtMax() )
        {
            // Climbs over NoSellAfterHitTime seconds after the last hit, then re-enables selling.
            m_disabledSellButtonPhase.Increment( fDeltaTime, Global.Consts.Battle.LevelObjs.NoSellAfterHitTime );

            if ( m_disabledSellButtonPhase.IsAtMax() )
            {
                EnableSellButton();
            }
        }
    }

    private void TakeDamageFromOverwork( FixedPoint fDeltaTime )
    {
        FixedPoint fHealth = Model.HealthNow;
        if ( fHealth > 0.0f )
        {
            // Overwork costs a fraction of maximum health per second. A loss that is not fatal
            // lowers health directly, without sounds or penalties. A fatal one goes through
            // TakeDamage, so the destruction rewards and Collapse still happen, and it also
            // advances Dead Tired.
            FixedPoint fDamage = Global.Consts.Battle.Enchantments.Effect.OverworkDamageMult * Model.HealthMax * fDeltaTime;
            if ( fDamage >= fHealth )
            {
                m_battle.Game.SharedState.Achievements.Find( EChaosAchievementType.DeadTired ).Progress++;
                TakeDamage( Model.Position, fDamage );
            }
            else
            {
                Model.HealthNow = fHealth - fDamage;
            }
        }
    }

    public void StartSpawningAllWaitingWarriors()
    {
        while ( m_allWarriorsWaiting.List.Count > 0 )
        {
            // Moves every waiting warrior into the spawning container in random order, leaving the
            // waiting container empty.
            WarriorInBuilding warrior = m_allWarriorsWaiting.TakeRandom();
            m_allWarriorsSpawning.Add( warrior );
        }
    }

    public void UpdateLevelObj( LevelObjModel levelObjModel )
    {
        Phase phaseSpawning = levelObjModel.Soul.LevelObjPhase;
        ELevelObj eLevelObj = levelObjModel.LevelObj;
        ESide eSide = levelObjModel.Side;

        FixedPoint fTemp = -1.0f;
        // Maximum health and damage multiplier grow with level: HealthMaxMult^(Level − 1) and
        // DamageMult^(Level − 1), so a level-1 building keeps its base values. A building type or
        // side of Null skips this.
        FixedPoint fHealth =  m_game.SharedState.ItemManager.GetLevelObjHealth(eLevelObj);
        if ( eSide != ESide.Null && eLevelObj != ELevelObj.Null )
        {
            if ( fHealth == fTemp )
            {
            }

            levelObjModel.HealthMax = fHealth * MathFixed.Pow( Global.Consts.Battle.LevelObjs.LevelUp.HealthMaxMult, levelObjModel.Soul.Level - 1 );
            levelObjModel.DamageMult = MathFixed.Pow( Global.Consts.Battle.LevelObjs.LevelUp.DamageMult, levelObjModel.Soul.Level - 1 );
        }

        if ( eLevelObj == ELevelObj.Null )
        {
            // A Null building type is an empty building place: it gets a fixed height and scale
            // and no animation.
            levelObjModel.Position = new FixedVector3( levelObjModel.Position.x, levelObjModel.Position.y, Global.Consts.Battle.OtherObjects.BuildingPlace.PosZ );
            levelObjModel.Scale = Global.Consts.Battle.OtherObjects.BuildingPlace.Scale;
        }
        else
        {
            LevelObjSoul llevelObjSoul = levelObjModel.Soul;
            FixedPoint fBuildTime = llevelObjSoul.BuildTime;
            // fPhase is the remaining build time in seconds, and the animation follows it in three
            // stages. While more than RaiseToTime seconds remain, the building rises from a depth
            // of Height × RaiseScaleUpMult below ground to ground level, stretched. Between
            // JumpToTime and RaiseToTime seconds remaining, it does one sine-shaped hop of
            // JumpHeight while its scale eases back to 1. In the last JumpToTime seconds, it
            // bounces in height.
            FixedPoint fPhase = fBuildTime * phaseSpawning.InvValue;
            FixedPoint fHeight = 0.0f;

            if ( fPhase > Global.Consts.Battle.LevelObjs.Spawning.RaiseToTime )
            {
                Phase ph = new Phase( 1.0f - ( fPhase - Global.Consts.Battle.LevelObjs.Spawning.RaiseToTime ) / ( fBuildTime - Global.Consts.Battle.LevelObjs.Spawning.RaiseToTime ) );
                fHeight = ph.BlendFromTo( levelObjModel.Height * Global.Consts.Battle.LevelObjs.Spawning.RaiseScaleUpMult * (-1) /* start from ground*/, 0.0f );
                levelObjModel.ScaleUp = Global.Consts.Battle.LevelObjs.Spawning.RaiseScaleUpMult;
                levelObjModel.ScaleSides = Global.Consts.Battle.LevelObjs.Spawning.RaiseScaleSidesMult;
            }
            else if ( fPhase > Global.Consts.Battle.LevelObjs.Spawning.JumpToTime )
            {
                Phase ph = new Phase( 1.0f - ( fPhase - Global.Consts.Battle.LevelObjs.Spawning.JumpToTime ) / ( Global.Consts.Battle.LevelObjs.Spawning.RaiseToTime - Global.Consts.Battle.LevelObjs.Spawning.JumpToTime ) );
                fHeight = Global.Consts.Battle.LevelObjs.Spawning.JumpHeight * MathFixed.Sin( ph.Value * MathFixed.PI );
                levelObjModel.ScaleUp = ph.BlendFromTo( Global.Consts.Battle.LevelObjs.Spawning.RaiseScaleUpMult, 1.0f );
                levelObjModel.ScaleSides = ph.BlendFromTo( Global.Consts.Battle.LevelObjs.Spawning.RaiseScaleSidesMult, 1.0f );
            }
            else
            {
                Phase ph = new Phase( 1.0f - fPhase / Global.Consts.Battle.LevelObjs.Spawning.JumpToTime );
                // The bounce is the sine of π(1 + 5·ph1), which gives several swings, scaled by
                // ph2 and BounceMax. The width stays at 1.
                Phase ph1 = new Phase( 1.0f - ph.InvValue * ph.InvValue * 0.7f - ph.InvValue * 0.3f );
                Phase ph2 = new Phase( ph.InvValue * ph.InvValue * 0.45f + ph.InvValue * ph.InvValue * ph.InvValue * 0.55f );
                levelObjModel.ScaleUp = 1.0f + Global.Consts.Battle.LevelObjs.Spawning.BounceMax * MathFixed.Sin( MathFixed.PI * ( 1 + ph1.Value * 5 ) ) * ph2.Value;
                levelObjModel.ScaleSides = 1.0f;
            }

            // The level scale ScaleMult^(Level − 1) multiplies both the animated height and width,
            // so higher-level buildings are drawn larger.
            FixedPoint lll = MathFixed.Pow( Global.Consts.Battle.LevelObjs.LevelUp.ScaleMult, llevelObjSoul.Level - 1 );
            levelObjModel.ScaleUp *= lll;
            levelObjModel.ScaleSides *= lll;

            // The animated height is written into the z coordinate, which leaves the map position
            // in x and y unchanged.
            levelObjModel.Position = new FixedVector3( levelObjModel.Position.x, levelObjModel.Position.y, fHeight );
        }
    }
}
