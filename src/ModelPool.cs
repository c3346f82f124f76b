/*
 * Pools Model instances backed by clones of one prefab. The clone's GameObject active flag is
 * switched on when a model is handed out and off when it is released.
 */
using System;
using UnityEngine;

public class ModelPool : Pool<Model>
{
    // Attributes
    protected World m_world;
    protected GameObject m_prfbObj;

    // Operations
    public ModelPool(World world, GameObject prfbObj, int nEstimatedMax)
        : base(nEstimatedMax)
    {
        m_world = world;
        m_prfbObj = prfbObj;
    }

    public override Model AllocateNewDeactivated()
    {
        Model entity = new Model();
        entity.World = m_world;
        // Assigning GameObject triggers Model.SetupMaterial on the new clone. The name is reset to
        // the prefab's because Unity appends a clone suffix to instantiated objects.
        entity.GameObject = (GameObject)UnityEngine.Object.Instantiate(m_prfbObj);
        entity.GameObject.name = m_prfbObj.name;
        entity.GameObject.active = false;
        return entity;
    }

    public override void Activate(Model model)
    {
        model.GameObject.active = true;
    }

    public override void Deactivate(Model model)
    {
        model.GameObject.active = false;
    }
}
