/*
 * Builds and animates the campaign-map menu buttons. Each button is a sprite or a
 * DualSpriteWithText wrapped by ButtonFactory.CreateMainMenuButton and added to one of two
 * RelatedButtons groups. Each group is updated through the stage's UpdateEvent, and a click on any
 * button resets both groups. The shorter constructor fills only RelatedButtons. The longer one
 * also creates CenterRelateButtons with the about, more-games and first-pay buttons, so code that
 * touches CenterRelateButtons or BtnFirstPay checks for null. Setting Visible switches the groups'
 * Active flags. Update then moves m_visibilityPhase and uses it to slide the RelatedButtons row
 * between a hidden and a visible y.
 */
using System;
using UnityEngine;

public class CampaignMapButtons
{
    /// <summary>
    /// Bottom-row group holding change side, multiplayer, achievements and options. Both
    /// constructors fill it, and UpdateButtonPositions moves only its members.
    /// </summary>
    public RelatedButtons   RelatedButtons {
        get;
        protected set;
    }

    /// <summary>
    /// Filled only by the longer constructor. After the shorter one it stays null.
    /// </summary>
    public RelatedButtons   CenterRelateButtons {
        get;
        protected set;
    }

    public Button           BtnChangeSide {
        get ;
        protected set ;
    }

    public Button           BtnMultiplayer {
        get ;
        protected set ;
    }

    public Button           BtnAchievements {
        get ;
        protected set ;
    }

    public Button           BtnOptions {
        get ;
        protected set ;
    }

    public Button           BtnAboutCompany {
        get ;
        protected set ;
    }

    public Button           BtnMoreGames {
        get ;
        protected set ;
    }
	/// <summary>
	/// Stays null when the stored flag already holds a nonzero value, and in the shorter
	/// constructor.
	/// </summary>
	public	Button			BtnFirstPay{
		get ;
		protected set ;
	}
    protected LockedEntitiesManager     m_lockedEntitiesManager
                                      = new LockedEntitiesManager();

    /// <summary>
    /// Starts at Phase.MAX to match m_bVisible being true. Update increments it while the buttons
    /// are visible and decrements it while they are hidden.
    /// </summary>
    protected Phase         m_visibilityPhase= new Phase( Phase.MAX );
    protected bool          m_bVisible       = true;

