/*
 * Builds and coordinates a set of pop-up panels that two screens share: three linked shop panels,
 * gold and diamond purchase panels, powerup selection panels for campaign and multiplayer, a
 * password dialog and several message boxes. The constructor only caches the stage, game and
 * world, so SetupSharedPanels must run before any click handler or UpdateSharedPanels, because it
 * creates every panel and wires its buttons to the handlers here. Handlers open and close panels
 * through the PanelManager, change the player's gold and diamonds in the game's shared state, and
 * report spending, earning and clicks to analytics and platform wrappers. Starting a battle ends
 * in FadeToPlay, which raises the fade event for the owning screen to act on.
 */
using System;
using UnityEngine;

/// <summary>
/// Contains data about the panels rendered both on the Main Menu and during the Campaign Map view.
/// </summary>
public class SharedPanels
{
    #region Delegates and Events

    /// <summary>
    /// Static backing delegate, so it is shared by every SharedPanels instance: a handler added
    /// once receives raises from any instance, with that instance as sender.
    /// </summary>
    private static EventHandler m_OnOpenGoldStore;

    /// <summary>
    /// Explicit add/remove accessors forward to the backing field so the Raise methods can invoke
    /// the delegate directly.
    /// </summary>
    public static event EventHandler OnOpenGoldStore
    {
        add { m_OnOpenGoldStore += value; }
        remove { m_OnOpenGoldStore -= value; }
    }

    private static EventHandler m_OnOpenDiamondsStore;

    public static event EventHandler OnOpenDiamondsStore
    {
        add { m_OnOpenDiamondsStore += value; }
        remove { m_OnOpenDiamondsStore -= value; }
    }

    /// <summary>
    /// Instance-level backing delegate: only handlers added to this particular SharedPanels receive
    /// it.
    /// </summary>
    private EventHandler m_OnShowPanelEvent;

    public event EventHandler OnShowPanelEvent
    {
        add { m_OnShowPanelEvent += value; }
        remove { m_OnShowPanelEvent -= value; }
    }

    private EventHandler m_OnShowQuitMessageEvent;

    public event EventHandler OnShowQuitMessageEvent
    {
        add { m_OnShowQuitMessageEvent += value; }
        remove { m_OnShowQuitMessageEvent -= value; }
    }

    private EventHandler m_OnFadeEvent;

    public event EventHandler OnFadeEvent
    {
        add { m_OnFadeEvent += value; }
        remove { m_OnFadeEvent -= value; }
    }

    /// <summary>
    /// Each Raise method checks for null because a delegate with no subscribers is null, and it
    /// always passes null EventArgs, so handlers must not read e.
    /// </summary>
    public void RaiseOnOpenGoldStore()
    {
        if (m_OnOpenGoldStore != null)
        {
            m_OnOpenGoldStore(this, null);
        }
    }

    public void RaiseOnOpenDiamondsStore()
    {
        if (m_OnOpenDiamondsStore != null)
        {
            m_OnOpenDiamondsStore(this, null);
        }
    }

    /// <summary>
    /// Raised just before the shop or a purchase panel is shown by the upgrades and currency-plus
    /// handlers.
    /// </summary>
    public void RaiseOnShowPanelEvent()
    {
        if (m_OnShowPanelEvent != null)
        {
            m_OnShowPanelEvent(this, null);
        }
    }

    /// <summary>
    /// Raised by OnPanelCloseButtonClick when a close request arrives while no panel is current.
    /// </summary>
    public void RaiseOnShowQuitMessageEvent()
    {
        if (m_OnShowQuitMessageEvent != null)
        {
            m_OnShowQuitMessageEvent(this, null);
        }
    }

    /// <summary>
    /// Raised by FadeToPlay after the bought powerups have been reported to the server.
    /// </summary>
    public void RaiseOnFadeEvent()
    {
        if (m_OnFadeEvent != null)
        {
            m_OnFadeEvent(this, null);
        }
    }

    #endregion  // Delegates and Events



    #region Values

    public enum EDepth
    {
        MAX
    }

    #endregion // Values



    #region Members

    /// <summary>
    /// Default click sound given to most buttons in SetupSharedPanels, and played directly when a
    /// paid start is refused for lack of diamonds.
    /// </summary>
    protected AudioClip m_sndMenuClick;

    protected Stage m_stage;
    protected Game m_game;
    protected World m_world;

    protected PanelManager m_panelManager;

    #region Elements

    protected CurrencyBoxes m_currencyBoxes;
    protected ShopElements m_shopElements;
    protected CommonElements m_commonElements;
    protected SharedPanelsElements m_sharedPanelsElements;

    protected PowerupsPanelForCampaign m_powerupsPanelForCampaign;
    protected PowerupsPanelForMultiplayer m_powerupsPanelForMultiplayer;

    protected PurchasePanel m_goldPurchasePanel;
    protected PurchasePanel m_diamondsPurchasePanel;

    protected RewardMessageBox m_messageReward;

    #endregion // Elements

    #region Cached data

    /// <summary>
    /// Base draw depth; SetupSharedPanels offsets it per group: shops +0, currency boxes +4,
    /// powerup panels and password dialog +12, purchase panels +20, message boxes +24.
    /// </summary>
    protected int m_nDepth;
    /// <summary>
    /// While true, OnPanelCloseButtonClick returns at once; it is only changed through the
    /// QuittingGame property.
    /// </summary>
    protected bool m_bQuittingGame;

    protected MessageBox m_messageBoxOutOfDiamonds;
    protected MessageBox m_messageBoxOutOfGold;
    protected UnlockSpellMessageBox m_messageConfirmToUnlockSpell;

    /// <summary>
    /// Three shop panels; the left and right ones are locked to the center one and placed on either
    /// side of it.
    /// </summary>
    protected Shop m_shopPanelCenter;
    protected Shop m_shopPanelLeft;
    protected Shop m_shopPanelRight;

    #region Trippled offers related

