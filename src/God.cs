/*
 * Runs the battle-side bookkeeping for buildings (level objects) and warriors: it creates and
 * upgrades buildings, queues warriors to be removed, spawned or buildings to be flattened, and
 * keeps per-type warrior counts and per-side health statistics. Most changes are deferred. Callers
 * register warriors for disposal and buildings for spawning, and Update drains both queues once
 * per tick, disposal first. Buildings marked for flattening are processed only when
 * FlattenOldLevelObjs is called. Warriors move between a building's waiting or spawning lists and
 * live WarriorModel objects, and m_warriorsInBuildingsCount and m_warriorsTotalCount are adjusted
 * along the way. Battle is notified of each creation, return home and disposal.
 */
using System;
using System.Collections.Generic;

using Random = UnityEngine.Random;

public class God
{
    /// <summary>
    /// Running totals for one side. m_fDamageHP grows in NotifyDamageDoneToWarrior and m_fSpawnedHP
    /// in SpawnRandomWarriorFromBuildingNow; nothing in this class resets them.
    /// </summary>
    public class HealthStatisticsData
    {
        public FixedPoint m_fDamageHP = FixedPoint.Zero;
        public FixedPoint m_fSpawnedHP = FixedPoint.Zero;
    }

    protected Game m_game;
    protected ItemDataManager m_itemManager;
    protected Battle m_battle;
    protected World m_world;

    /// <summary>
    /// Warriors queued by RegisterWarriorForDisposal; emptied by RemoveDisposableWarriors on each
    /// Update. Entries are unique because registration checks Contains first.
    /// </summary>
    protected LinkedList<WarriorModel> m_disposableWarriorsList = new LinkedList<WarriorModel>();
    /// <summary>
    /// Buildings queued by SpawnRandomWarriorFromBuildingLater. No duplicate check, so a building
    /// queued twice in one tick gets two spawn attempts in SpawnNewWarriors.
    /// </summary>
    protected LinkedList<LevelObjModel> m_spawnWarriorsBuildingsList = new LinkedList<LevelObjModel>();

    /// <summary>
    /// Buildings queued by AddLevelObjForFlattening and processed only by FlattenOldLevelObjs,
    /// which Update does not call.
    /// </summary>
    protected LinkedList<LevelObjModel> m_allLevelObjsForFlattening = new LinkedList<LevelObjModel>();

    /// <summary>
    /// Number of warriors of each type sitting in building lists (waiting or spawning). It is
    /// raised by the core AddWarriorToBuilding and lowered when a non-cage building spawns one;
    /// slaves-cage entries never touch it.
    /// </summary>
    protected Dictionary<EWarrior, int> m_warriorsInBuildingsCount = new Dictionary<EWarrior, int>(8);
    /// <summary>
    /// Number of warriors of each type counted as alive for the owning side. It is raised by
    /// RegisterNewWarriorCreated and lowered by RegisterWarriorKilled.
    /// </summary>
    protected Dictionary<EWarrior, int> m_warriorsTotalCount = new Dictionary<EWarrior, int>(8);
    /// <summary>
    /// Holds exactly two entries, Order and Chaos, filled in the constructor.
    /// </summary>
    protected Dictionary<ESide, HealthStatisticsData> m_allHealthStatistics = new Dictionary<ESide, HealthStatisticsData>(2);

    /// <summary>
    /// Caches the collaborators and pre-fills every dictionary. Later reads use the dictionary
    /// indexer, which throws for a missing key, so the entries must exist before the first lookup.
    /// </summary>
    public God(Game game, Battle battle, World world)
    {
        m_game = game;
        m_itemManager = game.SharedState.ItemManager;
        m_battle = battle;
        m_world = world;

        // Seeds the two count dictionaries for the EWarrior values 0 through 7. A warrior value
        // outside that range has no key, so any ++, -- or read on it would throw.
        for (int i = 0; i < 8; ++i)
        {
            m_warriorsInBuildingsCount[(EWarrior)i] = 0;
            m_warriorsTotalCount[(EWarrior)i] = 0;
        }

        m_allHealthStatistics.Add(ESide.Order, new HealthStatisticsData());
        m_allHealthStatistics.Add(ESide.Chaos, new HealthStatisticsData());
    }

    public World World
    {
        get { return m_world; }
    }

    /// <summary>
    /// Returns the live statistics object rather than a copy, so callers can add to its fields
    /// directly. Any side other than Order or Chaos throws KeyNotFoundException.
    /// </summary>
    public HealthStatisticsData HealthStatistics(ESide eSide)
    {
        return m_allHealthStatistics[eSide];
    }

    /// <summary>
    /// Creates the world's camera lazily. The first call binds it to the scene object named "Main
    /// Camera" and attaches a CameraSoul, and every later call returns that same instance
    /// untouched.
    /// </summary>
    public SmartCamera CreateSmartCamera()
    {
        if (m_world.ActiveCamera == null)
        {
            m_world.ActiveCamera = new SmartCamera();
            m_world.ActiveCamera.GameObject = UnityEngine.GameObject.Find("Main Camera");

            CameraSoul msCameraSoul = new CameraSoul();
            msCameraSoul.Camera = m_world.ActiveCamera;
            msCameraSoul.Game = m_game;
            m_world.ActiveCamera.Soul = msCameraSoul;
        }

        return m_world.ActiveCamera;
    }

