/*
 * Base class for 3D game objects that pair gameplay data (side, health, radius, targeting and grid
 * links) with a Unity GameObject. Each constructed model takes a unique ID from a static counter.
 * Assigning GameObject reruns SetupMaterial, which caches the renderer material that TintColor
 * later writes to, so TintColor needs that material in place.
 */
using System.Collections.Generic;
using UnityEngine;

public class Model : Entity3D
{
    // Attributes
    static protected int ms_nNextUniqueID = 1;

    protected int m_nUniqueID;

    // Accessors

    static public int NextUniqueID { get { return ms_nNextUniqueID; } set { ms_nNextUniqueID = value; } }
    public int UniqueID { get { return m_nUniqueID; } }

    // Operations
    public Model()
    {
        // Post-increment: the first model gets 1 and the counter moves to 2. Setting NextUniqueID
        // restarts numbering from the given value, which can repeat IDs already handed out.
        m_nUniqueID = ms_nNextUniqueID++;
    }

    protected Material GetMaterial()
    {
        return m_material;
    }

    public override GameObject GameObject
    {
        get
        {
            return base.GameObject;
        }
        set
        {
            // The base setter runs first so that SetupMaterial searches the newly assigned object.
            base.GameObject = value;
            SetupMaterial();
        }
    }

    public void SetupMaterial()
    {
        // With no object there is nothing to search, and any material cached earlier is kept.
        if (GameObject == null)
        {
            return;
        }

        // A skinned renderer anywhere in the hierarchy is taken first. A MeshRenderer on the root
        // object then replaces it, because it is assigned afterward. If neither exists, m_material
        // is left unchanged.
        SkinnedMeshRenderer smR = GameObject.GetComponentInChildren<SkinnedMeshRenderer>();
        if (smR != null)
        {
            m_material = smR.material;
        }

        MeshRenderer mR = GameObject.GetComponent<MeshRenderer>();
        if (mR != null)
        {
            m_material = mR.material;     
        }
    }

    public Color TintColor
    {
        get
        {
            return m_tintColor;
        }
        set
        {
            // Writes to the material only when the helper reports a difference. The value goes to
            // both the main colour and the _TintColor property, covering shaders that read either
            // one.
            if (Global.Helper.ColoursAreDifferent(m_tintColor, value))
            {
                m_tintColor = value;
                Material mtrl = GetMaterial();
                mtrl.color = value;
                mtrl.SetColor("_TintColor", value);
            }
        }
    }

    public LinkedListNode<TargetingManager.VisualTarget> VisualTargetingNode { get { return m_visualTargetingNode; } set { m_visualTargetingNode = value; } }

    public LinkedListNode<Model> EffectiveTargetingNode { get { return m_effectiveTargetingNode; } set { m_effectiveTargetingNode = value; } }
    /// <summary>
    /// Derived from the effective targeting node rather than stored separately: a model counts as
    /// targeted while it has that list node.
    /// </summary>
    public bool Targeted { get { return m_effectiveTargetingNode != null; } }

    public bool CollisionEnabled { get { return m_bCollisionEnabled; } set { m_bCollisionEnabled = value; } }
    public FixedPoint Radius { get { return m_fRadius; } set { m_fRadius = value; } }
    
    public ESide Side { get { return m_eSide; } set { m_eSide = value; } }

    public FixedPoint HealthNow { get { return m_fHealthNow; } set { m_fHealthNow = value; } }
    public FixedPoint HealthMax { get { return m_fHealthMax; } set { m_fHealthMax = value; } }
    public FixedPoint Height { get { return m_fHeight; } set { m_fHeight = value; } }

    public FixedPoint DamageMult { get { return m_fDamageMult; } set { m_fDamageMult = value; } }
    public BoundingShape BoundingShape { get { return m_boundingShape; } set { m_boundingShape = value; } }
    public LinkedListNode<Model> SelectableNode { get { return m_selectableNode; } set { m_selectableNode = value; } }
    public int WarriorsAttackingCount { get { return m_nWarriorsAttackingCount; } set { m_nWarriorsAttackingCount = value; } }
    public SpaceGrid<Model>.ModelInGridData InGridData { get { return m_inGridData; } set { m_inGridData = value; } }

    protected Material m_material = null;
    protected LinkedListNode<TargetingManager.VisualTarget> m_visualTargetingNode = null;
    protected LinkedListNode<Model> m_effectiveTargetingNode = null;
    protected bool m_bTargeted = false;
    protected bool m_bCollisionEnabled = true;
    protected FixedPoint m_fRadius = 0;
    protected ESide m_eSide = ESide.Neutral;
    protected FixedPoint m_fHealthNow = 0;
    protected FixedPoint m_fHealthMax = 0;
    protected FixedPoint m_fHeight = 0;
    protected Color m_tintColor = Color.white;
    protected FixedPoint m_fDamageMult = 0;
    protected BoundingShape m_boundingShape = null;
    protected LinkedListNode<Model> m_selectableNode = null;
    protected int m_nWarriorsAttackingCount = 0;
    protected SpaceGrid<Model>.ModelInGridData m_inGridData = null;
}
