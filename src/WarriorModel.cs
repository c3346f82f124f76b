/*
 * Holds the state that affects how a warrior looks: visibility, drop-target highlighting, stone
 * skin, zombie, ghost, berserker, poison and death shading. It turns this state into a shader,
 * tint colour and texture on the warrior's skinned mesh. The setters for these states act only
 * when the value changes, then call UpdateRendering, which recomputes all three from the whole
 * state at once. SwitchShader and the m_texLast check apply a shader or texture only when it
 * differs from the one already applied.
 */
using UnityEngine;

public class WarriorModel : Model
{
    protected enum EShader
    {
        Diffuse,
        SelfIlluminated,
        Additive,
        TransparentDiffuse
    }

    public enum EHighlighting
    {
        None,
        ForceNoEffect,
        PotentialDropTarget,
        ActualDropTarget,
    }

    protected EWarrior m_eWarrior = EWarrior.Unknown;
    protected WarriorSoul m_soul;
    protected WorldWarriorsManager.WarriorNodes m_warriorNodes = new WorldWarriorsManager.WarriorNodes();
    /// <summary>
    /// The texture last put on the renderer. It starts null so the first UpdateRendering assigns
    /// one, and the death branch reuses it to keep whatever skin was showing.
    /// </summary>
    protected Texture2D m_texLast;
    protected Texture2D m_texNormal;
    protected Texture2D m_texStoneSkin;
    protected Texture2D m_texZombie;
    protected FixedPoint m_fMass = 0f;
    protected bool m_bVisible = true;
    protected bool m_bSummoned;
    private EHighlighting m_eHighlighting;
    /// <summary>
    /// The shader kind currently on the material, as tracked by SwitchShader.
    /// </summary>
    protected EShader m_eShader;
    protected bool m_bStoneSkin;
    protected bool m_bZombie;
    protected bool m_bGhost;
    protected bool m_bBerserker;
    protected bool m_bSprinting;
    protected FixedPoint m_fDeathShadingStrength = 0f;
    protected FixedPoint m_fPoisonBlinking = 0f;
    protected FixedPoint m_fPoisonShadingStrength = 0f;

    public WarriorModel()
    {
    }

    public EWarrior Warrior
    {
        get { return m_eWarrior; }
        set { m_eWarrior = value; }
    }

    public WarriorSoul Soul
    {
        get { return m_soul; }
        set { m_soul = value; }
    }

    public WorldWarriorsManager.WarriorNodes WarriorNodes
    {
        get { return m_warriorNodes; }
        set { m_warriorNodes = value; }
    }

    public void SetMaterial(Material material)
    {
        // Replaces the material on the first SkinnedMeshRenderer found on this object or its
        // children, then runs SetupMaterial.
        SkinnedMeshRenderer renderer = GameObject.GetComponentInChildren<SkinnedMeshRenderer>();
        renderer.material = material;
        SetupMaterial();
    }

    public void SetTexture(Texture2D texture)
    {
        m_texNormal = texture;
        UpdateRendering();
    }

    /// <summary>
    /// Setting TexStoneSkin or TexZombie doesn't refresh the renderer; a new texture appears on the
    /// next UpdateRendering.
    /// </summary>
    public Texture2D TexStoneSkin
    {
        get { return m_texStoneSkin; }
        set { m_texStoneSkin = value; }
    }

    public Texture2D TexZombie
    {
        get { return m_texZombie; }
        set { m_texZombie = value; }
    }

    public Texture GetTexture()
    {
        SkinnedMeshRenderer renderer = GameObject.GetComponentInChildren<SkinnedMeshRenderer>();
        // Reads the renderer's material, so the result is the texture actually applied rather than
        // m_texNormal.
        return renderer.material.mainTexture;
    }

    public FixedPoint Mass
    {
        get { return m_fMass; }
        set { m_fMass = value; }
    }

    public bool Summoned
    {
        get { return m_bSummoned; }
        set { m_bSummoned = value; }
    }

    public bool Visible
    {
        get { return m_bVisible; }
        set
        {
            if (m_bVisible != value)
            {
                m_bVisible = value;
                UpdateRendering();
            }
        }
    }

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

    public bool StoneSkin
    {
        get { return m_bStoneSkin; }
        set
        {
            if (m_bStoneSkin != value)
            {
                m_bStoneSkin = value;
                UpdateRendering();
            }
        }
    }

    public bool Zombie
    {
        get { return m_bZombie; }
        set
        {
            if (m_bZombie != value)
            {
                m_bZombie = value;
                UpdateRendering();
            }
        }
    }

    public FixedPoint DeathShadingStrength
    {
        get { return m_fDeathShadingStrength; }
        set
        {
            if (m_fDeathShadingStrength != value)
            {
                m_fDeathShadingStrength = value;
                UpdateRendering();
            }
        }
    }

    public FixedPoint PoisonBlinking
    {
        get { return m_fPoisonBlinking; }
        set
        {
            if (m_fPoisonBlinking != value) 
            {
                m_fPoisonBlinking = value;
                UpdateRendering();
            }
        }
    }

    public FixedPoint PoisonShadingStrength
    {
        get { return m_fPoisonShadingStrength; }
        set
        {
            if (m_fPoisonShadingStrength != value)
            {
                m_fPoisonShadingStrength = value;
                UpdateRendering();
            }
        }
    }

    public bool Ghost
    {
        get { return m_bGhost; }
        set
        {
            if (m_bGhost != value)
            {
                m_bGhost = value;
                UpdateRendering();
            }
        }
    }

    public bool Berserker
    {
        get { return m_bBerserker; }
        set
        {
            if (m_bBerserker != value)
            {
                m_bBerserker = value;
                UpdateRendering();
            }
        }
    }