    /// <summary>
    /// Shorter variant, without the about, more-games and first-pay buttons.
    /// </summary>
    public CampaignMapButtons( Stage    stage,
                               CommonElements commonElements,
                               FastTexture texChangeSide,
                               FastTexture texBtnMultiplayer,
                               FastTexture texBtnOptions,
                               FastTexture texBtnAchievements,
                               int          nDepth )
    {
        RelatedButtons = new RelatedButtons( stage.Game.Stylus,
                                             stage.Game.SoundPlayer );
        RelatedButtons.OnClickEvent        += OnClickAnyButton;
        // Once hooked to UpdateEvent, the group runs whenever the stage raises that event, without
        // this class calling it.
        stage.UpdateEvent += RelatedButtons.Update;

        World  world = stage.Game.World;

        // Create ChangeSide Button
        DualSpriteWithText spriteChangeSide
               = new DualSpriteWithText( world,
                                         texChangeSide,
                                         commonElements.m_texBtnEmpty,
                                         commonElements.FontMain,
                                         stage.Game.SharedState.Side );
        spriteChangeSide.Depth = nDepth;
        spriteChangeSide.TextValue =stage.Game.SharedState.Texts.GetText( "ChangeSideText" );
        spriteChangeSide.TextOffset = new FixedVector2(0, 3);
        spriteChangeSide.TextScaleMult = (FixedPoint) 0.5f;
        // The y places the sprite's center half its height above ScreenHeight.
        // UpdateButtonPositions later replaces that y in every state and keeps only the x.
        spriteChangeSide.CenterPos = new FixedVector2( 75 * Stage.FixX,
                                                       Stage.ScreenHeight - spriteChangeSide.Height * (FixedPoint) 0.5f );
        BtnChangeSide = ButtonFactory.CreateMainMenuButton( spriteChangeSide );
        RelatedButtons.Add ( BtnChangeSide );

        // Copies the first five entries of m_texBtnEmpty, so that array needs at least five
        // elements.
        FastTexture[] infoBtnTextures = {
                commonElements.m_texBtnEmpty[0],
                commonElements.m_texBtnEmpty[1],
                commonElements.m_texBtnEmpty[2],
                commonElements.m_texBtnEmpty[3],
                commonElements.m_texBtnEmpty[4] 
            };

        // BtnMultiplayer
        DualSpriteWithText spriteMultiplayer = new DualSpriteWithText( world, 
                                                                texBtnMultiplayer,
                                                                infoBtnTextures,
                                                                commonElements.FontMain,
                                                                stage.Game.SharedState.Side );
        spriteMultiplayer.Depth = nDepth;
        spriteMultiplayer.TextValue        = stage.Game.SharedState.Texts.GetText( "Multiplayer" );
        spriteMultiplayer.TextScaleMult    = (FixedPoint) 0.5f;
        spriteMultiplayer.CenterPos = new FixedVector2( Stage.ScreenWidth * 0.5f,
                                                        Stage.ScreenHeight - spriteMultiplayer.Height * (FixedPoint) 0.5f );
        spriteMultiplayer.TextOffset = new FixedVector2( 0, 3f );

        BtnMultiplayer = ButtonFactory.CreateMainMenuButton( spriteMultiplayer );
        RelatedButtons.Add( BtnMultiplayer );

        // Button Achievements 
        Sprite2D spriteLeaderboards
             = world.Sprites.Create();
        spriteLeaderboards.Texture    = texBtnAchievements;
        spriteLeaderboards.ResizeToTextureFixNoStretch();
        spriteLeaderboards.Depth      = nDepth;
        // The 440 y lasts only until the first UpdateButtonPositions, which gives every
        // RelatedButtons member the shared sliding y.
        spriteLeaderboards.CenterPos  = new FixedVector2( 660 * Stage.FixX,
                                                          440 * Stage.FixY );
        BtnAchievements = ButtonFactory.CreateMainMenuButton( spriteLeaderboards );
        RelatedButtons.Add( BtnAchievements );

        // BtnOptions 
        Sprite2D spriteOptions = world.Sprites.Create();
        spriteOptions.Texture   = texBtnOptions;
        spriteOptions.ResizeToTextureFixNoStretch();
        spriteOptions.Depth     = nDepth;
        spriteOptions.CenterPos = new FixedVector2( 740 * Stage.FixX,
                                                    440 * Stage.FixY );
        BtnOptions = ButtonFactory.CreateMainMenuButton( spriteOptions );
        RelatedButtons.Add( BtnOptions );
    }

