/*
 * A splash stage that runs in one of two modes. In OnlyFadeIn it fades in from black and reports
 * the game start and player level. When that fade ends, it saves shared state and loads either the
 * campaign map for the current side or the tutorial map. In OnlyFadeOut it waits a minimum time,
 * counting time already spent since the fade-in ended, then fades to black; releasing a tap skips
 * the wait and shortens the fade. After that fade it either switches stage at once or, in the
 * tutorial level, shows a loading screen with animated dots and switches one update later.
 */
using System;
using UnityEngine;

public class SplashScreen : Stage
{
	#region Fields

	public enum EType
	{
		OnlyFadeIn = 0,
		OnlyFadeOut = 1
	}

	/// <summary>
	/// Drawing depths for the splash layers in ascending order; MAX is one past the last real
	/// layer.
	/// </summary>
	public enum EDepth
	{
		D00_Default = 0,
		D01_Background = 1,
		D02_SmallLogos = 2,
		D03_GameLogo = 3,
		D04_Fade = 4,
		D05_Last = 5,
		MAX = 6
	}

	public EType		m_type;
	public FastTexture	m_texPureWhite = null;

	/// <summary>
	/// Stage to switch to after the fade-out, or the stage name stored as NextStageName after the
	/// fade-in.
	/// </summary>
	public string		m_strStageName = null;

	public FastTexture	m_texSplashScreen = null;
	public FastTexture	m_texSplashScreenOSLogo = null;
	public FastTexture	m_texBattleTowersLogo = null;
	protected Fade		m_fade = null;
	protected FixedPoint	m_fMinTimeBeforeFadeOut = Global.Consts.SplashScreenDelay;
	/// <summary>
	/// Set only in fade-out mode and cleared once the fade-out starts, so the fade-out is started
	/// only once.
	/// </summary>
	protected bool		m_fadeOutLater = false;
	protected FixedPoint	m_fTimeInThisScene = 0;
	protected FixedPoint	m_fFadeTime = 0;

	protected World		m_world = null;
	
	protected Text		m_textLoading;
	public FastTexture	m_texLoading;
	protected Sprite2D	m_spriteSplashScreen = null;
	protected Sprite2D	m_spriteSplashScreenOSLogo = null;
	protected Sprite2D	m_spriteBattleTowersLogo = null;
	/// <summary>
	/// Lets one UpdateWorld call pass with the loading screen in place before the stage switch.
	/// </summary>
	protected bool		m_bWaitFrame = false;

	protected bool		m_bStylusWasDownLastFrame = false;

	protected CommonElements	m_commonElements;
	#endregion Fields
	#region Methods
	public CommonElements CommonElements
	{
		get { return m_commonElements; }
	}
	protected void SetupFastTextures()
	{
		m_texSplashScreen.Setup(1.0f);
		m_texSplashScreenOSLogo.Setup(0.66667f);
		m_texBattleTowersLogo.Setup(0.71289f);
	}