        /// <summary>
        /// Starts at the construction time, so until GetTrippleOffers loads a stored expiry the
        /// offer already counts as expired: the strict "greater than now" test in setup is false
        /// and the "less than now" test in UpdateSharedPanels is true.
        /// </summary>
        protected DateTime m_timeTillTrippleOfferIsValid = DateTime.Now;

    #endregion // Trippled offers related

    #endregion // Cached data

    #endregion // Members

    #region Properties

    /// <summary>
    /// Created in the constructor from the game's main server communications and shared state; the
    /// setters are protected, so only this class or subclasses replace them.
    /// </summary>
    public GeographicalScoringData GeographicalScoringData { get; protected set; }
    public DeviceLocationDetector DeviceLocationDetector { get; protected set; }

    public CurrencyBoxes CurrencyBoxes { get { return m_currencyBoxes; } }

    public SharedPanelsElements SharedPanelsElements
    {
        get { return m_sharedPanelsElements; }
        set { m_sharedPanelsElements = value; }
    }

    public PowerupsPanelForCampaign PowerupsPanelForCampaign { get { return m_powerupsPanelForCampaign; } set { m_powerupsPanelForCampaign = value; } }
    public PowerupsPanelForMultiplayer PowerupsPanelForMultiplayer { get { return m_powerupsPanelForMultiplayer; } set { m_powerupsPanelForMultiplayer = value; } }

    /// <summary>
    /// Null until SetupSharedPanels creates it; UpdateSharedPanels calls its Update without a null
    /// check.
    /// </summary>
    public PasswordDialog PasswordDialog { get; private set; }

    public GlobalGamePanel GlobalGamePanel { get; private set; }

    public RewardMessageBox MessageReward { get { return m_messageReward; } set { m_messageReward = value; } }

    public Shop ShopPanelCenter { get { return m_shopPanelCenter; } }
    public Shop ShopPanelLeft { get { return m_shopPanelLeft; } }
    public Shop ShopPanelRight { get { return m_shopPanelRight; } }

    public bool QuittingGame { get { return m_bQuittingGame; } set { m_bQuittingGame = value; } }

    #endregion // Properties



    #region Constructors

    /// <summary>
    /// Needs a stage whose Game and Game.World are reachable. It creates no panels; everything else
    /// is built later by SetupSharedPanels.
    /// </summary>
    public SharedPanels(Stage stage, CommonElements commonElements, PanelManager panelManager, AudioClip sndMenuClick, int nDepth)
    {
        m_stage = stage;
        m_game = stage.Game;
        m_world = stage.Game.World;

        m_panelManager = panelManager;

        GeographicalScoringData = new GeographicalScoringData(m_game.MainServerCommunications);
        DeviceLocationDetector = new GeoNamesDeviceLocationDetector(m_game.SharedState);

        m_sndMenuClick = sndMenuClick;
        m_nDepth = nDepth;
    }

    #endregion // Constructors



    #region Methods

    #region Trippled offers related

        /// <summary>
        /// Gets the remaining time for the trippled offer availability.
        /// </summary>
        public void GetTrippleOffers()
        {
            // Zero means no expiry is stored, in which case the field keeps its current value;
            // otherwise the stored long is decoded with DateTime.FromBinary, which restores both
            // the ticks and the DateTime kind.
            if (m_game.SharedState.TrippleOfferValidUntil != 0)
            {
                m_timeTillTrippleOfferIsValid = DateTime.FromBinary(m_game.SharedState.TrippleOfferValidUntil);
            }
        }

    #endregion // Trippled offers related


    /// <summary>
    /// Gets the index of the shop item to try to highlight on-screen based on the stored settings.
    /// </summary>
    /// <returns>The center shop item index.</returns>
    public int GetCenterShopItemIndex()
    {
        // A new shop offer for the current side wins: its marketplace item's position in the
        // center shop is returned. Without one, the saved upgrades index is used, taken from the
        // Order value when the side is Order and from the Chaos value for any other side.
        ShopOffer shopOffer = m_game.SharedState.ShopOffers.FindFirstNewShopOffer(m_game.SharedState.Side);
        if (shopOffer != null)
        {
            // Reads m_shopPanelCenter, so this can only run once the center shop exists;
            // SetupSharedPanels calls it right after constructing that shop.
            return m_shopPanelCenter.ShopInput.GetIndexOfItem(shopOffer.MarketplaceItem);
        }
        return (m_game.SharedState.Side == ESide.Order)
            ? m_game.SharedState.OrderUpgradesItemIndex
            : m_game.SharedState.ChaosUpgradesItemIndex
        ;
    }

