/*
 * Draws a top bar with the player's gold and diamond totals and a purchase button beside each,
 * sliding the bar down into view and back up by a visibility phase. Each frame Update runs four
 * steps. UpdatePositions advances that phase and re-lays every sprite, text and button hit area
 * from one moving center. UpdateValues feeds the current SharedState totals to the two Currency
 * counters, which animate toward new values. UpdateButtonStates enables or hides the buttons and
 * their offer glows, and UpdateButtonScale pulses them. The buttons sit in a RelatedButtons group
 * whose Update is hooked onto the battle's update event, and any click resets the group.
 */
using System;
using UnityEngine;


public class InGameCurrencyBoxes {
    protected Game m_game;
    protected Battle m_battle;

    protected RelatedButtons m_relatedButtons;

    protected Currency m_currencyGold;
    protected Currency m_currencyDiamonds;
    protected Sprite2D m_spriteGradient;
    protected Sprite2D m_spriteGoldBar;
    protected Sprite2D m_spriteGold;
    protected Sprite2D m_spriteDiamondBar;
    protected Sprite2D m_spriteDiamond;

    private Sprite2D m_spriteDiamondPlus;
    private Sprite2D m_spriteGoldPlus;
    protected Button m_btnGoldPlus;
    protected Button m_btnDiamondPlus;

    /// <summary>
    /// When set, the plus buttons use texture 5 instead of 4 and the pulsing glows are drawn on
    /// them; DisableTrippleOffers clears it.
    /// </summary>
    protected bool m_bTrippleOffer;

    protected SharedPanelsElements m_sharedElements;
    protected Sprite2D m_spriteDiamonds3xGlow1;
    protected Sprite2D m_spriteDiamonds3xGlow2;
    protected Sprite2D m_spriteGold3xGlow1;
    protected Sprite2D m_spriteGold3xGlow2;

    protected Phase m_phaseGoldScale = new Phase();
    protected Phase m_phaseDiamondScale = new Phase();

    /// <summary>
    /// Gates the size pulse in UpdateButtonScale.
    /// </summary>
    protected bool m_bAnimatedButtons = true;
    protected bool m_bAnimateUpgradesButton = true;

    /// <summary>
    /// Each glow has two phases. The first starts at a random point between 0 and 0.5, so the bars
    /// do not flash in step. The constructor starts the second 0.5 ahead of m_gold3xGlowPhase1, so
    /// the two glows on a button overlap out of step.
    /// </summary>
    protected Phase m_diamonds3xGlowPhase1 = new Phase(UnityEngine.Random.Range(0f, 0.5f));
    protected Phase m_gold3xGlowPhase1 = new Phase(UnityEngine.Random.Range(0f, 0.5f));

    protected Phase m_diamonds3xGlowPhase2 = new Phase();
    protected Phase m_gold3xGlowPhase2 = new Phase();

    protected bool m_bVisible;
    /// <summary>
    /// Moves up over ShowPanelDuration while m_bVisible is set and down over HidePanelDuration when
    /// it is cleared; UpdatePositions turns it into the bar's vertical slide.
    /// </summary>
    protected Phase m_visibilityPhase = new Phase();
    protected FixedVector2 m_vCenterPos;

    protected FixedPoint m_fShowPanelDuration = Global.Consts.Campaign.Panel.ShowDurationNormal;
    protected FixedPoint m_fHidePanelDuration = Global.Consts.Campaign.Panel.HideDuration;

