/*
 * Builds a store panel that sells gold or diamonds. For the chosen currency the constructor
 * creates one PurchaseButton per configured option and registers each buy button in the panel's
 * RelatedButtons group. A click maps the button's index to a billing code and passes it to the
 * Android activity's Pay method. Each Update places the badges and moves every PurchaseButton to a
 * grid slot from GetButtonPosition. The nested PurchaseButton splits store price strings into a
 * number and a currency symbol, using a static symbol-to-code cache that is loaded once from a
 * text asset and grown through Android wrapper lookups. The order of m_btnPurchases must match the
 * option arrays, because clicks and resets index the list by the number stored in each button's
 * FloatValue.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using Object = UnityEngine.Object;

[System.Reflection.Obfuscation(ApplyToMembers = false)]
public class PurchasePanel : Panel
{

    //--------
    protected ECurrency m_eCurrency;
    /// <summary>
    /// When true, amounts show as plain numbers beside a tripled offer figure, and Update lays out
    /// the timer and limited-offer texts; DisableTrippleOffers clears it and hides those graphics.
    /// </summary>
    protected bool m_bTrippleOffer;
    /// <summary>
    /// Offer deadline; Update subtracts DateTime.Now from it on every frame, so the timer receives
    /// a negative span once the deadline has passed.
    /// </summary>
    protected DateTime m_timeTillTrippleOfferIsValid;

    protected World m_world;
    protected Game m_game;

    protected AngelFont m_font;

    //------------------------------
    // Graphics

    protected Sprite2D m_spriteBestValue;
    protected Sprite2D m_spriteMostPopular;

    protected Text m_textLimitedTimeOffer;

    //------------------------------
    // Buttons

    protected List<PurchaseButton> m_btnPurchases;

    /// <summary>
    /// Base draw depth; child sprites and texts use offsets of +3 to +5 from it, so badges draw
    /// over buttons, which draw over the panel.
    /// </summary>
    protected int m_nDepth;

    /// <summary>
    /// Can be null; the Visible setter checks it before toggling button animation.
    /// </summary>
    protected CurrencyBoxes m_currencyBoxes;

    protected Sprite2D m_spriteSpecialOfferTimer;
    /// <summary>
    /// Readonly, so it can only be assigned inside the constructor's special-offer block; it stays
    /// null when that block does not run.
    /// </summary>
    private readonly Text m_textSpecialOfferTimer;
    private readonly TimerTextUpdater m_textSpecialOfferTimerUpdater;

    //------------------------------

    protected Phase m_priceUpdatePhase = new Phase();

    //------------------------------

    public PurchasePanel(
        Stage stage,
        CurrencyBoxes currencyBoxes,
        CommonElements commonElements,
        SharedPanelsElements sharedPanelElements,
        ECurrency eCurrency,
        DateTime timeTillTrippleOfferIsValid,
        int nDepth)
        : base(stage, commonElements, 550 * Stage.FixNoStretch, 370 * Stage.FixNoStretch, " ", commonElements.m_texBtnX, nDepth)
    {
        // The title is looked up by key in the shared text table, one key per currency.
        Title = eCurrency == ECurrency.Gold ? stage.Game.SharedState.Texts.GetText("BuyGold") : stage.Game.SharedState.Texts.GetText("BuyDiamonds");
        Fragile = true;

        m_timeTillTrippleOfferIsValid = timeTillTrippleOfferIsValid;
        m_bTrippleOffer = false;
        m_eCurrency = eCurrency;

        m_world = stage.Game.World;
        m_game = stage.Game;

        m_currencyBoxes = currencyBoxes;

        // Fonts

        m_font = commonElements.FontMain;

        //------------------------------
        // Graphics

        m_nDepth = nDepth;

        // The handler is subscribed before the buy buttons join the group, so a click on any of
        // them reaches OnCurrencyPurchaseButtonClick.
        RelatedButtons.OnClickEvent += OnCurrencyPurchaseButtonClick;

        m_btnPurchases = new List<PurchaseButton>();

        string[] aLastPrices = m_game.SharedState.LastPrices.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

        bool bCNYTexts = false;

        if (m_eCurrency == ECurrency.Gold)
        {
            // The option array drives the loop, and the price arrays are read with the same i.
            // Gold and diamonds share the price arrays, so each price array must be at least as
            // long as both option arrays.
            for (int i = 0; i < Global.Consts.Campaign.PurchasePanel.GoldOptions.Length; ++i)
            {
                int nCurrencyCount = Global.Consts.Campaign.PurchasePanel.GoldOptions[i];
                FixedPoint priceUSD = Global.Consts.Campaign.PurchasePanel.PricesUSD[i];
                FixedPoint priceCHN = Global.Consts.Campaign.PurchasePanel.PricesCHN[i];
                FixedPoint priceHKD = Global.Consts.Campaign.PurchasePanel.PricesHKD[i];
                // Outside the offer the label comes from a preformatted text table, and a '+' in
                // it makes PurchaseButton show its free badge.
                string strAmmount = m_bTrippleOffer ? nCurrencyCount.ToString() :
                              Global.Consts.Campaign.PurchasePanel.GoldTexts[i];

                if (bCNYTexts)
                {
                    nCurrencyCount *= 2;
                    strAmmount = m_bTrippleOffer ? nCurrencyCount.ToString() :
                                 Global.Consts.Campaign.PurchasePanel.GoldSpecialTexts[i];
                }

                // The offer text is three times the count, e.g. 500 becomes "1500"; it is empty
                // when there is no offer.
                string strOffer = m_bTrippleOffer ? (nCurrencyCount * 3).ToString() : string.Empty;
                // The yuan sign is prefixed to the price formatted with "#", giving a string that
                // PurchaseButton.GetPrice splits back into the number and the symbol.
                string strLastPrice = "¥" + priceCHN.ToString("#");

                PurchaseButton btnPurchase = new PurchaseButton(
                        this,
                        m_game.SharedState.Side,
                        m_world,
                        commonElements,
                        sharedPanelElements,
                        ECurrency.Gold,
                        i,
                        strAmmount,
                        strOffer,
                        nCurrencyCount,
                        strLastPrice,
                        priceUSD,
                        priceHKD,
                        m_bTrippleOffer,
                        nDepth);

                // The list position equals the option index i, which the button also stores as its
                // FloatValue; the click handler and DisableTrippleOffers rely on the two matching.
                m_btnPurchases.Add(btnPurchase);

                // Joining the group makes this button's clicks raise the group's OnClickEvent with
                // it as the selected button.
                RelatedButtons.Add(btnPurchase.BtnBuy);
            }
        }
        else
        {
            for (int i = 0; i < Global.Consts.Campaign.PurchasePanel.DiamondOptions.Length; ++i)
            {
                int nCurrencyCount = Global.Consts.Campaign.PurchasePanel.DiamondOptions[i];
                FixedPoint priceUSD = Global.Consts.Campaign.PurchasePanel.PricesUSD[i];
                FixedPoint priceCHN = Global.Consts.Campaign.PurchasePanel.PricesCHN[i];
                FixedPoint priceHKD = Global.Consts.Campaign.PurchasePanel.PricesHKD[i];
                string strAmmount = m_bTrippleOffer ? nCurrencyCount.ToString() :
                              Global.Consts.Campaign.PurchasePanel.DiamondTexts[i];
                if (bCNYTexts)
                {
                    nCurrencyCount *= 2;
                    strAmmount = m_bTrippleOffer ? nCurrencyCount.ToString() :
                                 Global.Consts.Campaign.PurchasePanel.DiamondSpecialTexts[i];
                }

                string strOffer = m_bTrippleOffer ? (nCurrencyCount * 3).ToString() : string.Empty;
                string strLastPrice = "¥" + priceCHN.ToString("#");

                PurchaseButton btnPurchase = new PurchaseButton(
                        this,
                        m_game.SharedState.Side,
                        m_world,
                        commonElements,
                        sharedPanelElements,
                        ECurrency.Diamonds,
                        i,
                        strAmmount,
                        strOffer,
                        nCurrencyCount,
                        strLastPrice,
                        priceUSD,
                        priceHKD,
                        m_bTrippleOffer,
                        nDepth);

                m_btnPurchases.Add(btnPurchase);

                RelatedButtons.Add(btnPurchase.BtnBuy);
            }
        }
        if (m_bTrippleOffer)
        {
            m_spriteSpecialOfferTimer = m_world.Sprites.Create();
            m_spriteSpecialOfferTimer.Texture = sharedPanelElements.m_texSpecialOfferTimerBox;
            m_spriteSpecialOfferTimer.ResizeToTextureFix();
            m_spriteSpecialOfferTimer.Width *= 0.4f;
            m_spriteSpecialOfferTimer.Height *= 0.6f;
            m_spriteSpecialOfferTimer.Depth = nDepth + 3;

            m_textSpecialOfferTimer = m_world.Texts.Create();
            m_textSpecialOfferTimer.Font = m_font;

            m_textSpecialOfferTimer.Colour = stage.Game.SharedState.Side == ESide.Order ?
                        Global.Consts.UI.FontColour.OrderPanelTitleTextColour :
                        Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;

            m_textSpecialOfferTimer.Value = string.Empty;
            m_textSpecialOfferTimer.ResizeToFitTextFixNoStretch();
            m_textSpecialOfferTimer.Depth = nDepth + 4;

            m_textSpecialOfferTimer.Scale = 0.75f;

            m_textSpecialOfferTimerUpdater = new TimerTextUpdater(m_textSpecialOfferTimer, TimerTextUpdater.TimeFormat.DaysMinutesHours);

            m_textLimitedTimeOffer = m_world.Texts.Create();

            m_textLimitedTimeOffer.Font = commonElements.FontSmall;

            m_textLimitedTimeOffer.Colour = Global.Consts.UI.FontColour.LimitedTimeOffer;
            m_textLimitedTimeOffer.Value = stage.Game.SharedState.Texts.GetText("LimitedOffer") + " !!!";
            m_textLimitedTimeOffer.ResizeToFitTextFixNoStretch();
            m_textLimitedTimeOffer.Depth = nDepth + 3;

            m_textLimitedTimeOffer.Scale = 1;
        }

        // The best-value and most-popular badges are created for both currencies; Update aligns
        // them with button rows on every frame.
        m_spriteBestValue = m_world.Sprites.Create();
        m_spriteBestValue.Texture = sharedPanelElements.m_texPurchasePanelPics[1];
        m_spriteBestValue.ResizeToTextureFixNoStretch();
        m_spriteBestValue.Depth = nDepth + 5;

        m_spriteMostPopular = m_world.Sprites.Create();
        m_spriteMostPopular.Texture = sharedPanelElements.m_texPurchasePanelPics[2];
        m_spriteMostPopular.ResizeToTextureFixNoStretch();
        m_spriteMostPopular.Depth = nDepth + 5;

        // The panel slides between these two positions: centred horizontally, shown at 285 scaled
        // units and parked at -800 when hidden.
        VisiblePanelPos = new FixedVector2(Stage.ScreenWidth / 2, 285 * Stage.FixY);
        HiddenPanelPos = new FixedVector2(Stage.ScreenWidth / 2, -800 * Stage.FixY);

        // One layout pass with zero elapsed time places every button and badge before the first
        // frame is drawn.
        Update(0);
    }

    public List<PurchaseButton> BtnPurchases
    {
        get
        {
            return m_btnPurchases;
        }
        set
        {
            m_btnPurchases = value;
        }
    }

    /// <summary>
    /// Showing the panel stops the currency boxes from animating their buttons, and hiding it
    /// restarts them. The flag is read back from base.Visible, so any change the base setter makes
    /// to the value is respected.
    /// </summary>
    public override bool Visible
    {
        get
        {
            return base.Visible;
        }
        set
        {
            base.Visible = value;

            if (m_currencyBoxes != null)
            {
                m_currencyBoxes.AnimatedButtons = !base.Visible;
            }
        }
    }

    /// <summary>
    /// Lays buttons out on a two-by-two grid around the panel centre. Even indices 0 and 2 get an x
    /// offset of 150, and 1 and 3 get -120. Integer division picks the row: 0 and 1 get y 140, and
    /// every index from 2 upward gets -30. For example, index 3 gives (-120, -30) times
    /// FixNoStretch, and index 4 falls through to x 0 on the lower row.
    /// </summary>
    protected FixedVector2 GetButtonPosition(int nButton)
    {
        FixedPoint offsetX = 0;

        if (nButton == 0 || nButton == 2)
        {
            offsetX = 150;
        }
        else if (nButton == 1 || nButton == 3)
        {
            offsetX = -120;
        }

        FixedPoint offsetY = (nButton / 2 == 0) ? 140 : -30;

        FixedVector2 vPos = CenterPos + new FixedVector2(offsetX * Stage.FixNoStretch, offsetY * Stage.FixNoStretch);

        return vPos;
    }

    /// <summary>
    /// Single-column layout. x is 185 for English and 195 otherwise, and y steps from -125 by 45
    /// per button during the offer or by 50 otherwise; index 2 without the offer gives y -25.
    /// </summary>
    protected FixedVector2 GetButtonPositionOld(int nButton)
    {
        FixedPoint offsetX = 0;

        offsetX = Global.Helper.GetCurrentGameLocale() == RegionLanguage.ENGLISH ? 185 : 195;

        FixedPoint offsetY = m_bTrippleOffer ? -125 + 45 * nButton : -125 + 50 * nButton;

        FixedVector2 vPos = CenterPos + new FixedVector2(offsetX * Stage.FixNoStretch, offsetY * Stage.FixNoStretch);

        return vPos;
    }

    /// <summary>
    /// Turns the tripled offer off in place without recreating anything. Each button gets its base
    /// amount text and an empty offer string, the offer graphics are hidden, and the layout runs
    /// again. It returns at once when no offer is active, so repeated calls are harmless.
    /// </summary>
    public void DisableTrippleOffers()
    {
        if (!m_bTrippleOffer)
        {
            return;
        }
        else if (m_eCurrency == ECurrency.Gold)
        {
            for (int i = 0; i < Global.Consts.Campaign.PurchasePanel.GoldOptions.Length; ++i)
            {
                int nCurrencyCount = Global.Consts.Campaign.PurchasePanel.GoldOptions[i];
                string strAmmount = Global.Consts.Campaign.PurchasePanel.GoldTexts[i];
                string strOffer = string.Empty;

                // Indexing by i assumes the list was built in option order by the constructor.
                m_btnPurchases[i].Resetup(m_eCurrency, i, strAmmount, strOffer, nCurrencyCount, false);
            }
        }
        else
        {
            for (int i = 0; i < Global.Consts.Campaign.PurchasePanel.DiamondOptions.Length; ++i)
            {
                int nCurrencyCount = Global.Consts.Campaign.PurchasePanel.DiamondOptions[i];
                string strAmmount = Global.Consts.Campaign.PurchasePanel.DiamondTexts[i];
                string strOffer = string.Empty;

                m_btnPurchases[i].Resetup(m_eCurrency, i, strAmmount, strOffer, nCurrencyCount, false);
            }
        }

        if (m_bTrippleOffer)
        {
            // These are only made transparent, not destroyed; they exist only when the offer was
            // set up, which the surrounding check guarantees.
            m_spriteSpecialOfferTimer.Alpha = 0;
            m_textSpecialOfferTimer.Alpha = 0;
            m_textLimitedTimeOffer.Alpha = 0;
        }

        // Cleared after the graphics are hidden, because the check just above still needs the old
        // value.
        m_bTrippleOffer = false;

        VisiblePanelPos = new FixedVector2(Stage.ScreenWidth / 2, 285 * Stage.FixY);
        HiddenPanelPos = new FixedVector2(Stage.ScreenWidth / 2, -800 * Stage.FixY);

        Update(0);
    }

    // OnCurrencyPurchaseButtonClick
    // Function called when a purchase button is clicked
    // -----------------------------------------------------
    protected void OnCurrencyPurchaseButtonClick(object sender, EventArgs e)
    {
        // The group raises ButtonSelectedEventArgs; any other EventArgs type would make this cast
        // throw.
        RelatedButtons.ButtonSelectedEventArgs args = (RelatedButtons.ButtonSelectedEventArgs)e;

        Button pButton = args.GetSelectedButton();

        // The constructor stored the button's list index in FloatValue, so truncating it recovers
        // the row.
        int nButton = (int)pButton.FloatValue;

        // Guards against a selected button that is not the buy button of that row.
        if (pButton == BtnPurchases[nButton].BtnBuy)
        {
            int nCurrencyAmmount = BtnPurchases[nButton].IngameCurrencyAmmount;

            if (m_eCurrency == ECurrency.Gold)
            {
                // The codes run in reverse of the button index: button 0 sends the highest code of
                // the table and button 3 the lowest. An index outside 0 to 3 sends nothing.
                switch (nButton)
                {
                    case 3:
                        DoBilling("002");
                        break;
                    case 2:
                        DoBilling("003");
                        break;
                    case 1:
                        DoBilling("004");
                        break;
                    case 0:
                        DoBilling("005");
                        break;
                }
            }
            else if (m_eCurrency == ECurrency.Diamonds)
            {
                switch (nButton)
                {
                    case 3:
                        DoBilling("006");
                        break;
                    case 2:
                        DoBilling("007");
                        break;
                    case 1:
                        DoBilling("008");
                        break;
                    case 0:
                        DoBilling("009");
                        break;
                }
            }
        }
    }



    // OnPurchaseSucceed
    // Function called when the purchase succeeded
    // -----------------------------------------------------
    protected void OnPurchaseSucceed(string dealSeq)
    {
    }




    protected void SendGoogleCheckoutRequest(ECurrency eCurrency, bool bTrippleOffer, int nButton, FixedPoint fCostUSD, int nCurrencyCountNoBonus)
    {
        int nCurrencyCount = bTrippleOffer ? nCurrencyCountNoBonus * 3 : nCurrencyCountNoBonus;

        if (Wrappers.GetReachability() != UnityEngine.NetworkReachability.NotReachable)
        {
        }
    }

    public override void Update(FixedPoint fDeltaTime)
    {
        // The base update runs first so the panel's CenterPos and background are current before
        // the children are placed relative to them.
        base.Update(fDeltaTime);

        // The best-value badge takes its y from the top row (button 0). The most-popular badge
        // uses GetButtonPosition(4), whose y of -30 matches the lower row. Both sit at a fixed
        // distance from the background centre, corrected by half their own width so their left
        // edges line up.
        m_spriteBestValue.CenterPos = new FixedVector2(SpritePanelBackground.CenterPos.x + (m_spriteBestValue.Width / 2) - 294 * Stage.FixNoStretch, GetButtonPosition(0).y);
        m_spriteMostPopular.CenterPos = new FixedVector2(SpritePanelBackground.CenterPos.x + (m_spriteMostPopular.Width / 2) - 295 * Stage.FixNoStretch, GetButtonPosition(4).y);

        string strPrices = string.Empty;
        bool bLocalePriceValid = true;

        for (int i = 0; i < Global.Consts.Campaign.PurchasePanel.GoldOptions.Length; ++i)
        {
            // Each button lays out all its own sprites and texts around the grid point it
            // receives.
            FixedVector2 vPos = GetButtonPosition(i);

            m_btnPurchases[i].Update(vPos);
        }

        if (strPrices.Length > 0 && bLocalePriceValid)
        {
            m_game.SharedState.LastPrices = strPrices;
        }

        if (m_bTrippleOffer)
        {
            // The timer box sits 15 scaled units inside the top edge of the background, and its
            // text sits 2 units below the box centre.
            m_spriteSpecialOfferTimer.CenterPos = CenterPos + new FixedVector2(0, -SpritePanelBackground.Height / 2 + 15 * Stage.FixY);
            m_textSpecialOfferTimer.CenterPos = m_spriteSpecialOfferTimer.CenterPos + new FixedVector2(0, 2 * Stage.FixY);

            m_textLimitedTimeOffer.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2(0, 150 * Stage.FixNoStretch);

            m_textLimitedTimeOffer.Alpha = 1;

            // Time left is measured against the local clock on every frame, so it goes negative
            // once the deadline has passed.
            TimeSpan tsTimeLeft = m_timeTillTrippleOfferIsValid - DateTime.Now;

            m_textSpecialOfferTimerUpdater.Update(tsTimeLeft, fDeltaTime);

            // Resized after the updater changes the text so the box stays fitted as digits change.
            m_textSpecialOfferTimer.ResizeToFitTextFixNoStretch();
        }
    }

    public void DoBilling(string index)
    {
        // Reaches the running Android activity through Unity's JNI bridge and calls its Java
        // method "Pay" with the code string. The using blocks release the Java references as soon
        // as the call returns.
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                obj_Activity.Call("Pay", index);
            }
        }
    }

    /// <summary>
    /// One store option: the buy button plus its flag, title icon, currency icon, amount, offer,
    /// cross-out, free badge and price texts. The owning panel repositions all of them through
    /// Update(vBtnPos).
    /// </summary>
    public class PurchaseButton
    {
        protected Game m_game;
        //------------
        protected static List<string> ms_allMainCurrenciesList = new List<string>
        {
            "AUD",
            "EUR",
            "BRL",
            "GBP",
            "HKD",
            "DKK",
            "ILS",
            "INR",
            "CAD",
            "MXN",
            "NZD",
            "NOK",
            "PLN",
            "KRW",
            "RUB",
            "SGD",
            "USD",
            "CZK",
            "CHF",
            "SEK",
            "CNY",
            "CNY"
        };

        /// <summary>
        /// Static cache from displayed currency symbol to currency code, shared by every button. It
        /// is seeded with "$" to "USD", filled from the text asset, then extended by Android
        /// lookups in GetPrice and SetPrice.
        /// </summary>
        protected static Dictionary<string, string> ms_knownCurrecyCodesDict = new Dictionary<string, string>();


        protected SharedPanelsElements m_sharedElements;
        protected Button m_btnBuy;
        protected SpriteWithText m_spriteBtn;
        protected Sprite2D m_spriteFlag;
        protected Sprite2D m_spriteTitle;
        protected Sprite2D m_spriteOfferFlag;
        protected Sprite2D m_spriteCross;
        protected Sprite2D m_spriteCurrencyIcon;
        protected Sprite2D m_spriteFree;
        protected Text m_textCurrencyAmmount;
        protected Text m_textCurrencyOffer;
        protected Text m_textMainPrice;
        protected ECurrency m_eIngameCurrency;
        protected int m_nIngameCurrencyAmmount;
        protected FixedPoint m_fPriceUSD;
        protected FixedPoint m_fPriceHKD;
        protected bool m_bTrippleOffer;

        /// <summary>
        /// Both flags are static, so the currency asset is read once per process no matter how many
        /// buttons are built.
        /// </summary>
        protected static bool m_bCurrDictionaryBuilt = false;
        protected static bool m_bCurrDictionaryRead = false;

        /// <summary>
        /// Texture indices into m_texPurchasePanelItems, chosen by button number; they limit
        /// nBtnNum to 0 through 5.
        /// </summary>
        protected int[] p_coinsIcons = { 9, 8, 7, 6, 5, 4 };
        protected int[] p_crystalIcons = { 15, 14, 13, 12, 11, 10 };
        /// <summary>
        /// Offer-flag texture indices, read only for buttons that get an offer flag (every number
        /// except 2 and 3).
        /// </summary>
        protected int[] p_offerFlags = { 2, 3, 0, 0, 0, 0 };

        public PurchaseButton(
            PurchasePanel panel,
            ESide eSide,
            World world,
            CommonElements commonElements,
            SharedPanelsElements sharedElements,
            ECurrency eCurrency,
            int nBtnNum,
            string strAmmount,
            string strOffer,
            int nAmmount,
            string strLastPrice,
            FixedPoint fPriceUSD,
            FixedPoint fPriceHKD,
            bool bSpecialOffer,
            int nDepth)
        {
            // The "$" entry is seeded before the asset is read, so an asset key of "$" is skipped
            // by the ContainsKey check there.
            if (ms_knownCurrecyCodesDict.Count == 0)
            {
                ms_knownCurrecyCodesDict.Add("$", "USD");
            }
            if (!m_bCurrDictionaryRead)
            {
                ReadCurrenciesDictionary();
            }

            m_game = panel.m_game;

            m_nIngameCurrencyAmmount = nAmmount;
            m_fPriceUSD = fPriceUSD;
            m_fPriceHKD = fPriceHKD;

            m_eIngameCurrency = eCurrency;

            m_bTrippleOffer = false;

            m_sharedElements = sharedElements;
            m_spriteBtn = new SpriteWithText(world, commonElements.m_texBtnEmpty, commonElements.FontMain);

            // The label comes from GetPrice, so "¥30" shows as "30" followed by the localized RMB
            // text.
            m_spriteBtn.TextValue = GetPrice(strLastPrice);

            m_spriteBtn.TextScaleMult = 0.5f;
            m_spriteBtn.Depth = nDepth + 4;
            m_spriteBtn.Alpha = 0.0f;

            m_spriteTitle = world.Sprites.Create();
            m_spriteTitle.Texture = eCurrency == ECurrency.Gold ? m_sharedElements.m_texPurchasePanelItems[p_coinsIcons[nBtnNum]] : m_sharedElements.m_texPurchasePanelItems[p_crystalIcons[nBtnNum]];
            m_spriteTitle.ResizeToTextureFixNoStretch();
            m_spriteTitle.Depth = nDepth + 3;
            m_spriteTitle.Scale = 1.3f;
            m_spriteTitle.Alpha = 1f;

            // Buttons 2 and 3 get no offer flag, which is why Update null-checks it. Button 5 gets
            // one but keeps it transparent.
            if (nBtnNum != 2 && nBtnNum != 3)
            {
                m_spriteOfferFlag = world.Sprites.Create();
                m_spriteOfferFlag.Texture = m_sharedElements.m_texPurchasePanelItems[p_offerFlags[nBtnNum]];
                m_spriteOfferFlag.ResizeToTextureFixNoStretch();
                m_spriteOfferFlag.Depth = nDepth + 5;
                m_spriteOfferFlag.Scale = 1.3f;
                m_spriteOfferFlag.Alpha = nBtnNum < 5 ? 1f : 0f;
            }

            // This starting position is replaced on every panel Update.
            m_spriteBtn.CenterPos = panel.GetButtonPosition(nBtnNum);

            m_spriteBtn.TextOffset = new FixedVector2(0, m_spriteBtn.Height * 0.067f);

            m_spriteFlag = world.Sprites.Create();
            m_spriteFlag.Texture = m_sharedElements.m_texPurchasePanelItems[16];
            m_spriteFlag.ResizeToTextureFixNoStretch();
            m_spriteFlag.Scale = 1.4f;
            m_spriteFlag.Depth = nDepth + 3;
            m_spriteFlag.Alpha = 1f;


            m_spriteCross = world.Sprites.Create();
            m_spriteCross.Texture = m_sharedElements.m_texPurchasePanelPics[3];
            m_spriteCross.ResizeToTextureFixNoStretch();
            m_spriteCross.Depth = nDepth + 5;
            m_spriteCross.Scale = 1f;
            m_spriteCross.Alpha = m_bTrippleOffer ? 1f : 0f;

            m_spriteCurrencyIcon = world.Sprites.Create();
            m_spriteCurrencyIcon.Texture = commonElements.m_texCurrency[eCurrency == ECurrency.Gold ? 1 : 0];
            m_spriteCurrencyIcon.ResizeToTextureFixNoStretch();
            m_spriteCurrencyIcon.Depth = nDepth + 4;
            m_spriteCurrencyIcon.Scale = 0.4f;
            m_spriteCurrencyIcon.Alpha = 1f;

            m_spriteFree = world.Sprites.Create();
            m_spriteFree.Texture = m_sharedElements.m_texPurchasePanelPics[4];
            m_spriteFree.ResizeToTextureFixNoStretch();
            m_spriteFree.Depth = nDepth + 5;
            // The free badge is shown only when the amount text contains a '+', e.g. a label like
            // "500+50".
            m_spriteFree.Alpha = strAmmount.IndexOf('+') < 0 ? 0f : 1f;
            m_spriteFree.Rotation = 0.4f;
            m_textCurrencyAmmount = world.Texts.Create();
            m_textCurrencyAmmount.Font = commonElements.FontSmall;
            // Texts sit one depth step above the button sprite so they draw on top of it.
            m_textCurrencyAmmount.Depth = m_spriteBtn.Depth + 1;
            m_textCurrencyAmmount.Scale = 0.625f;

            m_textCurrencyAmmount.Colour = eSide == ESide.Order ? Global.Consts.UI.FontColour.OrderRealMoney : Global.Consts.UI.FontColour.ChaosRealMoney;
            m_textCurrencyAmmount.Alpha = 1f;

            m_textCurrencyOffer = world.Texts.Create();
            m_textCurrencyOffer.Font = commonElements.FontSmall;
            m_textCurrencyOffer.Depth = m_spriteBtn.Depth + 1;
            m_textCurrencyOffer.Scale = 0.625f;

            m_textCurrencyOffer.Colour = eSide == ESide.Order ? Global.Consts.UI.FontColour.OrderRealMoney : Global.Consts.UI.FontColour.ChaosRealMoney;
            m_textCurrencyOffer.Alpha = 1f;

            m_textMainPrice = world.Texts.Create();
            m_textMainPrice.Font = commonElements.FontSmall;
            m_textMainPrice.Depth = m_spriteBtn.Depth + 1;
            m_textMainPrice.Scale = 0.625f;

            m_textMainPrice.Colour = eSide == ESide.Order ? Global.Consts.UI.FontColour.OrderRealMoney : Global.Consts.UI.FontColour.ChaosRealMoney;
            m_textMainPrice.Alpha = 1f;

            // Called only after the amount and offer texts exist, since it writes to and resizes
            // them.
            SetAmmount(strAmmount, strOffer);

            m_btnBuy = ButtonFactory.CreateMainMenuButton(m_spriteBtn);

            // Every stable state except the MAX sentinel is scaled down by 6% so the button draws
            // slightly smaller in each state.
            foreach (Button.EStableState eState in Enum.GetValues(typeof(Button.EStableState)))
                if (eState != Button.EStableState.MAX)
                {
                    m_btnBuy.State(eState).Scale *= 0.94f;
                }

            // The panel's click handler reads this value back as the list index, so it must equal
            // the button's position in m_btnPurchases.
            m_btnBuy.FloatValue = nBtnNum;
        }

        public Button BtnBuy
        {
            get
            {
                return m_btnBuy;
            }
            set
            {
                m_btnBuy = value;
            }
        }

        public ECurrency IngameCurrency
        {
            get
            {
                return m_eIngameCurrency;
            }
            set
            {
                m_eIngameCurrency = value;
            }
        }

        public int IngameCurrencyAmmount
        {
            get
            {
                return m_nIngameCurrencyAmmount;
            }
            set
            {
                m_nIngameCurrencyAmmount = value;
            }
        }

        public FixedPoint PriceUSD
        {
            get
            {
                return m_fPriceUSD;
            }
            set
            {
                m_fPriceUSD = value;
            }
        }

        public FixedPoint PriceHKD
        {
            get
            {
                return m_fPriceHKD;
            }
            set
            {
                m_fPriceHKD = value;
            }
        }

        public bool TrippleOffer
        {
            get
            {
                return m_bTrippleOffer;
            }
            set
            {
                m_bTrippleOffer = value;
            }
        }

        /// <summary>
        /// Builds the currency text from the Android wrappers. It asks for symbol and code at index
        /// 0, 1, 2 and so on until either comes back empty. Each pair is written as a quoted CSV
        /// line, and the character codes of both are summed. The sum is appended as a final line
        /// and the whole text is written to a file.
        /// </summary>
        protected void BuildCurrenciesDictionary()
        {
            Global.Log("Building Currencies Dictionary");
            string filename = "/mnt/sdcard/";
            filename += "Currencies.bytes";
            #region
            bool bLastEntry = false;
            string str = string.Empty;

            int tt = 0;
            int calcCheckSum = 0;
            while (!bLastEntry)
            {
                string strSymbol = Game.AndroidWrappers.CallFn_getCurrencyData_Symbol(tt);
                string strCode = Game.AndroidWrappers.CallFn_getCurrencyData_Code(tt);

                // The empty entry that ends the loop is still appended before the loop exits.
                bLastEntry = strCode.Length == 0 || strSymbol.Length == 0;

                Global.Log("Symbol : " + strSymbol + " Code : " + strCode);
                str += ("\"" + strSymbol + "\"," + "\"" + strCode + "\"" + "\n");
                foreach (var Char in strSymbol)
                    calcCheckSum += Char;

                foreach (var Char in strCode)
                    calcCheckSum += Char;
                Debug.Log(bLastEntry);
                tt++;
            }
            str += (calcCheckSum.ToString() + "\n");
            Debug.Log("Checksum : " + calcCheckSum);
            #endregion
            // CreateText overwrites any existing file at that path.
            StreamWriter swWriter = System.IO.File.CreateText(filename);
            Global.Log("#######Start of Symbols file :");
            Global.Log(str);
            Global.Log("#######End");
            swWriter.Write(str);
            swWriter.Close();


            m_bCurrDictionaryBuilt = true;
        }

        /// <summary>
        /// Loads the symbol-to-code pairs from the Texts/Currencies asset into the static cache.
        /// Fields are read as symbol, code pairs. The loop bound of Count - 2 leaves off the
        /// trailing checksum field: with five fields, i takes 0 and 2 and stops at 4.
        /// </summary>
        protected void ReadCurrenciesDictionary()
        {
            TextAsset file = Global.Helper.GetTextAsset("Texts/Currencies");
            List<string> fields = Global.Helper.GetUTF8TextFields(file);
            int calcCheckSum = 0;
            for (int i = 0; i < fields.Count - 2; i += 2)
            {
                string strKey = fields[i];
                string strValue = fields[i + 1];

                // On a duplicate symbol the first entry wins, including the seeded "$".
                if (!ms_knownCurrecyCodesDict.ContainsKey(strKey))
                {
                    ms_knownCurrecyCodesDict.Add(strKey, strValue);
                }
                foreach (var Char in strKey)
                    calcCheckSum += Char;

                foreach (var Char in strValue)
                    calcCheckSum += Char;
            }

            // Setting the static flag stops later buttons from reading the asset again.
            m_bCurrDictionaryRead = true;
        }


        /// <summary>
        /// Reports whether every character has a glyph in the font. Non-breaking spaces are
        /// skipped. A character whose code is past the glyph table, or whose glyph width is zero,
        /// fails the check. An empty string passes.
        /// </summary>
        protected bool CanDisplayUsingFont(string strText, AngelFont font)
        {
            foreach (char c in strText)
            {
                if (c == (char)0xa0)
                {
                    continue;
                }

                if (c >= font.Chars.Length || font.Chars[c].width == 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Numbers are passed through the separator formatter before display, and each text is
        /// refitted so Update's width-based layout sees its new size.
        /// </summary>
        public void SetAmmount(string strAmmount, string strOffer)
        {


            m_textCurrencyAmmount.Value = Global.Helper.GetSeparatedNumbers(strAmmount);
            m_textCurrencyAmmount.ResizeToFitTextFixNoStretch();

            m_textCurrencyOffer.Value = Global.Helper.GetSeparatedNumbers(strOffer);
            m_textCurrencyOffer.ResizeToFitTextFixNoStretch();
        }

        /// <summary>
        /// Sets the main price text from a store price string. It uses the same symbol and number
        /// split as GetPrice, but writes the text only when a currency code was found. For the iOS
        /// purchase style only a number of exactly "100" changes the text, to "98" plus the RMB
        /// text.
        /// </summary>
        public void SetPrice(string strText)
        {
            string strSymbol = string.Empty;
            string strMoneyText = strText;
            string currencySymCandidat = string.Empty;
            //extraction of currency symbol from the text

            if (strText.Length > 0)
            {
                int symbolStart = 0, symbolEnd = strText.Length;

                // Scans from the left: every non-digit before the first digit moves symbolStart
                // past it. "US$ 1.99" gives 4.
                for (int i = 0; i < strText.Length; ++i)
                {
                    if (!Char.IsDigit(strText[i]))
                    {
                        symbolStart = i + 1;
                    }
                    else
                    {
                        break;
                    }
                }

                // Scans from the right down to index 1: trailing non-digits pull symbolEnd back.
                // "100 kr" gives 3, and a string ending in a digit keeps the full length.
                for (int i = strText.Length - 1; i > 0; --i)
                {
                    if (!Char.IsDigit(strText[i]))
                    {
                        symbolEnd = i;
                    }
                    else
                    {
                        break;
                    }
                }


                //only return non-numeric part

                string s1 = strText.Substring(0, symbolStart);

                // One space or non-breaking space between the symbol and the number is dropped
                // from the prefix, so "US$ 1.99" yields "US$".
                if (s1.Length > 0)
                {
                    if (s1[s1.Length - 1] == (char)160 || s1[s1.Length - 1] == ' ')
                    {
                        s1 = strText.Substring(0, symbolStart - 1);
                    }
                }

                // The same trim applies to a suffix: "100 kr" gives " kr", then "kr".
                string s2 = strText.Substring(symbolEnd);
                if (s2.Length > 0)
                {
                    if (s2[0] == (char)160 || s2[0] == ' ')
                    {
                        s2 = strText.Substring(symbolEnd + 1);
                    }
                }
                // Prefix and suffix are joined, so the symbol is found whichever side of the
                // number it was on.
                currencySymCandidat = s1 + s2;

                if (ms_knownCurrecyCodesDict.ContainsKey(currencySymCandidat))
                {
                    strSymbol = ms_knownCurrecyCodesDict[currencySymCandidat];
                }
                else
                {
                    // Unknown symbols are resolved through the Android wrapper, and only non-empty
                    // answers are cached, so an unresolved symbol is asked for again next time.
                    strSymbol = Game.AndroidWrappers.CallFn_getCurrencyCode(currencySymCandidat);

                    //adding new symbol to cache 
                    if (strSymbol.Length > 0)
                    {
                        ms_knownCurrecyCodesDict.Add(currencySymCandidat, strSymbol);
                    }
                }

                // Separators between digits stay in the number: "1,99 €" gives "1,99".
                strMoneyText = strText.Substring(symbolStart, symbolEnd - symbolStart);
            }

            if (strSymbol.Length > 0)
            {
                // Under the iOS purchase style any number other than "100" leaves the price text
                // unchanged.
                if (Define.g_purchaseStyle == Define.PURCHASE_STYLE.iOS_PURCHASE)
                {
                    Debug.LogError("strMoneyText is : " + strMoneyText);
                    if (strMoneyText.Equals("100"))
                    {
                        m_textMainPrice.Value = "98 " + m_game.SharedState.Texts.GetText("RMB");
                    }
                }
                else
                {
                    m_textMainPrice.Value = strMoneyText + " " + m_game.SharedState.Texts.GetText("RMB");
                }
            }

            // Refit and clamp whichever text is now set.
            UpdatePriceTexts();
        }

        /// <summary>
        /// Returns the number part of a price string followed by the localized RMB text. For "¥100"
        /// the prefix "¥" is split off, looked up or cached, and "100 " plus the RMB text is
        /// returned. An empty input returns just a space and the RMB text.
        /// </summary>
        public string GetPrice(string strText)
        {
            // Under the iOS purchase style "¥100" becomes "¥98" before parsing.
            if (Define.g_purchaseStyle == Define.PURCHASE_STYLE.iOS_PURCHASE && strText.Equals("¥100"))
            {
                strText = "¥98";
            }
            string strSymbol = string.Empty;
            string strMoneyText = strText;
            string currencySymCandidat = string.Empty;
            //extraction of currency symbol from the text

            if (strText.Length > 0)
            {
                int symbolStart = 0, symbolEnd = strText.Length;

                for (int i = 0; i < strText.Length; ++i)
                {
                    if (!Char.IsDigit(strText[i]))
                    {
                        symbolStart = i + 1;
                    }
                    else
                    {
                        break;
                    }
                }

                for (int i = strText.Length - 1; i > 0; --i)
                {
                    if (!Char.IsDigit(strText[i]))
                    {
                        symbolEnd = i;
                    }
                    else
                    {
                        break;
                    }
                }

                //only return non-numeric part

                string s1 = strText.Substring(0, symbolStart);

                if (s1.Length > 0)
                {
                    if (s1[s1.Length - 1] == (char)160 || s1[s1.Length - 1] == ' ')
                    {
                        s1 = strText.Substring(0, symbolStart - 1);
                    }
                }

                string s2 = strText.Substring(symbolEnd);
                if (s2.Length > 0)
                {
                    if (s2[0] == (char)160 || s2[0] == ' ')
                    {
                        s2 = strText.Substring(symbolEnd + 1);
                    }
                }
                currencySymCandidat = s1 + s2;

                if (ms_knownCurrecyCodesDict.ContainsKey(currencySymCandidat))
                {
                    strSymbol = ms_knownCurrecyCodesDict[currencySymCandidat];
                }
                else
                {
                    strSymbol = Game.AndroidWrappers.CallFn_getCurrencyCode(currencySymCandidat);

                    //adding new symbol to cache 
                    if (strSymbol.Length > 0)
                    {
                        ms_knownCurrecyCodesDict.Add(currencySymCandidat, strSymbol);
                    }
                }

                strMoneyText = strText.Substring(symbolStart, symbolEnd - symbolStart);
            }

            // The symbol lookup above only fills the cache; the result always carries the RMB
            // text, whatever the symbol.
            string strText2 = strMoneyText + " " + m_game.SharedState.Texts.GetText("RMB");

            return strText2;
        }

        /// <summary>
        /// Fits the price text, caps it at 125 scaled units, then shrinks it by 10%. A natural
        /// width of 150 becomes 125 and then 112.5; a width of 100 becomes 90.
        /// </summary>
        protected void UpdatePriceTexts()
        {
            m_textMainPrice.ResizeToFitTextFixNoStretch();

            FixedPoint fMaxPriceWidth = 125 * Stage.FixNoStretch;

            m_textMainPrice.Width = MathFixed.Min(m_textMainPrice.Width, fMaxPriceWidth);
            m_textMainPrice.Width *= 0.9f;
        }

        /// <summary>
        /// Alternative set-up that reassigns every field with newly created sprites and texts in an
        /// older layout. The label says "Buy", the sprite is 120 wide, the flag uses panel picture
        /// 0, and there is no title or offer flag. The price goes through SetPrice, and the button
        /// entity is widened to 220 scaled units.
        /// </summary>
        public void PurchaseButtonold(
            PurchasePanel panel,
            ESide eSide,
            World world,
            CommonElements commonElements,
            SharedPanelsElements sharedElements,
            ECurrency eCurrency,
            int nBtnNum,
            string strAmmount,
            string strOffer,
            int nAmmount,
            string strLastPrice,
            FixedPoint fPriceUSD,
            FixedPoint fPriceHKD,
            bool bSpecialOffer,
            int nDepth)
        {
            if (ms_knownCurrecyCodesDict.Count == 0)
            {
                ms_knownCurrecyCodesDict.Add("$", "USD");
            }
            if (!m_bCurrDictionaryRead)
            {
                ReadCurrenciesDictionary();
            }

            m_game = panel.m_game;

            m_nIngameCurrencyAmmount = nAmmount;
            m_fPriceUSD = fPriceUSD;
            m_fPriceHKD = fPriceHKD;

            m_eIngameCurrency = eCurrency;

            m_bTrippleOffer = false;

            m_sharedElements = sharedElements;
            m_spriteBtn = new SpriteWithText(world, commonElements.m_texBtnEmpty, commonElements.FontMain);


            m_spriteBtn.TextValue = m_game.SharedState.Texts.GetText("Buy");
            m_spriteBtn.TextScaleMult = 0.5f;
            m_spriteBtn.Depth = nDepth + 4;

            m_spriteBtn.Width = 120;
            m_spriteBtn.Alpha = 0.0f;

            m_spriteBtn.CenterPos = panel.GetButtonPosition(nBtnNum);
            m_spriteBtn.TextOffset = new FixedVector2(0, m_spriteBtn.Height * 0.067f);

            m_spriteFlag = world.Sprites.Create();
            m_spriteFlag.Texture = m_sharedElements.m_texPurchasePanelPics[0];
            m_spriteFlag.ResizeToTextureFixNoStretch();
            m_spriteFlag.Depth = nDepth + 3;
            m_spriteFlag.Alpha = 1f;

            m_spriteCross = world.Sprites.Create();
            m_spriteCross.Texture = m_sharedElements.m_texPurchasePanelPics[3];
            m_spriteCross.ResizeToTextureFixNoStretch();
            m_spriteCross.Depth = nDepth + 5;
            m_spriteCross.Scale = 1f;
            m_spriteCross.Alpha = m_bTrippleOffer ? 1f : 0f;

            m_spriteCurrencyIcon = world.Sprites.Create();
            m_spriteCurrencyIcon.Texture = commonElements.m_texCurrency[eCurrency == ECurrency.Gold ? 1 : 0];
            m_spriteCurrencyIcon.ResizeToTextureFixNoStretch();
            m_spriteCurrencyIcon.Depth = nDepth + 4;
            m_spriteCurrencyIcon.Scale = 0.4f;
            m_spriteCurrencyIcon.Alpha = 1f;

            m_spriteFree = world.Sprites.Create();
            m_spriteFree.Texture = m_sharedElements.m_texPurchasePanelPics[4];
            m_spriteFree.ResizeToTextureFixNoStretch();
            m_spriteFree.Depth = nDepth + 5;
            m_spriteFree.Alpha = strAmmount.IndexOf('+') < 0 ? 0f : 1f;
            m_spriteFree.Rotation = 0.4f;

            m_textCurrencyAmmount = world.Texts.Create();
            m_textCurrencyAmmount.Font = commonElements.FontSmall;
            m_textCurrencyAmmount.Depth = m_spriteBtn.Depth + 1;
            m_textCurrencyAmmount.Scale = 0.625f;

            m_textCurrencyAmmount.Colour = eSide == ESide.Order ? Global.Consts.UI.FontColour.OrderRealMoney : Global.Consts.UI.FontColour.ChaosRealMoney;
            m_textCurrencyAmmount.Alpha = 1f;

            m_textCurrencyOffer = world.Texts.Create();
            m_textCurrencyOffer.Font = commonElements.FontSmall;
            m_textCurrencyOffer.Depth = m_spriteBtn.Depth + 1;
            m_textCurrencyOffer.Scale = 0.625f;

            m_textCurrencyOffer.Colour = eSide == ESide.Order ? Global.Consts.UI.FontColour.OrderRealMoney : Global.Consts.UI.FontColour.ChaosRealMoney;
            m_textCurrencyOffer.Alpha = 1f;

            m_textMainPrice = world.Texts.Create();
            m_textMainPrice.Font = commonElements.FontSmall;
            m_textMainPrice.Depth = m_spriteBtn.Depth + 1;
            m_textMainPrice.Scale = 0.625f;

            m_textMainPrice.Colour = eSide == ESide.Order ? Global.Consts.UI.FontColour.OrderRealMoney : Global.Consts.UI.FontColour.ChaosRealMoney;
            m_textMainPrice.Alpha = 1f;

            // SetPrice fills m_textMainPrice, so it has to follow that text's creation above.
            SetPrice(strLastPrice);

            SetAmmount(strAmmount, strOffer);

            m_btnBuy = ButtonFactory.CreateMainMenuButton(m_spriteBtn);

            // The width is set after the factory builds the button, because the factory creates
            // the entity.
            m_btnBuy.Entity.Width = 220 * Stage.FixNoStretch;

            foreach (Button.EStableState eState in Enum.GetValues(typeof(Button.EStableState)))
                if (eState != Button.EStableState.MAX)
                {
                    m_btnBuy.State(eState).Scale *= 0.94f;
                }

            m_btnBuy.FloatValue = nBtnNum;
        }


        /// <summary>
        /// Refreshes labels in place for the non-offer state. The cross is hidden, and the free
        /// badge is shown for every button number except 5. This differs from the constructor,
        /// which decides the badge from a '+' in the amount text.
        /// </summary>
        public void Resetup(
            ECurrency eCurrency,
            int nBtnNum,
            string strAmmount,
            string strOffer,
            int nAmmount,
            bool bSpecialOffer)
        {
            m_bTrippleOffer = false;

            m_spriteCross.Alpha = m_bTrippleOffer ? 1f : 0f;
            m_spriteFree.Alpha = (m_bTrippleOffer || nBtnNum == 5) ? 0f : 1f;

            // Refits the amount and offer texts; Update must run afterwards for their new widths
            // to move the dependent sprites.
            SetAmmount(strAmmount, strOffer);
            m_eIngameCurrency = eCurrency;
        }

        /// <summary>
        /// Lays out every part of the button around vBtnPos. Widths are multiplied by Scale to get
        /// on-screen sizes. Later positions build on earlier ones, so the assignment order below
        /// matters.
        /// </summary>
        public void Update(FixedVector2 vBtnPos)
        {
            FixedPoint flagWidth = m_spriteFlag.Width * m_spriteFlag.Scale;
            FixedPoint textCurrencyWidth = m_textCurrencyAmmount.Width * m_textCurrencyAmmount.Scale;
            FixedPoint textCurrencyHeight = m_textCurrencyAmmount.Height * m_textCurrencyAmmount.Scale;
            FixedPoint textCurrencyOfferWidth = m_textCurrencyOffer.Width * m_textCurrencyOffer.Scale;
            FixedPoint textCurrencyOfferHeight = m_textCurrencyOffer.Height * m_textCurrencyOffer.Scale;
            FixedPoint spriteCurrencyWidth = m_spriteCurrencyIcon.Width * m_spriteCurrencyIcon.Scale;
            FixedPoint textCurrencyPriceWidth = m_textMainPrice.Width * m_textMainPrice.Scale;

            FixedPoint fAditionalWidthOffset = (m_game.SharedState.Side == ESide.Order ? 25 : 35)
                                                  + (Global.Helper.GetCurrentGameLocale() == RegionLanguage.ENGLISH ? 0
                                                  : 10);

            // The buy button sits one unit off the slot centre, the flag 100 units off, and the
            // title icon halfway between.
            m_btnBuy.Entity.CenterPos = vBtnPos + new FixedVector2(0, -1 * Stage.FixNoStretch);
            m_spriteFlag.CenterPos = vBtnPos + new FixedVector2(0, -100 * Stage.FixNoStretch);

            m_spriteTitle.CenterPos = vBtnPos + new FixedVector2(0, -50 * Stage.FixNoStretch);

            // Buttons 2 and 3 have no offer flag.
            if (m_spriteOfferFlag != null)
            {
                m_spriteOfferFlag.CenterPos = vBtnPos + new FixedVector2(-30 * Stage.FixNoStretch, -23 * Stage.FixNoStretch);
            }

            // Puts the currency icon's left edge 10 units inside the flag's left edge: the flag's
            // half width is subtracted and the icon's half width added back.
            m_spriteCurrencyIcon.CenterPos = m_spriteFlag.CenterPos + new FixedVector2(10 * Stage.FixNoStretch - flagWidth / 2 + spriteCurrencyWidth / 2, 0);
            // The amount text starts a currency-dependent gap (20 for gold, 32 for diamonds) past
            // the icon centre; the half-width term turns that left-edge gap into a centre
            // position.
            m_textCurrencyAmmount.CenterPos = m_spriteCurrencyIcon.CenterPos + new FixedVector2((m_eIngameCurrency == ECurrency.Gold ? 20 : 32) * Stage.FixNoStretch + textCurrencyWidth / 2, -2 * Stage.FixNoStretch);
            // The offer text follows right after the amount, spaced by both half widths plus a 10
            // or 20 unit gap.
            m_textCurrencyOffer.CenterPos = m_textCurrencyAmmount.CenterPos + new FixedVector2((m_eIngameCurrency == ECurrency.Gold ? 10 : 20) * Stage.FixNoStretch + textCurrencyWidth / 2 + textCurrencyOfferWidth / 2, 0);

            // The cross is stretched to the amount text's scaled size so it strikes through
            // exactly that text.
            m_spriteCross.CenterPos = m_textCurrencyAmmount.CenterPos + new FixedVector2(0, -2 * Stage.FixNoStretch);
            m_spriteCross.Width = textCurrencyWidth;
            m_spriteCross.Height = textCurrencyHeight;

            // Right-aligns the price: its right edge stays 160 units from the flag centre whatever
            // the text width.
            m_textMainPrice.CenterPos = m_spriteFlag.CenterPos + new FixedVector2((160 * Stage.FixNoStretch) - (textCurrencyPriceWidth / 2), 2 * Stage.FixNoStretch);

            // Places the free badge at the upper-right corner of the offer text, 3 units in from
            // its right edge and 5 past its top.
            m_spriteFree.CenterPos = m_textCurrencyOffer.CenterPos + new FixedVector2(textCurrencyOfferWidth / 2 - 3 * Stage.FixNoStretch, -textCurrencyOfferHeight / 2 - 5 * Stage.FixNoStretch);
        }
    }
}
