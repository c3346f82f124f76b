/*
 * Shows an in-battle purchase panel with two priced confirm buttons, for either a marketplace item
 * or a battle resource. The constructor creates every sprite and text once and hides the optional
 * ones with zero alpha. One of three Setup overloads then fills in the title, prices, currencies
 * and labels for an item, a resource, or a resource needed to afford an item; it records the panel
 * type and ends by restyling the buttons and pinning the price labels to them. Update runs each
 * frame: it sizes the background from the current content, places the rows for the recorded panel
 * type and puts the nested PurchaseInfo rows at the buttons. TutorialMode has to be set before
 * Setup, because the item prices, the button styling and the close button all read it.
 */
using System;
using UnityEngine;

/// <summary>
/// The public properties return the values the last Setup chose, such as the prices, currencies,
/// amounts and target item or resource, so they match what the panel shows.
/// </summary>
public class InGamePurchasePanel : Panel
{
	/// <summary>
	/// Small currency icon drawn inside confirm button 1 beside its price; UpdateButtonAvailability
	/// swaps its texture to follow m_eCurrency1 and the tutorial state.
	/// </summary>
	protected Sprite2D m_spriteConfirmCurrency1;

	protected Sprite2D m_spriteConfirmCurrency2;

	/// <summary>
	/// Resource icon inside the "you need" row; only the ResourceForItem setup makes it visible.
	/// </summary>
	protected Sprite2D m_spriteResIcon;

	/// <summary>
	/// Large main icon on the left of the panel. Setup picks item, spell or resource art and scales
	/// it by type: 0.5 for shop items, 1 for spells and enchantments, 0.8 for resources.
	/// </summary>
	protected Sprite2D m_spriteIcon;

	/// <summary>
	/// Caption at button 1 in item panels, reading either the unlock text or the enable text; the
	/// resource setups hide it.
	/// </summary>
	protected Text m_textPurchasePermanently;

	/// <summary>
	/// Caption at button 2 in item panels; it is hidden when the item is already unlocked and in
	/// both resource setups.
	/// </summary>
	protected Text m_textPurchaseForOneBattle;

	protected Text m_textConfirm1Price;

	protected Text m_textConfirm2Price;

	/// <summary>
	/// This text, m_textNeedResCount and m_textNeedResReason form a two-row message that only the
	/// ResourceForItem setup shows.
	/// </summary>
	protected Text m_textYouNeedAdditional;

	protected Text m_textNeedResCount;

	protected Text m_textNeedResReason;

	/// <summary>
	/// Description to the right of the main icon; its measured width sets the background width in
	/// the Item and Resource layouts.
	/// </summary>
	protected InfoText m_textResourceInfo;

	protected Battle m_battle;

	protected Game m_game;

	/// <summary>
	/// Base draw depth that every owned element is offset from: -3 for the currency boxes, +2 for
	/// buttons, icons and captions, +3 for price labels and currency icons, +4 for the description
	/// and purchase rows. Price labels therefore draw over their buttons.
	/// </summary>
	protected int m_nDepth;

	protected Texts m_texts;

	protected CommonElements m_commonElements;

	protected SharedPanelsElements m_sharedElements;

	protected ShopElements m_shopElements;

	protected LockedEntitiesManager m_lockedEntitiesManager;

	/// <summary>
	/// The item Setup sets this to the offered item and the resource setups reset it to Unknown;
	/// m_ePurchasedResource is handled the other way round.
	/// </summary>
	protected EMarketplaceItem m_eUnlockedItem;

	protected EBattleResource m_ePurchasedResource;

	/// <summary>
	/// Price shown on confirm button 1, paid in m_eCurrency1. The resource setups pair Price1 with
	/// diamonds and Price2 with gold; the item setup uses diamonds for both.
	/// </summary>
	protected int m_nPrice1;

	protected ECurrency m_eCurrency1;

	protected ECurrency m_eCurrency2;

	protected int m_nPrice2;

	/// <summary>
	/// Units of the resource that each button buys. Only the resource setups assign them; the item
	/// setup leaves the previous values in place.
	/// </summary>
	protected int m_nPurchaseAmmount1;

	protected int m_nPurchaseAmmount2;

	protected Sprite2D m_spriteConfirm1;

	protected Sprite2D m_spriteConfirm2;

	protected Button m_btnConfirm1;

	protected Button m_btnConfirm2;

	/// <summary>
	/// In tutorial mode button 1 is disabled, the item try price becomes zero and shows the "Free"
	/// text, and the close button is hidden.
	/// </summary>
	protected bool m_bTutorialMode;

	protected InGameCurrencyBoxes m_inGameCurrencyBoxes;

	/// <summary>
	/// Set only by the item Setup, and true only for a spell or enchantment that is already
	/// available. It hides button 2 and moves button 1 to the panel centre.
	/// </summary>
	protected bool m_bAlreadyUnlocked;

	/// <summary>
	/// Chooses the layout branch in Update; each Setup overload sets it.
	/// </summary>
	protected InGamePurchasePanel.EPanelType m_ePanelType;

	/// <summary>
	/// "Buy [icon] N" rows shown at the two buttons; only the resource setups make them visible.
	/// </summary>
	protected InGamePurchasePanel.PurchaseInfo m_purchaseInfo1;

	protected InGamePurchasePanel.PurchaseInfo m_purchaseInfo2;

