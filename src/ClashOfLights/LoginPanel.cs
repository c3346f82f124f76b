/*
 * Builds a panel that offers Facebook and Twitter login, with a picture, three benefit lines with
 * icons, a note, and currency rewards shown under each login button. The constructor creates every
 * sprite and text in the world. It widens the background when the second benefit line is too long,
 * then calls UpdateConnectionButtons so the buttons match the connection flags. Callers set
 * ConnectedToFacebook and ConnectedToTwitter, then call UpdateConnectionButtons and
 * UpdateClosingTimerTrigger. Every Update lays out all elements from the panel centre and, once
 * the closing trigger is on, counts time until it raises the close button's click.
 */
using System;
using static Global;
using UnityEngine;

namespace ClashOfLights
{
    /// <summary>
    /// Pannello login utenze sociali.
    /// </summary>
    public class LoginPanel : Panel
    {
        #region Attributes

        protected Game m_game;
        protected World m_world;
		/// <summary>
		/// Groups the two connect buttons; its Update is driven by the stage's UpdateEvent, and its
		/// Active flag follows the panel's Visible setter.
		/// </summary>
		protected RelatedButtons m_loginButtons;
        protected LoginPanelElements m_loginElements;

        protected AngelFont m_fontSmall;
        protected Button m_btnConnectFacebook;
        protected Button m_btnConnectTwitter;

        protected SpriteWithText m_spriteFConnected;
		protected SpriteWithText m_spriteTConnected;

		protected Sprite2D m_spriteGirl;

        protected Sprite2D m_spriteDiamond;
        protected Sprite2D m_spriteShield;
        protected Sprite2D m_spriteSmile;

        protected Text m_textBenefits;
        protected Text m_textBenefit1;
        protected Text m_textBenefit2;
        protected Text m_textBenefit3;
		protected Text m_textNote;

        protected BenefitsInfo m_facebookBonus1;
        protected BenefitsInfo m_facebookBonus2;
        protected BenefitsInfo m_twitterBonus1;
        protected BenefitsInfo m_twitterBonus2;
		
		/// <summary>
		/// The connection flags are read only by UpdateConnectionButtons and
		/// UpdateClosingTimerTrigger, so setting them through the properties has no visible effect
		/// until those methods are called.
		/// </summary>
		protected bool m_bConnectedToTwitter;
		protected bool m_bConnectedToFacebook;

        protected Button m_btnClickedMissionsPanelButton;
        /// <summary>
        /// Turned on by UpdateClosingTimerTrigger only when both networks are connected, and
        /// cleared in Update once the panel closes itself.
        /// </summary>
        protected bool m_bStartClosingTimer;
        /// <summary>
        /// Static, so it is shared by every LoginPanel; each constructor overwrites it with its
        /// side's value (-27 or -30 times Stage.FixY).
        /// </summary>
        protected static FixedPoint m_fBonusCurrenciesOffsetY;
        /// <summary>
        /// Elapsed time, in the same units as fDeltaTime, counted while m_bStartClosingTimer is on;
        /// reset to zero after the automatic close.
        /// </summary>
        protected FixedPoint m_fClosePanelTimer = (FixedPoint)0;
        /// <summary>
        /// Zero unless the background was widened; then it is minus half the extra width, e.g. 650
        /// widened to 700 gives (650 - 700) / 2 = -25, shifting the left column left with the
        /// widened panel.
        /// </summary>
        protected FixedPoint m_fStretchOffsetX = (FixedPoint)0;

        /// <summary>
        /// Static offsets of the two connect buttons from the panel centre, shared by all instances
        /// and rewritten by UpdateConnectionButtons: y is 135 when not connected and 110 when
        /// connected, x stays at -100 and 100.
        /// </summary>
        protected static FixedVector2 m_vFacebookBtnOffset = new FixedVector2((FixedPoint)(-100) * Stage.FixNoStretch, (FixedPoint)135 * Stage.FixNoStretch);
        protected static FixedVector2 m_vTwitterBtnOffset = new FixedVector2((FixedPoint)100 * Stage.FixNoStretch, (FixedPoint)135 * Stage.FixNoStretch);

        #endregion