    public InGameCurrencyBoxes( Battle battle, CommonElements commonElements, SharedPanelsElements sharedElements, bool bTrippleOffer, int nDepth ) {
        m_diamonds3xGlowPhase2 = new Phase( m_gold3xGlowPhase1.Value + 0.5f );
        m_gold3xGlowPhase2 = new Phase( m_gold3xGlowPhase1.Value + 0.5f );

        m_game = battle.Game;
        m_battle = battle;

        m_sharedElements = sharedElements;

        m_bTrippleOffer = bTrippleOffer;

        m_relatedButtons = new RelatedButtons( battle.Game.Stylus, battle.Game.SoundPlayer );
        // A click on either plus button resets the whole group through ResetPurchaseButtons.
        m_relatedButtons.OnClickEvent += ResetPurchaseButtons;
        
        // Button input is updated by the battle's update event, not by this class's Update.
        battle.UpdateEvent += m_relatedButtons.Update;

        m_spriteGradient = battle.Game.World.Sprites.Create();
        m_spriteGradient.Texture = m_sharedElements.m_texCurrencyBarPics[0];
        m_spriteGradient.Depth = nDepth;
        m_spriteGradient.Width = (FixedPoint)Stage.ScreenWidth;
        m_spriteGradient.Height = 60 * Stage.FixNoStretch;

        m_spriteGoldBar = battle.Game.World.Sprites.Create();
        m_spriteGoldBar.Texture = m_sharedElements.m_texCurrencyBarPics[1];
        m_spriteGoldBar.ResizeToTextureFixNoStretch();
        m_spriteGoldBar.Depth = nDepth + 1;

        m_spriteGold = battle.Game.World.Sprites.Create();
        
        m_spriteGold.Texture = commonElements.m_texCurrency[1];
        m_spriteGold.ResizeToTextureFixNoStretch();
        m_spriteGold.Depth = nDepth + 2;
        // Icons are drawn at 55% of their texture size, and UpdatePositions uses this scale to
        // place them.
        m_spriteGold.Scale *= 0.55f;

        // This offset only lasts until UpdatePositions overwrites Position.
        m_currencyGold = new Currency( battle.Game.World, commonElements.FontMain, nDepth + 2, new FixedVector2( -250 * Stage.FixX, -23 * Stage.FixNoStretch ), m_game.SharedState.PlayerGold.Get(), Global.Consts.UI.FontColour.OrderGoldCurrency, string.Empty, battle.Game.SharedState.Side );

        m_spriteGoldPlus = battle.Game.World.Sprites.Create();
        m_spriteGoldPlus.Texture = m_sharedElements.m_texCurrencyBarPics[m_bTrippleOffer ? 5 : 4];
        m_spriteGoldPlus.ResizeToTextureFixNoStretch();
        m_spriteGoldPlus.Depth = nDepth + 4;
        // The sprite starts transparent; UpdateButtonStates sets the button's alpha for all states
        // each frame.
        m_spriteGoldPlus.Alpha = 0f;

        m_btnGoldPlus = ButtonFactory.CreateMainMenuButton( m_spriteGoldPlus );
        // The hit area covers the gold bar, sized by the sensitivity multipliers, not just the
        // plus icon. The bar has no position yet, so UpdatePositions rebuilds this rectangle.
        m_btnGoldPlus.Entity.ScreenArea = new ScreenAreaRectangle( m_spriteGoldBar.CenterPos, m_spriteGoldBar.Width * Global.Consts.Campaign.CurrencyBox.SensitivityAreaWidthMult, m_spriteGoldBar.Height * Global.Consts.Campaign.CurrencyBox.SensitivityAreaHeightMult );

        m_relatedButtons.Add(m_btnGoldPlus);

        m_spriteDiamondBar = battle.Game.World.Sprites.Create();
        m_spriteDiamondBar.Texture = m_sharedElements.m_texCurrencyBarPics[1];
        m_spriteDiamondBar.ResizeToTextureFixNoStretch();
        m_spriteDiamondBar.Depth = nDepth + 1;

        m_spriteDiamond = battle.Game.World.Sprites.Create();
        m_spriteDiamond.Texture = commonElements.m_texCurrency[0];
        m_spriteDiamond.ResizeToTextureFixNoStretch();
        m_spriteDiamond.Depth = nDepth + 2;
        m_spriteDiamond.Scale *= 0.55f;

        m_currencyDiamonds = new Currency( battle.Game.World, commonElements.FontMain, nDepth + 2, new FixedVector2( -460 * Stage.FixX, -23 * Stage.FixNoStretch ), m_game.SharedState.PlayerDiamonds.Get(), Global.Consts.UI.FontColour.OrderDiamondsCurrency, string.Empty, battle.Game.SharedState.Side );

        m_spriteDiamondPlus = battle.Game.World.Sprites.Create();
        m_spriteDiamondPlus.Texture = m_sharedElements.m_texCurrencyBarPics[m_bTrippleOffer ? 5 : 4];
        m_spriteDiamondPlus.ResizeToTextureFixNoStretch();
        m_spriteDiamondPlus.Depth = nDepth + 4;
        m_spriteDiamondPlus.Alpha = 0f;

        m_btnDiamondPlus = ButtonFactory.CreateMainMenuButton( m_spriteDiamondPlus );
        m_btnDiamondPlus.Entity.ScreenArea = new ScreenAreaRectangle( m_spriteDiamondBar.CenterPos, m_spriteDiamondBar.Width * Global.Consts.Campaign.CurrencyBox.SensitivityAreaWidthMult, m_spriteDiamondBar.Height * Global.Consts.Campaign.CurrencyBox.SensitivityAreaHeightMult );

        m_relatedButtons.Add( m_btnDiamondPlus );

        m_spriteGold3xGlow1 = battle.Game.World.Sprites.Create();
        m_spriteGold3xGlow1.Texture = m_sharedElements.m_texCurrencyBarPics[6];
        m_spriteGold3xGlow1.ResizeToTextureFixNoStretch();
        m_spriteGold3xGlow1.Depth = nDepth + 2;

        m_spriteGold3xGlow2 = battle.Game.World.Sprites.Create();
        m_spriteGold3xGlow2.Texture = m_sharedElements.m_texCurrencyBarPics[6];
        m_spriteGold3xGlow2.ResizeToTextureFixNoStretch();
        m_spriteGold3xGlow2.Depth = nDepth + 2;

        m_spriteDiamonds3xGlow1 = battle.Game.World.Sprites.Create();
        m_spriteDiamonds3xGlow1.Texture = m_sharedElements.m_texCurrencyBarPics[6];
        m_spriteDiamonds3xGlow1.ResizeToTextureFixNoStretch();
        m_spriteDiamonds3xGlow1.Depth = nDepth + 2;

        m_spriteDiamonds3xGlow2 = battle.Game.World.Sprites.Create();
        m_spriteDiamonds3xGlow2.Texture = m_sharedElements.m_texCurrencyBarPics[6];
        m_spriteDiamonds3xGlow2.ResizeToTextureFixNoStretch();
        m_spriteDiamonds3xGlow2.Depth = nDepth + 2;

        // A zero delta lays everything out at the current visibility phase without advancing it.
        UpdatePositions( 0 );
    }

