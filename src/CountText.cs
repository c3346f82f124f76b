

/// <summary> Number text with animation </summary>
public class CountText
{
    protected Text m_text;
    protected bool m_bZoomOnGreaterValue;

    /// <summary>
    /// int.MinValue acts as a "never set" value, so the first real assignment always differs from
    /// it and updates the text.
    /// </summary>
    protected int m_nValue = int.MinValue;
    protected Phase m_flashPhase = new Phase(Phase.MIN);
    /// <summary>
    /// The phase starts at max, so no zoom plays until PlayZoomAnimation resets it.
    /// </summary>
    protected Phase m_zoomPhase = new Phase(Phase.MAX);

    protected FixedPoint m_fMaxZoom = Global.Consts.UI.CountText.MaxZoom.Default;
    protected FixedPoint m_fScale = 1.0f;
    /// <summary>
    /// The text flashes while Value equals this. int.MinValue effectively turns flashing off.
    /// </summary>
    protected int m_nFlashValue = int.MinValue;


    public CountText(Battle match, int nDepth)
    {
        m_text = match.Game.World.Texts.Create();
        m_text.Font = match.CommonElements.FontResources;

        m_text.Colour = match.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.DefaultOrder
                                                                   : Global.Consts.UI.FontColour.DefaultChaos;
        m_text.Depth = nDepth;
        Update(0);
    } // end CountText()


    /// <summary> Get Text object </summary>
    public Text Text
    {
        get { return m_text; }
    } // end Text()


    /// <summary> FixedPoint of zoom when count plus (greater) </summary>
    public FixedPoint MaxZoom
    {
        get { return m_fMaxZoom; }
        set { m_fMaxZoom = value; }
    } // end MaxZoom()


    /// <summary> Scale of all text, without zoom animation </summary>
    public FixedPoint Scale
    {
        get { return m_fScale; }
        set
        {
            m_fScale = value;
            // A zero delta reapplies the scale with the current zoom, without moving the animation
            // forward.
            UpdateScale(0);
        }
    } // end Scale()


    /// <summary> Zoom (bigger font) then value is greater </summary>
    public bool ZoomOnGreaterValue
    {
        get { return m_bZoomOnGreaterValue; }
        set { m_bZoomOnGreaterValue = value; }
    } // end ZoomOnGreaterValue()


    /// <summary> Get \ Set flash value </summary>
    public int FlashValue
    {
        get { return m_nFlashValue; }
        set { m_nFlashValue = value; }
    }
    

    /// <summary> Get \ Set count value </summary>
    public int Value
    {
        get { return m_nValue; }
        set
        {
            if (m_nValue != value)
            {
                // Only increases trigger the zoom, and the first assignment from int.MinValue
                // counts as an increase.
                if (value > m_nValue && m_bZoomOnGreaterValue)
                    PlayZoomAnimation();

                m_nValue = value;
                m_text.Value = value.ToString();
                ResizeToFitValue();
            }
        }
    } // end Value()


    /// <summary> Show that this number is not active (e.q. Critical slots resources) </summary>
    public void Disable()
    {
        // A leading '-' marks the disabled state. A negative Value would also look disabled to
        // Enable and Disable.
        if (m_text.Value.Length == 0 || m_text.Value[0] != '-')
        {
            m_text.Value = "-";
            ResizeToFitValue();
        }
    }


    /// <summary> Show that this number is active </summary>
    public void Enable()
    {
        if (m_text.Value.Length > 0 && m_text.Value[0] == '-')
        {
            // Restores the stored number. Value is not changed while the text shows "-".
            m_text.Value = Value.ToString();
            ResizeToFitValue();
        }
    }


    /// <summary> Resize text to fit its value </summary>
    public void ResizeToFitValue()
    {
        m_text.ResizeToFitTextFixNoStretch();
    }
    

    /// <summary> Play zoom animation </summary>
    public void PlayZoomAnimation()
    {
        m_zoomPhase.Value = Phase.MIN;
    }

    
    /// <summary> Setup CenterPos </summary>
    public FixedVector2 CenterPos
    {
        set { m_text.CenterPos = value; }
    } // end CenterPos()


    /// <summary> Update animation of alpha </summary>
    protected void UpdateAlpha(FixedPoint fDeltaTime)
    {
        bool bNeedFlash = m_nFlashValue == m_nValue;
        if (bNeedFlash)
        {
            m_flashPhase.IncrementCycled(fDeltaTime, Global.Consts.Battle.Resources.MaxLimit.FlashDuration);
            // A sine over half a cycle goes 0 to 1 to 0, so the alpha pulses between FlashMinAlpha
            // and 1 once per FlashDuration.
            FixedPoint fFlashAlpha = MathFixed.Sin(m_flashPhase.Value * MathFixed.PI);
            m_text.Alpha = MathFixed.Lerp(Global.Consts.Battle.Resources.MaxLimit.FlashMinAlpha, 1.0f, fFlashAlpha);
        }
        else
            m_text.Alpha = 1.0f;
    } // end UpdateAlpha()


    protected void UpdateScale(FixedPoint fDeltaTime)
    {
        m_zoomPhase.Increment(fDeltaTime, Global.Consts.UI.CountText.ZoomAnimationDuration);
        // The zoom peaks at MaxZoom in the middle of the animation and returns to 1 at its end,
        // multiplied by the base Scale.
        m_text.Scale = m_fScale * MathFixed.Lerp(1.0f, m_fMaxZoom, MathFixed.Sin(m_zoomPhase.Value * MathFixed.PI));
    }

    /// <summary> Update count text: for play animation </summary>
    public void Update(FixedPoint fDeltaTime)
    {
        UpdateAlpha(fDeltaTime);
        UpdateScale(fDeltaTime);
    }
} // end CountText
