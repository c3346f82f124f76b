/// <summary>
/// Shows a short label that rises from a point and fades out, with a resource icon to its left for
/// resource amounts. A Setup method creates the Text, and for resource amounts a Sprite2D, from
/// World. It also resets m_phase and fixes the start and end points. Each Update then advances
/// m_phase, derives alpha and a bounce scale from it, and repositions through UpdatePosition (world
/// point projected by the active camera) or UpdatePosition2D (screen point). Battle, World and
/// Depth must be set before Setup, because Setup reads them.
/// </summary>
public class FlyingResourcesText {
    protected Battle m_battle;
    protected World m_world;
    /// <summary>
    /// Shared with the owner. Update adds this object here once the phase reaches its maximum, so
    /// it must be set before then or the Add call throws on a null list.
    /// </summary>
    protected System.Collections.Generic.List<object> m_oldFlyingResourcesTextList;
    protected FixedVector3 m_vPositionFrom;
    protected FixedVector3 m_vPositionTo;
    protected Text m_text;
    protected Sprite2D m_resourceIcon;
    /// <summary>
    /// Copied into the text and icon at Setup time, so changing Depth afterwards does not affect
    /// labels already created.
    /// </summary>
    protected int m_nDepth;
    protected FixedVector2 m_vPosition2DFrom;
    protected bool m_is2D;
    /// <summary>
    /// Animation progress. The setups reset it to Phase.MIN, and Deactivate pins it at Phase.MAX,
    /// which makes Update return immediately.
    /// </summary>
    protected Phase m_phase  = new Phase();
    /// <summary>
    /// Text scale reached after the bounce. Update multiplies it by the squared bounce factor, so
    /// any scale a Setup writes straight to the text is replaced on the first Update.
    /// </summary>
    protected FixedPoint m_nTextScaleMax  = (FixedPoint)1f;

    public FlyingResourcesText ()
    {
    }

    public Battle Battle {
        get {
            return m_battle;
        }
        set {
            m_battle = value;
        }
    }
    public World World {
        get {
            return m_world;
        }
        set {
            m_world = value;
        }
    }
    public System.Collections.Generic.List<object> OldFlyingResourcesTextList {
        get {
            return m_oldFlyingResourcesTextList;
        }
        set {
            m_oldFlyingResourcesTextList = value;
        }
    }

    public int Depth {
        get {
            return m_nDepth;
        }
        set {
            m_nDepth = value;
        }
    }
    public void SetupPositveTextFlyUp(FixedVector3 vPosition, string strText)
    {
        m_phase.Value = Phase.MIN;

        m_vPositionFrom = vPosition;
        m_is2D = false;
        m_vPositionTo = vPosition + new FixedVector3(FixedPoint.Zero, FixedPoint.Zero, Global.Consts.UI.FlyingResourcesText.FlyHeight);
        m_nTextScaleMax = (FixedPoint)0.5f;

        m_text = m_world.Texts.Create();
        m_text.Font = m_battle.CommonElements.FontSmall;
        m_text.Value = strText;
        m_text.ResizeToFitTextFixNoStretch();
        m_text.Depth = m_nDepth;
        m_text.Colour = (m_battle.Game.SharedState.Side == ESide.Order) ? (Global.Consts.UI.FontColour.LevelUpOrder) : (Global.Consts.UI.FontColour.LevelUpChaos);

        // With no icon, UpdatePosition centres the text on the point instead of laying out text
        // and icon side by side.
        m_resourceIcon = null;

        UpdatePosition();
    }