    public RelatedButtons RelatedButtons {
        get { return m_relatedButtons; }
    }

    public bool ButtonsEnabled {
        get

        { return m_relatedButtons.Active; }
        set { m_relatedButtons.Active = value; }
    }

    public bool AnimatedButtons {
        get { return m_bAnimatedButtons; }
        set { m_bAnimatedButtons = value; }
    }

    public Currency CurrencyGold {
        get { return m_currencyGold; }
        set { m_currencyGold = value; }
    }

    public Currency CurrencyDiamonds {
        get { return m_currencyDiamonds; }
        set { m_currencyDiamonds = value; }
    }

    public Sprite2D SpriteGoldBar {
        get { return m_spriteGoldBar; }
    }

    public Sprite2D SpriteDiamondBar {
        get { return m_spriteDiamondBar; }
    }

    public bool AnimateUpgradesButton {
        get { return m_bAnimateUpgradesButton; }
        set { m_bAnimateUpgradesButton = value; }
    }

    public Button BtnGoldPlus {
        get { return m_btnGoldPlus; }
        set { m_btnGoldPlus = value; }
    }

    public Button BtnDiamondPlus {
        get { return m_btnDiamondPlus; }
        set { m_btnDiamondPlus = value; }
    }

    public Phase VisibilityPhase {
        get { return m_visibilityPhase; }
        set { m_visibilityPhase = value; }
    }

    public bool Visible {
        get { return m_bVisible; }
        set {
            m_bVisible = value;
            // Also switches the buttons, but UpdateButtonStates overrides this every frame from
            // m_bVisible and the battle intro.
            m_relatedButtons.Active = value;
        }
    }

    public FixedPoint ShowPanelDuration {
        get { return m_fShowPanelDuration; }
        set { m_fShowPanelDuration = value; }
    }

    public FixedPoint HidePanelDuration {
        get { return m_fHidePanelDuration; }
        set { m_fHidePanelDuration = value; }
    }

    protected void ResetPurchaseButtons(object sender, EventArgs e) {
        m_relatedButtons.Reset();
    }

    /// <summary>
    /// Totals are read fresh each frame; a changed total starts that counter's animation.
    /// </summary>
    protected void UpdateValues( FixedPoint fDeltaTime ) {
        m_currencyGold.Update( fDeltaTime, m_game.SharedState.PlayerGold.Get() );
        m_currencyDiamonds.Update( fDeltaTime, m_game.SharedState.PlayerDiamonds.Get() );
    }

