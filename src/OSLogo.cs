/*
 * Shows a splash screen: a black background, a centred logo, and a full-screen black overlay whose
 * alpha a Fade animates. In FadeIn mode the overlay fades in at once. When that fade ends, the
 * realtime and next stage name are written to shared state and that level is loaded. In FadeOut
 * mode the overlay starts transparent and fades out once enough time has passed, then the named
 * stage is switched to. Releasing the stylus skips the wait and shortens the fade.
 */
using UnityEngine;
using System;

public class OSLogo : Stage
{
	/// <summary>
	/// Distinct depth values for the background, the logo and the fade overlay rectangles created
	/// in SetupWorld.
	/// </summary>
	public enum EDepth
	{
		D00_Default = 0,
		D01_Background = 1,
		D02_Logo = 2,
		D03_Fade = 3,
		
		MAX
	}
	
	public string m_strStageName;
	public FastTexture m_texOSLogo;
	public Fade.Type m_type = Fade.Type.FadeIn;
	
	/// <summary>
	/// Minimum time before fade-out starts; a stylus release adds this whole amount to the elapsed
	/// time, so the check passes at once.
	/// </summary>
	protected FixedPoint m_fMinTimeBeforeFadeOut = Global.Consts.SplashScreenDelay;
	protected FixedPoint m_fTimeInThisScene = 0; // metric for how long shown
	protected FixedPoint m_fFadeTime = 0; // stored for convenience. Seconds
	protected Fade m_fade;
	protected bool m_bFadeOutLater = false;
	protected World m_world;
	protected Sprite2D m_spriteSplashScreen;
	protected bool m_bStylusWasDownLastFrame = false;
	
	public override void SetupWorld ( World world )
	{
		base.SetupWorld(world);
		m_world = world;
		
		m_texOSLogo.Setup(480.0f / 1024.0f);
		
		// Background.
		Rectangle2D oR = world.Rectangles.Create();
		oR.ResizeToFullScreen();
		oR.Colour = Color.black;
		oR.Depth = (int)EDepth.D01_Background;
		
		// The Logo.
		m_spriteSplashScreen = Game.World.Sprites.Create();
		m_spriteSplashScreen.Texture = m_texOSLogo;
		m_spriteSplashScreen.ResizeToTextureFixNoStretch();
		m_spriteSplashScreen.CenterPos = new Vector2(Screen.width / 2, Screen.height / 2);
		m_spriteSplashScreen.Depth = (int)EDepth.D02_Logo;
		
		// We create a Fade object so that we can get the fading and other
		// functionality of that class without having it only apply to the loading screen.
		Rectangle2D r = world.Rectangles.Create();
		r.ResizeToFullScreen();
		r.Colour = Color.black;
		r.Depth = (int)EDepth.D03_Fade;
		
		m_fade = new Fade(r);
		m_fade.FinishedEvent += OnFadeFinished;
		// The fade only advances because its Update is hooked to this stage's UpdateEvent.
		UpdateEvent += m_fade.Update;
		
		if (m_type == Fade.Type.FadeIn) {
			r.Alpha = 1;
			m_fFadeTime = Global.Consts.Fade.FadeInTime.SplashScreen;
			m_fade.StartFading(ESide.Neutral, Fade.Type.FadeIn, m_fFadeTime);
		} else {
			r.Alpha= 0;
			m_bFadeOutLater = true;
			// Elapsed time counts from the realtime stored by the fade-in instance before it
			// loaded this level, so load time counts toward the delay. For example, a value stored
			// at 2.0 s and a current time of 2.5 s start the count at 0.5 s.
			m_fTimeInThisScene = (float)Time.realtimeSinceStartup 
				- Game.SharedState.SecondsBeforeSplashScreen;
			m_fFadeTime = Global.Consts.Fade.FadeOutTime.SplashScreen;
		}
	}
	
	protected void OnFadeFinished ( object sender, EventArgs e )
	{
		if (m_type == Fade.Type.FadeIn) {
			// This realtime is stored before loading so that the fade-out stage can continue the
			// count across the level load.
			Game.SharedState.SecondsBeforeSplashScreen = 
				(float)Time.realtimeSinceStartup;
			Game.SharedState.NextStageName = m_strStageName;
			Game.WriteSharedState();
			Game.LoadLevel(m_strStageName); // move to next level
		} else {
			Game.FindAndSwitchToStage(m_strStageName);
		}
    }
    
	public override void UpdateWorld ( World world, FixedPoint fDeltaTime )
	{
		base.UpdateWorld(world, fDeltaTime);
		m_fTimeInThisScene += fDeltaTime;
		// The skip fires when the stylus was down on the previous update and is now up, which is a
		// release.
		if (m_bStylusWasDownLastFrame && !Game.Stylus.IsDown) {
			// skip through the screen
			m_fTimeInThisScene += m_fMinTimeBeforeFadeOut;
			
			// Switch to quick fade-outs
			m_fFadeTime = m_type == Fade.Type.FadeIn 
				? Global.Consts.Fade.FadeInTime.FastSplashScreen
				: Global.Consts.Fade.FadeOutTime.FastSplashScreen;
			// Applies the shorter time to the fade that is already running.
			m_fade.SetVisualFadeTime(m_fFadeTime);
		} else {
			m_bStylusWasDownLastFrame = Game.Stylus.IsDown;
		}
		 
		// Setting m_type to FadeOut makes OnFadeFinished switch stage instead of loading a level.
		// Clearing the flag starts the fade-out only once.
		if (m_bFadeOutLater && m_fTimeInThisScene > m_fMinTimeBeforeFadeOut) {
			m_fade.Reset();
			m_fade.StartFading(ESide.Neutral, Fade.Type.FadeOut, m_fFadeTime);
			m_type = Fade.Type.FadeOut;
			m_bFadeOutLater = false;
		}
	}
}
