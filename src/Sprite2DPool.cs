/*
 * Pools Sprite2D entities for one world. Each is activated with the screen size the pool captured
 * when it was built, and the entity's own Deactivate runs on release.
 */
using UnityEngine;

public class Sprite2DPool : Pool<Sprite2D>
{
    // Attributes
    protected World m_world;

    // Operations
    public Sprite2DPool(World world, int nEstimatedMax)
        : base(nEstimatedMax)
    {
        m_world = world;
    }

    public override Sprite2D AllocateNewDeactivated()
    {
        Sprite2D entity = new Sprite2D();
        entity.World = m_world;
        return entity;
    }

    public override void Activate(Sprite2D entity)
    {
        entity.Activate(m_fScreenWidth, m_fScreenHeight);
    }

    public override void Deactivate(Sprite2D entity)
    {
        entity.Deactivate();
    }
}
