/*
 * Builds a purchase button from three display parts: a button sprite wrapped as a main-menu
 * Button, a currency icon and a price text. The icon and the text are locked to the button sprite
 * through a LockedEntitiesManager, so they follow it when it moves. Setting Price lays the icon
 * and the number out as one centred group. Setting CenterPos or Visible moves every button state
 * and then updates the locked parts. Enabled switches between two sets of textures and colours,
 * which SetupDisabledState can supply. Update must be called regularly to keep the locked parts
 * following the button.
 */
using UnityEngine;


public class ButtonWithPrice
{
    private Button m_btn = null;
    protected Sprite2D m_spriteBtn;
    protected Sprite2D m_spriteCurrency;
    protected Text m_textPrice;

    protected LockedEntitiesManager m_lockedEntitiesManager;

    protected RelatedButtons m_relatedButtons;

    protected FastTexture m_texBtnEnabled;
    protected FastTexture m_texCurrencyEnabled;
    protected Color       m_priceColourEnabled;

    protected FastTexture m_texBtnDisabled;
    protected FastTexture m_texCurrencyDisabled;
    protected Color       m_priceColourDisabled;

    /// <summary>
    /// The wanted center, kept even while the button is hidden so that showing it again puts it
    /// back here. It starts at the middle of the screen.
    /// </summary>
    protected FixedVector2  m_vCenterPos;

    private bool            m_bVisible  = true;
    protected bool          m_bEnabled  = true;
    /// <summary>
    /// Starts at int.MinValue so that the Price = 0 assignment in the constructor differs from it
    /// and runs the layout.
    /// </summary>
    protected int           m_nPrice    = int.MinValue;


    public ButtonWithPrice( World world,
                            RelatedButtons relatedButtons,
                            FastTexture texBtn,
                            FastTexture texCurrency,
                            AngelFont font,
                            Color priceColour,
                            FixedPoint fInfoScaleMult,
                            int nDepth )
    {
        m_relatedButtons = relatedButtons;

        m_texBtnEnabled = texBtn;
        m_texCurrencyEnabled = texCurrency;
        m_priceColourEnabled = priceColour;
        // The disabled look starts as copies of the enabled textures and colour, so toggling
        // Enabled changes nothing visible until SetupDisabledState supplies other values.
        m_texBtnDisabled = texBtn;
        m_texCurrencyDisabled = texCurrency;
        m_priceColourDisabled = priceColour;

        m_spriteBtn = world.Sprites.Create();
        m_spriteBtn.Texture = texBtn;
        m_spriteBtn.ResizeToTextureFixNoStretch();
        m_spriteBtn.Depth = nDepth;
        m_btn = ButtonFactory.CreateMainMenuButton( m_spriteBtn );

        m_spriteCurrency = world.Sprites.Create();
        m_spriteCurrency.Texture = texCurrency;
        m_spriteCurrency.ResizeToTextureFixNoStretch();
        m_spriteCurrency.Depth = nDepth + 1;
        // The icon and the price text are scaled down by fixed factors (0.4 and 0.65) times
        // fInfoScaleMult, and drawn one depth above the button sprite.
        m_spriteCurrency.Scale = (FixedPoint) 0.4f * fInfoScaleMult;

        m_textPrice = world.Texts.Create();
        m_textPrice.Font = font;
        m_textPrice.Depth = nDepth + 1;
        m_textPrice.Scale = (FixedPoint) 0.65f * fInfoScaleMult;
        m_textPrice.Colour = priceColour;

        m_lockedEntitiesManager = new LockedEntitiesManager();

        m_vCenterPos = (FixedVector2) new Vector2( (float) (Stage.ScreenWidth / 2), (float) (Stage.ScreenHeight / 2) );

        // Locks the parts first so that the Price setter finds them locked; it unlocks them, lays
        // them out and locks them again.
        LockPriceToButton();
        Price = 0;

        // Registers the button in the shared group, which then handles its input together with its
        // siblings.
        relatedButtons.Add( m_btn );
    }


    // Public interface method //
    // ------------------------------------------------------------------------
    protected static Vector2 ms_vOffScreenPosition = new Vector2( -1000, -1000 );

    public bool Visible
    {
        get { return m_bVisible; }
        set { 
            // Only a real change re-runs the CenterPos setter, which chooses between the stored
            // spot and the off-screen one.
            if( m_bVisible != value )
            {
                m_bVisible = value;
                CenterPos = m_vCenterPos; 
            }
        }
    }