	public override void SetupWorld(World world)
	{
		base.SetupWorld(world);

		m_world = world;

		SetupFastTextures();

		// The common elements for the current side supply the small font used later for the
		// loading text.
		m_commonElements = ElementsManager.GetElements<CommonElements>("CommonElements", Game.SharedState.Side);
		ElementsManager.SetupTextures(m_commonElements);

		m_spriteSplashScreen = Game.World.Sprites.Create();
		m_spriteSplashScreen.Texture = m_texSplashScreen;
		m_spriteSplashScreen.ResizeToFullScreenKeepAspectRatio();
		m_spriteSplashScreen.CenterPos = new FixedVector2(Stage.ScreenWidth * 0.5f, Stage.ScreenHeight * 0.5f);
		m_spriteSplashScreen.Depth = (int)EDepth.D01_Background;

		m_spriteBattleTowersLogo = Global.Helper.CreateSplashLogo(world, m_texBattleTowersLogo, 1.0f, (int)EDepth.D03_GameLogo);

		m_spriteSplashScreenOSLogo = Game.World.Sprites.Create();
		m_spriteSplashScreenOSLogo.Texture = m_texSplashScreenOSLogo;
		m_spriteSplashScreenOSLogo.ResizeToTextureFixNoStretch();
		m_spriteSplashScreenOSLogo.Depth = (int)EDepth.D02_SmallLogos;
		// Places the OS logo flush against the right screen edge and the y = 0 edge.
		m_spriteSplashScreenOSLogo.CenterPos = new FixedVector2(Stage.ScreenWidth - (m_spriteSplashScreenOSLogo.Width * 0.5f), (m_spriteSplashScreenOSLogo.Height * 0.5f));

		// A full-screen black rectangle does the fading; its starting alpha decides whether the
		// scene begins covered (fade-in) or visible (fade-out).
		Rectangle2D rectFadeBlack = world.Rectangles.Create();
		rectFadeBlack.ResizeToFullScreen();
		rectFadeBlack.Colour = Color.black;
		rectFadeBlack.Depth = (int)EDepth.D04_Fade;
		m_fade = new Fade(rectFadeBlack);
		// The fade advances through this stage's UpdateEvent, so it runs on the delta passed to
		// UpdateWorld and reports completion to OnFadeFinished.
		m_fade.FinishedEvent += OnFadeFinished;
		UpdateEvent += m_fade.Update;

		if(m_type == EType.OnlyFadeIn)
		{
			rectFadeBlack.Alpha = 1.0f;
			m_fFadeTime = Global.Consts.Fade.FadeInTime.SplashScreen;
			m_fade.StartFading(ESide.Neutral, Fade.Type.FadeIn, m_fFadeTime);
		}
		else
		{
			rectFadeBlack.Alpha = 0.0f;
			m_fadeOutLater = true;
			m_fFadeTime = Global.Consts.Fade.FadeOutTime.SplashScreen;
			// Starts the timer at the time elapsed since the fade-in instance finished, so loading
			// time counts toward the minimum delay. For example, a fade-in that ended at 3.0 s and
			// a setup at 4.5 s start the timer at 1.5 s.
			m_fTimeInThisScene = Time.realtimeSinceStartup - Game.SharedState.SecondsBeforeSplashScreen;
			
		}

		if(m_type == EType.OnlyFadeIn)
		{
			// Only the fade-in instance reports game start and player level, so this happens once
			// per launch sequence and not again on the fade-out scene.
			Game.MainServerCommunications.NotifyGameStarted();

			int playerLevel = Game.SharedState.WonOrderMaps + Game.SharedState.WonChaosMaps;
			Wrappers.CallFn_sendOfferWallOffersRequest(playerLevel);
			Wrappers.CallFn_onSetPlayerLevel(playerLevel);
		}
	}

	protected void OnFadeFinished(object sender, EventArgs e)
	{
		if(m_type == EType.OnlyFadeIn)
		{
			// Records the moment the fade-in ended; the fade-out instance subtracts it in
			// SetupWorld.
			Game.SharedState.SecondsBeforeSplashScreen = Time.realtimeSinceStartup;

			Game.SharedState.NextStageName = m_strStageName;
			string strLevelName = "CampaignMap" + Game.SharedState.Side;
			// Without a completed tutorial, the tutorial map replaces the side's campaign map.
			if(!Game.SharedState.CompletedTutorial)
				strLevelName = "TutorialOrderMap";
			Game.WriteSharedState();
			Game.LoadLevel(strLevelName);
		}
		else
		{
			// In the tutorial level, the logos are replaced by a full-screen loading image, text
			// and logo instead of switching straight away; UpdateWorld then performs the switch.
			if (Application.loadedLevelName == "TutorialOrderMap")
			{
				Game.World.Sprites.Destroy(m_spriteSplashScreenOSLogo);
				m_spriteSplashScreenOSLogo = null;
				Game.World.Sprites.Destroy(m_spriteBattleTowersLogo);
				m_spriteBattleTowersLogo = null;
				m_texLoading.Setup(1.0f);
				m_spriteSplashScreen.Texture = m_texLoading;
				m_spriteSplashScreen.ResizeToFullScreenKeepAspectRatio();
				m_spriteSplashScreen.Alpha = 1.0f;
				m_spriteSplashScreen.Depth = (int)EDepth.D01_Background;
				m_fade.Reset();
				m_fade.StartFading(ESide.Unknown, Fade.Type.Unknown);
				m_textLoading = Global.Helper.CreateLoadingText(m_world, Game.SharedState.Texts, m_commonElements.FontSmall, ESide.Order, 1.0f, m_spriteSplashScreen.Depth + 1);
				// Restarts the dot timer that Update compares against.
				m_currentTime = Time.time;
				Debug.Log(m_textLoading.Value);
				m_spriteBattleTowersLogo = Global.Helper.CreateLoadingLogo(m_world, m_texBattleTowersLogo, ESide.Order, 1.0f, m_spriteSplashScreen.Depth + 1);
			}
			else
				Game.FindAndSwitchToStage(m_strStageName);
		}
	}

