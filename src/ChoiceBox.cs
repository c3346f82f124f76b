/*
 * Two-choice dialog panel made of a wrapped message and two buttons, each an invisible sprite with
 * a text label over it. The constructor creates the message, the sprites and the labels, and locks
 * each label to its sprite. Every Update lets the base panel update, then re-centres the message
 * and places both buttons relative to the panel background. It refreshes the locked label pairs
 * last, so they are applied after the buttons have moved. Callers use BtnChoice1 and BtnChoice2 to
 * react to clicks, and ButtonsOffset to shift both buttons.
 */
using UnityEngine;
using static Global;

public class ChoiceBox : Panel
{
	protected World m_world;
	protected Game m_game;
	protected AngelFont m_font;

	protected Sprite2D m_spriteChoice1;
	protected Sprite2D m_spriteChoice2;
	protected Button m_btnChoice1;
	protected Button m_btnChoice2;
	protected Text m_textChoice1;
	protected Text m_textChoice2;

	protected InfoText m_message;

	protected int m_nDepth;

	protected LockedEntitiesManager m_lockedEntitiesManager;

	protected FixedVector2 m_vButtonsOffset = new FixedVector2( (FixedPoint)0f, (FixedPoint)0f );

	public ChoiceBox( Stage stage, CommonElements commonElements, FixedPoint fWidth, FixedPoint fHeight,
	                 FastTexture texButton, FastTexture texBack, int nDepth,
	                 string strTitle, string strMessage, string strBtnChoice1, string strBtnChoice2 )
		: base( stage, commonElements, fWidth, fHeight, strTitle, texBack, nDepth )
	{
		m_world = stage.Game.World;
		m_game = stage.Game;
		m_font = commonElements.FontMain;
		
		m_nDepth = nDepth;

		// The message bounds leave 40 scaled units on each side horizontally and 30 in total
		// vertically.
		FixedVector2 vBoundsSize = new FixedVector2(
			fWidth - 80 * Stage.FixNoStretch,
			fHeight - 30 * Stage.FixNoStretch );

		// The offset is zero, so the message starts at the panel centre, and UpdatePositions
		// re-centres it every frame.
		FixedVector2 vOffset = CenterPos + new FixedVector2( 0 * Stage.FixNoStretch,
		                                                 0 * Stage.FixNoStretch );

		m_message = new InfoText( m_world, commonElements.FontSmall, m_game.SharedState.Side, (FixedPoint)0.75f );
		m_message.SetText( vOffset, vBoundsSize, strMessage );
		m_message.SetDepth( nDepth + 2 );
		m_message.SetColour( Consts.UI.FontColour.OrderMenuInfoTextColour );
		m_message.RowSpacingMult = (FixedPoint)1.1f;

		m_spriteChoice1 = m_world.Sprites.Create();
		m_spriteChoice1.Texture = texButton;
		m_spriteChoice1.ResizeToTextureFixNoStretch();
		m_spriteChoice1.Depth = nDepth + 2;
		// The button sprite is fully transparent, so only the label one depth above it shows. The
		// sprite still keeps the texture's size.
		m_spriteChoice1.Alpha = 0f;

		m_btnChoice1 = ButtonFactory.CreateMainMenuButton( m_spriteChoice1 );
		RelatedButtons.Add( m_btnChoice1 );

		m_textChoice1 = m_world.Texts.Create();
		m_textChoice1.Font = commonElements.FontMain;
		m_textChoice1.Depth = nDepth + 3;
		m_textChoice1.Scale = (FixedPoint)0.6f;
		m_textChoice1.Colour = stage.Game.SharedState.Side == ESide.Order ? 
			Consts.UI.FontColour.OrderPanelTitleTextColour : Consts.UI.FontColour.ChaosPanelTitleTextColour;
		m_textChoice1.Value = strBtnChoice1;
		m_textChoice1.ResizeToFitTextFixNoStretch();
		// This is only the starting spot, 2 scaled units off the button centre. Once
		// UpdatePositions moves the buttons, the label follows through the lock refreshed in
		// Update.
		m_textChoice1.CenterPos = m_btnChoice1.Entity.CenterPos + new FixedVector2(0, 2 * Stage.FixNoStretch); 
		m_textChoice1.Alpha = (FixedPoint)1;

		m_spriteChoice2 = m_world.Sprites.Create();
		m_spriteChoice2.Texture = texButton;
		m_spriteChoice2.ResizeToTextureFixNoStretch();
		m_spriteChoice2.Depth = nDepth + 2;
		m_spriteChoice2.Alpha = 0f;
		
		m_btnChoice2 = ButtonFactory.CreateMainMenuButton( m_spriteChoice2 );
		RelatedButtons.Add( m_btnChoice2 );

		m_textChoice2 = m_world.Texts.Create();
		m_textChoice2.Font = commonElements.FontMain;
		m_textChoice2.Depth = nDepth + 3;
		m_textChoice2.Scale = (FixedPoint)0.6f;
		m_textChoice2.Colour = stage.Game.SharedState.Side == ESide.Order ? 
			Consts.UI.FontColour.OrderPanelTitleTextColour : Consts.UI.FontColour.ChaosPanelTitleTextColour;
		m_textChoice2.Value = strBtnChoice2;
		m_textChoice2.ResizeToFitTextFixNoStretch();
		m_textChoice2.CenterPos = m_btnChoice2.Entity.CenterPos + new FixedVector2(0, 2 * Stage.FixNoStretch); 
		m_textChoice2.Alpha = (FixedPoint)1;

		m_lockedEntitiesManager = new LockedEntitiesManager();
		// Each label is locked to its own button sprite, never to the other one.
		m_lockedEntitiesManager.Lock( m_textChoice1, m_spriteChoice1 );
		m_lockedEntitiesManager.Lock( m_textChoice2, m_spriteChoice2 );
	}

	public Button BtnChoice1
	{
		get { return m_btnChoice1; }
	}
	
	public Button BtnChoice2
	{
		get { return m_btnChoice2; }
	}

	/// <summary>
	/// A positive x offset moves the first button right and the second left by the same amount,
	/// bringing them together. The y offset moves both equally.
	/// </summary>
	public FixedVector2 ButtonsOffset
	{
		set { m_vButtonsOffset = value; }
		get { return m_vButtonsOffset; }
	}
	
	protected void UpdatePositions()
	{
		m_message.CenterPos = CenterPos;

		// The buttons sit a quarter of the background width either side of the centre and half the
		// background height off it vertically. With a background 400 wide and offset x 20, they
		// land at -80 and +80.
		m_btnChoice1.SetPositionForAllStates( CenterPos +
		                                     new FixedVector2( -SpritePanelBackground.Width / 4 + m_vButtonsOffset.x,
		                                                      	SpritePanelBackground.Height / 2 + m_vButtonsOffset.y ) );
		m_btnChoice1.UpdateSurface();
		
		m_btnChoice2.SetPositionForAllStates( CenterPos +
		                                     new FixedVector2( SpritePanelBackground.Width / 4 - m_vButtonsOffset.x,
		                                                      	SpritePanelBackground.Height / 2 + m_vButtonsOffset.y ) );
		m_btnChoice2.UpdateSurface();
	}
	
	public override void Update(FixedPoint fDeltaTime)
	{
		base.Update(fDeltaTime);

		UpdatePositions();

		// Locks are refreshed after the buttons have been placed for this frame.
		m_lockedEntitiesManager.Update();
	}
}
