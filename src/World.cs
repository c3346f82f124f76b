/*
 * Keeps the game world's shared registries and the managers that fill them. World indexes 2D
 * entities for rendering by depth, then by native texture ID, and hands them out in that order. It
 * also holds the list of selectable models and the manager references. The rectangle, sprite and
 * text managers wrap entity pools, and Destroy clears ScreenArea before an entity goes back to its
 * pool. WorldLevelObjManager registers each level object in a main list, a per-side list, a
 * per-type list, World's selectables list and a spatial grid. It answers AI queries with nearest
 * searches and weighted random picks drawn from Global.NetRandom. WorldModelManager keeps one
 * ModelPool per prefab, keyed by the hash of the prefab name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;


/// <summary>
/// Central holder that other code reaches through its properties; every manager is assigned from
/// outside through the setters.
/// </summary>
public class World
{


    protected God m_god;
    protected SmartCamera m_activeCamera;

    //Managers
    protected DeadWarriorSoulsManager m_deadWarriorSoulsManager;
    protected SpellGlowManager m_spellGlowManager;

    protected WorldRectangle2DManager m_rectangles;
    protected WorldSprite2DManager m_sprites;
    protected WorldTextManager m_texts;
    protected FlyingResourcesTexts m_flyingResourcesTexts;
    protected FlyingResourcesText2Ds m_flyingResourcesText2Ds;

    protected WorldModelManager m_models;
    protected WorldWarriorsManager m_warriors;
    protected WorldLevelObjManager m_levelObjs;

    /// <summary>
    /// Each LevelObjModel is appended here by WorldLevelObjManager.AddToAllLists, and the returned
    /// node is kept in the model's SelectableNode for removal.
    /// </summary>
    private LinkedList<Model> m_allSelectablesList = new LinkedList<Model>(); // to get all selectables

    //This is the list of entities ready for rendering
    protected SortedDictionary<int, SortedDictionary<int, LinkedList<Entity2D>>> m_allSortedEntitiesForRendering = new SortedDictionary<int, SortedDictionary<int, LinkedList<Entity2D>>>();

    



    /// <summary>
    /// Does nothing, so every manager, God and ActiveCamera stay null until someone assigns them.
    /// </summary>
    public World()
    {
    }

    
    public God God
    {
        get { return m_god; }
        set { m_god = value; }
    }

    public LinkedList<Model> AllSelectablesList { get { return m_allSelectablesList; } }


    /// <summary>
    /// Creates the depth bucket and the texture bucket the first time they are needed, then appends
    /// the entity. The returned node is stored in entity.RenderingNode so that removal needs no
    /// search. Depth and NativeTextureID must not change while the entity is registered, because
    /// RemEntity2DFromRendering finds the buckets by their current values.
    /// </summary>
    public void AddEntity2DForRendering(Entity2D entity)
    {
        SortedDictionary<int, LinkedList<Entity2D>> allLayerEntities;
        if (m_allSortedEntitiesForRendering.ContainsKey(entity.Depth))
        {
            allLayerEntities = m_allSortedEntitiesForRendering[entity.Depth];
        }
        else
        {
            allLayerEntities = new SortedDictionary<int, LinkedList<Entity2D>>();
            m_allSortedEntitiesForRendering.Add(entity.Depth, allLayerEntities);
        }

        LinkedList<Entity2D> allSameTextureEntities;
        if (allLayerEntities.ContainsKey(entity.NativeTextureID))
        {
            allSameTextureEntities = allLayerEntities[entity.NativeTextureID];
        }
        else
        {
            allSameTextureEntities = new LinkedList<Entity2D>();
            allLayerEntities.Add(entity.NativeTextureID, allSameTextureEntities);
        }

        // add the sprite to the proper texture and layer list
        entity.RenderingNode = allSameTextureEntities.AddLast(entity);
    }

    /// <summary>
    /// Looks up the buckets by the entity's current Depth and NativeTextureID. The indexers throw
    /// KeyNotFoundException if the entity was never added or if either value has changed since it
    /// was added.
    /// </summary>
    public void RemEntity2DFromRendering(Entity2D entity)
    {
        SortedDictionary<int, LinkedList<Entity2D>> allLayerEntities = m_allSortedEntitiesForRendering[entity.Depth];
        LinkedList<Entity2D> allSameTextureEntities = allLayerEntities[entity.NativeTextureID];

        //remove the entity from the list
        allSameTextureEntities.Remove(entity.RenderingNode);

        //no more entities, read for memory save
        if (allSameTextureEntities.Count == 0)
        {
            // Empty texture buckets are dropped, and then empty depth buckets, so
            // AllRenderableEntities2D never walks empty levels.
            allLayerEntities.Remove(entity.NativeTextureID);
            if (allLayerEntities.Count == 0)
            {
                m_allSortedEntitiesForRendering.Remove(entity.Depth);
            }
        }

        // Clearing the node marks the entity as no longer registered.
        entity.RenderingNode = null;
    }

    protected void CheckForTexture(Entity2D entity)
    {
        if (entity.NativeTextureID == -1)
        {
        }
    }

    /// <summary>
    /// Lazily yields ascending depth, then ascending texture ID, then insertion order. Example: A
    /// (depth 1, texture 5), B (depth 0, texture 7) and C (depth 1, texture 2) come out as B, C, A.
    /// Adding or removing entities while a caller is still enumerating makes the underlying
    /// enumerators throw InvalidOperationException.
    /// </summary>
    public IEnumerable<Entity2D> AllRenderableEntities2D()
    {
        foreach (SortedDictionary<int, LinkedList<Entity2D>> allEntitiesInLayer in m_allSortedEntitiesForRendering.Values)
        {
            foreach (LinkedList<Entity2D> allSameTextureEntities in allEntitiesInLayer.Values)
            {
                foreach (Entity2D entity in allSameTextureEntities)
                {
                    yield return entity;
                }
            }
        }
    }



   
    public SmartCamera ActiveCamera
    {
        get { return m_activeCamera; }
        set { m_activeCamera = value; }
    }


    public DeadWarriorSoulsManager DeadWarriorSoulsManager
    {
        get { return m_deadWarriorSoulsManager; }
        set { m_deadWarriorSoulsManager = value; }
    }

    public SpellGlowManager SpellGlowManager
    {
        get { return m_spellGlowManager; }
        set { m_spellGlowManager = value; }
    }

    public WorldRectangle2DManager Rectangles
    {
        get { return m_rectangles; }
        set { m_rectangles = value; }
    }

    public WorldSprite2DManager Sprites
    {
        get { return m_sprites; }
        set { m_sprites = value; }
    }

    public WorldTextManager Texts
    {
        get { return m_texts; }
        set { m_texts = value; }
    }

    public FlyingResourcesTexts FlyingResourcesTexts
    {
        get { return m_flyingResourcesTexts; }
        set { m_flyingResourcesTexts = value; }
    }

    public FlyingResourcesText2Ds FlyingResourcesText2Ds
    {
        get { return m_flyingResourcesText2Ds; }
        set { m_flyingResourcesText2Ds = value; }
    }

    public WorldModelManager Models
    {
        get { return m_models; }
        set { m_models = value; }
    }

    public WorldWarriorsManager Warriors
    {
        get { return m_warriors; }
        set { m_warriors = value; }
    }

    public WorldLevelObjManager LevelObjs
    {
        get { return m_levelObjs; }
        set { m_levelObjs = value; }
    }

    /// <summary>
    /// Returns the living model closest to vPosition, or null if the list is empty or every model
    /// has HealthNow at or below zero. Squared distances rank the same as real distances, so no
    /// square root is needed. The strict comparison keeps the earlier model on a tie. Example:
    /// distances 3 and 4 compare as 9 and 16, so the first model wins.
    /// </summary>
    public T FindNearestModel<T>(FixedVector2 vPosition, LinkedList<T> modelList) where T : Model
    {
        // Starts at the largest value so that the first living model is always accepted.
        FixedPoint fDistance = FixedPoint.MaxValue;
        T model = null;

        foreach (T otherModel in modelList)
        {
            if (otherModel.HealthNow <= (FixedPoint)0.0f) continue;

            FixedPoint fCurDistace = ((FixedVector2)otherModel.Position - vPosition).SqrMagnitude();
            if (fCurDistace < fDistance)
            {
                fDistance = fCurDistace;
                model = otherModel;
            }
        }

        return model;
    }

}

/// <summary>
/// Hands out Rectangle2D entities from a Rectangle2DPool sized by nEstimatedMax.
/// </summary>
public class WorldRectangle2DManager
{
    protected Rectangle2DPool m_entitiesPool;

    public WorldRectangle2DManager(World world, int nEstimatedMax)
    {
        m_entitiesPool = new Rectangle2DPool(world, nEstimatedMax);
    }

    public Rectangle2D Create()
    {
        return (Rectangle2D)m_entitiesPool.Request();
    }

    public void Destroy(Rectangle2D rectangle)
    {
        // Clears the screen area before release so that a reused rectangle does not carry its
        // previous area.
        rectangle.ScreenArea = null;
        m_entitiesPool.Release(rectangle);
    }

    public void AllocateMax()
    {
        m_entitiesPool.AllocateMax();
    }

}

/// <summary>
/// Same pooling pattern as WorldRectangle2DManager, for Sprite2D entities.
/// </summary>
public class WorldSprite2DManager
{
    protected Sprite2DPool m_entitiesPool;

    public WorldSprite2DManager(World world, int nEstimatedMax)
    {
        m_entitiesPool = new Sprite2DPool(world, nEstimatedMax);
    }

    public Sprite2D Create()
    {
        return (Sprite2D)m_entitiesPool.Request();
    }

    public void Destroy(Sprite2D sprite)
    {
        // Clears ScreenArea so that a sprite handed out again starts without its old area.
        sprite.ScreenArea = null;
        m_entitiesPool.Release(sprite);
    }

    public void AllocateMax()
    {
        m_entitiesPool.AllocateMax();
    }

}

/// <summary>
/// Owns every LevelObjModel in a battle. Create instantiates the object and registers it, Destroy
/// unregisters it, and the query methods read the per-side and per-type lists.
/// </summary>
public class WorldLevelObjManager
{
    /// <summary>
    /// Holds the model's node in each of the three lists so that RemoveFromAllLists unlinks the
    /// model directly, without scanning.
    /// </summary>
    public class LevelObjNodes
    {
        public LinkedListNode<LevelObjModel> m_mainListNode;
        public LinkedListNode<LevelObjModel> m_bySideListNode;
        public LinkedListNode<LevelObjModel> m_byTypeListNode;
    }
    
    protected World m_world;
    protected Battle m_battle;

    protected LinkedList<LevelObjModel> m_allLevelObjList = new LinkedList<LevelObjModel>();
    protected Dictionary<ESide, LinkedList<LevelObjModel>> m_allLevelObjBySide = new Dictionary<ESide, LinkedList<LevelObjModel>>();
    protected Dictionary<ELevelObj, LinkedList<LevelObjModel>> m_allLevelObjByType = new Dictionary<ELevelObj, LinkedList<LevelObjModel>>();

    protected SpaceGrid<LevelObjModel> m_grid;

    public WorldLevelObjManager(Battle battle)
    {
        // The world comes from battle.Game, so Game.World must already be set when this manager is
        // built.
        m_world = battle.Game.World;
        m_battle = battle;

        m_grid = new SpaceGrid<LevelObjModel>( (FixedPoint)(-50), (FixedPoint)50, (FixedPoint)(-30), (FixedPoint)30, (FixedPoint)4 );

        // Creates a list for every ESide and ELevelObj value up front, so List() and AddToAllLists
        // never hit a missing key.
        foreach (ESide eSide in Enum.GetValues(typeof(ESide)))
        {
            m_allLevelObjBySide[eSide] = new LinkedList<LevelObjModel>();
        }

        foreach (ELevelObj eLevelObj in Enum.GetValues(typeof(ELevelObj)))
        {
            m_allLevelObjByType[eLevelObj] = new LinkedList<LevelObjModel>();
        }
    }

    public LinkedList<LevelObjModel> ListAll
    {
        get { return m_allLevelObjList; }
    }

    /// <summary>
    /// Returns the live list rather than a copy, so callers must not create or destroy level
    /// objects while they are iterating it.
    /// </summary>
    public LinkedList<LevelObjModel> List(ESide eSide)
    {
        return m_allLevelObjBySide[eSide];
    }

    public LinkedList<LevelObjModel> List(ELevelObj eLevelObj)
    {
        return m_allLevelObjByType[eLevelObj];
    }

    public SpaceGrid<LevelObjModel> Grid
    {
        get { return m_grid; }
    }

    //**********************
    public LevelObjModel Create(UnityEngine.GameObject prfbObj)
    {
        // Level objects are not pooled; every call builds a new model and a new GameObject.
        LevelObjModel model = new LevelObjModel();
        
        model.GameObject = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(prfbObj);
        // Copies the prefab's local scale onto the clone explicitly.
        model.GameObject.transform.localScale = prfbObj.transform.localScale;

        // Settings are read from the prefab's LevelObjData. A prefab without that component gives
        // null here, and the next line throws.
        LevelObjData data = prfbObj.GetComponent<LevelObjData>();
        model.LevelObj = data.m_levelObj;
        model.Side = data.m_side;
        model.Radius = (FixedPoint)data.m_radius;
        model.Destructable = data.m_destructable;
        model.Height = m_battle.ItemManager.GetLevelObjHeight(model.LevelObj);
        
        // Castles get a BoundingCircle; every other kind gets a BoundingSphere.
        if (model.LevelObj == ELevelObj.Castle)
            model.BoundingShape = new BoundingCircle(model);
        else
            model.BoundingShape = new BoundingSphere(model);
        model.CollisionEnabled = true;

        // The clone's own LevelObjData is fetched and passed to LevelObjData.CopyFromTo together
        // with the prefab's component.
        LevelObjData pModelTypeData = model.GameObject.GetComponent<LevelObjData>();
        LevelObjData.CopyFromTo(data, pModelTypeData);


        //******************* SOUL
        model.Soul = new LevelObjSoul(m_battle.Game, m_battle, model, m_battle.God);
        // Activate registers the model, so the returned object is already in every list and in the
        // grid.
        Activate(model);

        return model;
    }
    //**********************
    protected void AddToAllLists(LevelObjModel model)
    {
        // Each AddLast node is saved for O(1) removal. Side and LevelObj must stay fixed while the
        // model is registered, because removal picks the lists by those values.
        model.LevelObjNodes.m_mainListNode  = m_allLevelObjList.         AddLast(model);
        model.LevelObjNodes.m_bySideListNode = m_allLevelObjBySide[model.Side].AddLast(model);
        model.LevelObjNodes.m_byTypeListNode = m_allLevelObjByType[model.LevelObj].AddLast(model);

        model.SelectableNode = m_world.AllSelectablesList.AddLast(model);

        m_grid.AddModel(model);
    }
    //**********************
    protected void RemoveFromAllLists(LevelObjModel model)
    {
        // Removes the model through its saved nodes and then nulls them. A second call would pass
        // null nodes to LinkedList.Remove, which throws, so each registration must be removed
        // exactly once.
        m_allLevelObjList.         Remove(model.LevelObjNodes.m_mainListNode);
        model.LevelObjNodes.m_mainListNode = null;
        m_allLevelObjBySide[model.Side].Remove(model.LevelObjNodes.m_bySideListNode);
        model.LevelObjNodes.m_bySideListNode = null;
        m_allLevelObjByType[model.LevelObj].Remove(model.LevelObjNodes.m_byTypeListNode);
        model.LevelObjNodes.m_byTypeListNode = null;

        // Of the four nodes, only the selectable node is checked for null before removal.
        if (model.SelectableNode != null)
        {
            m_world.AllSelectablesList.Remove(model.SelectableNode);
            model.SelectableNode = null;
        }

        m_grid.RemoveModel(model);
    }

    //**********************
    protected void Activate(LevelObjModel model)
    {
        // Resets the visual and combat state that a previous use may have changed before the model
        // enters the lists.
        model.GameObject.SetActiveRecursively(true);
        model.Scale = (FixedPoint)1.0f;
        model.TintColor = UnityEngine.Color.white;

        model.WarriorsAttackingCount = 0;

        AddToAllLists(model);
    }


    //**********************
    public void Destroy(LevelObjModel model)
    {
        // The GameObject is only deactivated, not destroyed, and the Soul reference is dropped
        // before the model leaves every list and the grid.
        model.Soul = null;
        model.GameObject.SetActiveRecursively(false);
        

        RemoveFromAllLists(model);
    }


    /// <summary>
    /// Returns the earliest registered object of that type, or null if there is none.
    /// </summary>
    public LevelObjModel FindFirstLevelObj(ELevelObj eBuilding)
    {
        LevelObjModel model = List(eBuilding).Count > 0 ? List(eBuilding).First.Value : null;
        return model;
    }

    /// <summary>
    /// Walks the type list, decrementing the drawn index at each element, and stops once it drops
    /// below zero. Example: with 3 objects and index 1, the first step leaves 0, the second leaves
    /// -1 and breaks, so the second object is returned. An index at or past the count returns the
    /// last object. With no objects of that type the result is null.
    /// </summary>
    public LevelObjModel FindRandomLevelObj(ELevelObj eLevelObj)
    {
        LevelObjModel model = null;
        int nCount = List(eLevelObj).Count;
        if (nCount > 0)
        {
            int nIndex = Global.NetRandom.Range(0, nCount, "WorldLevelObjManager(145).FindRandomLevelObj()");
            foreach (LevelObjModel otherModel in List(eLevelObj))
            {
                model = otherModel;

                if (--nIndex < 0)
                    break;
            }
        }
        
        return model;
    }

    public LevelObjModel FindRandomLevelObjForUpgrading(ELevelObj eNeededLevelObj, ESide eSide)
    {
        // Castles and main camps are capped by the global level cap; every other kind is capped by
        // the side's current tier.
        int nLevelCap = (eNeededLevelObj == ELevelObj.Castle || eNeededLevelObj == ELevelObj.MainCamp) ? Global.Consts.Battle.LevelObjs.LevelUp.LevelCap : m_battle.GetTier(eSide);

        List<LevelObjModel> allObjs = new List<LevelObjModel>();

        foreach (LevelObjModel otherModel in List(eNeededLevelObj))
        {
            // Only living objects of the requested side whose soul level is below the cap are
            // candidates. Example: with a tier of 2, only objects at level 0 or 1 qualify.
            if (otherModel.HealthNow > (FixedPoint)0.0f && otherModel.Side == eSide && otherModel.Soul.Level < nLevelCap)
            {
                allObjs.Add(otherModel);
            }
        }

        if (allObjs.Count > 0)
        {
            // Every qualifying object is equally likely; with none the method returns null.
            LevelObjModel model = allObjs[Global.NetRandom.Range(0, allObjs.Count, "WorldLevelObjManager(173).FindRandomLevelObjForUpgrading()")];
            return model;
        }

        return null;
    }

    /// <summary>
    /// For one building, holds its squared distance to the main building and its summed squared
    /// distances to friendly and to enemy buildings. The same type also holds the running minimum
    /// and maximum of each field.
    /// </summary>
    protected class AITowerValueData
    {
        public FixedPoint m_fDistanceToFriendlyBuildings = (FixedPoint)0.0f;
        public FixedPoint m_fDistanceToEnemyBuildings = (FixedPoint)0.0f;
        public FixedPoint m_fDistanceToMainBuilding = (FixedPoint)0.0f;

        public AITowerValueData()
        {
        }

        public AITowerValueData(FixedPoint fDefaultValues)
        {
            m_fDistanceToFriendlyBuildings = fDefaultValues;
            m_fDistanceToEnemyBuildings = fDefaultValues;
            m_fDistanceToMainBuilding = fDefaultValues;
        }
    }

    /// <summary>
    /// Works in three passes over the friendly list. The first gathers raw distances and their
    /// ranges. The second maps each distance into its range with MathFixed.InverseLerp, weights the
    /// three terms, clamps and cubes the result. The third rescales every result over the new
    /// minimum and maximum. Only AITowerValue is written.
    /// </summary>
    protected void RecalculateFactionAITowerValues(LevelObjModel mainBuilding, LinkedList<LevelObjModel> friendlyLevelObjList, LinkedList<LevelObjModel> enemyLevelObjList)
    {
        Dictionary<LevelObjModel, AITowerValueData> allValues = new Dictionary<LevelObjModel, AITowerValueData>(friendlyLevelObjList.Count);
        //First loop to gather data
        AITowerValueData minValues = new AITowerValueData(FixedPoint.MaxValue);
        // Squared distances are never negative, so zero is a valid starting point for the maxima.
        AITowerValueData maxValues = new AITowerValueData((FixedPoint)0.0f);

        //Get distances
        foreach (LevelObjModel friendlyLevelObj in friendlyLevelObjList)
        {
            AITowerValueData value = new AITowerValueData();
            allValues.Add(friendlyLevelObj, value);


            value.m_fDistanceToMainBuilding = (mainBuilding.Position - friendlyLevelObj.Position).SqrMagnitude();
            minValues.m_fDistanceToMainBuilding = MathFixed.Min(value.m_fDistanceToMainBuilding, minValues.m_fDistanceToMainBuilding);
            maxValues.m_fDistanceToMainBuilding = MathFixed.Max(value.m_fDistanceToMainBuilding, maxValues.m_fDistanceToMainBuilding);

            // The building's distance to itself is zero, so including it in the loop does not
            // change the sum.
            foreach (LevelObjModel friendlyLevelObj2 in friendlyLevelObjList)
            {
                FixedPoint fDiff = (friendlyLevelObj.Position - friendlyLevelObj2.Position).SqrMagnitude();
                value.m_fDistanceToFriendlyBuildings += fDiff;
            }
            minValues.m_fDistanceToFriendlyBuildings = MathFixed.Min(value.m_fDistanceToFriendlyBuildings, minValues.m_fDistanceToFriendlyBuildings);
            maxValues.m_fDistanceToFriendlyBuildings = MathFixed.Max(value.m_fDistanceToFriendlyBuildings, maxValues.m_fDistanceToFriendlyBuildings);

            foreach (LevelObjModel enemyLevelObj in enemyLevelObjList)
            {
                FixedPoint fDiff = (friendlyLevelObj.Position - enemyLevelObj.Position).SqrMagnitude();
                value.m_fDistanceToEnemyBuildings += fDiff;
            }
            minValues.m_fDistanceToEnemyBuildings = MathFixed.Min(value.m_fDistanceToEnemyBuildings, minValues.m_fDistanceToEnemyBuildings);
            maxValues.m_fDistanceToEnemyBuildings = MathFixed.Max(value.m_fDistanceToEnemyBuildings, maxValues.m_fDistanceToEnemyBuildings);
        }

        FixedPoint fTotalMin = FixedPoint.MaxValue;
        FixedPoint fTotalMax = (FixedPoint)0.0f;
        //Calculate final value
        foreach (LevelObjModel friendlyLevelObj in friendlyLevelObjList)
        {
            AITowerValueData value = allValues[friendlyLevelObj];

            FixedPoint fDistanceToMainBuilding = MathFixed.InverseLerp(minValues.m_fDistanceToMainBuilding, maxValues.m_fDistanceToMainBuilding, value.m_fDistanceToMainBuilding);
            FixedPoint fDistanceToFriendlyBuildings = MathFixed.InverseLerp(minValues.m_fDistanceToFriendlyBuildings, maxValues.m_fDistanceToFriendlyBuildings, value.m_fDistanceToFriendlyBuildings);
            FixedPoint fDistanceToEnemyBuildings = MathFixed.InverseLerp(minValues.m_fDistanceToEnemyBuildings, maxValues.m_fDistanceToEnemyBuildings, value.m_fDistanceToEnemyBuildings);

            // A low normalized distance counts as good: nearness to enemies carries weight 0.8,
            // and nearness to the main building and to friends carry 0.1 each. Example: terms 1, 1
            // and 0.5 give 0.1·0 + 0.1·0 + 0.8·0.5 = 0.4.
            friendlyLevelObj.AITowerValue =
                MathFixed.Clamp01(
                    (FixedPoint)0.1f * ((FixedPoint)1.0f - fDistanceToMainBuilding) +
                    (FixedPoint)0.1f * ((FixedPoint)1.0f - fDistanceToFriendlyBuildings) +
                    (FixedPoint)0.8f * ((FixedPoint)1.0f - fDistanceToEnemyBuildings));

            // Cubing widens the gaps between values: 0.9 becomes 0.729, while 0.4 becomes 0.064.
            friendlyLevelObj.AITowerValue = MathFixed.Pow(friendlyLevelObj.AITowerValue, (FixedPoint)3);

            fTotalMin = MathFixed.Min(friendlyLevelObj.AITowerValue, fTotalMin);
            fTotalMax = MathFixed.Max(friendlyLevelObj.AITowerValue, fTotalMax);
        }

        //Normalize answer
        foreach (LevelObjModel friendlyLevelObj in friendlyLevelObjList)
        {
            friendlyLevelObj.AITowerValue = MathFixed.InverseLerp(fTotalMin, fTotalMax, friendlyLevelObj.AITowerValue);
        }
    }

    /// <summary>
    /// Order buildings are scored against Chaos buildings around the castle, and Chaos buildings
    /// against Order buildings around the main camp. If either anchor is missing, nothing is
    /// recalculated and earlier values stay.
    /// </summary>
    public void RecalculateAllAITowerValues()
    {
        LevelObjModel castle = FindFirstLevelObj(ELevelObj.Castle);
        LevelObjModel mainObj = FindFirstLevelObj(ELevelObj.MainCamp);

        if (castle == null || mainObj == null)
            return;

        this.RecalculateFactionAITowerValues(castle, List(ESide.Order), List(ESide.Chaos));
        this.RecalculateFactionAITowerValues(mainObj, List(ESide.Chaos), List(ESide.Order));
    }

    /// <summary>
    /// Picks a building place of the given side by roulette-wheel selection on AITowerValue.
    /// Defense kinds use the value as their weight; every other kind uses 1 minus the value.
    /// Example: weights 0.2 and 0.8 and a drawn value of 0.5 give a target of 0.5. Subtracting 0.2
    /// leaves 0.3, and subtracting 0.8 leaves -0.5, so the second place is chosen.
    /// </summary>
    public LevelObjModel FindNiceBuildingPlaceFor(ELevelObj eBuilding, ESide eSide)
    {
        ELevelObjType eType = ItemDataManager.GetLevelObjType(eBuilding);
        if (eType == ELevelObjType.Undefined)
        {
            // Kinds with no defined type get no building place.
            return null;
        }

        bool bPreferHigh = (eType == ELevelObjType.Defense);
        

        List<LevelObjModel> boBuildingPlaceList = new List<LevelObjModel>();
        FixedPoint fTotalTowerValue = (FixedPoint)0.0f;

        foreach (LevelObjModel model in List(ELevelObj.BuildingPlace))
        {
            if (model.Side == eSide)
            {
                boBuildingPlaceList.Add(model);
                fTotalTowerValue += bPreferHigh ? model.AITowerValue : (FixedPoint)1.0f - model.AITowerValue;
            }
        }

        // Scales the summed weight by the drawn random value to get the point on the wheel where
        // selection stops.
        fTotalTowerValue *= Global.NetRandom.GetValue("WorldLevelObjManager(292).FindNiceBuildingPlaceFor()");
        foreach(LevelObjModel model in boBuildingPlaceList)
        {
            fTotalTowerValue -= bPreferHigh ? model.AITowerValue : (FixedPoint)1.0f - model.AITowerValue;
            if (fTotalTowerValue <= (FixedPoint)0.0f)
            {
                return model;
            }
        }

        // Reached when the side has no building places.
        return null;
    }

    /// <summary>
    /// Scans only objects of the requested type, keeps those of the requested side, and returns the
    /// nearest according to Global.Math.IsPos1CloserToTargetPos. The earlier object wins unless the
    /// later one is reported closer, and the result is null if none match.
    /// </summary>
    public LevelObjModel FindNearestLevelObjToPos(FixedVector2 vPosition, ELevelObj eNeededLevelObj, ESide eSide)
    {
        LevelObjModel nearestLevelObj = null;
        foreach (LevelObjModel levelObj in List(eNeededLevelObj))
        {
            if (levelObj.Side == eSide)
            {
                if (nearestLevelObj == null)
                {
                    nearestLevelObj = levelObj;
                }
                else if (Global.Math.IsPos1CloserToTargetPos((FixedVector2)levelObj.Position, (FixedVector2)nearestLevelObj.Position, vPosition))
                {
                    nearestLevelObj = levelObj;
                }
            }
        }

        return nearestLevelObj;
    }

    /// <summary>
    /// Same nearest search over every object of the side, including castles and building places,
    /// with no health check.
    /// </summary>
    public LevelObjModel FindAnyNearestLevelObjToPos(FixedVector2 vPosition, ESide eSide)
    {
        LevelObjModel nearestLevelObj = null;

        foreach (LevelObjModel levelObj in List(eSide))
        {
            if (nearestLevelObj == null)
            {
                nearestLevelObj = levelObj;
            }
            else if (Global.Math.IsPos1CloserToTargetPos((FixedVector2)levelObj.Position, (FixedVector2)nearestLevelObj.Position, vPosition))
            {
                nearestLevelObj = levelObj;
            }
        }

        return nearestLevelObj;
    }

    public FixedVector3 FindPosBetweenTargetAndNearestObjs(FixedVector3 vPosition, ESide eSide)
    {
        LevelObjModel nearestLevelObj = null;
        LevelObjModel nearestLevelObj2 = null;
        
        // With two or more buildings the result is the mean of the position and up to two nearest
        // other buildings. A building at exactly vPosition is skipped.
        if (List(eSide).Count > 1)
        {
            foreach (LevelObjModel levelObj in List(eSide))
	        {
                if (levelObj.Position != vPosition)
                {
                    if (nearestLevelObj == null)
                    {
                        nearestLevelObj = levelObj;
                    }
                    else if (nearestLevelObj2 == null)
                    {
                        // Once two candidates exist, orders them so that nearestLevelObj holds the
                        // closer one.
                        if (Global.Math.IsPos1CloserToTargetPos(nearestLevelObj.Position, levelObj.Position, vPosition))
                        {
                            nearestLevelObj2 = levelObj;
                        }
                        else
                        {
                            nearestLevelObj2 = nearestLevelObj;
                            nearestLevelObj = levelObj;
                        }
                    }
                    else if (Global.Math.IsPos1CloserToTargetPos(levelObj.Position, nearestLevelObj.Position, vPosition))
                    {
                        nearestLevelObj2 = nearestLevelObj;
                        nearestLevelObj = levelObj;
                    }
                    else if (Global.Math.IsPos1CloserToTargetPos(levelObj.Position, nearestLevelObj2.Position, vPosition))
                    {
                        nearestLevelObj2 = levelObj;
                    }
                }
	        }

            //Final Position
            if (nearestLevelObj2 == null)
                return nearestLevelObj == null ? vPosition : (vPosition + nearestLevelObj.Position) / (FixedPoint)2;
            // Example: vPosition (0,0,0) with nearest objects at (3,0,0) and (0,3,0) gives
            // (1,1,0).
            return (vPosition + nearestLevelObj.Position + nearestLevelObj2.Position) / (FixedPoint)3;
        }
        else
        {
            // In this branch the side has zero or one object and the search was skipped, so both
            // nearest references are null and vPosition comes back unchanged.
            if( nearestLevelObj != null)
            {
                int iDenominator = 2;
                vPosition += nearestLevelObj.Position;

                if (nearestLevelObj2 != null)
                {
                    iDenominator = 3;
                    vPosition += nearestLevelObj2.Position;
                }

                vPosition /= (FixedPoint)iDenominator;
            }

            return vPosition;
        }
    }

    /// <summary>
    /// Includes castles and building places, and skips objects whose HealthNow is zero or less.
    /// </summary>
    public LevelObjModel FindNearestBuilding(FixedVector2 vPosition, ESide eGameSide)
    {
        return m_world.FindNearestModel<LevelObjModel>(vPosition, List(eGameSide));
    }

    public bool HasBuildingsLeft(ESide eSide)
    {
        // Health is not checked, so any registered object of another kind counts as remaining.
        bool bReturn = false;

        foreach (LevelObjModel model in List(eSide))
        {
            ELevelObj eLevelObj = model.LevelObj;
            // Castles and empty building places do not count as remaining buildings.
            if (eLevelObj != ELevelObj.Castle && eLevelObj != ELevelObj.BuildingPlace)
            {
                bReturn = true;
                break;
            }
        }

        return bReturn;
    }

    /// <summary>
    /// Scoring record for one candidate. m_fHealth is the fraction of health left, and m_fDistance
    /// holds the raw distance until CalculateAttackValue replaces it with the normalized one.
    /// </summary>
    protected class TargetBuildingData
    {
        public LevelObjModel m_buildingModel;
        public FixedPoint m_fHealth;
        public FixedPoint m_fDistance;
        public float m_fAttackValue;
        public bool m_bPriority;

        public TargetBuildingData()
        {
        }

        /// <summary>
        /// Must run exactly once per record, because it overwrites m_fDistance with its normalized
        /// value. The base score is 5 − 2.5·health − 1.5·distance. Example: full health at the
        /// farthest range gives 1.0, and half health at the nearest gives 3.75. Fear multiplies by
        /// its enchantment effect and takes precedence over priority. Priority multiplies by 1e8,
        /// so a focused target dominates. The score is then halved once per warrior already
        /// attacking, so two attackers divide it by 4.
        /// </summary>
        public float CalculateAttackValue(FixedPoint fMinDistance, FixedPoint fMaxDistance)
        {
            m_fDistance = MathFixed.InverseLerp(fMinDistance, fMaxDistance, m_fDistance);
            m_fAttackValue = ((FixedPoint)5.0f - m_fHealth * (FixedPoint)2.5f - m_fDistance * (FixedPoint)1.5f).ToFloat();

            if (m_buildingModel.Soul.Enchantment == EEnchantment.Fear)
            {
                m_fAttackValue *= m_buildingModel.Soul.Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Fear, Global.Consts.Battle.Enchantments.Effect.Fear).ToFloat();
            }
            else if (m_bPriority)
            {
                m_fAttackValue *= (float)1e8;
            }

            m_fAttackValue /= UnityEngine.Mathf.Pow(2, m_buildingModel.WarriorsAttackingCount);
            return m_fAttackValue;
        }
    }


    /// <summary>
    /// Candidates are destructible, living buildings of eValidSide other than castles and building
    /// places. Their straight-line distances set the normalization range. badBuilding is dropped
    /// only when at least two candidates exist, so a lone bad building can still be chosen. The
    /// final pick is a roulette wheel over the attack scores, and the result is null only when
    /// there are no candidates.
    /// </summary>
    public LevelObjModel ChooseTargetBuilding(FixedVector3 vWarriorPosition, ESide eValidSide, LevelObjModel badBuilding, bool bFocusOnTargeted)
    {
        List<TargetBuildingData> allBuildings = new List<TargetBuildingData>(List(eValidSide).Count);
        FixedPoint fMinDistance = FixedPoint.MaxValue;
        FixedPoint fMaxDistance = FixedPoint.MinValue;
        LevelObjModel buildingReturn = null;

        float fTotalAttackValue = 0.0f;

        foreach(LevelObjModel model in List(eValidSide))
        {
            ELevelObj eLevelObj = model.LevelObj;
            // Castles, empty building places and indestructible buildings are never chosen as targets.
            if (eLevelObj != ELevelObj.Castle && eLevelObj != ELevelObj.BuildingPlace && model.Destructable)
            {
                FixedPoint fCurrentHealth = model.HealthNow;
                if (fCurrentHealth > (FixedPoint)0.0f)
                {
                    FixedPoint fMaxHealth = model.HealthMax;

                    TargetBuildingData builingData = new TargetBuildingData();  
                    builingData.m_buildingModel = model;
                    // Current health divided by maximum health, so a building at full health gives
                    // 1.
                    builingData.m_fHealth = fCurrentHealth / fMaxHealth;
                    builingData.m_fDistance = (model.Position - vWarriorPosition).Magnitude();
                    builingData.m_bPriority = model.Targeted && bFocusOnTargeted;         
                    allBuildings.Add(builingData);

                    fMinDistance = MathFixed.Min(fMinDistance, builingData.m_fDistance);
                    fMaxDistance = MathFixed.Max(fMaxDistance, builingData.m_fDistance);
                }
            }
        }

        if (allBuildings.Count >= 2)
        {
            foreach (TargetBuildingData buildingData in allBuildings)
            {
                if (buildingData.m_buildingModel == badBuilding)
                {
                    // The break right after Remove stops the foreach before its enumerator sees
                    // the modified list, which would otherwise throw. The removed building's
                    // distance has already shaped fMinDistance and fMaxDistance.
                    allBuildings.Remove(buildingData);
                    break;
                }
            }
        }

        foreach (TargetBuildingData builingData in allBuildings)
        {
            fTotalAttackValue += builingData.CalculateAttackValue(fMinDistance, fMaxDistance);
        }        

        if (allBuildings.Count > 0)
        {
            // The random fraction of the score total marks where the wheel stops. Each building is
            // assigned before subtracting, so float rounding that leaves a positive remainder
            // still returns the last candidate.
            float fRandomAttackValue = Global.NetRandom.GetValue("WorldLevelObjManager(810).ChooseTargetBuilding()").ToFloat() * fTotalAttackValue;
            foreach (TargetBuildingData builingData in allBuildings)
            {
                buildingReturn = builingData.m_buildingModel;
                fRandomAttackValue -= builingData.m_fAttackValue;
                if (fRandomAttackValue <= 0.0f)
                {
                    break;
                }
            }
        }
        
        return buildingReturn;
    }



    /// <summary>
    /// True as soon as one object of the side, castles and building places included, has health
    /// other than exactly zero and a soul not in the Building state.
    /// </summary>
    public bool AnyBuildingsStanding(ESide eSide)
    {
        LinkedList<LevelObjModel> pLevelObjList = List(eSide);
        foreach (LevelObjModel levelObj in pLevelObjList)
        {
            if (levelObj.HealthNow != (FixedPoint)0.0f && levelObj.Soul.LevelObjState != ELevelObjState.Building)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Castles are ignored. A side with no other objects, or with none at all, returns true.
    /// </summary>
    public bool AllBuildingsMaxLevel(ESide eSide)
    {
        LinkedList<LevelObjModel> pLevelObjList = List(eSide);
        foreach (LevelObjModel levelObj in pLevelObjList)
        {
            if (levelObj.Soul.Level < Global.Consts.Battle.LevelObjs.LevelUp.LevelCap && levelObj.LevelObj != ELevelObj.Castle)
            {
                return false;
            }
        }

        return true;
    }
}

/// <summary>
/// Keeps one ModelPool per prefab, keyed by prefab.name.GetHashCode(). InitPool throws
/// ArgumentException if the same name is registered twice, and Create throws KeyNotFoundException
/// for a prefab that has no pool.
/// </summary>
public class WorldModelManager
{
    protected World m_world;
    protected Dictionary<int, ModelPool> m_allPools = new Dictionary<int, ModelPool>();

    public WorldModelManager(World world)
    {
        m_world = world;
    }

    public void InitPool(UnityEngine.GameObject prfbObj, int nEstimatedMax)
    {
        ModelPool pool = new ModelPool(m_world, prfbObj, nEstimatedMax);
        int prfbObjHash = prfbObj.name.GetHashCode();
        m_allPools.Add(prfbObjHash, pool);
    }

    public Model Create(UnityEngine.GameObject prfbObj)
    {
        int prfbHash = prfbObj.name.GetHashCode();
        Model model = m_allPools[prfbHash].Request();

        return model;
    }
    
    public void Destroy(Model model)
    {
        // Finds the pool from the model's own GameObject name, so that name must hash to the same
        // key as the prefab's name used in InitPool.
        int prfbHash = model.GameObject.name.GetHashCode();
        m_allPools[prfbHash].Release(model);
    }

    public void AllocateMax()
    {
        // Forwards AllocateMax to every registered pool.
        foreach (ModelPool pool in m_allPools.Values)
        {
            pool.AllocateMax();
        }
    }

}

/// <summary>
/// Same pooling pattern as the rectangle and sprite managers, for Text entities.
/// </summary>
public class WorldTextManager
{
    protected TextPool m_entitiesPool;

    public WorldTextManager(World world, int nEstimatedMax)
    {
        m_entitiesPool = new TextPool(world, nEstimatedMax);
    }

    public Text Create()
    {
        return (Text)m_entitiesPool.Request();
    }

    public void Destroy(Text text)
    {
        // Clears ScreenArea so that a text handed out again starts without its old area.
        text.ScreenArea = null;
        m_entitiesPool.Release(text);
    }

    public void AllocateMax()
    {
        m_entitiesPool.AllocateMax();
    }

}