	/// <summary>
	/// The 540 by 170 size given to the base is only a starting size, because Update recomputes the
	/// background width and height every frame from the content.
	/// </summary>
	public InGamePurchasePanel(Battle battle, CommonElements commonElements, MarketplaceElements marketElements, SharedPanelsElements sharedElements, ShopElements shopElements, int nDepth, bool bTrippleOfferIsValid) : base(battle, commonElements, (FixedPoint)540 * Stage.FixNoStretch, (FixedPoint)170 * Stage.FixNoStretch, " ", commonElements.m_texBtnX, nDepth)
	{
		this.m_battle = battle;
		this.m_game = battle.Game;
		this.m_texts = battle.Game.SharedState.Texts;
		this.m_commonElements = commonElements;
		this.m_sharedElements = sharedElements;
		this.m_shopElements = shopElements;
		this.m_nDepth = nDepth;
		// The Order side gets the Order info colour and any other side gets the Chaos colour.
		Color textColour = (this.m_game.SharedState.Side != ESide.Order) ? Global.Consts.UI.FontColour.ChaosMenuInfoTextColour : Global.Consts.UI.FontColour.OrderMenuInfoTextColour;
		// The purchase amounts are still zero when these rows are built, and the icon is a fixed
		// entry of the resource pictures. The resource setups replace both through ReSetup.
		this.m_purchaseInfo1 = new InGamePurchasePanel.PurchaseInfo(this.m_game.World, this.m_texts, this.m_sharedElements.m_texBattleResourcesPics[2], this.m_commonElements.FontSmall, textColour, this.m_nPurchaseAmmount1, this.m_nDepth + 4);
		this.m_purchaseInfo2 = new InGamePurchasePanel.PurchaseInfo(this.m_game.World, this.m_texts, this.m_sharedElements.m_texBattleResourcesPics[2], this.m_commonElements.FontSmall, textColour, this.m_nPurchaseAmmount2, this.m_nDepth + 4);
		this.m_inGameCurrencyBoxes = new InGameCurrencyBoxes(battle, commonElements, sharedElements, bTrippleOfferIsValid, nDepth - 3);
		this.m_textResourceInfo = new InfoText(this.m_game.World, this.m_commonElements.FontSmall, this.m_game.SharedState.Side, (FixedPoint)0.9f);
		this.m_textResourceInfo.Allignment = InfoText.EAlignment.Left;
		// The description starts at screen centre with an empty string. Its box is 0.65 of the
		// background width and half its height; Setup supplies the text and Update moves it.
		this.m_textResourceInfo.SetText((FixedVector2)new Vector2((float)(Screen.width / 2), (float)(Screen.height / 2)), new FixedVector2(SpritePanelBackground.Width * (FixedPoint)0.65f, SpritePanelBackground.Height / (FixedPoint)2), string.Empty);
		this.m_textResourceInfo.SetDepth(nDepth + 4);
		this.m_textResourceInfo.SetColour(Global.Consts.UI.FontColour.OrderMoney);
		this.m_textResourceInfo.RowSpacingMult = (FixedPoint)1f;
		this.m_textResourceInfo.SetAlpha((FixedPoint)1f);
		// Each confirm button wraps its own sprite and is registered in the panel's RelatedButtons
		// list.
		this.m_spriteConfirm1 = battle.Game.World.Sprites.Create();
		this.m_spriteConfirm1.Texture = this.m_commonElements.m_texBtnEmpty[3];
		this.m_spriteConfirm1.ResizeToTextureFixNoStretch();
		this.m_spriteConfirm1.Depth = nDepth + 2;
		this.m_spriteConfirm1.Alpha = (FixedPoint)1f;
		this.m_btnConfirm1 = ButtonFactory.CreateMainMenuButton(this.m_spriteConfirm1);
		this.RelatedButtons.Add(this.m_btnConfirm1);
		this.m_spriteConfirm2 = battle.Game.World.Sprites.Create();
		this.m_spriteConfirm2.Texture = commonElements.m_texBtnEmpty[3];
		this.m_spriteConfirm2.ResizeToTextureFixNoStretch();
		this.m_spriteConfirm2.Depth = nDepth + 2;
		this.m_spriteConfirm2.Alpha = (FixedPoint)1f;
		this.m_btnConfirm2 = ButtonFactory.CreateMainMenuButton(this.m_spriteConfirm2);
		this.RelatedButtons.Add(this.m_btnConfirm2);
		this.m_spriteIcon = battle.Game.World.Sprites.Create();
		this.m_spriteIcon.Texture = commonElements.m_texCurrency[0];
		this.m_spriteIcon.ResizeToTextureFixNoStretch();
		this.m_spriteIcon.Depth = nDepth + 2;
		this.m_spriteIcon.Scale = (FixedPoint)0.72f;
		// The two currency icons sit one depth above the button sprites so they draw over them.
		this.m_spriteConfirmCurrency1 = battle.Game.World.Sprites.Create();
		this.m_spriteConfirmCurrency1.Texture = commonElements.m_texCurrency[0];
		this.m_spriteConfirmCurrency1.ResizeToTextureFixNoStretch();
		this.m_spriteConfirmCurrency1.Depth = nDepth + 3;
		this.m_spriteConfirmCurrency1.Scale = (FixedPoint)0.4f;
		this.m_spriteConfirmCurrency2 = battle.Game.World.Sprites.Create();
		this.m_spriteConfirmCurrency2.Texture = commonElements.m_texCurrency[0];
		this.m_spriteConfirmCurrency2.ResizeToTextureFixNoStretch();
		this.m_spriteConfirmCurrency2.Depth = nDepth + 3;
		this.m_spriteConfirmCurrency2.Scale = (FixedPoint)0.4f;
		this.m_textPurchasePermanently = battle.Game.World.Texts.Create();
		this.m_textPurchasePermanently.Font = this.m_commonElements.FontSmall;
		this.m_textPurchasePermanently.Depth = nDepth + 2;
		this.m_textPurchasePermanently.Colour = textColour;
		this.m_textPurchasePermanently.Scale = (FixedPoint)0.6f;
		this.m_textPurchaseForOneBattle = battle.Game.World.Texts.Create();
		this.m_textPurchaseForOneBattle.Font = this.m_commonElements.FontSmall;
		this.m_textPurchaseForOneBattle.Depth = nDepth + 2;
		this.m_textPurchaseForOneBattle.Colour = textColour;
		this.m_textPurchaseForOneBattle.Scale = (FixedPoint)0.6f;
		this.m_textConfirm1Price = battle.Game.World.Texts.Create();
		this.m_textConfirm1Price.Font = this.m_commonElements.FontSmall;
		this.m_textConfirm1Price.Depth = nDepth + 3;
		this.m_textConfirm1Price.Scale = (FixedPoint)0.9f;
		this.m_textConfirm2Price = battle.Game.World.Texts.Create();
		this.m_textConfirm2Price.Font = this.m_commonElements.FontSmall;
		this.m_textConfirm2Price.Depth = nDepth + 3;
		this.m_textConfirm2Price.Scale = (FixedPoint)0.9f;
		this.m_spriteResIcon = battle.Game.World.Sprites.Create();
		this.m_spriteResIcon.Texture = commonElements.m_texCurrency[0];
		this.m_spriteResIcon.ResizeToTextureFixNoStretch();
		this.m_spriteResIcon.Depth = nDepth + 2;
		this.m_spriteResIcon.Scale = (FixedPoint)1f;
		this.m_textYouNeedAdditional = battle.Game.World.Texts.Create();
		this.m_textYouNeedAdditional.Font = this.m_commonElements.FontSmall;
		this.m_textYouNeedAdditional.Depth = nDepth + 2;
		this.m_textYouNeedAdditional.Colour = Global.Consts.UI.FontColour.OrderMoney;
		this.m_textNeedResCount = battle.Game.World.Texts.Create();
		this.m_textNeedResCount.Font = this.m_commonElements.FontSmall;
		this.m_textNeedResCount.Depth = nDepth + 2;
		this.m_textNeedResCount.Colour = Global.Consts.UI.FontColour.OrderMoney;
		this.m_textNeedResReason = battle.Game.World.Texts.Create();
		this.m_textNeedResReason.Font = this.m_commonElements.FontSmall;
		this.m_textNeedResReason.Depth = nDepth + 2;
		this.m_textNeedResReason.Colour = Global.Consts.UI.FontColour.OrderMoney;
		// These start invisible, and each Setup overload decides which of them to show.
		this.m_spriteConfirmCurrency1.Alpha = (FixedPoint)0f;
		this.m_spriteConfirmCurrency2.Alpha = (FixedPoint)0f;
		this.m_spriteResIcon.Alpha = (FixedPoint)0f;
		this.m_textYouNeedAdditional.Alpha = (FixedPoint)0f;
		this.m_textNeedResCount.Alpha = (FixedPoint)0f;
		this.m_textNeedResReason.Alpha = (FixedPoint)0f;
		// The panel is centred horizontally in both states; only the y coordinate differs between
		// shown and hidden.
		this.VisiblePanelPos = new FixedVector2((FixedPoint)(Stage.ScreenWidth / 2), (FixedPoint)245f * Stage.FixY);
		this.HiddenPanelPos = new FixedVector2((FixedPoint)(Stage.ScreenWidth / 2), (-(FixedPoint)800f * Stage.FixY));
		// The panel begins at the hidden position.
		this.CenterPos = this.HiddenPanelPos;
		this.m_lockedEntitiesManager = new LockedEntitiesManager();
	}

	public EMarketplaceItem UnlockItem
	{
		get
		{
			return this.m_eUnlockedItem;
		}
		set
		{
			this.m_eUnlockedItem = value;
		}
	}

	public EBattleResource PurchasedResource
	{
		get
		{
			return this.m_ePurchasedResource;
		}
		set
		{
			this.m_ePurchasedResource = value;
		}
	}

	public int Price1
	{
		get
		{
			return this.m_nPrice1;
		}
		set
		{
			this.m_nPrice1 = value;
		}
	}

	public ECurrency Currency1
	{
		get
		{
			return this.m_eCurrency1;
		}
		set
		{
			this.m_eCurrency1 = value;
		}
	}

