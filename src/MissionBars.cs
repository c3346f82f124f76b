/*
 * Builds and drives one row per mission star slot in a missions panel: a star sprite, a highlight
 * sprite and a text label, kept in three parallel lists indexed from 0 to StarCount - 1. The
 * constructor reads the current map's missions for the player's side. UpdateValues later refreshes
 * textures and texts, puts match statistics in their place for multiplayer games and shrinks
 * labels that are too wide. Update has to run every frame to place rows by the chosen spacing, dim
 * rows locked by the last difficulty and advance the pulse started by RewardStar.
 */
using System;
using System.Collections.Generic;
using ClashOfLights;

public class MissionBars
{
	/// <summary>
	/// Selects which row offsets Update uses; each screen that shows the bars has its own vertical
	/// base and row step.
	/// </summary>
	public enum ESpacing
	{
		EndGame,
		Pause,
		CampaignMap
	}

	/// <summary>
	/// Creates all sprites and texts up front from world, so later calls only change their
	/// textures, values, positions and alpha. Every row reads mapMissions.AllMissionsList by index,
	/// so that list needs at least StarCount entries. The highlight sits at depth nDepth, with the
	/// star and text one above it.
	/// </summary>
	public MissionBars(
		World world,
		Game game,
		FastTexture[] texMissionsPanelPics,
		AngelFont fontMain,
		ESpacing eSpacing,
		int nDepth )
	{
		m_game = game;

		m_texMissionsPanelPics = texMissionsPanelPics;

		m_eSpacing = eSpacing;

		m_spriteMissionStarsList = new List<Sprite2D>();
		m_spriteMissionsHighlights = new List<Sprite2D>();

		m_textMissions = new List<Text>();

        MapMissions mapMissions = GetMapMissions();

        for ( int i = 0; i < Global.Consts.UI.EndGame.StarCount; i++ )
        {
            Mission mission = mapMissions.AllMissionsList[i];

            ///////////////////////////////////////////

            Sprite2D spriteMissionStars = world.Sprites.Create();
            bool bWereCompleted = mission.Completed;
            
            // Because kbNoHighlights is a constant true, this branch always runs. In Multiplayer
            // or SingleMultiplayer games every star starts filled whatever the mission's Completed
            // flag says; in other games only completed missions start filled.
            const bool kbNoHighlights = true;
            
            if ( kbNoHighlights )
            {
                bWereCompleted |= ( ( m_game.SharedState.GameType == EGameType.Multiplayer) ||
                                    ( m_game.SharedState.GameType == EGameType.SingleMultiplayer ) );
            }
            
            EMissionsPanelPic eMissionsPanelPic = bWereCompleted ? EMissionsPanelPic.StarFilled : EMissionsPanelPic.StarEmpty;
            
            // The enum value indexes m_texMissionsPanelPics directly, so the array order must
            // match EMissionsPanelPic.
            spriteMissionStars.Texture = m_texMissionsPanelPics[(int)eMissionsPanelPic];
            spriteMissionStars.ResizeToTextureFixNoStretch();
            spriteMissionStars.Depth = nDepth + 1;
            spriteMissionStars.Scale = Global.Consts.UI.EndGame.Stars.ScaleDefault;
    
            m_spriteMissionStarsList.Add( spriteMissionStars );

            ///////////////////////////////////////////

            Sprite2D spriteMissionHighlight = world.Sprites.Create();
            // Every highlight shares the texture at index 0 and a fixed 0.9 scale; its width feeds
            // the horizontal offset computed in Update.
            spriteMissionHighlight.Texture = m_texMissionsPanelPics[0];
            spriteMissionHighlight.ResizeToTextureFixNoStretch();
            spriteMissionHighlight.Depth = nDepth + 0;
            spriteMissionHighlight.Scale = (FixedPoint)0.9f;

            m_spriteMissionsHighlights.Add( spriteMissionHighlight );

            ///////////////////////////////////////////

            Text textMission = world.Texts.Create();
            
            textMission.Font = fontMain;
            textMission.Depth = nDepth + 1;
            textMission.Scale = Global.Consts.Campaign.MissionsPanel.MissionDescriptionFontScale;
            // Label colour follows the player's side: Order gets one constant and every other side
            // gets the Chaos one.
            textMission.Colour = ( game.SharedState.Side == ESide.Order )
                                    ? Global.Consts.UI.FontColour.OrderMoney
                                    : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;

            textMission.Value = mission.Description;
            textMission.ResizeToFitTextFixNoStretch();

            m_textMissions.Add( textMission );
        }
    }

