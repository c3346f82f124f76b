/*
 * Pairs a sprite with a text label as one 2D entity. Both are created from the World, and Alpha,
 * Depth, Scale and size are forwarded to them. The text draws one depth above the sprite, centred
 * at the sprite's centre plus TextOffset times Scale. Setting TextValue refits the text, then
 * picks the background: the highest-indexed texture wider than 1.5 times the scaled text width, or
 * the first texture. DestroyResources returns both objects to the World and leaves the instance
 * unusable.
 */
using UnityEngine;



public class SpriteWithText : Entity2D
{
    protected World m_world;
    protected Sprite2D m_sprite;
    protected Text m_text;
    protected FastTexture[] m_texAllButtons;
    private FixedVector2 m_vCenterPos;
    /// <summary>
    /// The text's size straight after its last fit, before any stretch. The Width/Height setters
    /// scale the text against this.
    /// </summary>
    FixedPoint m_fNormalTextWidth, m_fNormalTextHeight;

    public SpriteWithText(World world, FastTexture texButton, AngelFont font)
        : this(world, new FastTexture[] { texButton }, font)
    {
    }

    /// <summary>
    /// Field initialisers run before the constructor body, so this is already 1 when the
    /// constructor copies it to the text.
    /// </summary>
    protected FixedPoint m_fTextScaleMult = 1;
    protected FixedVector2 m_vTextOffset = FixedVector2.zero;
    public SpriteWithText(World world, FastTexture[] texAllButtons, AngelFont font)
    {
        m_world = world;
        m_texAllButtons = texAllButtons;

        m_text = world.Texts.Create();
        m_text.Font = font;
        m_text.Scale = m_fTextScaleMult;

        m_sprite = world.Sprites.Create();
        m_sprite.Texture = texAllButtons[0];
        m_sprite.Scale = 1;
    }

    public override FixedPoint Alpha
    {
        get { return m_sprite.Alpha; }
        set
        {
            m_sprite.Alpha = value;
            m_text.Alpha = value;
        }
    }
    public override FixedVector2 CenterPos
    {
        get { return m_sprite.CenterPos; }
        set
        {
            m_sprite.CenterPos = value;
            m_text.CenterPos = value + m_vTextOffset * Scale;
        }
    }
    public override int Depth
    {
        get { return m_sprite.Depth; }
        set
        {
            m_sprite.Depth = value;
            m_text.Depth = value + 1;
        }
    }
    public override Color Colour
    {
        get { return m_text.Colour; }
        set { m_text.Colour = value; }
    }
    public override FixedPoint Scale
    {
        get { return m_sprite.Scale; }
        set
        {
            m_sprite.Scale = value;
            // Reassigning CenterPos re-places the text, since its offset grows with Scale.
            m_text.Scale = value * m_fTextScaleMult;
            CenterPos = m_sprite.CenterPos;
        }
    }
    public FixedPoint TextScaleMult
    {
        get { return m_fTextScaleMult; }
        set
        {
            if(m_fTextScaleMult != value)
            {
                m_fTextScaleMult = value;
                Scale = m_sprite.Scale; // to update scaled text
                TextValue = m_text.Value; // to update text object scale and button sprite
            }
        }
    }
    public FixedVector2 TextOffset { get { return m_vTextOffset; } set { m_vTextOffset = value; CenterPos = m_sprite.CenterPos; } }
    public override FixedPoint Width
    {
        get { return m_sprite.Width; }
        set
        {
            m_sprite.Width = value;
            // The text keeps its share of the sprite's size. Example: normal text width 80,
            // texture width 200 and new width 300 give text width 120.
            m_text.Width = m_fNormalTextWidth / (FixedPoint)m_sprite.Texture.Width * value;
        }
    }
    public override FixedPoint Height
    {
        get { return m_sprite.Height; }
        set
        { 
            m_sprite.Height = value;
            m_text.Height = m_fNormalTextHeight / (FixedPoint)m_sprite.Texture.Height * value;
        }
    }
    public string TextValue
    {
        get { return m_text.Value; }
        set
        {
            m_text.Value = value;
            // Keeps any existing stretch. Example: text width 120 against normal width 80 gives
            // 1.5, reapplied after the refit. A normal size of 0 (first use) gives 1.
            FixedPoint fTextXScale = m_fNormalTextWidth > 0 ? m_text.Width / m_fNormalTextWidth : 1;
            FixedPoint fTextYScale = m_fNormalTextHeight > 0 ? m_text.Height / m_fNormalTextHeight : 1;
            
            m_text.ResizeToFitTextFixNoStretch();
            m_fNormalTextWidth = m_text.Width;
            m_fNormalTextHeight = m_text.Height;

            m_text.Width *= fTextXScale;
            m_text.Height *= fTextYScale;
            
            // resize to fit text!
            FixedPoint fMaxButtonWidth = m_fNormalTextWidth * m_fTextScaleMult * 1.5f / Stage.FixNoStretch;
            for(int i = m_texAllButtons.Length - 1; i >= 0; --i)
            {
                FastTexture texButton = m_texAllButtons[i];
                if(i == 0 || texButton.Width > fMaxButtonWidth)
                {
                    m_sprite.Texture = texButton;
                    m_sprite.ResizeToTextureFixNoStretch();
                    // The text stretch is applied to the chosen background too, so both stay in
                    // proportion.
                    m_sprite.Width *= fTextXScale;
                    m_sprite.Height *= fTextYScale;
                    break;
                }
            }
        }
    }
    public FastTexture MainTexture
    {
        get { return m_texAllButtons[0]; }
        // Replaces the first texture in place and shows it at once, without reselecting or
        // resizing.
        set
        {
            m_texAllButtons[0] = value;
            m_sprite.Texture = value;
        }
    }

    public void SetChangeAllButtonTextures(FastTexture[] texAllButtons)
    {
        m_texAllButtons = texAllButtons;
        // Reapplies the current text so the background is reselected from the new list.
        TextValue = m_text.Value;
    }

    public void DestroyResources()
    {
        m_world.Texts.Destroy(m_text);
        m_text = null;
        m_world.Sprites.Destroy(m_sprite);
        m_sprite = null;
    }
}