	public ECurrency Currency2
	{
		get
		{
			return this.m_eCurrency2;
		}
		set
		{
			this.m_eCurrency2 = value;
		}
	}

	public int Price2
	{
		get
		{
			return this.m_nPrice2;
		}
		set
		{
			this.m_nPrice2 = value;
		}
	}

	public int PurchaseAmmount1
	{
		get
		{
			return this.m_nPurchaseAmmount1;
		}
		set
		{
			this.m_nPurchaseAmmount1 = value;
		}
	}

	public int PurchaseAmmount2
	{
		get
		{
			return this.m_nPurchaseAmmount2;
		}
		set
		{
			this.m_nPurchaseAmmount2 = value;
		}
	}

	public Sprite2D SpriteConfirm1
	{
		get
		{
			return this.m_spriteConfirm1;
		}
		set
		{
			this.m_spriteConfirm1 = value;
		}
	}

	public Sprite2D SpriteConfirm2
	{
		get
		{
			return this.m_spriteConfirm2;
		}
		set
		{
			this.m_spriteConfirm2 = value;
		}
	}

	public Button BtnConfirm1
	{
		get
		{
			return this.m_btnConfirm1;
		}
	}

	public Button BtnConfirm2
	{
		get
		{
			return this.m_btnConfirm2;
		}
	}

	public bool TutorialMode
	{
		get
		{
			return this.m_bTutorialMode;
		}
		set
		{
			this.m_bTutorialMode = value;
		}
	}

	public InGameCurrencyBoxes InGameCurrencyBoxes
	{
		get
		{
			return this.m_inGameCurrencyBoxes;
		}
	}

	public bool AlreadyUnlocked
	{
		get
		{
			return this.m_bAlreadyUnlocked;
		}
	}

	/// <summary>
	/// The styling comes from the fields m_bTutorialMode, m_eCurrency1, m_eCurrency2 and
	/// m_bAlreadyUnlocked, so every Setup assigns those before calling this method.
	/// </summary>
	public void UpdateButtonAvailability(ECurrency eCurrency1, ECurrency eCurrency2, int nPrice1, int nPrice2)
	{
		// Normal mode uses the enabled button texture. The currency icon uses texture 1 for Gold
		// and texture 0 for any other currency, and the price colour is the diamonds colour for
		// Diamonds and the gold colour otherwise.
		if (!this.m_bTutorialMode)
		{
			this.m_spriteConfirm1.Texture = this.m_commonElements.m_texBtnEmpty[3];
			this.m_spriteConfirmCurrency1.Texture = ((this.m_eCurrency1 != ECurrency.Gold) ? this.m_commonElements.m_texCurrency[0] : this.m_commonElements.m_texCurrency[1]);
			this.m_textConfirm1Price.Colour = ((this.m_eCurrency1 != ECurrency.Diamonds) ? Global.Consts.UI.FontColour.OrderGoldCurrency : Global.Consts.UI.FontColour.OrderDiamondsCurrency);
			this.m_btnConfirm1.Active = true;
		}
		else
		{
			// Tutorial mode makes button 1 unclickable with the disabled textures: 2 for Gold, 3
			// otherwise, plus a single disabled price colour.
			this.m_spriteConfirm1.Texture = this.m_commonElements.m_texBtnEmptyDisabled[3];
			this.m_spriteConfirmCurrency1.Texture = ((this.m_eCurrency1 != ECurrency.Gold) ? this.m_commonElements.m_texCurrency[3] : this.m_commonElements.m_texCurrency[2]);
			this.m_textConfirm1Price.Colour = Global.Consts.UI.FontColour.OrderGoldCurrencyDisabled;
			this.m_btnConfirm1.Active = false;
		}
		// Resizing after the texture swap keeps the sprite widths in step with the new textures,
		// and SetupButtons reads those widths to centre the price group.
		this.m_spriteConfirm1.ResizeToTextureFixNoStretch();
		this.m_spriteConfirmCurrency1.ResizeToTextureFixNoStretch();
		// An already unlocked item has nothing to try, so button 2, its icon and its price are
		// made fully transparent and inactive.
		if (this.m_bAlreadyUnlocked)
		{
			this.m_spriteConfirm2.Alpha = (FixedPoint)0;
			this.m_spriteConfirmCurrency2.Alpha = (FixedPoint)0;
			this.m_textConfirm2Price.Alpha = (FixedPoint)0;
			this.m_btnConfirm2.SetAlphaForAllStates((FixedPoint)0);
			this.m_btnConfirm2.Active = false;
		}
		else
		{
			// Alpha and Active are restored here because the panel is reused, and an earlier Setup
			// may have hidden button 2.
			this.m_spriteConfirm2.Alpha = (FixedPoint)1;
			this.m_spriteConfirmCurrency2.Alpha = (FixedPoint)1;
			this.m_textConfirm2Price.Alpha = (FixedPoint)1;
			this.m_btnConfirm2.SetAlphaForAllStates((FixedPoint)1);
			this.m_spriteConfirm2.Texture = this.m_commonElements.m_texBtnEmpty[3];
			this.m_spriteConfirmCurrency2.Texture = ((this.m_eCurrency2 != ECurrency.Gold) ? this.m_commonElements.m_texCurrency[0] : this.m_commonElements.m_texCurrency[1]);
			this.m_textConfirm2Price.Colour = ((this.m_eCurrency2 != ECurrency.Diamonds) ? Global.Consts.UI.FontColour.OrderGoldCurrency : Global.Consts.UI.FontColour.OrderDiamondsCurrency);
			this.m_btnConfirm2.Active = true;
		}
		this.m_spriteConfirm2.ResizeToTextureFixNoStretch();
		this.m_spriteConfirmCurrency2.ResizeToTextureFixNoStretch();
	}