    public bool Sprinting
    {
        get { return m_bSprinting; }
        set
        {
            if (m_bSprinting != value)
            {
                m_bSprinting = value;
                UpdateRendering();
            }
        }
    }

    protected void UpdateRendering()
    {
        // Starts from the current shader, the normal texture and white; each rule below may
        // override them.
        EShader shader = m_eShader;
        Texture2D texture = m_texNormal;
        Color colour = Color.white;

        // Poisoned warriors blend between the light and dark poison colours by PoisonBlinking; for
        // example, 0.5 gives the midpoint.
        if (PoisonShadingStrength > 0)
        {
            colour = Color.Lerp(Global.Consts.Battle.Warriors.PoisonedColourLight,
                                Global.Consts.Battle.Warriors.PoisonedColourDark,
                                PoisonBlinking.ToFloat());
        }

        // The berserker colour replaces any poison tint.
        if (Berserker)
        {
            colour = Global.Consts.Battle.Warriors.BerserkerColour;
        }

        // Ghost wins over every other state: an additive shader, a grey tint, the normal texture,
        // and an alpha that fades with death shading. For example, a DeathShadingStrength of 0.6
        // gives (1 − 0.6) × 0.25 = 0.1.
        if (Ghost)
        {
            shader = EShader.Additive;
            colour = new Color(0.25f, 0.25f, 0.25f, ((1 - DeathShadingStrength) * (FixedPoint)0.25f).ToFloat());
        }
        else if (DeathShadingStrength > 0)
        {
            // Shader
            shader = m_eShader == EShader.SelfIlluminated ? EShader.Diffuse : m_eShader;

            // Texture and Colour
            if (!Ghost)
            {
                // A dying warrior drops from self-illumination to diffuse but otherwise keeps its
                // shader. Its poison, berserker or white colour darkens towards the black-out
                // colour by DeathShadingStrength, and it keeps the last applied texture.
                // Drop-target highlighting still overrides the shader and colour.
                colour = Color.Lerp(colour, Global.Consts.Battle.Warriors.BlackOutBodyColour, DeathShadingStrength.ToFloat());
                texture = m_texLast;
                switch (m_eHighlighting)
                {
                    case EHighlighting.PotentialDropTarget:
                        shader = EShader.SelfIlluminated;
                        colour = DropTargetsHighlight.ColorPotentialDropTarget;
                        break;
                    case EHighlighting.ActualDropTarget:
                        shader = EShader.SelfIlluminated;
                        colour = DropTargetsHighlight.ColorActualDropTarget;
                        break;
                }
            }
        }
        else if (!Visible)
        {
            // Invisible warriors are drawn semi-transparent with the normal texture: alpha 0.3 as
            // a potential drop target, 0.4 as the actual one, and 0.15 otherwise.
            shader = EShader.TransparentDiffuse;
            texture = m_texNormal;
            switch (m_eHighlighting)
            {
                case EHighlighting.PotentialDropTarget:
                    colour = new Color(1.0f, 1.0f, 1.0f, 0.3f);
                    break;
                case EHighlighting.ActualDropTarget:
                    colour = new Color(1.0f, 1.0f, 1.0f, 0.4f);
                    break;
                default:
                    colour = new Color(1.0f, 1.0f, 1.0f, 0.15f);
                    break;
            }
        }
        else
        {
            // Stone skin takes priority over zombie when both are set.
            if (StoneSkin)
            {
                texture = m_texStoneSkin;
            }
            else if (Zombie)
            {
                texture = m_texZombie;
            }
            else
            {
                texture = m_texNormal;
            }
            switch (m_eHighlighting)
            {
                // ForceNoEffect uses the diffuse shader with its own colour, replacing any poison
                // or berserker tint.
                case EHighlighting.ForceNoEffect:
                    shader = EShader.Diffuse;
                    colour = Global.Consts.Battle.Powerups.Colour.ForceNoEffect;
                    break;
                case EHighlighting.PotentialDropTarget:
                    shader = EShader.SelfIlluminated;
                    colour = DropTargetsHighlight.ColorPotentialDropTarget;
                    break;
                case EHighlighting.ActualDropTarget:
                    shader = EShader.SelfIlluminated;
                    colour = DropTargetsHighlight.ColorActualDropTarget;
                    break;
                // With no highlighting, the shader falls back to Diffuse and the poison or
                // berserker colour is kept.
                default:
                    shader = EShader.Diffuse;
                    break;
            }
        }

        SwitchShader(shader);
        TintColor = colour;

        // The texture is reassigned only when it changes.
        if (texture != m_texLast)
        {
            SkinnedMeshRenderer renderer = GameObject.GetComponentInChildren<SkinnedMeshRenderer>();
            renderer.material.mainTexture = texture;
            m_texLast = texture;
        }
    }

    protected void SwitchShader(EShader eNeedShader)
    {
        // Returning early when the kind is unchanged avoids looking shaders up by name on every
        // refresh.
        if (m_eShader == eNeedShader)
        {
            return;
        }

        // In Unity, reading renderer.material gives this renderer its own material instance, so
        // these shader changes don't touch a material shared with other renderers.
        SkinnedMeshRenderer renderer = GameObject.GetComponentInChildren<SkinnedMeshRenderer>();

        switch (eNeedShader)
        {
            case EShader.TransparentDiffuse:
                renderer.material.shader = Shader.Find("Transparent/Diffuse");
                break;
            case EShader.Diffuse:
                renderer.material.shader = Shader.Find("Diffuse");
                break;
            case EShader.Additive:
                renderer.material.shader = Shader.Find("Particles/Additive");
                break;
            case EShader.SelfIlluminated:
                renderer.material.shader = Shader.Find("Self-Illumin/Diffuse");
                break;
        }

        m_eShader = eNeedShader;
    }
}