    /// <summary>
    /// Sets up the shared panels.
    /// </summary>
    /// <param name='commonElements'>
    /// Common elements.
    /// </param>
    public void SetupSharedPanels(CommonElements commonElements)
    {
        m_commonElements = commonElements;

        // Both element sets are loaded for the player's current side and need their textures set
        // up before any panel uses them.
        m_sharedPanelsElements = ElementsManager.GetElements<SharedPanelsElements>("SharedPanelsElements", m_game.SharedState.Side);
        ElementsManager.SetupTextures(m_sharedPanelsElements);

        m_shopElements = ElementsManager.GetElements<ShopElements>("ShopElements", m_game.SharedState.Side);
        ElementsManager.SetupTextures(m_shopElements);

        #region Trippled offers related

            // The expiry must be loaded before the comparison below and before the purchase panels
            // are built, since both the flag and the panels use it.
            GetTrippleOffers();

            // True only when the stored expiry lies strictly in the future, for example an expiry
            // ten minutes ahead; an expired or missing expiry gives false.
            bool bShowTrippledOffer = m_timeTillTrippleOfferIsValid > DateTime.Now;

        #endregion // Trippled offers related

        // Currency boxes get the offer flag once at creation; later expiry is handled by
        // UpdateSharedPanels calling DisableTrippleOffers.
        m_currencyBoxes = new CurrencyBoxes(m_stage, commonElements, m_sharedPanelsElements, bShowTrippledOffer, m_nDepth + 4);
        // The upgrades button toggles the shop, and the two plus buttons toggle the matching
        // purchase panel; all three use the menu click sound.
        m_currencyBoxes.BtnUpgrades.OnClickEvent += OnShowShopPanel;
        m_currencyBoxes.BtnUpgrades.ClickSound = m_sndMenuClick;
        m_currencyBoxes.BtnGoldPlus.OnClickEvent += OnPurchaseGoldCurrency;
        m_currencyBoxes.BtnGoldPlus.ClickSound = m_sndMenuClick;
        m_currencyBoxes.BtnDiamondPlus.OnClickEvent += OnPurchaseDiamondsCurrency;
        m_currencyBoxes.BtnDiamondPlus.ClickSound = m_sndMenuClick;

        #region Purchase panels related

        // Both purchase panels receive the same expiry time and share the generic close handler,
        // which closes whatever panel is current.
        m_goldPurchasePanel = new PurchasePanel(m_stage, m_currencyBoxes, m_commonElements, m_sharedPanelsElements, ECurrency.Gold, m_timeTillTrippleOfferIsValid, m_nDepth + 20);
        m_goldPurchasePanel.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
        m_goldPurchasePanel.RelatedButtons.DefaultClickSound = m_sndMenuClick;

        m_diamondsPurchasePanel = new PurchasePanel(m_stage, m_currencyBoxes, m_commonElements, m_sharedPanelsElements, ECurrency.Diamonds, m_timeTillTrippleOfferIsValid, m_nDepth + 20);
        m_diamondsPurchasePanel.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
        m_diamondsPurchasePanel.RelatedButtons.DefaultClickSound = m_sndMenuClick;
        #endregion

        #region Selecting for Campaing Map
        // The campaign panel offers three start buttons: normal is free, while better and best
        // cost diamonds, with the price checked in their handlers.
        m_powerupsPanelForCampaign = new PowerupsPanelForCampaign(m_stage, commonElements, m_sharedPanelsElements, m_nDepth + 12);
        m_powerupsPanelForCampaign.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
        m_powerupsPanelForCampaign.BtnNormalStart.OnClickEvent += OnNormalStartButtonClick;
        m_powerupsPanelForCampaign.BtnBetterStart.OnClickEvent += OnBetterStartButtonClick;
        m_powerupsPanelForCampaign.BtnBestStart.OnClickEvent += OnBestStartButtonClick;

        // The powerup button group raises its click with ButtonSelectedEventArgs; the handler
        // reads the pressed button's FloatValue as an index into the active panel's Powerups.
        m_powerupsPanelForCampaign.PowerupButtons.OnClickEvent += OnPowerupButtonClick;

        m_powerupsPanelForCampaign.RelatedButtons.DefaultClickSound = m_sndMenuClick;
        m_powerupsPanelForCampaign.PowerupButtons.DefaultClickSound = m_sndMenuClick;
        #endregion

        #region Selecting for Multiplayer
        // In the multiplayer panel the private start opens the password dialog, while the public
        // start begins a match straight away.
        m_powerupsPanelForMultiplayer = new PowerupsPanelForMultiplayer(m_stage, commonElements, m_sharedPanelsElements, m_nDepth + 12);

        m_powerupsPanelForMultiplayer.BtnClose.OnClickEvent += OnPanelCloseButtonClick;

        m_powerupsPanelForMultiplayer.BtnPrivateStart.ClickSound = m_sndMenuClick;
        m_powerupsPanelForMultiplayer.BtnPrivateStart.OnClickEvent += OnPrivateGameButtonClick;
        m_powerupsPanelForMultiplayer.BtnPublicStart.OnClickEvent += OnPVPNormalStartButtonClick;

        m_powerupsPanelForMultiplayer.PowerupButtons.OnClickEvent += OnMultiPowerupButtonClick;

        m_powerupsPanelForMultiplayer.RelatedButtons.DefaultClickSound = m_sndMenuClick;
        m_powerupsPanelForMultiplayer.PowerupButtons.DefaultClickSound = m_sndMenuClick;
        #endregion

        // Confirming the dialog only starts a game when the entered password is valid; otherwise
        // the dialog stays open.
        this.PasswordDialog = new PasswordDialog(m_stage, commonElements, m_nDepth + 12);
        this.PasswordDialog.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
        this.PasswordDialog.BtnConfirm.OnClickEvent += OnPrivateStartConfirmButtonClick;
        this.PasswordDialog.RelatedButtons.DefaultClickSound = m_sndMenuClick;

        // We need to put the shop panels in a certain order in order for all the sounds to
        // be heard in the AudioSource they're attached to.
        m_shopPanelCenter = new Shop(m_stage, commonElements, m_sharedPanelsElements, m_nDepth, m_shopElements, m_sndMenuClick);
        #region Highlight the corresponding item in the center Shop

        // One index drives all three shops: the center shop shows nIndex, the left nIndex - 1 and
        // the right nIndex + 1, so index 3 gives 2, 3 and 4.
        int nIndex = GetCenterShopItemIndex();
        m_shopPanelCenter.SelectedItem = m_shopPanelCenter.ShopInput.GetItemFromIndex(nIndex);
        #endregion
        m_shopPanelCenter.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
        m_shopPanelCenter.BtnClose.ClickSound = m_sndMenuClick;
        m_shopPanelCenter.OutOfGoldEvent += OnOutOfGoldEvent;
        m_shopPanelCenter.OutOfDiamondsEvent += OnOutOfDiamondsEvent;

        m_shopPanelLeft = new Shop(m_stage, commonElements, m_sharedPanelsElements, m_nDepth, m_shopElements, m_sndMenuClick);
        // The left shop sits one center-background width plus a 30-unit gap, scaled by Stage.FixX,
        // to the left; a 400-wide background with FixX 1 gives an offset of -430.
        m_shopPanelLeft.LockToMasterPanel(m_shopPanelCenter, new FixedVector2(-m_shopPanelCenter.SpritePanelBackground.Width - (30 * Stage.FixX), 0));
        #region Highlight the corresponding item in the left Shop

        m_shopPanelLeft.SelectedItem = m_shopPanelLeft.ShopInput.GetItemFromIndex(nIndex - 1);
        // The center shop's input keeps references to both neighbours; the right shop is wired the
        // same way below.
        m_shopPanelCenter.ShopInput.LeftShop = m_shopPanelLeft;

        m_shopPanelRight = new Shop(m_stage, commonElements, m_sharedPanelsElements, m_nDepth, m_shopElements, m_sndMenuClick);
        // Mirror of the left shop: the same 30-unit scaled gap, but a positive offset, for example
        // +430.
        m_shopPanelRight.LockToMasterPanel(m_shopPanelCenter, new FixedVector2(m_shopPanelCenter.SpritePanelBackground.Width + (30 * Stage.FixX), 0));
        m_shopPanelRight.SelectedItem = m_shopPanelRight.ShopInput.GetItemFromIndex(nIndex + 1);
        m_shopPanelCenter.ShopInput.RightShop = m_shopPanelRight;
        #endregion

        // Texture index 0 of m_texCurrency is used for the diamonds box and index 1 for the gold
        // box, with texts looked up by key. Confirming either box opens the purchase panel for
        // that currency.
        m_messageBoxOutOfDiamonds = new InsufficientResourcesMessageBox(
            m_stage, commonElements, commonElements.m_texCurrency[0],
            m_game.SharedState.Texts.GetText("NotEnoughDiamonds"), m_game.SharedState.Texts.GetText("WouldYouLikeToPurchaseMore"), m_game.SharedState.Texts.GetText("Sure"),
            m_nDepth + 24
        );
        m_messageBoxOutOfDiamonds.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
        m_messageBoxOutOfDiamonds.BtnConfirm.OnClickEvent += OnDesireToPurchaseDiamondsCurrency;
        m_messageBoxOutOfDiamonds.RelatedButtons.DefaultClickSound = m_sndMenuClick;
        m_messageBoxOutOfGold = new InsufficientResourcesMessageBox(
            m_stage, commonElements, commonElements.m_texCurrency[1],
            m_game.SharedState.Texts.GetText("NotEnoughGold"), m_game.SharedState.Texts.GetText("WouldYouLikeToPurchaseMore"), m_game.SharedState.Texts.GetText("Sure"),
            m_nDepth + 24
        );
        m_messageBoxOutOfGold.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
        m_messageBoxOutOfGold.BtnConfirm.OnClickEvent += OnDesireToPurchaseGoldCurrency;
        m_messageBoxOutOfGold.RelatedButtons.DefaultClickSound = m_sndMenuClick;

        // Its confirm button plays the upgrade sound instead of the menu click, and pressing it
        // runs OnPowerupUnlockButtonClick.
        m_messageConfirmToUnlockSpell = new UnlockSpellMessageBox(m_stage, commonElements, m_sharedPanelsElements, commonElements.m_texCurrency[0], m_nDepth + 24);
        m_messageConfirmToUnlockSpell.BtnClose.OnClickEvent += OnPanelCloseButtonClick;
        m_messageConfirmToUnlockSpell.BtnConfirm.OnClickEvent += OnPowerupUnlockButtonClick;
        m_messageConfirmToUnlockSpell.BtnConfirm.ClickSound = SharedPanelsElements.m_sndUpgrade;
        m_messageConfirmToUnlockSpell.RelatedButtons.DefaultClickSound = m_sndMenuClick;

        // Confirming the reward box credits the shown reward through OnRewardButtonClick.
        m_messageReward = new RewardMessageBox(m_stage, commonElements, SharedPanelsElements, m_nDepth + 24);
        m_messageReward.BtnConfirm.OnClickEvent += OnRewardButtonClick;
        m_messageReward.BtnConfirm.ClickSound = m_sharedPanelsElements.m_sndGoldReward;
    }



