/*
 * Builds a first-purchase offer panel on top of Panel and keeps its pieces laid out around the
 * panel centre. The constructor creates every sprite and text once, puts the buy button in a
 * RelatedButtons group and hooks that group's Update to the stage's UpdateEvent, so button input
 * is polled by the stage and not by this class. Update moves each piece to a fixed offset from
 * CenterPos, so sliding the panel between HiddenPanelPos and VisiblePanelPos carries its contents
 * along. The Visible setter switches the button group on and off with the panel.
 */
using UnityEngine;

public class FirstPayPanel : Panel
{
	//==================
	// Protected Fields
	//==================
	
	protected Game			m_game;						// Reference to the game instance
	protected World			m_world;					// Reference to the world instance

    /// <summary>
    /// Group holding the buy button; its Active flag is kept in step with the panel by the Visible
    /// setter.
    /// </summary>
    protected RelatedButtons	m_firstPayButtons;
    protected LoginPanelElements m_loginElements;
    
    protected AngelFont			m_fontSmall;				// Reference to the shared small font
    
    protected SpriteWithText		m_spriteFConnected;
    protected SpriteWithText		m_spriteTConnected;
    protected Button				m_btnLogin;				// Reference to the login button

    protected DualSpriteWithText spriteBtnGreat;
    protected SpriteWithText m_textBuy;

    public Sprite2D m_firstBuy;

    protected LockedEntitiesManager m_lockedEntitiesManager;

    protected InfoText m_msgInfo;

    protected Sprite2D m_topBarPicture;
    protected Sprite2D m_spritePicture;
    protected Sprite2D m_spritePrice;

    protected Sprite2D m_baoshi;
    protected InfoText m_baoshiNum;

    protected Sprite2D m_jinbi;
    protected InfoText m_jinbiNum;

    protected Sprite2D m_contentBg;
    protected Sprite2D m_firstPayTitle;
    /// <summary>
    /// Unscaled size of the content background; the constructor multiplies both parts by
    /// Stage.FixNoStretch, so with a factor of 1.5 the background becomes 810 by 345.
    /// </summary>
    public FixedVector2 m_cententWidthHeight = new FixedVector2(540, 230);
    
    protected static FixedVector2 m_vLoginBtnOffset;
    