    /// <summary>
    /// Numeric label rising by FlyHeight. A non-zero amount gets a sign that depends on the
    /// viewer's side: 7 becomes "-7" for Order and "+7" otherwise, while 0 stays "0".
    /// </summary>
    public void SetupDamage(FixedVector3 vPosition, int nQuantity)
    {
        m_phase.Value = Phase.MIN;

        m_vPositionFrom = vPosition;
        m_is2D = false;
        m_vPositionTo = vPosition + new FixedVector3(FixedPoint.Zero, FixedPoint.Zero, Global.Consts.UI.FlyingResourcesText.FlyHeight);

        string strQuantity = nQuantity.ToString();
        if (nQuantity != 0)
        {
            if (m_battle.Game.SharedState.Side == ESide.Order)
            {
                strQuantity = "-" + strQuantity;
            }
            else
            {
                strQuantity = "+" + strQuantity;
            }
        }

        m_nTextScaleMax = (FixedPoint)0.575f;

        m_text = m_world.Texts.Create();
        m_text.Font = m_battle.CommonElements.FontResources;
        m_text.Value = strQuantity;
        m_text.ResizeToFitTextFixNoStretch();
        m_text.Scale = (FixedPoint)0.71875f;
        m_text.Depth = m_nDepth;
        m_text.Colour = Global.Consts.UI.FontColour.RageRes;

        m_resourceIcon = null;

        UpdatePosition();
    }

    /// <summary>
    /// Builds only the text label. It neither resets m_phase nor sets m_vPosition2DFrom, so the 2D
    /// Setup overload does both around this call and then rewrites the value and colour.
    /// </summary>
    public void Setup2DPos(FixedVector2 pos, int value)
    {
        m_nTextScaleMax = (FixedPoint)0.575f;

        m_text = m_world.Texts.Create();
        m_text.Font = m_battle.CommonElements.FontResources;
        m_text.Value = value.ToString();
        m_text.ResizeToFitTextFixNoStretch();
        m_text.Scale = (FixedPoint)0.71875f;
        m_text.Depth = m_nDepth;
        m_text.Colour = Global.Consts.UI.FontColour.RageRes;
    }