    /// <summary>
    /// Called when the reward button from the Reward Panel is clicked.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">E.</param>
    protected void OnRewardButtonClick(System.Object sender, EventArgs e)
    {
        // Diamonds credit PlayerDiamonds, and any other currency credits PlayerGold. Earnings are
        // reported to the wrapper only when the reason is not Purchase, with true marking diamonds
        // and false marking gold.
        if (m_messageReward.Currency == ECurrency.Diamonds)
        {
            m_game.SharedState.PlayerDiamonds.Inc(m_messageReward.Reward);

            #region Send the data regarding the currencies earned to the Third Party sources

            if (m_messageReward.RewardReason != IngameResourcesIncome.EReason.Purchase)
            {
                Wrappers.CallFn_onEarningGameCurrency(m_messageReward.Reward, true);
            }

            #endregion // Send the data regarding the currencies earned to the Third Party sources
        }
        else
        {
            m_game.SharedState.PlayerGold.Inc(m_messageReward.Reward);

            #region Send the data regarding the currencies earned to the Third Party sources

            if (m_messageReward.RewardReason != IngameResourcesIncome.EReason.Purchase)
            {
                Wrappers.CallFn_onEarningGameCurrency(m_messageReward.Reward, false);
            }

            #endregion // Send the data regarding the currencies earned to the Third Party sources
        }

        // Notifies the game only after the balance has changed, so the new amount is already in
        // place.
        m_game.OnIngameResourcesIncomeGiven();

        // When no hidden panels are left under the reward box, PushCurrentPanelByItself is used;
        // otherwise the box is closed so the panel underneath shows again.
        if (m_panelManager.GetHiddenPanelsCount() == 0)
        {
            m_panelManager.PushCurrentPanelByItself();
        }
        else
        {
            m_panelManager.CloseCurrentPanel();
        }
    }

