/*
 * Screen-space variant of the rising label. Setup creates a text and a resource icon at a screen
 * point. Each Update advances m_phase, fades and bounces both visuals, and moves them along y with
 * UpdatePosition2D. It uses larger scales than the world-space label but shares its timing
 * constants. Battle, World and Depth must be set before Setup, and OldFlyingResourcesTextList must
 * be set before the animation ends, because Update adds the object to it then.
 */
using System.Collections.Generic;

public class FlyingResourcesText2D
{
    protected Battle m_battle;
    protected World m_world;
    protected List<object> m_oldFlyingResourcesTextList;
    protected FixedVector3 m_vPositionFrom;
    protected FixedVector3 m_vPositionTo;
    protected Text m_text;
    protected Sprite2D m_resourceIcon;
    protected int m_nDepth;
    protected FixedVector2 m_vPosition2DFrom;
    protected Phase m_phase = new Phase();
    protected FixedPoint m_nTextScaleMax = (FixedPoint)1f;

    public FlyingResourcesText2D()
    {
    }

    public Battle Battle
    {
        get
        {
            return m_battle;
        }
        set
        {
            m_battle = value;
        }
    }

    public World World
    {
        get
        {
            return m_world;
        }
        set
        {
            m_world = value;
        }
    }

    public List<object> OldFlyingResourcesTextList
    {
        get
        {
            return m_oldFlyingResourcesTextList;
        }
        set
        {
            m_oldFlyingResourcesTextList = value;
        }
    }

    public int Depth
    {
        get
        {
            return m_nDepth;
        }
        set
        {
            m_nDepth = value;
        }
    }
  
    /// <summary>
    /// Resets the phase, creates the text and places it once. Setup assigns m_vPosition2DFrom only
    /// after this call, then places the label again.
    /// </summary>
    public void Setup2DPos(FixedVector2 pos, int value)
    {
        m_phase.Value = Phase.MIN;

        m_nTextScaleMax = (FixedPoint)1.2f;

        m_text = m_world.Texts.Create();
        m_text.Font = m_battle.CommonElements.FontResources;
        m_text.Value = value.ToString();
        m_text.ResizeToFitTextFixNoStretch();

        m_text.Scale = (FixedPoint)0.7f;


        m_text.Depth = m_nDepth;
        m_text.Colour = Global.Consts.UI.FontColour.RageRes;

        UpdatePosition2D();
    }

    /// <summary>
    /// Only positive amounts get "+": 5 shows "+5", -5 shows "-5" and 0 shows "0". Rage and Faith
    /// then override the side colour.
    /// </summary>
    public void Setup(FixedVector2 vPosition, EBattleResource eResource, int nQuantity)
    {
        Setup2DPos(vPosition, nQuantity);
        m_vPosition2DFrom = vPosition;

        m_text.Colour = (m_battle.Game.SharedState.Side == ESide.Order) ? (Global.Consts.UI.FontColour.DefaultOrder) : (Global.Consts.UI.FontColour.DefaultChaos);
        // Initial scales only. From the first Update on, the text uses the squared bounce factor
        // times m_nTextScaleMax (1.2), and the icon uses the same factor times 1.2 instead of 1.5.
        m_text.Scale = (FixedPoint)1.2f;
        m_text.Value = ((nQuantity > 0) ? "+" : string.Empty) + nQuantity.ToString();

        m_resourceIcon = m_world.Sprites.Create();
        m_resourceIcon.Texture = m_battle.m_texAllResources[(int)eResource];
        m_resourceIcon.ResizeToTextureFixNoStretch();
        m_resourceIcon.Depth = m_nDepth;
        m_resourceIcon.Scale = (FixedPoint)1.5f;
        m_resourceIcon.ResetScale();
        switch (eResource)
        {
            case EBattleResource.Rage:
                m_text.Colour = Global.Consts.UI.FontColour.RageRes;
                break;
            case EBattleResource.Faith:
                m_text.Colour = Global.Consts.UI.FontColour.FaithResForOrder;
                break;
        }

        UpdatePosition2D();
    }

