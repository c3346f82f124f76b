/// <summary>
/// Shows a pulsing speech bubble with text that fades in and out next to a marker. ShowNextTo sets
/// the visible flag and places the bubble 80 scaled units off the marker on x and -80 on y. Hide
/// clears the flag and drops alpha and the visibility phase to zero at once. Either update method
/// advances the visibility phase toward its show or hide duration and uses it as the alpha. Both
/// methods scale the bubble by 0.95 + 0.05·sin(PI·phase), which stays between 0.95 and 1, and shift
/// it by 0.6 of its size times the shrink. UpdateForBattleMap also applies the map zoom and offset.
/// UpdateBasic moves the text 10 units when the bubble is flipped vertically.
/// </summary>
public class TapHereMessage
{

    protected Stage       m_stage;

    protected Sprite2D    m_spriteBubble;
    protected InfoText   m_message;
    protected FixedVector2  m_vCenterPos;
    protected bool        m_bFlippedVerticaly;

    protected bool        m_bVisible;
    protected Phase       m_phaseAnimation       = new Phase();
    protected Phase       m_phaseVisibility      = new Phase();

    public TapHereMessage(Stage stage, FastTexture texBackground, AngelFont fontSmall, string strText, int nDepth)
    {
        m_stage = stage;

        m_spriteBubble = stage.Game.World.Sprites.Create();
        m_spriteBubble.Texture = texBackground;
        m_spriteBubble.ResizeToTextureFixNoStretch();
        m_spriteBubble.Depth = nDepth;
        m_spriteBubble.Alpha = 0.0f;

        FixedVector2 vMessageSize = new FixedVector2(MathFixed.Abs(m_spriteBubble.Width), m_spriteBubble.Height);

        FixedPoint fMessageScale = 0.6f;
        m_message = new InfoText(stage.Game.World, fontSmall, stage.Game.SharedState.Side, fMessageScale);
        m_message.SetText((FixedVector2)UnityEngine.Vector2.zero, vMessageSize, strText);
        m_message.SetDepth(nDepth + 1);
        m_message.SetColour((stage.Game.SharedState.Side == ESide.Order) ? Global.Consts.UI.FontColour.OrderMenuInfoTextColour :
                                                                       Global.Consts.UI.FontColour.ChaosMenuInfoTextColour);
        m_message.RowSpacingMult = 1.0f;
        m_message.SetAlpha(0.0f);
    }

    public bool Visible
    {
        get { return m_bVisible; }
        set { m_bVisible = value; }
    }

    public void FlipBubbleVerticaly()
    {
        m_spriteBubble.Height = -m_spriteBubble.Height;
        m_bFlippedVerticaly = true;
    }

    public void FlipBubbleHorizontaly()
    {
        m_spriteBubble.Width = -m_spriteBubble.Width;
    }

    public void ShowNextTo(FixedVector2 vMarkerPos)
    {
        Visible = true;
        m_vCenterPos = vMarkerPos + new FixedVector2(80 * Stage.FixNoStretch, -80 * Stage.FixNoStretch);
    }

    public void Hide()
    {
        Visible = false;
        m_message.SetAlpha(0.0f);
        m_spriteBubble.Alpha = 0.0f;
        m_phaseVisibility.Value = 0.0f;
    }

    public void UpdateForBattleMap(FixedPoint fDeltaTime, FixedVector2 vOffset, FixedPoint fZoom)
    {
        if (m_bVisible)
        {
            m_phaseVisibility.Increment(fDeltaTime, Global.Consts.Campaign.TapHere.ShowDuration);
        }
        else
        {
            m_phaseVisibility.Decrement(fDeltaTime, Global.Consts.Campaign.TapHere.HideDuration);
        }

        FixedPoint fAlpha = m_phaseVisibility.Value;

        m_spriteBubble.Alpha = fAlpha;
        m_message.SetAlpha(fAlpha);

        m_phaseAnimation.IncrementCycled(fDeltaTime, Global.Consts.Campaign.TapHere.FlashDuration);

        FixedPoint fZoomAnimationScale = 0.95f;
        FixedPoint fScale = fZoomAnimationScale + (1 - fZoomAnimationScale) * MathFixed.Sin(m_phaseAnimation.Value * MathFixed.PI);

        m_spriteBubble.Scale = fScale * fZoom;
        m_message.OverallScale = fScale * fZoom;

        FixedVector2 vPos = m_vCenterPos * fZoom + vOffset + new FixedVector2(-m_spriteBubble.Width * 0.6f, m_spriteBubble.Height * 0.6f) * (1 - fScale);

        m_spriteBubble.CenterPos = vPos;
        m_message.CenterPos = vPos;
    }

    public void UpdateBasic(FixedPoint fDeltaTime)
    {
        if (m_bVisible)
        {
            m_phaseVisibility.Increment(fDeltaTime, Global.Consts.Campaign.TapHere.ShowDuration);
        }
        else
        {
            m_phaseVisibility.Decrement(fDeltaTime, Global.Consts.Campaign.TapHere.HideDuration);
        }

        FixedPoint fAlpha = m_phaseVisibility.Value;

        m_spriteBubble.Alpha = fAlpha;
        m_message.SetAlpha(fAlpha);

        m_phaseAnimation.IncrementCycled(fDeltaTime, Global.Consts.Campaign.TapHere.FlashDuration);

        FixedPoint fZoomAnimationScale = 0.95f;
        FixedPoint fScale = fZoomAnimationScale + (1 - fZoomAnimationScale) * MathFixed.Sin(m_phaseAnimation.Value * MathFixed.PI);

        m_spriteBubble.Scale = fScale;
        m_message.OverallScale = fScale;

        FixedVector2 vPos = m_vCenterPos + new FixedVector2(-m_spriteBubble.Width * 0.6f, m_spriteBubble.Height * 0.6f) * (1 - fScale);

        m_spriteBubble.CenterPos = vPos;
        vPos = m_bFlippedVerticaly ? vPos + new FixedVector2(0, 10 * Stage.FixNoStretch) : vPos; 

        m_message.CenterPos = vPos;
    }
}