    /// <summary>
    /// Raises the show shop panel event.
    /// </summary>
    /// <param name='sender'>
    /// Sender.
    /// </param>
    /// <param name='e'>
    /// E.
    /// </param>
    public void OnShowShopPanel(object sender, EventArgs e)
    {
        // Gate applied only when the "OpenPromptPanel" preference exists and equals 0: the static
        // CampaignMap.m_offOnShowPanel then works as a latch, letting the first call through and
        // setting it, so every later call returns until the flag is cleared elsewhere.
        if (PlayerPrefs.HasKey("OpenPromptPanel"))
        {
            if (PlayerPrefs.GetInt("OpenPromptPanel") == 0)
            {
                if (CampaignMap.m_offOnShowPanel == true) 
                {
                    return;
                }
                CampaignMap.m_offOnShowPanel = true;
            }
        }
        xmAnalytics.ClickUpgradeBtn ();
        // Works as a toggle. AnimateUpgradesButton is set false when the shop opens and back to
        // true when the close handler closes the shop, so either test means the shop is already
        // open and the click closes the current panel.
        if (m_panelManager.CurrentPanel == m_shopPanelCenter || !m_currencyBoxes.AnimateUpgradesButton)
        {
            OnPanelCloseButtonClick(sender, e);
        }
        else
        {
            // Before the shop appears, the first-time and offer hints are cleared and the center
            // shop's selected item is marked as shown, so a highlighted new offer is not
            // highlighted again.
            RaiseOnShowPanelEvent();

            m_stage.Game.SharedState.ShowClickOnShopFirstTime = false;
            m_stage.Game.SharedState.ShowClickOnShopOffer = false;
            m_stage.Game.SharedState.ShopOffers.MarkAsShown(m_shopPanelCenter.SelectedItem);
            m_currencyBoxes.AnimateUpgradesButton = false;

            m_panelManager.ShowPanel(m_shopPanelCenter);
        }
    }


    /// <summary>
    /// Raises the purchase gold currency event.
    /// </summary>
    /// <param name='sender'>
    /// Sender.
    /// </param>
    /// <param name='e'>
    /// E.
    /// </param>
    public void OnPurchaseGoldCurrency(object sender, EventArgs e)
    {
        // The static CampaignMap.m_lockOtherEvent blocks both currency-plus handlers and the close
        // handler while it is set.
        if (CampaignMap.m_lockOtherEvent == true) 
        {
            return;
        }
        xmAnalytics.ClickCoinsBtn ();
        // Same toggle as the shop: clicking while the gold panel is current closes it.
        if (m_panelManager.CurrentPanel == m_goldPurchasePanel)
        {
            OnPanelCloseButtonClick(sender, e);
        }
        else
        {
            RaiseOnShowPanelEvent();

            m_panelManager.ShowPanel(m_goldPurchasePanel);

            // With the iOS purchase style the store event is raised after the panel is shown;
            // OnDesireToPurchaseGoldCurrency raises it before showing.
            if (Define.g_purchaseStyle == Define.PURCHASE_STYLE.iOS_PURCHASE)
            {
                RaiseOnOpenGoldStore();
            }
        }
    }

    /// <summary>
    /// Raises the purchase gold crystals event.
    /// </summary>
    /// <param name='sender'>
    /// Sender.
    /// </param>
    /// <param name='e'>
    /// E.
    /// </param>
    public void OnPurchaseDiamondsCurrency(object sender, EventArgs e)
    {
        if (CampaignMap.m_lockOtherEvent == true)
        {
            return;
        }
        xmAnalytics.ClickCrystalBtn ();
        if (m_panelManager.CurrentPanel == m_diamondsPurchasePanel)
        {
            OnPanelCloseButtonClick(sender, e);
        }
        else
        {
            RaiseOnShowPanelEvent();

            m_panelManager.ShowPanel(m_diamondsPurchasePanel);

            if (Define.g_purchaseStyle == Define.PURCHASE_STYLE.iOS_PURCHASE)
            {
                RaiseOnOpenDiamondsStore();
            }
        }
    }

    /// <summary>
    /// Raises the show insight center event.
    /// </summary>
    /// <param name='sender'>
    /// Sender.
    /// </param>
    /// <param name='e'>
    /// E.
    /// </param>
    public void OnShowInsightCenter(object sender, EventArgs e)
    {
        // Without network reachability a localized "ErrorNoInternet" toast is shown and the
        // insight center is not opened.
        if (Wrappers.GetReachability() == NetworkReachability.NotReachable)
        {
            Wrappers.CallFn_onShowToast(m_game.SharedState.Texts.GetText("ErrorNoInternet"));

            return;
        }
        Wrappers.CallFn_onShowInsightCenter();
    }

    /// <summary>
    /// A paid start: if diamonds are below the Best price, a click plays and the out-of-diamonds
    /// box opens. Otherwise the price is deducted, reported to the wrapper, sent to the server as a
    /// negative Diamonds transaction, recorded as the Best start type, and the fade begins.
    /// </summary>
    protected void OnBestStartButtonClick(System.Object sender, EventArgs e)
    {
        m_game.SharedState.UsePrivatePassword = false;

        #region Lets the campaign start with its enabled powerups/powerups configuration
        // The analytics call comes before the price check, so it is sent even when the start is
        // refused.
        xmAnalytics.at_StartCampaign (m_game.SharedState.Side == ESide.Chaos ? "chaos" : "order", "best");
        if (m_game.SharedState.PlayerDiamonds.Get() < Global.Consts.Battle.StartBonuses.Best.PriceDiamonds)
        {
            m_game.SoundPlayer.PlayOneShot(m_sndMenuClick);

            OnOutOfDiamondsEvent(sender, e);
        }
        else
        {
            m_game.SharedState.PlayerDiamonds.Dec(Global.Consts.Battle.StartBonuses.Best.PriceDiamonds);
            Wrappers.CallFn_onSpendingGameCurrency(Global.Consts.Battle.StartBonuses.Best.PriceDiamonds, false);
            m_stage.Game.MainServerCommunications.SendIngameTransactionMessage("Powerups","Start","Best","-",-(int)Global.Consts.Battle.StartBonuses.Best.PriceDiamonds,"Diamonds");
            m_game.SharedState.BattleStartType = EBattleStartType.Best;
            FadeToPlay();
        }
        #endregion
    }

