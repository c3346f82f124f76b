/*
 * Runs the loading screen shown before a battle, driven by EState in Update. Init prepares
 * objects, ShowNow creates the full-screen graphics, and the fade-in then leads to one of three
 * paths: a Play or Cancel button, a supercharged offer panel, or starting play at once. A play or
 * cancel action starts FadeOut, which fades in a side-coloured cover, raises
 * DoneShowingLoadingEvent when it finishes, and may destroy everything ShowNow and ShowButtons
 * created. In the multiplayer waiting state, Update also refreshes the search text and timer every
 * frame, and it can switch to a robot level once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoadingToPlay
{
	/// <summary>
	/// None is another name for Idle, not a separate state.
	/// </summary>
	public enum EState
	{
		Idle,
		FadeIn,
		SuperPanel,
		ClosingPanel,
		Play,
		WaitForOpponent,	// For multiplayer, waiting for oppponent
		FadeOut,
		None = Idle,
	}
	
	protected EState				m_eState;
	
	protected Battle				m_battle;
	protected World					m_world;
	protected RelatedButtons		m_relatedButtons;
	
	protected Phase					m_helpPhase;
	/// <summary>
	/// This phase starts at its maximum, and only the SuperPanel state lowers it. FadeOut reads it
	/// to decide whether the logo follows the loading image alpha or stays hidden.
	/// </summary>
	protected Phase					m_logoFadeOutPhase = new Phase(Phase.MAX);
	
	protected SpriteWithText		m_spritePlay;
	protected Button				m_btnPlay;
	
	protected Entity2D				m_background;
	protected Entity2D				m_loadingImage;
	protected Text					m_textLoading;
	protected Sprite2D				m_spriteBattleTowersLogo;
	
	protected int					m_nDepth;
	
	protected bool					m_bHideAfterFadeOut = true;
	
	/// <summary>
	/// Makes sure LoadToRobot runs at most once.
	/// </summary>
	private bool isLoad = false;

	// --- Events ---> .
	private EventHandler m_DoneShowingHelpEvent;
	
	/// <summary>
	/// The public event adds and removes handlers on the private delegate, which is called with a
	/// null EventArgs once FadeOut completes.
	/// </summary>
	public event EventHandler DoneShowingLoadingEvent
	{
        add { m_DoneShowingHelpEvent += value; }
        remove { m_DoneShowingHelpEvent -= value; }
	}
	
	public EState State
	{
		get
		{
			return m_eState;
		}
		set
		{
			m_eState = value;
		}
	}

	public void RaiseDoneShowingLoadingEvent()
	{
		if (m_DoneShowingHelpEvent != null)
		{
			m_DoneShowingHelpEvent(this, null);
		}
	}

	public void Init(Battle battle, World world, int nDepth)
	{
		ItemDataManager.ms_eSuperchargedItem = EMarketplaceItem.Unknown;
		
		// Set params
		m_nDepth = nDepth;

		// Set values
		m_battle = battle;
		m_world = world;
		
		m_eState = EState.Idle;
		m_helpPhase = new Phase();
		
		// Instantiate objects and controllers
		m_spritePlay = new SpriteWithText(m_world, battle.CommonElements.m_texBtnEmpty, battle.CommonElements.FontMain);
		m_spritePlay.TextScaleMult = 0.5f;
		
		m_relatedButtons = new RelatedButtons(m_battle.Game.Stylus, m_battle.Game.SoundPlayer);
	}
	
	public bool IsButtonEnabled()
	{
		return m_btnPlay.Active;
	}
	
	public void SetButtonEnabled(bool bEnabled)
	{
		// The texture is swapped only when the state really changes. m_btnPlay is null until
		// ShowButtons runs, so this needs ShowButtons first.
		if (IsButtonEnabled() != bEnabled)
		{
			m_btnPlay.Active = bEnabled;
			
			m_spritePlay.SetChangeAllButtonTextures(
				bEnabled
				?
				m_battle.CommonElements.m_texBtnEmpty
				:
				m_battle.CommonElements.m_texBtnEmptyDisabled);
		}
	}

	public void ShowNow()
	{
		// Create graphical objects here
		m_background = m_world.Rectangles.Create();
		m_background.ResizeToFullScreenKeepAspectRatio();
		m_background.Depth = m_nDepth + 10;
		(m_background as Rectangle2D).Colour = m_battle.Game.SharedState.Side == ESide.Order ? 	Global.Consts.Fade.Colours.Order
																								: 	Global.Consts.Fade.Colours.Chaos;
		// The background starts transparent. FadeOut raises its alpha to hide the screen behind
		// the side colour.
		m_background.Alpha = 0;
		
		m_loadingImage = m_world.Sprites.Create();
		(m_loadingImage as Sprite2D).Texture = m_battle.m_texLoading;
		(m_loadingImage as Sprite2D).ResizeToFullScreenKeepAspectRatio();
		m_loadingImage.Depth = m_nDepth;
		m_loadingImage.Alpha = 1;
		
		m_spriteBattleTowersLogo = Global.Helper.CreateLoadingLogo(m_world, m_battle.m_texBattleTowersLogo, m_battle.Game.SharedState.Side, 1, m_nDepth + 1);
		
		if (m_battle.Game.SharedState.GameType == EGameType.Multiplayer)
		{
			m_textLoading = Global.Helper.CreateLoadingText(m_world, m_battle.Game.SharedState.Texts, m_battle.CommonElements.FontSmall, m_battle.Game.SharedState.Side, 1, m_nDepth + 1);
		}
		
		m_eState = EState.FadeIn;
		// Because the phase is already at its maximum, the zero-delta Update below can finish
		// FadeIn on this same call if Increment leaves a maxed phase where it is.
		m_helpPhase.Value = Phase.MAX;
		
		Update(0);
	}

	public void ShowButtons()
	{
		FixedPoint fButtonPosX;
		FixedPoint fButtonInitialPosX;
		if (m_battle.Game.SharedState.GameType == EGameType.Multiplayer)
		{
			// The multiplayer Cancel button sits at the left and slides in from 240 units further
			// left. The single-player Play button sits right of centre and slides in from the
			// right.
			fButtonPosX = 90 * Stage.FixX;
			fButtonInitialPosX = fButtonPosX - 240 * Stage.FixX;
			
			m_spritePlay.TextValue = m_battle.Game.SharedState.Texts.GetText("Cancel");
		}
		else
		{
			fButtonPosX = (1280 - 570) * Stage.FixX;
			fButtonInitialPosX = fButtonPosX + 240 * Stage.FixX;
			
			m_spritePlay.TextValue = m_battle.Game.SharedState.Texts.GetText("Play");
		}
		
		if (m_battle.Game.SharedState.Side == ESide.Order)
		{
			m_spritePlay.CenterPos = new FixedVector2(fButtonPosX, 415.5f * Stage.FixY);
		}
		else
		{
			m_spritePlay.CenterPos = new FixedVector2(fButtonPosX, 418.5f * Stage.FixY);
		}

		m_spritePlay.Depth = m_nDepth + 2;
		m_spritePlay.TextOffset = new FixedVector2(0, m_spritePlay.MainTexture.Height * 0.07f);
		m_btnPlay = ButtonFactory.CreateMainMenuButton(m_spritePlay);
		// Only one click handler is attached: Cancel for multiplayer, Play for other game types.
		if (m_battle.Game.SharedState.GameType == EGameType.Multiplayer)
		{
			m_btnPlay.OnClickEvent += OnButtonCancelClick;
		}
		else
		{
			m_btnPlay.OnClickEvent += OnButtonPlayClick;
		}
		m_btnPlay.State(Button.EStableState.Normal).Scale = 1.3;
		m_btnPlay.State(Button.EStableState.Initial).PositionX = fButtonInitialPosX;
		
		m_btnPlay.State(Button.EStableState.Selected).Scale = 1.2f;

		m_btnPlay.State(Button.EStableState.Done).Scale = 1.3f;
		m_btnPlay.State(Button.EStableState.Done).Alpha = 1;
		
		m_btnPlay.DelayBeforeAppearing = Global.Consts.UI.Button.DelayBeforeAppearing.LoadingToPlay;
		
		m_relatedButtons.Reset();
		m_relatedButtons.Add(m_btnPlay);
		
		// A zero-delta update applies the buttons' initial state at once.
		m_relatedButtons.Update(this, new Stage.UpdateEventArgs(0));
	}

	protected void HideButtons()
	{
		m_relatedButtons.Remove(m_btnPlay);
		
		m_btnPlay = null;
		
		m_spritePlay.DestroyResources();
		m_spritePlay = null;
		
		// HideButtons also destroys the logo, so after it runs the logo can't be used until
		// ShowNow creates it again.
		m_world.Sprites.Destroy(m_spriteBattleTowersLogo);
	    m_spriteBattleTowersLogo = null;
	}
	
	public void ClickPlayButton()
	{
		m_relatedButtons.SafeRaiseOnClickEvent(m_btnPlay);
	}
	
	public void OnButtonCancelClick(System.Object sender, EventArgs e)
	{
		// Cancel acts only while waiting for an opponent. The fade keeps its graphics, and the
		// handler added here moves to the campaign map when the fade ends. The try flag below is
		// reset whatever the state.
		if (State == EState.WaitForOpponent)
		{
			m_battle.Game.SoundPlayer.PlayOneShot(m_battle.m_sndMenuClick);
			
			// Stop communications
			m_battle.Game.ActionServer.StopCommunications = true;
			
			DoneShowingLoadingEvent += OnGoToCampaignMapEvent;
			StartFadeout(false);
		}
		if (m_battle.Game.SharedState.m_eTry == ETryMultiplayer.ETryMultiplayer)
		{
			m_battle.Game.SharedState.m_eTry = ETryMultiplayer.Normal;
		}
	}
	
	public void OnGoToCampaignMapEvent(System.Object sender, EventArgs e)
	{
		m_battle.GoToCampaignMap();
	}
	
	public void PlayEventHandle()
	{
		// Takes the same steps as OnButtonPlayClick without event arguments. OnFinishedFadeIn uses
		// it when the try flag skips the button.
		m_battle.Game.SoundPlayer.PlayOneShot(m_battle.m_sndMenuClick);

		StartFadeout(true);
		m_battle.ResumeGame();
		m_battle.BattleGUI.PauseMenuPhase.Value = Phase.MIN;
	}
	
	public void OnButtonPlayClick(System.Object sender, EventArgs e)
	{
		m_battle.Game.SoundPlayer.PlayOneShot(m_battle.m_sndMenuClick);

		StartFadeout(true);
		m_battle.ResumeGame();
		m_battle.BattleGUI.PauseMenuPhase.Value = Phase.MIN;
	}

	public void StartFadeout(bool bHideAfterFadeOut)
	{
		m_bHideAfterFadeOut = bHideAfterFadeOut;
		m_eState = EState.FadeOut;
		// The fade phase restarts at its minimum. In FadeOut the background alpha follows it up to
		// full cover.
		m_helpPhase.Value = Phase.MIN;
	}
	
	protected void OnFinishedFadeIn()
	{
		// After the fade-in: multiplayer waits for an opponent with a Cancel button. Otherwise a
		// supercharged offer shows the panel. Otherwise the Play button appears, unless the try
		// flag starts play right away.
		if (m_battle.Game.SharedState.GameType == EGameType.Multiplayer)
		{
			m_eState = EState.WaitForOpponent;
			
			ShowButtons();
		}
		else
		{
			
			if (m_battle.CheckForSuperchargedOffer())
			{
				m_eState = EState.SuperPanel;
				
				ShowSuperchargedOffer();
			}
			else
			{
				m_eState = EState.Play;
				if (m_battle.Game.SharedState.m_eTry == ETryMultiplayer.ETryMultiplayer)
				{
					PlayEventHandle();
				}
				else
				{
					ShowButtons();
				}
			}
		}
	}

	protected void ShowSuperchargedOffer()
	{
		m_spriteBattleTowersLogo.Alpha = 0;
		
		m_battle.BattleGUI.SetupSuperOfferPanel();
		m_battle.BattleGUI.SuperOfferPanel.Visible = true;
	}
	
	public void Update(FixedPoint fDeltaTime)
	{
		// Update graphics
		switch (m_eState)
		{
		case EState.FadeIn:
			m_helpPhase.Increment(fDeltaTime, Global.Consts.Battle.Pause.PanelShowDuration);
			
			m_background.Alpha = 0;
			
			if (m_helpPhase.IsAtMax())
			{
				OnFinishedFadeIn();
			}
			break;
		case EState.FadeOut:
			m_helpPhase.Increment(fDeltaTime, Global.Consts.Battle.Pause.PanelHideDuration);
			
			m_background.Alpha = m_helpPhase.Value;
			// If the logo was never faded by SuperPanel, it follows the loading image's alpha;
			// otherwise it stays hidden.
			m_spriteBattleTowersLogo.Alpha = m_logoFadeOutPhase.IsAtMax() ? m_loadingImage.Alpha : 0;
			if (m_battle.BattleGUI.SuperOfferPanel != null)
			{
				m_battle.BattleGUI.SuperOfferPanel.SetAlpha(m_helpPhase.InvValue);
			}
			
			m_relatedButtons.Update(this, new Stage.UpdateEventArgs(fDeltaTime));
			
			if (m_spritePlay != null)
				m_spritePlay.Alpha *= m_helpPhase.InvValue;
			
			if (m_helpPhase.IsAtMax())
			{
				m_eState = EState.Idle;
				// The event is raised before the graphics are destroyed, so handlers run while
				// they still exist.
				RaiseDoneShowingLoadingEvent();
				
				if (m_bHideAfterFadeOut)
				{
					HideButtons();
					
					// Destroy all object created in Show.
					m_world.Rectangles.Destroy(m_background as Rectangle2D);
					m_background = null;
					
					m_world.Sprites.Destroy(m_loadingImage as Sprite2D);
					m_loadingImage = null;
					
					if (m_textLoading != null)
					{
						m_world.Texts.Destroy(m_textLoading);
						m_textLoading = null;
					}
				}
			}
			break;
		case EState.SuperPanel:
			m_logoFadeOutPhase.Decrement(fDeltaTime, 0.3f);
			m_spriteBattleTowersLogo.Alpha = m_logoFadeOutPhase.Value;
			break;
		case EState.ClosingPanel:
			// Play starts only after the offer panel's visibility phase has reached its minimum.
			if (m_battle.BattleGUI.SuperOfferPanel.VisibilityPhase.IsAtMin())
			{
				OnButtonPlayClick(this, null);
			}
			break;
		case EState.Play:
			m_relatedButtons.Update(this, new Stage.UpdateEventArgs(fDeltaTime));
			break;
		case EState.WaitForOpponent:
			m_relatedButtons.Update(this, new Stage.UpdateEventArgs(fDeltaTime));
			// Text below the loading bar
			string strWaitingForOpponent = string.Empty;
			string strEstimationTime = string.Empty;
			if (ActionServer.IsWaitingForOpponent())
			{
				string strForOpponent =  m_battle.Game.SharedState.UsePrivatePassword ? "SearchingForFriend" : "SearchingForRival";
				string strSearchingForOpponent = m_battle.Game.SharedState.Texts.GetText(strForOpponent);
				
				// The fixed "00:00" text is measured below as a width reference, so the placement
				// doesn't change as the digits change.
				strWaitingForOpponent = strSearchingForOpponent + " - 00:00";
				
				// Seconds since the level loaded, split into minutes and seconds. For example, 125
				// seconds shows as 02:05.
				int nTotalSecs = Mathf.RoundToInt(Time.timeSinceLevelLoad);
				int nMinutes = nTotalSecs / 60;
				int nSeconds = nTotalSecs - nMinutes * 60; 
				strEstimationTime = string.Format(strSearchingForOpponent + " - {0:00}:{1:00}", nMinutes, nSeconds);
				if(m_battle.Game.SharedState.m_eTry == ETryMultiplayer.ETryMultiplayer)
				{
					// The seed is the rounded game time, so the threshold stays the same within
					// each second and nRandomTime is 0 to 9.
					System.Random rand = new System.Random(Mathf.RoundToInt(Time.time));
					int nRandomTime = rand.Next(0, 10);
					// nSeconds is the seconds within the current minute, so the robot level loads
					// once it passes 40 to 49, and only once.
					if (nSeconds > (40 + nRandomTime) && !isLoad)
					{
						isLoad = true;
						LoadToRobot();
					}
				}
			}
			else
			{
				string strText = string.Empty;
				strText = m_battle.Game.SharedState.Texts.GetText("ConnectingToServer");
				strEstimationTime = strText;
				strWaitingForOpponent = strEstimationTime;
			}
			
			m_textLoading.Value = strWaitingForOpponent;
			m_textLoading.ResizeToFitTextFixNoStretch();
			
			// Keep the loading bar horizontally centered, even though the text on it keeps changing
			FixedPoint fOriginalTextPosWithMargin = m_textLoading.Width;
			
			m_textLoading.Value = strEstimationTime;
			m_textLoading.ResizeToFitTextFixNoStretch();
			// The left edge stays at ScreenWidth − reference width − 30 × FixX. For example,
			// screen 1280, reference width 300, real width 310 and FixX 1 give a centre x of 1105
			// and a left edge of 950.
			m_textLoading.CenterPos = new FixedVector2(Stage.ScreenWidth - fOriginalTextPosWithMargin + m_textLoading.Width * 0.5f - 30 * Stage.FixX, m_textLoading.CenterPos.y);
			break;
		}
	}
	
	protected void LoadToRobot()
	{
		m_battle.loadSingleRobotPlayerLevel();
	}
}
