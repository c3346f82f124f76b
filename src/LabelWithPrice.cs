/*
 * Draws a price as a currency icon followed by the number, kept centred as one row around a stored
 * centre point. Changing the price re-fits the text and re-applies the centre, so the row stays
 * balanced as the digit count changes. Hiding only sets both alphas to zero and keeps the
 * entities.
 */
using UnityEngine;

public class LabelWithPrice
{
    // Stone price:
    protected Sprite2D m_spriteCurrency;
    protected Text m_textPrice;
    protected FixedVector2 m_vCenterPos;
    protected int m_nPrice;
    private bool m_bVisible = true;

    public LabelWithPrice(World world, FastTexture texCurrency, AngelFont font, int nPrice, UnityEngine.Color priceColour, FixedPoint fScale, int nDepth)
    {
        m_spriteCurrency = world.Sprites.Create();
        m_spriteCurrency.Texture = texCurrency;
        m_spriteCurrency.ResizeToTextureFixNoStretch();
        m_spriteCurrency.Depth = nDepth;
        // The icon is drawn at 0.55 of the text scale.
        m_spriteCurrency.Scale = fScale * new FixedPoint(0.55f);

        m_textPrice = world.Texts.Create();
        m_textPrice.Font = font;
        m_textPrice.Depth = nDepth;
        m_textPrice.Scale = fScale;
        m_textPrice.Colour = priceColour;
        // Starts at the screen centre. It must be set before Price, because the Price setter
        // re-applies this centre.
        m_vCenterPos = (FixedVector2)(new UnityEngine.Vector2(Stage.ScreenWidth / 2, Stage.ScreenHeight / 2));
        Price = nPrice;
    }

    public bool Visible
    {
        get { return m_bVisible; }
        set
        {
            m_bVisible = value;
            FixedPoint fAlpha = m_bVisible ? 1 : 0;
            m_spriteCurrency.Alpha = fAlpha;
            m_textPrice.Alpha = fAlpha;
        }
    }

    public FixedVector2 CenterPos
    {
        get { return m_vCenterPos; }
        set
        {
            m_vCenterPos = value;

            // Position the stone and text:
            FixedPoint fStoneWidth = m_spriteCurrency.Width * m_spriteCurrency.Scale;
            FixedPoint fSpaceBetween = 5 * Stage.FixNoStretch;
            FixedPoint fTextWidth = m_textPrice.Width * m_textPrice.Scale;
            FixedPoint fTotalWidth = fStoneWidth + fSpaceBetween + fTextWidth;
            // With an icon 20 wide and text 30 wide the total is 55, so the icon centre is at
            // -17.5 and the text centre at +12.5. The icon is then offset by -2 vertically and the
            // text by +3.
            m_spriteCurrency.CenterPos = m_vCenterPos + new FixedVector2((fStoneWidth - fTotalWidth) / 2, -2 * Stage.FixNoStretch);
            m_textPrice.CenterPos = m_vCenterPos + new FixedVector2((fTotalWidth - fTextWidth) / 2, 3 * Stage.FixNoStretch);
        }
    }

    public int Price
    {
        get { return m_nPrice; }
        set
        {
            m_nPrice = value;
            m_textPrice.Value = m_nPrice.ToString();
            m_textPrice.ResizeToFitTextFixNoStretch();
            CenterPos = m_vCenterPos;
        }
    }
}