    /// <summary>
    /// Same flow as the best start, using the Better price and start type; with 30 diamonds and a
    /// price of 20, 10 remain and the game fades to play.
    /// </summary>
    protected void OnBetterStartButtonClick(System.Object sender, EventArgs e)
    {
        xmAnalytics.at_StartCampaign (m_game.SharedState.Side == ESide.Chaos ? "chaos" : "order", "better");
        m_game.SharedState.UsePrivatePassword = false;

        #region Lets the campaign start with its enabled powerups/powerups configuration

        if (m_game.SharedState.PlayerDiamonds.Get() < Global.Consts.Battle.StartBonuses.Better.PriceDiamonds)
        {
            m_game.SoundPlayer.PlayOneShot(m_sndMenuClick);

            OnOutOfDiamondsEvent(sender, e);
        }
        else
        {
            m_game.SharedState.PlayerDiamonds.Dec(Global.Consts.Battle.StartBonuses.Better.PriceDiamonds);
            Wrappers.CallFn_onSpendingGameCurrency(Global.Consts.Battle.StartBonuses.Better.PriceDiamonds, false);
            m_stage.Game.MainServerCommunications.SendIngameTransactionMessage("Powerups","Start","Better","-",-(int)Global.Consts.Battle.StartBonuses.Better.PriceDiamonds,"Diamonds");
            m_game.SharedState.BattleStartType = EBattleStartType.Better;
            FadeToPlay();
        }

        #endregion
    }

    /// <summary>
    /// Only opens the password dialog; the game starts later from OnPrivateStartConfirmButtonClick.
    /// </summary>
    private void OnPrivateGameButtonClick(System.Object sender, EventArgs e)
    {
        xmAnalytics.ClickPVPBtn ();

        m_panelManager.ShowPanel(this.PasswordDialog);
    }

    /// <summary>
    /// Free start: no currency check or deduction, only the Normal start type and the fade.
    /// </summary>
    public void OnNormalStartButtonClick(System.Object sender, EventArgs e)
    {
        xmAnalytics.at_StartCampaign (m_game.SharedState.Side == ESide.Chaos ? "chaos" : "order", "normal");
        m_game.SharedState.UsePrivatePassword = false;

        #region Lets the campaign start with its enabled powerups/powerups configuration
        m_game.SharedState.BattleStartType = EBattleStartType.Normal;
        FadeToPlay();
        #endregion
    }

    /// <summary>
    /// Public multiplayer start: a Normal start type with m_eTry set for automatic matching, and no
    /// password.
    /// </summary>
    public void OnPVPNormalStartButtonClick(System.Object sender, EventArgs e)
    {
        xmAnalytics.at_PVP_AUTO ();
        m_game.SharedState.UsePrivatePassword = false;

        #region Lets the campaign start with its enabled powerups/powerups configuration
        m_game.SharedState.BattleStartType = EBattleStartType.Normal;
        m_game.SharedState.m_eTry = ETryMultiplayer.ETryMultiplayer;
        FadeToPlay();
        #endregion
    }

    private void OnGlobalStartButtonClick(System.Object sender, EventArgs e)
    {
    }

    /// <summary>
    /// m_eTry is set to Friends before the password check, so it keeps that value even when the
    /// password is rejected and no game starts.
    /// </summary>
    private void OnPrivateStartConfirmButtonClick(System.Object sender, EventArgs e)
    {
        Debug.Log("OnPrivateStartConfirmButtonClick");
        m_game.SharedState.m_eTry = ETryMultiplayer.Friends;

        if (this.PasswordDialog.IsPasswordValid())
        {
            m_game.SharedState.UsePrivatePassword = true;
            m_game.SharedState.BattleStartType = EBattleStartType.Normal;

            MainServerCommunications.ActionServerInfo actionServerInfo = m_game.MainServerCommunications.GetActionServerInfo();
            Debug.Log("serverInfo is : " + actionServerInfo);
            // If a cached action server info exists and its compatible password differs from the
            // entered one (string.Equals also handles nulls), the cached info is reset before
            // fading so it is not reused for this password.
            if (actionServerInfo != null && !string.Equals(actionServerInfo.CompatiblePassword, m_game.SharedState.PrivatePassword))
            {
                m_game.MainServerCommunications.ForceResetActionServerInfo();
            }

            FadeToPlay();
        }
    }

    /// <summary>
    /// With fewer than 5 diamonds the out-of-diamonds box opens; with 5 or more nothing else
    /// happens here.
    /// </summary>
    private void OnGlobalGamePlayButtonClick(System.Object sender, EventArgs e)
    {
        if (m_game.SharedState.PlayerDiamonds.Get() < 5)
        {
            OnOutOfDiamondsEvent(sender, e);
        }
    }

    /// <summary>
    /// A Multiplayer game type selects the multiplayer panel, and any other type selects the
    /// campaign panel. The powerup handlers use this choice instead of whichever panel sent the
    /// click.
    /// </summary>
    public PowerupsPanel GetActivePowerupsPanel()
    {
        PowerupsPanel panel = (
            m_game.SharedState.GameType == EGameType.Multiplayer ? 
            (PowerupsPanel)m_powerupsPanelForMultiplayer : 
            m_powerupsPanelForCampaign
        );
        return panel;
    }

    /// <summary>
    /// Reports to the server, as a negative gold transaction, each powerup that is both Selected
    /// and Sold. Sold is only set for powerups with a gold cost, so free selections are not
    /// reported. It then raises the fade and turns off insight center pushes.
    /// </summary>
    public void FadeToPlay()
    {
        PowerupsPanel panel = GetActivePowerupsPanel();

        foreach (Powerup powerup in panel.Powerups) {
            Debug.Log ("powerup.Selected is : " + powerup.Selected + " powerup.Sold is : " + powerup.Sold);
            if (powerup.Selected && powerup.Sold)
                m_game.MainServerCommunications.SendIngameTransactionMessage("Powerups","Bought","Spell",powerup.GetName(),-(int)powerup.CostGold,"Gold");
        }
        RaiseOnFadeEvent();

        Wrappers.CallFn_onInsightCenterPushesEnabled(false);
    }

    /// <summary>
    /// Both out-of-currency handlers only show their message box; any purchase happens when that
    /// box's confirm button is pressed.
    /// </summary>
    protected void OnOutOfGoldEvent(System.Object sender, EventArgs e)
    {
        m_panelManager.ShowPanel(m_messageBoxOutOfGold);
    }

