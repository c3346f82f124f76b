/*
 * Draws five navigation dots in a horizontal row, colours them by side, marks one as selected, and
 * turns a tap near the row into a dot index plus a fractional offset. The constructor creates the
 * sprites, and the CenterPos setter lays them out. That setter must run before IsCloseToDots,
 * which measures taps from the stored center. SelectedGroup swaps textures, and DestroyDots
 * releases the sprites; the setters must not be used after that, since they index five list
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementsNavigation
{
    protected ESide m_eSide;
    
    protected World m_world;
    
    protected FastTexture[] m_texNavigationDots;
    
    protected FixedVector2 m_vCenterPos;
    
    protected List<Sprite2D> m_allIconsList = new List<Sprite2D>();
    
    /// <summary>
    /// -1 means no dot is selected; any value outside 0 to 4 also leaves every dot unselected.
    /// </summary>
    protected int m_nSelectedGroup = -1;
    
    /// <summary>
    /// Written only by IsCloseToDots on a hit; a miss leaves the previous values in place.
    /// </summary>
    protected int m_nTappedGroupIndex = -1;
    protected FixedPoint m_fTappedGroupOffset = 0;
    
    public AchievementsNavigation( World world, ESide eSide, FastTexture[] texShopTextures, int nDepth )
    {
        m_world = world;
        m_eSide = eSide;
        
		// Copies shop textures 10 to 15, so texShopTextures needs at least 16 entries.
		m_texNavigationDots = new FastTexture[6];
		m_texNavigationDots[0] = texShopTextures[10];
		m_texNavigationDots[1] = texShopTextures[11];
		m_texNavigationDots[2] = texShopTextures[12];
		m_texNavigationDots[3] = texShopTextures[13];
		m_texNavigationDots[4] = texShopTextures[14];
		m_texNavigationDots[5] = texShopTextures[15];

        for ( int i=0; i<5; i++ )
        {
            Sprite2D icon = world.Sprites.Create();
            icon.Texture = m_texNavigationDots[ GetDotTextureIndex(i, false) ];
            icon.ResizeToTextureFixNoStretch();
            icon.Depth = nDepth;
            m_allIconsList.Add( icon );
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
            
            FixedPoint fSpacing = Global.Consts.Shop.NavigationDotSpacing;
            
            for ( int i=0; i<5; i++ )
            {
                // i - 2 runs from -2 to 2, centring the row. With an effective spacing of 30, the
                // dots sit at -60, -30, 0, 30 and 60 from the center.
                FixedVector2 vOffset = new FixedVector2 ( fSpacing * ( i - 2.0f ) * Stage.FixNoStretch, 0 * Stage.FixNoStretch );
                
                m_allIconsList[i].CenterPos = m_vCenterPos + vOffset;
            }
        }
    }
    
    /// <summary>
    /// Chaos uses textures 1 and 4; Order and any other side use 0 and 3. The icon index does not
    /// affect the result.
    /// </summary>
    protected int GetDotTextureIndex ( int nIcon, bool bSelected )
    {
        switch ( m_eSide )
        {
        case ESide.Order:
        default:
            return bSelected ? 3 : 0;
        case ESide.Chaos:
            return bSelected ? 4 : 1;
        }
    }
    
    public int SelectedGroup
    {
        get
        {
            return m_nSelectedGroup;
        }
        set
        {
            m_nSelectedGroup = value;
            
            for ( int i=0; i<5; i++ )
            {
				bool bSelected = (i == m_nSelectedGroup);
				
                int nIndex = GetDotTextureIndex ( i, bSelected );
                m_allIconsList[i].Texture = m_texNavigationDots[nIndex];
                m_allIconsList[i].ResizeToTextureFixNoStretch();
            }
        }
    }
    
    public int TappedGroupIndex
    {
        get
        {
            return m_nTappedGroupIndex;
        }
    }
    
    public FixedPoint TappedGroupOffset
    {
        get
        {
            return m_fTappedGroupOffset;
        }
    }
    
    public bool IsCloseToDots ( FixedVector2 vTap )
    {
        FixedPoint fSpacing = Global.Consts.Shop.NavigationDotSpacing * Stage.FixNoStretch;
        // The hit box reaches half a spacing beyond the outer dots horizontally (2.5 spacings each
        // way) and half a spacing vertically.
        FixedPoint fWidth = 2.5f * fSpacing;
        FixedPoint fHeight = 0.5f * fSpacing;
        
        FixedPoint x = vTap.x - m_vCenterPos.x;
        FixedPoint y = vTap.y - m_vCenterPos.y;
        bool bIsCloseToDots = MathFixed.Abs ( x ) <= fWidth && MathFixed.Abs ( y ) <= fHeight;
        
        if ( bIsCloseToDots )
        {
            // Converts the tap's x to a fractional dot position. A tap 0.7 spacings right of
            // center gives 2.7, rounds to dot 3 and leaves an offset of -0.3. Clamping to 0..4
            // covers taps near the box edges, where rounding could reach -1 or 5.
            FixedPoint fIndex = x / fSpacing + 2;
            m_nTappedGroupIndex = MathFixed.RoundToInt ( MathFixed.Clamp ( MathFixed.RoundToInt ( fIndex ), 0, 4 ) );
            m_fTappedGroupOffset = fIndex - m_nTappedGroupIndex;
        }
        
        return bIsCloseToDots;
    }
    
    public void DestroyDots()
    {
        for ( int i=0; i<5; i++ )
        {
            m_world.Sprites.Destroy ( m_allIconsList[i] );
        }
        
        m_allIconsList.Clear();
    }
}