	/// <summary>
	/// Prepares the panel to unlock or try a marketplace item. Spells and enchantments are priced
	/// from their item data and other items from ItemUpgrade; the method then sets the captions,
	/// icon and title and lays out the buttons.
	/// </summary>
	public void Setup(MarketplaceItem marketItem)
	{
		this.m_eUnlockedItem = marketItem.Item;
		this.m_ePurchasedResource = EBattleResource.Unknown;
		EMarketplaceItemType marketplaceItemType = Marketplace.GetMarketplaceItemType(marketItem.Item);
		ItemUpgrade itemUpgrade = new ItemUpgrade(this.m_texts, marketItem.Item);
		bool bIsSpellOrEnchantment = marketplaceItemType == EMarketplaceItemType.Spell || marketplaceItemType == EMarketplaceItemType.Enchantment;
		if (bIsSpellOrEnchantment)
		{
			// Precondition: the item manager must hold SpellItemData for every spell and
			// enchantment item, because the next line reads its members.
			SpellItemData spellItemData = this.m_game.SharedState.ItemManager.GetItemData(marketItem.Item) as SpellItemData;
			this.m_bAlreadyUnlocked = spellItemData.Available;
			// A spell that is not yet available costs its StarsRequired; one that is available
			// costs the fixed enable price. Trying it always costs the fixed try price.
			this.m_nPrice1 = ((!this.m_bAlreadyUnlocked) ? spellItemData.StarsRequired : Global.Consts.Battle.InGamePurchases.SpellEnablePrice);
			this.m_nPrice2 = Global.Consts.Battle.InGamePurchases.SpellTryPrice;
		}
		else
		{
			this.m_nPrice1 = itemUpgrade.UnlockPriceDiamonds;
			// The try price is the unlock price times the multiplier, rounded up. For example, 50
			// diamonds with a multiplier of 0.25 gives ceil(12.5) = 13, and in tutorial mode it is
			// 0.
			this.m_nPrice2 = ((!this.m_bTutorialMode) ? MathFixed.CeilToInt((FixedPoint)this.m_nPrice1 * Global.Consts.Battle.InGamePurchases.TryPriceMultiplier) : 0);
			// Non-spell items never count as already unlocked here, so both buttons stay
			// available.
			this.m_bAlreadyUnlocked = false;
		}
		this.m_eCurrency1 = ECurrency.Diamonds;
		this.m_eCurrency2 = ECurrency.Diamonds;
		// Item panels use the text captions instead of the "Buy N" rows.
		this.m_purchaseInfo1.Visible = false;
		this.m_purchaseInfo2.Visible = false;
		this.m_ePanelType = InGamePurchasePanel.EPanelType.Item;
		// This call must come after m_bAlreadyUnlocked is computed, because that flag decides
		// whether button 2 is hidden.
		this.UpdateButtonAvailability(this.m_eCurrency1, this.m_eCurrency2, this.m_nPrice1, this.m_nPrice2);
		Helper.HelperStrings helperStrings = new Helper.HelperStrings(this.m_game.SharedState.Texts, this.m_game.SharedState.Side, marketItem.Item);
		this.m_textResourceInfo.SetText(helperStrings.StrDescription);
		this.m_spriteConfirmCurrency1.Alpha = (FixedPoint)1f;
		this.m_textPurchasePermanently.Alpha = (FixedPoint)1f;
		// The try caption follows button 2: it is hidden when the item is already unlocked.
		this.m_textPurchaseForOneBattle.Alpha = ((!this.m_bAlreadyUnlocked) ? ((FixedPoint)1f) : ((FixedPoint)0f));
		this.m_spriteResIcon.Alpha = (FixedPoint)0f;
		this.m_textYouNeedAdditional.Alpha = (FixedPoint)0f;
		this.m_textNeedResCount.Alpha = (FixedPoint)0f;
		this.m_textNeedResReason.Alpha = (FixedPoint)0f;
		// Shop items use their shop picture at half scale, and spells and enchantments use the
		// marketplace item's enabled texture at full scale.
		this.m_spriteIcon.Texture = ((!bIsSpellOrEnchantment) ? Shop.GetItemMainTexture(this.m_shopElements.m_texShopItemPics, marketItem.Item, true) : marketItem.ItemTexEnabled);
		this.m_spriteIcon.ResizeToTextureFixNoStretch();
		this.m_spriteIcon.Scale = (FixedPoint)((!bIsSpellOrEnchantment) ? 0.5f : 1f);
		this.Title = ((!bIsSpellOrEnchantment) ? itemUpgrade.Name : this.GetSpellTitle(marketItem.Item));
		this.m_textPurchasePermanently.Value = ((!this.m_bAlreadyUnlocked) ? this.m_texts.GetText("UnlockPermanently") : this.m_texts.GetText("EnableInBattle"));
		this.m_textPurchasePermanently.ResizeToFitTextFixNoStretch();
		// Captions may be at most 1.2 times the button width. For example, a 120-wide button with
		// text scale 0.6 allows 200 unscaled units; a 300-wide caption gives 300/1.2 = 250 > 200,
		// so its width is clamped to 240, which displays as 144.
		FixedPoint fMaxLabelOverflow = (FixedPoint)1.2f;
		if (this.m_textPurchasePermanently.Width / fMaxLabelOverflow > this.m_btnConfirm1.Entity.Width / this.m_textPurchasePermanently.Scale)
		{
			this.m_textPurchasePermanently.Width = this.m_btnConfirm1.Entity.Width / this.m_textPurchasePermanently.Scale * fMaxLabelOverflow;
		}
		this.m_textPurchaseForOneBattle.Value = this.m_texts.GetText("TryOnce");
		this.m_textPurchaseForOneBattle.ResizeToFitTextFixNoStretch();
		if (this.m_textPurchaseForOneBattle.Width / fMaxLabelOverflow > this.m_btnConfirm2.Entity.Width / this.m_textPurchaseForOneBattle.Scale)
		{
			this.m_textPurchaseForOneBattle.Width = this.m_btnConfirm2.Entity.Width / this.m_textPurchaseForOneBattle.Scale * fMaxLabelOverflow;
		}
		this.m_textConfirm1Price.Value = this.m_nPrice1.ToString();
		this.m_textConfirm1Price.ResizeToFitTextFixNoStretch();
		// Tutorial mode shows the "Free" text in place of the try price, which is 0 there.
		this.m_textConfirm2Price.Value = ((!this.m_bTutorialMode) ? this.m_nPrice2.ToString() : this.m_game.SharedState.Texts.GetText("Free"));
		this.m_textConfirm2Price.ResizeToFitTextFixNoStretch();
		// SetupButtons runs last because it needs the final price widths and currency icon sizes.
		this.SetupButtons();
	}

	/// <summary>
	/// Maps each spell and enchantment item to its title text key. Any other item falls through and
	/// gets an empty title.
	/// </summary>
	protected string GetSpellTitle(EMarketplaceItem eItem)
	{
		string strTitle = string.Empty;
		switch (eItem)
		{
		case EMarketplaceItem.Spell_Berserker:
			strTitle = this.m_texts.GetText("BerserkerSpell");
			break;
		case EMarketplaceItem.Spell_Duplicate:
			strTitle = this.m_texts.GetText("DuplicateSpell");
			break;
		case EMarketplaceItem.Spell_Heal:
			strTitle = this.m_texts.GetText("HealSpell");
			break;
		case EMarketplaceItem.Spell_Invisibility:
			strTitle = this.m_texts.GetText("InvisibilitySpell");
			break;
		case EMarketplaceItem.Spell_Might:
			strTitle = this.m_texts.GetText("MightSpell");
			break;
		case EMarketplaceItem.Spell_Reanimate:
			strTitle = this.m_texts.GetText("ReanimateSpell");
			break;
		case EMarketplaceItem.Spell_Sprint:
			strTitle = this.m_texts.GetText("SprintSpell");
			break;
		case EMarketplaceItem.Spell_StoneSkin:
			strTitle = this.m_texts.GetText("StoneSkinSpell");
			break;
		case EMarketplaceItem.Enchantment_Armour:
			strTitle = this.m_texts.GetText("ArmourSpell");
			break;
		case EMarketplaceItem.Enchantment_DoubleEffort:
			strTitle = this.m_texts.GetText("DoubleEffortSpell");
			break;
		case EMarketplaceItem.Enchantment_Explosives:
			strTitle = this.m_texts.GetText("ExplosivesSpell");
			break;
		case EMarketplaceItem.Enchantment_Fear:
			strTitle = this.m_texts.GetText("FearSpell");
			break;
		case EMarketplaceItem.Enchantment_Overwork:
			strTitle = this.m_texts.GetText("OverworkSpell");
			break;
		case EMarketplaceItem.Enchantment_PatchUp:
			strTitle = this.m_texts.GetText("PatchUpSpell");
			break;
		case EMarketplaceItem.Enchantment_Repair:
			strTitle = this.m_texts.GetText("RepairSpell");
			break;
		case EMarketplaceItem.Enchantment_Spikes:
			strTitle = this.m_texts.GetText("SpikesSpell");
			break;
		}
		return strTitle;
	}

