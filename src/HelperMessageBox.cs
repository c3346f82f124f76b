/*
 * Shows a pop-up text box over a background panel that fades and scales in while shown and fades
 * out after Hide. ShowInfo plays a sound, sets the text, moves sprite and text to one center,
 * sizes the background to the text and sets the visible flag. Nothing animates until Update is
 * called each frame. Update moves m_visibilityPhase toward full or empty and hands it to
 * UpdatePanel, which sets alpha and scale on both the sprite and the text.
 */
using UnityEngine;


public class HelperMessageBox {
    protected Stage m_stage;

    protected Sprite2D m_spriteBackground;

    protected AudioClip m_sndPopUp;


    protected FixedVector2 m_vShadowOffset;
    protected InfoText m_message;

    
    protected bool m_bVisible;
    /// <summary>
    /// Runs up while m_bVisible is set and down when it is cleared; its value drives both alpha and
    /// scale in UpdatePanel.
    /// </summary>
    protected Phase m_visibilityPhase = new Phase();

    public HelperMessageBox( Stage stage, FastTexture texPanelBackground, 
            AudioClip sndPopUp,
            AngelFont fontSmall, int nDepth ) {

        m_stage = stage;
        m_sndPopUp = sndPopUp;

        m_spriteBackground = stage.Game.World.Sprites.Create();
        m_spriteBackground.Texture = texPanelBackground;
        m_spriteBackground.Depth = nDepth + 1;
        // Starts transparent, as does the text below, so the box stays unseen until Update raises
        // the phase; the text sits one depth above the background.
        m_spriteBackground.Alpha = 0;

        m_vShadowOffset = new FixedVector2(Global.Consts.UI.Helper.ShadowOffset.x * Stage.FixX, Global.Consts.UI.Helper.ShadowOffset.y * Stage.FixY);

        FixedVector2 vMaxSize = new FixedVector2( 300 * Stage.FixX, 70 * Stage.FixY );

        m_message = new InfoText(stage.Game.World, fontSmall, stage.Game.SharedState.Side, 0.75f);
        m_message.SetText(Vector2.zero, vMaxSize, string.Empty);
        m_message.SetDepth(nDepth + 2);

        m_message.SetColour(stage.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderMenuInfoTextColour : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour);

        m_message.RowSpacingMult = 1.1f;

        m_message.SetAlpha(0);
    }

    public Sprite2D SpriteBackground {
        get { return m_spriteBackground; }
    }

    public InfoText Message {
        get { return m_message; }
        set { m_message = value; }
    }

    public bool Visible {
        get { return m_bVisible; }
        set { m_bVisible = value; }
    }

    public void SetCenterPos(FixedVector2 vCenterPos) {
        m_spriteBackground.CenterPos = vCenterPos;
        m_message.CenterPos = vCenterPos;
    }

    public void ShowInfo( FixedVector2 vCenterPos, string strDescription ) {
        m_stage.Game.SoundPlayer.PlayOneShot(m_sndPopUp);
        m_message.SetText( strDescription );
        SetCenterPos(vCenterPos);
        // Must follow SetText, since the background is sized from the text rows just laid out.
        AdjustBackgroundSize();

        m_bVisible = true;
    }

    public void ShowInfo( FixedVector2 vCenterPos, string strDescription, FastTexture t) {
        m_stage.Game.SoundPlayer.PlayOneShot(m_sndPopUp);
        m_message.SetText(strDescription);
        SetCenterPos(vCenterPos);
        AdjustBackgroundSize();

        m_bVisible = true;
    }

    protected FixedPoint GetBackgroundWidth() {
        FixedPoint fMaxWidth = 0;

        FixedPoint fTmp = m_message.OverallScale;

        // OverallScale is held at 1 while measuring, so the width does not depend on the scale
        // UpdatePanel last set; the old scale is put back right after.
        m_message.OverallScale = 1;

        foreach ( Text row in m_message.TextRows ) {
            fMaxWidth = MathFixed.Max( fMaxWidth, row.Width * row.Scale );
        }

        m_message.OverallScale = fTmp;

        fMaxWidth += 50 * Stage.FixNoStretch;
        return fMaxWidth;
    }


    protected void AdjustBackgroundSize() {
        m_spriteBackground.Width = GetBackgroundWidth();

        if ( m_stage.Game.SharedState.Side == ESide.Order ) {
            // Height grows with row count: three rows on the Order side give 45 + 60 = 105 times
            // FixNoStretch, and 114 on the other side.
            m_spriteBackground.Height = (45 + 20 * m_message.RowsCount) * Stage.FixNoStretch;
        } else {
            m_spriteBackground.Height = (45 + 23 * m_message.RowsCount) * Stage.FixNoStretch;
        }
    }

    public void Hide() {
        // Only clears the flag; the fade-out happens over the following Update calls.
        m_bVisible = false;
    }

    protected void UpdatePanel() {
        FixedPoint fPhase = m_visibilityPhase.Value;

        if ( fPhase > 0 ) {
            FixedPoint fAlpha = GetAlpha( fPhase );
            m_spriteBackground.Alpha = fAlpha;
            m_message.SetAlpha( fAlpha );

            FixedPoint fScale = GetScale(fPhase) * Global.Consts.UI.Helper.Scale.BoxFinal;
            m_spriteBackground.Scale = fScale;
            m_message.OverallScale = fScale;
        }
        else {
            // At phase zero only alpha is forced to zero; the scale keeps its last value.
            m_spriteBackground.Alpha = 0;
            m_message.SetAlpha(0);
        }
    }

    protected FixedPoint GetScale(FixedPoint fPhase) {
        FixedPoint f1 = MathFixed.Lerp(Global.Consts.UI.Helper.Scale.LinearMin, Global.Consts.UI.Helper.Scale.LinearMax, fPhase);
        // The sine term is zero at phase 0 and 1 (sin 0 and sin π) and peaks near phase 0.707,
        // where phase squared is 0.5, so the box overshoots by SinMult midway and settles at
        // LinearMax.
        FixedPoint f2 = MathFixed.Sin(fPhase * fPhase * MathFixed.PI) * Global.Consts.UI.Helper.Scale.SinMult;
        return f1 + f2;
    }

    protected FixedPoint GetAlpha(FixedPoint phaseValue) {
        FixedPoint fLinear = MathFixed.Lerp(Global.Consts.UI.Helper.Alpha.LinearMin, Global.Consts.UI.Helper.Alpha.LinearMax, phaseValue);
        // Squaring gives an ease-in: a linear value of 0.5 yields alpha 0.25.
        return fLinear * fLinear;
    }

    public void Update( FixedPoint fDeltaTime ) {
        // Showing and hiding share AnimationDuration, so a hide partway through reverses from the
        // current phase.
        if ( m_bVisible ) {
            m_visibilityPhase.Increment( fDeltaTime, Global.Consts.UI.Helper.AnimationDuration );
        }
        else {
            m_visibilityPhase.Decrement( fDeltaTime, Global.Consts.UI.Helper.AnimationDuration );
        }

        UpdatePanel();
    }
}
