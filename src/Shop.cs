/*
 * Runs a shop panel that shows one marketplace item at a time, with four stat rows of five upgrade
 * levels each, and lets the player unlock a locked item or buy the next level of the selected stat
 * with gold or diamonds. Update runs every frame: it follows a master panel or feeds input,
 * refreshes the shop-offer banner, then calls UpdateSelectedItem and UpdatePanel. Setting
 * SelectedItem loads the item's data and funnels into UpdateSelectedItem, which loads the upgrade
 * table when the item changes and calls UpdateUpgrades to recolour the bars, compute discounted
 * prices and fill the titles. The two buy handlers change the item's availability or a stat's
 * level, deduct currency and record each purchase. Those records are posted when the panel is
 * hidden and cleared when it is shown again.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Obfuscation(ApplyToMembers = false)]
public class Shop : Panel
{
	protected Stage m_stage;

	/// <summary>
	/// Currency textures shared with other panels; in this class index 0 is used for diamonds, 1
	/// for gold and 2 for the disabled gold icon.
	/// </summary>
	protected FastTexture[] m_texCurrency;
	protected FastTexture[] m_texShopTextures;
	protected FastTexture[] m_texBigUpgradeIcons;
	protected FastTexture[] m_texSmallUpgradeIcons;
	/// <summary>
	/// Item pictures, indexed through EShopTextures by GetItemMainTexture.
	/// </summary>
	protected FastTexture[] m_texItemPics;
	protected AudioClip m_sndUpgrade;
	protected AudioClip m_sndUnlock;
	protected AudioClip m_sndMenuClick;
	protected ButtonWithPrice m_btnBuyWithGold;
	protected ButtonWithPrice m_btnBuyWithDiamonds;
	protected Sprite2D m_spriteCrossGold;
	protected Sprite2D m_spriteOldGold;
	protected Text m_textOldGold;
	protected Sprite2D m_spriteCrossDiamonds;
	protected Sprite2D m_spriteOldDiamonds;
	protected Text m_textOldDiamonds;
	protected Sprite2D m_spriteItem;
	protected Sprite2D m_spriteNextUpgrade;
	/// <summary>
	/// One stat icon per stat row; its texture is replaced in UpdateUpgrades according to the row's
	/// stat type.
	/// </summary>
	protected Sprite2D[] m_spriteUpgrades;
	/// <summary>
	/// Indexed [stat row, level], 4 by 5; UpdateUpgrades gives each bar an owned, affordable or
	/// neither texture.
	/// </summary>
	protected Sprite2D[,] m_spriteUpgradeBars;
	/// <summary>
	/// Highlight drawn over the selected stat row; UpdateSelectedItem moves it to that row's hit
	/// rectangle centre.
	/// </summary>
	protected Sprite2D m_spriteUpgradeSelection;
	protected Sprite2D m_spriteUnlockNow;
	protected Text m_textUpdateTip;
	protected Sprite2D m_spriteUpdateTipBg;
	protected Text m_textLoading;
	protected InfoText m_textNextUpgradeDescription;
	protected Text m_textNextUpgradeTitle;
	protected Text[] m_textUpgrades;
	protected Sprite2D m_spriteStarsReq;
	protected Text m_textLvlRequirementNumber;
	protected World m_world;
	protected ItemDataManager m_itemManager;
	/// <summary>
	/// Upgrade definitions (names, prices, star requirements, descriptions) of the loaded item; it
	/// is reassigned only when UpdateSelectedItem sees the item number change.
	/// </summary>
	protected ItemUpgrade m_selectedItemUpgrades;
	/// <summary>
	/// Four hit rectangles, one per stat row. Their size is fixed in the constructor and their
	/// centres are reset by UpdateSelectableRectangles on every UpdateSelectedItem.
	/// </summary>
	protected FixedRect[] m_rectUpgradeAreas;
	protected FixedPoint m_fHorizontalPosition;
	/// <summary>
	/// Enum value of the item whose upgrade table is loaded. UpdateSelectedItem compares it with
	/// the current item to decide whether to reload, so the starting -1 forces a load on the first
	/// pass.
	/// </summary>
	protected int m_nSelectedItemNum = -1;
	/// <summary>
	/// Chooses between unlock pricing and stat-level pricing in both buy handlers; it is kept in
	/// step with the item's Available flag by UpdateBuyButton and UnlockItem.
	/// </summary>
	protected bool m_bSelectedItemLocked;
	protected UpgradableItemData m_SelectedItemData;
	/// <summary>
	/// Stat at m_nSelectedStatNum, or null when no row is selected; the buy handlers raise its
	/// Level directly.
	/// </summary>
	protected UpgradableItemData.Stat m_selectedItemStat;
	/// <summary>
	/// Price computed by the most recent buy handler, after any shop-offer discount; it is compared
	/// against the player's balance.
	/// </summary>
	protected int m_nItemPrice;
	/// <summary>
	/// Selected stat row, 0 to 3, or -1 for none; GetUpgradeDescription, UpdateUpgrades and the
	/// layout code all branch on -1.
	/// </summary>
	protected int m_nSelectedStatNum;
	protected FixedVector2[] m_vNextUpgradePicOffsets;
	/// <summary>
	/// One-shot flag so that the first UpdatePanel call does the initial description, alpha and
	/// alignment setup.
	/// </summary>
	protected bool m_bPostUpdateDone;
	protected ShopInput m_shopInput;
	protected ShopNavigation m_shopNavigation;
	/// <summary>
	/// Raised by the buy handlers when the balance is below the price; they invoke it directly
	/// rather than through a null check.
	/// </summary>
	protected EventHandler m_outOfGoldEvent;
	protected EventHandler m_outOfDiamondsEvent;
	/// <summary>
	/// Raised at the start of every gold purchase attempt that passes the prompt checks, before the
	/// price and balance are checked.
	/// </summary>
	protected EventHandler m_goldEvevt;
	protected EventHandler m_diamondsEvent;
	/// <summary>
	/// Offset from the master panel's centre that this panel keeps while it is locked to that
	/// panel.
	/// </summary>
	protected FixedVector2 m_vLockOffset;
	protected Panel m_masterPanel;
	/// <summary>
	/// Discount for the selected item, or null. It is reloaded only when the selected item changes
	/// (in UpdateUpgrades) and dropped once it has expired.
	/// </summary>
	protected ShopOffer m_shopOffer;

	/// <summary>
	/// Holds the two padlock sprites created in SetupPanel against the panel background; its Update
	/// runs every frame.
	/// </summary>
	protected LockedEntitiesManager m_lockedEntitiesManager = new LockedEntitiesManager();

	/// <summary>
	/// UpdateUpgrades compares these two fields so that the shop offer is looked up only when the
	/// selection changes.
	/// </summary>
	protected EMarketplaceItem m_eSelectedItem = EMarketplaceItem.Unknown;
	protected EMarketplaceItem m_ePreviousSelectedItem = EMarketplaceItem.Unknown;
	/// <summary>
	/// Items unlocked and upgrades bought while the panel is visible; PostOpenGraph publishes them
	/// on hide and the Visible setter replaces both lists on show.
	/// </summary>
	protected List<EMarketplaceItem> m_eUnlockedItems = new List<EMarketplaceItem>();
	protected List<OpenGraphItemUpgrade> m_openGraphItemUpgrades = new List<OpenGraphItemUpgrade>();

	protected Sprite2D m_spriteShopOfferBanner;
	protected Sprite2D m_spriteShopOfferCurrency;
	protected Text m_textShopOfferTimer;
	/// <summary>
	/// Writes the offer's remaining time into the timer text each frame the banner is shown.
	/// </summary>
	private TimerTextUpdater m_textShopOfferTimerUpdater;
	protected Text m_textShopOfferDiscount;
	protected SharedPanelsElements m_sharedElements;
	protected CommonElements m_commonElements;

	/// <summary>
	/// Snapshot of one purchased stat level for later publishing. The buy handlers increment the
	/// level before creating it, so m_nUpgradeLvl holds the newly reached level.
	/// </summary>
	protected class OpenGraphItemUpgrade
	{
		public EMarketplaceItem m_eItem;
		public EStatType m_eStatType;
		public int m_nUpgradeLvl;
		public int m_nMoneyPaid;
		public bool m_bPaidGold;
		public UpgradableItemData m_itemData;

		public OpenGraphItemUpgrade(EMarketplaceItem eItem, UpgradableItemData.Stat stat, int nMoneyPaid, bool bPaidGold, UpgradableItemData itemData)
		{
			m_eItem = eItem;
			m_eStatType = stat.Type;
			m_nUpgradeLvl = stat.Level;
			m_nMoneyPaid = nMoneyPaid;
			m_bPaidGold = bPaidGold;
			m_itemData = itemData;
		}
	}

	/// <summary>
	/// The base panel is 680 by 290 units scaled by FixNoStretch, with a blank title and the common
	/// close-button texture.
	/// </summary>
	public Shop(Stage stage, CommonElements commonElements, SharedPanelsElements sharedPanelsElements, int nDepth, ShopElements shopElements, AudioClip sndMenuClick) : base(stage, commonElements, (FixedPoint)680f * Stage.FixNoStretch, (FixedPoint)290f * Stage.FixNoStretch, " ", commonElements.m_texBtnX, nDepth)
	{
		m_stage = stage;
		m_world = stage.Game.World;
		m_itemManager = stage.Game.SharedState.ItemManager;
		m_sharedElements = sharedPanelsElements;
		m_commonElements = commonElements;
		m_sndMenuClick = sndMenuClick;

		m_texCurrency = commonElements.m_texCurrency;
		m_texShopTextures = shopElements.m_texShopTextures;
		m_texSmallUpgradeIcons = shopElements.m_texSmallUpgradeIcons;
		m_texBigUpgradeIcons = shopElements.m_texBigUpgradeIcons;
		m_texItemPics = shopElements.m_texShopItemPics;
		m_sndUnlock = sharedPanelsElements.m_sndUnlock;
		m_sndUpgrade = sharedPanelsElements.m_sndUpgrade;
		// SetupPanel must run before the loop below, because the hit rectangles take their size
		// from the selection sprite that SetupPanel creates; it is placed two depth steps above
		// the base panel.
		SetupPanel(stage, nDepth + 2);

		// Only the rectangle sizes are set here; UpdateSelectableRectangles positions them on the
		// stat rows.
		m_rectUpgradeAreas = new FixedRect[4];
		for (int i = 0; i < 4; i++) {
			m_rectUpgradeAreas[i] = new FixedRect(0, 0, m_spriteUpgradeSelection.Width * Global.Consts.Shop.StatsSelectorWidthMult, m_spriteUpgradeSelection.Height);
		}

		// Sets the on-screen position the base panel uses when the shop is visible.
		VisiblePanelPos = GetOriginalCenterPos();
	}

	/// <summary>
	/// The event name is used as it stands; subscribers are called from BuyWithGoldAction before
	/// the balance is checked.
	/// </summary>
	public event EventHandler GoldEvevt
	{
		add { m_goldEvevt += value; }
		remove { m_goldEvevt -= value; }
	}

	/// <summary>
	/// Subscribers are called from BuyWithDiamondsAction before the price is computed.
	/// </summary>
	public event EventHandler DiamondsEvent
	{
		add { m_diamondsEvent += value; }
		remove { m_diamondsEvent -= value; }
	}

	public FixedRect[] UpgradeAreas
	{
		get { return m_rectUpgradeAreas; }
		set { m_rectUpgradeAreas = value; }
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

	public int SelectedStatNum
	{
		get { return m_nSelectedStatNum; }
		set { m_nSelectedStatNum = value; }
	}

    public ShopInput ShopInput
	{
		get { return m_shopInput; }
		set { m_shopInput = value; }
	}

	public ShopNavigation ShopNavigation
	{
		get { return m_shopNavigation; }
		set { m_shopNavigation = value; }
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

	public Panel MasterPanel
	{
		get { return m_masterPanel; }
		set { m_masterPanel = value; }
	}

	/// <summary>
	/// Setting the item also resolves its data, syncs the navigation dots and the per-side
	/// remembered index, and refreshes the panel at once instead of waiting for the next Update.
	/// </summary>
	public EMarketplaceItem SelectedItem
	{
		get { return m_eSelectedItem; }
		set
		{
			m_eSelectedItem = value;
			// The cast with as yields null for items whose data is not UpgradableItemData; the
			// rest of the class dereferences this field without a check.
			m_SelectedItemData = m_stage.Game.SharedState.ItemManager.GetItemData(m_eSelectedItem) as UpgradableItemData;

			// Navigation becomes null after LockToMasterPanel, and this whole sync, including the
			// saved per-side index, is skipped in that case.
			if (m_shopNavigation != null) {
				int selectedItem = m_shopInput.GetIndexOfItem(m_eSelectedItem);
				m_shopNavigation.SelectedItem = selectedItem;

				if (m_stage.Game.SharedState.Side == ESide.Order) {
					// The index is saved separately per side, so each side reopens on its own last
					// item.
					m_stage.Game.SharedState.OrderUpgradesItemIndex = selectedItem;
				} else {
					m_stage.Game.SharedState.ChaosUpgradesItemIndex = selectedItem;
				}
			}
			UpdateSelectedItem();
		}
	}

	public override bool Visible
	{
		get
		{
			return base.Visible;
		}
		set
		{
			// The base visibility is set first because UpdateUpgrades reads Visible when deciding
			// whether to show the selection highlight.
			base.Visible = value;
			UpdateUpgrades();
			if (value == false) {
				// Hiding publishes everything bought during this showing; showing starts fresh
				// lists so nothing is published twice.
				PostOpenGraph();
			} else {
				//reset the opengraph items to show
				m_eUnlockedItems = new List<EMarketplaceItem>();
				m_openGraphItemUpgrades = new List<OpenGraphItemUpgrade>();
			}
		}
	}

	public Game Game
	{
		get
		{
			return m_stage.Game;
		}
	}

	public void PlayClickSound()
	{
		m_stage.Game.SoundPlayer.PlayOneShot(m_sndMenuClick);
	}

	/// <summary>
	/// Creates every sprite and text once, with depths relative to nDepth. Most stay invisible
	/// (alpha 0) until UpdatePanel, UpdateUpgrades or UpdateSelectedItem show them.
	/// </summary>
	protected void SetupPanel(Stage stage, int nDepth)
	{
		World world = stage.Game.World;

		//UpdateTip---start
		m_spriteUpdateTipBg = stage.Game.World.Sprites.Create();
		m_spriteUpdateTipBg.Texture = m_commonElements.m_texTitleBg;
		m_spriteUpdateTipBg.ResizeToTextureFixNoStretch();
		m_spriteUpdateTipBg.Width *= 1.3f;
		m_spriteUpdateTipBg.Height *= 0.8f;
		m_spriteUpdateTipBg.Colour = Color.black;
		m_spriteUpdateTipBg.Alpha = 0.3f;
		m_spriteUpdateTipBg.Depth = nDepth + 4;

		m_textUpdateTip = stage.Game.World.Texts.Create();
		m_textUpdateTip.Font = m_commonElements.FontSmall;
		m_textUpdateTip.Depth = nDepth + 5;

		// Text colour depends on the player's side.
		m_textUpdateTip.Colour = (stage.Game.SharedState.Side == ESide.Order ?
								Global.Consts.UI.FontColour.OrderPanelTitleTextColour :
								Global.Consts.UI.FontColour.ChaosPanelTitleTextColour);
		// The tip appears only when the loaded scene name contains EndGame; otherwise background
		// and text get alpha 0, though Update still positions them every frame.
		if(Application.loadedLevelName.Contains("EndGame")){
			
			// Fixed tip string shown at half scale.
			m_textUpdateTip.Value = "提示:你需要升级,赢得战斗!";
			m_textUpdateTip.Scale = 0.5f;
			m_textUpdateTip.ResizeToFitTextFixNoStretch();
        }else{
			m_spriteUpdateTipBg.Alpha = 0;
			m_textUpdateTip.Alpha = 0;
		}
		//UpdateTip---end

		m_spriteUpgradeSelection = world.Sprites.Create();
		m_spriteUpgradeSelection.Texture = m_texShopTextures[0];
		m_spriteUpgradeSelection.ResizeToTextureFixNoStretch();
		m_spriteUpgradeSelection.Width *= Global.Consts.Shop.StatsSelectorWidthMult;

		m_spriteUpgradeSelection.Depth = nDepth;
		m_spriteUpgradeSelection.Alpha = 0f;

		// Badge shown for locked items when no discount applies.
		m_spriteUnlockNow = world.Sprites.Create();
		m_spriteUnlockNow.Texture = m_texShopTextures[9];
		m_spriteUnlockNow.ResizeToTextureFixNoStretch();
		m_spriteUnlockNow.Depth = nDepth + 1;
		m_spriteUnlockNow.Alpha = 0f;

		// All bars start with texture index 1, the same texture UpdateUpgrades uses for a level
		// that is neither owned nor affordable.
		m_spriteUpgradeBars = new Sprite2D[4, 5];
		m_spriteUpgrades = new Sprite2D[4];
		m_textUpgrades = new Text[4];

		for (int i = 0; i < 4; i++) {
			m_spriteUpgrades[i] = world.Sprites.Create();
			m_spriteUpgrades[i].Texture = m_texSmallUpgradeIcons[0];
			m_spriteUpgrades[i].ResizeToTextureFixNoStretch();
			m_spriteUpgrades[i].Depth = nDepth + 1;

			m_textUpgrades[i] = world.Texts.Create();
			m_textUpgrades[i].Font = m_commonElements.FontSmall;
			m_textUpgrades[i].Depth = nDepth + 1;
			m_textUpgrades[i].Scale = 0.75f;
			m_textUpgrades[i].Colour = Global.Consts.UI.FontColour.OrderMenuInfoTextColour;
			// Left empty here; UpdateUpgrades fills it with the stat name and value.
			m_textUpgrades[i].Value = string.Empty;
			m_textUpgrades[i].ResizeToFitTextFixNoStretch();

			for (int j = 0; j < 5; j++) {
				m_spriteUpgradeBars[i, j] = world.Sprites.Create();
				m_spriteUpgradeBars[i, j].Texture = m_texShopTextures[1];
				m_spriteUpgradeBars[i, j].ResizeToTextureFixNoStretch();
				m_spriteUpgradeBars[i, j].Depth = nDepth + 1;
			}				
		}

		m_textNextUpgradeTitle = world.Texts.Create();
		m_textNextUpgradeTitle.Font = m_commonElements.FontSmall;
		m_textNextUpgradeTitle.Depth = nDepth + 1;
		m_textNextUpgradeTitle.Scale = 0.8f;
		m_textNextUpgradeTitle.Colour = Global.Consts.UI.FontColour.OrderMenuInfoTextColour;
		m_textNextUpgradeTitle.Value = string.Empty;

		// The description box is a third of the panel wide (background width / 3.3) and 180 scaled
		// units tall; with a 680-unit background that is about 206 units wide.
		FixedVector2 vSize = new FixedVector2(SpritePanelBackground.Width / (FixedPoint)3.3f, (FixedPoint)180 * Stage.FixNoStretch);
		m_textNextUpgradeDescription = new InfoText(world, m_commonElements.FontSmall, stage.Game.SharedState.Side, Global.Consts.UI.Helper.Scale.OrderDescFinal);
		m_textNextUpgradeDescription.RowSpacingMult = 0.92f;
		// Placeholder text at alpha 0; the first UpdatePanel replaces it with the real description
		// and sets alpha to 1.
		m_textNextUpgradeDescription.SetText(FixedVector2.zero, vSize, "test");
		m_textNextUpgradeDescription.SetDepth(nDepth);
		m_textNextUpgradeDescription.SetColour(Global.Consts.UI.FontColour.OrderMenuInfoTextColour);
		m_textNextUpgradeDescription.SetAlpha(0f);

		m_spriteNextUpgrade = world.Sprites.Create();
		m_spriteNextUpgrade.Texture = m_texBigUpgradeIcons[0];
		m_spriteNextUpgrade.ResizeToTextureFixNoStretch();
		m_spriteNextUpgrade.Depth = nDepth + 1;
		m_spriteNextUpgrade.Scale = 0.9f;

		m_spriteItem = world.Sprites.Create();
		m_spriteItem.Texture = m_texItemPics[0];
		m_spriteItem.ResizeToTextureFixNoStretch();
		m_spriteItem.Depth = nDepth;

		// Table of per-icon positions in unscaled screen units, grouped five to a block after the
		// first fifteen.
		m_vNextUpgradePicOffsets = new FixedVector2[]
		{
			new FixedVector2(645f, 273.5f),
			new FixedVector2(645f, 273.5f),
			new FixedVector2(645f, 273.5f),
			new FixedVector2(645f, 273.5f),
			new FixedVector2(645f, 273.5f),
			new FixedVector2(645f, 267.5f),
			new FixedVector2(645f, 267.5f),
			new FixedVector2(645f, 267.5f),
			new FixedVector2(645f, 267.5f),
			new FixedVector2(645f, 267.5f),
			new FixedVector2(642f, 275.5f),
			new FixedVector2(648f, 273f),
			new FixedVector2(648f, 273.5f),
			new FixedVector2(648f, 273.5f),
			new FixedVector2(649.5f, 271.5f),

			new FixedVector2(642f, 273.5f),
			new FixedVector2(654f, 273.5f),
			new FixedVector2(647.5f, 273.5f),
			new FixedVector2(643.0f, 273.5f),
			new FixedVector2(647.0f, 273.5f),

			new FixedVector2(631, 281),
			new FixedVector2(631, 277),
			new FixedVector2(634.5f, 271),
			new FixedVector2(634.5f, 271.0f),
			new FixedVector2(636.5f, 268.5f),

			new FixedVector2(644.5f, 279),
			new FixedVector2(644.5f, 274.5f),
			new FixedVector2(644.5f, 272.5f),
			new FixedVector2(644.5f, 270.5f),
			new FixedVector2(647.5f, 267.0f),

			new FixedVector2(644.5f, 268.5f),
			new FixedVector2(642.5f, 269.0f),
			new FixedVector2(645.5f, 270.0f),
			new FixedVector2(648f, 268.5f),
			new FixedVector2(645f, 264.5f),

			new FixedVector2(649f, 275.5f),
			new FixedVector2(649f, 275.5f),
			new FixedVector2(649f, 275.5f),
			new FixedVector2(649f, 275.5f),
			new FixedVector2(642f, 268f),

			new FixedVector2(649f, 286f),
			new FixedVector2(649f, 279f),
			new FixedVector2(649f, 273.5f),
			new FixedVector2(649f, 273.5f),
			new FixedVector2(647f, 256f),

			new FixedVector2(646f, 277.5f),
			new FixedVector2(646f, 277.5f),
			new FixedVector2(646f, 277.5f),
			new FixedVector2(646, 270f),
			new FixedVector2(649f, 276f),

			new FixedVector2(657.5f, 265f),
			new FixedVector2(645f, 268),
			new FixedVector2(653, 268.5f),
			new FixedVector2(651, 269.5f),
			new FixedVector2(652, 267.5f),

			new FixedVector2(643.5f, 278f),
			new FixedVector2(641, 271),
			new FixedVector2(643.5f, 270.5f),
			new FixedVector2(644, 271.5f),
			new FixedVector2(650.5f, 272),
		};

		// Each x is scaled for screen size, and each y is made relative to the upgrade panel's
		// final Y before scaling.
		for (int i = 0; i < (m_vNextUpgradePicOffsets.Length); i++) {
			m_vNextUpgradePicOffsets[i].x *= Stage.FixNoStretch;
			m_vNextUpgradePicOffsets[i].y = (m_vNextUpgradePicOffsets[i].y - Global.Consts.Shop.UpgradePanel.FinalPosY) * Stage.FixNoStretch;
		}

		// Only the gold button gets a disabled look, which matches UpdateLvlRequirement toggling
		// Enabled on the gold button alone.
		m_btnBuyWithGold = new ButtonWithPrice(world, RelatedButtons, m_texShopTextures[5], m_texCurrency[1],
			m_commonElements.FontMain, Global.Consts.UI.FontColour.OrderGoldCurrency, 0.8f, nDepth);
		m_btnBuyWithGold.SetupDisabledState(m_texShopTextures[6], m_texCurrency[2], Global.Consts.UI.FontColour.OrderGoldCurrencyDisabled);
		// Button clicks go to the buy handlers below.
		m_btnBuyWithGold.Button.OnClickEvent += BuyWithGoldAction;

		m_btnBuyWithDiamonds = new ButtonWithPrice(world, RelatedButtons, m_texShopTextures[4], m_texCurrency[0],
			m_commonElements.FontMain, Global.Consts.UI.FontColour.OrderDiamondsCurrency, 0.8f, nDepth);
		m_btnBuyWithDiamonds.Button.OnClickEvent += BuyWithDiamondsAction;

		m_spriteStarsReq = world.Sprites.Create();
		m_spriteStarsReq.Texture = m_texShopTextures[7];
		m_spriteStarsReq.ResizeToTextureFixNoStretch();
		m_spriteStarsReq.Depth = nDepth + 2;

		m_textLvlRequirementNumber = world.Texts.Create();
		m_textLvlRequirementNumber.Font = m_commonElements.FontSmall;
		m_textLvlRequirementNumber.Depth = nDepth + 3;
		m_textLvlRequirementNumber.Scale = 0.6f;
		m_textLvlRequirementNumber.Colour = Global.Consts.UI.FontColour.OrderStarsRequired;
		// Placeholder value; ShowLvlRequirements overwrites it with the real star requirement.
		m_textLvlRequirementNumber.Value = "10";
		m_textLvlRequirementNumber.ResizeToFitTextFixNoStretch();

		// Two padlock sprites are placed one sixth of the background width to the left and right
		// of its centre, then handed to the locked-entities manager together with the background.
		Sprite2D spriteLock = world.Sprites.Create();
		spriteLock.Texture = m_texShopTextures[8];
		spriteLock.ResizeToTextureFixNoStretch();
		spriteLock.Depth = nDepth + 1;
		spriteLock.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2(-SpritePanelBackground.Width / (FixedPoint)6, 0);
		m_lockedEntitiesManager.Lock(spriteLock, SpritePanelBackground);

		spriteLock = world.Sprites.Create();
		spriteLock.Texture = m_texShopTextures[8];
		spriteLock.ResizeToTextureFixNoStretch();
		spriteLock.Depth = nDepth + 1;
		spriteLock.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2(SpritePanelBackground.Width / (FixedPoint)6, 0);
		m_lockedEntitiesManager.Lock(spriteLock, SpritePanelBackground);

		// Input reads the stylus and calls back into this shop; navigation draws the item dots,
		// and LockToMasterPanel later destroys it.
		m_shopInput = new ShopInput(this, stage.Game.Stylus, stage.Game.SharedState.Side);
		m_shopNavigation = new ShopNavigation(stage.Game.World, m_texShopTextures, nDepth + 1);


		// Offer banner: its size here is only a starting value, because UpdateSpecialOfferTimer
		// recomputes the width each frame it is shown.
		m_spriteShopOfferBanner = m_world.Sprites.Create();
		m_spriteShopOfferBanner.Texture = m_sharedElements.m_texSpecialOfferTimerBox;
		m_spriteShopOfferBanner.ResizeToTextureFix();
		m_spriteShopOfferBanner.Height *= 0.6f;
		m_spriteShopOfferBanner.Width += 120 * Stage.FixX;
		m_spriteShopOfferBanner.Depth = nDepth + 3;

		m_spriteShopOfferCurrency = m_world.Sprites.Create();
		m_spriteShopOfferCurrency.Texture = m_commonElements.m_texCurrency[1];
		m_spriteShopOfferCurrency.ResizeToTextureFix();
		m_spriteShopOfferCurrency.Width += 120 * Stage.FixX;
		m_spriteShopOfferCurrency.Depth = nDepth + 4;
		m_spriteShopOfferCurrency.Scale = 0.45f;

		m_textShopOfferDiscount = m_world.Texts.Create();
		m_textShopOfferDiscount.Font = m_commonElements.FontMain;
		m_textShopOfferDiscount.Colour = (stage.Game.SharedState.Side == ESide.Order ?
				Global.Consts.UI.FontColour.OrderPanelTitleTextColour :
				Global.Consts.UI.FontColour.ChaosPanelTitleTextColour);
		m_textShopOfferDiscount.Value = string.Empty;
		m_textShopOfferDiscount.ResizeToFitTextFix();
		m_textShopOfferDiscount.Depth = nDepth + 4;
		m_textShopOfferDiscount.Scale = 0.75f;

		m_textShopOfferTimer = m_world.Texts.Create();
		m_textShopOfferTimer.Font = m_commonElements.FontMain;
		m_textShopOfferTimer.Colour = (stage.Game.SharedState.Side == ESide.Order ?
										Global.Consts.UI.FontColour.OrderPanelTitleTextColour :
										Global.Consts.UI.FontColour.ChaosPanelTitleTextColour);
		m_textShopOfferTimer.Value = string.Empty;
		m_textShopOfferTimer.ResizeToFitTextFix();
		m_textShopOfferTimer.Depth = nDepth + 4;
		m_textShopOfferTimer.Scale = 0.75f;
		// Timer text is formatted in days, hours and minutes by the updater.
		m_textShopOfferTimerUpdater = new TimerTextUpdater(m_textShopOfferTimer, TimerTextUpdater.TimeFormat.DaysMinutesHours);


		// Old-price elements (icon, number and a cross sprite) for each currency; they are shown
		// only when a shop offer changes a price, to display the undiscounted value struck
		// through.
		m_textOldGold = m_world.Texts.Create();
		m_textOldGold.Font = m_commonElements.FontSmall;
		m_textOldGold.Colour = Global.Consts.UI.FontColour.OrderMenuInfoTextColour;
		m_textOldGold.Value = string.Empty;
		m_textOldGold.ResizeToFitTextFix();
		m_textOldGold.Depth = nDepth + 4;
		m_textOldGold.Scale = 0.72f;

		m_spriteOldGold = m_world.Sprites.Create();
		m_spriteOldGold.Texture = m_commonElements.m_texCurrency[1];
		m_spriteOldGold.ResizeToTextureFix();
		m_spriteOldGold.Depth = nDepth + 4;
		m_spriteOldGold.Scale = 0.32f;

		m_spriteCrossGold = m_world.Sprites.Create();
		m_spriteCrossGold.Texture = m_sharedElements.m_texPurchasePanelPics[3];
		m_spriteCrossGold.ResizeToTextureFix();
		m_spriteCrossGold.Depth = nDepth + 5;


		m_textOldDiamonds = m_world.Texts.Create();
		m_textOldDiamonds.Font = m_commonElements.FontSmall;
		m_textOldDiamonds.Colour = Global.Consts.UI.FontColour.OrderMenuInfoTextColour;
		m_textOldDiamonds.Value = string.Empty;
		m_textOldDiamonds.ResizeToFitTextFix();
		m_textOldDiamonds.Depth = nDepth + 4;
		m_textOldDiamonds.Scale = 0.72f;

		m_spriteOldDiamonds = m_world.Sprites.Create();
		m_spriteOldDiamonds.Texture = m_commonElements.m_texCurrency[0];
		m_spriteOldDiamonds.ResizeToTextureFix();
		m_spriteOldDiamonds.Depth = nDepth + 4;
		m_spriteOldDiamonds.Scale = 0.32f;

		m_spriteCrossDiamonds = m_world.Sprites.Create();
		m_spriteCrossDiamonds.Texture = m_sharedElements.m_texPurchasePanelPics[3];
		m_spriteCrossDiamonds.ResizeToTextureFix();
		m_spriteCrossDiamonds.Depth = nDepth + 5;
	}

	public FixedVector2 GetOriginalCenterPos()
	{
		// Horizontally centred; vertically 260 units scaled by FixY.
		return new FixedVector2(Stage.ScreenWidth / 2, 260 * Stage.FixY);
	}

	/// <summary>
	/// Axis-aligned test against the item picture's unscaled width and height around its centre;
	/// the strict comparison means a point exactly on the edge is a miss.
	/// </summary>
	public bool IsClickOnPicture(FixedVector2 vClickPos)
	{
		FixedVector2 vStart = (vClickPos - m_spriteItem.CenterPos);
		bool bClick = MathFixed.Abs(vStart.x) < m_spriteItem.Width / 2 && MathFixed.Abs(vStart.y) < m_spriteItem.Height / 2;

		return bClick;
	}

	/// <summary>
	/// Returns the row whose rectangle contains the point; if rectangles overlap, the one whose
	/// centre Y is nearest wins, and -1 means none. Example: rows centred at y 100 and 140 both
	/// containing y 125 give distances 25 and 15, so the second row is returned.
	/// </summary>
	public int GetClickedOnRectangleNum(FixedVector2 vClickPos)
	{
		int nRow = -1;
		FixedPoint yMinDist = FixedPoint.MaxValue;
		for (int i = 0; i < m_rectUpgradeAreas.Length; i++) {
			FixedPoint dist = MathFixed.Abs(m_rectUpgradeAreas[i].center.y - vClickPos.y);
			if (m_rectUpgradeAreas[i].Contains(vClickPos) && dist < yMinDist) {
				nRow = i;
				yMinDist = dist;
			}
		}
		return nRow;
	}

	/// <summary>
	/// Gold purchase. It prices either the unlock or the selected stat's next level, applies any
	/// offer discount, checks the balance, then applies the change, pays, records it for publishing
	/// and reports the transaction to the server.
	/// </summary>
	protected void BuyWithGoldAction(object sender, EventArgs e)
	{
		// While the OpenPromptPanel pref is 0, clicks are ignored unless one of the three
		// CampaignMap flags is set.
		if (PlayerPrefs.HasKey("OpenPromptPanel") && PlayerPrefs.GetInt("OpenPromptPanel") == 0
			&& !CampaignMap.m_maskAnimation2 && !CampaignMap.m_maskAnimation3 && !CampaignMap.m_openArea) {
			return;
		}
		// Under the same pref, only one click passes: the first sets Onlyone to 1, and later
		// clicks return here.
		if (PlayerPrefs.HasKey("OpenPromptPanel") && PlayerPrefs.GetInt("OpenPromptPanel") == 0) {
			if (PlayerPrefs.HasKey("Onlyone") && PlayerPrefs.GetInt("Onlyone") == 1) {
				return;
			}
			PlayerPrefs.SetInt("Onlyone", 1);
		}
		Debug.Log("buy with Gold");
		xmAnalytics.ClickUseCoinsBtn(m_eSelectedItem.ToString());
		// Under the same pref, only stat row 0 of Warrior_Mercenary may be bought.
		if (PlayerPrefs.HasKey("OpenPromptPanel") && PlayerPrefs.GetInt("OpenPromptPanel") == 0) {
			if (m_eSelectedItem != EMarketplaceItem.Warrior_Mercenary || SelectedStatNum != 0) {
				return;
			}
		}
		if (m_goldEvevt != null) {
			m_goldEvevt(sender, e);
		}
		// Nothing is bought or priced when no stat row is selected; only the related buttons are
		// reset.
		if (m_selectedItemStat != null) {
			if (m_bSelectedItemLocked) {
				m_nItemPrice = m_selectedItemUpgrades.UnlockPriceGold;
				m_nItemPrice = (m_shopOffer != null) ? m_shopOffer.GetDiscountedGoldPrice(m_nItemPrice) : m_nItemPrice;
			} else if (m_selectedItemStat.Level < 5) {
				// Prices are indexed by the current level, so a stat at level 2 is charged the
				// level-2 entry to reach level 3.
				m_nItemPrice = m_selectedItemUpgrades.GetStatPriceGold(m_selectedItemStat.Type, m_selectedItemStat.Level);
				m_nItemPrice = (m_shopOffer != null) ? m_shopOffer.GetDiscountedGoldPrice(m_nItemPrice) : m_nItemPrice;
			} else {
				// A stat already at level 5 has no next price, so the gold button is hidden.
				m_btnBuyWithGold.Visible = false;
			}

			if (m_stage.Game.SharedState.PlayerGold.Get() >= m_nItemPrice) {
				if (m_bSelectedItemLocked) {
					Debug.Log("Unlock");
					// Unlocking sets Available first, then UnlockItem clears the lock flag,
					// selects row 0 and refreshes the bars.
					m_SelectedItemData.Available = true;
					UnlockItem();
					m_eUnlockedItems.Add(m_eSelectedItem);
					m_stage.Game.SoundPlayer.PlayOneShot(m_sndUnlock);
					PayGold(m_nItemPrice);

					// The amount is sent negated, as money leaving the player.
					m_stage.Game.MainServerCommunications.SendIngameTransactionMessage("Shop", "Unlock", m_eSelectedItem.ToString(), "-",
						-m_nItemPrice, "Gold");
				} else if (m_selectedItemStat.Level < 5) {
					// The level is raised before the record and server message are built, so both
					// carry the new level, for example "<Type> upgrade 3" after buying from level
					// 2.
					m_selectedItemStat.Level++;
					m_openGraphItemUpgrades.Add(new OpenGraphItemUpgrade(m_eSelectedItem, m_selectedItemStat, m_nItemPrice, true, m_SelectedItemData));
					m_stage.Game.SoundPlayer.PlayOneShot(m_sndUpgrade);
					PayGold(m_nItemPrice);

					m_stage.Game.MainServerCommunications.SendIngameTransactionMessage("Shop", "Upgrade", m_eSelectedItem.ToString(),
						m_selectedItemStat.Type.ToString() + " upgrade " + m_selectedItemStat.Level.ToString(), -m_nItemPrice, "Gold");
				}
				// Refreshes bars, prices and titles to the new level or unlocked state.
				UpdateUpgrades();
			} else {
				m_stage.Game.SoundPlayer.PlayOneShot(m_sndMenuClick);
				// Not enough gold: the out-of-gold handler is invoked and both buy buttons are
				// hidden.
				OutOfGoldEvent(this, null);
				HideBuyButtonsAndPrice();
			}
		}
		// Clears the related buttons' state after every attempt that passed the guard checks.
		RelatedButtons.Reset();
	}

	/// <summary>
	/// Diamond purchase. It follows the same guards and steps as the gold handler, with these
	/// differences: diamond prices, an extra unlock analytics call, and the buttons are re-shown
	/// and reset only on success, while on failure they stay as they are.
	/// </summary>
	protected void BuyWithDiamondsAction(object sender, EventArgs e)
	{
		Debug.LogError(PlayerPrefs.GetInt("Onlyone"));
		if (PlayerPrefs.HasKey("OpenPromptPanel") && PlayerPrefs.GetInt("OpenPromptPanel") == 0
			&& !CampaignMap.m_maskAnimation2 && !CampaignMap.m_maskAnimation3 && !CampaignMap.m_openArea) {
			return;
		}
		if (PlayerPrefs.HasKey("OpenPromptPanel") && PlayerPrefs.GetInt("OpenPromptPanel") == 0) {
			if (PlayerPrefs.HasKey("Onlyone") && PlayerPrefs.GetInt("Onlyone") == 1) {
				return;
			}
			PlayerPrefs.SetInt("Onlyone", 1);
		}
		Debug.Log("Buy with diamond");
		xmAnalytics.ClickUseCrystalBtn(m_eSelectedItem.ToString());
		if (PlayerPrefs.HasKey("OpenPromptPanel") && PlayerPrefs.GetInt("OpenPromptPanel") == 0) {
			if (m_eSelectedItem != EMarketplaceItem.Warrior_Mercenary || SelectedStatNum != 0) {
				return;
			}
		}
		if (m_diamondsEvent != null) {
			m_diamondsEvent(sender, e);
		}

		// Unlike the gold handler, this pricing is not wrapped in a check for a selected stat.
		if (m_bSelectedItemLocked) {
			m_nItemPrice = m_selectedItemUpgrades.UnlockPriceDiamonds;
			m_nItemPrice = (m_shopOffer != null) ? m_shopOffer.GetDiscountedDiamondsPrice(m_nItemPrice) : m_nItemPrice;
		} else if (m_selectedItemStat.Level < 5) {
			m_nItemPrice = m_selectedItemUpgrades.GetStatPriceDiamonds(m_selectedItemStat.Type, m_selectedItemStat.Level);
			m_nItemPrice = (m_shopOffer != null) ? m_shopOffer.GetDiscountedDiamondsPrice(m_nItemPrice) : m_nItemPrice;
		} else {
			m_btnBuyWithDiamonds.Visible = false;
		}

		if (m_stage.Game.SharedState.PlayerDiamonds.Get() >= m_nItemPrice) {
			if (m_bSelectedItemLocked) {
				m_SelectedItemData.Available = true;
				Debug.Log("ToUnlock" + m_eSelectedItem.ToString());
				xmAnalytics.at_GameAbusoluteUnlock(m_eSelectedItem.ToString());
				UnlockItem();
				m_eUnlockedItems.Add(m_eSelectedItem);
				m_stage.Game.SoundPlayer.PlayOneShot(m_sndUnlock);
				PayDiamonds(m_nItemPrice);

				m_stage.Game.MainServerCommunications.SendIngameTransactionMessage("Shop", "Unlock", m_eSelectedItem.ToString(), "-", -m_nItemPrice,
					"Diamonds");
			} else if (m_selectedItemStat.Level < 5) {
				// Raised before recording, so the stored and reported level is the new one.
				m_selectedItemStat.Level++;
				m_openGraphItemUpgrades.Add(new OpenGraphItemUpgrade(m_eSelectedItem, m_selectedItemStat, m_nItemPrice, false, m_SelectedItemData));
				m_stage.Game.SoundPlayer.PlayOneShot(m_sndUpgrade);
				PayDiamonds(m_nItemPrice);

				m_stage.Game.MainServerCommunications.SendIngameTransactionMessage("Shop", "Upgrade", m_eSelectedItem.ToString(),
					m_selectedItemStat.Type.ToString() + " upgrade " + m_selectedItemStat.Level.ToString(), -m_nItemPrice, "Diamonds");
			}
			UpdateUpgrades();
			ShowBuyButtonsAndPrice();
			RelatedButtons.Reset();
		} else {
			m_stage.Game.SoundPlayer.PlayOneShot(m_sndMenuClick);
			OutOfDiamondsEvent(this, null);
		}
	}

	/// <summary>
	/// Rows are spaced one fifth-and-a-half of the background height apart, starting 1.35 spacings
	/// in from the edge. Example with height 290: spacing is about 52.7, so row 0 is about -73.8
	/// and row 3 about 84.4 from the background centre.
	/// </summary>
	protected FixedVector2 GetUpgradeBarCenterPos(int nStatNum)
	{
		FixedPoint fSpacing = SpritePanelBackground.Height / 5.5f;
		FixedPoint fDistAlongHeight = fSpacing * ((FixedPoint)nStatNum + 1.35f) - SpritePanelBackground.Height / 2;
		FixedVector2 vPos = SpritePanelBackground.CenterPos + new FixedVector2(0, fDistAlongHeight);

		return vPos;
	}

	/// <summary>
	/// Lays out the panel in one of two ways. For an available item with a selected stat, the
	/// title, icon, buttons and description go in the right third. Otherwise the title, buttons and
	/// unlock badge sit under the item picture in the left third.
	/// </summary>
	protected void UpdatePanelPositions()
	{
		if (m_SelectedItemData.Available && m_nSelectedStatNum != -1) {
			m_textNextUpgradeTitle.CenterPos = SpritePanelBackground.CenterPos +
				new FixedVector2(SpritePanelBackground.Width / 3 + 0 * Stage.FixNoStretch, 0 * Stage.FixNoStretch - SpritePanelBackground.Height / 4);
			m_spriteNextUpgrade.CenterPos = SpritePanelBackground.CenterPos +
				new FixedVector2(SpritePanelBackground.Width / 3 + 0 * Stage.FixNoStretch, 0 * Stage.FixNoStretch + SpritePanelBackground.Height / 8 -
				m_spriteNextUpgrade.Height * m_spriteNextUpgrade.Scale / 2);
			m_btnBuyWithGold.CenterPos = SpritePanelBackground.CenterPos +
				new FixedVector2(SpritePanelBackground.Width / 3 + 50 * Stage.FixNoStretch, SpritePanelBackground.Height / 2 + 0 * Stage.FixNoStretch);
			m_btnBuyWithDiamonds.CenterPos = SpritePanelBackground.CenterPos +
				new FixedVector2(SpritePanelBackground.Width / 3 - 62 * Stage.FixNoStretch, SpritePanelBackground.Height / 2 + 0 * Stage.FixNoStretch);
			m_textNextUpgradeDescription.CenterPos = SpritePanelBackground.CenterPos +
				new FixedVector2(SpritePanelBackground.Width / 3 + 0 * Stage.FixNoStretch, 80 * Stage.FixNoStretch);
		} else {
			// Halfway between the background's top edge and the item picture's top edge, plus 12
			// scaled units. Example: top edges at 115 and 210 give 162.5 + 12.
			FixedPoint fUpperBound = 12 * Stage.FixY + (SpritePanelBackground.CenterPos.y - SpritePanelBackground.Height / 2 + m_spriteItem.CenterPos.y - m_spriteItem.Height / 2) / 2;
			m_textNextUpgradeTitle.CenterPos = new FixedVector2(SpritePanelBackground.CenterPos.x - SpritePanelBackground.Width / 3 + 0 * Stage.FixNoStretch, fUpperBound);
			m_btnBuyWithGold.CenterPos = SpritePanelBackground.CenterPos +
				new FixedVector2(-SpritePanelBackground.Width / 3 + 54 * Stage.FixNoStretch, SpritePanelBackground.Height / 2 + 0 * Stage.FixNoStretch);
			m_btnBuyWithDiamonds.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2(-SpritePanelBackground.Width / 3 - 58 * Stage.FixNoStretch, SpritePanelBackground.Height / 2 + 0 * Stage.FixNoStretch);
			m_textNextUpgradeDescription.CenterPos = SpritePanelBackground.CenterPos +
				new FixedVector2(SpritePanelBackground.Width / 3 + 0 * Stage.FixNoStretch, 0 * Stage.FixNoStretch);
			m_spriteUnlockNow.CenterPos = SpritePanelBackground.CenterPos +
				new FixedVector2(-SpritePanelBackground.Width / 3 + 0 * Stage.FixNoStretch, SpritePanelBackground.Height / 2 - m_spriteUnlockNow.Height * m_spriteUnlockNow.Scale / 2 - 20 * Stage.FixNoStretch);
		}
		// The star requirement number sits on the gold button, nudged differently for each side.
		m_textLvlRequirementNumber.CenterPos = m_btnBuyWithGold.CenterPos +
				((m_stage.Game.SharedState.Side == ESide.Order) ? new FixedVector2(1 * Stage.FixNoStretch, 1 * Stage.FixNoStretch) :
																new FixedVector2(-1 * Stage.FixNoStretch, 4 * Stage.FixNoStretch));
		m_spriteStarsReq.CenterPos = m_btnBuyWithGold.CenterPos + new FixedVector2(0 * Stage.FixNoStretch, 0 * Stage.FixNoStretch);
		m_spriteItem.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2(-SpritePanelBackground.Width / 3, 0);

		// Centres the group (old-price icon, gap, text) on the gold button. Example: icon 20, gap
		// 2, text 30 gives an offset of -16, so the icon spans -26..-6 and the text -4..26 around
		// the button centre, and the cross is stretched over the whole 52 units from the icon's
		// left edge.
		FixedPoint fGoldContainerWidth = m_spriteOldGold.Width * m_spriteOldGold.Scale;
		FixedPoint fGoldTextWidth = m_textOldGold.Width * m_textOldGold.Scale;
		FixedPoint fShortSpacing = 2 * Stage.FixNoStretch;
		FixedPoint fGoldTotalWidth = fGoldContainerWidth + fShortSpacing + fGoldTextWidth;
		FixedPoint fGoldHorizontalOffset = -(fShortSpacing + fGoldTextWidth) / 2;

		m_spriteOldGold.CenterPos = m_btnBuyWithGold.CenterPos
			+ new FixedVector2(fGoldHorizontalOffset, -30 * Stage.FixNoStretch);
		m_textOldGold.CenterPos = m_spriteOldGold.CenterPos + new FixedVector2(fGoldContainerWidth / 2 + fShortSpacing + fGoldTextWidth / 2,
			4 * Stage.FixNoStretch);
		m_spriteCrossGold.Width = fGoldTotalWidth;
		m_spriteCrossGold.CenterPos = m_spriteOldGold.CenterPos + new FixedVector2(-fGoldContainerWidth / 2 + m_spriteCrossGold.Width / 2, 0);

		// Same centring and strike-through layout for the old diamond price.
		FixedPoint fCrystalsContainerWidth = m_spriteOldDiamonds.Width * m_spriteOldDiamonds.Scale;
		FixedPoint fCrystalsTextWidth = m_textOldDiamonds.Width * m_textOldDiamonds.Scale;
		FixedPoint fCrystalsTotalWidth = fCrystalsContainerWidth + fShortSpacing + fCrystalsTextWidth;
		FixedPoint fCrystalsHorizontalOffset = -(fShortSpacing + fCrystalsTextWidth) / 2;

		m_spriteOldDiamonds.CenterPos = m_btnBuyWithDiamonds.CenterPos
			+ new FixedVector2(fCrystalsHorizontalOffset, -30 * Stage.FixNoStretch);
		m_textOldDiamonds.CenterPos = m_spriteOldDiamonds.CenterPos + new FixedVector2(fCrystalsContainerWidth / 2 + fShortSpacing + fCrystalsTextWidth / 2,
			4 * Stage.FixNoStretch);
		m_spriteCrossDiamonds.Width = fCrystalsTotalWidth;
		m_spriteCrossDiamonds.CenterPos = m_spriteOldDiamonds.CenterPos + new FixedVector2(-fCrystalsContainerWidth / 2 + m_spriteCrossDiamonds.Width / 2, 0);

		// Each stat row is icon, gap, five bars and four bar gaps, centred on the row. Example:
		// icon 20, gap 3, bar 10 and bar gap 2.5 give 83 units, so bar 0 is centred at -13.5 and
		// bar 4 at 36.5.
		FixedPoint fUpgradeBarWidth = m_spriteUpgradeBars[0, 0].Width * m_spriteUpgradeBars[0, 0].Scale;

		for (int i = 0; i < 4; i++) {
			FixedPoint fIconWidth = m_spriteUpgrades[i].Width * m_spriteUpgrades[i].Scale;
			FixedPoint iconSpacing = 2.5f * Stage.FixNoStretch;
			FixedPoint fShortSpace = 3 * Stage.FixNoStretch;
			FixedPoint fTextWidth = m_textUpgrades[i].Width * m_textUpgrades[i].Scale;
			FixedPoint fOneUpgradeStatWidth = fIconWidth + fShortSpace + fUpgradeBarWidth * 5 + iconSpacing * 4;
			FixedVector2 vUpgradeBarCenterPos = GetUpgradeBarCenterPos(i);

			// The text is left-aligned right after the icon, sitting just above the bars.
			m_textUpgrades[i].CenterPos = vUpgradeBarCenterPos + new FixedVector2((fTextWidth - fOneUpgradeStatWidth) / 2 + fIconWidth + fShortSpace,
				-4 * Stage.FixNoStretch);
			m_spriteUpgrades[i].CenterPos = vUpgradeBarCenterPos + new FixedVector2((fIconWidth - fOneUpgradeStatWidth) / 2,
				2 * Stage.FixNoStretch);
			for (int j = 0; j < 5; j++) {
				m_spriteUpgradeBars[i, j].CenterPos = vUpgradeBarCenterPos + new FixedVector2((fUpgradeBarWidth - fOneUpgradeStatWidth) / 2
					+ fIconWidth + fShortSpace + j * (fUpgradeBarWidth + iconSpacing), 11 * Stage.FixNoStretch);
			}
		}

		if (m_shopNavigation != null) {
			// Navigation dots are centred horizontally, 180 scaled units below the panel centre.
			m_shopNavigation.CenterPos = new FixedVector2(Stage.ScreenWidth / 2, CenterPos.y + 180 * Stage.FixY);
		}
	}

	protected bool CloseToInt(FixedPoint fValue)
	{
		// True when the value is within 0.001 of its nearest integer.
		return MathFixed.Abs(fValue - MathFixed.RoundToInt(fValue)) < 0.001f;
	}

	/// <summary>
	/// Computes value = default * mult^level + add * level, shown with two decimals unless the
	/// result, mult and add are all near integers. Example: default 10, mult 2, add 3, level 2
	/// gives 46 and shows "46"; default 4, mult 1.5, level 2 gives 9 but shows "9.00".
	/// </summary>
	protected string GetModifiedValue(FixedPoint fDefaultValue, FixedPoint fMult, FixedPoint fAdd, int nLevel)
	{
		FixedPoint fMultPower = MathFixed.Pow(fMult, nLevel);
		FixedPoint fAddMult = fAdd * nLevel;
		FixedPoint fModifiedValue = fDefaultValue * fMultPower + fAddMult;
		string strValue = fModifiedValue.ToString("0.00");

		if (CloseToInt(fModifiedValue) && CloseToInt(fMult) && CloseToInt(fAdd)) {
			strValue = fModifiedValue.ToString("0");
		}

		return strValue;
	}

	/// <summary>
	/// Reads the stat's default, multiplier and additive from the loaded upgrade table by row
	/// index.
	/// </summary>
	protected string GetStatValue(int nStatNum, int nLevel)
	{
		FixedPoint fStatValue = m_selectedItemUpgrades.StatDefaultValues[nStatNum];
		FixedPoint fStatMult = m_selectedItemUpgrades.StatMultipliers[nStatNum];
		FixedPoint fStatAdd = m_selectedItemUpgrades.StatAdds[nStatNum];
		string strValue = GetModifiedValue(fStatValue, fStatMult, fStatAdd, nLevel);

		return strValue;
	}

	/// <summary>
	/// A locked item or no selected row shows the item's general description. Otherwise a stat
	/// template is filled: {0} with the current level's value and {1} with the next level's value.
	/// Level 5 uses the final template and has no {1}.
	/// </summary>
	protected string GetUpgradeDescription()
	{
		if (!m_SelectedItemData.Available || m_nSelectedStatNum == -1) {
			return m_selectedItemUpgrades.DescriptionsText;
		}

		int nStatLvl = m_selectedItemStat.Level;
		bool bLastLvl = nStatLvl == 5;
		string descriptionText = (bLastLvl ? m_selectedItemUpgrades.StatDescriptionsFinal[m_nSelectedStatNum] : m_selectedItemUpgrades.StatDescriptions[m_nSelectedStatNum]);
		string strValue = GetStatValue(m_nSelectedStatNum, nStatLvl);
		descriptionText = descriptionText.Replace("{0}", strValue.ToString());

		if (!bLastLvl) {
			int nNextStatLvl = nStatLvl + 1;
			string strNextValue = GetStatValue(m_nSelectedStatNum, nNextStatLvl);
			descriptionText = descriptionText.Replace("{1}", strNextValue.ToString());
		}
		return descriptionText;
	}

	/// <summary>
	/// The first call finishes setup that needs the panel laid out: real description, visible
	/// selector, pixel-aligned background and a full refresh. Every call then repositions all
	/// elements.
	/// </summary>
	protected void UpdatePanel(FixedPoint fDeltaTime)
	{
		if (!m_bPostUpdateDone) {
			m_textNextUpgradeDescription.SetText(GetUpgradeDescription());
			m_textNextUpgradeDescription.SetAlpha(1f);
			SpritePanelBackground.AllignPositionToPixels();
			m_spriteUpgradeSelection.Alpha = 1f;
			m_bPostUpdateDone = true;
			UpdateUpgrades();
		}
		UpdatePanelPositions();
	}

	/// <summary>
	/// Both pay methods pass false as the wrapper's second argument.
	/// </summary>
	protected void PayGold(int nItemPrice)
	{
		m_stage.Game.SharedState.PlayerGold.Dec(nItemPrice);
		Wrappers.CallFn_onSpendingGameCurrency(nItemPrice, false);
	}

	protected void PayDiamonds(int nItemPrice)
	{
		m_stage.Game.SharedState.PlayerDiamonds.Dec(nItemPrice);
		Wrappers.CallFn_onSpendingGameCurrency(nItemPrice, false);
	}

	/// <summary>
	/// Also resets the selection to row 0. UpdateBuyButton calls this whenever a newly loaded item
	/// is available, so switching items reselects the first row.
	/// </summary>
	protected void UnlockItem()
	{
		m_bSelectedItemLocked = false;
		SelectedStatNum = 0;
		UpdateUpgrades();
	}

	protected void LockItem()
	{
		m_bSelectedItemLocked = true;
	}

	protected void HideBuyButtonsAndPrice()
	{
		m_btnBuyWithGold.Visible = false;
		m_btnBuyWithDiamonds.Visible = false;
	}

	protected void ShowBuyButtonsAndPrice()
	{
		m_btnBuyWithDiamonds.Visible = true;
		m_btnBuyWithGold.Visible = true;
	}

	/// <summary>
	/// Rebuilds the stat rows, selected-stat state, button prices, old-price labels and titles from
	/// the current item data, the upgrade table and the shop offer; it also looks up the offer when
	/// the item has changed, then repositions everything.
	/// </summary>
	public void UpdateUpgrades()
	{
		// Old-price elements start hidden; the branches below show them only where a discount
		// changes a price.
		m_spriteCrossGold.Alpha = 0;
		m_spriteOldGold.Alpha = 0;
		m_textOldGold.Alpha = 0;

		m_spriteCrossDiamonds.Alpha = 0;
		m_spriteOldDiamonds.Alpha = 0;
		m_textOldDiamonds.Alpha = 0;

		// Minimum width used when checking whether the row texts need shrinking.
		FixedPoint fLongestWidth = 100 * Stage.FixNoStretch;
		for (int i = 0; i < 4; i++) {
			int nStatLvl = m_SelectedItemData.GetStat(i).Level;
			m_textUpgrades[i].Value = m_selectedItemUpgrades.StatNames[i] + ": " + GetStatValue(i, nStatLvl);
			m_spriteUpgrades[i].Texture = m_texSmallUpgradeIcons[(int)m_selectedItemUpgrades.StatTypes[i]];
			m_spriteUpgrades[i].ResizeToTextureFixNoStretch();

			if (m_SelectedItemData.Available) {
				// These are working copies: each affordable level deducts its price, so later bars
				// in the row count as affordable only if the player could also pay for the levels
				// before them.
				int nCurrentStars = m_stage.Game.SharedState.PlayerStars.Get();
				int nCurrentGold = m_stage.Game.SharedState.PlayerGold.Get();
				int nCurrentDiamonds = m_stage.Game.SharedState.PlayerDiamonds.Get();
				for (int j = 0; j < 5; j++) {
					if (j < nStatLvl) { //is upgraded
						m_spriteUpgradeBars[i, j].Texture = m_texShopTextures[2];
					} else {
						EStatType statType = m_selectedItemUpgrades.StatTypes[i];
						int nLvlRequirement = m_SelectedItemData.Upgrades.GetStatLvlRequirement(statType, j);
						int nUpgradePriceGold = m_SelectedItemData.Upgrades.GetStatPriceGold(statType, j);
						int nUpgradePriceDiamonds = m_SelectedItemData.Upgrades.GetStatPriceDiamonds(statType, j);
						if (m_shopOffer != null) {
							nUpgradePriceGold = m_shopOffer.GetDiscountedGoldPrice(nUpgradePriceGold);
							nUpgradePriceDiamonds = m_shopOffer.GetDiscountedDiamondsPrice(nUpgradePriceDiamonds);
						}
						// Gold needs both the star requirement and enough gold; diamonds ignore
						// stars. Example: 100 gold with gold prices 40, 50 and 60 marks the first
						// two levels affordable, leaving 10, so the third falls through to the
						// diamond check.
						if (nCurrentStars >= nLvlRequirement && nCurrentGold >= nUpgradePriceGold) {
							nCurrentGold -= nUpgradePriceGold;
							m_spriteUpgradeBars[i, j].Texture = m_texShopTextures[3];
						} else if (nCurrentDiamonds >= nUpgradePriceDiamonds) {
							nCurrentDiamonds -= nUpgradePriceDiamonds;
							m_spriteUpgradeBars[i, j].Texture = m_texShopTextures[3];
						} else {
							m_spriteUpgradeBars[i, j].Texture = m_texShopTextures[1];
						}
					}
				}
				m_textUpgrades[i].Alpha = 1;
				m_spriteUpgrades[i].Alpha = 1;
				for (int k = 0; k < 5; k++) {
					m_spriteUpgradeBars[i, k].Alpha = 1;
				}
				if (Visible) {
					m_spriteUpgradeSelection.Alpha = 1;
				}
			} else {
				// Locked items show all bars as plain and fade the row to FadeAlpha; the selection
				// highlight is hidden.
				for (int k = 0; k < 5; k++) {
					m_spriteUpgradeBars[i, k].Texture = m_texShopTextures[1];
				}
				m_textUpgrades[i].Alpha = Global.Consts.Shop.FadeAlpha;
				m_spriteUpgrades[i].Alpha = Global.Consts.Shop.FadeAlpha;

				for (int k = 0; k < 5; k++) {
					m_spriteUpgradeBars[i, k].Alpha = Global.Consts.Shop.FadeAlpha;
				}
				m_spriteUpgradeSelection.Alpha = 0;
			}

			m_textUpgrades[i].ResizeToFitTextFixNoStretch();
			fLongestWidth = MathFixed.Max(fLongestWidth, m_textUpgrades[i].Width);
		}

		// If any row text is wider than 200 scaled units, all four are squashed by the same
		// factor. Example: a longest width of 250 gives 0.8 for every row.
		FixedPoint maxWidth = 200 * Stage.FixNoStretch;
		if (fLongestWidth > maxWidth) {
			FixedPoint fMult = maxWidth / fLongestWidth;
			for (int i = 0; i < 4; i++) {
				m_textUpgrades[i].Width *= fMult;
			}
		}

		// Re-reads the selected stat so the branches below and the buy handlers see the current
		// object.
		if (m_nSelectedStatNum != -1) {
			m_selectedItemStat = m_SelectedItemData.GetStat(m_nSelectedStatNum);
		} else {
			m_selectedItemStat = null;
		}

		if (!m_SelectedItemData.Available) {
			m_spriteNextUpgrade.Alpha = 0;
			// The unlock star requirement enables or disables the gold button and shows the
			// requirement badge.
			UpdateLvlRequirement(m_selectedItemUpgrades.UnlockStarRequirement);


			int nPriceGold = m_selectedItemUpgrades.UnlockPriceGold;
			int nPriceDiamonds = m_selectedItemUpgrades.UnlockPriceDiamonds;
			// In these locals, nOldGold and nOldDiamonds hold the discounted prices and nPriceGold
			// and nPriceDiamonds hold the list prices. When they differ, the list price goes to
			// the struck-through label and the button shows the discounted one.
			int nOldGold = nPriceGold;
			int nOldDiamonds = nPriceDiamonds;
			bool bShopOffer = false;
			if (m_shopOffer != null) {
				nOldGold = m_shopOffer.GetDiscountedGoldPrice(nPriceGold);
				nOldDiamonds = m_shopOffer.GetDiscountedDiamondsPrice(nPriceDiamonds);
				// The Unlock-now badge is hidden whenever either price is discounted.
				bShopOffer = (nPriceDiamonds != nOldDiamonds || nPriceGold != nOldGold);
			}

			if (nPriceGold != nOldGold) {
				// The struck-through gold price follows the gold button's enabled state; the
				// diamond one is always shown.
				m_spriteCrossGold.Alpha = m_btnBuyWithGold.Enabled ? 1 : 0;
				m_spriteOldGold.Alpha = m_btnBuyWithGold.Enabled ? 1 : 0;
				m_textOldGold.Alpha = m_btnBuyWithGold.Enabled ? 1 : 0;
				m_textOldGold.Value = nPriceGold.ToString();
				m_textOldGold.ResizeToFitTextFixNoStretch();
				nPriceGold = nOldGold;
			} else {
				m_spriteCrossGold.Alpha = 0;
				m_spriteOldGold.Alpha = 0;
				m_textOldGold.Alpha = 0;
			}

			if (nPriceDiamonds != nOldDiamonds) {
				m_spriteCrossDiamonds.Alpha = 1;
				m_spriteOldDiamonds.Alpha = 1;
				m_textOldDiamonds.Alpha = 1;
				m_textOldDiamonds.Value = nPriceDiamonds.ToString();
				m_textOldDiamonds.ResizeToFitTextFixNoStretch();
				nPriceDiamonds = nOldDiamonds;
			} else {
				m_spriteCrossDiamonds.Alpha = 0;
				m_spriteOldDiamonds.Alpha = 0;
				m_textOldDiamonds.Alpha = 0;
			}

			m_spriteUnlockNow.Alpha = (bShopOffer ? 0 : 1);
			m_btnBuyWithGold.Price = nPriceGold;
			m_btnBuyWithDiamonds.Price = nPriceDiamonds;
			// Title comes from the localized text key "Locked".
			m_textNextUpgradeTitle.Value = m_stage.Game.SharedState.Texts.GetText("Locked");
			m_textNextUpgradeTitle.ResizeToFitTextFixNoStretch();
			ShowBuyButtonsAndPrice();
		} else if (m_nSelectedStatNum == -1) {
			m_spriteNextUpgrade.Alpha = 0;
			HideBuyButtonsAndPrice();
			m_textNextUpgradeTitle.Alpha = 0;
			m_spriteUnlockNow.Alpha = 0;
		} else {
			int nNextLvl;
			if (m_selectedItemStat.Level < 5) {
				// The large icons are five per stat type, and this picks the next level's icon.
				// Example: type 2 at level 3 gives index 13.
				nNextLvl = (int)m_selectedItemStat.Type * 5 + m_selectedItemStat.Level;
				UpdateLvlRequirement(m_selectedItemUpgrades.GetStatLvlRequirement(m_selectedItemStat.Type, m_selectedItemStat.Level));

				int nPriceGold = m_selectedItemUpgrades.GetStatPriceGold(m_selectedItemStat.Type, m_selectedItemStat.Level);
				int nPriceDiamonds = m_selectedItemUpgrades.GetStatPriceDiamonds(m_selectedItemStat.Type, m_selectedItemStat.Level);
				int nOldGold = nPriceGold;
				int nOldDiamonds = nPriceDiamonds;
				if (m_shopOffer != null) {
					nOldGold = m_shopOffer.GetDiscountedGoldPrice(nPriceGold);
					nOldDiamonds = m_shopOffer.GetDiscountedDiamondsPrice(nPriceDiamonds);
				}

				if (nPriceGold != nOldGold) {
					m_spriteCrossGold.Alpha = m_btnBuyWithGold.Enabled ? 1 : 0;
					m_spriteOldGold.Alpha = m_btnBuyWithGold.Enabled ? 1 : 0;
					m_textOldGold.Alpha = m_btnBuyWithGold.Enabled ? 1 : 0;
					m_textOldGold.Value = nPriceGold.ToString();
					m_textOldGold.ResizeToFitTextFixNoStretch();
					nPriceGold = nOldGold;
				} else {
					m_spriteCrossGold.Alpha = 0;
					m_spriteOldGold.Alpha = 0;
					m_textOldGold.Alpha = 0;
				}

				if (nPriceDiamonds != nOldDiamonds) {
					m_spriteCrossDiamonds.Alpha = 1;
					m_spriteOldDiamonds.Alpha = 1;
					m_textOldDiamonds.Alpha = 1;
					m_textOldDiamonds.Value = nPriceDiamonds.ToString();
					m_textOldDiamonds.ResizeToFitTextFixNoStretch();
					nPriceDiamonds = nOldDiamonds;
				} else {
					m_spriteCrossDiamonds.Alpha = 0;
					m_spriteOldDiamonds.Alpha = 0;
					m_textOldDiamonds.Alpha = 0;
				}

				m_btnBuyWithGold.Price = nPriceGold;
				m_btnBuyWithDiamonds.Price = nPriceDiamonds;
				string strTitle = m_selectedItemUpgrades.StatTitles[m_nSelectedStatNum];
				// The title template's {0} becomes the level about to be bought, e.g. "4" when the
				// stat is at level 3.
				m_textNextUpgradeTitle.Value = strTitle.Replace("{0}", (m_selectedItemStat.Level + 1).ToString());
			} else {
				// At level 5 the last icon of the type is used (type 2 gives 14), the stat name is
				// shown and the requirement badge is hidden.
				nNextLvl = (int)m_selectedItemStat.Type * 5 + m_selectedItemStat.Level - 1;
				m_textNextUpgradeTitle.Value = m_selectedItemUpgrades.StatNames[m_nSelectedStatNum];
				HideLvlRequirements();
			}

			m_textNextUpgradeTitle.ResizeToFitTextFixNoStretch();
			// Long titles are squashed to 240 scaled units rather than wrapped.
			FixedPoint maxTitleWidth = 240 * Stage.FixNoStretch;
			if (m_textNextUpgradeTitle.Width > maxTitleWidth) {
				m_textNextUpgradeTitle.Width = maxTitleWidth;
			}

			m_spriteNextUpgrade.Texture = m_texBigUpgradeIcons[nNextLvl];
			m_spriteNextUpgrade.ResizeToTextureFixNoStretch();
			m_textNextUpgradeDescription.SetText(GetUpgradeDescription());
			m_spriteUnlockNow.Alpha = 0;
		}

		// The offer lookup runs after the prices above, so a newly loaded offer takes effect on
		// prices in the next UpdateUpgrades call.
		if (m_ePreviousSelectedItem != m_eSelectedItem) {
			m_shopOffer = m_stage.Game.SharedState.ShopOffers.GetShopOffer(m_eSelectedItem);
			// An offer whose end time is not after now is treated as no offer.
			if (m_shopOffer != null && m_shopOffer.TimeValidUntil > DateTime.Now) {
				m_spriteShopOfferBanner.Alpha = 1;
				m_textShopOfferTimer.Alpha = 1;
				m_textShopOfferDiscount.Alpha = 1;
				m_spriteShopOfferCurrency.Texture = m_commonElements.m_texCurrency[(int)m_shopOffer.GetCurrencyPic()];
				m_spriteShopOfferCurrency.ResizeToTextureFix();
				// The currency icon is hidden for offers that apply to all currencies.
				m_spriteShopOfferCurrency.Alpha = ((m_shopOffer.ECurrency == EShopOfferCurrency.All) ? 0 : 1);
			} else {
				m_shopOffer = null;
				m_spriteShopOfferBanner.Alpha = 0;
				m_textShopOfferTimer.Alpha = 0;
				m_textShopOfferDiscount.Alpha = 0;
				m_spriteShopOfferCurrency.Alpha = 0;
			}
		}
		m_ePreviousSelectedItem = m_eSelectedItem;
		UpdatePanelPositions();
	}

	protected void HideLvlRequirements()
	{
		m_textLvlRequirementNumber.Alpha = 0f;
		m_spriteStarsReq.Alpha = 0f;
	}

	protected void ShowLvlRequirements(int nLvlRequirement)
	{
		m_textLvlRequirementNumber.Alpha = 1f;
		m_textLvlRequirementNumber.Value = nLvlRequirement.ToString();
		m_textLvlRequirementNumber.ResizeToFitTextFixNoStretch();
		m_spriteStarsReq.Alpha = 1f;
	}

	/// <summary>
	/// Too few stars disables only the gold button and shows the requirement; diamond purchases
	/// stay possible, matching the bar logic.
	/// </summary>
	protected void UpdateLvlRequirement(int nLvlRequirement)
	{
		if (m_stage.Game.SharedState.PlayerStars.Get() >= nLvlRequirement) {
			HideLvlRequirements();
			m_btnBuyWithGold.Enabled = true;
		} else {
			ShowLvlRequirements(nLvlRequirement);
			m_btnBuyWithGold.Enabled = false;
		}
	}

	/// <summary>
	/// Syncs the lock flag with the item's Available flag; it is called only when a new item is
	/// loaded.
	/// </summary>
	protected void UpdateBuyButton()
	{
		if (m_SelectedItemData.Available) {
			UnlockItem();
		} else {
			LockItem();
		}
	}

	protected void PostOpenGraph()
	{
		// When publishing is not allowed, the records are simply dropped when the panel is next
		// shown.
		if (m_stage.Game.MainServerCommunications.CanPublishOnFacebook()) {
			foreach (EMarketplaceItem m_eUnlockedItem in m_eUnlockedItems) {
				OpenGraph.PostUnlockedItem(m_eUnlockedItem, m_stage.Game.SharedState);
			}

			foreach (OpenGraphItemUpgrade upgrade in m_openGraphItemUpgrades) {
				OpenGraph.PostUpgradedItems(upgrade.m_eItem, upgrade.m_eStatType, upgrade.m_nUpgradeLvl, upgrade.m_nMoneyPaid, upgrade.m_bPaidGold,
					upgrade.m_itemData, m_stage.Game.SharedState);
			}
		}
	}

	protected void UpdateSelectableRectangles()
	{
		for (int i = 0; i < 4; i++) {
			m_rectUpgradeAreas[i].center = GetUpgradeBarCenterPos(i);
		}
	}

	/// <summary>
	/// Maps an item to its picture. Some items have a separate locked picture, several reuse
	/// another item's textures, and unlisted items return null. The parameter shadows the field of
	/// the same name.
	/// </summary>
	public static FastTexture GetItemMainTexture(FastTexture[] m_texItemPics, EMarketplaceItem eItem, bool bLocked)
	{
		switch (eItem) {
			case EMarketplaceItem.Building_Castle:
				return m_texItemPics[(int)EShopTextures.ItemCastle];

			case EMarketplaceItem.Building_Cottage:
				return m_texItemPics[(int)EShopTextures.ItemCottage];

			case EMarketplaceItem.Building_Temple:
				return (bLocked) ? m_texItemPics[(int)EShopTextures.ItemTempleLocked] : m_texItemPics[(int)EShopTextures.ItemTemple];

			case EMarketplaceItem.Building_GuardTower:
				return m_texItemPics[(int)EShopTextures.ItemGuardTower];

			case EMarketplaceItem.Building_CannonTower:
				return (bLocked) ? m_texItemPics[(int)EShopTextures.ItemCannonTowerLocked] : m_texItemPics[(int)EShopTextures.ItemCannonTower];

			case EMarketplaceItem.Warrior_Mercenary:
				return m_texItemPics[(int)EShopTextures.ItemMercenary];

			case EMarketplaceItem.Warrior_Knight:
				return (bLocked) ? m_texItemPics[(int)EShopTextures.ItemKnightLocked] : m_texItemPics[(int)EShopTextures.ItemKnight];

			case EMarketplaceItem.Warrior_Paladin:
				return (bLocked) ? m_texItemPics[(int)EShopTextures.ItemPaladinLocked] : m_texItemPics[(int)EShopTextures.ItemPaladin];

			case EMarketplaceItem.Warrior_ChiefPaladin:
				return m_texItemPics[(int)EShopTextures.ItemChiefPaladin];

			case EMarketplaceItem.Building_MainCamp:
				return (bLocked) ? m_texItemPics[(int)EShopTextures.ItemTempleLocked] : m_texItemPics[(int)EShopTextures.ItemCastle];

			case EMarketplaceItem.Building_Butchery:
				return (bLocked) ? m_texItemPics[(int)EShopTextures.ItemCannonTowerLocked] : m_texItemPics[(int)EShopTextures.ItemCottage];

			case EMarketplaceItem.Building_Trap:
				return (bLocked) ? m_texItemPics[(int)EShopTextures.ItemKnightLocked] : m_texItemPics[(int)EShopTextures.ItemTemple];

			case EMarketplaceItem.Building_ScoutTower:
				return m_texItemPics[(int)EShopTextures.ItemGuardTower];

			case EMarketplaceItem.Building_PoisonTower:
				return (bLocked) ? m_texItemPics[(int)EShopTextures.ItemPaladinLocked] : m_texItemPics[(int)EShopTextures.ItemCannonTower];

			case EMarketplaceItem.Warrior_Goblin:
				return m_texItemPics[(int)EShopTextures.ItemMercenary];

			case EMarketplaceItem.Warrior_Orc:
				return (bLocked) ? m_texItemPics[(int)EShopTextures.ItemOrcLocked] : m_texItemPics[(int)EShopTextures.ItemKnight];

			case EMarketplaceItem.Warrior_Mutant:
				return (bLocked) ? m_texItemPics[(int)EShopTextures.ItemMutantLocked] : m_texItemPics[(int)EShopTextures.ItemPaladin];

			case EMarketplaceItem.Warrior_SuperMutant:
				return m_texItemPics[(int)EShopTextures.ItemSuperMutant];

			default:
				return null;
		}
	}

	/// <summary>
	/// Runs every frame from Update and on every SelectedItem change. It repositions the hit
	/// rectangles, sets the item picture and selection state, loads the upgrade table when the item
	/// has changed, and decides whether the buy buttons show.
	/// </summary>
	protected void UpdateSelectedItem()
	{
		UpdateSelectableRectangles();

		int nItemNum = (int)m_SelectedItemData.MarketItem;
		// Uses the lock flag as it stands before UpdateBuyButton below, so after a switch the
		// picture follows the new item's lock state from the next call on.
		m_spriteItem.Texture = GetItemMainTexture(m_texItemPics, m_SelectedItemData.MarketItem, m_bSelectedItemLocked);

		if (m_eSelectedItem == EMarketplaceItem.Warrior_Mercenary) {
			// For Warrior_Mercenary, when the stylus is over row 0, the selection highlight's size
			// and centre are copied to the input as floats.
			if (GetClickedOnRectangleNum(new FixedVector2(m_shopInput.Stylus.PosX, m_shopInput.Stylus.PosY)) == 0) {
				m_shopInput.m_widthCanGetEvent = m_spriteUpgradeSelection.Width.ToFloat();
				m_shopInput.m_heightCanGetEvent = m_spriteUpgradeSelection.Height.ToFloat();
				m_shopInput.m_centerPos.x = m_spriteUpgradeSelection.CenterPos.x.ToFloat();
				m_shopInput.m_centerPos.y = m_spriteUpgradeSelection.CenterPos.y.ToFloat();
			}
		}

		m_spriteItem.ResizeToTextureFixNoStretch();

		if (!m_SelectedItemData.Available) {
			ShowBuyButtonsAndPrice();
			// The null check covers the first pass, before any upgrade table has been loaded.
			if (m_selectedItemUpgrades != null) {
				UpdateLvlRequirement(m_selectedItemUpgrades.UnlockStarRequirement);
			}
		} else if (m_nSelectedStatNum != -1) {
			m_selectedItemStat = m_SelectedItemData.GetStat(m_nSelectedStatNum);
			m_spriteUpgradeSelection.CenterPos = m_rectUpgradeAreas[m_nSelectedStatNum].center;
			m_spriteUpgradeSelection.Alpha = 1;
			m_textNextUpgradeTitle.Alpha = 1;
			m_spriteNextUpgrade.Alpha = 1;
		} else {
			m_selectedItemStat = null;
			m_spriteUpgradeSelection.Alpha = 0;
			m_textNextUpgradeTitle.Alpha = 0;
			m_spriteNextUpgrade.Alpha = 0;
			HideLvlRequirements();
			m_textNextUpgradeDescription.SetText(GetUpgradeDescription());
		}

		// The upgrade table must be assigned before UpdateUpgrades, which reads its names, prices
		// and requirements, and before the title and description are set from it.
		if (nItemNum != m_nSelectedItemNum) {
			UpgradableItemData data = m_itemManager.GetItemData(m_SelectedItemData.MarketItem) as UpgradableItemData;
			m_selectedItemUpgrades = data.Upgrades;
			m_nSelectedItemNum = nItemNum;
			UpdateUpgrades();
			UpdateBuyButton();
			Title = m_selectedItemUpgrades.Name;
			m_textNextUpgradeDescription.SetText(GetUpgradeDescription());
		}

		// Buttons are hidden for an available item with no row selected or a maxed stat, and shown
		// otherwise (locked, or a level still to buy).
		if (m_SelectedItemData.Available && (m_selectedItemStat == null || m_selectedItemStat.Level >= 5)) {
			HideBuyButtonsAndPrice();
		} else {
			ShowBuyButtonsAndPrice();
		}
	}

	/// <summary>
	/// Switches the panel to follow another panel. Navigation is destroyed and nulled, so
	/// SelectedItem skips the index sync, the layout skips the dots and Update stops feeding input.
	/// </summary>
	public void LockToMasterPanel(Panel masterPanel, FixedVector2 vLockOffset)
	{
		m_masterPanel = masterPanel;
		m_vLockOffset = vLockOffset;
		m_shopNavigation.DestroyDots();
		m_shopNavigation = null;
	}

	/// <summary>
	/// Requires a non-null offer, which Update checks. While the panel is not fully hidden, it lays
	/// out the discount, optional currency icon and timer on the banner; once hidden, it hides them
	/// and drops the offer if it has expired.
	/// </summary>
	public void UpdateSpecialOfferTimer(FixedPoint fDeltaTime)
	{
		TimeSpan timeLeft = m_shopOffer.TimeValidUntil - DateTime.Now;
		if (m_visibilityPhase.IsAtMin() == false) {
			m_spriteShopOfferBanner.CenterPos = CenterPos + new FixedVector2(0, -SpritePanelBackground.Height / 2 + 15 * Stage.FixY);
			m_textShopOfferDiscount.Value = "-" + m_shopOffer.PercentDiscount.ToString() + "%";
			m_textShopOfferDiscount.ResizeToFitTextFix();
			m_spriteShopOfferBanner.Alpha = 1f;

			m_textShopOfferTimerUpdater.Update(timeLeft, fDeltaTime);
			m_textShopOfferTimer.ResizeToFitTextFix();

			if (m_shopOffer.ECurrency == EShopOfferCurrency.All) {
				m_spriteShopOfferCurrency.Alpha = 0;
			} else {
				m_spriteShopOfferCurrency.Alpha = 1;
			}
			m_textShopOfferDiscount.Alpha = 1;

			FixedPoint mediumSpacing = 15f * Stage.FixX;
			FixedPoint currencyWidth = (m_spriteShopOfferCurrency.Alpha == 0) ? 0 :
				m_spriteShopOfferCurrency.Width * m_spriteShopOfferCurrency.Scale;
			FixedPoint descWidth = m_textShopOfferDiscount.Width * m_textShopOfferDiscount.Scale;
			FixedPoint timerWidth = m_textShopOfferTimer.Width * m_textShopOfferTimer.Scale;
			FixedPoint halfBannerWidth = 0;
			if (currencyWidth == 0) {
				// Banner width is the element widths plus spacing, with double spacing at both
				// ends. Example: spacing 15, discount 60, timer 80 gives 215, with the discount
				// centred at -47.5 and the timer at 37.5.
				m_spriteShopOfferBanner.Width = mediumSpacing * 2 + descWidth + mediumSpacing + timerWidth + mediumSpacing * 2;
				halfBannerWidth = m_spriteShopOfferBanner.Width / 2;
				m_textShopOfferDiscount.CenterPos = m_spriteShopOfferBanner.CenterPos
					+ new FixedVector2(-halfBannerWidth + mediumSpacing * 2 + descWidth / 2, 2 * Stage.FixY);
				m_textShopOfferTimer.CenterPos = m_textShopOfferDiscount.CenterPos
					+ new FixedVector2(descWidth / 2 + mediumSpacing + timerWidth / 2, 0);
			} else {
				// With a currency icon, the width also counts the icon and one more spacing, and
				// the icon is placed directly after the discount text.
				m_spriteShopOfferBanner.Width = mediumSpacing * 2 + descWidth + mediumSpacing
					+ currencyWidth + mediumSpacing + timerWidth + mediumSpacing * 2;
				halfBannerWidth = m_spriteShopOfferBanner.Width / 2;
				m_textShopOfferDiscount.CenterPos = m_spriteShopOfferBanner.CenterPos
					+ new FixedVector2(-halfBannerWidth + mediumSpacing * 2 + descWidth / 2, 2 * Stage.FixY);
				m_spriteShopOfferCurrency.CenterPos = m_textShopOfferDiscount.CenterPos
					+ new FixedVector2(descWidth / 2 + currencyWidth / 2, -2 * Stage.FixY);
				m_textShopOfferTimer.CenterPos = m_spriteShopOfferCurrency.CenterPos
					+ new FixedVector2(currencyWidth / 2 + mediumSpacing + timerWidth / 2, 2 * Stage.FixY);
			}
		} else {
			if (timeLeft.TotalMilliseconds < 0) {
				m_shopOffer = null;
			}
			m_spriteShopOfferBanner.Alpha = 0;
			m_textShopOfferTimer.Alpha = 0;
			m_spriteShopOfferCurrency.Alpha = 0;
			m_textShopOfferDiscount.Alpha = 0;
		}
	}

	public override void Update(FixedPoint fDeltaTime)
	{
		// When locked to a master panel, position comes from the master each frame and input is
		// not processed; otherwise input runs only while visible.
		if (m_masterPanel != null) {
			OffscreenState = EOffscreenState.CustomPos;
			CustomPanelPos = m_masterPanel.CenterPos + m_vLockOffset;
		} else if (Visible) {
			m_shopInput.Update(fDeltaTime);
		}
		base.Update(fDeltaTime);

		// The timer runs only while an offer is held; UpdateSpecialOfferTimer may clear it.
		if (m_shopOffer != null) {
			UpdateSpecialOfferTimer(fDeltaTime);
		}

		// Selection, then panel layout, so positions use this frame's selection state.
		UpdateSelectedItem();
		UpdatePanel(fDeltaTime);
		m_lockedEntitiesManager.Update();
		// Tip elements follow the panel centre even while transparent.
		m_spriteUpdateTipBg.CenterPos = CenterPos + new FixedVector2(0, -120 * Stage.FixNoStretch);
		m_textUpdateTip.CenterPos = CenterPos + new FixedVector2(0, -115 * Stage.FixNoStretch);
	}
}