    /// <summary>
    /// Longer variant. It builds the same bottom row plus a second group whose buttons stay where
    /// they are placed.
    /// </summary>
    public CampaignMapButtons( Stage    stage,
                               CommonElements commonElements,
                               FastTexture texChangeSide,
                               FastTexture texBtnMultiplayer,
                               FastTexture texBtnAboutCompany,
                               FastTexture texBtnMoreGames,
                               FastTexture texBtnOptions,
                               FastTexture texBtnAchievements,
                               FastTexture texBtnFirstPay,
                               int          nDepth )
    {
        CenterRelateButtons = new RelatedButtons( stage.Game.Stylus,
                                                  stage.Game.SoundPlayer );
        CenterRelateButtons.OnClickEvent   += OnClickAnyButton;
        stage.UpdateEvent += CenterRelateButtons.Update;

        RelatedButtons = new RelatedButtons( stage.Game.Stylus,
                                             stage.Game.SoundPlayer );
        RelatedButtons.OnClickEvent        += OnClickAnyButton;
        stage.UpdateEvent += RelatedButtons.Update;

        World  world = stage.Game.World;

        // Create ChangeSide Button
        DualSpriteWithText spriteChangeSide
               = new DualSpriteWithText( world,
                                         texChangeSide,
                                         commonElements.m_texBtnEmpty,
                                         commonElements.FontMain,
                                         stage.Game.SharedState.Side );
        spriteChangeSide.Depth = nDepth;
        spriteChangeSide.TextValue = stage.Game.SharedState.Texts.GetText( "ChangeSideText" );
        spriteChangeSide.TextOffset = new FixedVector2(0, 3);
        spriteChangeSide.TextScaleMult = (FixedPoint) 0.5f;
        spriteChangeSide.CenterPos = new FixedVector2( 75 * Stage.FixX,
                                                       Stage.ScreenHeight - spriteChangeSide.Height * (FixedPoint) 0.5f );
        BtnChangeSide = ButtonFactory.CreateMainMenuButton( spriteChangeSide );
        RelatedButtons.Add ( BtnChangeSide );

        FastTexture[] infoBtnTextures = {
                commonElements.m_texBtnEmpty[0],
                commonElements.m_texBtnEmpty[1],
                commonElements.m_texBtnEmpty[2],
                commonElements.m_texBtnEmpty[3],
                commonElements.m_texBtnEmpty[4] 
            };

        // BtnMultiplayer
        DualSpriteWithText spriteMultiplayer = new DualSpriteWithText( world, 
                                                                texBtnMultiplayer,
                                                                infoBtnTextures,
                                                                commonElements.FontMain,
                                                                stage.Game.SharedState.Side );
        spriteMultiplayer.Depth = nDepth;
        spriteMultiplayer.TextValue        = stage.Game.SharedState.Texts.GetText( "Multiplayer" );
        spriteMultiplayer.TextScaleMult    = (FixedPoint) 0.5f;
        spriteMultiplayer.CenterPos = new FixedVector2( Stage.ScreenWidth * 0.5f,
                                                        Stage.ScreenHeight - spriteMultiplayer.Height * (FixedPoint) 0.5f );
        spriteMultiplayer.TextOffset = new FixedVector2( 0, 3f );

        BtnMultiplayer = ButtonFactory.CreateMainMenuButton( spriteMultiplayer );
        RelatedButtons.Add( BtnMultiplayer );

        // Button Achievements 
        Sprite2D spriteLeaderboards
             = world.Sprites.Create();
        spriteLeaderboards.Texture    = texBtnAchievements;
        spriteLeaderboards.ResizeToTextureFixNoStretch();
        spriteLeaderboards.Depth      = nDepth;
        // The achievements button sits at x = 670 here, against 660 in the shorter constructor.
        spriteLeaderboards.CenterPos  = new FixedVector2( 670 * Stage.FixX,
                                                          440 * Stage.FixY );
        BtnAchievements = ButtonFactory.CreateMainMenuButton( spriteLeaderboards );
        RelatedButtons.Add( BtnAchievements );

        // BtnOptions 
        Sprite2D spriteOptions = world.Sprites.Create();
        spriteOptions.Texture   = texBtnOptions;
        spriteOptions.ResizeToTextureFixNoStretch();
        spriteOptions.Depth     = nDepth;
        spriteOptions.CenterPos = new FixedVector2( 740 * Stage.FixX,
                                                    440 * Stage.FixY );
        BtnOptions = ButtonFactory.CreateMainMenuButton( spriteOptions );
        RelatedButtons.Add( BtnOptions );

        // BtnAboutCompany
        Sprite2D spriteAboutCompany = world.Sprites.Create();
        spriteAboutCompany.Texture    = texBtnAboutCompany;
        spriteAboutCompany.ResizeToTextureFixNoStretch();
        // Uses a fixed depth of 20, where the other sprites use nDepth.
        spriteAboutCompany.Depth      = 20;
        spriteAboutCompany.CenterPos  = new FixedVector2( 770 * Stage.FixX,
                                                          30 * Stage.FixY );
        BtnAboutCompany = ButtonFactory.CreateMainMenuButton( spriteAboutCompany );
        // About, more-games and first-pay go into CenterRelateButtons, so UpdateButtonPositions
        // never slides them.
        CenterRelateButtons.Add( BtnAboutCompany );

        // BtnMoreGames
        Sprite2D spriteMoreGames = world.Sprites.Create();
        spriteMoreGames.Texture    = texBtnMoreGames;
        spriteMoreGames.ResizeToTextureFixNoStretch();
        spriteMoreGames.Depth      = nDepth;
        spriteMoreGames.CenterPos  = new FixedVector2( 770 * Stage.FixX,
                                                       70 * Stage.FixY ); 
        BtnMoreGames = ButtonFactory.CreateMainMenuButton( spriteMoreGames );
        CenterRelateButtons.Add ( BtnMoreGames );

        // BtnFirstPay
        Sprite2D spriteFirstPay = world.Sprites.Create();
        spriteFirstPay.Texture = texBtnFirstPay;
        spriteFirstPay.ResizeToTextureFixNoStretch();
        spriteFirstPay.Depth = nDepth;
        spriteFirstPay.CenterPos = new FixedVector2( 50 * Stage.FixX, 250 * Stage.FixY ); 
        // PlayerPrefs.GetInt returns 0 for a missing key, so the button exists until a nonzero
        // value is stored under FirstPayBtn. The sprite above is created either way.
        if( PlayerPrefs.GetInt( "FirstPayBtn" ) == 0 ) {
            BtnFirstPay = ButtonFactory.CreateMainMenuButton( spriteFirstPay );
        }
        if( BtnFirstPay != null ) {
            CenterRelateButtons.Add ( BtnFirstPay );
        }
    }

