/*
 * Builds the missions panel shown at the end of a game, adding outcome-specific buttons and a
 * rewards row. After a victory the constructor picks Replay and Done, and otherwise Give up and
 * Retry. It then creates the reward bar, its label, and the gold and diamond reward labels, sets
 * the visible position and fills the missions. Update runs the base panel first, then re-anchors
 * the whole rewards row to the panel's current centre, so the row follows the panel as it moves.
 */
using UnityEngine;


public class EndGameMissionsPanel : MissionsPanel
{
	protected Sprite2D m_spriteRewardBar;
	protected Text m_textReward;
	protected LabelWithPrice m_goldReward;
	protected LabelWithPrice m_diamondsReward;
	protected SocialNetworkCheckBox m_facebookCheckBox;
	protected SocialNetworkCheckBox m_twitterCheckBox;

	protected ShareWithFriendsMessage m_shareWithFriendsMessage;

	protected EMissionsPanelPic m_eCurrentButtonPic;

	public EndGameMissionsPanel(
		EndGame endGameStage,
		MissionsPanelElements missionPanelElements,
		CommonElements commonElements,
		FastTexture texBtnClose,
		int nDepth
	) : base(
		endGameStage,
		commonElements,
		missionPanelElements.m_texMissionsPanelPics,
		texBtnClose,
		MissionBars.ESpacing.EndGame,
		nDepth + 2)
	{
		m_game = endGameStage.Game;

		bool bVictory = m_game.SharedState.LastGame == ELastGame.Victory;

		CreateMissionsButton(
			ref m_btnLeft,
			bVictory ? EMissionsPanelPic.VictoryReplayButton : EMissionsPanelPic.DefeatGiveUpButton,
			bVictory ? "Replay" : "Give up"
		);

		CreateMissionsButton(
			ref m_btnRight,
			bVictory ? EMissionsPanelPic.VictoryDoneButton : EMissionsPanelPic.DefeatRetryButton,
			bVictory ? "Done" : "Retry"
		);


		World world = m_game.World;

		m_spriteRewardBar = world.Sprites.Create();
		m_spriteRewardBar.Texture = missionPanelElements.m_texMissionsPanelPics[(int)EMissionsPanelPic.RewardsBar];
		m_spriteRewardBar.ResizeToTextureFixNoStretch();
		// The reward bar spans 90% of the panel background's width.
		m_spriteRewardBar.Width = SpritePanelBackground.Width * (FixedPoint)0.9f;
		// The rewards row uses depths nDepth + 4 and + 5, above the base panel built at nDepth +
		// 2.
		m_spriteRewardBar.Depth = nDepth + 4;

		m_textReward = world.Texts.Create();
		m_textReward.Font = commonElements.FontSmall;
		m_textReward.Depth = nDepth + 5;
		m_textReward.Value = m_game.SharedState.Texts.GetText("Reward");
		m_textReward.ResizeToFitTextFixNoStretch();

		// The label width is capped at 120 units before the reward font scale is applied.
		FixedPoint fMaxPriceLabelWidth = (FixedPoint)120 * Stage.FixNoStretch;
		if (m_textReward.Width > fMaxPriceLabelWidth)
		{
			m_textReward.Width = fMaxPriceLabelWidth;
		}

		m_textReward.Scale = Global.Consts.Campaign.MissionsPanel.RewardFontScale;
		m_textReward.Colour = Global.Consts.UI.FontColour.OrderGoldCurrency;

		// Both reward labels start with a price of 0.
		m_goldReward = new LabelWithPrice(
			world,
			commonElements.m_texCurrency[(int)CommonElements.ECurrencyPic.Gold],
			commonElements.FontSmall,
			0,
			Global.Consts.UI.FontColour.OrderGoldCurrency,
			Global.Consts.Campaign.MissionsPanel.RewardFontScale,
			nDepth + 5);

		m_diamondsReward = new LabelWithPrice(
			world,
			commonElements.m_texCurrency[(int)CommonElements.ECurrencyPic.Diamonds],
			commonElements.FontSmall,
			0,
			Global.Consts.UI.FontColour.OrderDiamondsCurrency,
			Global.Consts.Campaign.MissionsPanel.RewardFontScale,
			nDepth + 5);

		// The diamond reward shows only when the shared state holds a positive diamond reward.
		m_diamondsReward.Visible =
			m_game.SharedState.RewardDiamonds.Get() > 0;

		// The visible position is set before UpdateMissions runs.
		VisiblePanelPos = new FixedVector2((FixedPoint)(Stage.ScreenWidth / 2), (FixedPoint)270 * Stage.FixY);

		UpdateMissions();
	}

	public LabelWithPrice GoldReward
	{
		get { return m_goldReward; }
	}
	public LabelWithPrice DiamondsReward
	{
		get { return m_diamondsReward; }
	}
	public SocialNetworkCheckBox FacebookCheckBox
	{
		get { return m_facebookCheckBox; }
	}
	public SocialNetworkCheckBox TwitterCheckBox
	{
		get { return m_twitterCheckBox; }
	}

	public override void Update(FixedPoint fDeltaTime)
	{
		base.Update(fDeltaTime);

		// The bar sits 90 units from the panel centre on y. The label is 115 units left of the
		// bar, gold 15 units right and diamonds 125 units right.
		m_spriteRewardBar.CenterPos = CenterPos + new FixedVector2((FixedPoint)0 * Stage.FixNoStretch, (FixedPoint)90 * Stage.FixNoStretch);

		m_textReward.CenterPos = m_spriteRewardBar.CenterPos + new FixedVector2((FixedPoint)(-115) * Stage.FixNoStretch, (FixedPoint)2 * Stage.FixNoStretch);

		m_goldReward.CenterPos = m_spriteRewardBar.CenterPos + new FixedVector2((FixedPoint)15 * Stage.FixNoStretch, (FixedPoint)0 * Stage.FixNoStretch);
		m_diamondsReward.CenterPos = m_spriteRewardBar.CenterPos + new FixedVector2((FixedPoint)125 * Stage.FixNoStretch, (FixedPoint)0 * Stage.FixNoStretch);
	}
}
