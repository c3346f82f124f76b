/*
 * Shows a row made of a "+" text, an icon sprite and a number text, created in a world at one
 * depth. The row starts centred on the screen. Visible shows or hides all three through their
 * alpha, and the CenterPos setter lays them out left to right around a centre point from their
 * scaled widths.
 */
using UnityEngine;

public class BenefitsInfo
{
    protected Text              m_textPlus;
    protected Sprite2D          m_spriteIcon;
    protected Text              m_textNumber;
    protected FixedVector2      m_vCenterPos;
    protected bool              m_bTextPlusVisible = true;
    protected bool              m_bVisible = true;
    
    /// <summary>
    /// Each part is sized to its content before scaling (texts 0.7, icon 0.5). The final CenterPos
    /// assignment needs those sizes to compute the layout, so it must come last.
    /// </summary>
    public BenefitsInfo(World world, FastTexture texIcon, AngelFont font, Color textColour, int nNumber, int nDepth)
    {
        m_textPlus = world.Texts.Create();
        m_textPlus.Font = font;
        m_textPlus.Value = "+";
        m_textPlus.ResizeToFitTextFixNoStretch();
        m_textPlus.Depth = nDepth;
        m_textPlus.Scale = 0.7f;
        m_textPlus.Colour = textColour;

        m_spriteIcon = world.Sprites.Create();
        m_spriteIcon.Texture = texIcon;
        m_spriteIcon.ResizeToTextureFixNoStretch();
        m_spriteIcon.Depth = nDepth;
        m_spriteIcon.Scale = 0.5f;

        m_textNumber = world.Texts.Create();
        m_textNumber.Font = font;
        m_textNumber.Value = nNumber.ToString();
        m_textNumber.ResizeToFitTextFixNoStretch();
        m_textNumber.Depth = nDepth;
        m_textNumber.Scale = 0.7f;
        m_textNumber.Colour = textColour;

        CenterPos = new Vector2(Stage.ScreenWidth / 2, Stage.ScreenHeight / 2);
    }

    public Sprite2D SpriteIcon
    {
        get
        {
            return m_spriteIcon;
        }
        set
        {
            m_spriteIcon = value;
        }
    }

    public bool TextPlusVisible
    {
        get
        {
            return m_bTextPlusVisible;
        }
        // Stores the flag and sets the plus text's alpha to 0 whatever the value. The flag only
        // takes effect when Visible is next set to true.
        set
        {
            m_bTextPlusVisible = value;
            m_textPlus.Alpha = 0;
        }
    }

    public bool Visible
    {
        get
        {
            return m_bVisible;
        }
        set
        {
            m_bVisible = value;
            if (value)
            {
                m_textPlus.Alpha    = m_bTextPlusVisible ? 1 : 0;
                m_spriteIcon.Alpha  = 1;
                m_textNumber.Alpha  = 1;
            }
            else
            {
                m_textPlus.Alpha   = 0;
                m_spriteIcon.Alpha = 0;
                m_textNumber.Alpha = 0;
            }
        }
    }

    public FixedVector2 CenterPos
    {
        get
        {
            return m_vCenterPos;
        }
        set
        {
            m_vCenterPos = value;

            // The total width is plus + gap + icon + gap + number. The plus centre is left edge +
            // P/2 = c + (P - T)/2, the number centre is c + (T - N)/2, and the icon centre works
            // out to c + (P - N)/2. With P 10, I 20, N 30 and gaps of 2, T is 64 and the centres
            // fall at -27, -10 and 17, with the icon also shifted by -3 * FixNoStretch in y.
            FixedPoint fSpace = 2 * Stage.FixNoStretch;
        
            FixedPoint fPlusWidth   = m_textPlus.Width * m_textPlus.Scale;
            FixedPoint fIconWidth   = m_spriteIcon.Width * m_spriteIcon.Scale;
            FixedPoint fNumberWidth = m_textNumber.Width * m_textNumber.Scale;
            
            FixedPoint fTotalWidth = fPlusWidth + fSpace
                                   + fIconWidth + fSpace
                                   + fNumberWidth;
        
            m_textPlus.CenterPos = m_vCenterPos   + new FixedVector2((fPlusWidth - fTotalWidth)/2, 0);
            m_spriteIcon.CenterPos = m_vCenterPos + new FixedVector2((fPlusWidth - fNumberWidth)/2, - 3 * Stage.FixNoStretch);
            m_textNumber.CenterPos = m_vCenterPos + new FixedVector2((fTotalWidth - fNumberWidth)/2, 0);
        }
    }
}