    /// <summary>
    /// Swaps a building's visual for the prefab that matches its side, type and level, keeping the
    /// old object's local position, rotation and scale. Only soul levels 1 to 3 are handled. For
    /// example, Level 2 gives nLevel 1, which picks the *_Level2 entry. Level 0 or 4 returns
    /// without any change.
    /// </summary>
    public void UpdateModelAndTexture(LevelObjModel levelObjModel)
    {
        // Converts the 1-based level into an index into the three-element arrays below.
        int nLevel = levelObjModel.Soul.Level - 1;
        if (nLevel < 0 || nLevel > 2)
            return;

        UnityEngine.GameObject prfbLevelObj = null;

        // Any side other than Order takes the Chaos branch.
        if (levelObjModel.Side == ESide.Order)
        {
            EOrderLevelObjModels eModel = EOrderLevelObjModels.Unknown;
            // Building types not listed here leave eModel at Unknown, so prfbLevelObj stays null
            // and the model keeps its current GameObject.
            switch (levelObjModel.LevelObj)
            {
                case ELevelObj.Castle:
                    eModel = (new EOrderLevelObjModels[]{EOrderLevelObjModels.Castle_Level1,
                                                        EOrderLevelObjModels.Castle_Level2,
                                                        EOrderLevelObjModels.Castle_Level3})[nLevel];
                    break;
                case ELevelObj.Cottage:
                    eModel = (new EOrderLevelObjModels[]{EOrderLevelObjModels.Cottage_Level1,
                                                        EOrderLevelObjModels.Cottage_Level2,
                                                        EOrderLevelObjModels.Cottage_Level3})[nLevel];
                    break;
                case ELevelObj.Temple:
                    eModel = (new EOrderLevelObjModels[]{EOrderLevelObjModels.Temple_Level1,
                                                        EOrderLevelObjModels.Temple_Level2,
                                                        EOrderLevelObjModels.Temple_Level3})[nLevel];
                    break;
                case ELevelObj.GuardTower:
                    eModel = (new EOrderLevelObjModels[]{EOrderLevelObjModels.GuardTower_Level1,
                                                        EOrderLevelObjModels.GuardTower_Level2,
                                                        EOrderLevelObjModels.GuardTower_Level3})[nLevel];
                    break;
                case ELevelObj.CannonTower:
                    eModel = (new EOrderLevelObjModels[]{EOrderLevelObjModels.CannonTower_Level1,
                                                        EOrderLevelObjModels.CannonTower_Level2,
                                                        EOrderLevelObjModels.CannonTower_Level3})[nLevel];
                    break;
            }

            if (eModel != EOrderLevelObjModels.Unknown)
            {
                // The enum value is used directly as an index into the battle's prefab array, so
                // the array order must match EOrderLevelObjModels.
                prfbLevelObj = m_battle.m_prfbOrderLevelObjs[(int)eModel];
            }
        }

        else
        {
            EChaosLevelObjModels eModel = EChaosLevelObjModels.Unknown;
            switch (levelObjModel.LevelObj)
            {
                case ELevelObj.MainCamp:
                    eModel = (new EChaosLevelObjModels[]{EChaosLevelObjModels.MainCamp_Level1,
                                                        EChaosLevelObjModels.MainCamp_Level2,
                                                        EChaosLevelObjModels.MainCamp_Level3})[nLevel];
                break;
                case ELevelObj.Slaughterhouse:
                    eModel = (new EChaosLevelObjModels[]{EChaosLevelObjModels.Slaughterhouse_Level1,
                                                        EChaosLevelObjModels.Slaughterhouse_Level2,
                                                        EChaosLevelObjModels.Slaughterhouse_Level3})[nLevel];
                break;
                case ELevelObj.SlavesCage:
                    eModel = (new EChaosLevelObjModels[]{EChaosLevelObjModels.SlavesCage_Level1,
                                                        EChaosLevelObjModels.SlavesCage_Level2,
                                                        EChaosLevelObjModels.SlavesCage_Level3})[nLevel];
                    break;
                case ELevelObj.ScoutTower:
                    eModel = (new EChaosLevelObjModels[]{EChaosLevelObjModels.ScoutTower_Level1,
                                                        EChaosLevelObjModels.ScoutTower_Level2,
                                                        EChaosLevelObjModels.ScoutTower_Level3})[nLevel];
                break;
                case ELevelObj.PoisonTower:
                    eModel = (new EChaosLevelObjModels[]{EChaosLevelObjModels.PoisonTower_Level1,
                                                        EChaosLevelObjModels.PoisonTower_Level2,
                                                        EChaosLevelObjModels.PoisonTower_Level3})[nLevel];
                break;
            }

            if (eModel != EChaosLevelObjModels.Unknown)
            {
                // Same indexing rule as the Order branch, against EChaosLevelObjModels and the
                // Chaos prefab array.
                prfbLevelObj = m_battle.m_prfbChaosLevelObjs[(int)eModel];
            }
        }


        if (prfbLevelObj != null)
        {
            // The old object is read for its transform after the model has been pointed at the new
            // instance; it is not destroyed here.
            UnityEngine.GameObject oldGameObject = levelObjModel.GameObject;

            levelObjModel.GameObject =
                (UnityEngine.GameObject)UnityEngine.Object.Instantiate(prfbLevelObj);
            levelObjModel.GameObject.transform.localPosition = oldGameObject.transform.localPosition;
            levelObjModel.GameObject.transform.localRotation = oldGameObject.transform.localRotation;
            levelObjModel.GameObject.transform.localScale = oldGameObject.transform.localScale;

            // Lets the soul re-apply its state to the freshly instantiated GameObject.
            levelObjModel.Soul.UpdateLevelObj(levelObjModel);
        }
    }

    /// <summary>
    /// Creates a fully built building from a prefab at a given level, position and rotation.
    /// Returns null when the prefab has no LevelObjData component, so callers must check the
    /// result.
    /// </summary>
    public LevelObjModel CreateLevelObj(UnityEngine.GameObject prfbObj, int nLevel, FixedVector3 vPosition,
                                        FixedPoint fRotation)
    {
        LevelObjModel newLevelObjModel = null;

        LevelObjData levelObjData = prfbObj.GetComponent<LevelObjData>();
        if (levelObjData != null)
        {
            ELevelObj eLevelObj = levelObjData.m_levelObj;

            newLevelObjModel = m_world.LevelObjs.Create(prfbObj);
            newLevelObjModel.Position = vPosition;
            newLevelObjModel.Rotation = fRotation;

            LevelObjSoul newSoul = newLevelObjModel.Soul;
            // The building is started and then forced straight to Phase.MAX, so it appears already
            // finished rather than under construction.
            newSoul.StartBuilding();
            newSoul.LevelObjPhase.Value = Phase.MAX;
            // A BuildingPlace starts as NoHealth; every other type starts as Normal.
            newSoul.LevelObjState = (eLevelObj == ELevelObj.BuildingPlace ? ELevelObjState.NoHealth : ELevelObjState.Normal);
            // The level must be set before UpdateModelAndTexture, which reads Soul.Level to pick
            // the prefab.
            newSoul.Level = nLevel;
            UpdateModelAndTexture(newLevelObjModel);
            newSoul.UpdateLevelObj(newLevelObjModel);
            // Health is filled only after the soul has updated the model, so it takes whatever
            // HealthMax holds at that point.
            newLevelObjModel.HealthNow = newLevelObjModel.HealthMax;
        }

        return newLevelObjModel;
    }

    public void NotifyBuildingDestroyed(LevelObjModel model)
    {
        m_battle.NotifyLevelObjDestroyed(model);
    }

    /// <summary>
    /// Queues a building for FlattenLevelObj. The Contains check keeps a building from being
    /// flattened, and destroyed, twice in one pass.
    /// </summary>
    public void AddLevelObjForFlattening(LevelObjModel buildingModel)
    {
        if (!m_allLevelObjsForFlattening.Contains(buildingModel))
            m_allLevelObjsForFlattening.AddLast(buildingModel);
    }

