/*
 * Shows a one-item offer: the item picture, a description, a diamond buy button and four stat
 * rows, each with an icon, a name and five level bars. Setting SelectedItem looks up the item data
 * and refreshes the picture. When the market item number differs from the stored one, the upgrade
 * definitions and title are reloaded and UpdateUpgrades rebuilds the rows. Each Update runs the
 * base panel, then UpdateSelectedItem, then UpdatePanel, which on its first call aligns the
 * background to pixels and fills the rows, and on every call lays the parts out around the
 * background. Item data must be set before the panel is shown or updated.
 */
using System;

using AudioClip       = UnityEngine.AudioClip;

[System.Reflection.ObfuscationAttribute(ApplyToMembers = false)]
public class SuperchargedOfferPanel : Panel
{

    protected AngelFont m_fontMain;
    protected AngelFont m_fontSmall;

    protected Stage   m_stage;

    protected FastTexture[] m_texCurrency;
    protected FastTexture[] m_texShopTextures;
    protected FastTexture[] m_texSmallUpgradeIcons;
    protected FastTexture[] m_texItemPics;

    protected AudioClip     m_sndUpgrade;
    protected AudioClip     m_sndUnlock;

    protected ButtonWithPrice m_btnBuyWithDiamonds;

    protected Sprite2D     m_spriteItem;
    protected Sprite2D     m_spriteMax;
    protected Sprite2D[]   m_spriteUpgrades;
    protected Sprite2D[,]  m_spriteUpgradeBars;

    protected Text[]       m_textUpgrades;
    protected InfoText     m_textDescription;

    protected World m_world;
    protected ItemDataManager      m_itemManager;
    protected ItemUpgrade          m_selectedItemUpgrades;

    /// <summary>
    /// -1 makes the first UpdateSelectedItem load the upgrades and title, unless the item's number
    /// is itself -1.
    /// </summary>
    protected int m_nSelectedItemNum = -1;

    protected LockedEntitiesManager m_lockedEntitiesManager = new LockedEntitiesManager();

    protected EMarketplaceItem m_eSelectedItem = EMarketplaceItem.Unknown;

    protected FixedPoint m_fHorizontalPosition;
    protected bool      m_bSelectedItemLocked;

    protected UpgradableItemData    m_SelectedItemData;
    protected int                   m_nItemPrice;

    protected bool      m_bPostUpdateDone;

    protected EventHandler    m_outOfGoldEvent;
    protected EventHandler    m_outOfDiamondsEvent;

    protected AudioClip     m_sndMenuClick;

    /// <summary>
    /// The scaled width of one level bar, measured once in SetupPanel and used for every bar's
    /// layout.
    /// </summary>
    protected FixedPoint    m_fBarWidth;

    public SuperchargedOfferPanel(Stage stage, CommonElements commonElements, SharedPanelsElements sharedPanelsElements, int nDepth, ShopElements shopElements, AudioClip sndMenuClick, EMarketplaceItem eSelectedItem)
    : base(stage, commonElements, 370 * Stage.FixNoStretch, 350 * Stage.FixNoStretch, " ", commonElements.m_texBtnX, nDepth)
    {
        m_stage          = stage;
        m_world          = stage.Game.World;
        m_itemManager    = stage.Game.SharedState.ItemManager;
        m_sndMenuClick   = sndMenuClick;

        m_texCurrency       = commonElements.m_texCurrency;
        m_texShopTextures   = shopElements.m_texShopTextures;
        m_texSmallUpgradeIcons = shopElements.m_texSmallUpgradeIcons;
        m_texItemPics       = shopElements.m_texShopItemPics;
        m_sndUnlock         = sharedPanelsElements.m_sndUnlock;
        m_sndUpgrade        = sharedPanelsElements.m_sndUpgrade;

        m_fontMain       = commonElements.FontMain;
        m_fontSmall      = commonElements.FontSmall;

        m_eSelectedItem  = eSelectedItem;

        // The row contents sit two depth steps above the given depth.
        SetupPanel(stage, commonElements, nDepth + 2);

        VisiblePanelPos = GetOriginalCenterPos();
        // The hidden position keeps y and doubles x, so a visible x of 590 slides out to 1180.
        HiddenPanelPos  = new FixedVector2(VisiblePanelPos.x*2, VisiblePanelPos.y);
    }

