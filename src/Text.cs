/*
 * A screen rectangle that holds a string and a font and sizes itself to them. Setting Font also
 * sets NativeTextureID from the font's texture. Each resize measures with the font and then
 * optionally scales by the stage factors.
 */
using UnityEngine;

public class Text : Rectangle2D
{
    public Text()
    {
    }

    public string Value
    {
        get
        {
            return m_strValue;
        }
        set
        {
            if (m_strValue != value)
            {
                m_strValue = value;
            }
        }
    }

    public AngelFont Font
    {
        get
        {
            return m_font;
        }
        set
        {
            m_font = value;
            // A missing font or font texture leaves NativeTextureID at 0.
            NativeTextureID = m_font != null && m_font.Texture != null ? m_font.Texture.MainTextureUniqueID : 0;
        }
    }

    /// <summary>
    /// Uses the font's size for numbers, not the current Value; Font must be set first.
    /// </summary>
    public void ResizeToFitNumbers()
    {
        FixedPoint fWidth = 0, fHeight = 0;
        m_font.GetTextNumbersSize(out fWidth, out fHeight);

        Width = fWidth;
        Height = fHeight;
    }

    public void ResizeToFitNumbersFix()
    {
        ResizeToFitNumbers();
        // FixX and FixY scale the axes separately, whereas the NoStretch variants use one factor
        // for both and keep the proportions.
        Width *= Stage.FixX;
        Height *= Stage.FixY;
    }

    public void ResizeToFitNumbersFixNoStretch()
    {
        ResizeToFitNumbers();
        Width *= Stage.FixNoStretch;
        Height *= Stage.FixNoStretch;
    }

    public void ResizeToFitText()
    {
        FixedPoint fWidth = 0, fHeight = 0;
        m_font.GetTextSize(out fWidth, out fHeight, Value);

        Width = fWidth;
        Height = fHeight;
    }

    public void ResizeToFitTextFix()
    {
        ResizeToFitText();
        Width *= Stage.FixX;
        Height *= Stage.FixY;
    }

    public void ResizeToFitTextFixNoStretch()
    {
        ResizeToFitText();
        Width *= Stage.FixNoStretch;
        Height *= Stage.FixNoStretch;
    }

    private AngelFont m_font;
    private string m_strValue = string.Empty;
    public const string DEFAULT_TEXT = "";
}
