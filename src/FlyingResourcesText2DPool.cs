/*
 * Supplies reusable FlyingResourcesText2D objects through the Pool base class, which calls
 * AllocateNewDeactivated when its free list is empty and Deactivate on each release. Every entity
 * it creates gets the same battle, world and depth, and the same list reference, all captured at
 * construction.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlyingResourcesText2DPool : Pool<FlyingResourcesText2D>
{
    // Attributes
    protected Battle m_battle;
    protected World m_world;
    /// <summary>
    /// Handed by reference to every entity the pool creates, so they all share this one list.
    /// </summary>
    protected List<object> m_oldFlyingResourcesTextList;
    protected int m_nDepth;

    // Operations
    public FlyingResourcesText2DPool(Battle battle, World world, List<object> oldFlyingResourcesText2DList, int nEstimatedMax, int nDepth)
        : base(nEstimatedMax)
    {
        m_battle = battle;
        m_world = world;
        m_oldFlyingResourcesTextList = oldFlyingResourcesText2DList;
        m_nDepth = nDepth;
    }

    public override FlyingResourcesText2D AllocateNewDeactivated()
    {
        FlyingResourcesText2D entity = new FlyingResourcesText2D();
        entity.Battle = m_battle;
        entity.World = m_world;
        entity.OldFlyingResourcesTextList = m_oldFlyingResourcesTextList;
        entity.Depth = m_nDepth;
        return entity;
    }

    /// <summary>
    /// Does nothing, so a reused entity comes back in whatever state its own Deactivate left it.
    /// </summary>
    public override void Activate(FlyingResourcesText2D flyingResourcesText)
    {
    }

    public override void Deactivate(FlyingResourcesText2D flyingResourcesText)
    {
        flyingResourcesText.Deactivate();
    }
}