    protected void UpdateButtonScale( Button button, FixedPoint fDeltaTime, Phase scalePhase, FixedPoint fCycle, FixedPoint fMaxScale ) {
        // The phase advances even while the buttons are inactive or not animated. Only the scale
        // write is skipped, so the button keeps its last scale.
        scalePhase.IncrementCycled( fDeltaTime, fCycle );
        if ( m_relatedButtons.Active && AnimatedButtons ) {
            // sin(vπ)^4 is 0 at the cycle ends and 1 at the middle, and the fourth power keeps the
            // peak short. At a quarter cycle sin is about 0.707 and the result 0.25, so the scale
            // is a quarter of the way from 1 to fMaxScale.
            FixedPoint fPhase = MathFixed.Pow( MathFixed.Sin( scalePhase.Value * MathFixed.PI ), 4 );
            button.State( Button.EStableState.Normal ).Scale = MathFixed.Lerp( 1, fMaxScale, fPhase );
        }
    }

    public void DisableTrippleOffers() {
        // Later calls return here, so the swap runs once.
        if ( !m_bTrippleOffer ) {
            return;
        }

        m_bTrippleOffer = false;

        // Swaps both buttons back to the plain plus texture; the glows stop because
        // UpdateButtonStates now passes false.
        m_spriteGoldPlus.Texture = m_sharedElements.m_texCurrencyBarPics[4];
        m_spriteGoldPlus.ResizeToTextureFix();

        m_spriteDiamondPlus.Texture = m_sharedElements.m_texCurrencyBarPics[4];
        m_spriteDiamondPlus.ResizeToTextureFix();
    }

    protected void UpdateGlow( ref Phase phase, Sprite2D sprite, FixedPoint fDeltaTime ) {
        // When IncrementCycled reports true, the glow gets a new random rotation between 0 and 2π,
        // so repeats do not look identical.
        if ( phase.IncrementCycled( fDeltaTime ) ) {
            sprite.Rotation = (FixedPoint)UnityEngine.Random.Range( 0f, 2 * Mathf.PI );
        }

        // As the phase rises the glow fades out while it grows from scale 1.
        sprite.Alpha = phase.InvValue;
        sprite.Scale = 1f + phase.Value;
    }

    public void UpdateTrippleOffers( FixedPoint fDeltaTime, bool bTrippleOffer ) {
        if ( bTrippleOffer ) {
            UpdateGlow( ref m_gold3xGlowPhase1, m_spriteGold3xGlow1, fDeltaTime );
            UpdateGlow( ref m_gold3xGlowPhase2, m_spriteGold3xGlow2, fDeltaTime );

            UpdateGlow( ref m_diamonds3xGlowPhase1, m_spriteDiamonds3xGlow1, fDeltaTime );
            UpdateGlow( ref m_diamonds3xGlowPhase2, m_spriteDiamonds3xGlow2, fDeltaTime );
        } else {
            // The glows are hidden, but their phases are not advanced, so they resume where they
            // stopped.
            m_spriteDiamonds3xGlow1.Alpha = 0f;
            m_spriteDiamonds3xGlow2.Alpha = 0f;

            m_spriteGold3xGlow1.Alpha = 0f;
            m_spriteGold3xGlow2.Alpha = 0f;
        }
    }