    public AngelFont FontMain
    {
        get { return m_fontMain; }
    }

    public AngelFont FontSmall
    {
        get { return m_fontSmall; }
    }

    public ButtonWithPrice BtnBuyWithDiamonds
    {
        get { return m_btnBuyWithDiamonds; }
        set { m_btnBuyWithDiamonds = value; }
    }

    public UpgradableItemData SelectedItemData
    {
        get { return m_SelectedItemData; }
        set { m_SelectedItemData = value; }
    }

    public int SelectedItemNum
    {
        get { return m_nSelectedItemNum; }
        set { m_nSelectedItemNum = value; }
    }

    public EventHandler OutOfGoldEvent
    {
        get { return m_outOfGoldEvent; }
        set { m_outOfGoldEvent = value; }
    }

    public EventHandler OutOfDiamondsEvent
    {
        get { return m_outOfDiamondsEvent; }
        set { m_outOfDiamondsEvent = value; }
    }

    public EMarketplaceItem SelectedItem
    {
        get { return m_eSelectedItem; }
        set
        {
            m_eSelectedItem = value;
            // The 'as' cast gives null for data that is not UpgradableItemData, and
            // UpdateSelectedItem then dereferences that result, so the item must be upgradable.
            m_SelectedItemData = m_stage.Game.SharedState.ItemManager.GetItemData(m_eSelectedItem) as UpgradableItemData;
            UpdateSelectedItem();
        }
    }

    public override bool Visible
    {
        get { return base.Visible; }
        set
        {
            base.Visible = value;
            // The rows are refreshed on every show or hide, so the selected item and its upgrades
            // must already be loaded.
            UpdateUpgrades();
        }
    }

    public void PlayClickSound()
    {    
        m_stage.Game.SoundPlayer.PlayOneShot(m_sndMenuClick);       
    }

