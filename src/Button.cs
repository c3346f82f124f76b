/*
 * A clickable wrapper around an Entity2D whose look is driven by a state machine. Each stable
 * state holds a ButtonState, and each transition state either shows one stable state or blends two
 * using that transition's formula and the button's phase. UpdateSurface picks or blends the state
 * for the current transition state and applies it to the entity. Hit tests use the entity's screen
 * area if it has one, otherwise a texture alpha test when CheckAlpha is set, otherwise an enlarged
 * rectangle. The click and manual-action events both pass ButtonSelectedEventArgs wrapping the
 * button.
 */
using System;
using UnityEngine;

// Button is any object that triggers an OnClickEvent
public class Button
{
    // Internal behaviour
    public enum EStableState
    {
        Initial,
        Normal,
        FadedOut,
        Vanished,
        Selected,
        Done,
        
        MAX
    }
    public enum ETransitionState
    {
        Initial,
        Appearing,
        Normal,
        Fading,
        FadedOut,
        Vanishing,
        Vanished,
        GoingDown,
        Selected,
        Finalizing,
        Done,

        MAX
    }
    public enum ETransitionFormula
    {
        Set,
        Linear,
        Square,
        InvSquare,

        MAX
    }

    // Internal behaviour
    protected ButtonState[]             m_allButtonStates = new ButtonState[(int)EStableState.MAX];
    /// <summary>
    /// One formula per transition state. Resting states use Set, which GetEffectFromFormula maps to
    /// Phase.MAX; moving states use Linear, except Appearing, which uses InvSquare.
    /// </summary>
    protected ETransitionFormula[]      m_allTransitionFormulas = new ETransitionFormula[(int)ETransitionState.MAX];
    
    // Internal usage
    protected Entity2D                  m_entity;
    private ETransitionState            m_eTransitionState;
    private Phase                       m_phase = new Phase();
    protected FixedPoint                m_fDelayBeforeAppearing = 0;
    protected bool                      m_bActive = true;
    /// <summary>
    /// Multiplies the half-size in the plain rectangle test, so a value above 1 widens the
    /// clickable box beyond the drawn entity.
    /// </summary>
    protected FixedPoint                m_fLargerSensitivityArea = Global.Consts.UI.Button.LargerSensitiveAreaScale;
    /// <summary>
    /// Texture pixels are read on the first alpha test and reused after that.
    /// </summary>
    protected Color32[]                 m_pixels;

    // External usage
    public event EventHandler           OnClickEvent;
    public event EventHandler           ManualActionEvent;
    protected FixedPoint                m_fFloatValue;
    protected UnityEngine.AudioClip     m_clickSound;                                       // Give a sound to the button

    /// <summary>
    /// Every stable state gets its own ButtonState, so that State(...) never returns null for any
    /// value below MAX.
    /// </summary>
    public Button(Entity2D entity)
    {    
        m_entity = entity;

        for (int i = 0; i < (int)EStableState.MAX; ++i)
        {
            m_allButtonStates[i] = new ButtonState();
        }

        m_allTransitionFormulas[(int)ETransitionState.Initial] = ETransitionFormula.Set;

        m_allTransitionFormulas[(int)ETransitionState.Appearing] = ETransitionFormula.InvSquare;
        m_allTransitionFormulas[(int)ETransitionState.Normal] = ETransitionFormula.Set;
        
        m_allTransitionFormulas[(int)ETransitionState.Fading] = ETransitionFormula.Linear;
        m_allTransitionFormulas[(int)ETransitionState.FadedOut] = ETransitionFormula.Set;

        m_allTransitionFormulas[(int)ETransitionState.Vanishing] = ETransitionFormula.Linear;
        m_allTransitionFormulas[(int)ETransitionState.Vanished] = ETransitionFormula.Set;
        
        m_allTransitionFormulas[(int)ETransitionState.GoingDown] = ETransitionFormula.Linear;
        m_allTransitionFormulas[(int)ETransitionState.Selected] = ETransitionFormula.Set;
        
        m_allTransitionFormulas[(int)ETransitionState.Finalizing] = ETransitionFormula.Linear;
        m_allTransitionFormulas[(int)ETransitionState.Done] = ETransitionFormula.Set;
    }
    
    public Entity2D Entity
    {
        get
        {
            return m_entity;
        }
        set
        {
            m_entity = value;
        }
    }

    public bool CheckAlpha { get; set; }
    
    // Have some extra data
    public FixedPoint FloatValue
    {
        get
        {
            return m_fFloatValue;
        }
        set
        {
            m_fFloatValue = value;
        }
    }
    public UnityEngine.AudioClip ClickSound
    {
        get
        {
            return m_clickSound;
        }
        set
        {
            m_clickSound = value;
        }
    }

