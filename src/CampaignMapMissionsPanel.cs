/*
 * Campaign-map version of the missions panel, with a difficulty button on the left, a Next or Play
 * button on the right and a localized "Enemies <difficulty>" label. The constructor builds the
 * buttons and widens the left button's hit area to cover the column of mission stars. Each Update
 * lets the base panel move first. It then re-centres those hit rectangles, picks the right
 * button's picture and places the label on the new panel position.
 */
using UnityEngine;
using static Global;

public class CampaignMapMissionsPanel : MissionsPanel
{
	protected Text m_textDifficulty;
	protected Stylus m_stylus;
	protected bool m_bStylusWasDown;
	protected ScreenAreaRectangle m_leftBtnArea;
	protected ScreenAreaRectangle m_starsArea;
	protected Entity2D m_topStar;
	protected Entity2D m_bottomStar;
	protected int m_nLastClickStarIndex = -1;
	protected Texts m_texts;

	protected EMissionsPanelPic m_eCurrentRightButtonPic;


	public CampaignMapMissionsPanel(Stage stage, MissionsPanelElements missinoPanelElements, CommonElements commonElements, FastTexture texBtnClose, int nDepth)
		: base( stage, commonElements, missinoPanelElements.m_texMissionsPanelPics, texBtnClose, MissionBars.ESpacing.CampaignMap, nDepth )
	{
		CreateMissionsButton( ref m_btnLeft, EMissionsPanelPic.BtnDifficulty, "Difficulty" );
		CreateMissionsButton( ref m_btnRight, EMissionsPanelPic.BtnNext, "Next" );

		// A zero-length base update runs before the button and star positions are read for the hit
		// rectangles below.
		base.Update( (FixedPoint)0f );

		m_texts = stage.Game.SharedState.Texts;

		m_topStar = MissionBars.SpriteMissionStarsList[0];
		m_bottomStar = MissionBars.SpriteMissionStarsList[ Consts.UI.EndGame.StarCount - 1 ];

		m_leftBtnArea = new ScreenAreaRectangle( m_btnLeft.Entity.CenterPos, m_btnLeft.Entity.Width, m_btnLeft.Entity.Height );
		// The stars rectangle is as wide as the panel. Its height is the distance between the
		// first and last star centres plus one and a half star heights, so stars 40 apart and 20
		// high give 40 + 30 = 70.
		m_starsArea = new ScreenAreaRectangle( SpritePanelBackground.CenterPos, SpritePanelBackground.Width, 
		                                      m_bottomStar.CenterPos.y - m_topStar.CenterPos.y + m_topStar.Height * (FixedPoint)1.5f );

		MultiScreenArea leftBtnMultiScreenArea = new MultiScreenArea();
		leftBtnMultiScreenArea.List.Add( m_leftBtnArea );
		leftBtnMultiScreenArea.List.Add( m_starsArea );

		// The left button's screen area is the list of its own rectangle and the stars rectangle,
		// so the stars region counts toward the difficulty button.
		m_btnLeft.Entity.ScreenArea = leftBtnMultiScreenArea;

		m_stylus = m_game.Stylus;

		m_textDifficulty = m_game.World.Texts.Create();
		m_textDifficulty.Font = commonElements.FontSmall;
		m_textDifficulty.Colour = m_game.SharedState.Side == ESide.Order ? 
			Consts.UI.FontColour.OrderMoney : Consts.UI.FontColour.ChaosMenuInfoTextColour;
		m_textDifficulty.Scale = (FixedPoint)0.8f;
		m_textDifficulty.Depth = nDepth + 2;
		UpdateDifficultyText();

		// Hidden puts the panel's centre half a screen width past the right edge, and visible
		// centres it. Both use the same scaled height.
		HiddenPanelPos = new FixedVector2( Stage.ScreenWidth * (FixedPoint)1.5f, (FixedPoint)275 * Stage.FixY );
		VisiblePanelPos = new FixedVector2( Stage.ScreenWidth / 2, (FixedPoint)275 * Stage.FixY );
	}

	public void UpdateDifficultyText()
	{
		// Joins the localized "Enemies" text, a space, and the localized text keyed by the enum
		// name of the last difficulty. Only the constructor calls this here, so it must be called
		// again after that difficulty changes.
		m_textDifficulty.Value = m_texts.GetText("Enemies") +
			   		" " + m_texts.GetText(m_game.SharedState.LastDifficulty.ToString());
		m_textDifficulty.ResizeToFitTextFixNoStretch();
	}
	protected void UpdateLeftBtnMultiRectPos()
	{
		// The rectangles keep the positions they were built with, so every frame they are moved to
		// follow the button and the midpoint of the stars.
		m_leftBtnArea.CenterPos = m_btnLeft.Entity.CenterPos;

		m_starsArea.CenterPos = new FixedVector2(
			SpritePanelBackground.CenterPos.x,
			(m_topStar.CenterPos.y + m_bottomStar.CenterPos.y) * (FixedPoint)0.5f );
	}

	protected void UpdateRightBtnSprite()
	{
		// The Order side on map 0 shows Play, and every other case shows Next.
		EMissionsPanelPic eButtonPic = 
			m_game.SharedState.Side == ESide.Order &&
			m_game.SharedState.MapNumber == 0 ? EMissionsPanelPic.BtnPlay : EMissionsPanelPic.BtnNext;

		// The texture and label are replaced only when the chosen picture differs from the one
		// last applied.
		if( eButtonPic != m_eCurrentRightButtonPic )
		{
			m_eCurrentRightButtonPic = eButtonPic;
			DualSpriteWithText sprite = (DualSpriteWithText)m_btnRight.Entity;
			sprite.SetMainTexture( m_texMissionsPanelPics[(int)m_eCurrentRightButtonPic] );
			string strText = m_game.SharedState.Texts.GetText( eButtonPic == EMissionsPanelPic.BtnNext ?
				"Next" : "Play");
			sprite.TextValue = strText;
		}
	}

	public override void Update( FixedPoint fDeltaTime )
	{
		// The base update runs first so the positions below follow this frame's panel position.
		base.Update(fDeltaTime);

		UpdateLeftBtnMultiRectPos();
		UpdateRightBtnSprite();

		m_textDifficulty.CenterPos = CenterPos + new FixedVector2(
			(FixedPoint)0 * Stage.FixNoStretch,
			(FixedPoint)96 * Stage.FixNoStretch);
	}
}