    /// <summary>
    /// Removes a building's enchantment and optionally replaces it with the prefab named in its
    /// LevelObjData, such as ruins. Battle is then told about the disposal, and the model is
    /// destroyed.
    /// </summary>
    protected void FlattenLevelObj(LevelObjModel buildingModel)
    {
        LevelObjSoul levelObjSoul = buildingModel.Soul;
        levelObjSoul.RemoveEnchantment();

        UnityEngine.GameObject levelObjGameObj = buildingModel.GameObject;
        LevelObjData levelObjData = levelObjGameObj.GetComponent<LevelObjData>();

        UnityEngine.GameObject prfbReplaceOnDestruction = levelObjData.m_prfbReplaceOnDestruction;
        if (prfbReplaceOnDestruction != null)
        {
            // The replacement keeps x and y but takes its z from the level-object constant rather
            // than from the old building.
            FixedVector3 vPosition = new FixedVector3(buildingModel.Position.x, buildingModel.Position.y,
                            Global.Consts.Battle.LevelObjs.PosZ);
            // The replacement is always created at level 1 and inherits the AI tower value when
            // creation succeeds.
            LevelObjModel newLevelObjModel = CreateLevelObj(prfbReplaceOnDestruction, 1,
                            vPosition,
                            buildingModel.Rotation);
            if (newLevelObjModel != null)
                newLevelObjModel.AITowerValue = buildingModel.AITowerValue;
        }

        // Battle is notified before Destroy, while the model is still intact.
        m_battle.NotifyLevelObjIsDisposed(buildingModel);
        m_world.LevelObjs.Destroy(buildingModel);
    }

    /// <summary>
    /// Replaces an empty building place with a new building under construction. Position, rotation
    /// and AI tower value are copied from the place, scale and tint are reset, and the place itself
    /// is destroyed.
    /// </summary>
    public LevelObjModel BuildAtBuildingPlace(LevelObjModel buildingPlace, UnityEngine.GameObject prfbLevelObj)
    {
        LevelObjModel levelObjModelNew = m_world.LevelObjs.Create(prfbLevelObj);
        // Runs before the position is set. It only swaps the prefab when the new model's soul
        // level is 1 to 3 and copies the transform of the model's current GameObject.
        UpdateModelAndTexture(levelObjModelNew);
        levelObjModelNew.Position = buildingPlace.Position;
        levelObjModelNew.Rotation = buildingPlace.Rotation;
        levelObjModelNew.Scale = FixedPoint.One;
        levelObjModelNew.TintColor = UnityEngine.Color.white;
        levelObjModelNew.AITowerValue = buildingPlace.AITowerValue;

        LevelObjSoul levelObjSoul = levelObjModelNew.Soul;
        levelObjSoul.StartBuilding();
        levelObjSoul.UpdateLevelObj(levelObjModelNew);

        // Highlighting is cleared before the place is destroyed.
        buildingPlace.Highlighting = LevelObjModel.EHighlighting.None;
        m_world.LevelObjs.Destroy(buildingPlace);

        return levelObjModelNew;
    }

    /// <summary>
    /// Starts construction of a building at a free ground point. An Order building is turned to
    /// face the first Castle found; a Chaos building, or an Order one with no castle, keeps
    /// rotation zero.
    /// </summary>
    public LevelObjModel BuildAtGivenPlace(UnityEngine.Vector3 vGroundPosition, UnityEngine.GameObject prfbLevelObj)
    {
        LevelObjModel levelObjModelNew = m_world.LevelObjs.Create(prfbLevelObj);
        UpdateModelAndTexture(levelObjModelNew);
        levelObjModelNew.Position = (FixedVector3)vGroundPosition;
        levelObjModelNew.Rotation = FixedPoint.Zero;

        if (levelObjModelNew.Side == ESide.Order)
        {
            LevelObjModel castle = m_world.LevelObjs.FindFirstLevelObj(ELevelObj.Castle);
            if (castle != null)
                levelObjModelNew.Rotation = Global.Math.FindRotationAroundZ((FixedVector3)vGroundPosition, castle.Position);
        }

        levelObjModelNew.Scale = FixedPoint.One;
        levelObjModelNew.TintColor = UnityEngine.Color.white;
        levelObjModelNew.AITowerValue = FixedPoint.Zero;

        LevelObjSoul levelObjSoul = levelObjModelNew.Soul;
        levelObjSoul.StartBuilding();
        levelObjSoul.UpdateLevelObj(levelObjModelNew);

        return levelObjModelNew;
    }

    /// <summary>
    /// Credits damage to the side of the damaged warrior, not the attacker. The amount is rounded
    /// for blood income, so 2.6 damage yields 3.
    /// </summary>
    public void NotifyDamageDoneToWarrior(EWarrior eWarrior, FixedPoint fDamage)
    {
        ESide eSide = ItemDataManager.GetWarriorSide(eWarrior);
        HealthStatistics(eSide).m_fDamageHP += fDamage;

        int nDamage = MathFixed.RoundToInt(fDamage);
        m_battle.NotifyBloodIncomeFromDamage(nDamage);
    }

    public void NotifyFaithChange(int nFaith)
    {
        m_battle.NotifyFaithChange(nFaith);
    }

    public void NotifyOrderFoodChange(int nOrderFood)
    {
        m_battle.NotifyOrderFoodChange(nOrderFood);
    }

    /// <summary>
    /// Must be called by the owner, since Update does not drain this queue. The list is cleared
    /// only after every building has been flattened.
    /// </summary>
    public void FlattenOldLevelObjs()
    {
        foreach (LevelObjModel buildingModel in m_allLevelObjsForFlattening)
        {
            FlattenLevelObj(buildingModel);
        }
        m_allLevelObjsForFlattening.Clear();
    }