        /// <summary>
        /// The base panel is 650 by 280 times Stage.FixNoStretch, titled with the BecomeALegend
        /// text and using the shared X texture for its close button. Children are created at depth
        /// nDepth + 2 (art and texts) or nDepth + 3 (buttons and Connected badges).
        /// </summary>
        public LoginPanel(Stage stage, CommonElements commonElements, LoginPanelElements loginElements, int nDepth)
            : base(stage, commonElements, Stage.FixNoStretch * (FixedPoint)650, Stage.FixNoStretch * (FixedPoint)280, stage.Game.SharedState.Texts.GetText("BecomeALegend"), commonElements.m_texBtnX, nDepth)
        {
            // Riferimenti.
            m_game = stage.Game;
            m_world = m_game.World;
			
			m_loginElements = loginElements;
			ESide side = m_game.SharedState.Side;

			// RelatedButtons
			m_loginButtons = new RelatedButtons(m_game.Stylus, m_game.SoundPlayer);
			// Any click in the group resets the whole group through ResetRelatedButtons.
			m_loginButtons.OnClickEvent += ResetRelatedButtons;
			stage.UpdateEvent += m_loginButtons.Update;

            // Font.
            m_fontSmall = commonElements.FontSmall;

            // Facebook button.
            SpriteWithText swtConnectFacebook = new SpriteWithText(m_world, new FastTexture[] {loginElements.m_texLoginFacebook}, commonElements.FontMain);
            swtConnectFacebook.TextValue = m_game.SharedState.Texts.GetText("Login");
			swtConnectFacebook.TextScaleMult = (FixedPoint)0.6f;
            swtConnectFacebook.TextOffset = new FixedVector2((FixedPoint)10 * Stage.FixNoStretch, (FixedPoint)0);
            swtConnectFacebook.Depth = nDepth + 3;

            m_btnConnectFacebook = ButtonFactory.CreateMainMenuButton(swtConnectFacebook);
			m_loginButtons.Add(m_btnConnectFacebook);

            // Twitter button.
            SpriteWithText swtConnectTwitter = new SpriteWithText(m_world, new FastTexture[] {loginElements.m_texLoginTwitter}, commonElements.FontMain);
            swtConnectTwitter.TextValue = m_game.SharedState.Texts.GetText("Login");
			swtConnectTwitter.TextScaleMult = (FixedPoint)0.6f;
            swtConnectTwitter.TextOffset = new FixedVector2((FixedPoint)13 * Stage.FixNoStretch, (FixedPoint)0);
            swtConnectTwitter.Depth = nDepth + 3;

            m_btnConnectTwitter = ButtonFactory.CreateMainMenuButton(swtConnectTwitter);
			m_loginButtons.Add(m_btnConnectTwitter);

            // Facebook connection text.
            m_spriteFConnected = new SpriteWithText(m_world, new FastTexture[] { loginElements.m_texConnectedFacebook }, commonElements.FontSmall);
            m_spriteFConnected.TextValue = m_game.SharedState.Texts.GetText("Connected");
			m_spriteFConnected.TextScaleMult = (FixedPoint)0.6f;
            m_spriteFConnected.TextOffset = new FixedVector2((FixedPoint)13 * Stage.FixNoStretch, (FixedPoint)3 * Stage.FixNoStretch);
            m_spriteFConnected.Colour = Consts.UI.FontColour.FacebookColour;
            m_spriteFConnected.Depth = nDepth + 3;
            // The Connected badges start fully transparent; UpdateConnectionButtons at the end of
            // the constructor sets their real alpha.
            m_spriteFConnected.Alpha = (FixedPoint)0;

            // Twitter connection text.
            m_spriteTConnected = new SpriteWithText(m_world, new FastTexture[] { loginElements.m_texConnectedTwitter }, commonElements.FontSmall);
            m_spriteTConnected.TextValue = m_game.SharedState.Texts.GetText("Connected");
			m_spriteTConnected.TextScaleMult = (FixedPoint)0.6f;
            m_spriteTConnected.TextOffset = new FixedVector2((FixedPoint)13 * Stage.FixNoStretch, (FixedPoint)3 * Stage.FixNoStretch);
            m_spriteTConnected.Colour = Consts.UI.FontColour.TwitterColour;
            m_spriteTConnected.Depth = nDepth + 3;
            m_spriteTConnected.Alpha = (FixedPoint)0;
			
			// Girl pic.
			m_spriteGirl = m_world.Sprites.Create();
			m_spriteGirl.Texture = loginElements.m_texPic;
			m_spriteGirl.ResizeToTextureFixNoStretch();
			m_spriteGirl.Depth = nDepth + 2;


            // Testo benefici.
            m_textBenefits = m_world.Texts.Create();
            m_textBenefits.Font = commonElements.FontSmall;
            m_textBenefits.Value = stage.Game.SharedState.Texts.GetText("Benefits");
            m_textBenefits.ResizeToFitTextFixNoStretch();
            m_textBenefits.Depth = nDepth + 2;
            m_textBenefits.Scale = (FixedPoint)0.85f;
            // Texts use OrderMoney for the Order side and ChaosMenuInfoTextColour for any other
            // side.
            m_textBenefits.Colour = (side == ESide.Order) ? Consts.UI.FontColour.OrderMoney : Consts.UI.FontColour.ChaosMenuInfoTextColour;

			// Diamante.
            m_spriteDiamond = m_world.Sprites.Create();
            m_spriteDiamond.Texture = loginElements.m_texDiamond;
			m_spriteDiamond.ResizeToTextureFixNoStretch();
			m_spriteDiamond.Depth = nDepth + 2;

            // Testo Extra Crystals
            m_textBenefit1 = m_world.Texts.Create();
            m_textBenefit1.Font = commonElements.FontSmall;
            m_textBenefit1.Value = stage.Game.SharedState.Texts.GetText("Bonuses");
            m_textBenefit1.ResizeToFitTextFixNoStretch();
            m_textBenefit1.Depth = nDepth + 2;
            m_textBenefit1.Scale = (FixedPoint)0.75f;
            m_textBenefit1.Colour = (side == ESide.Order) ? Consts.UI.FontColour.OrderMoney : Consts.UI.FontColour.ChaosMenuInfoTextColour;

			// Scudo.
            m_spriteShield = m_world.Sprites.Create();
            m_spriteShield.Texture = loginElements.m_texShield;
			m_spriteShield.ResizeToTextureFixNoStretch();
			m_spriteShield.Depth = nDepth + 2;

            // Testo Extra Magic Barrier
            m_textBenefit2 = m_world.Texts.Create();
            m_textBenefit2.Font = commonElements.FontSmall;
            m_textBenefit2.Value = stage.Game.SharedState.Texts.GetText("AutosaveProgress");
            m_textBenefit2.ResizeToFitTextFixNoStretch();
            m_textBenefit2.Depth = nDepth + 2;
            m_textBenefit2.Scale = (FixedPoint)0.75f;
            m_textBenefit2.Colour = (side == ESide.Order) ? Consts.UI.FontColour.OrderMoney : Consts.UI.FontColour.ChaosMenuInfoTextColour;

			// Enlarge panel in case text2 is too long
			if ((FixedPoint)250 * Stage.FixX + m_textBenefit2.Width * m_textBenefit2.Scale > SpritePanelBackground.Width) 
			{
                // Temporarily holds the old width so the half-difference can be computed after
                // resizing.
                m_fStretchOffsetX = SpritePanelBackground.Width;
                SpritePanelBackground.Width =  m_textBenefit2.Width * m_textBenefit2.Scale + (FixedPoint)275*Stage.FixX;
                m_fStretchOffsetX = (m_fStretchOffsetX - SpritePanelBackground.Width) / (FixedPoint)2;
			}
			
			// Smile.
            m_spriteSmile = m_world.Sprites.Create();
            m_spriteSmile.Texture = loginElements.m_texSmile;
			m_spriteSmile.ResizeToTextureFixNoStretch();
			m_spriteSmile.Depth = nDepth + 2;

            // Testo Bonus con amici
            m_textBenefit3 = m_world.Texts.Create();
            m_textBenefit3.Font = commonElements.FontSmall;
            m_textBenefit3.Value = stage.Game.SharedState.Texts.GetText("SupportOfYourFriends");
            m_textBenefit3.ResizeToFitTextFixNoStretch();
            m_textBenefit3.Depth = nDepth + 2;
            m_textBenefit3.Scale = (FixedPoint)0.75f;
            m_textBenefit3.Colour = (side == ESide.Order) ? Consts.UI.FontColour.OrderMoney : Consts.UI.FontColour.ChaosMenuInfoTextColour;

			// Note: we never post in your account on twitter/facebook
			m_textNote = m_world.Texts.Create();
            m_textNote.Font = commonElements.FontSmall;
            m_textNote.Value = stage.Game.SharedState.Texts.GetText("NoteWeNeverPost");
            m_textNote.ResizeToFitTextFixNoStretch();
            m_textNote.Depth = nDepth + 2;
            m_textNote.Scale = (FixedPoint)0.63f;
            m_textNote.Colour = (side == ESide.Order) ? Consts.UI.FontColour.OrderMoney : Consts.UI.FontColour.ChaosMenuInfoTextColour;
			
			// BONUS INFO
			// Facebook
			int iFacebookDiamonds = Consts.SocialBonuses.FacebookLoginDiamonds;
            int iFacebookGold = Consts.SocialBonuses.FacebookLoginGold;
			int iTwitterDiamonds = Consts.SocialBonuses.TwitterLoginDiamonds;
            int iTwitterGold = Consts.SocialBonuses.TwitterLoginGold;

            // For the Order side the reward amounts use OrderMenuInfoTextColour, which differs
            // from the OrderMoney colour of the benefit texts.
            UnityEngine.Color colourC = (side == ESide.Order) ? Consts.UI.FontColour.OrderMenuInfoTextColour : Consts.UI.FontColour.ChaosMenuInfoTextColour;

            // Each network gets two reward entries: the first uses m_texCurrency[0] with the
            // diamond amount, the second m_texCurrency[1] with the gold amount.
            m_facebookBonus1 = new BenefitsInfo(m_world, commonElements.m_texCurrency[0], commonElements.FontSmall, 
                 colourC, iFacebookDiamonds, nDepth + 2);
            m_facebookBonus2 = new BenefitsInfo(m_world, commonElements.m_texCurrency[1], commonElements.FontSmall, 
                 colourC, iFacebookGold, nDepth + 2);

            m_twitterBonus1 = new BenefitsInfo(m_world, commonElements.m_texCurrency[0], commonElements.FontSmall,
                colourC, iTwitterDiamonds, nDepth + 2);
            m_twitterBonus2 = new BenefitsInfo(m_world, commonElements.m_texCurrency[1], commonElements.FontSmall,
                 colourC, iTwitterGold, nDepth + 2);
            
			m_facebookBonus1.SpriteIcon.Scale = Consts.SocialBonuses.IconsScale;
            m_facebookBonus2.SpriteIcon.Scale = Consts.SocialBonuses.IconsScale;
            m_twitterBonus1.SpriteIcon.Scale = Consts.SocialBonuses.IconsScale;
            m_twitterBonus2.SpriteIcon.Scale = Consts.SocialBonuses.IconsScale;
			
			// Posizioni
            HiddenPanelPos = new FixedVector2((FixedPoint)(Stage.ScreenWidth * 1.5f), (FixedPoint)260 * Stage.FixY);
            VisiblePanelPos = new FixedVector2((FixedPoint)(Stage.ScreenWidth / 2), (FixedPoint)260 * Stage.FixY);
                
            m_fBonusCurrenciesOffsetY = (side == ESide.Order) ? (FixedPoint)(-27) * Stage.FixY : (FixedPoint)(-30) * Stage.FixY;
            // Needed so the button alpha, badge alpha, reward visibility and static offsets match
            // the flags, which are false at construction, before the first Update.
            UpdateConnectionButtons();
        }