	public override void UpdateWorld(World world, FixedPoint fDeltaTime)
	{
		base.UpdateWorld(world, fDeltaTime);

		m_fTimeInThisScene += fDeltaTime;
		// A tap release (down last frame, up now) pushes the timer past the minimum delay so the
		// fade-out starts on this same update. It also swaps in the fast fade time for the current
		// mode.
		if(m_bStylusWasDownLastFrame && !Game.Stylus.IsDown)
		{
			m_fTimeInThisScene += m_fMinTimeBeforeFadeOut;
			m_fFadeTime = m_type == EType.OnlyFadeIn ? Global.Consts.Fade.FadeInTime.FastSplashScreen : Global.Consts.Fade.FadeOutTime.FastSplashScreen;
			m_fade.SetVisualFadeTime(m_fFadeTime);
		}
		else
		{
			m_bStylusWasDownLastFrame = Game.Stylus.IsDown;
		}

		// The loading texture is only assigned in the tutorial branch of OnFadeFinished. The first
		// call here sets the flag and the next one switches stage.
		if(m_spriteSplashScreen.Texture == m_texLoading)
		{
			if(!m_bWaitFrame)
			{
				m_bWaitFrame = true;
			}
			else
			{
				Game.FindAndSwitchToStage(m_strStageName);
			}
		}
		else if(m_fadeOutLater && m_fTimeInThisScene > m_fMinTimeBeforeFadeOut)
		{
			m_fade.StartFading(ESide.Neutral, Fade.Type.FadeOut, m_fFadeTime);
			m_fadeOutLater = false;
		}
	}

	private void Awake()
	{
		Game = UnityEngine.Object.FindObjectOfType<Game>();

		if(Game != null)
		{
			Game.SharedState = UnityEngine.Object.FindObjectOfType<SharedState>();
		}
	}

	protected FixedPoint m_currentTime = 0;
	int m_nDotUpdates = 0;
	bool isLoad = false;

	/// <summary>
	/// Unity per-frame callback that animates the loading text every 0.1 s, for at most 80 steps
	/// (about 8 s).
	/// </summary>
	private void Update()
	{
		if(m_textLoading!=null)
		if ((FixedPoint)Time.time >= m_currentTime+0.1f && m_nDotUpdates<80)
		{

			m_nDotUpdates++;
			string dots = string.Empty;

			// The counter cycles 1, 2, 3, 0, giving one, two, three and then no dots.
			m_TextAnimationNum++;

			if (m_TextAnimationNum == 1)
				dots = ".";
			else if (m_TextAnimationNum == 2)
				dots = "..";
			else if (m_TextAnimationNum == 3)
				dots = "...";
			else
			{
				m_TextAnimationNum = 0;
				dots = string.Empty;
			}

			m_textLoading.Value = "载入中" + dots;
			
			m_currentTime = Time.time;
			
		}
	}

	protected FixedPoint m_TextAnimationNum = 0; 


	/// <summary>
	/// Marks the next game as SingleMultiplayer on the gameplay stage for the current side and
	/// saves shared state.
	/// </summary>
	private void LoadToRobot()
	{
		if (Game != null && Game.SharedState != null)
		{
			Game.SharedState.GameType = EGameType.SingleMultiplayer;
			Game.SharedState.NextStageName = "Gameplay" + Game.SharedState.Side;

			Game.WriteSharedState();
		}
	}
	#endregion Methods
}
