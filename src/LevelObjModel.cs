/*
 * Controls how a level object is drawn. Its highlighting state and two shading strengths feed
 * UpdateRendering, which picks a shader and a tint for the model. Each of those three setters
 * calls UpdateRendering only when the value actually changes. SwitchShader replaces the renderer's
 * shader only when the wanted one differs from the cached m_eShader. The tint goes through
 * Model.TintColor, so the model's material must already be set up.
 */
using UnityEngine;

public class LevelObjModel : Model
{
    // Enums
    public enum EHighlighting
    {
        None,
        ForceNoEffect,
        PotentialDropTarget,
        ActualDropTarget
    }

    protected enum EShader
    {
        Diffuse,
        SelfIlluminated
    }

    // Attributes
    protected ELevelObj m_eLevelObj = ELevelObj.Unknown;

    protected LevelObjSoul m_soul = null;
    protected WorldLevelObjManager.LevelObjNodes m_levelObjNodes = new WorldLevelObjManager.LevelObjNodes();

    protected bool m_bDestructable = false;
    protected FixedPoint m_fAITowerValue = new FixedPoint(1.0f);
    protected bool m_bCanBeHighlighted = true;

    protected EHighlighting m_eHighlighting = EHighlighting.None;
    protected FixedPoint m_fCollapseShadingStrength = 0;
    protected FixedPoint m_fDamageShadingStrength = 0;

    /// <summary>
    /// Cached shader choice. It starts at Diffuse, the enum's first value, so a first request for
    /// Diffuse does not touch the renderer.
    /// </summary>
    protected EShader m_eShader;

    // Accessors
    public ELevelObj LevelObj { get { return m_eLevelObj; } set { m_eLevelObj = value; } }
    public LevelObjSoul Soul { get { return m_soul; } set { m_soul = value; } }
    public WorldLevelObjManager.LevelObjNodes LevelObjNodes { get { return m_levelObjNodes; } set { m_levelObjNodes = value; } }
    public bool Destructable { get { return m_bDestructable; } set { m_bDestructable = value; } }
    public FixedPoint AITowerValue { get { return m_fAITowerValue; } set { m_fAITowerValue = value; } }
    public bool CanBeHighlighted { get { return m_bCanBeHighlighted; } set { m_bCanBeHighlighted = value; } }

    public EHighlighting Highlighting
    {
        get { return m_eHighlighting; }
        set
        {
            if (m_eHighlighting != value)
            {
                m_eHighlighting = value;
                UpdateRendering();
            }
        }
    }

    public FixedPoint CollapseShadingStrength
    {
        get { return m_fCollapseShadingStrength; }
        set
        {
            if (m_fCollapseShadingStrength != value)
            {
                m_fCollapseShadingStrength = value;
                UpdateRendering();
            }
        }
    }

    public FixedPoint DamageShadingStrength
    {
        get { return m_fDamageShadingStrength; }
        set
        {
            if (m_fDamageShadingStrength != value)
            {
                m_fDamageShadingStrength = value;
                UpdateRendering();
            }
        }
    }

    // Operations
    protected void UpdateRendering()
    {
        // Any collapse shading above zero overrides every highlighting state. Otherwise
        // highlighting chooses the look, and only None falls through to the damage tint. Example:
        // a CollapseShadingStrength of 0.5 gives the Diffuse shader and a colour halfway between
        // white and the collapsed colour.
        EShader eNeedShader;
        Color color;

        if (CollapseShadingStrength > 0)
        {
            eNeedShader = EShader.Diffuse;
            color = Color.Lerp(Color.white, Global.Consts.Battle.LevelObjs.Colour.Collapsed, CollapseShadingStrength.ToFloat());
        }
        else
        {
            switch (m_eHighlighting)
            {
                case EHighlighting.ForceNoEffect:
                    eNeedShader = EShader.Diffuse;
                    color = Global.Consts.Battle.Powerups.Colour.ForceNoEffect;
                    break;

                case EHighlighting.PotentialDropTarget:
                    eNeedShader = EShader.SelfIlluminated;
                    color = DropTargetsHighlight.ColorPotentialDropTarget;
                    break;

                case EHighlighting.ActualDropTarget:
                    eNeedShader = EShader.SelfIlluminated;
                    color = DropTargetsHighlight.ColorActualDropTarget;
                    break;

                // Covers None. A DamageShadingStrength of 0 leaves the tint plain white, and 1
                // gives the full damage colour.
                default:
                    eNeedShader = EShader.Diffuse;
                    color = Color.Lerp(Color.white, Global.Consts.Battle.LevelObjs.Colour.Damage, DamageShadingStrength.ToFloat());
                    break;
            }
        }

        SwitchShader(eNeedShader);
        TintColor = color;
    }

    protected void SwitchShader(EShader eNeedShader)
    {
        // Returning early avoids a Shader.Find lookup and a material change on every rendering
        // update that keeps the same shader.
        if (m_eShader == eNeedShader)
        {
            return;
        }

        // Uses the first MeshRenderer found on the object or its children. Renderer.material gives
        // this renderer its own material instance, so the shader change does not spread to other
        // objects sharing the asset.
        MeshRenderer renderer = GameObject.GetComponentInChildren<MeshRenderer>();
        switch (eNeedShader)
        {
            case EShader.Diffuse:
                renderer.material.shader = Shader.Find("Diffuse");
                break;

            case EShader.SelfIlluminated:
                renderer.material.shader = Shader.Find("Self-Illumin/Diffuse");
                break;
        }

        // Recorded only after the switch, so the cache matches what the renderer now uses.
        m_eShader = eNeedShader;
    }
}