	//==================
	// Public Methods
	//==================
	public static FixedVector2 panelWidthAndHeight = new FixedVector2(600, 370);
	/// <summary>
	/// The base panel is sized 600 by 500 before scaling, but the background height is set to 370,
	/// the y of panelWidthAndHeight, at the end; since panelWidthAndHeight is static, changing it
	/// alters every panel built afterwards.
	/// </summary>
	public FirstPayPanel(CampaignMap stage, CommonElements commonElements, FirstPayElements firstPayElements,int nDepth) : base(stage, commonElements, firstPayElements, panelWidthAndHeight.x * Stage.FixNoStretch, 500 * Stage.FixNoStretch,null,firstPayElements.m_texPanelCloseTexture,nDepth)
    {
		m_game = stage.Game;
		m_world = m_game.World;

        m_firstPayButtons = new RelatedButtons(m_game.Stylus, m_game.SoundPlayer);
        m_firstPayButtons.OnClickEvent += new System.EventHandler(ResetRelatedButtons);
		// With this subscription the stage updates the button group each frame, apart from this
		// panel's own Update.
		stage.UpdateEvent += m_firstPayButtons.Update;

        m_textBuy = new SpriteWithText(m_world, commonElements.m_texBtnEmptyDisabled[1], commonElements.FontMain);
        m_textBuy.MainTexture = stage.m_firstPayElements.m_texPanelTextures[1];
        m_textBuy.TextValue = m_game.SharedState.Texts.GetText("LijiGoumai");
        m_textBuy.TextOffset = new FixedVector2(0, 3);
        // Depths are layered relative to nDepth: content background +1, top bar, picture and buy
        // text +2, currency icons, title and price +3, info and amount texts +4; keep new pieces
        // within this order, since overlapping elements depend on it.
        m_textBuy.Depth = nDepth + 2;
        m_textBuy.Alpha = 0.0f;

        // The buy button is built around m_textBuy and added to the group, so the group's Reset
        // and Active also apply to it.
        m_btnBuy = ButtonFactory.CreateMainMenuButton(m_textBuy);
        m_firstPayButtons.Add(m_btnBuy);

        m_msgInfo = new InfoText(m_game.World, commonElements.FontSmall, m_game.SharedState.Side,0.9f);
        m_msgInfo.Allignment = InfoText.EAlignment.Left;
        // The text box is twice the background width and half its height, taken from
        // SpritePanelBackground as it stands here, before its height is changed at the end of the
        // constructor.
        m_msgInfo.SetText(new UnityEngine.Vector2(0f, 0f), new FixedVector2(SpritePanelBackground.Width*2, SpritePanelBackground.Height / 2), m_game.SharedState.Texts.GetText("GoumaiTishi"));
        m_msgInfo.SetDepth(nDepth + 4);
        m_msgInfo.SetColour(Global.Consts.UI.FontColour.OrderMoney);
        m_msgInfo.RowSpacingMult = 1.0f;
        m_msgInfo.SetAlpha(1.0f);

        m_baoshiNum = new InfoText(m_game.World, commonElements.FontSmall, m_game.SharedState.Side, 0.9f);
        m_baoshiNum.Allignment = InfoText.EAlignment.Left;
        if (Define.g_purchaseStyle == Define.PURCHASE_STYLE.iOS_PURCHASE)
            m_baoshiNum.SetText(new UnityEngine.Vector2(0f, 0f), new FixedVector2(SpritePanelBackground.Width/2, SpritePanelBackground.Height / 2), "18");
        else
            m_baoshiNum.SetText(new UnityEngine.Vector2(0f, 0f), new FixedVector2(SpritePanelBackground.Width/2, SpritePanelBackground.Height / 2), "18");
        m_baoshiNum.SetDepth(nDepth + 4);
        m_baoshiNum.SetColour(Global.Consts.UI.FontColour.OrderDiamondsCurrency);
        m_baoshiNum.RowSpacingMult = 1.0f;
        m_baoshiNum.SetAlpha(1.0f);

        m_jinbiNum = new InfoText(m_game.World, commonElements.FontSmall, m_game.SharedState.Side, 0.9f);
        m_jinbiNum.Allignment = InfoText.EAlignment.Left;
        if (Define.g_purchaseStyle == Define.PURCHASE_STYLE.iOS_PURCHASE)
            m_jinbiNum.SetText(new UnityEngine.Vector2(0f, 0f), new FixedVector2(SpritePanelBackground.Width / 2, SpritePanelBackground.Height / 2), "9999");
        else
            m_jinbiNum.SetText(new UnityEngine.Vector2(0f, 0f), new FixedVector2(SpritePanelBackground.Width / 2, SpritePanelBackground.Height / 2), "9999");
        m_jinbiNum.SetDepth(nDepth + 4);
        m_jinbiNum.SetColour(Global.Consts.UI.FontColour.OrderGoldCurrency);
        m_jinbiNum.RowSpacingMult = 1.0f;
        m_jinbiNum.SetAlpha(1.0f);

        m_fontSmall = commonElements.FontSmall;
        
        m_topBarPicture = m_world.Sprites.Create();
        m_topBarPicture.Texture = stage.m_firstPayElements.m_texPanelTextures[4];
        m_topBarPicture.ResizeToTextureFixNoStretch();
        m_topBarPicture.Scale = 0.85f;
		m_topBarPicture.Depth = nDepth + 2;

        m_baoshi = m_world.Sprites.Create();
        m_baoshi.Texture = commonElements.m_texCurrency[0];
        m_baoshi.ResizeToTextureFixNoStretch();
        m_baoshi.Scale = 0.6f;
        m_baoshi.Depth = nDepth + 3;

        m_jinbi = m_world.Sprites.Create();
        m_jinbi.Texture = commonElements.m_texCurrency[1];
        m_jinbi.ResizeToTextureFixNoStretch();
        m_jinbi.Scale = 0.6f;
        m_jinbi.Depth = nDepth + 3;

        m_firstPayTitle = m_world.Sprites.Create();
        m_firstPayTitle.Texture = stage.m_firstPayElements.m_texPanelTextures[5];
        m_firstPayTitle.ResizeToTextureFixNoStretch();
        m_firstPayTitle.Scale = 0.85f;
        m_firstPayTitle.Depth = nDepth + 3;

        m_spritePicture = m_world.Sprites.Create();
        m_spritePicture.Texture = stage.m_firstPayElements.m_texPanelTextures[6];
        m_spritePicture.Scale = 1.2f;
        m_spritePicture.ResizeToTextureFixNoStretch();
		m_spritePicture.Depth = nDepth + 2;

        m_spritePrice = m_world.Sprites.Create();
        // The price image depends on the build's purchase style: texture 8 for iOS_PURCHASE,
        // texture 7 for every other style.
        if (Define.g_purchaseStyle == Define.PURCHASE_STYLE.iOS_PURCHASE)
            m_spritePrice.Texture = stage.m_firstPayElements.m_texPanelTextures[8];
        else
            m_spritePrice.Texture = stage.m_firstPayElements.m_texPanelTextures[7];
        m_spritePrice.ResizeToTextureFixNoStretch();
        m_spritePrice.Depth = nDepth + 3;


        

        m_contentBg = m_world.Sprites.Create();
        m_contentBg.Texture = stage.m_firstPayElements.m_texPanelTextures[2];
        m_contentBg.ResizeToTextureFixNoStretch();
        m_contentBg.Depth = nDepth + 1;
        // Setting Width and Height after ResizeToTextureFixNoStretch replaces the texture's size,
        // so the background always takes the scaled m_cententWidthHeight size.
        m_contentBg.Width = m_cententWidthHeight.x * Stage.FixNoStretch;
        m_contentBg.Height = m_cententWidthHeight.y * Stage.FixNoStretch;
    
        // create lockedentities manager
        m_lockedEntitiesManager = new LockedEntitiesManager();

        // Both positions share y = 260 * Stage.FixY; the hidden x is 1.5 screen widths, so on a
        // 1024-wide screen the panel waits at x 1536, past the right edge, and is shown centred at
        // x 512.
        HiddenPanelPos = new FixedVector2(Stage.ScreenWidth * 1.5f, 260 * Stage.FixY);
        VisiblePanelPos = new FixedVector2(Stage.ScreenWidth / 2, 260 * Stage.FixY);

        this.SpritePanelBackground.Height = panelWidthAndHeight.y * Stage.FixNoStretch;
    }
    
