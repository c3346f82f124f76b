/// <summary>
/// Options panel with three checkbox rows for notifications, music and sound, a picture and a
/// hidden connected badge. Each row's starting state comes from the matching SharedState flag. The
/// checkbox buttons belong to one RelatedButtons group, which the stage's UpdateEvent drives and
/// which is active only while the panel is visible. Every frame, Update places the picture and each
/// row relative to the panel's CenterPos, so they move with the panel between its hidden and
/// visible positions. Other code reads and changes the rows through the Notifications, Music and
/// Sound properties.
/// </summary>
public class OptionsPanel : Panel
{
	/// <summary>
	/// One checkbox row: a line sprite that also serves as the clickable button, a check-mark
	/// sprite and a label. Each is placed by Update relative to the panel centre plus a fixed
	/// offset.
	/// </summary>
	public class Option
	{
		protected Sprite2D m_spriteCheckboxLine;
		protected Sprite2D m_spriteCheck;
		protected Text m_textOption;

		protected FixedVector2 m_vPosOffset;

		protected Button m_btnCheck;

		protected bool m_bChecked;
	
		/// <summary>
		/// The check sprite must exist before Checked is assigned, because the setter writes its
		/// Alpha. The check mark and label are one depth above the line so they draw over it.
		/// </summary>
		public Option( World world, RelatedButtons relatedButtons, FastTexture texCheckboxLine, FastTexture texCheck, AngelFont fontSmall, int nDepth, FixedVector2 vPosOffset, string strOption, bool bChecked )
		{
			m_spriteCheckboxLine = world.Sprites.Create();
			m_spriteCheckboxLine.Texture = texCheckboxLine;
			m_spriteCheckboxLine.ResizeToTextureFixNoStretch();
			m_spriteCheckboxLine.Depth = nDepth;

			// The line sprite is the button's hit area, and the button is registered with the
			// panel's group so the group's Update handles it.
			m_btnCheck = ButtonFactory.CreateSimpleButton( m_spriteCheckboxLine );
			relatedButtons.Add( m_btnCheck );

			m_spriteCheck = world.Sprites.Create();
			m_spriteCheck.Texture = texCheck;
			m_spriteCheck.ResizeToTextureFixNoStretch();
			m_spriteCheck.Depth = nDepth + 1;
			Checked = bChecked;

			m_textOption = world.Texts.Create();
			m_textOption.Font = fontSmall;
			m_textOption.Value = strOption;
			m_textOption.ResizeToFitTextFixNoStretch();
			m_textOption.Depth = nDepth + 1;
			m_textOption.Scale = (FixedPoint)0.8f;
			m_textOption.Colour = Global.Consts.UI.FontColour.OrderMoney;

			m_vPosOffset = vPosOffset;
		}

		public Button BtnCheck
		{
			get
			{
				return m_btnCheck;
			}
		}

		/// <summary>
		/// The checked state is shown only through the check sprite's alpha: 1 when checked and 0
		/// when not. The sprite itself always stays in place.
		/// </summary>
		public bool Checked
		{
			get
			{
				return m_bChecked;
			}
			set
			{
				m_spriteCheck.Alpha = value ? (FixedPoint)1f : (FixedPoint)0f;
				m_bChecked = value;
			}
		}

		/// <summary>
		/// Called every frame with the panel centre. The check mark sits 137 scaled units right of
		/// the line's centre. The label is left-aligned at 110 units left: its centre is moved
		/// right by half its scaled width. For example, a label 100 wide at scale 0.8 is centred at
		/// -110 + 40 = -70 units.
		/// </summary>
		public void Update( FixedVector2 vPanelCenter )
		{
			m_spriteCheckboxLine.CenterPos = vPanelCenter + m_vPosOffset;
			m_spriteCheck.CenterPos = m_spriteCheckboxLine.CenterPos + new FixedVector2( (FixedPoint)137 * Stage.FixNoStretch, (FixedPoint)(-1) * Stage.FixNoStretch );
			m_textOption.CenterPos = m_spriteCheckboxLine.CenterPos + new FixedVector2( (FixedPoint)(-110) * Stage.FixNoStretch + m_textOption.Width / (FixedPoint)2 * m_textOption.Scale, (FixedPoint)4 * Stage.FixNoStretch );
		}
	}