    /// <summary>
    /// Sets playback speeds of a warrior's clips from its current soul stats, its scale and the
    /// battle's debug time multiplier. Run uses speed / divisor / scale * fSpeed. For example, a
    /// type speed of 6 with divisor 3, scale 1 and fSpeed 1 gives 2, and scale 2 halves it to 1.
    /// Each attack clip gets normalizedSpeed = fAnimationSpeed / duration, so a 0.5 s attack with
    /// multiplier 1 plays at 2 cycles per second.
    /// </summary>
    public void ResetWarriorAnimationSpeeds(WarriorModel warriorModel)
    {
        // Without a soul both factors fall back to 1, giving the base speeds.
        FixedPoint fAnimationSpeed = (warriorModel.Soul != null ?
                                        warriorModel.Soul.AttackSpeedMultEffective :
                                        FixedPoint.One);
        // Ratio of the soul's current speed to the type's base speed from ItemDataManager. A
        // slowed warrior at half speed gets 0.5, which halves the run clip.
        FixedPoint fSpeed = (warriorModel.Soul != null ?
                                        warriorModel.Soul.Speed / m_itemManager.GetWarriorSpeed(warriorModel.Warrior) :
                                        FixedPoint.One);

        fAnimationSpeed *= m_battle.DebugTimeMult;
        fSpeed *= m_battle.DebugTimeMult;

        // A warrior type not listed here keeps its previous Run and attack speeds, and Flee below
        // copies that old Run value.
        switch (warriorModel.Warrior)
        {
            case EWarrior.Goblin:
                warriorModel.GameObject.animation["Run"].speed =
                                (Global.Consts.Battle.Warriors.Speed.Goblin / (FixedPoint)3 / warriorModel.Scale *
                                        fSpeed).ToFloat();
                warriorModel.GameObject.animation["AttackNormal1"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.Goblin /
                                        fAnimationSpeed)).ToFloat();
                warriorModel.GameObject.animation["AttackNormal2"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.Goblin /
                                        fAnimationSpeed)).ToFloat();
                warriorModel.GameObject.animation["AttackRare"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Goblin /
                                        fAnimationSpeed)).ToFloat();
                break;
            case EWarrior.Orc:
                warriorModel.GameObject.animation["Run"].speed =
                                (Global.Consts.Battle.Warriors.Speed.Orc / (FixedPoint)3 / warriorModel.Scale *
                                        fSpeed).ToFloat();
                warriorModel.GameObject.animation["AttackNormal1"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.Orc /
                                        fAnimationSpeed)).ToFloat();
                warriorModel.GameObject.animation["AttackNormal2"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.Orc /
                                        fAnimationSpeed)).ToFloat();
                warriorModel.GameObject.animation["AttackRare"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Orc /
                                        fAnimationSpeed)).ToFloat();
                break;
            case EWarrior.Mutant:
                warriorModel.GameObject.animation["Run"].speed =
                                (Global.Consts.Battle.Warriors.Speed.Mutant / (FixedPoint)4 / warriorModel.Scale *
                                        fSpeed).ToFloat();
                warriorModel.GameObject.animation["AttackNormal1"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.Mutant /
                                        fAnimationSpeed)).ToFloat();
                warriorModel.GameObject.animation["AttackNormal2"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.Mutant /
                                        fAnimationSpeed)).ToFloat();
                warriorModel.GameObject.animation["AttackRare"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Mutant /
                                        fAnimationSpeed)).ToFloat();
                break;
            case EWarrior.Mercenary:
                warriorModel.GameObject.animation["Run"].speed =
                                (Global.Consts.Battle.Warriors.Speed.Mercenary / (FixedPoint)3 / warriorModel.Scale *
                                        fSpeed).ToFloat();
                warriorModel.GameObject.animation["AttackNormal1"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.Mercenary /
                                        fAnimationSpeed)).ToFloat();
                warriorModel.GameObject.animation["AttackNormal2"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.Mercenary /
                                        fAnimationSpeed)).ToFloat();
                warriorModel.GameObject.animation["AttackRare"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Mercenary /
                                        fAnimationSpeed)).ToFloat();
                break;
            case EWarrior.Knight:
                warriorModel.GameObject.animation["Run"].speed =
                                (Global.Consts.Battle.Warriors.Speed.Knight / (FixedPoint)3 / warriorModel.Scale *
                                        fSpeed).ToFloat();
                warriorModel.GameObject.animation["AttackNormal1"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.Knight /
                                        fAnimationSpeed)).ToFloat();
                warriorModel.GameObject.animation["AttackNormal2"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.Knight /
                                        fAnimationSpeed)).ToFloat();
                warriorModel.GameObject.animation["AttackRare"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Knight /
                                        fAnimationSpeed)).ToFloat();
                break;
            case EWarrior.Paladin:
                warriorModel.GameObject.animation["Run"].speed =
                                (Global.Consts.Battle.Warriors.Speed.Paladin / (FixedPoint)4.8f / warriorModel.Scale *
                                        fSpeed).ToFloat();
                warriorModel.GameObject.animation["AttackNormal1"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.Paladin /
                                        fAnimationSpeed)).ToFloat();
                warriorModel.GameObject.animation["AttackNormal2"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.Paladin /
                                        fAnimationSpeed)).ToFloat();
                warriorModel.GameObject.animation["AttackRare"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Paladin /
                                        fAnimationSpeed)).ToFloat();
                break;
            case EWarrior.ChiefPaladin:
                warriorModel.GameObject.animation["Run"].speed =
                                (Global.Consts.Battle.Warriors.Speed.ChiefPaladin / (FixedPoint)4.8f / warriorModel.Scale *
                                        fSpeed).ToFloat();
                warriorModel.GameObject.animation["AttackNormal1"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.ChiefPaladin /
                                        fAnimationSpeed)).ToFloat();
                warriorModel.GameObject.animation["AttackNormal2"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.ChiefPaladin/
                                        fAnimationSpeed)).ToFloat();
                warriorModel.GameObject.animation["AttackRare"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.ChiefPaladin /
                                        fAnimationSpeed)).ToFloat();
                break;
            case EWarrior.SuperMutant:
                warriorModel.GameObject.animation["Run"].speed =
                                (Global.Consts.Battle.Warriors.Speed.SuperMutant / (FixedPoint)4.8f / warriorModel.Scale *
                                        fSpeed).ToFloat();
                warriorModel.GameObject.animation["AttackNormal1"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.SuperMutant /
                                        fAnimationSpeed)).ToFloat();
                warriorModel.GameObject.animation["AttackNormal2"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.SuperMutant/
                                        fAnimationSpeed)).ToFloat();
                warriorModel.GameObject.animation["AttackRare"].normalizedSpeed =
                                (FixedPoint.One / (Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.SuperMutant /
                                        fAnimationSpeed)).ToFloat();
                break;
        }

        // Flee always plays at the same rate as Run.
        warriorModel.GameObject.animation["Flee"].speed = warriorModel.GameObject.animation["Run"].speed;

        // Death clips ignore soul speed and depend only on scale and the debug multiplier; the
        // release clips are further scaled by DeathReleaseAnimationSpeed.
        warriorModel.GameObject.animation["Death1"].speed = (FixedPoint.One / warriorModel.Scale * m_battle.DebugTimeMult).ToFloat();
        warriorModel.GameObject.animation["Death2"].speed = (FixedPoint.One / warriorModel.Scale * m_battle.DebugTimeMult).ToFloat();
        warriorModel.GameObject.animation["DeathRelease1"].speed =
                        (FixedPoint.One / warriorModel.Scale * m_battle.DebugTimeMult *
                                Global.Consts.Battle.Warriors.DeathReleaseAnimationSpeed).ToFloat();
        warriorModel.GameObject.animation["DeathRelease2"].speed =
                        (FixedPoint.One / warriorModel.Scale * m_battle.DebugTimeMult *
                                Global.Consts.Battle.Warriors.DeathReleaseAnimationSpeed).ToFloat();
    }

    /// <summary>
    /// Freezes the same nine clips that ResetWarriorAnimationSpeeds drives; calling that method
    /// again restores them.
    /// </summary>
    public void PauseWarriorAnimations(WarriorModel warriorModel)
    {
        warriorModel.GameObject.animation["Run"].speed = 0f;
        warriorModel.GameObject.animation["Flee"].speed = 0f;
        warriorModel.GameObject.animation["AttackNormal1"].speed = 0f;
        warriorModel.GameObject.animation["AttackNormal2"].speed = 0f;
        warriorModel.GameObject.animation["AttackRare"].speed = 0f;
        warriorModel.GameObject.animation["Death1"].speed = 0f;
        warriorModel.GameObject.animation["Death2"].speed = 0f;
        warriorModel.GameObject.animation["DeathRelease1"].speed = 0f;
        warriorModel.GameObject.animation["DeathRelease2"].speed = 0f;
    }

    public int GetWarriorsInBuildingsCount(EWarrior eWarrior)
    {
        return m_warriorsInBuildingsCount[eWarrior];
    }

    /// <summary>
    /// Sums only the three basic types per side, so ChiefPaladin and SuperMutant in buildings are
    /// not counted. A side other than Order or Chaos returns 0.
    /// </summary>
    public int GetTotalWarriorsInBuildingsCount(ESide eSide)
    {
        int nCount = 0;

        switch (eSide)
        {
            case ESide.Order:
                nCount += m_warriorsInBuildingsCount[EWarrior.Mercenary];
                nCount += m_warriorsInBuildingsCount[EWarrior.Knight];
                nCount += m_warriorsInBuildingsCount[EWarrior.Paladin];
                break;
            case ESide.Chaos:
                nCount += m_warriorsInBuildingsCount[EWarrior.Goblin];
                nCount += m_warriorsInBuildingsCount[EWarrior.Orc];
                nCount += m_warriorsInBuildingsCount[EWarrior.Mutant];
                break;
        }

        return nCount;
    }

    /// <summary>
    /// Weighs live warriors 1, 2 and 4 by tier. For example, Order with 3 Mercenaries, 2 Knights
    /// and 1 Paladin gives 3 + 4 + 4 = 11. Every side other than Order is scored with the Chaos
    /// types.
    /// </summary>
    public int GetLiveWarriorsTotalStrength(ESide eSide)
    {
        int nCount = 0;

        if (eSide == ESide.Order)
        {
            nCount += GetWarriorsTotalCount(EWarrior.Mercenary);
            nCount += GetWarriorsTotalCount(EWarrior.Knight) * 2;
            nCount += GetWarriorsTotalCount(EWarrior.Paladin) * 4;
        }
        else
        {
            nCount += GetWarriorsTotalCount(EWarrior.Goblin) * 1;
            nCount += GetWarriorsTotalCount(EWarrior.Orc) * 2;
            nCount += GetWarriorsTotalCount(EWarrior.Mutant) * 4;
        }

        return nCount;
    }

    public int GetWarriorsTotalCount(EWarrior eWarrior)
    {
        return m_warriorsTotalCount[eWarrior];
    }

    /// <summary>
    /// Builds the warrior record for this building through ItemDataManager, then goes through the
    /// core overload, which places it and bumps the in-building count.
    /// </summary>
    public WarriorInBuilding AddWarriorToBuilding(LevelObjModel building, EWarrior eWarrior, bool bSpawnNow)
    {
        WarriorInBuilding newWarriorInBuilding = m_itemManager.GetWarriorData(eWarrior, building);
        AddWarriorToBuilding(building, newWarriorInBuilding, bSpawnNow);

        return newWarriorInBuilding;
    }

    /// <summary>
    /// Always adds to the waiting list, never the spawning list.
    /// </summary>
    public WarriorInBuilding AddWarriorToBuilding(LevelObjModel building, EWarrior eWarrior, int nLevel)
    {
        WarriorInBuilding newWarriorInBuilding = m_itemManager.GetWarriorData(eWarrior, building, nLevel);
        AddWarriorToBuilding(building, newWarriorInBuilding, false);

        return newWarriorInBuilding;
    }

    /// <summary>
    /// Same as the level overload, but passes bAlmostLeveled to ItemDataManager when building the
    /// record; always added as waiting.
    /// </summary>
    public WarriorInBuilding AddWarriorToBuilding(LevelObjModel building, EWarrior eWarrior, bool bAlmostLeveled, int nLevel)
    {
        WarriorInBuilding newWarriorInBuilding = m_itemManager.GetWarriorData(eWarrior, building, nLevel, bAlmostLeveled);
        AddWarriorToBuilding(building, newWarriorInBuilding, false);

        return newWarriorInBuilding;
    }

    public WarriorInBuilding AddWarriorToBuilding(LevelObjModel building, EWarrior eWarrior, int nLevel, bool bSpawnNow)
    {
        WarriorInBuilding newWarriorInBuilding = m_itemManager.GetWarriorData(eWarrior, building, nLevel);
        AddWarriorToBuilding(building, newWarriorInBuilding, bSpawnNow);

        return newWarriorInBuilding;
    }

    /// <summary>
    /// Rebuilds a record from a live warrior and adds it as waiting.
    /// </summary>
    protected WarriorInBuilding AddWarriorToBuilding(LevelObjModel building, WarriorModel warrior)
    {
        WarriorInBuilding newWarriorInBuilding = m_itemManager.GetWarriorData(warrior);
        AddWarriorToBuilding(building, newWarriorInBuilding, false);

        return newWarriorInBuilding;
    }

    /// <summary>
    /// Puts a captured warrior into the cage's waiting list without touching
    /// m_warriorsInBuildingsCount; the cage spawn path correspondingly skips the decrement. Battle
    /// is told to drop any targeting of the warrior.
    /// </summary>
    public void AddWarriorToSlavesCage(LevelObjModel slavesCage, WarriorModel warrior)
    {
        WarriorInBuilding newWarriorInBuilding = m_itemManager.GetWarriorData(warrior);

        LevelObjSoul levelObjSoul = slavesCage.Soul;
        levelObjSoul.AllWarriorsWaiting.Add(newWarriorInBuilding);

        m_battle.MakeSureNoOneTargetsWarrior(warrior);
    }

    /// <summary>
    /// Counts a new warrior as alive and plays a GUI zoom on the matching tier counter, but only
    /// for the local player's side and only while a BattleGUI exists. ChiefPaladin and SuperMutant
    /// have no GUI case.
    /// </summary>
    public void RegisterNewWarriorCreated(EWarrior eWarrior)
    {
        m_warriorsTotalCount[eWarrior]++;
        
        ESide eSide = ItemDataManager.GetWarriorSide(eWarrior);
        BattleGUI battleGUI = m_battle.BattleGUI;
        if (battleGUI != null && eSide == m_game.SharedState.Side)
        {
            switch (eWarrior)
            {
                case EWarrior.Mercenary: case EWarrior.Goblin:
                    battleGUI.WarriorWeakCountText.PlayZoomAnimation();
                    break;
                case EWarrior.Knight: case EWarrior.Orc:
                    battleGUI.WarriorAverageCountText.PlayZoomAnimation();
                    break;
                case EWarrior.Paladin: case EWarrior.Mutant:
                    battleGUI.WarriorStrongCountText.PlayZoomAnimation();
                    break;
            }
        }
    }

    /// <summary>
    /// Decrements without a floor, so unmatched calls drive the count negative.
    /// </summary>
    public void RegisterWarriorKilled(EWarrior eWarrior)
    {
        m_warriorsTotalCount[eWarrior]--;
    }
    
    /// <summary>
    /// Core insertion used by every other overload. bSpawnNow chooses the list that
    /// SpawnRandomWarriorFromBuildingNow draws from, AllWarriorsSpawning, over AllWarriorsWaiting.
    /// In both cases the per-type in-building count goes up by one.
    /// </summary>
    public void AddWarriorToBuilding(LevelObjModel building, WarriorInBuilding warriorInBuilding, bool bSpawnNow)
    {
        LevelObjSoul levelObjSoul = building.Soul;
        if (bSpawnNow)
            levelObjSoul.AllWarriorsSpawning.Add(warriorInBuilding);
        else
            levelObjSoul.AllWarriorsWaiting.Add(warriorInBuilding);

        m_warriorsInBuildingsCount[warriorInBuilding.Warrior]++;
    }

    /// <summary>
    /// Buys into the side's main building (Castle for Order, MainCamp for Chaos). Fails when that
    /// building is missing, has no health, or is not in the Normal state.
    /// </summary>
    public bool TryPurchaseWarriorInMainBuilding(EWarrior eWarrior)
    {
        ESide eSide = ItemDataManager.GetWarriorSide(eWarrior);
        ELevelObj eLevelObj = (eSide == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp);
        LevelObjModel building = m_game.World.LevelObjs.FindFirstLevelObj(eLevelObj);
        if (building != null && building.HealthNow > FixedPoint.Zero && building.Soul.LevelObjState == ELevelObjState.Normal)
        {
            return TryPurchaseWarriorInBuilding(building, eWarrior);
        }
        return false;
    }

    /// <summary>
    /// Attempts nCount purchases in order and stops at the first failure, leaving earlier ones in
    /// place. nCount of 0 or less returns true at once.
    /// </summary>
    public bool TryPurchaseWarriorInBuilding(LevelObjModel building, EWarrior eWarriorToBuy, int nCount)
    {
        while (nCount-- > 0)
        {
            bool bSuccess = TryPurchaseWarriorInBuilding(building, eWarriorToBuy);
            if (!bSuccess)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Adds straight to the spawning list when the battle says this side should spawn now,
    /// otherwise to waiting. As written it reports success on every call.
    /// </summary>
    public bool TryPurchaseWarriorInBuilding(LevelObjModel building, EWarrior eWarriorToBuy)
    {
        ESide eSide = ItemDataManager.GetWarriorSide(eWarriorToBuy);

        bool bSpawnNow = m_battle.ShouldSpawnWarriors(eSide);

        AddWarriorToBuilding(building, eWarriorToBuy, bSpawnNow);

        // for statistics
        RegisterNewWarriorCreated(eWarriorToBuy);

        return true;
    }

    /// <summary>
    /// Only queues the warrior; the model stays alive until the next Update runs
    /// RemoveDisposableWarriors.
    /// </summary>
    public void RegisterWarriorForDisposal(WarriorModel warriorModel)
    {
        if (!m_disposableWarriorsList.Contains(warriorModel))
            m_disposableWarriorsList.AddLast(warriorModel);
    }

    /// <summary>
    /// Empties the disposal queue. A warrior that is neither Prisoner nor Dead counts as returning
    /// home: its poison is cleared, and if it has a home a fresh record is put back into that
    /// building. Every queued warrior, returning or not, then gets zero health, a hidden GUI, a
    /// battle notice and destruction. fDeltaTime is not read.
    /// </summary>
    protected void RemoveDisposableWarriors(FixedPoint fDeltaTime)
    {
        foreach (WarriorModel warriorModel in m_disposableWarriorsList)
        {
            WarriorSoul warriorSoul = warriorModel.Soul;
            if (warriorSoul.State != EWarriorState.Prisoner &&
                warriorSoul.State != EWarriorState.Dead)
            {
                ESide eSide = warriorModel.Side;
                // A returning warrior goes straight into the spawning list when its side is
                // currently spawning, so it can leave again in the same tick's SpawnNewWarriors.
                bool bSpawnNow = m_battle.ShouldSpawnWarriors(eSide);
                
                // statistics
                if (warriorSoul.PoisonDamage > FixedPoint.Zero)
                {
                    m_battle.BattleStatistics.HealedPoisonedUnits++;
                    // Once 20 poisoned units have been healed, every further one adds a point of
                    // Antidote progress: the 20th adds one, the 21st another.
                    if (m_battle.BattleStatistics.HealedPoisonedUnits >= 20)
                    {
                        m_battle.Game.SharedState.Achievements.Find(
                            EOrderAchievementType.Antidote).Progress++;
                    }
                }
                
                // Poison is cleared before the home record is built, so the warrior re-enters its
                // building unpoisoned.
                warriorSoul.PoisonDamage = FixedPoint.Zero;

                if (warriorSoul.Home != null)
                {
                    WarriorInBuilding warriorInBuilding = m_itemManager.GetWarriorData(warriorModel);
                    AddWarriorToBuilding(warriorSoul.Home, warriorInBuilding, bSpawnNow);
                    m_battle.NotifyWarriorReturnedHome(warriorModel);
                }
            }

            // Health is zeroed for every queued warrior, including those that just went home,
            // because the model itself is being destroyed.
            warriorModel.HealthNow = FixedPoint.Zero;

            warriorModel.Soul.HideGUI();

            warriorModel.Soul.HideGUI();
            
            m_battle.NotifyWarriorIsDisposed(warriorModel);

            m_world.Warriors.Destroy(warriorModel);
        }

        // The queue is cleared after iteration rather than during it, since the loop enumerates
        // this list.
        m_disposableWarriorsList.Clear();
    }

    /// <summary>
    /// Only records the request; the actual spawn happens in the next Update through
    /// SpawnNewWarriors.
    /// </summary>
    public void SpawnRandomWarriorFromBuildingLater(LevelObjModel building)
    {
        m_spawnWarriorsBuildingsList.AddLast(building);
    }

    /// <summary>
    /// Turns a stored record into a live warrior. It copies health, size, summoned flag, home,
    /// experience, level and custom multipliers, then refreshes level stats, shows the GUI, faces
    /// vLookAtPosition and restores poison. Animation speeds are set right after creation, before
    /// the soul values are copied.
    /// </summary>
    protected WarriorModel SpawnWarriorModelFromData(WarriorInBuilding warriorInBuilding, FixedVector3 vSpawnPosition,
                                                   FixedVector3 vLookAtPosition)
    {
        WarriorModel warriorModel = m_world.Warriors.Create(warriorInBuilding.Warrior);
        warriorModel.HealthMax = warriorInBuilding.HealthMax;
        warriorModel.HealthNow = warriorInBuilding.HealthNow;
        warriorModel.Radius = ItemDataManager.GetWarriorDefaultRadius(warriorInBuilding.Warrior);
        warriorModel.Height = m_itemManager.GetWarriorDefaultHeight(warriorInBuilding.Warrior);
        warriorModel.Summoned = warriorInBuilding.Summoned;

        ResetWarriorAnimationSpeeds(warriorModel);
            
        warriorModel.Position = vSpawnPosition;

        WarriorSoul warriorSoul = warriorModel.Soul;
        warriorSoul.Home = warriorInBuilding.Home;
        warriorSoul.ExperienceNow = warriorInBuilding.ExperienceNow;
        warriorSoul.ExperienceMax = warriorInBuilding.ExperienceMax;
        warriorSoul.Level = warriorInBuilding.Level;

        warriorSoul.CustomDamagMult = warriorInBuilding.CustomDamageMult;
        warriorSoul.CustomHealthMult = warriorInBuilding.CustomHealthMult;
        warriorSoul.CustomScaleMult = warriorInBuilding.CustomScaleMult;
        warriorSoul.HealAtHome = warriorInBuilding.HealAtHome;

        warriorSoul.UpdateLevelStats();

        warriorSoul.ShowGUI();

        warriorSoul.LookAtPosition(vLookAtPosition, FixedPoint.One);
        warriorSoul.PoisonDamage = warriorInBuilding.PoisonDamage;

        // A warrior without a home always attacks.
        warriorSoul.ForceAttack = warriorSoul.Home == null;
        // These two types are forced homeless, always-attacking, summoned and ghost; their level
        // stats are recomputed after Home is cleared.
        if (warriorInBuilding.Warrior == EWarrior.ChiefPaladin ||
            warriorInBuilding.Warrior == EWarrior.SuperMutant)
        {
            warriorSoul.Home = null;
            warriorSoul.ForceAttack = true;
            warriorSoul.UpdateLevelStats();

            warriorModel.Summoned = true;
            
            warriorModel.Ghost = true;
        }

        return warriorModel;
    }

    /// <summary>
    /// Takes one random record from the building's spawning list and, if the side's main building
    /// is alive and Normal, creates the warrior. Slaves cages release theirs around the cage. Other
    /// buildings send theirs at a random attack target, or put the record back as waiting when no
    /// target exists.
    /// </summary>
    protected void SpawnRandomWarriorFromBuildingNow(LevelObjModel building)
    {
        WarriorInBuilding warriorInBuilding = building.Soul.AllWarriorsSpawning.TakeRandom();
        if (warriorInBuilding == null)
            return;

        ESide eSide = ItemDataManager.GetWarriorSide(warriorInBuilding.Warrior);
        ELevelObj eLevelObj = (eSide == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp);
        LevelObjModel mainBuilding = m_game.World.LevelObjs.FindFirstLevelObj(eLevelObj);
        // Both sides need an intact main building before anything spawns, even from other
        // buildings.
        if (mainBuilding == null || mainBuilding.HealthNow <= FixedPoint.Zero ||
            mainBuilding.Soul.LevelObjState != ELevelObjState.Normal)
            return;

        // The last argument tells the search whether the warrior has a home.
        Model modelToAttack = m_battle.FindRandomModelToAttack(building.Position, eSide, null, warriorInBuilding.Home != null);

        // Slaves cage
        if (building.LevelObj == ELevelObj.SlavesCage)
        {
            // Picks a full-circle angle from the shared network random source, so every peer
            // computes the same spawn point.
            FixedPoint fRotation = Global.NetRandom.GetValue("God(758).SpawnRandomWarriorFromBuildingNow()") * MathFixed.PI * (FixedPoint)2;
            FixedPoint fDistance = building.Radius + ItemDataManager.GetWarriorDefaultRadius(warriorInBuilding.Warrior);
            // The offset is (sin, cos, 0) times building radius plus warrior radius, so the
            // warrior appears just outside the cage edge. Angle 0 with radii 2 and 0.5 gives an
            // offset of (0, 2.5, 0).
            FixedVector3 vSpawnPosition = building.Position +
                    new FixedVector3(MathFixed.Sin(fRotation), MathFixed.Cos(fRotation), FixedPoint.Zero) * fDistance;

            WarriorModel warriorModel = SpawnWarriorModelFromData(warriorInBuilding, vSpawnPosition, building.Position);
            if (warriorInBuilding.Summoned)
            {
                warriorModel.Ghost = true;
            }

            WarriorSoul warriorSoul = warriorModel.Soul;
            // Freed slaves can be hit by anyone, unlike full-health warriors from regular
            // buildings.
            warriorSoul.HitOnlyByWeaklings = false;

            // statistics
            if (m_game.SharedState.Side == ESide.Order)
            {
                m_battle.BattleStatistics.RescuedSlaves++;
                m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.Liberator).Progress++;
                if (m_battle.BattleStatistics.RescuedSlaves >= 10)
                {
                    m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.Savior).Progress++;
                }
            }

            // While the cage still stands and is Normal, the slave first attacks the cage itself;
            // otherwise it attacks any found target, or heads home when there is none.
            if (building.HealthNow > FixedPoint.Zero && building.Soul.LevelObjState == ELevelObjState.Normal)
            {
                warriorSoul.RunToAttackBuildingNow(building);
                warriorSoul.ReturnHomeLater();
            }
            else if (modelToAttack != null)
            {
                warriorSoul.RunToAttackModelNow(modelToAttack);
                warriorSoul.ReturnHomeLater();
                warriorSoul.LookForEnemyWarriorsToAttack();
            }
            else
            {
                warriorSoul.ReturnHomeNow();
            }

            return;
        }

        // Leaving a regular building lowers its in-building count. When no target exists, the
        // record goes back to waiting, and the core AddWarriorToBuilding raises the count again,
        // for no net change.
        m_warriorsInBuildingsCount[warriorInBuilding.Warrior]--;

        if (modelToAttack == null)
        {
            AddWarriorToBuilding(building, warriorInBuilding, false);
        }
        else
        {
            FixedPoint fRotation;
            // Tutorials and intros use fixed angles instead of random ones, indexed by the count
            // left after the decrement. For example, with 3 goblins in buildings the count drops
            // to 2 and angle index 2 is used, in degrees converted to radians.
            if (m_battle.IsTutorialEnabled() || m_battle.HasBattleIntro)
            {
                int index = m_warriorsInBuildingsCount[warriorInBuilding.Warrior];

                if (eSide == ESide.Order)
                    fRotation = Global.Consts.Tutorial.DefaultSpawningAnglesOrder[index] * MathFixed.Deg2Rad;
                else
                    fRotation = Global.Consts.Tutorial.DefaultSpawningAnglesChaos[index] * MathFixed.Deg2Rad;
            }
            else
            {
                fRotation = Global.NetRandom.GetValue("God(829).SpawnRandomWarriorFromBuildingNow()") * MathFixed.PI * (FixedPoint)2;
            }

            FixedVector3 dirVector = new FixedVector3(MathFixed.Sin(fRotation), MathFixed.Cos(fRotation),
                                                                    FixedPoint.Zero);
            FixedPoint fDistance = building.Radius + ItemDataManager.GetWarriorDefaultRadius(warriorInBuilding.Warrior);

            FixedVector3 vSpawnPosition = building.Position + dirVector * fDistance;

            WarriorModel warriorModel = SpawnWarriorModelFromData(warriorInBuilding, vSpawnPosition,
                                                                modelToAttack.Position);

            WarriorSoul warriorSoul = warriorModel.Soul;
            // Tops up health by HealthMax * HealOnSpawn, capped at HealthMax. For example, max
            // 100, current 70 and a factor of 0.2 would give 90. Only a warrior that ends at full
            // health becomes hittable only by weaklings.
            warriorModel.HealthNow = MathFixed.Min(warriorModel.HealthNow +
                    warriorModel.HealthMax * Global.Consts.Battle.Warriors.HealOnSpawn, warriorModel.HealthMax);
            if (warriorModel.HealthNow == warriorModel.HealthMax)
                warriorSoul.HitOnlyByWeaklings = true;

            warriorSoul.RunToAttackModelNow(modelToAttack);
            warriorSoul.ReturnHomeLater();
            warriorSoul.LookForEnemyWarriorsToAttack();

            // If the source building is destroyed or not Normal, the warrior fights on without a
            // home. It is dropped from the live total count at once, and only when it had a home
            // to lose.
            if (building.HealthNow <= FixedPoint.Zero || building.Soul.LevelObjState != ELevelObjState.Normal)
            {
                warriorSoul.ForceAttack = true;
                if (warriorSoul.Home != null)
                {
                    warriorSoul.Home = null;
                    RegisterWarriorKilled(warriorModel.Warrior);                
                }
            }

            // Spawned HP is recorded after the heal, so it includes the top-up.
            HealthStatistics(warriorModel.Side).m_fSpawnedHP += warriorModel.HealthNow;
        }
    }

    /// <summary>
    /// Handles each queued building once per queue entry, refreshing the marketplace spell
    /// availability after every attempt, then empties the queue.
    /// </summary>
    protected void SpawnNewWarriors()
    {
        foreach (LevelObjModel building in m_spawnWarriorsBuildingsList)
        {
            SpawnRandomWarriorFromBuildingNow(building);
            
            // need to count effecient, no slaves in cage
            m_battle.BattleGUI.Marketplace.UpdateCanUseWarriorsSpellInMap();
        }

        m_spawnWarriorsBuildingsList.Clear();
    }

    /// <summary>
    /// Creates a warrior at an arbitrary point using the side's main building as its record source.
    /// With a target it attacks and returns home later. Without one it faces the world origin and
    /// heads home immediately, still looking for enemies on the way.
    /// </summary>
    public WarriorModel SpawnWarriorInFieldNow(EWarrior eWarrior, FixedVector3 vSpawnPosition)
    {
        ESide eSide = ItemDataManager.GetWarriorSide(eWarrior);

        LevelObjModel building = (eSide == ESide.Order ?
            m_game.World.LevelObjs.FindFirstLevelObj(ELevelObj.Castle) :
            m_game.World.LevelObjs.FindFirstLevelObj(ELevelObj.MainCamp));

        WarriorInBuilding warriorInBuilding = m_itemManager.GetWarriorData(eWarrior, building);

        Model modelToAttack = m_battle.FindRandomModelToAttack(vSpawnPosition, eSide, null, warriorInBuilding.Home != null);

        WarriorModel warriorModel = null;

        if (modelToAttack != null)
        {
            warriorModel = SpawnWarriorModelFromData(warriorInBuilding, vSpawnPosition, modelToAttack.Position);

            WarriorSoul warriorSoul = warriorModel.Soul;
            
            warriorSoul.RunToAttackModelNow(modelToAttack);
            warriorSoul.ReturnHomeLater();
            warriorSoul.LookForEnemyWarriorsToAttack();
        }
        else
        {
            warriorModel = SpawnWarriorModelFromData(warriorInBuilding, vSpawnPosition, (FixedVector3)UnityEngine.Vector3.zero);

            WarriorSoul warriorSoul = warriorModel.Soul;

            warriorSoul.ReturnHomeNow();
            warriorSoul.LookForEnemyWarriorsToAttack();
        }

        return warriorModel;
    }

    /// <summary>
    /// Disposal runs before spawning, so warriors returned home this tick are already in their
    /// building lists when queued spawns draw from them.
    /// </summary>
    public void Update(FixedPoint fDeltaTime)
    {
        RemoveDisposableWarriors(fDeltaTime);
        SpawnNewWarriors();
    }
}
