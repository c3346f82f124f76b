/*
 * Pools Rectangle2D entities for one world. Each is activated with the screen size the pool
 * captured at construction and deactivated through the entity on release.
 */
using UnityEngine;

public class Rectangle2DPool : Pool<Rectangle2D>
{
    // Attributes
    protected World m_world;

    // Operations
    public Rectangle2DPool(World world, int nEstimatedMax)
        : base(nEstimatedMax)
    {
        m_world = world;
    }

    public override Rectangle2D AllocateNewDeactivated()
    {
        Rectangle2D entity = new Rectangle2D();
        entity.World = m_world;
        return entity;
    }

    public override void Activate(Rectangle2D entity)
    {
        entity.Activate(m_fScreenWidth, m_fScreenHeight);
    }

    public override void Deactivate(Rectangle2D entity)
    {
        entity.Deactivate();
    }
}