    public void SetupPanel(Stage stage, CommonElements commonElements, int nDepth)
    {
        var world = stage.Game.World;
        // Four stat rows of five level bars each. The bars start green and UpdateUpgrades
        // retextures them.
        m_spriteUpgradeBars         = new Sprite2D[4, 5];
        m_spriteUpgrades            = new Sprite2D[4];
        m_textUpgrades              = new Text[4];

        for (int i = 0; i < 4; i++)
        {
            m_spriteUpgrades[i]                  = world.Sprites.Create();
            m_spriteUpgrades[i].Texture          = m_texSmallUpgradeIcons[0];
            m_spriteUpgrades[i].ResizeToTextureFixNoStretch();
            m_spriteUpgrades[i].Depth            = nDepth + 1;

            m_textUpgrades[i]                    = world.Texts.Create();
            m_textUpgrades[i].Font               = m_fontSmall;
            m_textUpgrades[i].Depth              = nDepth + 1;
            m_textUpgrades[i].Scale              = 0.75f;
            m_textUpgrades[i].Colour             = Global.Consts.UI.FontColour.OrderMenuInfoTextColour;
            m_textUpgrades[i].Value              = string.Empty;
            m_textUpgrades[i].ResizeToFitTextFixNoStretch();

            for (int j = 0; j < 5; j++)
            {
                m_spriteUpgradeBars[i, j]           = world.Sprites.Create();
                m_spriteUpgradeBars[i, j].Texture   = m_texShopTextures[(int)EShopTextures.SlotGreen];
                m_spriteUpgradeBars[i, j].ResizeToTextureFixNoStretch();
                m_spriteUpgradeBars[i, j].Depth     = nDepth + 1;
            }
        }

        // Measured from the green texture set just above.
        m_fBarWidth = m_spriteUpgradeBars[0, 0].Width * m_spriteUpgradeBars[0, 0].Scale;

        m_spriteItem                 = world.Sprites.Create();
        m_spriteItem.Texture         = m_texItemPics[(int)EShopItemPic.Default];
        m_spriteItem.ResizeToTextureFixNoStretch();
        m_spriteItem.Depth           = nDepth;
        m_spriteItem.Scale           = 0.8f;

        m_spriteMax                  = world.Sprites.Create();
        m_spriteMax.Texture          = m_texShopTextures[(int)EShopTextures.Max];
        m_spriteMax.ResizeToTextureFixNoStretch();
        m_spriteMax.Depth            = nDepth + 1;

        m_textDescription = new InfoText(world, m_fontSmall, m_stage.Game.SharedState.Side, 0.8f);
        m_textDescription.Allignment = InfoText.EAlignment.Center;
        // The description box is 30 scaled units narrower than the background and half its height.
        m_textDescription.SetText(SpritePanelBackground.CenterPos, new FixedVector2(SpritePanelBackground.Width - 30 * Stage.FixNoStretch, SpritePanelBackground.Height / 2), m_stage.Game.SharedState.Texts.GetText("TryMaxUpgradesForOneBattle"));
        m_textDescription.SetDepth(nDepth + 1);
        m_textDescription.SetColour(Global.Consts.UI.FontColour.OrderMenuInfoTextColour);
        m_textDescription.RowSpacingMult = 1.0f;
        m_textDescription.SetAlpha(1.0f);

        m_btnBuyWithDiamonds    = new ButtonWithPrice(world, RelatedButtons, commonElements.m_texBtnEmpty[ (int)ETexBtnEmptyIndex.LongE ], m_texCurrency[0], m_fontMain, Global.Consts.UI.FontColour.OrderDiamondsCurrency, 0.8f, nDepth);
    }

    public FixedVector2 GetOriginalCenterPos()
    {
        return new FixedVector2(590f * Stage.FixX, 260f * Stage.FixY);
    }

    protected FixedVector2 GetUpgradeBarCenterPos(int nStatNum)
    {
        // Rows are spaced at one 7.5th of the background height. With a height of 350, row 0 lands
        // at 46.67 × 1.35 − 175 − 10 = −122 from the centre, and row 3 at 46.67 × 4.35 − 175 − 10
        // = 18.
        FixedPoint upgradeBarScaleHeight = SpritePanelBackground.Height / 7.5f;
        FixedPoint upgradeBarY = upgradeBarScaleHeight * (nStatNum + 1.35f) - SpritePanelBackground.Height / 2;
        FixedVector2 vCenterPos = SpritePanelBackground.CenterPos + new FixedVector2(30 * Stage.FixNoStretch, upgradeBarY - 10 * Stage.FixNoStretch);

        return vCenterPos;
    }