	/// <summary>
	/// Prepares the panel to buy a battle resource outright: button 1 costs diamonds and button 2
	/// costs gold, each for a fixed number of units with its own description.
	/// </summary>
	public void Setup(EBattleResource eResource)
	{
		this.m_bAlreadyUnlocked = false;
		this.m_eCurrency1 = ECurrency.Diamonds;
		this.m_eCurrency2 = ECurrency.Gold;
		this.m_ePurchasedResource = eResource;
		this.m_eUnlockedItem = EMarketplaceItem.Unknown;
		string strDescription = string.Empty;
		this.m_ePanelType = InGamePurchasePanel.EPanelType.Resource;
		// For a resource value not listed here the switch sets nothing, so the title, icon,
		// prices, amounts and description keep what the previous Setup left (the description
		// becomes empty).
		switch (eResource)
		{
		case EBattleResource.ChaosFood:
			this.Title = this.m_texts.GetText("BuyFood");
			this.m_spriteIcon.Texture = this.m_battle.m_texBigResourceFood;
			this.m_nPrice1 = Global.Consts.Battle.InGamePurchases.ChaosFood.Price1;
			this.m_nPrice2 = Global.Consts.Battle.InGamePurchases.ChaosFood.Price2;
			this.m_nPurchaseAmmount1 = Global.Consts.Battle.InGamePurchases.ChaosFood.Units1;
			this.m_nPurchaseAmmount2 = Global.Consts.Battle.InGamePurchases.ChaosFood.Units2;
			strDescription = this.m_texts.GetText("FoodDescription");
			break;
		case EBattleResource.OrderFood:
			this.Title = this.m_texts.GetText("BuyFood");
			this.m_spriteIcon.Texture = this.m_battle.m_texBigResourceFood;
			this.m_nPrice1 = Global.Consts.Battle.InGamePurchases.OrderFood.Price1;
			this.m_nPrice2 = Global.Consts.Battle.InGamePurchases.OrderFood.Price2;
			this.m_nPurchaseAmmount1 = Global.Consts.Battle.InGamePurchases.OrderFood.Units1;
			this.m_nPurchaseAmmount2 = Global.Consts.Battle.InGamePurchases.OrderFood.Units2;
			strDescription = this.m_texts.GetText("FoodDescription");
			break;
		case EBattleResource.Faith:
			this.Title = this.m_texts.GetText("BuyFaith");
			this.m_spriteIcon.Texture = this.m_battle.m_texBigResourceSpell;
			this.m_nPrice1 = Global.Consts.Battle.InGamePurchases.Faith.Price1;
			this.m_nPrice2 = Global.Consts.Battle.InGamePurchases.Faith.Price2;
			this.m_nPurchaseAmmount1 = Global.Consts.Battle.InGamePurchases.Faith.Units1;
			this.m_nPurchaseAmmount2 = Global.Consts.Battle.InGamePurchases.Faith.Units2;
			strDescription = this.m_texts.GetText("FaithDescription");
			break;
		case EBattleResource.Rage:
			this.Title = this.m_texts.GetText("BuyRage");
			this.m_spriteIcon.Texture = this.m_battle.m_texBigResourceSpell;
			this.m_nPrice1 = Global.Consts.Battle.InGamePurchases.Rage.Price1;
			this.m_nPrice2 = Global.Consts.Battle.InGamePurchases.Rage.Price2;
			this.m_nPurchaseAmmount1 = Global.Consts.Battle.InGamePurchases.Rage.Units1;
			this.m_nPurchaseAmmount2 = Global.Consts.Battle.InGamePurchases.Rage.Units2;
			strDescription = this.m_texts.GetText("RageDescription");
			break;
		}
		// The resource enum's integer value is used directly as the index into the battle resource
		// pictures.
		this.m_purchaseInfo1.ReSetup(this.m_sharedElements.m_texBattleResourcesPics[(int)eResource], this.m_nPurchaseAmmount1);
		this.m_purchaseInfo2.ReSetup(this.m_sharedElements.m_texBattleResourcesPics[(int)eResource], this.m_nPurchaseAmmount2);
		this.m_purchaseInfo1.Visible = true;
		this.m_purchaseInfo2.Visible = true;
		this.m_spriteConfirmCurrency1.Alpha = (FixedPoint)1f;
		this.m_spriteConfirmCurrency2.Alpha = (FixedPoint)1f;
		// The text captions are hidden because the "Buy [icon] N" rows take their place at the
		// buttons.
		this.m_textPurchasePermanently.Alpha = (FixedPoint)0f;
		this.m_textPurchaseForOneBattle.Alpha = (FixedPoint)0f;
		this.m_spriteResIcon.Alpha = (FixedPoint)0f;
		this.m_textYouNeedAdditional.Alpha = (FixedPoint)0f;
		this.m_textNeedResCount.Alpha = (FixedPoint)0f;
		this.m_textNeedResReason.Alpha = (FixedPoint)0f;
		this.m_textResourceInfo.SetText(strDescription);
		this.m_textConfirm1Price.Value = this.m_nPrice1.ToString();
		this.m_textConfirm1Price.ResizeToFitTextFixNoStretch();
		this.m_textConfirm2Price.Value = this.m_nPrice2.ToString();
		this.m_textConfirm2Price.ResizeToFitTextFixNoStretch();
		// Here the currencies are set before this call, so button 2's icon gets the gold texture.
		this.UpdateButtonAvailability(this.m_eCurrency1, this.m_eCurrency2, this.m_nPrice1, this.m_nPrice2);
		this.m_spriteIcon.ResizeToTextureFixNoStretch();
		this.m_spriteIcon.Scale = (FixedPoint)0.8f;
		this.SetupButtons();
	}