    /////////////////////////////////////////////////////////////////////////

    public List<Sprite2D> SpriteMissionStarsList
    {
        get { return m_spriteMissionStarsList; }
    }

    /////////////////////////////////////////////////////////////////////////

    public void RewardStar( int nMissionNum )
    {
        // Switches one row's star to filled and restarts its pulse from Phase.MIN. If another star
        // was still pulsing, its scale is first put back to the default, because only one star is
        // tracked and the old one would otherwise keep its mid-pulse size. nMissionNum must be a
        // valid row index.
        if ( m_nAnimateStar != -1 )
        {
            m_spriteMissionStarsList[m_nAnimateStar].Scale = Global.Consts.UI.EndGame.Stars.ScaleDefault;
        }

        m_nAnimateStar = nMissionNum;
        m_spriteMissionStarsList[nMissionNum].Texture = m_texMissionsPanelPics[(int)EMissionsPanelPic.StarFilled];

        m_phaseAnimateStarScale.Value = Phase.MIN;
    }

    /////////////////////////////////////////////////////////////////////////

    protected void UpdateRewardedStarScale( FixedPoint fDeltaTime )
    {
        // Advances the pulse of the star in m_nAnimateStar and does nothing while that is -1. The
        // phase moves by fDeltaTime against ScaleAnimationDuration, and its value becomes an
        // amount from 0 to 1 by squaring a sine, so the star grows toward ScaleMax and shrinks
        // back.
        if ( m_nAnimateStar == -1 )
        {
            return;
        }

        m_phaseAnimateStarScale.Increment( fDeltaTime, Global.Consts.UI.EndGame.Stars.ScaleAnimationDuration );

        // At a phase of 0.5 the amount is sin(PI/2)^2 = 1 and the scale is ScaleMax; at 0 or 1 it
        // is 0 and the scale is ScaleDefault. Squaring keeps the amount non-negative and flattens
        // the curve near both ends.
        FixedPoint fAmount = MathFixed.Sin( m_phaseAnimateStarScale.Value * MathFixed.PI );

        fAmount *= fAmount;

        FixedPoint fScale = MathFixed.Lerp( Global.Consts.UI.EndGame.Stars.ScaleDefault,
                                    Global.Consts.UI.EndGame.Stars.ScaleMax,
                                    fAmount );

        m_spriteMissionStarsList[m_nAnimateStar].Scale = fScale;

        // Once the phase is full, clearing the index stops further updates and leaves the last
        // computed scale on the sprite.
        if ( m_phaseAnimateStarScale.IsAtMax() )
        {
            m_nAnimateStar = -1;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    protected MapMissions GetMapMissions()
    {
        // Picks the current map's mission list from the Order or Chaos collection, chosen by the
        // player's side and indexed by MapNumber. A MapNumber of -1 gives null and no index is
        // used.
        int nMapNumber = m_game.SharedState.MapNumber;

        UnityEngine.Debug.Log( nMapNumber + "--" + m_game.SharedState.OrderMissionLists.Count );

        MapMissions mapMissions = null;
        if ( nMapNumber != -1 )
        {
            mapMissions = ( ( m_game.SharedState.Side == ESide.Order ) ? m_game.SharedState.OrderMissionLists[nMapNumber]
                                                                  : m_game.SharedState.ChaosMissionLists[nMapNumber] );
        }

        return mapMissions;
    }

    ///////////////////////////////////////////////////////////////////////////

    protected int GetShopUpgradesPercentage()
    {
        // Works out the percentage of upgrades owned across the shop's upgradable items on the
        // player's side, rounded to the nearest whole number. Items that are not
        // UpgradableItemData, or that belong to the other side, are skipped. Each counted item
        // adds its upgrade count to nOwned and 20 to nTotal.
        int nOwned = 0;
        int nTotal = 0;

        ESide eGameSide = m_game.SharedState.Side;

        ItemDataManager itemManager = m_game.SharedState.ItemManager;

        foreach ( ItemData itemData in itemManager.ItemsData )
        {
            UpgradableItemData upgradableItem = itemData as UpgradableItemData;
            if ( upgradableItem == null )
            {
                continue;
            }

            ESide eItemSide = Marketplace.GetMarketplaceItemSide( upgradableItem.MarketItem );

            bool bSameSide = ( eItemSide == eGameSide );

            if ( bSameSide )
            {
                nOwned += upgradableItem.GetTotalUpgradesCount();
                nTotal += 20;
            }
        }

        //Avoid divide by zero
        int MinPercentage = 50;

        // Adding nTotal / 2 before the integer division rounds halves up: 13 owned of 40 gives
        // (1300 + 20) / 40 = 33, where plain division would give 32. With no matching items nTotal
        // is 0 and the fixed 50 is returned.
        int nPercentage = ( nTotal == 0 ) ? MinPercentage
                                        : ( (nOwned * 100) + (nTotal / 2) ) / nTotal;    

        return nPercentage;
    }

    ////////////////////////////////////////////////////////

    public void UpdateValues()
    {
        // Refreshes every row from the current map's missions. In multiplayer it also replaces
        // star textures and label texts with match results and statistics. After the labels are
        // sized, the widest one decides whether all of them are shrunk to fit.
        bool bMultiplayer = ( ( m_game.SharedState.GameType == EGameType.Multiplayer ) ||
                              ( m_game.SharedState.GameType == EGameType.SingleMultiplayer ) );

        bool bWon = ( m_game.SharedState.LastGame == ELastGame.Victory );

        MapMissions mapMissions = GetMapMissions();

        FixedPoint fLongestDescription = (FixedPoint)0;

        for ( int x = 0; x < Global.Consts.UI.EndGame.StarCount; x++ )
        {
            Mission mission = mapMissions.AllMissionsList[x];

            ////////////////////////////////////////

			EMissionsPanelPic eMissionsPanelPic = ( ( mission.Completed ) ? EMissionsPanelPic.StarFilled : EMissionsPanelPic.StarEmpty );

            // In multiplayer the star shows only the last game's outcome, the same picture on
            // every row, and mission completion is ignored.
            if ( bMultiplayer )
            {
                eMissionsPanelPic = bWon ? EMissionsPanelPic.PvPWinStar : EMissionsPanelPic.PvPLostStar;
            }

            m_spriteMissionStarsList[x].Texture = m_texMissionsPanelPics[(int)eMissionsPanelPic];
            m_spriteMissionStarsList[x].ResizeToTextureFixNoStretch();

            ////////////////////////////////////////

            m_textMissions[x].Value = mission.Description;	

            // Multiplayer labels are overwritten with statistics chosen by row index; rows past
            // index 4 keep the mission description set just above.
            if ( bMultiplayer )
            {
                // For example, 125.4 seconds rounds to 125, which shows as 2 minutes and 5
                // seconds.
                int nTimeInSeconds = MathFixed.RoundToInt( m_game.SharedState.TotalSecondsPlayed );
                int nMinutes = nTimeInSeconds / 60;
                int nSeconds = nTimeInSeconds % 60;

                bool bPrivatePassword = m_game.SharedState.UsePrivatePassword;
                // Victory and defeat totals come from either the private-password counters or the
                // automatch counters, depending on UsePrivatePassword.
                int nTotalVictories = bPrivatePassword ? m_game.SharedState.TotalPrivateVictories
                    : m_game.SharedState.TotalAutomatchVictories;
                int nTotalDefeats = bPrivatePassword ? m_game.SharedState.TotalPrivateDefeats
                    : m_game.SharedState.TotalAutomatchDefeats;
                int nTotal = nTotalVictories + nTotalDefeats;

                //Avoid divide by zero
                int MinWinningPercentage = 50;

                // This uses the same round-half-up scheme as GetShopUpgradesPercentage: 3 wins and
                // 5 defeats give (300 + 4) / 8 = 38, since 37.5 rounds up. With no games at all
                // the result is 50.
                int nWinningPercentage = ( nTotal == 0 ) ? MinWinningPercentage
                    : ( (nTotalVictories * 100) + (nTotal / 2) ) / nTotal;

                string strText = string.Empty;
                string strTemplate = string.Empty;

                // Each case looks up a localized template by key and fills it with string.Format,
                // so each template must expect the arguments passed here: two for the duration and
                // one for each of the others.
                switch ( x )
                {
                    case 0:
                        strTemplate = m_game.SharedState.Texts.GetText( "LastBattleDuration" );
                        m_textMissions[x].Value = string.Format( strTemplate, nMinutes, nSeconds );
                        break;

                    case 1:
                        strText = bPrivatePassword ? "TotalPrivateVictories"
                                    : "TotalAutomatchVictories";
                        strTemplate = m_game.SharedState.Texts.GetText( strText );
                        m_textMissions[x].Value = string.Format( strTemplate, nTotalVictories );
                        break;
                    
                    case 2:
                        strText = bPrivatePassword ? "TotalPrivateDefeats"
                            : "TotalAutomatchDefeats";
                        strTemplate = m_game.SharedState.Texts.GetText( strText );                        
                        m_textMissions[x].Value = string.Format( strTemplate, nTotalDefeats );
                        break;

                    case 3:
                        strTemplate = m_game.SharedState.Texts.GetText( "WinningPercentage" );
                        m_textMissions[x].Value = string.Format( strTemplate, nWinningPercentage );
                        break;

                    case 4:
                        strText = ( m_game.SharedState.Side == ESide.Order ) ? "OrderUpgradesCount"
                                        : "ChaosUpgradesCount";
                        strTemplate = m_game.SharedState.Texts.GetText( strText );
                        int nUpPercentage = GetShopUpgradesPercentage();
                        m_textMissions[x].Value = string.Format( strTemplate, nUpPercentage );
                        break;
                }
            }

            ////////////////////////////////////////

            m_textMissions[x].ResizeToFitTextFixNoStretch();

            // Keeps the widest label's Width after resizing and before any shrink below.
            fLongestDescription = MathFixed.Max( fLongestDescription, m_textMissions[x].Width );
        }

        // The 430-unit limit is scaled by Stage.FixNoStretch, like the other layout numbers.
        FixedPoint fMaxWidth = 430 * Stage.FixNoStretch;

        if ( fLongestDescription > fMaxWidth )
        {
            // Every label gets the same factor so their sizes stay consistent. A longest label of
            // 860 scaled units against the 430 limit gives 0.5, which halves every label's width,
            // short ones included.
            FixedPoint fScale = fMaxWidth / fLongestDescription;

            for ( int x = 0; x < Global.Consts.UI.EndGame.StarCount; x++ )
            {
                m_textMissions[x].Width *= fScale;
            }

        }

    }

    /////////////////////////////////////////////////////////////////////////
    
    public void Update( FixedPoint fDeltaTime, FixedVector2 vPos )
    {
        // Lays out every row relative to vPos, sets each row's alpha by difficulty and then
        // advances the star pulse, so it has to run each frame for RewardStar's animation to play.
        for ( int x = 0; x < Global.Consts.UI.EndGame.StarCount; x++ )
        {
            FixedPoint fPosX = (FixedPoint)0;
            FixedPoint fPosY = (FixedPoint)0;

			// fPosX is the layout's vertical base and fPosY the per-row step; both end up in the Y
			// component below. A spacing with no case leaves both at 0.
			switch ( m_eSpacing )
    		{
        		case ESpacing.CampaignMap:
					fPosX = -130;
					fPosY = 47 * x;
            		break;

				case ESpacing.Pause:
					fPosX = -127;
					fPosY = 49 * x;
					break;

                case ESpacing.EndGame:
                    fPosX = -135;
                    fPosY = 45 * x;
                    break;
    		}

            // For CampaignMap row 2, fPosY is 94, so the star's centre Y is (-130 - 7 + 94) = -43
            // and its X is -155, both multiplied by Stage.FixNoStretch and added to vPos.
            m_spriteMissionStarsList[x].CenterPos = ( vPos + new FixedVector2( ( -155 ) * Stage.FixNoStretch,
                                                              ( fPosX - 7 + ( fPosY ) ) * Stage.FixNoStretch ) );
            
            // The highlight is centred on the star, shifted right by half its own scaled width, so
            // its left edge lines up with the star's centre.
            m_spriteMissionsHighlights[x].CenterPos = m_spriteMissionStarsList[x].CenterPos +
                                                        new FixedVector2( m_spriteMissionsHighlights[x].Width / 2 * m_spriteMissionsHighlights[x].Scale, 0 );

            // Adding half the scaled text width to -135 makes -135 the label's left edge whatever
            // its length. The label's Y offset is 4 units more than the star's (-3 against -7).
            m_textMissions[x].CenterPos = ( vPos + new FixedVector2( ( -135 ) * Stage.FixNoStretch + m_textMissions[x].Width / 2 * m_textMissions[x].Scale,
                                                                ( fPosX - 3 + ( fPosY ) ) * Stage.FixNoStretch ) );
        }

        for ( int x = 0; x < Global.Consts.UI.EndGame.StarCount; x++ )
        {
            // Rows at or past the easy or hard mission count are locked for that difficulty and
            // drawn with LockedMissionAlpha. Unfair and Impossible lock nothing here, and
            // multiplayer never dims rows. Unlocked rows are set back to full opacity each frame,
            // so a change of difficulty shows on the next update.
            bool bBlockedEasyMission = ( x >= Global.Consts.Battle.Missions.EasyMissions ) &&
                                            ( m_game.SharedState.LastDifficulty == EDifficulty.Easy );
            bool bBlockedHardMission = ( x >= Global.Consts.Battle.Missions.HardMissions ) &&
                                            ( m_game.SharedState.LastDifficulty == EDifficulty.Hard );
            bool bMultiplayer = ( ( m_game.SharedState.GameType == EGameType.Multiplayer ) ||
                                ( m_game.SharedState.GameType == EGameType.SingleMultiplayer ) );

            if ( ( bBlockedEasyMission || bBlockedHardMission ) && !bMultiplayer )
            {
                m_spriteMissionStarsList[x].Alpha = Global.Consts.Campaign.MissionsPanel.LockedMissionAlpha;
                m_spriteMissionsHighlights[x].Alpha = Global.Consts.Campaign.MissionsPanel.LockedMissionAlpha;
                m_textMissions[x].Alpha = Global.Consts.Campaign.MissionsPanel.LockedMissionAlpha;
            }
            else
            {
                m_spriteMissionStarsList[x].Alpha = ( FixedPoint )1.0f;
                m_spriteMissionsHighlights[x].Alpha = ( FixedPoint )1.0f;
                m_textMissions[x].Alpha = ( FixedPoint )1.0f;                
            }
        }

        UpdateRewardedStarScale( fDeltaTime );
    }

    ////////////////////////////////////////////////////////

	protected Game m_game;

	/// <summary>
	/// Textures indexed by EMissionsPanelPic values, used by the constructor, RewardStar and
	/// UpdateValues.
	/// </summary>
	protected FastTexture[] m_texMissionsPanelPics;

    /// <summary>
    /// Parallel to m_spriteMissionsHighlights and m_textMissions: element x of each list belongs to
    /// the same row.
    /// </summary>
    protected List<Sprite2D> m_spriteMissionStarsList;
    protected List<Sprite2D> m_spriteMissionsHighlights;

    protected List<Text> m_textMissions;

    protected ESpacing m_eSpacing;

    /// <summary>
    /// Row whose star is pulsing, or -1 when none is; only one star animates at a time.
    /// </summary>
    protected int m_nAnimateStar = -1;
    /// <summary>
    /// Progress of the current pulse, restarted by RewardStar and advanced by
    /// UpdateRewardedStarScale.
    /// </summary>
    protected Phase m_phaseAnimateStarScale = new Phase();
}