    public void OnOutOfDiamondsEvent(System.Object sender, EventArgs e)
    {
        m_panelManager.ShowPanel(m_messageBoxOutOfDiamonds);
    }

    /// <summary>
    /// Toggles a powerup when it needs no stars, and otherwise opens the unlock confirmation. The
    /// cast to int truncates FloatValue. Deselecting refunds the gold, lowers GoldSpentOnPowerups
    /// and clears Sold; selecting needs enough gold, deducts it and sets Sold. For example, cost 50
    /// with 120 gold leaves 70 on select and 120 again on deselect. The selected-spells entry is
    /// added or removed whatever the cost.
    /// </summary>
    protected void OnPowerupButtonClick(System.Object sender, EventArgs e)
    {
        var selectedButtonEventArgs = (RelatedButtons.ButtonSelectedEventArgs)e;
        Button selectedButton = selectedButtonEventArgs.GetSelectedButton();

        PowerupsPanel panel = GetActivePowerupsPanel();

        Powerup powerup = panel.Powerups[(int)selectedButton.FloatValue];
        if (powerup.StarsRequired == 0)
        {
            if (powerup.Selected)
            {
                powerup.Selected = false;

                if (powerup.CostGold > 0)
                {
                    Debug.Log (powerup.GetName ());
                    xmAnalytics.at_SelectSkillOnStart (powerup.GetName ());
                    m_game.SharedState.PlayerGold.Inc(powerup.CostGold);

                    #region Send the data regarding the currencies earned to the Third Party sources

                    Wrappers.CallFn_onEarningGameCurrency(powerup.CostGold, false);

                    #endregion // Send the data regarding the currencies earned to the Third Party sources

                    m_game.SharedState.GoldSpentOnPowerups -= powerup.CostGold;

                    powerup.Sold = false;
                }
                m_game.SharedState.SelectedSpellsWithCostsInGold.Remove (powerup.EMarketItem);

            }
            else if (m_game.SharedState.PlayerGold.Get() < powerup.CostGold)
            {
                OnOutOfGoldEvent(sender, e);
            }
            else
            {
                powerup.Selected = true;

                if (powerup.CostGold > 0)
                {
                    m_game.SharedState.PlayerGold.Dec(powerup.CostGold);

                    #region Send the data regarding the currencies earned to the Third Party sources

                    Wrappers.CallFn_onSpendingGameCurrency(powerup.CostGold, false);

                    #endregion // Send the data regarding the currencies earned to the Third Party sources

                    m_game.SharedState.GoldSpentOnPowerups += powerup.CostGold;

                    powerup.Sold = true;
                }
                m_game.SharedState.SelectedSpellsWithCostsInGold.Add (powerup.EMarketItem, powerup.CostGold);
            }

            // Start button availability is refreshed after each toggle because the gold balance
            // and selection may have changed.
            panel.UpdateStartButtonsAvailability();
        }
        else
        {
            OnAttemptToUnlockSpell(powerup);
        }
    }

    /// <summary>
    /// Same selection, refund and purchase flow as OnPowerupButtonClick, wired to the multiplayer
    /// panel's buttons and using the PVP analytics call.
    /// </summary>
    protected void OnMultiPowerupButtonClick(System.Object sender, EventArgs e)
    {
        var selectedButtonEventArgs = (RelatedButtons.ButtonSelectedEventArgs)e;
        Button selectedButton = selectedButtonEventArgs.GetSelectedButton();

        PowerupsPanel panel = GetActivePowerupsPanel();

        Powerup powerup = panel.Powerups[(int)selectedButton.FloatValue];
        if (powerup.StarsRequired == 0)
        {
            if (powerup.Selected)
            {
                powerup.Selected = false;

                if (powerup.CostGold > 0)
                {
                    Debug.Log (powerup.GetName ());
                    xmAnalytics.at_SelectSkillOnPVPStart (powerup.GetName ());
                    m_game.SharedState.PlayerGold.Inc(powerup.CostGold);

                    #region Send the data regarding the currencies earned to the Third Party sources

                    Wrappers.CallFn_onEarningGameCurrency(powerup.CostGold, false);

                    #endregion // Send the data regarding the currencies earned to the Third Party sources

                    m_game.SharedState.GoldSpentOnPowerups -= powerup.CostGold;

                    powerup.Sold = false;
                }
                m_game.SharedState.SelectedSpellsWithCostsInGold.Remove (powerup.EMarketItem);

            }
            else if (m_game.SharedState.PlayerGold.Get() < powerup.CostGold)
            {
                OnOutOfGoldEvent(sender, e);
            }
            else
            {
                powerup.Selected = true;

                if (powerup.CostGold > 0)
                {
                    m_game.SharedState.PlayerGold.Dec(powerup.CostGold);

                    #region Send the data regarding the currencies earned to the Third Party sources

                    Wrappers.CallFn_onSpendingGameCurrency(powerup.CostGold, false);

                    #endregion // Send the data regarding the currencies earned to the Third Party sources

                    m_game.SharedState.GoldSpentOnPowerups += powerup.CostGold;

                    powerup.Sold = true;
                }
                m_game.SharedState.SelectedSpellsWithCostsInGold.Add (powerup.EMarketItem, powerup.CostGold);
            }

            panel.UpdateStartButtonsAvailability();
        }
        else
        {
            OnAttemptToUnlockSpell(powerup);
        }
    }

    /// <summary>
    /// The confirmation box is loaded with this powerup before it is shown, so its confirm handler
    /// reads the matching button index.
    /// </summary>
    protected void OnAttemptToUnlockSpell(Powerup powerup)
    {
        m_messageConfirmToUnlockSpell.SetupSpell(powerup);
        m_panelManager.ShowPanel(m_messageConfirmToUnlockSpell);
    }

    /// <summary>
    /// With the iOS purchase style the store event is raised before the purchase panel opens; both
    /// currency variants follow this order.
    /// </summary>
    protected void OnDesireToPurchaseGoldCurrency(System.Object sender, EventArgs e)
    {
        if (Define.g_purchaseStyle == Define.PURCHASE_STYLE.iOS_PURCHASE)
        {
            RaiseOnOpenGoldStore();
        }
        m_panelManager.ShowPanel(m_goldPurchasePanel);
    }