    /// <summary>
    /// Resource amount at a world point, shown with its icon. SetupDamage supplies the phase, path,
    /// font and scale maximum. The sign is then rebuilt so only positive values get "+": 4 becomes
    /// "+4", while -3 keeps the "-" from ToString.
    /// </summary>
    public void Setup(FixedVector3 vPosition, EBattleResource eResource, int nQuantity)
    {
        SetupDamage(vPosition, nQuantity);

        m_text.Colour = (m_battle.Game.SharedState.Side == ESide.Order) ? (Global.Consts.UI.FontColour.DefaultOrder) : (Global.Consts.UI.FontColour.DefaultChaos);
        m_text.Scale = (FixedPoint)0.71875f;
        m_text.Value = ((nQuantity > 0) ? "+" : string.Empty) + nQuantity.ToString();

        m_resourceIcon = m_world.Sprites.Create();
        // The texture is picked by the enum's integer value, so m_texAllResources needs an entry
        // at that index.
        m_resourceIcon.Texture = m_battle.m_texAllResources[(int)eResource];
        m_resourceIcon.ResizeToTextureFixNoStretch();
        m_resourceIcon.Depth = m_nDepth;
        m_resourceIcon.Scale = (FixedPoint)0.6f;

        // Rage and Faith replace the side colour set above; any other resource keeps the side
        // default.
        switch (eResource)
        {
            case EBattleResource.Rage:
                m_text.Colour = Global.Consts.UI.FontColour.RageRes;
                break;
            case EBattleResource.Faith:
                m_text.Colour = Global.Consts.UI.FontColour.FaithResForOrder;
                break;
        }

        UpdatePosition();
    }
    public void Setup(FixedVector2 vPosition, EBattleResource eResource, int nQuantity, bool is2D)
    {
        m_is2D = is2D;
        m_phase.Value = Phase.MIN;
        Setup2DPos(vPosition, nQuantity);
        m_vPosition2DFrom = vPosition;

        m_text.Colour = (m_battle.Game.SharedState.Side == ESide.Order) ? (Global.Consts.UI.FontColour.DefaultOrder) : (Global.Consts.UI.FontColour.DefaultChaos);
        m_text.Scale = (FixedPoint)0.71875f;
        m_text.Value = ((nQuantity > 0) ? "+" : string.Empty) + nQuantity.ToString();

        m_resourceIcon = m_world.Sprites.Create();
        m_resourceIcon.Texture = m_battle.m_texAllResources[(int)eResource];
        m_resourceIcon.ResizeToTextureFixNoStretch();
        m_resourceIcon.Depth = m_nDepth;
        m_resourceIcon.Scale = (FixedPoint)0.6f;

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
    /// Acts only while a text exists, so a second call does nothing. Pinning the phase at MAX makes
    /// Update return early, before its end-of-animation check.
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

    protected void UpdatePosition()
    {
        // For phases from 0 to 1 this averages p and p squared. At 0.5 it gives (0.5 + 0.25) / 2 =
        // 0.375, so the rise starts slowly and speeds up.
        FixedPoint nXZInterpolationValue = MathFixed.Lerp(m_phase.Value, m_phase.Value * m_phase.Value, FixedPoint.Half);		// XZ interpolation is quadratic interpolation
        FixedVector3 vWorldPosition = FixedVector3.Lerp(m_vPositionFrom, m_vPositionTo, nXZInterpolationValue);

        // When projection yields null, both visuals turn fully transparent and keep their last
        // positions.
        FixedVector2? vScreenPosition = m_world.ActiveCamera.GetWorldToScreen(vWorldPosition);

        if (vScreenPosition == null )
        {
            m_text.Alpha = FixedPoint.Zero;
            if (m_resourceIcon != null)
            {
                m_resourceIcon.Alpha = FixedPoint.Zero;
            }
            return;
        }

        // The text centre shifts right by half the icon's scaled width, and the icon centre shifts
        // left by half the text's scaled width plus one twenty-fourth of its own. Example: an icon
        // 48 wide at scale 0.6 (28.8) and text 40 wide at scale 0.5 (20) put the text at x + 14.4
        // and the icon at x − 10 − 1.2.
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

    protected void UpdatePosition2D()
    {
        FixedPoint nXZInterpolationValue = MathFixed.Lerp(m_phase.Value, m_phase.Value * m_phase.Value, FixedPoint.Half);		// XZ interpolation is quadratic interpolation
        FixedVector2 vWorldPosition = FixedVector2.Lerp(m_vPosition2DFrom, m_vPosition2DFrom + new FixedVector2(FixedPoint.Zero, (FixedPoint)30f), nXZInterpolationValue);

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

        m_phase.Increment(fDeltaTime, Global.Consts.UI.FlyingResourcesText.AnimationDuration);
        // Alpha stays at fAlphaMult until InvValue drops below FadeOutPercentage, then falls in
        // proportion. With FadeOutPercentage 0.2 and InvValue 0.05, alpha is 0.25 × fAlphaMult.
        FixedPoint nAlpha = ((m_phase.InvValue < Global.Consts.UI.FlyingResourcesText.FadeOutPercentage) ? (m_phase.InvValue / Global.Consts.UI.FlyingResourcesText.FadeOutPercentage) : FixedPoint.One) * fAlphaMult;

        FixedPoint nScale = FixedPoint.One;
        // The bounce covers only the first ScaleBouncePercentage of the phase, remapped into its
        // own Phase. Afterwards nScale stays 1, so the text rests at m_nTextScaleMax and the icon
        // at 0.6.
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
            m_resourceIcon.Scale = nScale * nScale * (FixedPoint)0.6f;
        }

        // 2D labels use screen coordinates directly instead of the world-space placement.
        if (m_is2D)
        {
            UpdatePosition2D(); 
        }
        else
        {
            UpdatePosition();
        }

        // Checked after the last alpha, scale and position are applied. The owner destroys the
        // object on its next Update.
        if (m_phase.IsAtMax() == true)
        {
            m_oldFlyingResourcesTextList.Add(this);
        }
    }
}