	protected Game m_game;
	protected World m_world;

	protected RelatedButtons m_optionButtons;
	protected LoginPanelElements m_loginElements;
	protected AngelFont m_fontSmall;
	protected Button m_btnConnectFacebook;
	protected SpriteWithText m_spriteFConnected;
	protected SpriteWithText m_spriteTConnected;
	protected Button m_btnLogin;
	protected LockedEntitiesManager m_lockedEntitiesManager;
	protected Button m_btnPrivacyPolicy;
	protected Sprite2D m_spritePicture;
	protected Option m_notifications;
	protected Option m_music;
	protected Option m_sound;
	protected bool m_bConnectedToTwitter;

	/// <summary>
	/// These offsets are static, so every OptionsPanel shares them and the most recently
	/// constructed or updated panel sets them.
	/// </summary>
	protected static FixedVector2 m_vTwitterBtnOffset;
	protected static FixedPoint m_fBonusCurrenciesOffsetY;
	protected static FixedVector2 m_vLoginBtnOffset;

	/// <summary>
	/// Passes a 520 by 260 panel size, scaled by FixNoStretch, to the base constructor; the
	/// background height is later reduced to 200.
	/// </summary>
	public OptionsPanel( CampaignMap stage, CommonElements commonElements, LoginPanelElements loginElements, int nDepth ) :
		base( stage, commonElements, (FixedPoint)520 * Stage.FixNoStretch, (FixedPoint)260 * Stage.FixNoStretch, stage.Game.SharedState.Texts.GetText( "Options" ), commonElements.m_texBtnX, nDepth )
	{
		m_game = stage.Game;
		m_world = m_game.World;

		m_loginElements = loginElements;

		m_optionButtons = new RelatedButtons( m_game.Stylus, m_game.SoundPlayer );
		// Each click in the checkbox group triggers ResetRelatedButtons on that same group.
		m_optionButtons.OnClickEvent += new System.EventHandler( ResetRelatedButtons );
		stage.UpdateEvent += new System.EventHandler( m_optionButtons.Update );

		m_fontSmall = commonElements.FontSmall;

		// Rows are stacked 40 scaled units apart, all 75 units right of centre: notifications at
		// -60, music at -20 and sound at +20, measured from -50.
		FixedPoint fCheckboxStartOffsetY = (FixedPoint)(-50) * Stage.FixNoStretch;
		FixedVector2 vCheckboxNotificationsOffset = new FixedVector2( (FixedPoint)75 * Stage.FixNoStretch, fCheckboxStartOffsetY - (FixedPoint)10 * Stage.FixNoStretch );
		m_notifications = new Option( m_world, m_optionButtons, stage.m_texOptionsCheckbox, stage.m_texOptionsCheck, commonElements.FontSmall, nDepth + 2, vCheckboxNotificationsOffset, stage.Game.SharedState.Texts.GetText( "Notifications" ), stage.Game.SharedState.NotificationsEnabled );
		FixedVector2 vCheckboxMusicOffset = new FixedVector2( (FixedPoint)75 * Stage.FixNoStretch, fCheckboxStartOffsetY + (FixedPoint)30 * Stage.FixNoStretch );
		m_music = new Option( m_world, m_optionButtons, stage.m_texOptionsCheckbox, stage.m_texOptionsCheck, commonElements.FontSmall, nDepth + 2, vCheckboxMusicOffset, stage.Game.SharedState.Texts.GetText( "Music" ), stage.Game.SharedState.MusicEnabled );
		FixedVector2 vCheckboxSoundOffset = new FixedVector2( (FixedPoint)75 * Stage.FixNoStretch, fCheckboxStartOffsetY + (FixedPoint)70 * Stage.FixNoStretch );
		m_sound = new Option( m_world, m_optionButtons, stage.m_texOptionsCheckbox, stage.m_texOptionsCheck, commonElements.FontSmall, nDepth + 2, vCheckboxSoundOffset, stage.Game.SharedState.Texts.GetText( "Sound" ), stage.Game.SharedState.SoundEnabled );

		m_spritePicture = m_world.Sprites.Create();
		m_spritePicture.Texture = stage.m_texOptionsPic;
		m_spritePicture.ResizeToTextureFixNoStretch();
		m_spritePicture.Depth = nDepth + 2;

		m_lockedEntitiesManager = new LockedEntitiesManager();

		ESide side = m_game.SharedState.Side;

		// The connected badge starts with alpha 0, so it is created invisible; depth +3 puts it
		// above the rows.
		m_spriteFConnected = new SpriteWithText( m_world, new FastTexture[] { loginElements.m_texConnectedFacebook }, commonElements.FontSmall );
		m_spriteFConnected.TextValue = m_game.SharedState.Texts.GetText( "Connected" );
		m_spriteFConnected.TextScaleMult = (FixedPoint)0.6f;
		m_spriteFConnected.TextOffset = new FixedVector2( (FixedPoint)13 * Stage.FixNoStretch, (FixedPoint)3 * Stage.FixNoStretch );
		m_spriteFConnected.Colour = Global.Consts.UI.FontColour.FacebookColour;
		m_spriteFConnected.Depth = nDepth + 3;
		m_spriteFConnected.Alpha = (FixedPoint)0;

		// Hidden and visible positions share the same height; hiding moves the panel to 1.5 screen
		// widths, fully off the right edge.
		HiddenPanelPos = new FixedVector2( (FixedPoint)( Stage.ScreenWidth * 1.5f ), (FixedPoint)260 * Stage.FixY );
		VisiblePanelPos = new FixedVector2( (FixedPoint)( Stage.ScreenWidth / 2 ), (FixedPoint)260 * Stage.FixY );

		// Vertical offset that depends on side: -27 scaled units for Order and -30 for any other
		// side.
		m_fBonusCurrenciesOffsetY = side == ESide.Order ? (FixedPoint)(-27) * Stage.FixNoStretch : (FixedPoint)(-30) * Stage.FixNoStretch;

		SpritePanelBackground.Height = (FixedPoint)200 * Stage.FixNoStretch;
	}