	/// <summary>
	/// Offers the resource that marketItem costs, with the same prices and amounts as the
	/// resource-only Setup. Instead of a description it shows "you need [icon] N" and a reason line
	/// based on the item's type.
	/// </summary>
	public void Setup(MarketplaceItem marketItem, int nRequiredAmmount)
	{
		this.m_bAlreadyUnlocked = false;
		this.m_eCurrency1 = ECurrency.Diamonds;
		this.m_eCurrency2 = ECurrency.Gold;
		this.m_ePurchasedResource = marketItem.Resource;
		this.m_eUnlockedItem = EMarketplaceItem.Unknown;
		this.m_ePanelType = InGamePurchasePanel.EPanelType.ResourceForItem;
		switch (this.m_ePurchasedResource)
		{
		case EBattleResource.ChaosFood:
			this.Title = this.m_texts.GetText("BuyFood");
			this.m_spriteIcon.Texture = this.m_battle.m_texBigResourceFood;
			this.m_nPrice1 = Global.Consts.Battle.InGamePurchases.ChaosFood.Price1;
			this.m_nPrice2 = Global.Consts.Battle.InGamePurchases.ChaosFood.Price2;
			this.m_nPurchaseAmmount1 = Global.Consts.Battle.InGamePurchases.ChaosFood.Units1;
			this.m_nPurchaseAmmount2 = Global.Consts.Battle.InGamePurchases.ChaosFood.Units2;
			break;
		case EBattleResource.OrderFood:
			this.Title = this.m_texts.GetText("BuyFood");
			this.m_spriteIcon.Texture = this.m_battle.m_texBigResourceFood;
			this.m_nPrice1 = Global.Consts.Battle.InGamePurchases.OrderFood.Price1;
			this.m_nPrice2 = Global.Consts.Battle.InGamePurchases.OrderFood.Price2;
			this.m_nPurchaseAmmount1 = Global.Consts.Battle.InGamePurchases.OrderFood.Units1;
			this.m_nPurchaseAmmount2 = Global.Consts.Battle.InGamePurchases.OrderFood.Units2;
			break;
		case EBattleResource.Faith:
			this.Title = this.m_texts.GetText("BuyFaith");
			this.m_spriteIcon.Texture = this.m_battle.m_texBigResourceSpell;
			this.m_nPrice1 = Global.Consts.Battle.InGamePurchases.Faith.Price1;
			this.m_nPrice2 = Global.Consts.Battle.InGamePurchases.Faith.Price2;
			this.m_nPurchaseAmmount1 = Global.Consts.Battle.InGamePurchases.Faith.Units1;
			this.m_nPurchaseAmmount2 = Global.Consts.Battle.InGamePurchases.Faith.Units2;
			break;
		case EBattleResource.Rage:
			this.Title = this.m_texts.GetText("BuyRage");
			this.m_spriteIcon.Texture = this.m_battle.m_texBigResourceSpell;
			this.m_nPrice1 = Global.Consts.Battle.InGamePurchases.Rage.Price1;
			this.m_nPrice2 = Global.Consts.Battle.InGamePurchases.Rage.Price2;
			this.m_nPurchaseAmmount1 = Global.Consts.Battle.InGamePurchases.Rage.Units1;
			this.m_nPurchaseAmmount2 = Global.Consts.Battle.InGamePurchases.Rage.Units2;
			break;
		}
		this.m_purchaseInfo1.ReSetup(this.m_sharedElements.m_texBattleResourcesPics[(int)this.m_ePurchasedResource], this.m_nPurchaseAmmount1);
		this.m_purchaseInfo2.ReSetup(this.m_sharedElements.m_texBattleResourcesPics[(int)this.m_ePurchasedResource], this.m_nPurchaseAmmount2);
		this.m_purchaseInfo1.Visible = true;
		this.m_purchaseInfo2.Visible = true;
		// The description is cleared because this layout does not place it, and any leftover text
		// from an earlier setup would otherwise stay on screen.
		this.m_textResourceInfo.SetText(string.Empty);
		this.m_spriteConfirmCurrency1.Alpha = (FixedPoint)1f;
		this.m_spriteConfirmCurrency2.Alpha = (FixedPoint)1f;
		this.m_textPurchasePermanently.Alpha = (FixedPoint)0f;
		this.m_textPurchaseForOneBattle.Alpha = (FixedPoint)0f;
		this.m_spriteResIcon.Alpha = (FixedPoint)1f;
		this.m_textYouNeedAdditional.Alpha = (FixedPoint)1f;
		this.m_textNeedResCount.Alpha = (FixedPoint)1f;
		this.m_textNeedResReason.Alpha = (FixedPoint)1f;
		// The trailing space keeps the "you need" text apart from the resource icon placed right
		// after it.
		this.m_textYouNeedAdditional.Value = this.m_texts.GetText("YouNeed") + " ";
		this.m_textYouNeedAdditional.ResizeToFitTextFixNoStretch();
		this.m_spriteResIcon.Texture = this.m_sharedElements.m_texBattleResourcesPics[(int)this.m_ePurchasedResource];
		this.m_spriteResIcon.ResizeToTextureFixNoStretch();
		this.m_spriteResIcon.Scale = (FixedPoint)0.8f;
		EMarketplaceItemType marketplaceItemType = Marketplace.GetMarketplaceItemType(marketItem.Item);
		string strReason = string.Empty;
		// Warriors, buildings and spells or enchantments each get their own reason text; any other
		// type leaves the reason empty.
		switch (marketplaceItemType)
		{
		case EMarketplaceItemType.Warrior:
			strReason = this.m_texts.GetText("ToPurchaseThisWarrior");
			break;
		case EMarketplaceItemType.Building:
			strReason = this.m_texts.GetText("ToPurchaseThisBuilding");
			break;
		case EMarketplaceItemType.Spell:
		case EMarketplaceItemType.Enchantment:
			strReason = this.m_texts.GetText("ToPurchaseThisSpell");
			break;
		}
		this.m_textNeedResReason.Value = strReason;
		// A reason text that starts with a comma has the comma moved onto the count. For example,
		// ", to buy this" with 12 required gives the count "12," and the reason "to buy this".
		if (strReason.StartsWith(","))
		{
			this.m_textNeedResCount.Value = nRequiredAmmount.ToString() + ",";
			this.m_textNeedResReason.Value = strReason.Substring(1).Trim();
		}
		else
		{
			this.m_textNeedResCount.Value = nRequiredAmmount.ToString();
			this.m_textNeedResReason.Value = strReason;
		}
		this.m_textNeedResCount.ResizeToFitTextFixNoStretch();
		this.m_textNeedResReason.ResizeToFitTextFixNoStretch();
		this.m_textConfirm1Price.Value = this.m_nPrice1.ToString();
		this.m_textConfirm1Price.ResizeToFitTextFixNoStretch();
		this.m_textConfirm2Price.Value = this.m_nPrice2.ToString();
		this.m_textConfirm2Price.ResizeToFitTextFixNoStretch();
		this.UpdateButtonAvailability(this.m_eCurrency1, this.m_eCurrency2, this.m_nPrice1, this.m_nPrice2);
		this.m_spriteIcon.ResizeToTextureFixNoStretch();
		this.m_spriteIcon.Scale = (FixedPoint)0.8f;
		this.SetupButtons();
	}

	/// <summary>
	/// Centres a [currency icon][gap][price] group inside each confirm button. With a scale factor
	/// of 1, an icon 40 wide, a gap of 5 and a price 30 wide make 75 in total; the icon centre is
	/// offset by (40-75)/2 = -17.5 and the price centre by (75-30)/2 = 22.5, so the group spans
	/// -37.5 to 37.5.
	/// </summary>
	public void SetupButtons()
	{
		FixedPoint fCurrencyIconWidth = this.m_spriteConfirmCurrency1.Width * this.m_spriteConfirmCurrency1.Scale;
		FixedPoint fGap = (FixedPoint)5 * Stage.FixNoStretch;
		FixedPoint fPriceWidth = this.m_textConfirm1Price.Width * this.m_textConfirm1Price.Scale;
		FixedPoint fTotalWidth = fCurrencyIconWidth + fGap + fPriceWidth;
		this.m_spriteConfirmCurrency1.CenterPos = this.m_btnConfirm1.Entity.CenterPos + new FixedVector2((fCurrencyIconWidth - fTotalWidth) / (FixedPoint)2, (FixedPoint)0 * Stage.FixNoStretch);
		// The price label is also shifted 4 units in y relative to the icon.
		this.m_textConfirm1Price.CenterPos = this.m_btnConfirm1.Entity.CenterPos + new FixedVector2((fTotalWidth - fPriceWidth) / (FixedPoint)2, (FixedPoint)4 * Stage.FixNoStretch);
		// Each label and icon is unlocked and then locked again to its button entity after being
		// positioned, so the registration reflects the new layout.
		this.m_lockedEntitiesManager.Unlock(this.m_spriteConfirmCurrency1);
		this.m_lockedEntitiesManager.Unlock(this.m_textConfirm1Price);
		this.m_lockedEntitiesManager.Lock(this.m_spriteConfirmCurrency1, this.m_btnConfirm1.Entity);
		this.m_lockedEntitiesManager.Lock(this.m_textConfirm1Price, this.m_btnConfirm1.Entity);
		// The same layout is repeated for button 2 using its own icon and price widths.
		fCurrencyIconWidth = this.m_spriteConfirmCurrency2.Width * this.m_spriteConfirmCurrency2.Scale;
		fGap = (FixedPoint)5 * Stage.FixNoStretch;
		fPriceWidth = this.m_textConfirm2Price.Width * this.m_textConfirm2Price.Scale;
		fTotalWidth = fCurrencyIconWidth + fGap + fPriceWidth;
		this.m_lockedEntitiesManager.Unlock(this.m_spriteConfirmCurrency2);
		this.m_lockedEntitiesManager.Unlock(this.m_textConfirm2Price);
		this.m_spriteConfirmCurrency2.CenterPos = this.m_btnConfirm2.Entity.CenterPos + new FixedVector2((fCurrencyIconWidth - fTotalWidth) / (FixedPoint)2, (FixedPoint)0 * Stage.FixNoStretch);
		this.m_textConfirm2Price.CenterPos = this.m_btnConfirm2.Entity.CenterPos + new FixedVector2((fTotalWidth - fPriceWidth) / (FixedPoint)2, (FixedPoint)4 * Stage.FixNoStretch);
		this.m_lockedEntitiesManager.Lock(this.m_spriteConfirmCurrency2, this.m_btnConfirm2.Entity);
		this.m_lockedEntitiesManager.Lock(this.m_textConfirm2Price, this.m_btnConfirm2.Entity);
	}

