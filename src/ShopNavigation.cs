/*
 * Draws a row of nine navigation dots centred on CenterPos and maps taps near the row to a dot
 * index. Each dot's texture comes from a six-entry table, chosen by GetDotTextureIndex: dots 0–4,
 * 5–7 and 8 each have their own normal and selected look. Setting SelectedItem retextures every
 * dot. IsCloseToDots stores the tapped index and the fractional offset that the two tap getters
 * return. DestroyDots frees the sprites and empties the list, so the setters must not run after
 * it.
 */
using System.Collections.Generic;

public class ShopNavigation
{

    protected World       m_world;

    /// <summary>
    /// Entries 0–2 are the normal textures and 3–5 the selected ones, in the order
    /// GetDotTextureIndex returns them.
    /// </summary>
    protected FastTexture[] m_texNavigationDots;
    protected List<Sprite2D> m_allIconsList            = new List<Sprite2D>(9);

    protected FixedVector2  m_vCenterPos;

    /// <summary>
    /// -1 means no dot is drawn as selected, since no loop index from 0 to 8 matches it.
    /// </summary>
    protected int         m_nSelectedItem              = -1;
    protected int         m_nTappedItemIndex           = -1;
    protected FixedPoint  m_fTappedItemOffset          = 0;

    public ShopNavigation(World world, FastTexture[] texShopTextures, int nDepth)
    {
        m_world = world;
        m_texNavigationDots = new FastTexture[6] { texShopTextures[(int)EShopTextures.DotIdle],
                                                   texShopTextures[(int)EShopTextures.DotUpgrades],
                                                   texShopTextures[(int)EShopTextures.DotChests],
                                                   texShopTextures[(int)EShopTextures.DotIdle_Pressed],
                                                   texShopTextures[(int)EShopTextures.DotSelected],
                                                   texShopTextures[(int)EShopTextures.DotLocked] };
        for (int i = 0; i < 9; i++)
        {
            Sprite2D spr = world.Sprites.Create();
            spr.Texture = m_texNavigationDots[GetDotTextureIndex(i, false)];
            spr.ResizeToTextureFixNoStretch();
            spr.Depth = nDepth;
            m_allIconsList.Add(spr);
        }
    }

    public FixedVector2 CenterPos
    {
        get { return m_vCenterPos; }
        set
        {
            m_vCenterPos = value;
            FixedPoint fSpacing = Global.Consts.Shop.NavigationDotSpacing;
            for (int i = 0; i < 9; i++)
            {
                // Dot 4 sits on the centre. With a scaled spacing of 20, dot 0 is at -80 and dot 8
                // at +80 on x, and every y offset is zero.
                FixedVector2 vOffset = new FixedVector2(fSpacing * (i - 4) * Stage.FixNoStretch,
                                                   0 * Stage.FixNoStretch);
                m_allIconsList[i].CenterPos = m_vCenterPos + vOffset;
            }
        }
    }

    protected int GetDotTextureIndex(int nIcon, bool bSelected)
    {
        switch (nIcon)
        {
            // Any index outside 0–8 falls to default and gets the first group's textures.
            case 0: case 1: case 2: case 3: case 4: default: return (bSelected ? 3 : 0);
            case 5: case 6: case 7:                          return (bSelected ? 4 : 1);
            case 8:                                          return (bSelected ? 5 : 2);
        }
    }

    public int SelectedItem
    {
        get { return m_nSelectedItem; }
        set 
        {
            m_nSelectedItem = value;
            for (int i = 0; i < 9; i++)
            {
                bool bSelected = i == m_nSelectedItem;
                int nTextureIndex = GetDotTextureIndex(i, bSelected);
                m_allIconsList[i].Texture = m_texNavigationDots[nTextureIndex];
                // Resizing after the swap keeps the dot at the new texture's own size.
                m_allIconsList[i].ResizeToTextureFixNoStretch();
            }

        }
    }

    public int TappedItemIndex
    {
        get { return m_nTappedItemIndex; }
    }

    public FixedPoint TappedItemOffset
    {
        get { return m_fTappedItemOffset; }
    }

    public bool IsCloseToDots(FixedVector2 vTap)
    {
        // The hit area reaches 4.5 spacings either side of the centre, which is half a spacing
        // past dots 0 and 8, and half a spacing up or down.
        FixedPoint fSpacing = Global.Consts.Shop.NavigationDotSpacing * Stage.FixX;
        FixedPoint fDistanceX = 4.50f * fSpacing;
        FixedPoint fDistanceY = 0.5f * fSpacing;

        FixedPoint fRelativeX = vTap.x - m_vCenterPos.x;
        FixedPoint fRelativeY = vTap.y - m_vCenterPos.y;

        bool bClose = (MathFixed.Abs(fRelativeX) <= fDistanceX && MathFixed.Abs(fRelativeY) <= fDistanceY);
        // When the tap misses, the index and offset keep their previous values.
        if (bClose)
        {
            // Converts to dot units with dot 0 at 0. With spacing 20, a tap 27 right of centre
            // gives 1.35 + 4 = 5.35, so the index is 5 and the offset 0.35. Clamping keeps edge
            // taps that round outside the row within 0–8.
            FixedPoint fRelativeXInPixels = fRelativeX / fSpacing + 4;
            m_nTappedItemIndex = MathFixed.RoundToInt(MathFixed.Clamp((FixedPoint)MathFixed.RoundToInt(fRelativeXInPixels),
                                                           0,
                                                           8));
            m_fTappedItemOffset = fRelativeXInPixels - m_nTappedItemIndex;
        }

        return bClose;
    }

    public void DestroyDots()
    {

        for (int i = 0; i < 9; i++)
        {
            m_world.Sprites.Destroy(m_allIconsList[i]);
        }

        m_allIconsList.Clear();
    }
}
