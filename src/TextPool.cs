/*
 * Pools Text entities for one world, activating them with the screen size the pool captured and
 * deactivating them on release.
 */
using UnityEngine;

public class TextPool : Pool<Text>
{
    // Attributes
    protected World m_world;

    // Operations
    public TextPool(World world, int nEstimatedMax)
        : base(nEstimatedMax)
    {
        m_world = world;
    }

    public override Text AllocateNewDeactivated()
    {
        Text entity = new Text();
        entity.World = m_world;
        return entity;
    }

    public override void Activate(Text entity)
    {
        entity.Activate(m_fScreenWidth, m_fScreenHeight);
        // Clearing the value keeps a reused Text from showing what it last displayed.
        entity.Value = string.Empty;
    }

    public override void Deactivate(Text entity)
    {
        entity.Deactivate();
    }
}