    protected void UpdatePanelPositions()
    {
        // The buy button sits half a background height from the centre, on the background's edge.
        m_btnBuyWithDiamonds.CenterPos       = SpritePanelBackground.CenterPos + new FixedVector2(0, SpritePanelBackground.Height/2 + 0 * Stage.FixNoStretch);

        m_spriteItem.CenterPos               = SpritePanelBackground.CenterPos + new FixedVector2(-85 * Stage.FixNoStretch, -60 * Stage.FixNoStretch);

        // Places m_spriteMax's left edge 20 scaled units left of the background's left edge.
        m_spriteMax.CenterPos                = SpritePanelBackground.CenterPos + new FixedVector2(-SpritePanelBackground.Width * 0.5f + m_spriteMax.Width * 0.5f - 20 * Stage.FixNoStretch, 35 * Stage.FixNoStretch);

        m_textDescription.CenterPos          = SpritePanelBackground.CenterPos + new FixedVector2(0, 100 * Stage.FixNoStretch);

        for (int i = 0; i < 4; i++)
        {
            FixedPoint fSlotWidth   = m_spriteUpgrades[i].Width * m_spriteUpgrades[i].Scale;
            FixedPoint fSpacing     = 2.5f * Stage.FixNoStretch;
            FixedPoint fMargins     = 3    * Stage.FixNoStretch;

            FixedPoint fFontWidth    = m_textUpgrades[i].Width * m_textUpgrades[i].Scale;
            // The total span of the five bars plus the four gaps between them.
            FixedPoint fUpgradesSlotsWidth = m_fBarWidth * 5 + fSpacing * 4;

            FixedVector2 vCenterPos  = GetUpgradeBarCenterPos(i);

            // Shifting by half the text's own width puts its left edge, not its centre, half an
            // icon width plus the margin right of the row centre.
            m_textUpgrades[i].CenterPos          = vCenterPos + new FixedVector2(fFontWidth / 2 + fSlotWidth / 2 + fMargins, -4 * Stage.FixNoStretch);

            m_spriteUpgrades[i].CenterPos        = vCenterPos + new FixedVector2(-10 * Stage.FixNoStretch, -10 * Stage.FixNoStretch);

            for (int j = 0; j < 5; j++)
            {
                // Centres the five-bar group one icon width plus the margin right of the row
                // centre. With a bar width of 20 and spacing of 2.5, the span is 110, so bar 0
                // sits 45 left of that point and bar 4 sits 45 right of it.
                m_spriteUpgradeBars[i, j].CenterPos    = vCenterPos + new FixedVector2((m_fBarWidth - fUpgradesSlotsWidth) / 2 + fSlotWidth + fMargins + j * (m_fBarWidth + fSpacing), 11 * Stage.FixNoStretch);
            }
        }
    }

    protected bool CloseToInt(FixedPoint fValue)
    {
        // True when the value is within 0.001 of its nearest integer: 2.0004 passes and 2.01 does
        // not.
        return (MathFixed.Abs(fValue - MathFixed.RoundToInt(fValue)) < 0.001f);
    }

    protected void UpdatePanel(FixedPoint fDeltaTime)
    {
        // The pixel alignment and the first row fill happen once, on the first update after
        // construction.
        if (!m_bPostUpdateDone)
        {
            SpritePanelBackground.AllignPositionToPixels();
            m_bPostUpdateDone = true;
            UpdateUpgrades();
        }

        UpdatePanelPositions();
    }

    protected void HideBuyButtonsAndPrice()
    {
        m_btnBuyWithDiamonds.Visible = false;
    }

    protected void ShowBuyButtonsAndPrice()
    {
        m_btnBuyWithDiamonds.Visible = true;
    }

