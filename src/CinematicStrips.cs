/*
 * Letterbox overlay for the tutorial. Two black strips slide in from the top and bottom edges
 * while Visible is set and slide back out when it is cleared, and the top strip carries a skip
 * button and a progress bar. Update watches the stylus for a double tap, which calls
 * FastFwdAction. That sets the battle's time multiplier to the fast-forward value when
 * FastFwdEnabled is set, or back to 1 when it is not. While the strips are visible with
 * FastFwdActive set, the same action runs every frame. The public Alpha is reapplied to every part
 * on each Update.
 */
using UnityEngine;
using static Global;

public class CinematicStrips
{
	protected Battle m_battle;
	protected RelatedButtons m_relatedButtons;

	protected Rectangle2D m_rectTopStrip;
	protected Rectangle2D m_rectBottomStrip;
	
	protected Button m_btnSkip;
	protected bool m_bClickedOnScreen;
	protected bool m_bVisible;
	protected bool m_bFastFwdEnabled;
	protected bool m_bFastFwdActive;

	protected ProgressBar m_progressBar;

	protected FixedPoint m_fPreLastTapGameTime = (FixedPoint)0f;
	protected Vector2 m_vPreLastTapScreenPos = Vector2.zero;
	protected FixedPoint m_fLastTapGameTime = (FixedPoint)0f;
	protected Vector2 m_vLastTapScreenPos = Vector2.zero;

	protected Phase m_stripShowPhase = new Phase();
	protected bool m_bFirstTap = true;

	public FixedPoint Alpha = Consts.Tutorial.CinematicStrips.Alpha;


	public CinematicStrips( World world, Battle battle, TutorialElements elements, int nDepth )
	{
		m_battle = battle;

		// This button group has its own update driven by the battle's update event, while the skip
		// button is registered with the battle's group below.
		m_relatedButtons = new RelatedButtons( battle.Game.Stylus, battle.Game.SoundPlayer );

		battle.UpdateEvent += m_relatedButtons.Update;

		m_rectTopStrip = world.Rectangles.Create();
		m_rectTopStrip.Width = Stage.ScreenWidth;
		m_rectTopStrip.Height = Stage.ScreenHeight * Consts.Tutorial.CinematicStrips.StripToScreenHeightRatio;
		m_rectTopStrip.Colour = Color.black;
		m_rectTopStrip.Alpha = Alpha;
		m_rectTopStrip.Depth = nDepth;

		m_rectBottomStrip = world.Rectangles.Create();
		m_rectBottomStrip.Width = Stage.ScreenWidth;
		m_rectBottomStrip.Height = Stage.ScreenHeight * Consts.Tutorial.CinematicStrips.StripToScreenHeightRatio;
		m_rectBottomStrip.Colour = Color.black;
		m_rectBottomStrip.Alpha = Alpha;
		m_rectBottomStrip.Depth = nDepth;

		Sprite2D sprite = world.Sprites.Create();
		sprite.Texture = elements.m_texSkip;
		sprite.ResizeToTextureFixNoStretch();
		sprite.Depth = nDepth + 1;
		sprite.Alpha = Alpha;
		
		m_btnSkip = ButtonFactory.CreateMainMenuButton( sprite );
		m_btnSkip.OnClickEvent += OnSkipButtonClick;
		m_battle.RelatedButtons.Add( m_btnSkip );

		m_progressBar = new ProgressBar( world, m_battle.Game.SharedState.Texts, m_battle.CommonElements.FontSmall, nDepth );
    }
	
	
	public Button BtnSkip
	{
		set { m_btnSkip = value; }
		get { return m_btnSkip; }
	}

	public bool Visible
	{
		set { m_bVisible = value; }
		get { return m_bVisible; }
	}

	public bool FastFwdEnabled
	{
		set { m_bFastFwdEnabled = value; }
		get { return m_bFastFwdEnabled; }
	}

	public bool FastFwdActive
	{
		set { m_bFastFwdActive = value; }
		get { return m_bFastFwdActive; }
	}
	
	protected void OnSkipButtonClick( object sender, System.EventArgs e )
	{
		// While the strips are shown, skip toggles the battle's pause button. The battle's button
		// group is reset in either case.
		if( Visible )
			m_battle.BattleGUI.TogglePauseButton();

		m_battle.RelatedButtons.Reset();
	}

	protected void OnFastFwdButtonClick( object sender, System.EventArgs e )
	{
		// Toggle fast forward.
		m_bFastFwdActive = !m_bFastFwdActive;

		m_battle.RelatedButtons.Reset();
	}
	