    public void UpdatePositions( FixedPoint fDeltaTime ) {
        if ( m_bVisible ) {
            m_visibilityPhase.Increment( fDeltaTime, ShowPanelDuration );
        }
        else {
            m_visibilityPhase.Decrement( fDeltaTime, HidePanelDuration );
        }

        // Eases the slide. With InvValue at 0.5, 0.5^1.75 is about 0.297, so fPhase is about
        // 0.703. The bar is then 70% of the way from hidden y -50 to shown y 21, both scaled.
        FixedPoint fPhase = 1f - MathFixed.Pow( m_visibilityPhase.InvValue, (FixedPoint)1.75f );
        FixedVector2 vHiddenPos = new FixedVector2( 240 * Stage.FixX, -50 * Stage.FixNoStretch );
        FixedVector2 vShownPos = new FixedVector2( 240 * Stage.FixX, 21 * Stage.FixNoStretch );

        m_vCenterPos = FixedVector2.Lerp( vHiddenPos, vShownPos, fPhase );

        m_spriteGradient.CenterPos = m_vCenterPos + new FixedVector2( 50, -1 * Stage.FixNoStretch );
        m_spriteGoldBar.CenterPos = m_vCenterPos + new FixedVector2( 50 * Stage.FixX, 0 * Stage.FixNoStretch );
        // Places the icon near the bar's left edge. For a bar 200 wide and an icon 60 wide at
        // scale 0.55, the x offset is (49.5 - 200) / 2 = -75.25. The icon's left edge is then
        // 91.75 left of the bar's center, about 8 inside the bar.
        m_spriteGold.CenterPos = m_spriteGoldBar.CenterPos + new FixedVector2( (m_spriteGold.Width * m_spriteGold.Scale * 1.5f - m_spriteGoldBar.Width) * 0.5f + 0 * Stage.FixX, 0 * Stage.FixNoStretch );
        m_spriteGoldPlus.CenterPos = m_vCenterPos + new FixedVector2( 132 * Stage.FixX, 0 * Stage.FixNoStretch );

        m_spriteDiamondBar.CenterPos = m_vCenterPos + new FixedVector2( 260 * Stage.FixX, 0 * Stage.FixNoStretch );
        m_spriteDiamond.CenterPos = m_spriteDiamondBar.CenterPos + new FixedVector2( (m_spriteDiamond.Width * m_spriteDiamond.Scale * 1.5f - m_spriteDiamondBar.Width) * 0.5f + 0 * Stage.FixX, 0 * Stage.FixNoStretch );
        m_spriteDiamondPlus.CenterPos = m_vCenterPos + new FixedVector2( 342 * Stage.FixX, 0 * Stage.FixNoStretch );

        // Both glows of each currency are centered on that currency's plus button.
        m_spriteGold3xGlow1.CenterPos = m_spriteGoldPlus.CenterPos;
        m_spriteGold3xGlow2.CenterPos = m_spriteGoldPlus.CenterPos;
        m_spriteDiamonds3xGlow1.CenterPos = m_spriteDiamondPlus.CenterPos;
        m_spriteDiamonds3xGlow2.CenterPos = m_spriteDiamondPlus.CenterPos;

        // Each position becomes the right edge of its counter's text, and Currency applies it at
        // its next Update.
        m_currencyGold.Position = m_vCenterPos + new FixedVector2( 110 * Stage.FixX, 2 * Stage.FixNoStretch );
        m_currencyDiamonds.Position = m_vCenterPos + new FixedVector2( 320 * Stage.FixX, 2 * Stage.FixNoStretch );

        // Hit areas are rebuilt on every call because each rectangle holds the bar's position when
        // it was made and would lag behind while the bar slides.
        m_btnGoldPlus.Entity.ScreenArea = new ScreenAreaRectangle( m_spriteGoldBar.CenterPos, m_spriteGoldBar.Width * Global.Consts.Campaign.CurrencyBox.SensitivityAreaWidthMult, m_spriteGoldBar.Height * Global.Consts.Campaign.CurrencyBox.SensitivityAreaHeightMult );
        m_btnDiamondPlus.Entity.ScreenArea = new ScreenAreaRectangle( m_spriteDiamondBar.CenterPos, m_spriteDiamondBar.Width * Global.Consts.Campaign.CurrencyBox.SensitivityAreaWidthMult, m_spriteDiamondBar.Height * Global.Consts.Campaign.CurrencyBox.SensitivityAreaHeightMult );
    }
    
    public void UpdateButtonStates( FixedPoint fDeltaTime ) {
        // During a battle intro the buttons are disabled and fully transparent and their glows are
        // hidden, whatever the visibility or offer state.
        if ( m_battle.HasBattleIntro ) {
            ButtonsEnabled = false;

            m_btnDiamondPlus.SetAlphaForAllStates(0);
            m_btnGoldPlus.SetAlphaForAllStates(0);

            UpdateTrippleOffers(fDeltaTime, false);
        }
        else {
            // Outside the intro the buttons respond only while the bar is set visible. They stop
            // taking clicks as soon as it starts sliding away, though the bar is still on screen.
            ButtonsEnabled = m_bVisible;

            m_btnDiamondPlus.SetAlphaForAllStates( 1 );
            m_btnGoldPlus.SetAlphaForAllStates( 1 );

            UpdateTrippleOffers( fDeltaTime, m_bTrippleOffer );
        }
    }