    public World World
    {
        get { return m_world; }
    }
    
    public RelatedButtons FirstPayButtons
    {
        get { return m_firstPayButtons; }
    }
    
    public override bool Visible
    {
        get { return base.Visible; }
        set
        {
            base.Visible = value;
            
            // Reads base.Visible back rather than value, so the buttons follow what the base class
            // actually stored.
            m_firstPayButtons.Active = base.Visible;
        }
    }
       
    public AngelFont FontSmall
    {
        get { return m_fontSmall; }
    }

    public Button BtnLogin
    {
        get { return m_btnLogin; }
    }

    public Button m_btnBuy
    {
        get;
        protected set;
    }

    /// <summary>
    /// Handles the group's OnClickEvent by resetting the whole group after any click in it.
    /// </summary>
    protected void ResetRelatedButtons(object sender, System.EventArgs e)
    {
		m_firstPayButtons.Reset();
    }


    public void UpdateConnectionButtons()
    {

        m_vLoginBtnOffset = new FixedVector2(0, 90 * Stage.FixNoStretch);
    }

    public override void Update(FixedPoint fDeltaTime)
    {
        base.Update(fDeltaTime);


        // Positions are recomputed on every call so the layout follows the panel while it moves;
        // with a factor of 1 and a centre of (512, 260) the picture lands at (342, 185).
        m_spritePicture.CenterPos = CenterPos + new FixedVector2(-170 * Stage.FixNoStretch, -75 * Stage.FixNoStretch);
        m_spritePrice.CenterPos = CenterPos + new FixedVector2(-185 * Stage.FixNoStretch, -90 * Stage.FixNoStretch);


        m_firstPayTitle.CenterPos = CenterPos + new FixedVector2(-5, -165 * Stage.FixNoStretch);
        m_topBarPicture.CenterPos = CenterPos + new FixedVector2(0, -160 * Stage.FixNoStretch);

        m_contentBg.CenterPos = CenterPos + new FixedVector2(3*Stage.FixNoStretch, -63 * Stage.FixNoStretch);

        m_textBuy.CenterPos = CenterPos + new FixedVector2(0, 165 * Stage.FixNoStretch);

        m_msgInfo.CenterPos = CenterPos + new FixedVector2(-225*Stage.FixNoStretch, 110 * Stage.FixNoStretch);

        m_baoshi.CenterPos = CenterPos + new FixedVector2(-100*Stage.FixNoStretch, 55 * Stage.FixNoStretch);
        // Each amount text sits 20 units right of and 5 below its icon before scaling (-80 against
        // -100, and 47 against 27 for the second pair), so move an icon and its text together.
        m_baoshiNum.CenterPos = CenterPos + new FixedVector2(-80*Stage.FixNoStretch, 60*Stage.FixNoStretch);

        m_jinbi.CenterPos = CenterPos + new FixedVector2(27*Stage.FixNoStretch, 55 * Stage.FixNoStretch);
        m_jinbiNum.CenterPos = CenterPos + new FixedVector2(47 * Stage.FixNoStretch, 60 * Stage.FixNoStretch);
    }
}