        #region Public Properties

        public World World
        {
            get { return m_world; }
        }

		public RelatedButtons LoginButtons
		{
			get { return m_loginButtons; }
		}

        public override bool Visible
        {
            get { return base.Visible; }
            set
            {
                base.Visible = value;
                // Mirrors panel visibility into the button group's Active flag, so showing or
                // hiding the panel also switches the login buttons.
                m_loginButtons.Active = base.Visible;
            }
        }

        public AngelFont FontSmall
        {
            get { return m_fontSmall; }
        }

        public Button BtnConnectFacebook
        {
            get { return m_btnConnectFacebook; }
        }

        public Button BtnConnectTwitter
        {
            get { return m_btnConnectTwitter; }
        }

        public bool ConnectedToTwitter
        {
            get { return m_bConnectedToTwitter; }
            set { m_bConnectedToTwitter = value; }
        }

        public bool ConnectedToFacebook
        {
            get { return m_bConnectedToFacebook; }
            set { m_bConnectedToFacebook = value; }
        }
        public Button ClickedMissionsPanelButton
        {
            get { return m_btnClickedMissionsPanelButton; }
            set { m_btnClickedMissionsPanelButton = value; }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Reset dei pulsanti RelatedButtons.
        /// </summary>
        protected void ResetRelatedButtons(object sender, EventArgs e)
        {
            m_loginButtons.Reset();
        }



        #endregion

        #region Public (or protected) Methods

        /// <summary>
        /// Chiama pressoché manualmente le funzioni per aggiornare i pulsanti.
        /// </summary>
        public void UpdateConnectionButtons()
        {
            // Rewards are shown only for a network that is not connected now and whose login
            // reward SharedState has not yet marked as given. Either condition failing hides both
            // reward entries for that network.
            bool bIsToBeRewarded1 = (!m_bConnectedToFacebook && !m_game.SharedState.FacebookLoginRewarded);
            bool bIsToBeRewarded2 = (!m_bConnectedToTwitter && !m_game.SharedState.TwitterLoginRewarded);

            // FACEBOOK
            m_btnConnectFacebook.SetAlphaForAllStates(m_bConnectedToFacebook ? (FixedPoint)0 : (FixedPoint)1);
            // Connected: the button fades to alpha 0 and goes inactive while the badge shows at
            // alpha 1. Not connected: the reverse. The badge takes the button's slot because
            // Update centres it on the button.
            m_spriteFConnected.Alpha = m_bConnectedToFacebook ? (FixedPoint)1 : (FixedPoint)0;
            m_btnConnectFacebook.Active = !m_bConnectedToFacebook;
            m_facebookBonus1.Visible = bIsToBeRewarded1;
            m_facebookBonus2.Visible = bIsToBeRewarded1;

            // TWITTER
            m_btnConnectTwitter.SetAlphaForAllStates(m_bConnectedToTwitter ? (FixedPoint)0 : (FixedPoint)1);
            m_spriteTConnected.Alpha = m_bConnectedToTwitter ? (FixedPoint)1 : (FixedPoint)0;
            m_twitterBonus1.Visible = bIsToBeRewarded2;
            m_twitterBonus2.Visible = bIsToBeRewarded2;
            m_btnConnectTwitter.Active = !m_bConnectedToTwitter;
			
			// Posizioni
            m_vFacebookBtnOffset = m_bConnectedToFacebook ? new FixedVector2((FixedPoint)(-100) * Stage.FixNoStretch, (FixedPoint)110 * Stage.FixNoStretch) : new FixedVector2((FixedPoint)(-100) * Stage.FixNoStretch, (FixedPoint)135 * Stage.FixNoStretch);
            m_vTwitterBtnOffset =  m_bConnectedToTwitter ? new FixedVector2((FixedPoint)100 * Stage.FixNoStretch, (FixedPoint)110 * Stage.FixNoStretch) : new FixedVector2((FixedPoint)100 * Stage.FixNoStretch, (FixedPoint)135 * Stage.FixNoStretch);
        }

        /// <summary>
        /// Any call with either network disconnected turns the trigger off, but m_fClosePanelTimer
        /// is not reset, so time already counted carries over if the trigger turns on again.
        /// </summary>
        public void UpdateClosingTimerTrigger()
        {
            // The panel will be closed in LoginPanelCloseTime time, if the trigger to timer start is on
            m_bStartClosingTimer = m_bConnectedToFacebook && m_bConnectedToTwitter;

        }
        /// <summary>
        /// Aggiorna lo stato del pannello.
        /// </summary>
        /// <param name="fDeltaTime">Tempo trascorso dall'ultimo aggiornamento.</param>
        public override void Update(FixedPoint fDeltaTime)
        {
            // Runs first, so every child below is placed from the CenterPos left by the base
            // update.
            base.Update(fDeltaTime);

            // Girl picture
            m_spriteGirl.CenterPos = CenterPos + new FixedVector2((FixedPoint)(-185) * Stage.FixNoStretch + m_fStretchOffsetX, (FixedPoint)(-30) * Stage.FixNoStretch);

			// Benefici.
            m_textBenefits.CenterPos = CenterPos + new FixedVector2((FixedPoint)(-100) * Stage.FixNoStretch + m_textBenefits.Width * m_textBenefits.Scale / (FixedPoint)2 + m_fStretchOffsetX,
                                                                    (FixedPoint)(-90) * Stage.FixNoStretch);

            // Extracrystals
			m_spriteDiamond.CenterPos = CenterPos + new FixedVector2((FixedPoint)(-90) * Stage.FixNoStretch + m_fStretchOffsetX, (FixedPoint)(-60) * Stage.FixNoStretch);
            // The text's centre is 20 units right of the icon centre plus half its scaled width,
            // so its left edge stays fixed and texts of any length left-align. For example, width
            // 200 at scale 0.75 gives a centre at +95.
            m_textBenefit1.CenterPos = m_spriteDiamond.CenterPos + new FixedVector2((FixedPoint)20 * Stage.FixNoStretch + m_textBenefit1.Width * m_textBenefit1.Scale / (FixedPoint)2,
                                                                                   (FixedPoint)3 * Stage.FixNoStretch);
			
			// Magic Barrier
			m_spriteShield.CenterPos = CenterPos + new FixedVector2((FixedPoint)(-90) * Stage.FixNoStretch + m_fStretchOffsetX, (FixedPoint)(-20) * Stage.FixNoStretch);
            m_textBenefit2.CenterPos = m_spriteShield.CenterPos + new FixedVector2((FixedPoint)20 * Stage.FixNoStretch + m_textBenefit2.Width * m_textBenefit2.Scale / (FixedPoint)2,
                                                                                   (FixedPoint)3 * Stage.FixNoStretch);

            // Bonus friends
			m_spriteSmile.CenterPos = CenterPos + new FixedVector2((FixedPoint)(-90) * Stage.FixNoStretch + m_fStretchOffsetX, (FixedPoint)20 * Stage.FixNoStretch);
			m_textBenefit3.CenterPos = m_spriteSmile.CenterPos + new FixedVector2((FixedPoint)20 * Stage.FixNoStretch + m_textBenefit3.Width * m_textBenefit3.Scale / (FixedPoint)2,
				                                                                   (FixedPoint)3 * Stage.FixNoStretch);
			
			// Note
			m_textNote.CenterPos = CenterPos + new FixedVector2((FixedPoint)0 * Stage.FixNoStretch, (FixedPoint)70 * Stage.FixNoStretch);
			
			
			// Pulsanti Connect.
            m_btnConnectFacebook.Entity.CenterPos = CenterPos + m_vFacebookBtnOffset;
            // The badge shares the button's centre, so it appears exactly where the faded-out
            // button was.
            m_spriteFConnected.CenterPos = m_btnConnectFacebook.Entity.CenterPos;
			
            m_btnConnectTwitter.Entity.CenterPos = CenterPos + m_vTwitterBtnOffset;
            m_spriteTConnected.CenterPos = m_btnConnectTwitter.Entity.CenterPos;
			
			// Bonus info
			m_facebookBonus1.CenterPos = m_btnConnectFacebook.Entity.CenterPos + new FixedVector2((FixedPoint)(-45) * Stage.FixNoStretch, m_fBonusCurrenciesOffsetY);
            // The two reward entries sit 45 units left and right of the button centre, at the
            // side-dependent vertical offset in m_fBonusCurrenciesOffsetY.
            m_facebookBonus2.CenterPos = m_btnConnectFacebook.Entity.CenterPos + new FixedVector2((FixedPoint)45 * Stage.FixNoStretch, m_fBonusCurrenciesOffsetY);

            m_twitterBonus1.CenterPos = m_btnConnectTwitter.Entity.CenterPos + new FixedVector2((FixedPoint)(-45) * Stage.FixNoStretch, m_fBonusCurrenciesOffsetY);
            m_twitterBonus2.CenterPos = m_btnConnectTwitter.Entity.CenterPos + new FixedVector2((FixedPoint)45 * Stage.FixNoStretch, m_fBonusCurrenciesOffsetY);
			
			// Update close timer
			if (m_bStartClosingTimer)
			{
				// Time accumulates only while the trigger is on; the close check below runs on
				// every frame regardless.
				m_fClosePanelTimer += fDeltaTime;
			}
			
			// Close panel
			if (m_fClosePanelTimer >= Consts.SocialBonuses.LoginPanelCloseTime)
			{
                // Closing goes through the close button's click event, the same path as pressing
                // X. Clearing the trigger and timer afterwards makes it fire once instead of on
                // every following frame.
                BtnClose.RaiseOnClickEvent();
                m_bStartClosingTimer = false;
				m_fClosePanelTimer = (FixedPoint)0;
			}
        }

        #endregion

    }
}