	public World World
	{
		get
		{
			return m_world;
		}
	}

	public RelatedButtons OptionButtons
	{
		get
		{
			return m_optionButtons;
		}
	}

	public override bool Visible
	{
		get
		{
			return base.Visible;
		}

		// Keeps the checkbox group's activity matching panel visibility, so hidden checkboxes do
		// not respond to the stylus.
		set
		{
			base.Visible = value;
			m_optionButtons.Active = base.Visible;
		}
	}

	public AngelFont FontSmall
	{
		get
		{
			return m_fontSmall;
		}
	}

	public Button BtnConnectFacebook
	{
		get
		{
			return m_btnConnectFacebook;
		}
	}

	public Button BtnLogin
	{
		get
		{
			return m_btnLogin;
		}
	}

	public Option Notifications
	{
		get
		{
			return m_notifications;
		}
	}

	public Option Music
	{
		get
		{
			return m_music;
		}
	}

	public Option Sound
	{
		get
		{
			return m_sound;
		}
	}

	public bool ConnectedToTwitter
	{
		get
		{
			return m_bConnectedToTwitter;
		}
		set
		{
			m_bConnectedToTwitter = value;
		}
	}

	/// <summary>
	/// Handler for the group's OnClickEvent, attached in the constructor.
	/// </summary>
	protected void ResetRelatedButtons( object sender, System.EventArgs e )
	{
		m_optionButtons.Reset();
	}

	/// <summary>
	/// Writes only the shared static login offset: 90 scaled units below centre.
	/// </summary>
	public void UpdateConnectionButtons()
	{
		m_vLoginBtnOffset = new FixedVector2( (FixedPoint)0, (FixedPoint)90 * Stage.FixNoStretch );
	}

	/// <summary>
	/// The base update runs first so CenterPos is current before the children are placed relative
	/// to it. The picture sits at (-135, -20) scaled units, left of the checkbox column.
	/// </summary>
	public override void Update( FixedPoint fDeltaTime )
	{
		base.Update( fDeltaTime );

		m_spritePicture.CenterPos = CenterPos + new FixedVector2( (FixedPoint)(-135) * Stage.FixNoStretch, (FixedPoint)(-20) * Stage.FixNoStretch );

		m_notifications.Update( CenterPos );
		m_music.Update( CenterPos );
		m_sound.Update( CenterPos );

		m_lockedEntitiesManager.Update();
	}
}
