/*
 * Builds a slide-in panel with one button per side, grouped in a RelatedButtons set that gets its
 * updates through the stage's update event. Any click in the group resets the group, and setting
 * Visible also switches whether the group reacts. Each Update re-centers the two buttons on either
 * side of the panel's current center. This keeps them attached to the panel while it slides
 * between its hidden and visible positions.
 */
using System;

public class SelectSide : Panel {
    protected Game m_game;
    protected World m_world;
    protected RelatedButtons m_selectButtons;
    protected LoginPanelElements m_loginElements;
    protected AngelFont m_fontSmall;
    protected Button m_btnChaosSide;
    protected Button m_btnOrderSide;
    protected SpriteWithText m_spriteOrder;
    protected SpriteWithText m_spriteChaos;
    protected LockedEntitiesManager m_lockedEntitiesManager;
    protected Sprite2D m_topBarPicture;
    protected Sprite2D m_spritePicture;
    protected Sprite2D m_contentBg;
    /// <summary>
    /// Unscaled panel size. The width sets the panel width, and at the end of the constructor the
    /// height replaces the 500-unit height passed to the base constructor.
    /// </summary>
    public static FixedVector2 panelWidthAndHeight = new FixedVector2(600, 342);
    protected static FixedVector2 m_vLoginBtnOffset;

    public SelectSide(Stage stage, CommonElements commonElements, int nDepth) : base(stage, commonElements,
    panelWidthAndHeight.x * Stage.FixNoStretch, 500 * Stage.FixNoStretch,
    stage.Game.SharedState.Texts.GetText("SelectSideText"), commonElements.m_texBtnX, nDepth) {
        m_game = stage.Game;
        m_world = m_game.World;
        m_selectButtons = new RelatedButtons(m_game.Stylus, m_game.SoundPlayer);
        // Subscribed before the buttons are added, so every click in the group resets it.
        m_selectButtons.OnClickEvent += ResetRelatedButtons;
        // The group is updated each frame by the stage, not by this panel's Update.
        stage.UpdateEvent += m_selectButtons.Update;
        
        m_fontSmall = commonElements.FontSmall;

        SpriteWithText spriteWithText = new SpriteWithText(m_world, commonElements.m_texBtnOrder, m_fontSmall);
        spriteWithText.TextValue = m_game.SharedState.Texts.GetText("Order") + m_game.SharedState.Texts.GetText("SideText");
        spriteWithText.Scale = 0.5f;
        spriteWithText.TextScaleMult = 1.2f;
        spriteWithText.Width = 200 * Stage.FixNoStretch;
        spriteWithText.Height = 200 * Stage.FixNoStretch;
        spriteWithText.Depth = nDepth + 6;
        m_btnOrderSide = ButtonFactory.CreateMainMenuButton(spriteWithText);
        m_selectButtons.Add(m_btnOrderSide);

        SpriteWithText chaosSpriteWithText = new SpriteWithText(m_world, commonElements.m_texBtnChaos, m_fontSmall);
        chaosSpriteWithText.TextValue = m_game.SharedState.Texts.GetText("Chaos") + m_game.SharedState.Texts.GetText("SideText");
        chaosSpriteWithText.TextScaleMult = 1.2f;
        chaosSpriteWithText.Width = 200 * Stage.FixNoStretch;
        chaosSpriteWithText.Height = 200 * Stage.FixNoStretch;
        chaosSpriteWithText.Scale = 0.5f;
        chaosSpriteWithText.Depth = nDepth + 6;
        m_btnChaosSide = ButtonFactory.CreateMainMenuButton(chaosSpriteWithText);
        m_selectButtons.Add(m_btnChaosSide);

        m_lockedEntitiesManager = new LockedEntitiesManager();

        // The hidden position is half a screen width past the right edge, at the same height as
        // the centered visible position.
        HiddenPanelPos = new FixedVector2(Stage.ScreenWidth * 1.5f, 260 * Stage.FixY);
        VisiblePanelPos = new FixedVector2(Stage.ScreenWidth / 2, 260 * Stage.FixY);
        SpritePanelBackground.Height = panelWidthAndHeight.y * Stage.FixNoStretch;
    }

    public World World { get { return m_world; } }
    public RelatedButtons SelectButtons { get { return m_selectButtons; } }
    public override bool Visible {
        get { return base.Visible; }
        set {
            base.Visible = value;
            // Reads base.Visible back rather than value, so the buttons follow whatever state the
            // base setter settled on.
            m_selectButtons.Active = base.Visible;
        }
    }
    public AngelFont FontSmall { get { return m_fontSmall; } }
    public Button BtnChaosSide { get { return m_btnChaosSide; } }
    public Button BtnOrderSide { get { return m_btnOrderSide; } }

    protected void ResetRelatedButtons(object sender, EventArgs e) {
        m_selectButtons.Reset();
    }
    public void UpdateConnectionButtons() {
        // Stores a vertical offset of 90 scaled units in a static field shared by every instance.
        m_vLoginBtnOffset = new FixedVector2(0, 90 * Stage.FixNoStretch);
    }

    public override void Update(FixedPoint fDeltaTime) {
        base.Update(fDeltaTime);
        // Positions are recomputed each frame from CenterPos: Chaos sits 120 scaled units right of
        // center and Order 120 left.
        m_btnChaosSide.Entity.CenterPos = CenterPos + new FixedVector2(120 * Stage.FixNoStretch, 0);
        m_btnOrderSide.Entity.CenterPos = CenterPos + new FixedVector2(-120 * Stage.FixNoStretch, 0);
    }
}
