/*
 * Holds one target look of a button, made of a center position, a scale and an alpha. It can blend
 * two such looks by a phase and copy the result onto an Entity2D. Until a factory overwrites it, a
 * new state sits at the origin with Entity2D's default scale and fully visible alpha.
 */
using UnityEngine;


public class ButtonState
{
    /// <summary>
    /// Position is a struct field, so PositionX and PositionY can write its parts in place.
    /// </summary>
    protected FixedVector2 m_vPosition              = FixedVector2.zero;
    protected FixedPoint m_fScale                   = Entity2D.DEFAULT_NO_SCALE;
    protected FixedPoint m_fAlpha                   = Entity2D.DEFAULT_FULLY_VISIBLE;


    // Constructor //
    // ------------------------------------------------------------------------
    public ButtonState()
    {
    }

    public ButtonState( Vector2 vPosition, FixedPoint fScale, FixedPoint fAlpha )
    {
        m_vPosition = (FixedVector2) vPosition;
        m_fScale = fScale;
        m_fAlpha = fAlpha;
    }


    // Public [interface] methods //
    // ------------------------------------------------------------------------
    public FixedVector2 Position { 
        get {
            return m_vPosition;
        }
        set {
            m_vPosition = value;
        }
    }

    public FixedPoint PositionX { 
        get {
            return m_vPosition.x;
        }
        set {
            m_vPosition.x = value;
        }
    }

    public FixedPoint PositionY { 
        get {
            return m_vPosition.y;
        }
        set {
            m_vPosition.y = value;
        }
    }

    public FixedPoint Scale { 
        get {
            return m_fScale;
        }
        set {
            m_fScale = value;
        }
    }

    public FixedPoint Alpha { 
        get {
            return m_fAlpha;
        }
        set {
            m_fAlpha = value;
        }
    }


    // Useful Methods //
    // ------------------------------------------------------------------------
    public static ButtonState Blend( ButtonState fromState, ButtonState toState, FixedPoint fPhase )
    {
        // At either end of the phase the argument object itself is returned, not a copy. Writing
        // to the result then changes the stored state, so callers must treat the result as read
        // only.
        if( fPhase == Phase.MIN )
            return fromState;

        if( fPhase == Phase.MAX )
            return toState;

        // Between the ends, each of the four values is interpolated separately, and a new state is
        // allocated on each call.
        return new ButtonState(){
           Scale       = MathFixed.Lerp( fromState.Scale, toState.Scale, fPhase ),
           Alpha       = MathFixed.Lerp( fromState.Alpha, toState.Alpha, fPhase ),
           PositionX   = MathFixed.Lerp( fromState.PositionX, toState.PositionX, fPhase ),
           PositionY   = MathFixed.Lerp( fromState.PositionY, toState.PositionY, fPhase )
        };
    }

    /// <summary>
    /// Overwrites the entity's scale, alpha and center with this state's values.
    /// </summary>
    public void ApplyToEntity( Entity2D entity )
    {
        entity.Scale = m_fScale;
        entity.Alpha = m_fAlpha;
        entity.CenterPos = m_vPosition;
    }
}
