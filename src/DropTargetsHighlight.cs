/*
 * Shows where a selected marketplace item would land during a drag. A range ring model is placed
 * at the ground point under the item, and warriors or level objects are highlighted as potential
 * or actual drop targets. Show picks the item's range, dims the scene for buildings, enchantments
 * and spells, creates the ring and runs one pass. Update then repeats that pass each frame, and
 * Hide restores lighting, clears highlighting and destroys the rings. Update does nothing until
 * Show has created the ring.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DropTargetsHighlight
{
    public enum EValidLevelObjs
    {
        Unknown = 0,
        Home,
        BuildingPlace,
        ProductionBuilding,
        DefensiveBuilding,
        AnyBuilding,
        MAX
    }

    /// <summary>
    /// Static and set by every constructor from the local side, so the most recently built instance
    /// decides the colours read through the two properties.
    /// </summary>
    protected static Color ms_colorPotentialDropTarget;
    protected static Color ms_colorActualDropTarget;

    /// <summary>
    /// Set by Show for the selected item type; a type not handled there keeps the range of the
    /// previous Show. For buildings it is also the maximum snap distance to a target.
    /// </summary>
    protected FixedPoint m_fRange = 0; //< range of the template object
    protected Battle m_battle;
    protected Marketplace m_marketplace;

    /// <summary>
    /// Created by ShowRangeModel and destroyed by HideRangeModel; while it is null,
    /// UpdateRangeModels does nothing.
    /// </summary>
    protected Model m_itemRangeModel; //< range display object (using SpellRange prefab)
    protected Model m_mainBuildingRangeModel; //< range display object (using SpellRange prefab)

    /// <summary>
    /// Stored when the main-building ring is created, so UpdateMainBuildingRangeModel can restore
    /// that scale after collapsing it to zero.
    /// </summary>
    protected FixedPoint m_fMainBuiltingRange = 0; //< range of main building

    /// <summary>
    /// Rewound to MIN whenever the ring should grow in again: on Show, while there is no ground
    /// point, and when a building snaps to a new target or is out of reach.
    /// </summary>
    protected Phase m_rangeModelAppearPhase = new Phase(); //< Phase for updating the range model appearing

    /// <summary>
    /// The level object a building drop last snapped to; the appear animation restarts only when
    /// the snap target differs from it.
    /// </summary>
    protected LevelObjModel m_lastGoodClosesLevelObj;

    public static Color ColorPotentialDropTarget
    {
        get { return ms_colorPotentialDropTarget; }
    }
    public static Color ColorActualDropTarget
    {
        get { return ms_colorActualDropTarget; }
    }

    /// <summary>
    /// The Order constants are used only for the Order side; any other side gets the Chaos
    /// constants.
    /// </summary>
    public DropTargetsHighlight(Battle battle, Marketplace marketplace)
    {
        m_battle = battle;
        m_marketplace = marketplace;

        //initialize colors
        bool orderSide = battle.Game.SharedState.Side == ESide.Order;
        ms_colorPotentialDropTarget = orderSide ? Global.Consts.Battle.Powerups.Colour.PotentialDropTargetOrder : Global.Consts.Battle.Powerups.Colour.PotentialDropTargetChaos;
        ms_colorActualDropTarget = orderSide ? Global.Consts.Battle.Powerups.Colour.ActualDropTargetOrder : Global.Consts.Battle.Powerups.Colour.ActualDropTargetChaos;
    }

    /// <summary>
    /// Creates the main-building ring once; while it exists, later calls ignore fRange. Order uses
    /// the Castle and any other side the MainCamp, found by FindFirstLevelObj. If none exists,
    /// nothing is created and the stored range is unchanged. The ring sits at the building's x and
    /// y but at the marker height.
    /// </summary>
    protected void ShowMainBuildingRangeModel(FixedPoint fRange)
    {
        if (m_mainBuildingRangeModel == null)
        {
            // show range display around Castle/MainCamp
            ELevelObj eMainBuilding = m_battle.Game.SharedState.Side == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp;
            LevelObjModel mainLevelObj = m_battle.Game.World.LevelObjs.FindFirstLevelObj(eMainBuilding);
            if (mainLevelObj != null)
            {
                m_mainBuildingRangeModel = m_battle.Game.World.Models.Create(m_battle.m_prfbSpellRange);
                m_mainBuildingRangeModel.TintColor = Global.Consts.Battle.OtherObjects.DropTargetMarker.ValidColour;
                m_mainBuildingRangeModel.Position = new FixedVector3(mainLevelObj.Position.x, mainLevelObj.Position.y, Global.Consts.Battle.OtherObjects.DropTargetMarker.PosZ);
                m_mainBuildingRangeModel.Scale = fRange;

                m_fMainBuiltingRange = fRange;
            }
        }
    }

    /// <summary>
    /// Clearing the field lets a later ShowMainBuildingRangeModel create a fresh ring.
    /// </summary>
    protected void HideMainBuildingRangeModel()
    {
        if (m_mainBuildingRangeModel != null)
        {
            m_battle.Game.World.Models.Destroy(m_mainBuildingRangeModel);
            m_mainBuildingRangeModel = null;
        }
    }


    /// <summary>
    /// Reuses an existing ring but always rewinds the appear phase, so each Show animates the ring
    /// in from zero size.
    /// </summary>
    protected void ShowRangeModel()
    {
        if (m_itemRangeModel == null)
        {
            m_itemRangeModel = m_battle.Game.World.Models.Create(m_battle.m_prfbSpellRange);
        }
        m_rangeModelAppearPhase.Value = Phase.MIN;
    }

    /// <summary>
    /// Zero multipliers remove the main and warrior directional light; UndoGameplayDimming sets
    /// both back to 1 and turns the camera dim filter off again.
    /// </summary>
    protected void DimGameplay()
    {
        // dim environment and direction light
        m_battle.Lights.MainDirectionalColourMult = 0;
        m_battle.Lights.WarriorsDirectionalColourMult = 0;

        // ... Additionally turn on dim filter
        m_battle.Game.World.ActiveCamera.ForceDimGUI = true;
    }
    /// <summary>
    /// Hide calls this whatever the item type, so it also runs after a warrior drag that never
    /// dimmed; it then just writes the normal values again.
    /// </summary>
    protected void UndoGameplayDimming()
    {
        // turn off dim filter
        m_battle.Game.World.ActiveCamera.ForceDimGUI = false;

        // undo dim environment and direction light
        m_battle.Lights.MainDirectionalColourMult = 1;
        m_battle.Lights.WarriorsDirectionalColourMult = 1;
    }

    /// <summary>
    /// Picks a range for the selected item, dims the scene for every handled type except warriors,
    /// creates the ring and runs one update with zero elapsed time, so highlighting and ring
    /// position are set at once. With no selected item it returns before creating the ring, so
    /// later Update calls do nothing.
    /// </summary>
    public void Show()
    {
        //initialize and create dynamic range model
        MarketplaceItem selectedItem = m_marketplace.GetSelectedItem();

        if (selectedItem == null)
        {
            return;
        }

        switch (selectedItem.ItemType)
        {
            case EMarketplaceItemType.Warrior:
                EWarrior eWarrior = Marketplace.GetWarriorType(selectedItem.Item);
                m_fRange = ItemDataManager.GetWarriorDefaultRadius(eWarrior);
                break;
            case EMarketplaceItemType.Building:
                // The building range is its own radius plus the level-up drop distance. Example:
                // radius 2 and drop distance 1 give 3, so a target 2.5 away can be snapped to and
                // one 3 away cannot.
                m_fRange = selectedItem.LevelObjRadius + Global.Consts.Battle.LevelObjs.LevelUp.IconDropDistance;
                DimGameplay();
                // Forgetting the last snap target makes the first snap of this drag restart the
                // appear animation.
                m_lastGoodClosesLevelObj = null;
                break;
            case EMarketplaceItemType.Enchantment:
                EEnchantment eEnchantment = Marketplace.GetEnchantmentType(selectedItem.Item);
                m_fRange = m_battle.ItemManager.GetEnchantmentArea(eEnchantment);
                DimGameplay();
                break;
            case EMarketplaceItemType.Spell:
                ESpell eSpell = Marketplace.GetSpellType(selectedItem.Item);
                m_fRange = m_battle.ItemManager.GetSpellArea(eSpell);
                DimGameplay();
                break;
        }

        ShowRangeModel();
        
        Update(0);
    }

    protected void HideRangeModel()
    {
        if (m_itemRangeModel != null)
        {
            m_battle.Game.World.Models.Destroy(m_itemRangeModel);
            m_itemRangeModel = null;
        }

    }

    /// <summary>
    /// Restores lighting and camera dimming, then resets highlighting on the local side's level
    /// objects and on warriors of every side, and destroys both rings.
    /// </summary>
    public void Hide()
    {
        UndoGameplayDimming();

        //reset all highlighting 
        LinkedList<LevelObjModel> levelObjs = m_battle.Game.World.LevelObjs.List(m_battle.Game.SharedState.Side);
        foreach (LevelObjModel levelObj in levelObjs)
        {
            levelObj.Highlighting = LevelObjModel.EHighlighting.None;
        }

        LinkedList<WarriorModel> warriors = m_battle.Game.World.Warriors.ListAll;
        foreach (WarriorModel warrior in warriors)
        {
            warrior.Highlighting = WarriorModel.EHighlighting.None;
        }

        //delete range model
        HideRangeModel();
        HideMainBuildingRangeModel();
    }

    public void Update(FixedPoint fDeltaTime)
    {
        UpdateRangeModels(fDeltaTime);
    }

    /// <summary>
    /// Runs one preview pass. It finds the ground point, advances the appear animation and derives
    /// the ring size. It then marks targets for the item type and pushes position, tint and scale
    /// to the rings.
    /// </summary>
    protected void UpdateRangeModels(FixedPoint fDeltaTime)
    {
        if (m_itemRangeModel != null)
        {
            // Stays at the origin when the camera or item is missing or the ground is not hit.
            FixedVector3 vGroundPos = FixedVector3.zero;
            bool bValidPos = false;

            // calculate ground position based on mouse
            SmartCamera smartCamera = m_battle.Game.World.ActiveCamera;
            MarketplaceItem marketplaceItem = m_marketplace.GetSelectedItem();
            if (marketplaceItem != null && smartCamera != null)
            {
                // Maps the item's position to a point on the ground through the active camera; a
                // null result means no ground point and leaves bValidPos false.
                FixedVector3? groundPos = smartCamera.FindPointOnGround(marketplaceItem.Position);
                if (groundPos.HasValue)
                {
                    vGroundPos = groundPos.Value;

                    // snap ground position for buildings
                    if (marketplaceItem.ItemType == EMarketplaceItemType.Building)
                    {
                        // Buildings use the snapped position, so the ring and the distance checks
                        // below both work with that point.
                        vGroundPos = Global.Math.SnapGroundPos(vGroundPos);
                    }

                    bValidPos = true;
                }
            }

            // animate only while there is a valid ground position
            if (bValidPos)
            {
                // The phase grows by the frame time over AppearingDelay. With no ground point it
                // is held at MIN, so the ring grows in again once a ground point is found.
                m_rangeModelAppearPhase.Increment(fDeltaTime, Global.Consts.Battle.OtherObjects.DropTargetMarker.AppearingDelay);
            }
            else
            {
                 m_rangeModelAppearPhase.Value = Phase.MIN;
            }

            // quadratic ease-out
            FixedPoint fAlphaEffect = 1 - MathFixed.Pow(m_rangeModelAppearPhase.InvValue, 2);

            // adjust model size according to pulse
            fAlphaEffect += fAlphaEffect * MathFixed.Sin(MathFixed.PI * fAlphaEffect) * 0.5f;

            // The pulse term above adds e·sin(πe)/2 to the eased value e. Values 0 and 1 stay
            // unchanged, 0.5 becomes 0.75 and 0.9 about 1.04, so the ring overshoots slightly
            // before settling at full size. The result scales the item range and the marker Scale
            // constant.
            FixedPoint fEffectiveRange = m_fRange * fAlphaEffect * Global.Consts.Battle.OtherObjects.DropTargetMarker.Scale;

            // collision handling
            ESide side = m_battle.Game.SharedState.Side;
            // Set when any checked target overlaps the ring; it decides the ring colour and, for
            // buildings and warriors, whether the ring is shown at all.
            bool bCanDropHere = false;
            bool bTooFarFromMainBuilding = false;

            // Without a selected item the pass ends here, leaving highlighting and both rings as
            // the previous pass set them.
            if (marketplaceItem == null)
            {
                return;
            }

            switch (marketplaceItem.ItemType)
            {
                case EMarketplaceItemType.Spell:
                    // reanimation considers all warriors, other spells only those of the own side
                    ESpell eSpell = Marketplace.GetSpellType(marketplaceItem.Item);
                    // Reanimate checks warriors of every side; all other spells check only the
                    // local side's warriors.
                    LinkedList<WarriorModel> warriors = eSpell == ESpell.Reanimate ? m_battle.Game.World.Warriors.ListAll : m_battle.Game.World.Warriors.List(side);

                    switch (eSpell)
                    {
                        // only warriors that can be reanimated are targets
                        case ESpell.Reanimate:
                            {
                                foreach (WarriorModel warrior in warriors)
                                {
                                    // A warrior is hit when the centre distance is at most the
                                    // ring range plus its radius, compared squared to avoid a
                                    // root. Example: range 3 and radius 1 give a limit of 16. A
                                    // warrior 3.9 away (15.21) is an actual target, and one 4.1
                                    // away (16.81) is only a potential one.
                                    FixedPoint fCurRangeSum = fEffectiveRange + warrior.Radius;
                                    FixedPoint fCurRangeSqSum = fCurRangeSum * fCurRangeSum;

                                    // Warriors that cannot be reanimated are forced to show no
                                    // effect and never count as a hit.
                                    bool bCurCanDropHere = warrior.Soul.CanBeReanimated();
                                    if (bCurCanDropHere)
                                    {
                                        bool bCollision = (warrior.Position - vGroundPos).SqrMagnitude() <= fCurRangeSqSum;
                                        warrior.Highlighting = bCollision ? WarriorModel.EHighlighting.ActualDropTarget : WarriorModel.EHighlighting.PotentialDropTarget;
                                        // A single overlapping eligible warrior is enough to make
                                        // the drop valid.
                                        bCanDropHere |= bCollision;
                                    }
                                    else
                                    {
                                        warrior.Highlighting = WarriorModel.EHighlighting.ForceNoEffect;
                                    }
                                }
                            }
                            break;

                        // only active warriors can be duplicated
                        case ESpell.Duplicate:
                            {
                                foreach (WarriorModel warrior in warriors)
                                {
                                    FixedPoint fCurRangeSum = fEffectiveRange + warrior.Radius;
                                    FixedPoint fCurRangeSqSum = fCurRangeSum * fCurRangeSum;

                                    // Duplicate accepts only living warriors that are not ghosts,
                                    // the same test the default rule applies.
                                    bool bCurCanDropHere = warrior.HealthNow > 0 && !warrior.Ghost;
                                    if (bCurCanDropHere)
                                    {
                                        bool bCollision = (warrior.Position - vGroundPos).SqrMagnitude() <= fCurRangeSqSum;
                                        warrior.Highlighting = bCollision ? WarriorModel.EHighlighting.ActualDropTarget : WarriorModel.EHighlighting.PotentialDropTarget;
                                        bCanDropHere |= bCollision;
                                    }
                                    else
                                    {
                                        warrior.Highlighting = WarriorModel.EHighlighting.ForceNoEffect;
                                    }
                                }
                            }
                            break;

                        default:
                            {
                                foreach (WarriorModel warrior in warriors)
                                {
                                    FixedPoint fCurRangeSum = fEffectiveRange + warrior.Radius;
                                    FixedPoint fCurRangeSqSum = fCurRangeSum * fCurRangeSum;

                                    // general rule is that only active warrior can be the target
                                    bool bCurCanDropHere = warrior.HealthNow > 0 && !warrior.Ghost;
                                    if (bCurCanDropHere)
                                    {
                                        bool bCollision = (warrior.Position - vGroundPos).SqrMagnitude() <= fCurRangeSqSum;
                                        warrior.Highlighting = bCollision ? WarriorModel.EHighlighting.ActualDropTarget : WarriorModel.EHighlighting.PotentialDropTarget;
                                        bCanDropHere |= bCollision;
                                    }
                                    else
                                    {
                                        warrior.Highlighting = WarriorModel.EHighlighting.ForceNoEffect;
                                    }
                                }
                            }
                            break;
                    }
                    break;

                case EMarketplaceItemType.Enchantment:
                    {
                        //is dropping enchantment onto this possible?
                        EEnchantment eEnchantment = Marketplace.GetEnchantmentType(marketplaceItem.Item);
                        // Enchantments target only the local side's level objects that accept this
                        // enchantment.
                        LinkedList<LevelObjModel> levelObjs = m_battle.Game.World.LevelObjs.List(side);
                        foreach (LevelObjModel levelObj in levelObjs)
                        {
                            FixedVector3 vCurPos = new FixedVector3(levelObj.Position.x, levelObj.Position.y, 0);

                            bool bCurCanDropHere = levelObj.Soul.CanApplyEnchantment(eEnchantment);
                            // The distance is tested only for objects that accept the enchantment.
                            // Each object ends up actual, potential or forced to no effect.
                            bool bCollision = bCurCanDropHere && (vCurPos - vGroundPos).SqrMagnitude() <= (fEffectiveRange + levelObj.Radius) * (fEffectiveRange + levelObj.Radius);
                            if (bCollision)
                            {
                                levelObj.Highlighting = LevelObjModel.EHighlighting.ActualDropTarget;
                                bCanDropHere = true;
                            }
                            else if (bCurCanDropHere)
                            {
                                levelObj.Highlighting = LevelObjModel.EHighlighting.PotentialDropTarget;
                            }
                            else
                            {
                                levelObj.Highlighting = LevelObjModel.EHighlighting.ForceNoEffect;
                            }
                        }
                    }
                    break;

                case EMarketplaceItemType.Warrior:
                    EWarrior eWarrior = Marketplace.GetWarriorType(marketplaceItem.Item);

                    // these special warriors do not highlight the main building
                    if (eWarrior != EWarrior.ChiefPaladin && eWarrior != EWarrior.SuperMutant)
                    {
                        // The warrior's own side, not the local side, decides whether the Castle
                        // or the MainCamp is marked; ChiefPaladin and SuperMutant skip this
                        // marking.
                        ESide eSide = ItemDataManager.GetWarriorSide(eWarrior);
                        ELevelObj eLevelObj = eSide == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp;
                        LevelObjModel mainLevelObj = m_battle.Game.World.LevelObjs.FindFirstLevelObj(eLevelObj);
                        if (mainLevelObj != null)
                        {
                            mainLevelObj.Highlighting = LevelObjModel.EHighlighting.ActualDropTarget;
                        }
                    }

                    // Warriors can always be dropped; with this flag set, UpdateRangeModel
                    // collapses the ring, so no ring is shown for warriors.
                    bCanDropHere = true;
                    break;

                case EMarketplaceItemType.Building:
                    // check which LevelObj is in range and is of same type
                    ELevelObj eLevelObjType = Marketplace.GetLevelObjType(marketplaceItem.Item);
                    ESide eLevelObjTypeSide = ItemDataManager.GetLevelObjSide(eLevelObjType);

                    LevelObjModel closestLevelObjModel = null;

                    // Candidates come from the side that owns the building type. Castle and
                    // MainCamp level up to the global LevelCap, and every other type only up to
                    // the battle tier of its side.
                    LinkedList<LevelObjModel> levelObjModels = m_battle.Game.World.LevelObjs.List(eLevelObjTypeSide);

                    // limit level up of normal buildings
                    int nMaxLevel = eLevelObjType == ELevelObj.Castle || eLevelObjType == ELevelObj.MainCamp ? Global.Consts.Battle.LevelObjs.LevelUp.LevelCap : m_battle.GetTier(eLevelObjTypeSide);

                    foreach (LevelObjModel levelObjModel in levelObjModels)
                    {
                        // build target highlighting
                        bool bValidLevelUpTarget = levelObjModel.LevelObj == eLevelObjType && levelObjModel.Soul.Level < nMaxLevel && levelObjModel.HealthNow > 0;
                        // A candidate is either a living object of the same type below the level
                        // cap, or a highlightable Home of the owning side. A Home counts only when
                        // the building is not a Castle or MainCamp.
                        bool bValidHomeTarget = levelObjModel.LevelObj == ELevelObj.Home && levelObjModel.CanBeHighlighted && levelObjModel.Side == eLevelObjTypeSide && 
                            eLevelObjType != ELevelObj.Castle && eLevelObjType != ELevelObj.MainCamp;

                        if (bValidLevelUpTarget || bValidHomeTarget)
                        {
                            FixedVector3 vLevelObjPos = new FixedVector3(levelObjModel.Position.x, levelObjModel.Position.y, 0);

                            // Keeps the candidate nearest to the ground point. Every candidate is
                            // marked potential first, and the nearest one is upgraded below.
                            if (closestLevelObjModel == null)
                            {
                                closestLevelObjModel = levelObjModel;
                            }
                            else
                            {
                                // now check if new LevelObjModel is nearer
                                if (Global.Math.IsPos1CloserToTargetPos(vLevelObjPos, closestLevelObjModel.Position, vGroundPos))
                                {
                                    closestLevelObjModel = levelObjModel;
                                }
                            }

                            levelObjModel.Highlighting = LevelObjModel.EHighlighting.PotentialDropTarget;
                        }
                        else
                        {
                            levelObjModel.Highlighting = LevelObjModel.EHighlighting.ForceNoEffect;
                        }
                    } // foreach (LevelObjModel levelObjModel in levelObjModels)

                    // did we find a valid levelObj?
                    if (closestLevelObjModel != null)
                    {
                        FixedVector3 vLevelObjPos = new FixedVector3(closestLevelObjModel.Position.x, closestLevelObjModel.Position.y, 0);
                        // Snapping needs a distance strictly below m_fRange; at exactly the range
                        // the target counts as too far.
                        bool bTooFar = ((vLevelObjPos - vGroundPos).Magnitude()) >= m_fRange;
                        if (false == bTooFar)
                        {
                            bCanDropHere = true;
                            // The ring moves onto the target's centre instead of following the
                            // pointer.
                            vGroundPos = vLevelObjPos;
                            closestLevelObjModel.Highlighting = LevelObjModel.EHighlighting.ActualDropTarget;

                            // Only a change of target restarts the animation; a zero range for
                            // this frame makes the ring start from zero size at the new spot.
                            if (m_lastGoodClosesLevelObj != closestLevelObjModel)
                            {
                                m_lastGoodClosesLevelObj = closestLevelObjModel;
                                // we want to animate the range model again
                                m_rangeModelAppearPhase.Value = Phase.MIN;

                                fEffectiveRange = 0;
                            }
                        }
                        else
                        {
                            // Out of reach, the drop stays invalid, which hides the ring. The
                            // rewound phase lets it grow in again once a target is in reach.
                            m_rangeModelAppearPhase.Value = Phase.MIN;
                            fEffectiveRange = 0;
                        }
                    }
                    break;
            }


            // ... update alpha and tint color
            FixedPoint rangeModelAlpha = m_rangeModelAppearPhase.Value;
            UpdateMainBuildingRangeModel(bTooFarFromMainBuilding);
            UpdateRangeModel(vGroundPos, marketplaceItem, rangeModelAlpha, fEffectiveRange, bCanDropHere, bTooFarFromMainBuilding);
        }
    }

    /// <summary>
    /// The ring is collapsed to zero scale and tinted black for a droppable warrior, when too far
    /// from the main building, or for a building without a reachable target. Otherwise its tint
    /// blends from black to the valid or invalid colour as the phase grows. It also moves to the
    /// ground point at marker height, with the effective range as its scale.
    /// </summary>
    protected void UpdateRangeModel(FixedVector3 vGroundPos, MarketplaceItem marketplaceItem, FixedPoint fAlphaEffect, FixedPoint fEffectiveRange, bool bCanDropHere, bool bTooFarFromMainBuilding)
    {
        if (m_itemRangeModel != null)
        {
            if ((marketplaceItem.ItemType == EMarketplaceItemType.Warrior && bCanDropHere) ||
                bTooFarFromMainBuilding ||
                (marketplaceItem.ItemType == EMarketplaceItemType.Building && bCanDropHere == false)
            )
            {
                m_itemRangeModel.TintColor = Color.black;
                m_itemRangeModel.Scale = 0;
            }
            else
            {
                Color tintColor = bCanDropHere ? Global.Consts.Battle.OtherObjects.DropTargetMarker.ValidColour : Global.Consts.Battle.OtherObjects.DropTargetMarker.InvalidColour;
                m_itemRangeModel.TintColor = Global.Math.Lerp(Color.black, tintColor, fAlphaEffect);

                // ... update position and scale
                m_itemRangeModel.Position = new FixedVector3(vGroundPos.x, vGroundPos.y, Global.Consts.Battle.OtherObjects.DropTargetMarker.PosZ);
                m_itemRangeModel.Scale = fEffectiveRange;
            }
        }
    }
    /// <summary>
    /// The main-building ring keeps its stored range only while the drop is too far from the main
    /// building; otherwise its scale is zero.
    /// </summary>
    protected void UpdateMainBuildingRangeModel(bool bTooFarFromMainBuilding)
    {
        if (m_mainBuildingRangeModel != null)
        {
            m_mainBuildingRangeModel.Scale = bTooFarFromMainBuilding ? m_fMainBuiltingRange : 0;
        }
    }

}