    // Used to define the behaviour and interpolate the states
    public ButtonState State(EStableState eState)
    {
        return m_allButtonStates[(int)eState];
    }
    public ETransitionFormula[] AllTransitionFormulas
    {
        get
        {
            return m_allTransitionFormulas;
        }
        set
        {
            m_allTransitionFormulas = value;
        }
    }
    public ETransitionState TransitionState
    {
        get
        {
            return m_eTransitionState;
        }
        set
        {
            m_eTransitionState = value;
        }
    }
    public Phase Phase
    {
        get
        {
            return m_phase;
        }
        set
        {
            // Copies the value into the existing Phase instead of replacing the object, so
            // references taken from the getter stay in use.
            m_phase.Value = value.Value;
        }
    }
    public FixedPoint DelayBeforeAppearing
    {
        get
        {   
            return m_fDelayBeforeAppearing;
        }
        set
        {
            m_fDelayBeforeAppearing = value;
        }
    }
    
    public void RaiseOnClickEvent()
    {
        if (OnClickEvent != null)
        {
            EventArgs e = new RelatedButtons.ButtonSelectedEventArgs(this);
            OnClickEvent.Invoke(this, e);
        }
    }
    
    public void RaiseManualActionEvent()
    {
        if (ManualActionEvent != null)
        {
            EventArgs e = new RelatedButtons.ButtonSelectedEventArgs(this);
            ManualActionEvent.Invoke(this, e);
        }
    }

    public bool Active
    {
        get
        {
            return m_bActive;
        }
        set
        {
            m_bActive = value;
        }
    }
    
    public FixedPoint LargerSensitivityArea
    {
        get
        {
            return m_fLargerSensitivityArea;
        }
        set
        {
            m_fLargerSensitivityArea = value;
        }
    }
    
    public bool IsPointWithinArea(Vector2 vPos)
    {
        // Rounds to the nearest pixel before the integer test.
        return IsPointWithinArea(Mathf.RoundToInt(vPos.x), Mathf.RoundToInt(vPos.y));
    }
    
    public bool IsPointWithinArea(int nPosX, int nPosY)
    {
        // Inactive buttons never report a hit, whichever test would apply.
        if (!Active) return false;

        ScreenArea area = m_entity.ScreenArea;
        if (area != null)
        {
            return area.IsWithinArea(nPosX, nPosY);
        }
        
        // Check if we only want visible surface (for clouds for instance)
        if (CheckAlpha)
        {
            FixedPoint w = m_entity.Width * m_entity.Scale / 2f;
            FixedPoint h = m_entity.Height * m_entity.Scale / 2f;
        
            // Inside the scaled bounds, the point is converted to texture pixels by removing the
            // scale and FixX/FixY. With centre x 100, w 50 and scale 2 at FixX 1, screen x 70 maps
            // to pixel (70 - 50) / 2 = 10.
            if (MathFixed.Abs(nPosX - m_entity.CenterPos.x) <= w && MathFixed.Abs(nPosY - m_entity.CenterPos.y) <= h)
            {
                // "/m_fScale" to consider the reality
                int nTexPosX = MathFixed.FloorToInt((nPosX - (m_entity.CenterPos.x - w))/m_entity.Scale / Stage.FixX);
                int nTexPosY = MathFixed.FloorToInt((nPosY - (m_entity.CenterPos.y - h))/m_entity.Scale / Stage.FixY);

                // If on a transparent surface, no click
                if (IsTransparent(nTexPosX, nTexPosY))
                {
                    return false;
                }

                // Else, we clicked
                return true;
            }
            return false;
        }
        else
        {
            // Half-extent factor: with scale 1 and sensitivity 1.2, a 100-wide entity is hit
            // within 60 of its centre.
            FixedPoint w = m_entity.Scale * 0.5f * m_fLargerSensitivityArea;
            
            bool bResult = MathFixed.Abs(nPosX - m_entity.CenterPos.x) <= m_entity.Width * w 
                && MathFixed.Abs(nPosY - m_entity.CenterPos.y) <= m_entity.Height * w;
            
            return bResult;
        }
    }
    