    protected void OnDesireToPurchaseDiamondsCurrency(System.Object sender, EventArgs e)
    {
        if (Define.g_purchaseStyle == Define.PURCHASE_STYLE.iOS_PURCHASE)
        {
            RaiseOnOpenDiamondsStore();
        }
        m_panelManager.ShowPanel(m_diamondsPurchasePanel);
    }

    /// <summary>
    /// The index comes from the rounded FloatValue, not truncation. With enough diamonds the cost
    /// is deducted, reported and sent as a negative Diamonds transaction; then the powerup is
    /// unlocked, selected, added to the selected spells with its diamond cost, and its spell data
    /// is made available before the confirmation closes. With too few diamonds the out-of-diamonds
    /// box opens with a null sender and args.
    /// </summary>
    protected void OnPowerupUnlockButtonClick(System.Object sender, EventArgs e)
    {
        var selectedButtonEventArgs = e as RelatedButtons.ButtonSelectedEventArgs;
        Button selectedButton = selectedButtonEventArgs.GetSelectedButton();

        int index = MathFixed.RoundToInt(selectedButton.FloatValue);

        PowerupsPanel panel = GetActivePowerupsPanel();

        Powerup powerup = panel.Powerups[index];
        xmAnalytics.at_GameAbusoluteUnlock (powerup.GetName ());
        if (m_game.SharedState.PlayerDiamonds.Get() >= powerup.CostDiamonds)
        {
            m_game.SharedState.PlayerDiamonds.Dec(powerup.CostDiamonds);

            #region Send the data regarding the currencies earned to the Third Party sources

            Wrappers.CallFn_onSpendingGameCurrency(powerup.CostDiamonds, false);

            #endregion // Send the data regarding the currencies earned to the Third Party sources

            m_game.MainServerCommunications.SendIngameTransactionMessage("Powerups","Unlock","Spell",powerup.GetName(),-(int)powerup.CostDiamonds,"Diamonds");

            powerup.Unlock();
            powerup.Selected = true;

            m_game.SharedState.SelectedSpellsWithCostsInGold.Add(powerup.EMarketItem, powerup.CostDiamonds);

            SpellItemData spell = m_game.SharedState.ItemManager.GetItemData(panel.Powerups[index].EMarketItem) as SpellItemData;
            spell.Available = true;
            // 初始化可以使用 不用展示动画
            spell.LastUseDateTime = DateTime.Now - new TimeSpan(7, 0, 0, 0); 
            // one  week is appliable!

            m_panelManager.CloseCurrentPanel();
        }
        else
        {
            OnOutOfDiamondsEvent(this, null);
        }
    }

    /// <summary>
    /// Raises the panel close button click event.
    /// </summary>
    /// <param name='sender'>
    /// Sender.
    /// </param>
    /// <param name='e'>
    /// E.
    /// </param>
    public void OnPanelCloseButtonClick(object sender, EventArgs e)
    {
        // Returns early while the static lock is set or the game is quitting. With no current
        // panel the request becomes a quit prompt, for example a back press on the bare screen.
        if (CampaignMap.m_lockOtherEvent == true) 
        {
            return;
        }
        if (m_bQuittingGame)
        {
            return;
        }

        if (m_panelManager.CurrentPanel == null)
        {
            RaiseOnShowQuitMessageEvent();
        }
        else
        {
            // Closing the shop sets the upgrades-button flag back, which lets the next upgrades
            // click reopen it, and sends a progress update to the server.
            if (m_panelManager.CurrentPanel == m_shopPanelCenter)
            {
                m_currencyBoxes.AnimateUpgradesButton = true;

                m_game.MainServerCommunications.SendProgressUpdate();
            }

            PowerupsPanel panel = GetActivePowerupsPanel();
            // Only the active powerups panel is checked; closing it returns the sold spells and
            // refreshes the timers before the panel closes.
            if (m_panelManager.CurrentPanel == panel)
            {
                panel.ReturnAllSoldSpells();
                panel.UpdatePowerupTimers();
            }

            m_panelManager.CloseCurrentPanel();
        }
    }

    /// <summary>
    /// Updates the shared panels each time the world is updated.
    /// </summary>
    /// <param name='fDeltaTime'>
    /// Delta time for the update.
    /// </param>
    public void UpdateSharedPanels(FixedPoint fDeltaTime)
    {
        #region Trippled offers related

            // Once the expiry has passed, offers are disabled only while neither purchase panel is
            // current, so an open panel does not change in front of the player; this check runs
            // again on every update until it succeeds.
            if (m_timeTillTrippleOfferIsValid < DateTime.Now)
            {
                if (m_panelManager.CurrentPanel != m_diamondsPurchasePanel && m_panelManager.CurrentPanel != m_goldPurchasePanel)
                {
                    m_goldPurchasePanel.DisableTrippleOffers();
                    m_diamondsPurchasePanel.DisableTrippleOffers();
                    m_currencyBoxes.DisableTrippleOffers();
                }
            }

        #endregion // Trippled offers related

        // Every panel is updated on each call whether or not it is shown, so all of them must
        // exist, which means SetupSharedPanels has to run first.
        m_powerupsPanelForCampaign.Update(fDeltaTime);
        m_powerupsPanelForMultiplayer.Update(fDeltaTime);

        PasswordDialog.Update(fDeltaTime);

        m_goldPurchasePanel.Update(fDeltaTime);
        m_diamondsPurchasePanel.Update(fDeltaTime);

        m_shopPanelCenter.Update(fDeltaTime);
        m_shopPanelLeft.Update(fDeltaTime);
        m_shopPanelRight.Update(fDeltaTime);

        m_currencyBoxes.Update(fDeltaTime);

        m_messageBoxOutOfDiamonds.Update(fDeltaTime);
        m_messageBoxOutOfGold.Update(fDeltaTime);

        m_messageConfirmToUnlockSpell.Update(fDeltaTime);
        m_messageReward.Update(fDeltaTime);
    }

    #endregion // Methods
}