    public void UpdateUpgrades()
    {
        FixedPoint maxTextWidth = 0;

        for (int i = 0; i < 4; i++)
        {
            // The level fills the first bars. Level 3 marks bars 0–2 selected and bars 3–4
            // disabled. A level of 5 or more fills all five, and 0 or less fills none.
            int nStatLevel = m_SelectedItemData.GetStat(i).Level;
            m_textUpgrades[i].Value = m_selectedItemUpgrades.StatNames[i];
            m_spriteUpgrades[i].Texture = m_texSmallUpgradeIcons[(int)m_selectedItemUpgrades.StatTypes[i]];
            m_spriteUpgrades[i].ResizeToTextureFixNoStretch();

            for (int j = 0; j < 5; j++)
            {
                if (j < nStatLevel)
                {
                    m_spriteUpgradeBars[i, j].Texture = m_texShopTextures[(int)EShopTextures.SlotLevelSelected];
                    m_spriteUpgradeBars[i, j].ResizeToTextureFixNoStretch();    
                }
                else
                {
                    m_spriteUpgradeBars[i, j].Texture = m_texShopTextures[(int)EShopTextures.SlotDisabled];
                    m_spriteUpgradeBars[i, j].ResizeToTextureFixNoStretch();
                }
            }

            // Rows are reset to full alpha here, which overrides any value set earlier by
            // SetAlpha.
            m_textUpgrades[i].Alpha = 1.0f;
            m_spriteUpgrades[i].Alpha = 1.0f;
            for (int j = 0; j < 5; j++) m_spriteUpgradeBars[i, j].Alpha = 1.0f;

            m_textUpgrades[i].ResizeToFitTextFixNoStretch();

            maxTextWidth = MathFixed.Max(maxTextWidth, m_textUpgrades[i].Width);
        }

        FixedPoint maxUpgradesFontWidth = 150 * Stage.FixNoStretch;

        if (maxTextWidth > maxUpgradesFontWidth)
        {
            // All four names shrink by the same ratio, so they stay in proportion. A widest name
            // of 200 against a limit of 150 gives 0.75, and a name 120 wide becomes 90.
            FixedPoint fRatio = maxUpgradesFontWidth / maxTextWidth;
            for (int i = 0; i < 4; i++)
            {
                m_textUpgrades[i].Width = m_textUpgrades[i].Width * fRatio;
            }
        }

        m_btnBuyWithDiamonds.Price   = Global.Consts.SuperOfferPanel.PriceDiamonds;
        ShowBuyButtonsAndPrice();

        // Lays the panel out again because the name widths just changed.
        UpdatePanelPositions();
    }

    protected void UpdateSelectedItem()
    {
        int nMarketItem     = (int)m_SelectedItemData.MarketItem;

        // This runs on every Update, so the picture follows changes in the item data each frame.
        m_spriteItem.Texture = Shop.GetItemMainTexture(m_texItemPics, m_SelectedItemData.MarketItem, m_bSelectedItemLocked);
        m_spriteItem.ResizeToTextureFixNoStretch();

        if (!m_SelectedItemData.Available)
        {
            ShowBuyButtonsAndPrice();
        }

        // Reloads only when the market item number changes. The upgrade definitions come from a
        // fresh lookup in the item manager.
        if (nMarketItem != m_nSelectedItemNum)
        {
            var itemData = (m_itemManager.GetItemData(m_SelectedItemData.MarketItem) as UpgradableItemData);
            m_selectedItemUpgrades = itemData.Upgrades;
            m_nSelectedItemNum     = nMarketItem;
            // The rows are rebuilt before the title is set, and both use the newly loaded
            // upgrades.
            UpdateUpgrades();
            Title = m_selectedItemUpgrades.Name;
        }

        ShowBuyButtonsAndPrice();
    }

    public void SetAlpha(FixedPoint fAlpha)
    {
        m_spriteItem.Alpha = fAlpha;
        m_spriteMax.Alpha = fAlpha;

        SpritePanelBackground.Alpha = fAlpha;
        m_spriteTitleBackground.Alpha = fAlpha;

        // foreach over the 2D array visits all 20 bars.
        foreach (var spr in m_spriteUpgradeBars)
        {
            spr.Alpha = fAlpha;
        }

        foreach (var spr in m_spriteUpgrades)
        {
            spr.Alpha = fAlpha;
        }

        m_textDescription.SetAlpha(fAlpha);
        m_textTitle.Alpha = fAlpha;

        foreach (var txt in m_textUpgrades)
        {
            txt.Alpha = fAlpha;
        }

        // The price button fades through its inner button. The close button comes from the base
        // panel.
        m_btnBuyWithDiamonds.Button.SetAlphaForAllStates(fAlpha);
        BtnClose.SetAlphaForAllStates(fAlpha);
    }

    public override void Update(FixedPoint fDeltaTime)
    {
        // The base update runs first, and the item refresh runs before layout, so positions use
        // the current sizes.
        base.Update(fDeltaTime);
        UpdateSelectedItem();
        UpdatePanel(fDeltaTime);

        m_lockedEntitiesManager.Update();
    }
}