    public bool Enabled
    {
        get {
            return m_bEnabled;
        }
        set
        {
            if( m_bEnabled != value )
            {
                m_bEnabled = value;

                // Both branches resize the sprite to the new texture, because the enabled and
                // disabled textures may differ in size. Both also reset the icon and text alpha to
                // 1.
                if( m_bEnabled ) {
                    m_btn.Active = true;
                    
                    m_spriteBtn.Texture     = m_texBtnEnabled;
                    m_spriteBtn.ResizeToTextureFixNoStretch();
                    m_spriteCurrency.Texture = m_texCurrencyEnabled;
                    m_spriteCurrency.Alpha = (FixedPoint) 1;
                    m_textPrice.Colour = m_priceColourEnabled;
                    m_textPrice.Alpha = (FixedPoint) 1;
                }
                else {
                    m_btn.Active = false;

                    m_spriteBtn.Texture     = m_texBtnDisabled;
                    m_spriteBtn.ResizeToTextureFixNoStretch();
                    m_spriteCurrency.Texture = m_texCurrencyDisabled;
                    m_spriteCurrency.Alpha = (FixedPoint) 1;
                    m_textPrice.Colour = m_priceColourDisabled;
                    m_textPrice.Alpha = (FixedPoint) 1;
                }
            }
        }
    }

    public FixedVector2 CenterPos
    {
        get {
            return m_vCenterPos;
        }
        set {
            m_vCenterPos = value;

            // Hiding moves every button state to (-1000, -1000), which is off screen, instead of
            // changing alpha. m_vCenterPos still keeps the real spot.
            FixedVector2 vUsedPosition = m_bVisible 
                                            ? m_vCenterPos 
                                            : (FixedVector2) ms_vOffScreenPosition;

            m_btn.SetPositionForAllStates( vUsedPosition );
            m_btn.UpdateSurface();

            // Runs after UpdateSurface so that the locked icon and text follow the button sprite's
            // new place in the same call.
            m_lockedEntitiesManager.Update();
        }
    }

    public int Price
    {
        get {
            return m_nPrice;
        }
        set {
            // Setting the same price again does nothing, which spares an unlock, re-layout and
            // relock.
            if( m_nPrice != value )
            {
                m_nPrice = value;

                UnlockPriceFromButton();

                m_textPrice.Value = m_nPrice.ToString();
                m_textPrice.ResizeToFitTextFixNoStretch();

                FixedPoint fCurrencySpriteWidth = m_spriteCurrency.Width * m_spriteCurrency.Scale;
                FixedPoint fCurrencyTextPadding = (FixedPoint) 5 * Stage.FixNoStretch;
                FixedPoint fPriceWidth = m_textPrice.Width * m_textPrice.Scale;
                // The group width is the scaled icon, a 5-unit gap and the scaled text. Example
                // with FixNoStretch 1: icon 20 and text 30 give a total of 55.
                FixedPoint fTotalWidth = fCurrencySpriteWidth + fCurrencyTextPadding + fPriceWidth;

                // The icon is shifted left by (20 - 55) / 2 = -17.5, so it spans -27.5 to -7.5
                // from the button center. It also sits one unit lower in y.
                m_spriteCurrency.CenterPos 
                            = m_spriteBtn.CenterPos 
                            + new FixedVector2( ( fCurrencySpriteWidth - fTotalWidth ) / ((FixedPoint) 2), ((FixedPoint) (-1)) * Stage.FixNoStretch );

                // The text is shifted right by (55 - 30) / 2 = 12.5, so it spans -2.5 to 27.5.
                // That leaves the 5-unit gap after the icon, and the pair stays centred on the
                // button.
                m_textPrice.CenterPos
                            = m_spriteBtn.CenterPos
                            + new FixedVector2( (fTotalWidth - fPriceWidth) / ((FixedPoint) 2), ((FixedPoint) 1) * Stage.FixNoStretch);

                // Locks the parts again after they are moved, so they follow the button from their
                // new places.
                LockPriceToButton();
            }
        }
    }

    public Button Button {
        get {
            return m_btn;
        }
        set {
            m_btn = value;
        }
    }

    /// <summary>
    /// Only stores the values. If the button is already disabled, they appear the next time the
    /// Enabled setter takes its disabled branch.
    /// </summary>
    public void SetupDisabledState( FastTexture texBtnDisabled,
                                    FastTexture texCurrencyDisabled,
                                    Color priceColourDisabled )
    {
        m_texBtnDisabled = texBtnDisabled;
        m_texCurrencyDisabled = texCurrencyDisabled;
        m_priceColourDisabled = priceColourDisabled;
    }

    // Helper Methods //
    // ------------------------------------------------------------------------
    protected void LockPriceToButton()
    {
        m_lockedEntitiesManager.Lock( m_spriteCurrency, m_spriteBtn );
        m_lockedEntitiesManager.Lock( m_textPrice, m_spriteBtn );
    }

    protected void UnlockPriceFromButton()
    {
        m_lockedEntitiesManager.Unlock( m_spriteCurrency );
        m_lockedEntitiesManager.Unlock( m_textPrice );
    }

    /// <summary>
    /// Call this regularly so the icon and text keep following the button sprite while it animates.
    /// </summary>
    public void Update()
    {
        m_lockedEntitiesManager.Update();
    }
}