	/// <summary>
	/// The multiplier is only compared with 1. When enabled, it changes from 1 to the fast-forward
	/// value. When disabled, it goes back to 1 from any other value. Repeated calls leave it
	/// unchanged.
	/// </summary>
	protected void FastFwdAction()
	{
		// Check if we should be applying/unapplying.
		if( m_bFastFwdEnabled )
		{
			// Apply only if not already.
			if( m_battle.DebugTimeMult == (FixedPoint)1 )
				m_battle.SetDebugTimeMult( Consts.Tutorial.FastFwdTimeMult );
		}
		else
		{
			// Unapply only if needed.
			if( m_battle.DebugTimeMult != (FixedPoint)1 )
				m_battle.SetDebugTimeMult( (FixedPoint)1 );
		}
	}
	
	public void Update( FixedPoint fDeltaTime )
	{
		// Only enable double tap if game is not been fast forwarded.
		if( m_battle.DebugTimeMult == (FixedPoint)1 )
		{
			// If down ...
			if( m_battle.Game.Stylus.IsDown &&
                !m_battle.Tutorial.StoryManager.Visible )
			{
				// Remember clicked on world.
				m_bClickedOnScreen = true;

				// If it's first time being down ...
				if( m_bFirstTap )
				{
					// Remember the state for next click.
					FixedPoint fNow = (FixedPoint)Time.realtimeSinceStartup;
					// A tap is recorded only on the first frame of a press, and the previous tap
					// moves into the pre-last slot. On release, that slot holds the first press of
					// a possible pair. Times come from real time since startup, so battle time
					// scaling does not change the tap window.
					m_fPreLastTapGameTime = m_fLastTapGameTime;
					m_vPreLastTapScreenPos = m_vLastTapScreenPos;
					m_fLastTapGameTime = fNow;
					m_vLastTapScreenPos = new Vector2( (float)m_battle.Game.Stylus.PosX, (float)m_battle.Game.Stylus.PosY );
					m_bFirstTap = false;
				}
			}
			// Else if has been previously down ...
			else if( m_bClickedOnScreen )
			{
				// Get the current time.
				FixedPoint fNow = (FixedPoint)Time.realtimeSinceStartup;
					
				// Calculate x, y and time difference between this and the previous previous click.
				FixedPoint fTimeDiff = fNow - m_fPreLastTapGameTime;
				// The release is compared with the press before the one just released. With
				// presses at 10.0 s and 10.3 s and a release at 10.35 s, the time difference is
				// 0.35 s from the first press. If that and the distance from the first press's
				// position are both under their limits, it is a double tap. Otherwise m_bFirstTap
				// re-arms recording.
				FixedPoint vDistance = ( new Vector2( (float)m_battle.Game.Stylus.PosX, (float)m_battle.Game.Stylus.PosY ) - m_vPreLastTapScreenPos).magnitude;


				// If the differences are small enough ...
				if( vDistance < Consts.UI.DoubleTap.ActivationDistance * Stage.FixNoStretch && 
				   fTimeDiff < Consts.Battle.Camera.TimeBetweenTapsForReset )
					// It's a double tap.
					FastFwdAction();
				else
					m_bFirstTap = true;

				// Forget clicking on world.
				m_bClickedOnScreen = false;
			}
		}


		// Show/hide based on visibility and activity.
		if( m_bVisible )
		{
			// Update fast forward info.
			if( m_bFastFwdActive )
				FastFwdAction();

			// If not already finished ...
			if( !m_stripShowPhase.IsAtMax() )
				// ... then increment the show phase.
				m_stripShowPhase.Increment( fDeltaTime, Consts.Tutorial.CinematicStrips.ShowDuration );
		}
		else
		{
			// If not already finished ...
			if( !m_stripShowPhase.IsAtMin() )
				// ... then decrement the show phase.
				m_stripShowPhase.Decrement( fDeltaTime, Consts.Tutorial.CinematicStrips.HideDuration );
		}
			
		// The top strip's centre moves from half its height above the top edge to half its height
		// below it. Phase 0 hides it and phase 1 shows it flush with the edge, so a strip 60 high
		// goes from -30 to 30. The bottom strip mirrors this against the screen height: with a
		// screen 600 high, it goes from 630 to 570.
		FixedPoint fTopFrom = -m_rectTopStrip.Height / 2;
		FixedPoint fTopTo = m_rectTopStrip.Height / 2;
		m_rectTopStrip.CenterPos = new FixedVector2( Stage.ScreenWidth / 2,
		                                            MathFixed.Lerp( fTopFrom, fTopTo, m_stripShowPhase.Value ) );
			
		FixedPoint fBottomFrom = Stage.ScreenHeight + m_rectBottomStrip.Height / 2;
		FixedPoint fBottomTo = Stage.ScreenHeight - m_rectBottomStrip.Height / 2;
		m_rectBottomStrip.CenterPos = new FixedVector2( Stage.ScreenWidth / 2,
		                                               MathFixed.Lerp( fBottomFrom, fBottomTo, m_stripShowPhase.Value ) );

		// The skip button rides on the top strip, with its right edge 385 horizontally scaled
		// units right of the screen centre.
		m_btnSkip.SetPositionForAllStates( m_rectTopStrip.CenterPos + 
		                                  new FixedVector2( 385f * Stage.FixX - m_btnSkip.Entity.Width / 2, 0 ) );
		// Alpha is pushed every frame, so a change to the public field shows on the next Update.
		m_btnSkip.SetAlphaForAllStates( Alpha );

		m_rectBottomStrip.Alpha = Alpha;
		m_rectTopStrip.Alpha = Alpha;

		// Progress is the tutorial's elapsed technical time over the time needed to complete it.
		// The setter clamps this to 0..1.
		m_progressBar.CurrentPart = m_battle.Tutorial.TechnicalTimePassed / 
									Consts.Tutorial.MechanicalTimeToComplete;
		m_progressBar.Update( m_rectTopStrip.CenterPos + 
		                     new FixedVector2( (FixedPoint)284 * Stage.FixX, (FixedPoint)0 ) );
		m_progressBar.SetAlpha( Alpha );
	}
	
