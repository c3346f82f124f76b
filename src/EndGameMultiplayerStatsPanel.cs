/*
 * Builds and runs the end-of-match panel for multiplayer games on top of the missions panel. The
 * constructor picks the two buttons' pictures and labels from whether the last game was won. It
 * adds a reward row with a gold label and a diamonds label. On a win it also adds Facebook and
 * Twitter checkboxes and, when shared state asks for it, a share-with-friends message. Update
 * re-anchors the reward row to the panel centre each frame and ticks the checkboxes. It shows the
 * share message only once both checkboxes have fully faded in. All the decisions read
 * m_game.SharedState: the outcome, side, map number and per-map reward flags.
 */
using UnityEngine;

public class EndGameMultiplayerStatsPanel : MissionsPanel
{
    protected Sprite2D m_spriteRewardBar;
    protected Text m_textReward;

    protected LabelWithPrice m_goldReward;
    protected LabelWithPrice m_diamondsReward;

    protected SocialNetworkCheckBox m_facebookCheckBox;
	protected SocialNetworkCheckBox m_twitterCheckBox;

    protected ShareWithFriendsMessage m_shareWithFriendsMessage;

    protected EMissionsPanelPic m_eCurrentButtonPic;

    /// <summary>
    /// The base gets nDepth + 2, and the reward bar and its texts use nDepth + 4 and + 5, so the
    /// reward row draws above the panel body. The base constructor must run first because
    /// SpritePanelBackground is read below to place the checkboxes.
    /// </summary>
    public EndGameMultiplayerStatsPanel(EndGame endGameStage, MissionsPanelElements missionPanelElements, CommonElements commonElements, FastTexture texBtnClose, int nDepth)
        : base(endGameStage, commonElements, missionPanelElements.m_texMissionsPanelPics, texBtnClose, MissionBars.ESpacing.EndGame, nDepth + 2)
    {
        m_game = endGameStage.Game;

        // Buttons depend on if player has won or lost
        bool victory = m_game.SharedState.LastGame == ELastGame.Victory;
        CreateMissionsButton(ref m_btnLeft, victory ? EMissionsPanelPic.PurpleReplay : EMissionsPanelPic.BlueQuit, victory ? "Replay" : "Give up");
        CreateMissionsButton(ref m_btnRight, victory ? EMissionsPanelPic.GreenNext : EMissionsPanelPic.PurpleRetry, victory ? "Done" : "Retry");

        World world = m_game.World;

        m_spriteRewardBar = world.Sprites.Create();
        m_spriteRewardBar.Texture = missionPanelElements.m_texMissionsPanelPics[(int)EMissionsPanelPic.RewardsBar];
        m_spriteRewardBar.ResizeToTextureFixNoStretch();
        m_spriteRewardBar.Depth = nDepth + 4;

        m_textReward = world.Texts.Create();
        m_textReward.Font = commonElements.FontSmall;
        m_textReward.Depth = nDepth + 5;
        m_textReward.Value = m_game.SharedState.Texts.GetText("Reward");
        m_textReward.ResizeToFitTextFixNoStretch();
        // The reward caption is first sized to its text and then capped at 120 scaled units, so a
        // long translated word cannot push into the gold label placed to its right.
        FixedPoint fMaxWidth = 120 * Stage.FixNoStretch;
        if (m_textReward.Width > fMaxWidth) {
            m_textReward.Width = fMaxWidth;
        }

        m_textReward.Scale = Global.Consts.Campaign.MissionsPanel.RewardFontScale;
        m_textReward.Colour = Global.Consts.UI.FontColour.OrderGoldCurrency;

        // Both labels start at a price of 0. The GoldReward and DiamondsReward properties expose
        // them so callers can change them.
        m_goldReward = new LabelWithPrice(world, commonElements.m_texCurrency[(int)EValueTexture.Gardeners], commonElements.FontSmall,
            /* nPrice */ 0,
            Global.Consts.UI.FontColour.OrderGoldCurrency, Global.Consts.Campaign.MissionsPanel.RewardFontScale, nDepth + 5);
        m_diamondsReward = new LabelWithPrice(world, commonElements.m_texCurrency[(int)EValueTexture.Diamonds], commonElements.FontSmall,
            /* nPrice */ 0,
            Global.Consts.UI.FontColour.OrderDiamondsCurrency, Global.Consts.Campaign.MissionsPanel.RewardFontScale, nDepth + 5);
        // Decided once here: the diamonds label stays hidden when the shared diamond reward is 0
        // or less at construction.
        m_diamondsReward.Visible = m_game.SharedState.RewardDiamonds.Get() > 0;

        VisiblePanelPos = new FixedVector2(Stage.ScreenWidth / 2, 270 * Stage.FixY);

        // The checkboxes and the share message exist only after a win. Update checks the same
        // condition before touching the checkboxes, so on a loss these fields stay null.
        if (m_game.SharedState.LastGame == ELastGame.Victory)
        {
            m_facebookCheckBox = new SocialNetworkCheckBox(m_game, world,
                this, endGameStage.m_texVirality,
                commonElements.m_texCurrency[(int)EValueTexture.Diamonds], commonElements.FontSmall,
                SocialNetworkCheckBox.ESocialNetwork.Facebook,
                new FixedVector2(SpritePanelBackground.Width * -0.5f, SpritePanelBackground.Height * 0.14f),
                false, nDepth);

            m_twitterCheckBox = new SocialNetworkCheckBox(m_game, world,
                this, endGameStage.m_texVirality,
                commonElements.m_texCurrency[(int)EValueTexture.Diamonds], commonElements.FontSmall,
                SocialNetworkCheckBox.ESocialNetwork.Twitter,
                new FixedVector2(SpritePanelBackground.Width * -0.5f, SpritePanelBackground.Height * 0.365f),
                false, nDepth);

            { // Should diamonds rewards be shown
                SharedState sharedState = m_game.SharedState;
                // A reward is offered only when this map has not yet been rewarded for the
                // player's side, for example Order side on map 3 looks up
                // OrderFacebookRewardedMapsArray[3]. The two checkboxes appear staggered, after
                // 1.1 and 1.35.
                bool facebookReward = sharedState.Side == ESide.Order ? !sharedState.OrderFacebookRewardedMapsArray[sharedState.MapNumber] : !sharedState.ChaosFacebookRewardedMapsArray[sharedState.MapNumber];
                bool showFacebookReward = m_game.SharedState.LastGame == ELastGame.Victory && facebookReward;
                if (showFacebookReward)
                {
                    m_facebookCheckBox.ShowAfterDelay(1.1f);
                }

                bool twitterReward = sharedState.Side == ESide.Order ? !sharedState.OrderTwitterRewardedMapsArray[sharedState.MapNumber] : !sharedState.ChaosTwitterRewardedMapsArray[sharedState.MapNumber];
                bool showTwitterReward = m_game.SharedState.LastGame == ELastGame.Victory && twitterReward;
                if (showTwitterReward)
                {
                    m_twitterCheckBox.ShowAfterDelay(1.35f);
                }
            }

            if (m_game.SharedState.ShowShareWithFriends)
            {
                // Created hidden and updated once with zero delta so it takes its position against
                // the panel background before its first real frame.
                m_shareWithFriendsMessage = new ShareWithFriendsMessage(endGameStage, new FixedVector2(235 * Stage.FixX, 353 * Stage.FixY), endGameStage.m_texShareWithFriends, commonElements.FontSmall, nDepth);
                m_shareWithFriendsMessage.Visible = false;
                m_shareWithFriendsMessage.Update(SpritePanelBackground.CenterPos, 0);
            }
        }

        Title = "Multiplayer";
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
        
        // Urgh, hardcode alert!!
        m_spriteRewardBar.CenterPos = CenterPos + new FixedVector2(0 * Stage.FixNoStretch, 90 * Stage.FixNoStretch);
        m_textReward.CenterPos = m_spriteRewardBar.CenterPos + new FixedVector2(-115 * Stage.FixNoStretch, 2 * Stage.FixNoStretch);
        
        m_goldReward.CenterPos = m_spriteRewardBar.CenterPos + new FixedVector2(15 * Stage.FixNoStretch, 0 * Stage.FixNoStretch);
        m_diamondsReward.CenterPos = m_spriteRewardBar.CenterPos + new FixedVector2(125 * Stage.FixNoStretch, 0 * Stage.FixNoStretch);

        if (m_game.SharedState.LastGame == ELastGame.Victory)
        {
            m_facebookCheckBox.Update(fDeltaTime);
            m_twitterCheckBox.Update(fDeltaTime);
        }

        if (m_shareWithFriendsMessage != null)
        {
            // The message is non-null only after a win, so the checkboxes read here are known to
            // exist. The message stays hidden until both checkboxes' visibility phases reach their
            // maximum.
            m_shareWithFriendsMessage.Visible = m_game.SharedState.ShowShareWithFriends && Visible && m_facebookCheckBox.PhaseVisibility.IsAtMax() && m_twitterCheckBox.PhaseVisibility.IsAtMax();
            m_shareWithFriendsMessage.Update(SpritePanelBackground.CenterPos, fDeltaTime);
        }
    }

}
