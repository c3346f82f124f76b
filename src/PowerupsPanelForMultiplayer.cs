/*
 * Builds the multiplayer start choice: a private-duel button and an automatch button with labels,
 * plus a connecting or no-internet notice and an average-waiting-time line. While the panel is
 * visible, each Update asks MainServerCommunications for action-server info. Both buttons are
 * enabled only when that info exists and forced repair selection is off. The waiting time for the
 * player's side is shown only when it lies between 1 second and 59:59. Buttons are repositioned
 * from the panel centre every Update, and labels follow them through m_lockedEntitiesManager.
 */
using UnityEngine;

public class PowerupsPanelForMultiplayer : PowerupsPanel {
	/// <summary>
	/// Texture index shared by both buttons for their enabled and disabled looks.
	/// </summary>
	const int ImageIndexForButtons = 0;
	protected Sprite2D		m_spritePrivateStart;
	protected Sprite2D		m_spritePublicStart;
	protected Text			m_textPrivateStart;
	protected Text			m_textPublicStart;
	protected Text			m_textConnecting;
	protected Text			m_textWaitingTime;

	public PowerupsPanelForMultiplayer( Stage stage, CommonElements commonElements, SharedPanelsElements sharedPanelElements, int nDepth ) : base( stage, commonElements, sharedPanelElements, nDepth ) {
		m_spritePrivateStart = m_world.Sprites.Create();
		m_spritePrivateStart.Texture = m_bForceRepairSelect ? m_commonElements.m_texBtnEmptyDisabled[ImageIndexForButtons] : commonElements.m_texBtnEmpty[ImageIndexForButtons];
		m_spritePrivateStart.ResizeToTextureFixNoStretch();
		m_spritePrivateStart.Height *= 1.25f;
		m_spritePrivateStart.Depth = nDepth + 3;

		// The auto-property is assigned here, before any use; UpdatePlayButtonsAvailability and
		// Update depend on it being set.
		BtnPrivateStart = ButtonFactory.CreateMainMenuButton( m_spritePrivateStart );
		BtnPrivateStart.Active = !m_bForceRepairSelect;
		m_startGameplayButtons.Add( BtnPrivateStart );

		m_spritePublicStart = m_world.Sprites.Create();
		m_spritePublicStart.Texture = m_bForceRepairSelect ? m_commonElements.m_texBtnEmptyDisabled[ImageIndexForButtons] : commonElements.m_texBtnEmpty[ImageIndexForButtons];
		m_spritePublicStart.ResizeToTextureFixNoStretch();
		m_spritePublicStart.Height *= 1.25f;
		m_spritePublicStart.Depth = nDepth + 3;

		BtnPublicStart = ButtonFactory.CreateMainMenuButton( m_spritePublicStart );
		BtnPublicStart.Active = !m_bForceRepairSelect;
		m_startGameplayButtons.Add( BtnPublicStart );

		m_textPrivateStart = m_world.Texts.Create();
		m_textPrivateStart.Font = commonElements.FontSmall;
		m_textPrivateStart.Value = m_game.SharedState.Texts.GetText( "DuelVsFriend" );
		m_textPrivateStart.Depth = nDepth + 4;
		m_textPrivateStart.Colour = ( m_game.SharedState.Side == ESide.Order ) ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
		m_textPrivateStart.ResizeToFitTextFixNoStretch();
		m_textPrivateStart.Scale = 0.7f;

		m_textPublicStart = m_world.Texts.Create();
		m_textPublicStart.Font = commonElements.FontSmall;
		m_textPublicStart.Value = m_game.SharedState.Texts.GetText( "Automatch" );
		m_textPublicStart.Depth = nDepth + 4;
		m_textPublicStart.Colour = ( m_game.SharedState.Side == ESide.Order ) ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
		m_textPublicStart.ResizeToFitTextFixNoStretch();
		m_textPublicStart.Scale = 0.7f;

		m_textConnecting = m_world.Texts.Create();
		m_textConnecting.Font = commonElements.FontSmall;
		// The notice text is chosen only once, from CheckNetworkConnecting at construction; Update
		// only toggles its Alpha and never changes its wording.
		m_textConnecting.Value = m_game.CheckNetworkConnecting() ? m_game.SharedState.Texts.GetText( "ConnectingToServer" ) : m_game.SharedState.Texts.GetText( "ErrorNoInternet" );
		m_textConnecting.Depth = nDepth + 2;
		m_textConnecting.Colour = ( m_game.SharedState.Side == ESide.Order ) ? Global.Consts.UI.FontColour.OrderMenuInfoTextColour : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;
		m_textConnecting.ResizeToFitTextFixNoStretch();
		m_textConnecting.Scale = 0.6f;
		// Starts hidden; Update shows it while no server info has arrived.
		m_textConnecting.Alpha = 0.0f;

		// Created with no Value; its text is set only by UpdateWaitingTime, so it stays empty
		// until a valid wait time arrives.
		m_textWaitingTime = m_world.Texts.Create();
		m_textWaitingTime.Font = commonElements.FontSmall;
		m_textWaitingTime.Depth = nDepth + 2;
		m_textWaitingTime.Colour = ( m_game.SharedState.Side == ESide.Order ) ? Global.Consts.UI.FontColour.OrderMenuInfoTextColour : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;
		m_textWaitingTime.Scale = 0.6f;
		m_textWaitingTime.Alpha = 0.0;

		// Labels are offset 4 units in the second coordinate with Stage.FixX and FixY scaling,
		// before Update moves the buttons; the locks below pair them with the button sprites.
		m_textPrivateStart.CenterPos = BtnPrivateStart.Entity.CenterPos + new FixedVector2( 0 * Stage.FixX, 4 * Stage.FixY );
		m_textPublicStart.CenterPos = BtnPublicStart.Entity.CenterPos + new FixedVector2( 0 * Stage.FixX, 4 * Stage.FixY );

		// entity locks
		m_lockedEntitiesManager.Lock( m_textPrivateStart, m_spritePrivateStart );
		m_lockedEntitiesManager.Lock( m_textPublicStart, m_spritePublicStart );

		Update(0.01f);
	}