	/// <summary>
	/// A "Tutorial" label over a white background, with a black bar for the remaining work inset by
	/// Border. The black bar shrinks from the left as progress grows, uncovering white.
	/// </summary>
	public class ProgressBar
	{
		protected Text m_textTutorial;
		protected Rectangle2D m_rectBackground;
		protected Rectangle2D m_rectToDoBar;

		protected FixedPoint m_fMaxToDoBarWidth;
		protected FixedPoint Border = Consts.Tutorial.CinematicStrips.ProgressBarBorderSize;
		protected FixedPoint m_fCurrentPart;


		public ProgressBar( World world, Texts m_texts, AngelFont m_fontSmall, int nDepth )
		{
			m_textTutorial = world.Texts.Create();
			m_textTutorial.Font = m_fontSmall;
			m_textTutorial.Colour = Color.white;
			m_textTutorial.Depth = nDepth + 1;
			m_textTutorial.Scale = (FixedPoint)0.5f;
			m_textTutorial.Value = m_texts.GetText("Tutorial");
			m_textTutorial.ResizeToFitTextFix();

			m_rectBackground = world.Rectangles.Create();
			m_rectBackground.Width = (FixedPoint)100 * Stage.FixNoStretch;
			m_rectBackground.Height = (FixedPoint)10 * Stage.FixNoStretch;
			m_rectBackground.Colour = Color.white;
			m_rectBackground.Depth = nDepth + 1;

			m_rectToDoBar = world.Rectangles.Create();
			// The inset width is the background width minus a scaled Border on both sides.
			m_fMaxToDoBarWidth = m_rectBackground.Width - Border * 2 * Stage.FixNoStretch;
			m_rectToDoBar.Width = m_fMaxToDoBarWidth;
			m_rectToDoBar.Height = m_rectBackground.Height - Border * 2 * Stage.FixNoStretch;
			m_rectToDoBar.Colour = Color.black;
			m_rectToDoBar.Depth = nDepth + 2;
		}
		
		public FixedPoint CurrentPart
		{
			set
			{
				// The raw value is compared before clamping. The stored part starts at zero, so a
				// first assignment of zero changes nothing.
				if( m_fCurrentPart != value )
				{
					m_fCurrentPart = MathFixed.Clamp01( value );
					// This equals max × (1 − part): a max of 96 and part 0.25 give 96 − 96/4 = 72.
					m_rectToDoBar.Width = m_fMaxToDoBarWidth - m_fMaxToDoBarWidth / ((FixedPoint)1 / m_fCurrentPart);
				}
			}
			
			get
			{
				return m_fCurrentPart;
			}
		}
		
		
		public void SetAlpha( FixedPoint fAlpha )
		{
			m_textTutorial.Alpha = fAlpha;
			m_rectBackground.Alpha = fAlpha;
			m_rectToDoBar.Alpha = fAlpha;
		}
		
		public void Update( FixedVector2 vPos )
		{
			// The label's centre sits half the bar height above vPos and the background's centre
			// half below it, so the label centre lies on the background's top edge.
			m_textTutorial.CenterPos = vPos + new FixedVector2( 0, -m_rectBackground.Height / 2);
			m_rectBackground.CenterPos = vPos + new FixedVector2( 0, m_rectBackground.Height / 2);

			FixedPoint fWidthBack = m_rectBackground.Width * m_rectBackground.Scale;
			FixedPoint fWidth = m_rectToDoBar.Width * m_rectToDoBar.Scale;
			// Right-aligns the black bar inside the background, Border in from its right edge,
			// using the scaled widths.
			m_rectToDoBar.CenterPos = m_rectBackground.CenterPos + new FixedVector2( fWidthBack / 2 - Border - fWidth / 2, 0);
		}
	}
}
