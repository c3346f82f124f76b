/*
 * Builds an About panel with six label-only rows, checkbox rows for notifications, music and
 * sound, a picture sprite and a connected badge that starts hidden. Each Option owns a line
 * sprite, a check sprite whose alpha shows the checked state, and a text label, and it keeps a
 * fixed offset from the panel centre. Each line sprite is also that row's button in one shared
 * RelatedButtons group. The stage's update event drives that group, it is reset after every click,
 * and it is active only while the panel is visible. Each panel Update runs the base update first,
 * then places the picture and every option from the current CenterPos.
 */
using UnityEngine;
using System;

public class AboutCompanyPanel : Panel
{

    /// <summary>
    /// One row of the panel: the line sprite is both the click target and the anchor, and the check
    /// and label are placed relative to it on each Update.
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
		/// The check sprite and the label are drawn one depth above the line sprite; myNewSize
		/// scales only the label, never the sprites.
		/// </summary>
		public Option(World world, RelatedButtons relatedButtons, FastTexture texCheckboxLine, FastTexture texCheck, AngelFont fontSmall,
			int nDepth, FixedVector2 vPosOffset, string strOption, bool bChecked, float myNewSize = 0.8f)
        {
            m_spriteCheckboxLine = world.Sprites.Create();
            m_spriteCheckboxLine.Texture = texCheckboxLine;
            m_spriteCheckboxLine.ResizeToTextureFixNoStretch();
            m_spriteCheckboxLine.Depth = nDepth;
            m_btnCheck = ButtonFactory.CreateSimpleButton(m_spriteCheckboxLine);
            relatedButtons.Add(m_btnCheck);

            m_spriteCheck = world.Sprites.Create();
            m_spriteCheck.Texture = texCheck;
            m_spriteCheck.ResizeToTextureFixNoStretch();
            m_spriteCheck.Depth = nDepth + 1;
			// This must come after m_spriteCheck is created, because the setter writes that
			// sprite's alpha.
			Checked = bChecked;
            
			// Option Text
			m_textOption = world.Texts.Create();
			m_textOption.Font = fontSmall;
			m_textOption.Value = strOption;
			m_textOption.ResizeToFitTextFixNoStretch();
			m_textOption.Depth = nDepth + 1;
			// The label is resized before the scale is set, so Width stays unscaled and Update
			// multiplies Width by Scale to get the drawn width.
			m_textOption.Scale = myNewSize;
			m_textOption.Colour = Global.Consts.UI.FontColour.OrderMoney;
            m_vPosOffset = vPosOffset;
        }
       
        public Button BtnCheck{
            get { return m_btnCheck; }
        }
        
		public bool Checked
		{
			get
			{
				return m_bChecked;
			}
			set
			{
				// Unchecking only hides the check with alpha 0; the sprite stays in the world.
				m_spriteCheck.Alpha = value ? 1 : 0;
				m_bChecked = value;
			}
		}