    public void Update( FixedPoint fDeltaTime ) {
        UpdatePositions( fDeltaTime );
        UpdateValues( fDeltaTime );
        UpdateButtonStates(fDeltaTime);

        // Gold and diamonds pulse on cycles of 0.7 and 0.8, so the two pulses drift apart instead
        // of beating together.
        UpdateButtonScale( m_btnGoldPlus, fDeltaTime, m_phaseGoldScale, 0.7f, Global.Consts.Campaign.CurrencyBox.Buttons.MaxScale.Default );
        UpdateButtonScale( m_btnDiamondPlus, fDeltaTime, m_phaseDiamondScale, 0.8f, Global.Consts.Campaign.CurrencyBox.Buttons.MaxScale.Default );
    }

    /// <summary>
    /// Shows one currency amount as text that counts from the previous total to a new one,
    /// right-aligned on a given position.
    /// </summary>
    public class Currency {
        protected string m_strSufix;

        /// <summary>
        /// The shown number is interpolated from m_nOldValue to m_nNewValue as
        /// m_phaseValueChangeAnimation runs from MIN to MAX.
        /// </summary>
        protected int m_nOldValue;
        protected int m_nNewValue;
        protected Phase m_phaseValueChangeAnimation;

        protected ESide m_eSide;

        protected FixedVector2 m_vPosition;
        protected Text m_text;

        public Currency( World world, AngelFont font, int nDepth, FixedVector2 vPosition, int nValue, Color colour, string strSufix, ESide eSide ) {
            m_eSide = eSide;

            m_text = world.Texts.Create();
            m_text.Font = font;
            m_text.Depth = nDepth + 2;
            m_text.Colour = colour;
            m_text.Scale = 0.6f;

            m_nOldValue = nValue;
            m_nNewValue = nValue;
            // Starting at MAX means no count plays for the initial value, and Update(0, nValue)
            // draws the text at once.
            m_phaseValueChangeAnimation = new Phase( Phase.MAX );

            m_strSufix = strSufix;

            m_vPosition = vPosition;
            Update( 0, nValue );
        }

        public FixedVector2 Position
        {
            get { return m_vPosition; }
            set { m_vPosition = value; }
        }

        public Text Text {
            get { return m_text; }
            set { m_text = value; }
        }

        public int GetCurrentValue() {
            // Rises use exponent 20 and falls use 1.5, so gains jump most of the way at once while
            // losses tick down more evenly. From 100 to 200 with InvValue at 0.9, 0.9^20 is about
            // 0.12, so the phase is about 0.88 and the shown value is 188. A fall from 200 to 100
            // at the same point shows about 185.
            float phase = 1 - UnityEngine.Mathf.Pow( m_phaseValueChangeAnimation.InvValue.ToFloat(), m_nNewValue > m_nOldValue ? 20 : 1.5f );
            int value = UnityEngine.Mathf.RoundToInt( Mathf.Lerp( (float)m_nOldValue, (float)m_nNewValue, phase ) );
            return value;
        }

        public bool IsPlayingAnimation() {
            return !m_phaseValueChangeAnimation.IsAtMax();
        }

        protected void UpdateValue( FixedPoint fDeltaTime, int nValue ) {
            // A new target that arrives mid-animation restarts the count from the previous target,
            // not from the number currently shown.
            if ( nValue != m_nNewValue ) {
                m_nOldValue = m_nNewValue;
                m_nNewValue = nValue;
                m_phaseValueChangeAnimation.Value = Phase.MIN;
            }

            // The duration depends on direction, with separate constants for going up and going
            // down.
            FixedPoint fDuration = ( m_nNewValue > m_nOldValue ) ? Global.Consts.Campaign.CurrencyBox.ValueChangeUpAnimationDuration : Global.Consts.Campaign.CurrencyBox.ValueChangeDownAnimationDuration;

            m_phaseValueChangeAnimation.Increment( fDeltaTime, fDuration );
        }

        public void Update( FixedPoint fDeltaTime, int nValue ) {
            UpdateValue( fDeltaTime, nValue );

            // The suffix is appended before GetSeparatedNumbers, so the helper formats the whole
            // string.
            m_text.Value = Global.Helper.GetSeparatedNumbers( GetCurrentValue().ToString() + m_strSufix );
            m_text.ResizeToFitTextFixNoStretch();

            FixedPoint f = m_eSide == ESide.Order ? 0 : 2 * Stage.FixNoStretch;
            // Centering the text half its scaled width left of Position.x puts its right edge on
            // Position.x, so extra digits grow leftward. The non-Order side also shifts y by 2 *
            // FixNoStretch.
            m_text.CenterPos = new FixedVector2( m_vPosition.x - m_text.Width / 2 * m_text.Scale, m_vPosition.y + f );
        }
    }
}