    public void SetPositionForAllStates(FixedVector2 vPosition)
    {
        for (int i = 0; i < (int)EStableState.MAX; ++i)
        {
            EStableState eState = (EStableState)i;
            
            State(eState).Position = vPosition;
        }
    }
    public void SetAlphaForAllStates(FixedPoint fAlpha)
    {
        for (int i = 0; i < (int)EStableState.MAX; ++i)
        {
            EStableState eState = (EStableState)i;

            State(eState).Alpha = fAlpha;
        }
    }
    public void SetScaleForAllStates(FixedPoint fScale)
    {
        for (int i = 0; i < (int)EStableState.MAX; ++i)
        {
            EStableState eState = (EStableState)i;

            State(eState).Scale = fScale;
        }
    }
    public void MultScaleForAllStates(FixedPoint fMult)
    {
        for (int i = 0; i < (int)EStableState.MAX; ++i)
        {
            EStableState eState = (EStableState)i;

            State(eState).Scale *= fMult;
        }
    }
    public bool IsTransparent(int nTexPosX, int nTexPosY)
    {
        Sprite2D sprite = m_entity as Sprite2D;

        if (m_pixels == null) m_pixels = sprite.Texture.Texture.GetPixels32();
        
        // The row is flipped because the texture's pixel rows run from the bottom while screen y
        // grows downward. An index outside the array is treated as not transparent, so it counts
        // as a hit.
        int nPixelIndex = (sprite.Texture.Height - nTexPosY) * sprite.Texture.Width + nTexPosX;

        
        if (nPixelIndex >= m_pixels.Length || nPixelIndex < 0)
            return false;
        
        Color32 color = m_pixels[nPixelIndex];
        
        // Color32 alpha is a byte, so only an alpha of exactly 0 passes this test.
        if (color.a < 0.5f) return true;

        return false;
    }
    protected FixedPoint GetEffectFromFormula(Phase phase, ETransitionFormula eFormula)
    {
        switch (eFormula)
        {
        case ETransitionFormula.Linear:     return phase.Value;
        case ETransitionFormula.Square:     return phase.Value * phase.Value;
        // At phase 0.5, Linear gives 0.5, Square gives 0.25 (a slow start) and InvSquare gives
        // 0.75 (a slow finish). Set and any other value give Phase.MAX, meaning the full target
        // state.
        case ETransitionFormula.InvSquare:  return 1 - (1 - phase.Value) * (1 - phase.Value);
        default:                            return Phase.MAX;
        }
    }

    // Blend state assuming FromState.MAX = 1
    protected ButtonState BlendState(Button.EStableState eFromState, Button.EStableState eToState, Phase phase, ETransitionFormula eFormula)
    {
        FixedPoint fEffect = GetEffectFromFormula(phase, eFormula);
        
        return ButtonState.Blend(m_allButtonStates[(int)eFromState], m_allButtonStates[(int)eToState], fEffect);
    }
    
    // Set surface
    public void UpdateSurface()
    {
        ButtonState buttonState;

        // Vanishing and Finalizing blend with the inverted phase, while the other moving states
        // use the phase directly. An unknown state applies a fresh default ButtonState.
        switch (m_eTransitionState)
        {
        case ETransitionState.Initial:      buttonState = State(EStableState.Initial); break;

        case ETransitionState.Appearing:    buttonState = BlendState(EStableState.Initial, EStableState.Normal, m_phase, m_allTransitionFormulas[(int)ETransitionState.Appearing]); break;
        case ETransitionState.Normal:       buttonState = State(EStableState.Normal); break;

        case ETransitionState.Fading:       buttonState = BlendState(EStableState.Normal, EStableState.FadedOut, m_phase, m_allTransitionFormulas[(int)ETransitionState.Fading]); break;
        case ETransitionState.FadedOut:     buttonState = State(EStableState.FadedOut); break;
            
        case ETransitionState.Vanishing:    buttonState = BlendState(EStableState.FadedOut, EStableState.Vanished, m_phase.GetInvertedPhase(), m_allTransitionFormulas[(int)ETransitionState.Vanishing]); break;
        case ETransitionState.Vanished:     buttonState = State(EStableState.Vanished); break;
        
        case ETransitionState.GoingDown:    buttonState = BlendState(EStableState.Normal, EStableState.Selected, m_phase, m_allTransitionFormulas[(int)ETransitionState.GoingDown]); break;
        case ETransitionState.Selected:     buttonState = State(EStableState.Selected); break;

        case ETransitionState.Finalizing:   buttonState = BlendState(EStableState.Selected, EStableState.Done, m_phase.GetInvertedPhase(), m_allTransitionFormulas[(int)ETransitionState.Finalizing]); break;
        case ETransitionState.Done:         buttonState = State(EStableState.Done); break;

        default:                            buttonState = new ButtonState(); break;
        }

        buttonState.ApplyToEntity(m_entity);
    }
}