        /// <summary>
        /// Positions come from the panel centre on every call, so an option does not move until
        /// this runs. The label's left edge is pinned 110 scaled units left of the box centre: at a
        /// factor of 1, with width 100 and scale 0.8, its centre goes to -110 + 40 = -70, with a y
        /// offset of 4.
        /// </summary>
        public void Update(FixedVector2 vPanelCenter)
        {
            m_spriteCheckboxLine.CenterPos = vPanelCenter + m_vPosOffset;
            m_spriteCheck.CenterPos = m_spriteCheckboxLine.CenterPos + new FixedVector2(137, -1) * Stage.FixNoStretch;

            m_textOption.CenterPos = m_spriteCheckboxLine.CenterPos 
                + new FixedVector2(-110 * Stage.FixNoStretch + m_textOption.Width / 2 * m_textOption.Scale, 4 * Stage.FixNoStretch);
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
    protected Option[] m_informations;
    protected Option m_music;
    protected Option m_sound;

    protected bool m_bConnectedToTwitter;


    protected static FixedVector2 m_vTwitterBtnOffset;
    protected static FixedPoint m_fBonusCurrenciesOffsetY;
    protected static FixedVector2 m_vLoginBtnOffset;
	
	
    public AboutCompanyPanel(CampaignMap stage, CommonElements commonElements, 
		LoginPanelElements loginElements, int nDepth)
        : base(stage, commonElements, 520 * Stage.FixNoStretch, 260 * Stage.FixNoStretch,
           stage.Game.SharedState.Texts.GetText("About"), commonElements.m_texBtnX, nDepth)
    { 
		// Six entries, matching both the constructor loop and the loop in Update; changing the
		// size means changing all three.
		m_informations = new Option[6];
		
        // Panel Settings
        m_game = stage.Game;
        m_world = m_game.World;
        
        m_loginElements = loginElements;

        // The stage's UpdateEvent drives the group, and ResetRelatedButtons resets it after a
        // click on any option.
        m_optionButtons = new RelatedButtons(m_game.Stylus, m_game.SoundPlayer);
        m_optionButtons.OnClickEvent += ResetRelatedButtons;
        stage.UpdateEvent += m_optionButtons.Update;

        m_fontSmall = commonElements.FontSmall;


        // Labels
		
		// Notification
		FixedPoint NotificationOffsetY = - 50 * Stage.FixNoStretch ;
        // At a factor of 1, NotificationOffsetY is -50, so the notification row sits at (75, -60),
        // music at (75, -20) and sound at (75, 20), which puts the rows 40 apart.
        FixedVector2 NotificationOffset = new FixedVector2(75, -10) * Stage.FixNoStretch + new FixedVector2(0,NotificationOffsetY);
		// Informations
        for (int i = 0; i < 6; i++)
        {
			// The first five rows step by 23 from a base of -40. The sixth uses -10 instead, so at
			// a factor of 1 row 4 sits at y 25 and row 5 at 78 rather than 48.
			if (i < 5)
			{
				FixedVector2 InformationsOffset = new FixedVector2(-120 * Stage.FixNoStretch, NotificationOffsetY - 40 + 23 * (i + 1) * Stage.FixNoStretch);
				// Both textures are stage.m_texNone, the labels come from the text keys
				// Informations0 to Informations5, and the initial checked state is read from
				// MusicEnabled.
				m_informations[i] = new Option(m_world, m_optionButtons, stage.m_texNone, stage.m_texNone, commonElements.FontSmall
									, nDepth + 2, InformationsOffset, stage.Game.SharedState.Texts.GetText("Informations"+i),
									stage.Game.SharedState.MusicEnabled, 0.5f);  
			}
			else
			{
				Debug.LogError("5 words");
				
				FixedVector2 InformationsOffset = new FixedVector2(-120 * Stage.FixNoStretch, NotificationOffsetY - 10 + 23 * (i + 1) * Stage.FixNoStretch);
				m_informations[i] = new Option(m_world, m_optionButtons, stage.m_texNone, stage.m_texNone, commonElements.FontSmall 
									, nDepth + 2, InformationsOffset, stage.Game.SharedState.Texts.GetText("Informations"+i),
									stage.Game.SharedState.MusicEnabled, 0.5f);  
			}
        }
		
		// The checkbox rows use depth nDepth - 2, below the information rows at nDepth + 2, and
		// keep the larger 0.8 label scale.
		m_notifications = new Option(m_world, m_optionButtons, stage.m_texOptionsCheckbox, stage.m_texOptionsCheck, commonElements.FontSmall
                            , nDepth - 2, NotificationOffset, stage.Game.SharedState.Texts.GetText("Notifications"), 
                            stage.Game.SharedState.NotificationsEnabled, 0.8f);

		
		// Music
        FixedVector2 MusicOffset = new FixedVector2(75, 30) * Stage.FixNoStretch + new FixedVector2(0,NotificationOffsetY);
        m_music = new Option(m_world, m_optionButtons, stage.m_texOptionsCheckbox, stage.m_texOptionsCheck, commonElements.FontSmall
							, nDepth - 2, MusicOffset, stage.Game.SharedState.Texts.GetText("Music"),
							stage.Game.SharedState.MusicEnabled, 0.8f);
								
        FixedVector2 SoundOffset = new FixedVector2(75, 70) * Stage.FixNoStretch + new FixedVector2(0,NotificationOffsetY);
        m_sound = new Option(m_world, m_optionButtons, stage.m_texOptionsCheckbox, stage.m_texOptionsCheck, commonElements.FontSmall 
							, nDepth - 2, SoundOffset, stage.Game.SharedState.Texts.GetText("Sound"), 
							stage.Game.SharedState.SoundEnabled, 0.8f);
							
		
        // The picture is only created here; Update sets its position on each frame.
        m_spritePicture = m_world.Sprites.Create();
        m_spritePicture.Texture = stage.m_texNone;
        m_spritePicture.ResizeToTextureFixNoStretch();
        m_spritePicture.Depth = nDepth + 2;

        m_lockedEntitiesManager = new LockedEntitiesManager();
        ESide side = m_game.SharedState.Side;
        
        // The badge starts at alpha 0; its label is scaled by 0.6 and offset 13 by 3 scaled units
        // from the sprite.
        m_spriteFConnected = new SpriteWithText(m_world, new FastTexture[] { loginElements.m_texConnectedFacebook }, commonElements.FontSmall);
        m_spriteFConnected.TextValue = m_game.SharedState.Texts.GetText("Connected");
        m_spriteFConnected.TextScaleMult = 0.6f;
        m_spriteFConnected.TextOffset = new FixedVector2(13 * Stage.FixNoStretch, 3 * Stage.FixNoStretch);
        m_spriteFConnected.Colour = Global.Consts.UI.FontColour.FacebookColour;
        m_spriteFConnected.Depth = nDepth + 3;
        m_spriteFConnected.Alpha = 0;
        
        int nFBBonusDiamonds = Global.Consts.SocialBonuses.FacebookLoginDiamonds;
        int nFBBonusCoins = Global.Consts.SocialBonuses.FacebookLoginGold;
        Color moneyColor = side == ESide.Order ? Global.Consts.UI.FontColour.OrderMenuInfoTextColour : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;

        // The hidden position is 1.5 screen widths across, past the right edge, and the visible
        // one is centred horizontally; both share y 260 * FixY.
        HiddenPanelPos = new FixedVector2(Stage.ScreenWidth * 1.5f, 260 * Stage.FixY);
		VisiblePanelPos = new FixedVector2(Stage.ScreenWidth / 2, 260 * Stage.FixY);
        // This field is static, so every instance sees the value from the most recent
        // construction: -27 scaled units for Order and -30 for any other side.
        m_fBonusCurrenciesOffsetY = side == ESide.Order ? -27 * Stage.FixNoStretch : -30 * Stage.FixNoStretch;
		
		// This overrides the background sprite's height after the base constructor has built it.
		SpritePanelBackground.Height = 200 * Stage.FixNoStretch;
    }
    
    public World World
    {
        get{ return m_world; }
    }
    
    public RelatedButtons OptionButtons
    {
        get { return m_optionButtons; }
    }

    /// <summary>
    /// The setter passes the value to the base, then copies base.Visible, as read back, into the
    /// button group's Active flag.
    /// </summary>
    public override bool Visible
    {
        get { return base.Visible; }
        set
        { 
            base.Visible = value;
            m_optionButtons.Active = base.Visible;
        }
    }
    
    public AngelFont FontSmall
    {
        get{ return m_fontSmall; }
    }
    
    public Button BtnConnectFacebook
    {
        get { return m_btnConnectFacebook; }
    }
  
    public Button BtnLogin
    {
        get { return m_btnLogin; }
    }

    public Option Notifications
    {
        get { return m_notifications; }
    }
    
    public Option Music
    {
        get { return m_music; }
    }
    
    public Option Sound
    {
        get { return m_sound; }
    }
    
	

    public bool ConnectedToTwitter
    {
        get { return m_bConnectedToTwitter; }
        set
        {
			m_bConnectedToTwitter = value;
        }
    }

    /// <summary>
    /// Handler for the group's OnClickEvent; it ignores both the sender and the arguments.
    /// </summary>
    protected void ResetRelatedButtons(object sender, EventArgs e)
    {
        m_optionButtons.Reset();
    }
	
	/// <summary>
	/// This writes a static field, so the offset applies to every instance.
	/// </summary>
	public void UpdateConnectionButtons(){

		m_vLoginBtnOffset = new FixedVector2(0, 90 * Stage.FixNoStretch);

	}
	
    public override void Update(FixedPoint fDeltaTime)
    {
        base.Update(fDeltaTime);
		
		// CENTRAGE L'IMAGE DE L'ABOUT
        m_spritePicture.CenterPos = CenterPos + new FixedVector2(-135, -20) * Stage.FixNoStretch;

        FixedPoint fCheckboxWidth = 110 * Stage.FixNoStretch;
		FixedPoint fCheckboxHeight = 40 * Stage.FixNoStretch;

        // The options run after base.Update, so they read CenterPos as the base update left it.
        m_notifications.Update(CenterPos);
        m_music.Update(CenterPos);
        m_sound.Update(CenterPos);
		
		// The bound 6 must equal m_informations.Length, or the loop skips rows or throws.
		for (int i = 0; i < 6; i++)
        {
            m_informations[i].Update(CenterPos);
        }

        // The locked-entities manager is updated last, after every option position has been set.
        m_lockedEntitiesManager.Update();
    }
}