    /// <summary>
    /// Does nothing when no text exists. Otherwise it frees both visuals and pins the phase at MAX
    /// so Update returns at once.
    /// </summary>
    public void Deactivate()
    {
        if (m_text != null)
        {
            m_world.Texts.Destroy(m_text);
            m_text = null;

            if (m_resourceIcon != null)
            {
                m_world.Sprites.Destroy(m_resourceIcon);
                m_resourceIcon = null;
            }

            m_phase.Value = Phase.MAX;
        }
    }

    protected void UpdatePosition2D()
    {
        // With weight 0.5 the blend is 0.35 × phase. At full phase the label has covered 0.35 of
        // the 120 × Stage.FixNoStretch offset, which is 42 × Stage.FixNoStretch toward smaller y.
        FixedPoint nXZInterpolationValue = MathFixed.Lerp(m_phase.Value*(FixedPoint)0.2, m_phase.Value * (FixedPoint)0.5f, (FixedPoint)0.5);
        FixedVector2 vWorldPosition = FixedVector2.Lerp(m_vPosition2DFrom, m_vPosition2DFrom - new FixedVector2(FixedPoint.Zero, (FixedPoint)120f * Stage.FixNoStretch), nXZInterpolationValue);

        FixedVector2? vScreenPosition = vWorldPosition;

        if (vScreenPosition == null)
        {
            m_text.Alpha = FixedPoint.Zero;
            if (m_resourceIcon != null)
            {
                m_resourceIcon.Alpha = FixedPoint.Zero;
            }
            return;
        }

        if (m_resourceIcon != null)
        {
            m_text.CenterPos = new FixedVector2(vScreenPosition.Value.x + m_resourceIcon.Width * m_resourceIcon.Scale / 2, vScreenPosition.Value.y);
            m_resourceIcon.CenterPos = new FixedVector2(vScreenPosition.Value.x - m_text.Width * m_text.Scale / 2 - m_resourceIcon.Width * m_resourceIcon.Scale / 24, vScreenPosition.Value.y);
        }
        else
        {
            m_text.CenterPos = vScreenPosition.Value;
        }
    }

    public void Update(FixedPoint fDeltaTime, FixedPoint fAlphaMult)
    {
        if (m_phase.IsAtMax() == true)
        {
            return;
        }

        // Stops an object whose Setup has not run from writing to a null text below.
        if (m_text == null)
            return;

        m_phase.Increment(fDeltaTime, Global.Consts.UI.FlyingResourcesText.AnimationDuration);
        FixedPoint nAlpha = ((m_phase.InvValue < Global.Consts.UI.FlyingResourcesText.FadeOutPercentage) ? (m_phase.InvValue / Global.Consts.UI.FlyingResourcesText.FadeOutPercentage) : FixedPoint.One) * fAlphaMult;

        FixedPoint nScale = FixedPoint.One;
        // Same fade and bounce as the world-space label. The bounce factor is squared before
        // scaling and stays 1 after the bounce window.
        if (m_phase.Value < Global.Consts.UI.FlyingResourcesText.ScaleBouncePercentage)
        {
            Phase scaleBouncePhase = new Phase(m_phase.Value / Global.Consts.UI.FlyingResourcesText.ScaleBouncePercentage);
            nScale = scaleBouncePhase.Value + scaleBouncePhase.InvValue * MathFixed.Sin(((FixedPoint)1 - scaleBouncePhase.InvValue * scaleBouncePhase.InvValue) * MathFixed.PI * (FixedPoint)0.725f);
        }

        m_text.Alpha = nAlpha;
        m_text.Scale = nScale * nScale * m_nTextScaleMax;

        if (m_resourceIcon != null)
        {
            m_resourceIcon.Alpha = nAlpha;
            m_resourceIcon.Scale = nScale * nScale * (FixedPoint)1.2f;
        }

        UpdatePosition2D();

        // The owner destroys objects in this list at the start of its next Update.
        if (m_phase.IsAtMax() == true)
        {
            m_oldFlyingResourcesTextList.Add(this);
        }
    }
}
