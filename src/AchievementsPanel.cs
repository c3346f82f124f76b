/*
 * Shows the achievements of one group as a grid of up to ten entries, in five rows and two
 * columns. Resetup releases the old entries, retitles the panel from localized text and builds the
 * new grid. SetupAsMasterPanel gives one panel input handling, tied to a left and a right panel,
 * plus a group navigation strip. Other panels call LockToMasterPanel and then follow the master's
 * center plus a fixed offset on every Update.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Obfuscation(ApplyToMembers = false)]
public class AchievementsPanel : Panel
{
	public AchievementsPanel(Stage stage, CommonElements commonElements, AchievementsElements achievementsElements, int nDepth)
		: base(stage, commonElements, 680*Stage.FixNoStretch, 290*Stage.FixNoStretch, " ", commonElements.m_texBtnX, nDepth)
	{
		m_commonElements = commonElements;
		m_achievementsElements = achievementsElements;
		m_game = stage.Game;
		VisiblePanelPos = GetOriginalCenterPos();
	}

	public CommonElements CommonElements { get { return m_commonElements; } }
	public AchievementsElements AchievementsElements	{ get { return m_achievementsElements; } }
	public Game Game { get { return m_game; } }
	public AchievementsNavigation Navigation  { get { return m_navigation; } set	{ m_navigation = value; } }
    public EAchievmentGroup SelectedGroup 	{ get { return m_eSelectedGroup; } set { m_eSelectedGroup = value; } }

		
	public FixedVector2 GetOriginalCenterPos()
	{
		return new FixedVector2(Stage.ScreenWidth/2, 260*Stage.FixY); 
	}

	
	public void CleanUp()
	{
		foreach (var achievementInfo in m_allAchievementInfos)
		{
			achievementInfo.CleanUp();
		}
		m_allAchievementInfos.Clear();
	}
	
	protected void UpdateTitle(EAchievmentGroup eGroup)
	{
		int nGroupIndex = Achievement.GetGroupIndex(eGroup);
		// The text key joins the side's enum name with the one-based group index, so group index 0
		// on side Order looks up OrderAchievementsGroup1.
		string cGroupName = m_game.SharedState.Side.ToString()+"AchievementsGroup"+(nGroupIndex+1);
		string cText = m_game.SharedState.Texts.GetText(cGroupName);
		Title = cText;
	}
		
	public void Resetup(EAchievmentGroup eGroup)
	{
		CleanUp();
		m_eSelectedGroup = eGroup;
		UpdateTitle(eGroup);
		
		int nCurAchievementIndex = 0;
		var achievements = m_game.SharedState.Achievements.FindAllAchievements(eGroup);
		
		FixedPoint fPanelInnerWidth = SpritePanelBackground.Width;
		FixedPoint fPanelInnerHeight = SpritePanelBackground.Height;
		FixedPoint fBorderX = 0.05f;
		FixedPoint fBorderY = 0.05f;

		FixedPoint fPaddingY = 0.07f;
		FixedPoint fPaddingX = 0.07f;

		FixedPoint fGapX = 0.03f;
		FixedPoint fGapColumnX = 0.02f;

		
		// Box width is 0.44 of the inner width: 1 - 0.05 - 0.05 - 0.02 = 0.88, split over two
		// columns. Box height is 0.148 of the inner height: 1 - 0.07 - 0.07 - 4 * 0.03 = 0.74,
		// split over five rows.
		FixedPoint fAchievementBoxWidth = fPanelInnerWidth*(1-fBorderX - fBorderY - fGapColumnX)/(2);
		FixedPoint fAchievementBoxHeight = fPanelInnerHeight*(1-fPaddingX - fPaddingY - fGapX*(5-1))/5;

		FixedPoint fAchievementVerticalStep = fAchievementBoxHeight+(fPanelInnerHeight*fGapX);
		FixedPoint fAchievementHorizontalStep = fAchievementBoxWidth+(fPanelInnerWidth*fGapColumnX);
		
		// The first box center sits at -0.23 of the width and -0.356 of the height. The steps are
		// 0.46 of the width and 0.178 of the height, so the second column lands at +0.23 and the
		// fifth row at +0.356, and the grid is symmetric about zero.
		FixedVector2 vStartOfTable =
				new FixedVector2(
					+fPanelInnerWidth * (fBorderY - (FixedPoint)0.5f) + (fAchievementBoxWidth*(FixedPoint)0.5f),
					+fPanelInnerHeight * (fPaddingX - (FixedPoint)0.5f) + (fAchievementBoxHeight*(FixedPoint)0.5f)
				);

		int nDepth = SpritePanelBackground.Depth + 2;
		// Entries fill row by row: achievement 0 goes to row 0, column 0, and achievement 1 to row
		// 0, column 1. A group with more than ten achievements shows only its first ten.
		for (int i = 0; i < 5; ++i)
		{
			for (int j = 0; j < 2; ++j)
			{
				// Breaking here stops filling the grid when the group has fewer than ten
				// achievements; the navigation update below still runs.
				if (nCurAchievementIndex >= achievements.Count)
					break;

				FixedVector2 vCenter = vStartOfTable + new FixedVector2(j*fAchievementHorizontalStep, i*fAchievementVerticalStep);

				AchievementInfo newAchievement = new AchievementInfo();

				Achievement curAchievement = achievements[nCurAchievementIndex++];
				newAchievement.Init(this, m_game.World, curAchievement, vCenter, fAchievementBoxWidth, fAchievementBoxHeight, nDepth);
				m_allAchievementInfos.Add(newAchievement);
			}
		}
		
		if (m_navigation != null)
		{
			m_navigation.SelectedGroup = Achievement.GetGroupIndex(eGroup);
		}
	}
		
	public void SetupAsMasterPanel(Stage stage, AchievementsPanel leftAchievementsPanel, AchievementsPanel rightAchievementsPanel, FastTexture[] texShopTextures)
	{
		// A visible panel that is not locked calls m_input in Update, so this setup must run
		// before such a panel updates.
		m_input = new AchievementsInput(this, leftAchievementsPanel, rightAchievementsPanel, stage.Game.Stylus);
		int nDepth = SpritePanelBackground.Depth;
		m_navigation = new AchievementsNavigation(stage.Game.World, stage.Game.SharedState.Side, texShopTextures, nDepth);
	}

	public void LockToMasterPanel(Panel masterPanel, FixedVector2 vLockOffset)
	{
		m_masterPanel = masterPanel;
		m_vLockOffset = vLockOffset;
	}
	
	public override void Update(FixedPoint fDeltaTime)
	{
		
		if (m_masterPanel != null)
		{
			// This is set before base.Update, so the base update works with this frame's custom
			// position.
			OffscreenState = Panel.EOffscreenState.CustomPos;
			CustomPanelPos = m_masterPanel.CenterPos + m_vLockOffset;
		}
		else if (Visible)
		{
			m_input.Update(fDeltaTime);
		}
		
		base.Update(fDeltaTime);
		
		foreach (var achievementInfo in m_allAchievementInfos)
		{
			achievementInfo.Update();
		}
		
		if (m_navigation != null)
		{
			// The strip stays at the horizontal screen center and sits 180 units, scaled by
			// Stage.FixY, from the panel center on the y axis.
			m_navigation.CenterPos = new FixedVector2(Stage.ScreenWidth/2, CenterPos.y + 180*Stage.FixY); 
		}
	}
	
	protected CommonElements					m_commonElements;
	protected AchievementsElements				m_achievementsElements;
	protected Game								m_game;
	protected AchievementsInput					m_input;
	protected List<AchievementInfo>				m_allAchievementInfos = new List<AchievementInfo>();
	protected Panel								m_masterPanel;
	protected FixedVector2						m_vLockOffset;
	protected AchievementsNavigation			m_navigation;
    protected EAchievmentGroup                  m_eSelectedGroup;
}