	/// <summary>
	/// Compares the price with the live gold or diamonds balance. An equal balance counts as
	/// enough, and any currency other than Gold or Diamonds returns false.
	/// </summary>
	public bool HasEnoughCurrency(ECurrency eCurrency, int nPrice)
	{
		bool flag = eCurrency == ECurrency.Gold && this.m_battle.Game.SharedState.PlayerGold.Get() >= nPrice;
		bool flag2 = eCurrency == ECurrency.Diamonds && this.m_battle.Game.SharedState.PlayerDiamonds.Get() >= nPrice;
		return flag || flag2;
	}

	/// <summary>
	/// Runs every frame. It syncs the currency boxes and close button, resizes the background to
	/// fit the current panel type's content, places that content, and then positions both buttons
	/// and the purchase rows.
	/// </summary>
	public override void Update(FixedPoint fDeltaTime)
	{
		base.Update(fDeltaTime);
		// The currency boxes are shown only while the battle GUI reports a currency dialog as
		// visible.
		this.m_inGameCurrencyBoxes.Visible = this.m_battle.BattleGUI.IsAnyCurrencyDialogVisible();
		// In tutorial mode the close button is both hidden and inactive, so the panel cannot be
		// dismissed.
		this.BtnClose.SetAlphaForAllStates((FixedPoint)((!this.m_bTutorialMode) ? 1 : 0));
		this.BtnClose.Active = (!this.m_bTutorialMode);
		// All horizontal spacing is built from this margin: two margins before the icon, one
		// between the icon and the text, and two after the text.
		FixedPoint fMargin = (FixedPoint)25f * Stage.FixX;
		FixedPoint fResCountGap = (FixedPoint)3f * Stage.FixX;
		FixedPoint fHalfBgWidth = (FixedPoint)0;
		FixedPoint fIconWidth = this.m_spriteIcon.Width * this.m_spriteIcon.Scale;
		FixedPoint fNeedRowWidth = (FixedPoint)0;
		FixedPoint fReasonRowWidth = (FixedPoint)0;
		FixedPoint fContentWidth = (FixedPoint)0;
		switch (this.m_ePanelType)
		{
		case InGamePurchasePanel.EPanelType.Item:
		{
			FixedPoint fInfoTextWidth = this.m_textResourceInfo.GetWidth() * this.m_textResourceInfo.FontScale * this.m_textResourceInfo.OverallScale;
			// Width is 5 margins plus icon plus text. With a margin of 25, an icon 100 wide and
			// text 300 wide, that gives 125 + 100 + 300 = 525, and the icon centre lands at -262.5
			// + 50 + 50 = -162.5 from the background centre.
			this.SpritePanelBackground.Width = fMargin * (FixedPoint)2 + fIconWidth + fMargin + fInfoTextWidth + fMargin * (FixedPoint)2;
			this.SpritePanelBackground.Height = (FixedPoint)200 * Stage.FixNoStretch;
			fHalfBgWidth = this.SpritePanelBackground.Width / (FixedPoint)2;
			this.m_spriteIcon.CenterPos = this.SpritePanelBackground.CenterPos + new FixedVector2(-fHalfBgWidth + fMargin * (FixedPoint)2 + fIconWidth / (FixedPoint)2, (-(FixedPoint)15) * Stage.FixNoStretch);
			this.m_textResourceInfo.CenterPos = this.m_spriteIcon.CenterPos + new FixedVector2(fIconWidth / (FixedPoint)2 + fMargin, (FixedPoint)0 * Stage.FixNoStretch);
			break;
		}
		case InGamePurchasePanel.EPanelType.Resource:
		{
			FixedPoint fInfoTextWidth = this.m_textResourceInfo.GetWidth() * this.m_textResourceInfo.FontScale * this.m_textResourceInfo.OverallScale;
			this.SpritePanelBackground.Width = fMargin * (FixedPoint)2 + fIconWidth + fMargin + fInfoTextWidth + fMargin * (FixedPoint)2;
			// Resource panels are 170 high with the icon raised 20; item panels are 200 high with
			// the icon raised 15.
			this.SpritePanelBackground.Height = (FixedPoint)170 * Stage.FixNoStretch;
			fHalfBgWidth = this.SpritePanelBackground.Width / (FixedPoint)2;
			this.m_spriteIcon.CenterPos = this.SpritePanelBackground.CenterPos + new FixedVector2(-fHalfBgWidth + fMargin * (FixedPoint)2 + fIconWidth / (FixedPoint)2, (-(FixedPoint)20) * Stage.FixNoStretch);
			this.m_textResourceInfo.CenterPos = this.m_spriteIcon.CenterPos + new FixedVector2(fIconWidth / (FixedPoint)2 + fMargin, (FixedPoint)0 * Stage.FixNoStretch);
			break;
		}
		case InGamePurchasePanel.EPanelType.ResourceForItem:
		{
			FixedPoint fYouNeedWidth = this.m_textYouNeedAdditional.Width * this.m_textYouNeedAdditional.Scale;
			FixedPoint fResIconWidth = this.m_spriteResIcon.Width * this.m_spriteResIcon.Scale;
			FixedPoint fResCountWidth = this.m_textNeedResCount.Width * this.m_textNeedResCount.Scale;
			FixedPoint fReasonTextWidth = this.m_textNeedResReason.Width * this.m_textNeedResReason.Scale;
			fNeedRowWidth = fYouNeedWidth + fResIconWidth + fResCountGap + fResCountWidth;
			fReasonRowWidth = fReasonTextWidth;
			// The content width is the wider of the "you need" row and the reason row. For
			// example, rows of 180 and 220 give 220.
			fContentWidth = ((fNeedRowWidth <= fReasonRowWidth) ? fReasonRowWidth : fNeedRowWidth);
			this.SpritePanelBackground.Width = fMargin * (FixedPoint)2 + fIconWidth + fMargin + fContentWidth + fMargin * (FixedPoint)2;
			this.SpritePanelBackground.Height = (FixedPoint)170 * Stage.FixNoStretch;
			fHalfBgWidth = this.SpritePanelBackground.Width / (FixedPoint)2;
			// This branch anchors the icon on the panel's CenterPos, while the other branches use
			// the background's CenterPos.
			this.m_spriteIcon.CenterPos = this.CenterPos + new FixedVector2(-fHalfBgWidth + fMargin * (FixedPoint)2 + fIconWidth / (FixedPoint)2, (-(FixedPoint)20) * Stage.FixNoStretch);
			// The "you need" row sits 15 up from the icon centre. The resource icon drops 7 and
			// the count rises 7 again, which puts the count back on the text's line, and the
			// reason row sits 25 down from the icon centre.
			this.m_textYouNeedAdditional.CenterPos = this.m_spriteIcon.CenterPos + new FixedVector2(fIconWidth / (FixedPoint)2 + fMargin + fYouNeedWidth / (FixedPoint)2, (-(FixedPoint)15) * Stage.FixNoStretch);
			this.m_spriteResIcon.CenterPos = this.m_textYouNeedAdditional.CenterPos + new FixedVector2(fYouNeedWidth / (FixedPoint)2 + fResIconWidth / (FixedPoint)2, (-(FixedPoint)7) * Stage.FixNoStretch);
			this.m_textNeedResCount.CenterPos = this.m_spriteResIcon.CenterPos + new FixedVector2(fResIconWidth / (FixedPoint)2 + fResCountGap + fResCountWidth / (FixedPoint)2, (FixedPoint)7 * Stage.FixNoStretch);
			this.m_textNeedResReason.CenterPos = this.m_spriteIcon.CenterPos + new FixedVector2(fIconWidth / (FixedPoint)2 + fMargin + fReasonTextWidth / (FixedPoint)2, (FixedPoint)25 * Stage.FixNoStretch);
			break;
		}
		}
		// Button 1 sits a quarter of the width left of centre, or exactly at the centre when
		// button 2 is hidden for an unlocked item. Both buttons are offset by half the background
		// height.
		FixedPoint fBtn1OffsetX = (!this.m_bAlreadyUnlocked) ? (-this.SpritePanelBackground.Width / (FixedPoint)4) : ((FixedPoint)0);
		this.m_btnConfirm1.SetPositionForAllStates(this.CenterPos + new FixedVector2(fBtn1OffsetX, this.SpritePanelBackground.Height / (FixedPoint)2));
		this.m_btnConfirm1.UpdateSurface();
		this.m_btnConfirm2.SetPositionForAllStates(this.CenterPos + new FixedVector2(this.SpritePanelBackground.Width / (FixedPoint)4, this.SpritePanelBackground.Height / (FixedPoint)2));
		this.m_btnConfirm2.UpdateSurface();
		// Each purchase row and its caption share one point, offset 30 units in y from the button.
		// Only one of the two is visible for a given panel type.
		this.m_purchaseInfo1.CenterPos = this.m_btnConfirm1.Entity.CenterPos + new FixedVector2((FixedPoint)0, (-(FixedPoint)30) * Stage.FixNoStretch);
		this.m_textPurchasePermanently.CenterPos = this.m_purchaseInfo1.CenterPos;
		this.m_purchaseInfo2.CenterPos = this.m_btnConfirm2.Entity.CenterPos + new FixedVector2((FixedPoint)0, (-(FixedPoint)30) * Stage.FixNoStretch);
		this.m_textPurchaseForOneBattle.CenterPos = this.m_purchaseInfo2.CenterPos;
		// The locked entities are updated after the buttons have moved this frame, so the pinned
		// price labels and icons are processed against the new button positions.
		this.m_lockedEntitiesManager.Update();
		this.m_inGameCurrencyBoxes.Update(fDeltaTime);
	}

