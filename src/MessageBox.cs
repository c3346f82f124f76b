/*
 * Builds a dialog panel holding a word-wrapped message and a confirm button whose label text is
 * locked to the button sprite. Each Update lets the panel move first, then puts the message at the
 * panel centre and the button half the background's height from it. Only after that does the lock
 * manager carry the label, and anything subclasses lock, along with their targets.
 */
using UnityEngine;

public class MessageBox : Panel
{
    protected World m_world;
    protected Game m_game;
    protected Sprite2D m_spriteCancel;
    protected Sprite2D m_spriteConfirm;
    protected Button m_btnConfirm;
    protected Text m_textConfirm;
    protected InfoText m_message;
    protected int m_nDepth;
    protected LockedEntitiesManager m_lockedEntitiesManager;

    public MessageBox(Stage stage, CommonElements commonElements, FixedPoint fWidth, FixedPoint fHeight, FastTexture texButton, FastTexture texBack, int nDepth, string strTitle, string strMessage, string strBtnConfirm)
        : base(stage, commonElements, fWidth, fHeight, strTitle, texBack, nDepth)
    {
        m_world = stage.Game.World;
        m_game = stage.Game;
        m_nDepth = nDepth;

        // The message wraps inside the panel size minus 80 units of width and 30 of height.
        FixedVector2 vMessageSizeLimits = new FixedVector2(fWidth - 80 * Stage.FixNoStretch, fHeight - 30 * Stage.FixNoStretch);
        FixedVector2 vMessagePos = CenterPos + new FixedVector2(0 * Stage.FixNoStretch, 0 * Stage.FixNoStretch);
        m_message = new InfoText(m_world, commonElements.FontSmall, m_game.SharedState.Side, 0.75f);
        m_message.SetText(vMessagePos, vMessageSizeLimits, strMessage);
        // The background is at nDepth, the message and button sprite at nDepth + 2, and the button
        // label at nDepth + 3.
        m_message.SetDepth(nDepth + 2);
        m_message.SetColour(Global.Consts.UI.FontColour.OrderMenuInfoTextColour);
        m_message.RowSpacingMult = 1.1f;

        m_spriteConfirm = m_world.Sprites.Create();
        m_spriteConfirm.Texture = texButton;
        m_spriteConfirm.ResizeToTextureFixNoStretch();
        m_spriteConfirm.Depth = nDepth + 2;
        m_spriteConfirm.Alpha = 0f;
        m_btnConfirm = ButtonFactory.CreateMainMenuButton(m_spriteConfirm);
        RelatedButtons.Add(m_btnConfirm);

        m_textConfirm = m_world.Texts.Create();
        m_textConfirm.Font = commonElements.FontMain;
        m_textConfirm.Depth = nDepth + 3;
        m_textConfirm.Scale = 0.6f;
        // The label uses the title colour of the player's side; any side other than Order gets the
        // Chaos colour.
        m_textConfirm.Colour = stage.Game.SharedState.Side == ESide.Order ?
            Global.Consts.UI.FontColour.OrderPanelTitleTextColour :
            Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
        m_textConfirm.Value = strBtnConfirm;
        m_textConfirm.ResizeToFitTextFixNoStretch();
        m_textConfirm.CenterPos = m_btnConfirm.Entity.CenterPos + new FixedVector2(0 * Stage.FixNoStretch, 2 * Stage.FixNoStretch);
        m_textConfirm.Alpha = 1;

        m_lockedEntitiesManager = new LockedEntitiesManager();
        m_lockedEntitiesManager.Lock(m_textConfirm, m_spriteConfirm);
    }

    public Button BtnConfirm
    {
        get { return m_btnConfirm; }
    }

    public Text TextConfirm
    {
        get { return m_textConfirm; }
        set { m_textConfirm = value; }
    }

    public InfoText Message
    {
        get { return m_message; }
        set { m_message = value; }
    }

    protected void UpdatePositions()
    {
        m_message.CenterPos = CenterPos;
        // The button is horizontally centred, with its centre on the background edge half the
        // background height away from the panel centre.
        m_btnConfirm.SetPositionForAllStates(CenterPos + new FixedVector2(0 * Stage.FixNoStretch, SpritePanelBackground.Height / 2));
        m_btnConfirm.UpdateSurface();
    }

    public override void Update(FixedPoint fDeltaTime)
    {
        base.Update(fDeltaTime);
        UpdatePositions();
        // Runs after UpdatePositions, so locked entities are moved relative to the positions set
        // this frame.
        m_lockedEntitiesManager.Update();
    }
}