    /// <summary>
    /// The setter only records the flag and sets Active on both groups. The slide itself happens
    /// later in Update through m_visibilityPhase.
    /// </summary>
    public bool Visible
    {
        get {
            return m_bVisible;
        }
        set {
            m_bVisible = value;
            RelatedButtons.Active = value;
            if( CenterRelateButtons != null )
                CenterRelateButtons.Active = value;
        }
    }

    /// <summary>
    /// Shrinks every state to scale 0 instead of removing the button, so it stays in
    /// CenterRelateButtons.
    /// </summary>
    public void HideFirstPay()
    {
        if(BtnFirstPay != null)
        {
            BtnFirstPay.SetScaleForAllStates(new FixedPoint(0)); 
        }
    }
    /// <summary>
    /// Handler shared by both groups, so a click in either group resets both.
    /// </summary>
    protected void OnClickAnyButton( object sender, EventArgs e )
    {
        RelatedButtons.Reset();
        if( CenterRelateButtons != null )
            CenterRelateButtons.Reset();
    }

    protected void UpdateButtonPositions()
    {
        // Hidden y is 90 units past ScreenHeight and visible y is 50 units short of it, both
        // scaled by FixNoStretch.
        FixedPoint fYHidden          = (FixedPoint) Stage.ScreenHeight
                                            +  (FixedPoint) 90 * Stage.FixNoStretch;
        FixedPoint fYVisible         = (FixedPoint) Stage.ScreenHeight
                                            -  (FixedPoint) 50 * Stage.FixNoStretch;

        // Eases the slide with 1 - InvValue^2.5. For example, InvValue 0 gives 1 (visible y),
        // InvValue 1 gives 0 (hidden y), and InvValue 0.5 gives 1 - 0.177 ≈ 0.823, so most of the
        // travel is done early.
        FixedPoint fHandedHide       = (FixedPoint) 1f
                                       - MathFixed.Pow( m_visibilityPhase.InvValue,
                                                        (FixedPoint) 2.5f );
        FixedPoint fY                = MathFixed.Lerp( fYHidden, 
                                                       fYVisible, 
                                                       fHandedHide );

        // Each RelatedButtons member keeps its entity's current x and gets the same y in all its
        // states, so the state animation never moves it vertically.
        foreach( Button btn in RelatedButtons.List )
        {
            FixedPoint fYtweaked = fY;
            // Change side is set 15 units lower in y than the row and multiplayer 5 units lower,
            // both scaled by FixNoStretch.
            if( btn == BtnChangeSide )
                fYtweaked -= (FixedPoint) 15f * Stage.FixNoStretch;

            if( btn == BtnMultiplayer )
                fYtweaked -= (FixedPoint) 5f * Stage.FixNoStretch;

            btn.SetPositionForAllStates( new FixedVector2( btn.Entity.CenterPos.x, 
                                                           fYtweaked ) );
        }
    }

    public void HideChaosLock()
    {
    }

    /// <summary>
    /// Call once per frame with that frame's elapsed time.
    /// </summary>
    public void Update( FixedPoint fDeltaTime )
    {
        if( Visible ) {
            m_visibilityPhase.Increment( fDeltaTime, Global.Consts.Campaign.Buttons.ShowDuration );
        } else {
            m_visibilityPhase.Decrement( fDeltaTime, Global.Consts.Campaign.Buttons.HideDuration );
        }

        // The phase is advanced above, before positions are computed, so this frame's slide uses
        // the new value.
        m_lockedEntitiesManager.Update();
        UpdateButtonPositions();
    }
}