	public Button BtnPrivateStart { get; private set; }
	public Button BtnPublicStart { get; private set; }


	/// <summary>
	/// Splits a seconds count into whole minutes and leftover seconds, e.g. 125 gives 2 and 5, and
	/// passes them as format arguments 0 and 1 to the localised "AverageWaitingTime" pattern.
	/// </summary>
	protected void UpdateWaitingTime( int nSeconds ) {
		int nMinutes = nSeconds / 60;
		nSeconds -= ( nMinutes * 60 );

		string sText = m_game.SharedState.Texts.GetText( "AverageWaitingTime" );
		m_textWaitingTime.Value = string.Format( sText, nMinutes, nSeconds );
		// Resized after every value change because the text width varies with the numbers.
		m_textWaitingTime.ResizeToFitTextFixNoStretch();
	}

	public void UpdatePlayButtonsAvailability( bool bActive ) {
		m_spritePrivateStart.Texture = bActive ? m_commonElements.m_texBtnEmpty[ImageIndexForButtons] : m_commonElements.m_texBtnEmptyDisabled[ImageIndexForButtons];
		BtnPrivateStart.Active = bActive;

		m_spritePublicStart.Texture = bActive ? m_commonElements.m_texBtnEmpty[ImageIndexForButtons] : m_commonElements.m_texBtnEmptyDisabled[ImageIndexForButtons];
		BtnPublicStart.Active = bActive;
	}

	/// <summary>
	/// Server polling and availability run only while Visible; button placement and the
	/// locked-entity update run every call either way.
	/// </summary>
	public override void Update( FixedPoint fDeltaTime ) {
		base.Update( fDeltaTime );

		if( Visible ) {
			MainServerCommunications.ActionServerInfo serverInfo = m_game.MainServerCommunications.GetActionServerInfo();

			// connecting
			bool bServerInfoIsReceived = ( serverInfo != null );
			// A null ActionServerInfo is treated as not yet received: both buttons stay disabled
			// and the connecting notice is shown at full alpha.
			UpdatePlayButtonsAvailability( bServerInfoIsReceived && !m_bForceRepairSelect );
			m_textConnecting.Alpha = bServerInfoIsReceived ? 0.0f : 1.0f;

			// average waiting time
			int nWaitSeconds = 0;
			if( serverInfo != null ) {
				// Each side has its own wait time; with no server info the value stays 0, which
				// hides the waiting line.
				nWaitSeconds = ( m_game.SharedState.Side == ESide.Order ) ? serverInfo.OrderWaitTime : serverInfo.ChaosWaitTime;
			}

			// Only 1 to 3599 seconds are shown, so the minutes value is always 0 to 59; 0,
			// negative values and an hour or more hide the line.
			if( nWaitSeconds > 0 && nWaitSeconds < 3600 ) {
				UpdateWaitingTime( nWaitSeconds );
				m_textWaitingTime.Alpha = 1.0;
			}
			else {
				m_textWaitingTime.Alpha = 0.0;
			}
		}


		// Buttons sit 150 units left and right of the panel centre, 165 units off in the second
		// coordinate, and are pushed to all button states before their surfaces are refreshed.
		BtnPrivateStart.Entity.CenterPos = CenterPos + new FixedVector2( -150 * Stage.FixNoStretch, 165 * Stage.FixNoStretch );
		BtnPublicStart.Entity.CenterPos = CenterPos + new FixedVector2( 150 * Stage.FixNoStretch, 165 * Stage.FixNoStretch );

		BtnPrivateStart.SetPositionForAllStates( BtnPrivateStart.Entity.CenterPos );
		BtnPrivateStart.UpdateSurface();

		BtnPublicStart.SetPositionForAllStates( BtnPublicStart.Entity.CenterPos );
		BtnPublicStart.UpdateSurface();

		// The waiting-time line follows the automatch button, 35 units off in the second
		// coordinate; it is placed directly each frame rather than locked.
		m_textWaitingTime.CenterPos = BtnPublicStart.Entity.CenterPos + new FixedVector2( 0 * Stage.FixX, -35 * Stage.FixY );

		// The notice is placed half the panel background height minus 40 units from the centre, so
		// it tracks the panel size.
		m_textConnecting.CenterPos = CenterPos + new FixedVector2( 0 * Stage.FixNoStretch, SpritePanelBackground.Height / 2f - 40 * Stage.FixNoStretch );

		m_lockedEntitiesManager.Update();
	}
}
