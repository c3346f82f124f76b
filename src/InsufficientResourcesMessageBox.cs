
/// <summary>
/// Shows a confirm dialog in which a resource icon and a short message sit side by side, in place
/// of the base box's wrapped message: an empty string goes to the base constructor, and the sprite
/// and text are built here two depth steps above the panel. Both are centred as one row on the
/// panel background and locked to it, so they move with the panel. Update(0) places everything at
/// the hidden start position before the first frame.
/// </summary>
public class InsufficientResourcesMessageBox : MessageBox
{
    // Stone sprite and text:
    protected Sprite2D m_spriteResource;
    protected Text m_textMessage;

    public InsufficientResourcesMessageBox(
        Stage stage, CommonElements commonElements,
        FastTexture texResource,
        string strTitle, string strMessage, string strConfirm,
        int nDepth)
        : base(stage, commonElements,
            500 * Stage.FixNoStretch, 120 * Stage.FixNoStretch,
            commonElements.m_texBtnEmpty[5], commonElements.m_texBtnX,
            nDepth, strTitle, string.Empty, strConfirm)
    {
        m_spriteResource = stage.Game.World.Sprites.Create();
        m_spriteResource.Texture = texResource;
        m_spriteResource.ResizeToTextureFixNoStretch();
        m_spriteResource.Depth = nDepth + 2;
        m_spriteResource.Scale = new FixedPoint(0.95f);

        m_textMessage = stage.Game.World.Texts.Create();
        m_textMessage.Font = commonElements.FontSmall;
        m_textMessage.Depth = nDepth + 2;
        m_textMessage.Scale = new FixedPoint(0.75f);
        m_textMessage.Colour = Global.Consts.UI.FontColour.OrderMenuInfoTextColour;
        m_textMessage.Value = strMessage;
        m_textMessage.ResizeToFitTextFixNoStretch();

        // Position the stone and text:
        FixedPoint fStoneWidth = m_spriteResource.Width * m_spriteResource.Scale;
        FixedPoint fSpaceBetween = 20 * Stage.FixNoStretch;
        FixedPoint fTextWidth = m_textMessage.Width * m_textMessage.Scale;
        FixedPoint fTotalWidth = fStoneWidth + fSpaceBetween + fTextWidth;
        // The row is centred as a whole. With an icon 40 wide and text 100 wide the total is 160,
        // so the icon's centre lands at -60 (spanning -80 to -40) and the text's at +30 (spanning
        // -20 to 80), leaving the 20-unit gap between them.
        m_spriteResource.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2((fStoneWidth - fTotalWidth) / 2, -2 * Stage.FixY);
        m_textMessage.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2((fTotalWidth - fTextWidth) / 2, 1 * Stage.FixY);

        m_lockedEntitiesManager.Lock(m_textMessage, SpritePanelBackground);
        m_lockedEntitiesManager.Lock(m_spriteResource, SpritePanelBackground);

        HiddenPanelPos = new FixedVector2(Stage.ScreenWidth / 2, -800 * Stage.FixY);
        CenterPos = HiddenPanelPos;

        Update(0);

        Fragile = true;
    }
}