	/// <summary>
	/// Selects which content and layout Update uses: Item for unlocking or trying an item, Resource
	/// for a direct resource purchase, and ResourceForItem for the "you need more" resource
	/// purchase.
	/// </summary>
	protected enum EPanelType
	{
		Item,
		Resource,
		ResourceForItem
	}

	/// <summary>
	/// A small "Buy [icon] N" row made of a text, an icon and a number. It lays itself out whenever
	/// CenterPos is assigned and shows or hides all three parts through Visible.
	/// </summary>
	protected class PurchaseInfo
	{
		protected Text m_textBuy;

		protected Sprite2D m_spriteIcon;

		protected Text m_textNumber;

		protected FixedVector2 m_vCenterPos;

		/// <summary>
		/// When false, Visible keeps the "Buy" text hidden even though the icon and number are
		/// shown.
		/// </summary>
		protected bool m_bTextPlusVisible = true;

		protected bool m_bVisible = true;

		public PurchaseInfo(World world, Texts texts, FastTexture texIcon, AngelFont font, Color textColour, int nNumber, int nDepth)
		{
			this.m_textBuy = world.Texts.Create();
			this.m_textBuy.Font = font;
			this.m_textBuy.Value = texts.GetText("Buy") + " ";
			this.m_textBuy.ResizeToFitTextFixNoStretch();
			this.m_textBuy.Depth = nDepth;
			this.m_textBuy.Scale = (FixedPoint)0.6f;
			this.m_textBuy.Colour = textColour;
			this.m_spriteIcon = world.Sprites.Create();
			this.m_spriteIcon.Texture = texIcon;
			this.m_spriteIcon.ResizeToTextureFixNoStretch();
			this.m_spriteIcon.Depth = nDepth;
			this.m_spriteIcon.Scale = (FixedPoint)0.5f;
			this.m_textNumber = world.Texts.Create();
			this.m_textNumber.Font = font;
			this.m_textNumber.Value = nNumber.ToString();
			this.m_textNumber.ResizeToFitTextFixNoStretch();
			this.m_textNumber.Depth = nDepth;
			this.m_textNumber.Scale = (FixedPoint)0.6f;
			this.m_textNumber.Colour = textColour;
			// The row starts centred horizontally at y = -ScreenHeight/2 until the panel positions
			// it.
			this.CenterPos = (FixedVector2)new Vector2((float)(Stage.ScreenWidth / 2), (float)(-Stage.ScreenHeight / 2));
		}

		public Sprite2D SpriteIcon
		{
			get
			{
				return this.m_spriteIcon;
			}
			set
			{
				this.m_spriteIcon = value;
			}
		}

		public bool TextPlusVisible
		{
			get
			{
				return this.m_bTextPlusVisible;
			}
			set
			{
				this.m_bTextPlusVisible = value;
				this.m_textBuy.Alpha = (FixedPoint)0f;
			}
		}

		public bool Visible
		{
			get
			{
				return this.m_bVisible;
			}
			set
			{
				this.m_bVisible = value;
				if (value)
				{
					// Showing the row shows the "Buy" text only when m_bTextPlusVisible is set,
					// while the icon and number always become opaque.
					this.m_textBuy.Alpha = ((!this.m_bTextPlusVisible) ? ((FixedPoint)0f) : ((FixedPoint)1f));
					this.m_spriteIcon.Alpha = (FixedPoint)1f;
					this.m_textNumber.Alpha = (FixedPoint)1f;
				}
				else
				{
					this.m_textBuy.Alpha = (FixedPoint)0f;
					this.m_spriteIcon.Alpha = (FixedPoint)0f;
					this.m_textNumber.Alpha = (FixedPoint)0f;
				}
			}
		}

		public FixedVector2 CenterPos
		{
			get
			{
				return this.m_vCenterPos;
			}
			set
			{
				this.m_vCenterPos = value;
				// Lays out [Buy][icon][gap][number] centred on the given point. For widths 40, 20,
				// 2 and 10 the total is 72: "Buy" spans -36 to 4, the icon's offset is (72-20)/2 -
				// 10 - 2 = 14 so it spans 4 to 24, and the number's offset is 31 so it spans 26 to
				// 36.
				FixedPoint fGap = (FixedPoint)2f * Stage.FixX;
				FixedPoint fBuyTextWidth = this.m_textBuy.Width * this.m_textBuy.Scale;
				FixedPoint fIconWidth = this.m_spriteIcon.Width * this.m_spriteIcon.Scale;
				FixedPoint fNumberWidth = this.m_textNumber.Width * this.m_textNumber.Scale;
				FixedPoint fTotalWidth = fBuyTextWidth + fIconWidth + fGap + fNumberWidth;
				this.m_textBuy.CenterPos = this.m_vCenterPos + new FixedVector2((fBuyTextWidth - fTotalWidth) / (FixedPoint)2, (FixedPoint)0);
				// The icon is also lowered 3 units relative to the texts.
				this.m_spriteIcon.CenterPos = this.m_vCenterPos + new FixedVector2((fTotalWidth - fIconWidth) / (FixedPoint)2 - fNumberWidth - fGap, (-(FixedPoint)3) * Stage.FixNoStretch);
				this.m_textNumber.CenterPos = this.m_vCenterPos + new FixedVector2((fTotalWidth - fNumberWidth) / (FixedPoint)2, (FixedPoint)0);
			}
		}

		/// <summary>
		/// Changes the icon and number without moving them. The layout is only recomputed when
		/// CenterPos is next assigned, which the panel's Update does every frame.
		/// </summary>
		public void ReSetup(FastTexture texIcon, int nNumber)
		{
			this.m_spriteIcon.Texture = texIcon;
			this.m_spriteIcon.ResizeToTextureFixNoStretch();
			this.m_textNumber.Value = nNumber.ToString();
			this.m_textNumber.ResizeToFitTextFixNoStretch();
		}
	}
}
