/*
 * Runs one purchasable entry on a battle marketplace track, made of an item sprite, a price tag, a
 * price text and a lock overlay. The constructor creates those display objects, and SetupItem maps
 * the item value to textures, a paying resource, a base price and a level-object radius. Each
 * frame, Update drives the EState machine: it places the images on an arched track from the
 * normalised horizontal position and, while Normal or Respawn, refreshes the enabled or disabled
 * look through UpdateItemAvailability. PayAndConsumeAtScreenPos charges the shared resource pool,
 * passes a copied sprite to the marketplace as a consumed item and starts a Respawn or FadeOut
 * animation.
 */
using System.Collections.Generic;
using UnityEngine;

public class MarketplaceItem
{
	/// <summary>
	/// Normal and Respawn items can be grabbed. Respawn fades the item picture back in after a
	/// purchase and then returns to Normal. FadeOut fades everything out, then switches to Dead and
	/// asks the marketplace to replace the item with a shrinking hole. Update does nothing for
	/// Dead.
	/// </summary>
	public enum EState
	{
		Normal,
		FadeOut,
		Respawn,
		Dead
	}

	protected Marketplace m_marketplace;

	protected MarketplaceElements m_elements;

	protected Game m_game;

	protected ItemDataManager m_itemManager;

	protected EMarketplaceItemType m_eItemType;

	protected EMarketplaceItem m_eItem;

	protected EBattleResource m_eResource;

	/// <summary>
	/// Filled by SetupItemPrice from item-manager costs or spell cost constants.
	/// RecalculateFinalPrice rounds it into m_nFinalPrice.
	/// </summary>
	protected FixedPoint m_fBasePrice;

	protected FixedPoint m_fPriceMult;

	/// <summary>
	/// Integer price that is both displayed and charged. Only RecalculateFinalPrice writes it, so
	/// it goes stale after m_fBasePrice changes until that method runs.
	/// </summary>
	protected int m_nFinalPrice;

	protected EState m_eState;

	/// <summary>
	/// Shared progress value for both the FadeOut and the Respawn animation. Each start of an
	/// animation resets it to Phase.MIN.
	/// </summary>
	protected Phase m_animationPhase = new Phase(Phase.MIN);

	protected Sprite2D m_itemPic;

	protected Sprite2D m_priceTagPic;

	protected Sprite2D m_lockedPic;

	/// <summary>
	/// The enabled and disabled textures of the item and of the price tag are chosen as pairs:
	/// UpdateItemAvailability switches between the two of each pair.
	/// </summary>
	protected FastTexture m_itemTexEnabled;

	protected FastTexture m_itemTexDisabled;

	protected FastTexture m_priceTagTexEnabled;

	protected FastTexture m_priceTagTexDisabled;

	protected Text m_priceText;

	/// <summary>
	/// Normalised track position: 0 maps to ItemPosFromX and 1 to ItemPosToX. HorizontalMove lets
	/// it run up to the marketplace's spacing-plus-holes limit and wraps it there.
	/// </summary>
	protected float m_fHorizontalPosition;

	protected Battle m_battle;

	protected Shop m_shop;

	protected World m_world;

	/// <summary>
	/// Resource pool shared with the caller. Balance checks read from it and purchases pay into it.
	/// </summary>
	protected BattleResources m_currentResource;

	/// <summary>
	/// Radius copied from the matching level-object prefab in SetupItem. It keeps its previous
	/// value if no prefab matches.
	/// </summary>
	protected FixedPoint m_fLevelObjRadius;

	/// <summary>
	/// When set, UpdateImages replaces the item picture's alpha with GrabbedItemAlpha, whatever
	/// alpha the animation asks for.
	/// </summary>
	protected bool m_bSemiTransparent;

	/// <summary>
	/// Starts true and is cleared only by UpdateCanUseBuildingItemInMap. While it is false,
	/// UpdateItemAvailability shows the disabled textures even if the item is affordable.
	/// </summary>
	protected bool m_bCanUseInMap = true;

	/// <summary>
	/// Only read in the constructor, to decide m_bAvailable. Whether the item appears in the list
	/// is all that counts.
	/// </summary>
	protected List<EMarketplaceItem> m_AvailableItems;

	/// <summary>
	/// Texture tables from MarketplaceElements. SetupItemType and SetupItemPrice index them by
	/// fixed slot numbers, so their layout must match those switches.
	/// </summary>
	protected FastTexture[] m_texAllMarketplaceItems;

	protected FastTexture[] m_texAllMarketplacePriceTags;

	/// <summary>
	/// Set once in the constructor from the available list, and changeable through Available. It
	/// decides whether the price tag and text are shown or the lock overlay is shown.
	/// </summary>
	protected bool m_bAvailable;

	/// <summary>
	/// Lets this item ignore the marketplace-wide LockMarketplaceItems flag. Reset clears it
	/// whenever a battle is present.
	/// </summary>
	protected bool m_bAvailableForTutorial;

	/// <summary>
	/// True for a spell or enchantment that the item manager marks available but that is missing
	/// from this marketplace's list. In that case the tag, text and lock overlay are all hidden.
	/// </summary>
	protected bool m_bDisabledSpell;

	/// <summary>
	/// Chooses the state after a purchase: Respawn while true, FadeOut once FadeOut() has cleared
	/// it. Nothing shown sets it back to true.
	/// </summary>
	protected bool m_bRespawnAfterConsumption = true;

	public EMarketplaceItemType ItemType
	{
		get
		{
			return m_eItemType;
		}
		set
		{
			m_eItemType = value;
		}
	}

	public EMarketplaceItem Item
	{
		get
		{
			return m_eItem;
		}
		set
		{
			m_eItem = value;
		}
	}

	public EBattleResource Resource => m_eResource;

	public int FinalPrice => m_nFinalPrice;

	public EState State
	{
		get
		{
			return m_eState;
		}
		set
		{
			m_eState = value;
		}
	}

	public Sprite2D ItemPic
	{
		get
		{
			return m_itemPic;
		}
		set
		{
			m_itemPic = value;
		}
	}

	public Sprite2D PriceTagPic
	{
		get
		{
			return m_priceTagPic;
		}
		set
		{
			m_priceTagPic = value;
		}
	}

	public Sprite2D LockedPic
	{
		get
		{
			return m_lockedPic;
		}
		set
		{
			m_lockedPic = value;
		}
	}

	public FastTexture ItemTexEnabled
	{
		get
		{
			return m_itemTexEnabled;
		}
		set
		{
			m_itemTexEnabled = value;
		}
	}

	public Text PriceText
	{
		get
		{
			return m_priceText;
		}
		set
		{
			m_priceText = value;
		}
	}

	public float HorizontalPosition
	{
		get
		{
			return m_fHorizontalPosition;
		}
		set
		{
			m_fHorizontalPosition = value;
		}
	}

	public FixedPoint LevelObjRadius
	{
		get
		{
			return m_fLevelObjRadius;
		}
		set
		{
			m_fLevelObjRadius = value;
		}
	}

	public bool IsSemiTransparent
	{
		get
		{
			return m_bSemiTransparent;
		}
		set
		{
			m_bSemiTransparent = value;
		}
	}

	public bool Available
	{
		get
		{
			return m_bAvailable;
		}
		set
		{
			m_bAvailable = value;
		}
	}

	public bool AvailableForTutorial
	{
		get
		{
			return m_bAvailableForTutorial;
		}
		set
		{
			m_bAvailableForTutorial = value;
		}
	}

	public bool CanUseInMap => m_bCanUseInMap;

	/// <summary>
	/// Reads and writes the item picture's centre directly. The tag, text and lock overlay follow
	/// it only on the next UpdateImages.
	/// </summary>
	public FixedVector2 Position
	{
		get
		{
			return m_itemPic.CenterPos;
		}
		set
		{
			m_itemPic.CenterPos = value;
		}
	}

	/// <summary>
	/// Horizontal gap between the item picture and the price tag, divided by Stage.FixX to undo the
	/// screen scaling. For example, centres at 410 and 400 with FixX 2 give 5.
	/// </summary>
	public float GetItemPicAndTagOffetXIn800()
	{
		return (m_itemPic.CenterPos.x - m_priceTagPic.CenterPos.x).ToFloat() / Stage.FixX.ToFloat();
	}

	/// <summary>
	/// Depths are layered so that the price text (nDepth+2) draws over the tag and the lock overlay
	/// (nDepth+1), which draw over the item picture (nDepth). Everything but the item picture
	/// starts at alpha 0 until SetupItem decides what to show.
	/// </summary>
	public MarketplaceItem(Battle battle, World world, Marketplace marketplace, BattleResources currentResource, float fHorisontalPos, EMarketplaceItem eItem, List<EMarketplaceItem> availableItems, int nDepth)
	{
		m_battle = battle;
		m_elements = battle.MarketElements;
		m_game = m_battle.Game;
		m_world = world;
		m_marketplace = marketplace;
		m_currentResource = currentResource;
		m_itemManager = m_game.SharedState.ItemManager;
		m_itemPic = m_world.Sprites.Create();
		m_itemPic.Depth = nDepth;
		m_priceTagPic = m_world.Sprites.Create();
		m_priceTagPic.Depth = nDepth + 1;
		m_priceTagPic.Alpha = 0;
		m_lockedPic = m_world.Sprites.Create();
		m_lockedPic.Texture = m_elements.m_texMarketplaceItemLocked;
		m_lockedPic.Depth = nDepth + 1;
		m_lockedPic.Alpha = 0;
		m_priceText = world.Texts.Create();
		m_priceText.Font = m_battle.CommonElements.FontResources;
		m_priceText.Depth = nDepth + 2;
		m_priceText.Alpha = 0;
		m_fHorizontalPosition = fHorisontalPos;
		m_AvailableItems = availableItems;
		// Availability must be known before SetupItem runs, because it decides which images become
		// visible.
		m_bAvailable = m_AvailableItems.Contains(eItem);
		m_texAllMarketplaceItems = m_elements.m_texAllMarketplaceItems;
		m_texAllMarketplacePriceTags = m_elements.m_texAllMarketplacePriceTags;
		// Must run last. SetupItemType indexes the texture tables assigned just above, and the
		// price setup needs m_itemManager and m_currentResource.
		SetupItem(eItem);
	}

	/// <summary>
	/// Nothing in this method checks the balance; DoesPlayerHaveEnoughResourceToBuy is the
	/// available check. It restarts the animation phase, chooses Respawn or FadeOut, adds the price
	/// to the ResourcesSpent statistic and pays it. It then makes a separate sprite with the same
	/// texture, size, depth and centre, so the consumed animation can travel from the item's centre
	/// to vScreenPos while the original item respawns or fades.
	/// </summary>
	public void PayAndConsumeAtScreenPos(FixedVector2 vScreenPos)
	{
		m_animationPhase.Value = Phase.MIN;
		m_eState = (m_bRespawnAfterConsumption ? EState.Respawn : EState.FadeOut);
		m_battle.Game.SharedState.ResourcesSpent += m_nFinalPrice;
		m_currentResource.Pay(m_eResource, m_nFinalPrice);
		Sprite2D spriteConsumed = m_world.Sprites.Create();
		spriteConsumed.Texture = m_itemPic.Texture;
		spriteConsumed.ResizeToTextureFixNoStretch();
		spriteConsumed.Depth = m_itemPic.Depth;
		spriteConsumed.CenterPos = m_itemPic.CenterPos;
		ConsumedItem consumedItem = new ConsumedItem(spriteConsumed, m_itemPic.CenterPos, vScreenPos);
		m_marketplace.AddConsumedItem(consumedItem);
	}

	/// <summary>
	/// Without a battle, the item can never be grabbed. Otherwise it can be grabbed when it is not
	/// blocked by the marketplace lock (unless the tutorial exempts it), is in Normal or Respawn,
	/// and is Available. So a respawning item can be picked up while it is still fading in.
	/// </summary>
	public bool CanBeGrabbed()
	{
		if (m_battle != null)
		{
			bool bLocked = m_battle.BattleGUI.Marketplace.LockMarketplaceItems && !AvailableForTutorial;
			bool bGrabbableState = m_eState == EState.Normal || m_eState == EState.Respawn;
			return !bLocked && bGrabbableState && Available;
		}
		return false;
	}

	/// <summary>
	/// A FixedPoint balance is compared with the integer price, and an equal amount counts as
	/// enough. For example, a balance of 30 against a price of 30 returns true.
	/// </summary>
	public bool DoesPlayerHaveEnoughResourceToBuy()
	{
		bool result = true;
		FixedPoint fixedPoint = m_currentResource.GetResource(m_eResource);
		result = fixedPoint >= m_nFinalPrice;
		return result;
	}

	/// <summary>
	/// Returns the balance of this item's paying resource, converted to int by FixedPoint's
	/// conversion.
	/// </summary>
	public int GetCurrentResource()
	{
		return m_currentResource.GetResource(m_eResource);
	}

	/// <summary>
	/// Brings the item back to Normal with a fresh phase and a fully opaque picture. With a battle
	/// present, it also drops the tutorial exemption and shows or hides the tag and text by
	/// availability. The lock overlay is not touched here.
	/// </summary>
	protected void Reset()
	{
		m_eState = EState.Normal;
		m_animationPhase.Value = Phase.MIN;
		m_itemPic.Alpha = 1;
		if (m_battle != null)
		{
			m_bAvailableForTutorial = false;
			if (m_bAvailable)
			{
				m_priceTagPic.Alpha = 1;
				m_priceText.Alpha = GetTextAlpha();
			}
			else
			{
				m_priceTagPic.Alpha = (m_priceText.Alpha = 0);
			}
		}
	}

	/// <summary>
	/// Reads the base price, paying resource and tag textures again for the current Item, so that
	/// cost changes in the item manager show up. It then rounds the price and redraws the text.
	/// </summary>
	public void UpdateItemPrice()
	{
		SetupItemPrice(Item);
		UpdatePriceValueText();
	}

	/// <summary>
	/// The text is resized to fit the new digits first, then scaled to the fixed 0.575, so the
	/// scale applies to the fitted size.
	/// </summary>
	public void UpdatePriceValueText()
	{
		RecalculateFinalPrice();
		m_priceText.Value = m_nFinalPrice.ToString();
		m_priceText.ResizeToFitTextFixNoStretch();
		m_priceText.Scale = 0.575f;
	}

	/// <summary>
	/// The order matters: Reset clears the state, SetupItemType picks textures, SetupItemPrice
	/// picks the resource and price, and UpdateItemAvailability then assigns textures and alphas
	/// from those values. With a battle, the visibility of tag and text is applied again and the
	/// price text is refreshed. Finally the lock overlay and the item picture are resized to the
	/// textures they now hold.
	/// </summary>
	protected void SetupItem(EMarketplaceItem eItem)
	{
		Reset();
		SetupItemType(eItem);
		if (m_battle != null)
		{
			SetupItemPrice(eItem);
		}
		UpdateItemAvailability();
		if (!m_bAvailable)
		{
			m_lockedPic.Alpha = 1;
			m_lockedPic.CenterPos = Position;
		}
		if (m_battle != null)
		{
			if (m_bAvailable)
			{
				m_priceTagPic.Alpha = 1;
				m_priceText.Alpha = GetTextAlpha();
			}
			else
			{
				m_priceTagPic.Alpha = (m_priceText.Alpha = 0);
			}
			// Resized here because UpdateItemAvailability has only just given the price tag its
			// texture.
			m_priceTagPic.ResizeToTextureFixNoStretch();
			UpdatePriceValueText();
			// Picks the Order or Chaos prefab list by the player's side. Every prefab is scanned,
			// prefabs without LevelObjData are skipped, and the last prefab whose level-object
			// type matches this item sets the radius.
			if (m_battle.Game.SharedState.Side == ESide.Order)
			{
				foreach (GameObject prfbLevelObj in m_battle.m_prfbOrderLevelObjs)
				{
					LevelObjData levelObjData = prfbLevelObj.GetComponent<LevelObjData>();
					if (levelObjData == null)
					{
						continue;
					}
					ELevelObj eLevelObj = levelObjData.m_levelObj;
					if (eLevelObj == Marketplace.GetLevelObjType(eItem))
					{
						m_fLevelObjRadius = levelObjData.m_radius;
					}
				}
			}
			else
			{
				foreach (GameObject prfbLevelObj in m_battle.m_prfbChaosLevelObjs)
				{
					LevelObjData levelObjData = prfbLevelObj.GetComponent<LevelObjData>();
					if (levelObjData == null)
					{
						continue;
					}
					ELevelObj eLevelObj = levelObjData.m_levelObj;
					if (eLevelObj == Marketplace.GetLevelObjType(eItem))
					{
						m_fLevelObjRadius = levelObjData.m_radius;
					}
				}
			}
		}
		m_lockedPic.ResizeToTextureFixNoStretch();
		m_itemPic.ResizeToTextureFixNoStretch();
	}

	/// <summary>
	/// Each item gets an enabled and disabled pair at slots 2k and 2k+1 of the item texture table.
	/// Each Order item shares its pair with a Chaos counterpart: Castle and MainCamp use slots 0–1,
	/// Cottage and Butchery 2–3, Temple and Trap 4–5, and so on up to 32–33. Repair (22–23) and
	/// Explosives (20–21) are placed out of case order. An item with no case here leaves the type,
	/// item and textures unchanged.
	/// </summary>
	protected void SetupItemType(EMarketplaceItem eItem)
	{
		switch (eItem)
		{
		case EMarketplaceItem.Building_Castle:
			m_eItemType = EMarketplaceItemType.Building;
			m_eItem = EMarketplaceItem.Building_Castle;
			m_itemTexEnabled = m_texAllMarketplaceItems[0];
			m_itemTexDisabled = m_texAllMarketplaceItems[1];
			break;
		case EMarketplaceItem.Building_Cottage:
			m_eItemType = EMarketplaceItemType.Building;
			m_eItem = EMarketplaceItem.Building_Cottage;
			m_itemTexEnabled = m_texAllMarketplaceItems[2];
			m_itemTexDisabled = m_texAllMarketplaceItems[3];
			break;
		case EMarketplaceItem.Building_Temple:
			m_eItemType = EMarketplaceItemType.Building;
			m_eItem = EMarketplaceItem.Building_Temple;
			m_itemTexEnabled = m_texAllMarketplaceItems[4];
			m_itemTexDisabled = m_texAllMarketplaceItems[5];
			break;
		case EMarketplaceItem.Building_GuardTower:
			m_eItemType = EMarketplaceItemType.Building;
			m_eItem = EMarketplaceItem.Building_GuardTower;
			m_itemTexEnabled = m_texAllMarketplaceItems[6];
			m_itemTexDisabled = m_texAllMarketplaceItems[7];
			break;
		case EMarketplaceItem.Building_CannonTower:
			m_eItemType = EMarketplaceItemType.Building;
			m_eItem = EMarketplaceItem.Building_CannonTower;
			m_itemTexEnabled = m_texAllMarketplaceItems[8];
			m_itemTexDisabled = m_texAllMarketplaceItems[9];
			break;
		case EMarketplaceItem.Warrior_Mercenary:
			m_eItemType = EMarketplaceItemType.Warrior;
			m_eItem = EMarketplaceItem.Warrior_Mercenary;
			m_itemTexEnabled = m_texAllMarketplaceItems[10];
			m_itemTexDisabled = m_texAllMarketplaceItems[11];
			break;
		case EMarketplaceItem.Warrior_Knight:
			m_eItemType = EMarketplaceItemType.Warrior;
			m_eItem = EMarketplaceItem.Warrior_Knight;
			m_itemTexEnabled = m_texAllMarketplaceItems[12];
			m_itemTexDisabled = m_texAllMarketplaceItems[13];
			break;
		case EMarketplaceItem.Warrior_Paladin:
			m_eItemType = EMarketplaceItemType.Warrior;
			m_eItem = EMarketplaceItem.Warrior_Paladin;
			m_itemTexEnabled = m_texAllMarketplaceItems[14];
			m_itemTexDisabled = m_texAllMarketplaceItems[15];
			break;
		case EMarketplaceItem.Warrior_ChiefPaladin:
			m_eItemType = EMarketplaceItemType.Warrior;
			m_eItem = EMarketplaceItem.Warrior_ChiefPaladin;
			m_itemTexEnabled = m_texAllMarketplaceItems[16];
			m_itemTexDisabled = m_texAllMarketplaceItems[17];
			break;
		case EMarketplaceItem.Enchantment_Armour:
			m_eItemType = EMarketplaceItemType.Enchantment;
			m_eItem = EMarketplaceItem.Enchantment_Armour;
			m_itemTexEnabled = m_texAllMarketplaceItems[18];
			m_itemTexDisabled = m_texAllMarketplaceItems[19];
			break;
		case EMarketplaceItem.Enchantment_Repair:
			m_eItemType = EMarketplaceItemType.Enchantment;
			m_eItem = EMarketplaceItem.Enchantment_Repair;
			m_itemTexEnabled = m_texAllMarketplaceItems[22];
			m_itemTexDisabled = m_texAllMarketplaceItems[23];
			break;
		case EMarketplaceItem.Enchantment_Explosives:
			m_eItemType = EMarketplaceItemType.Enchantment;
			m_eItem = EMarketplaceItem.Enchantment_Explosives;
			m_itemTexEnabled = m_texAllMarketplaceItems[20];
			m_itemTexDisabled = m_texAllMarketplaceItems[21];
			break;
		case EMarketplaceItem.Enchantment_DoubleEffort:
			m_eItemType = EMarketplaceItemType.Enchantment;
			m_eItem = EMarketplaceItem.Enchantment_DoubleEffort;
			m_itemTexEnabled = m_texAllMarketplaceItems[24];
			m_itemTexDisabled = m_texAllMarketplaceItems[25];
			break;
		case EMarketplaceItem.Spell_Heal:
			m_eItemType = EMarketplaceItemType.Spell;
			m_eItem = EMarketplaceItem.Spell_Heal;
			m_itemTexEnabled = m_texAllMarketplaceItems[26];
			m_itemTexDisabled = m_texAllMarketplaceItems[27];
			break;
		case EMarketplaceItem.Spell_Sprint:
			m_eItemType = EMarketplaceItemType.Spell;
			m_eItem = EMarketplaceItem.Spell_Sprint;
			m_itemTexEnabled = m_texAllMarketplaceItems[28];
			m_itemTexDisabled = m_texAllMarketplaceItems[29];
			break;
		case EMarketplaceItem.Spell_Might:
			m_eItemType = EMarketplaceItemType.Spell;
			m_eItem = EMarketplaceItem.Spell_Might;
			m_itemTexEnabled = m_texAllMarketplaceItems[30];
			m_itemTexDisabled = m_texAllMarketplaceItems[31];
			break;
		case EMarketplaceItem.Spell_Duplicate:
			m_eItemType = EMarketplaceItemType.Spell;
			m_eItem = EMarketplaceItem.Spell_Duplicate;
			m_itemTexEnabled = m_texAllMarketplaceItems[32];
			m_itemTexDisabled = m_texAllMarketplaceItems[33];
			break;
		case EMarketplaceItem.Building_MainCamp:
			m_eItemType = EMarketplaceItemType.Building;
			m_eItem = EMarketplaceItem.Building_MainCamp;
			m_itemTexEnabled = m_texAllMarketplaceItems[0];
			m_itemTexDisabled = m_texAllMarketplaceItems[1];
			break;
		case EMarketplaceItem.Building_Trap:
			m_eItemType = EMarketplaceItemType.Building;
			m_eItem = EMarketplaceItem.Building_Trap;
			m_itemTexEnabled = m_texAllMarketplaceItems[4];
			m_itemTexDisabled = m_texAllMarketplaceItems[5];
			break;
		case EMarketplaceItem.Building_Butchery:
			m_eItemType = EMarketplaceItemType.Building;
			m_eItem = EMarketplaceItem.Building_Butchery;
			m_itemTexEnabled = m_texAllMarketplaceItems[2];
			m_itemTexDisabled = m_texAllMarketplaceItems[3];
			break;
		case EMarketplaceItem.Building_ScoutTower:
			m_eItemType = EMarketplaceItemType.Building;
			m_eItem = EMarketplaceItem.Building_ScoutTower;
			m_itemTexEnabled = m_texAllMarketplaceItems[6];
			m_itemTexDisabled = m_texAllMarketplaceItems[7];
			break;
		case EMarketplaceItem.Building_PoisonTower:
			m_eItemType = EMarketplaceItemType.Building;
			m_eItem = EMarketplaceItem.Building_PoisonTower;
			m_itemTexEnabled = m_texAllMarketplaceItems[8];
			m_itemTexDisabled = m_texAllMarketplaceItems[9];
			break;
		case EMarketplaceItem.Warrior_Goblin:
			m_eItemType = EMarketplaceItemType.Warrior;
			m_eItem = EMarketplaceItem.Warrior_Goblin;
			m_itemTexEnabled = m_texAllMarketplaceItems[10];
			m_itemTexDisabled = m_texAllMarketplaceItems[11];
			break;
		case EMarketplaceItem.Warrior_Orc:
			m_eItemType = EMarketplaceItemType.Warrior;
			m_eItem = EMarketplaceItem.Warrior_Orc;
			m_itemTexEnabled = m_texAllMarketplaceItems[12];
			m_itemTexDisabled = m_texAllMarketplaceItems[13];
			break;
		case EMarketplaceItem.Warrior_Mutant:
			m_eItemType = EMarketplaceItemType.Warrior;
			m_eItem = EMarketplaceItem.Warrior_Mutant;
			m_itemTexEnabled = m_texAllMarketplaceItems[14];
			m_itemTexDisabled = m_texAllMarketplaceItems[15];
			break;
		case EMarketplaceItem.Warrior_SuperMutant:
			m_eItemType = EMarketplaceItemType.Warrior;
			m_eItem = EMarketplaceItem.Warrior_SuperMutant;
			m_itemTexEnabled = m_texAllMarketplaceItems[16];
			m_itemTexDisabled = m_texAllMarketplaceItems[17];
			break;
		case EMarketplaceItem.Enchantment_PatchUp:
			m_eItemType = EMarketplaceItemType.Enchantment;
			m_eItem = EMarketplaceItem.Enchantment_PatchUp;
			m_itemTexEnabled = m_texAllMarketplaceItems[18];
			m_itemTexDisabled = m_texAllMarketplaceItems[19];
			break;
		case EMarketplaceItem.Enchantment_Fear:
			m_eItemType = EMarketplaceItemType.Enchantment;
			m_eItem = EMarketplaceItem.Enchantment_Fear;
			m_itemTexEnabled = m_texAllMarketplaceItems[20];
			m_itemTexDisabled = m_texAllMarketplaceItems[21];
			break;
		case EMarketplaceItem.Enchantment_Overwork:
			m_eItemType = EMarketplaceItemType.Enchantment;
			m_eItem = EMarketplaceItem.Enchantment_Overwork;
			m_itemTexEnabled = m_texAllMarketplaceItems[22];
			m_itemTexDisabled = m_texAllMarketplaceItems[23];
			break;
		case EMarketplaceItem.Enchantment_Spikes:
			m_eItemType = EMarketplaceItemType.Enchantment;
			m_eItem = EMarketplaceItem.Enchantment_Spikes;
			m_itemTexEnabled = m_texAllMarketplaceItems[24];
			m_itemTexDisabled = m_texAllMarketplaceItems[25];
			break;
		case EMarketplaceItem.Spell_Berserker:
			m_eItemType = EMarketplaceItemType.Spell;
			m_eItem = EMarketplaceItem.Spell_Berserker;
			m_itemTexEnabled = m_texAllMarketplaceItems[26];
			m_itemTexDisabled = m_texAllMarketplaceItems[27];
			break;
		case EMarketplaceItem.Spell_StoneSkin:
			m_eItemType = EMarketplaceItemType.Spell;
			m_eItem = EMarketplaceItem.Spell_StoneSkin;
			m_itemTexEnabled = m_texAllMarketplaceItems[28];
			m_itemTexDisabled = m_texAllMarketplaceItems[29];
			break;
		case EMarketplaceItem.Spell_Reanimate:
			m_eItemType = EMarketplaceItemType.Spell;
			m_eItem = EMarketplaceItem.Spell_Reanimate;
			m_itemTexEnabled = m_texAllMarketplaceItems[30];
			m_itemTexDisabled = m_texAllMarketplaceItems[31];
			break;
		case EMarketplaceItem.Spell_Invisibility:
			m_eItemType = EMarketplaceItemType.Spell;
			m_eItem = EMarketplaceItem.Spell_Invisibility;
			m_itemTexEnabled = m_texAllMarketplaceItems[32];
			m_itemTexDisabled = m_texAllMarketplaceItems[33];
			break;
		}
	}

	/// <summary>
	/// The paying resource follows the side and tier. Order buildings and the first three warriors
	/// cost OrderFood; the top Order warrior, enchantments and spells cost Faith. Chaos items use
	/// ChaosFood and Rage the same way. Tag slots: buildings 0/1, food warriors 4/1, top warriors
	/// 5/6, enchantments and spells 2/3. Base prices come from item-manager building, warrior or
	/// enchantment costs, or from the spell cost constants. An item with no case here keeps its
	/// previous values.
	/// </summary>
	protected void SetupItemPrice(EMarketplaceItem eItem)
	{
		switch (eItem)
		{
		case EMarketplaceItem.Building_Castle:
			m_eResource = EBattleResource.OrderFood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[0];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[1];
			m_fBasePrice = m_itemManager.GetBuildingCost(Marketplace.GetLevelObjType(eItem));
			break;
		case EMarketplaceItem.Building_Cottage:
			m_eResource = EBattleResource.OrderFood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[0];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[1];
			m_fBasePrice = m_itemManager.GetBuildingCost(Marketplace.GetLevelObjType(eItem));
			break;
		case EMarketplaceItem.Building_Temple:
			m_eResource = EBattleResource.OrderFood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[0];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[1];
			m_fBasePrice = m_itemManager.GetBuildingCost(Marketplace.GetLevelObjType(eItem));
			break;
		case EMarketplaceItem.Building_GuardTower:
			m_eResource = EBattleResource.OrderFood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[0];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[1];
			m_fBasePrice = m_itemManager.GetBuildingCost(Marketplace.GetLevelObjType(eItem));
			break;
		case EMarketplaceItem.Building_CannonTower:
			m_eResource = EBattleResource.OrderFood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[0];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[1];
			m_fBasePrice = m_itemManager.GetBuildingCost(Marketplace.GetLevelObjType(eItem));
			break;
		case EMarketplaceItem.Warrior_Mercenary:
			m_eResource = EBattleResource.OrderFood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[4];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[1];
			m_fBasePrice = m_itemManager.GetWarriorCost(eItem);
			break;
		case EMarketplaceItem.Warrior_Knight:
			m_eResource = EBattleResource.OrderFood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[4];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[1];
			m_fBasePrice = m_itemManager.GetWarriorCost(eItem);
			break;
		case EMarketplaceItem.Warrior_Paladin:
			m_eResource = EBattleResource.OrderFood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[4];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[1];
			m_fBasePrice = m_itemManager.GetWarriorCost(eItem);
			break;
		case EMarketplaceItem.Warrior_ChiefPaladin:
			m_eResource = EBattleResource.Faith;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[5];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[6];
			m_fBasePrice = m_itemManager.GetWarriorCost(eItem);
			break;
		case EMarketplaceItem.Enchantment_Armour:
			m_eResource = EBattleResource.Faith;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[2];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[3];
			m_fBasePrice = m_itemManager.GetEnchantmentCost(eItem);
			break;
		case EMarketplaceItem.Enchantment_Repair:
			m_eResource = EBattleResource.Faith;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[2];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[3];
			m_fBasePrice = m_itemManager.GetEnchantmentCost(eItem);
			break;
		case EMarketplaceItem.Enchantment_Explosives:
			m_eResource = EBattleResource.Faith;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[2];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[3];
			m_fBasePrice = m_itemManager.GetEnchantmentCost(eItem);
			break;
		case EMarketplaceItem.Enchantment_DoubleEffort:
			m_eResource = EBattleResource.Faith;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[2];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[3];
			m_fBasePrice = m_itemManager.GetEnchantmentCost(eItem);
			break;
		case EMarketplaceItem.Spell_Heal:
			m_eResource = EBattleResource.Faith;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[2];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[3];
			m_fBasePrice = Global.Consts.Battle.Spells.Cost.Heal;
			break;
		case EMarketplaceItem.Spell_Sprint:
			m_eResource = EBattleResource.Faith;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[2];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[3];
			m_fBasePrice = Global.Consts.Battle.Spells.Cost.Sprint;
			break;
		case EMarketplaceItem.Spell_Might:
			m_eResource = EBattleResource.Faith;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[2];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[3];
			m_fBasePrice = Global.Consts.Battle.Spells.Cost.Might;
			break;
		case EMarketplaceItem.Spell_Duplicate:
			m_eResource = EBattleResource.Faith;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[2];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[3];
			m_fBasePrice = Global.Consts.Battle.Spells.Cost.Duplicate;
			break;
		case EMarketplaceItem.Building_MainCamp:
			m_eResource = EBattleResource.ChaosFood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[0];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[1];
			m_fBasePrice = m_itemManager.GetBuildingCost(Marketplace.GetLevelObjType(eItem));
			break;
		case EMarketplaceItem.Building_Trap:
			m_eResource = EBattleResource.ChaosFood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[0];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[1];
			m_fBasePrice = m_itemManager.GetBuildingCost(Marketplace.GetLevelObjType(eItem));
			break;
		case EMarketplaceItem.Building_Butchery:
			m_eResource = EBattleResource.ChaosFood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[0];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[1];
			m_fBasePrice = m_itemManager.GetBuildingCost(Marketplace.GetLevelObjType(eItem));
			break;
		case EMarketplaceItem.Building_ScoutTower:
			m_eResource = EBattleResource.ChaosFood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[0];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[1];
			m_fBasePrice = m_itemManager.GetBuildingCost(Marketplace.GetLevelObjType(eItem));
			break;
		case EMarketplaceItem.Building_PoisonTower:
			m_eResource = EBattleResource.ChaosFood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[0];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[1];
			m_fBasePrice = m_itemManager.GetBuildingCost(Marketplace.GetLevelObjType(eItem));
			break;
		case EMarketplaceItem.Warrior_Goblin:
			m_eResource = EBattleResource.ChaosFood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[4];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[1];
			m_fBasePrice = m_itemManager.GetWarriorCost(eItem);
			break;
		case EMarketplaceItem.Warrior_Orc:
			m_eResource = EBattleResource.ChaosFood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[4];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[1];
			m_fBasePrice = m_itemManager.GetWarriorCost(eItem);
			break;
		case EMarketplaceItem.Warrior_Mutant:
			m_eResource = EBattleResource.ChaosFood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[4];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[1];
			m_fBasePrice = m_itemManager.GetWarriorCost(eItem);
			break;
		case EMarketplaceItem.Warrior_SuperMutant:
			m_eResource = EBattleResource.Rage;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[5];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[6];
			m_fBasePrice = m_itemManager.GetWarriorCost(eItem);
			break;
		case EMarketplaceItem.Enchantment_PatchUp:
			m_eResource = EBattleResource.Rage;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[2];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[3];
			m_fBasePrice = m_itemManager.GetEnchantmentCost(eItem);
			break;
		case EMarketplaceItem.Enchantment_Fear:
			m_eResource = EBattleResource.Rage;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[2];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[3];
			m_fBasePrice = m_itemManager.GetEnchantmentCost(eItem);
			break;
		case EMarketplaceItem.Enchantment_Overwork:
			m_eResource = EBattleResource.Rage;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[2];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[3];
			m_fBasePrice = m_itemManager.GetEnchantmentCost(eItem);
			break;
		case EMarketplaceItem.Enchantment_Spikes:
			m_eResource = EBattleResource.Rage;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[2];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[3];
			m_fBasePrice = m_itemManager.GetEnchantmentCost(eItem);
			break;
		case EMarketplaceItem.Spell_Berserker:
			m_eResource = EBattleResource.Rage;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[2];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[3];
			m_fBasePrice = Global.Consts.Battle.Spells.Cost.Berserker;
			break;
		case EMarketplaceItem.Spell_StoneSkin:
			m_eResource = EBattleResource.Rage;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[2];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[3];
			m_fBasePrice = Global.Consts.Battle.Spells.Cost.StoneSkin;
			break;
		case EMarketplaceItem.Spell_Reanimate:
			m_eResource = EBattleResource.Rage;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[2];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[3];
			m_fBasePrice = Global.Consts.Battle.Spells.Cost.Reanimate;
			break;
		case EMarketplaceItem.Spell_Invisibility:
			m_eResource = EBattleResource.Rage;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[2];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[3];
			m_fBasePrice = Global.Consts.Battle.Spells.Cost.Invisibility;
			break;
		}
	}

	/// <summary>
	/// Rounds the fixed-point base price to an integer according to MathFixed.RoundToInt. For
	/// example, a base price of 24.6 gives 25.
	/// </summary>
	public void RecalculateFinalPrice()
	{
		m_nFinalPrice = MathFixed.RoundToInt(m_fBasePrice);
	}

	/// <summary>
	/// Turns a movement in unscaled track units into a normalised step by dividing by the track
	/// width. For example, with a width of 600, a move of 30 adds 0.05. Positions below 0 or above
	/// the limit are wrapped with Mathf.Repeat. For example, -0.1 with a limit of 1.2 becomes 1.1.
	/// A position exactly at the limit is kept as it is.
	/// </summary>
	public void HorizontalMove(float fMovePx)
	{
		float fTrackWidth = Global.Consts.UI.Marketplace.ItemPosToX - Global.Consts.UI.Marketplace.ItemPosFromX;
		float fPositionDelta = fMovePx / fTrackWidth;
		m_fHorizontalPosition += fPositionDelta;
		float fPositionLimit = m_marketplace.ItemSpacingSum + m_marketplace.GetTotalHolesSize();
		if (m_fHorizontalPosition < 0f || m_fHorizontalPosition > fPositionLimit)
		{
			m_fHorizontalPosition = Mathf.Repeat(m_fHorizontalPosition, fPositionLimit);
		}
	}

	/// <summary>
	/// Maps the normalised position onto the track and scales it to the screen. For example, with
	/// From 100, To 700 and position 0.5, the result is 400 × FixX.
	/// </summary>
	public float GetItemPosX()
	{
		float fTrackWidth = Global.Consts.UI.Marketplace.ItemPosToX - Global.Consts.UI.Marketplace.ItemPosFromX;
		float fPosX = Global.Consts.UI.Marketplace.ItemPosFromX + fTrackWidth * m_fHorizontalPosition;
		return fPosX * Stage.FixX.ToFloat();
	}

	/// <summary>
	/// Same mapping as GetItemPosX, but kept in FixedPoint and without the FixX screen scaling.
	/// </summary>
	public FixedPoint GetItemPosXUnscaled()
	{
		FixedPoint fTrackWidth = Global.Consts.UI.Marketplace.ItemPosToX - Global.Consts.UI.Marketplace.ItemPosFromX;
		return (FixedPoint)Global.Consts.UI.Marketplace.ItemPosFromX + fTrackWidth * m_fHorizontalPosition;
	}

	/// <summary>
	/// Gives the vertical position for an arched track. x is turned back into a 0–1 track position,
	/// shifted by a phase offset on the Chaos side. t = 1 − 2|p − 0.5| is 1 at the centre and 0 at
	/// the ends. The blend 0.15 + 0.85t is passed through sin(blend·π/2)·68 to get the lift. For
	/// example, p = 0.5 gives a lift of 68, and p = 0 gives about 15.9. A larger lift means a
	/// smaller y.
	/// </summary>
	public static FixedPoint GetItemPicPosY(FixedPoint fPosX, FixedPoint fMarketplaceOffsetY, bool bChaos)
	{
		FixedPoint fTrackWidth = Global.Consts.UI.Marketplace.ItemPosToX - Global.Consts.UI.Marketplace.ItemPosFromX;
		FixedPoint fNormalisedPos = (fPosX / Stage.FixX - Global.Consts.UI.Marketplace.ItemPosFromX) / fTrackWidth;
		if (bChaos)
		{
			fNormalisedPos -= Global.Consts.UI.Marketplace.ChaosMarketplaceHorizontalPhaseOffset;
		}
		FixedPoint t = (0.5f - MathFixed.Abs(fNormalisedPos - 0.5f)) * 2;
		FixedPoint fBlendWeight = 0.85f;
		FixedPoint fBlend = 1 - fBlendWeight + fBlendWeight * t;
		FixedPoint fLift = MathFixed.Sin(fBlend * MathFixed.PI / (FixedPoint)2) * (FixedPoint)68;
		return Stage.ScreenHeight + fMarketplaceOffsetY - fLift * Stage.FixNoStretch;
	}

	/// <summary>
	/// Uses the scaled x together with the player's side, so the arch matches the marketplace that
	/// is drawn.
	/// </summary>
	protected FixedVector2 GetItemPicPos(FixedPoint fMarketplaceOffsetY)
	{
		FixedPoint fPosX = GetItemPosX();
		FixedPoint fPosY = GetItemPicPosY(fPosX, fMarketplaceOffsetY, m_game.SharedState.Side == ESide.Chaos);
		return new FixedVector2(fPosX, fPosY);
	}

	/// <summary>
	/// The hit circle is centred on the computed track position, not on the sprite's current
	/// centre, so a dragged item is still tested at its track slot. The radius is 48 ×
	/// ItemSensitiveAreaMult × FixNoStretch, and the test is strict. A point inside the price tag's
	/// area also counts as a hit.
	/// </summary>
	public bool IsPointWithinItem(FixedPoint fMarketplaceOffsetY, int nX, int nY)
	{
		FixedVector2 vItemPicPos = GetItemPicPos(fMarketplaceOffsetY);
		FixedVector2 vb = new FixedVector2(nX, nY);
		FixedPoint fDistance = (vItemPicPos - vb).Magnitude();
		FixedPoint fSensitiveRadius = 48 * Global.Consts.UI.Marketplace.ItemSensitiveAreaMult * Stage.FixNoStretch;
		return fDistance < fSensitiveRadius || PriceTagPic.IsPointWithinArea(nX, nY);
	}

	/// <summary>
	/// The price tag shares the item's x but ignores the arch: it stays 17 scaled units from the
	/// marketplace's base line.
	/// </summary>
	protected FixedVector2 GetPriceTagPos(FixedPoint fMarketplaceOffsetY)
	{
		return new FixedVector2(GetItemPosX(), Stage.ScreenHeight + fMarketplaceOffsetY - 17 * Stage.FixNoStretch);
	}

	protected FixedVector2 GetPriceTextPos(FixedPoint fMarketplaceOffsetY)
	{
		FixedVector2 vTextOffset = FixedVector2.zero;
		// Every side other than Order uses (−11, 5); Order uses (12, 0). Both offsets are scaled
		// by FixNoStretch, and UpdateImages adds a further 3 on y.
		vTextOffset = ((m_battle.Game.SharedState.Side != ESide.Order) ? new FixedVector2(-11f, 5f) : new FixedVector2(12f, 0));
		vTextOffset *= Stage.FixNoStretch;
		return GetPriceTagPos(fMarketplaceOffsetY) + vTextOffset;
	}

	/// <summary>
	/// The condition reduces to "the marketplace is locked and the item has no tutorial exemption".
	/// In that case it returns the alpha channel of the side's can't-afford font colour; otherwise
	/// it returns 1.
	/// </summary>
	public FixedPoint GetTextAlpha()
	{
		if (m_battle.BattleGUI.Marketplace.LockMarketplaceItems && (!m_battle.BattleGUI.Marketplace.LockMarketplaceItems || !m_bAvailableForTutorial))
		{
			return m_battle.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.CantAffordOrder.a : Global.Consts.UI.FontColour.CantAffordChaos.a;
		}
		return 1;
	}

	/// <summary>
	/// Returns 1 for every item; the argument is not used.
	/// </summary>
	public static int GetTier(EMarketplaceItem eItem)
	{
		return 1;
	}

	/// <summary>
	/// Affects spell items only, and can only set the flag to true. Items of other types keep
	/// whatever value they had.
	/// </summary>
	public void UpdateCanUseWarriorsSpellItemInMap()
	{
		EMarketplaceItemType marketplaceItemType = Marketplace.GetMarketplaceItemType(m_eItem);
		if (marketplaceItemType != EMarketplaceItemType.Spell)
		{
			return;
		}
		m_bCanUseInMap = true;
	}

	/// <summary>
	/// Affects buildings only. For a building other than Castle or MainCamp, any building place on
	/// the map that belongs to the item's side makes it usable. Otherwise it is usable if any
	/// placed object of its type is below nMaxLevel. For example, with a max of 3, every tower at
	/// level 3 and no free place, the flag becomes false.
	/// </summary>
	public void UpdateCanUseBuildingItemInMap(int nMaxLevel)
	{
		EMarketplaceItemType marketplaceItemType = Marketplace.GetMarketplaceItemType(m_eItem);
		if (marketplaceItemType != EMarketplaceItemType.Building)
		{
			return;
		}
		ELevelObj levelObjType = Marketplace.GetLevelObjType(m_eItem);
		if (levelObjType != ELevelObj.Castle && levelObjType != ELevelObj.MainCamp)
		{
			ESide marketplaceItemSide = Marketplace.GetMarketplaceItemSide(m_eItem);
			using (IEnumerator<LevelObjModel> enumerator = m_game.World.LevelObjs.List(ELevelObj.BuildingPlace).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					LevelObjModel buildingPlace = enumerator.Current;
					if (buildingPlace.Side == marketplaceItemSide)
					{
						m_bCanUseInMap = true;
						return;
					}
				}
			}
		}
		// Castle and MainCamp ignore the caller's limit and are measured against the global level
		// cap.
		if (levelObjType == ELevelObj.Castle || levelObjType == ELevelObj.MainCamp)
		{
			nMaxLevel = Global.Consts.Battle.LevelObjs.LevelUp.LevelCap;
		}
		foreach (LevelObjModel levelObj in m_game.World.LevelObjs.List(levelObjType))
		{
			if (levelObj.Soul.Level < nMaxLevel)
			{
				m_bCanUseInMap = true;
				return;
			}
		}
		m_bCanUseInMap = false;
	}

	/// <summary>
	/// Runs every frame while the item is Normal or Respawning. The enabled textures and the
	/// default font colour need four things at once: the item is available, affordable, not blocked
	/// by the lock (or exempt from it), and usable on the map. Anything else gives the disabled
	/// textures and the can't-afford colour. The alpha step below then chooses between a hidden
	/// disabled spell, a visible price, and the lock overlay.
	/// </summary>
	public void UpdateItemAvailability()
	{
		bool bSpell = m_eItemType == EMarketplaceItemType.Spell;
		bool bEnchantment = m_eItemType == EMarketplaceItemType.Enchantment;
		bool bItemDataAvailable = m_game.SharedState.ItemManager.GetItemData(m_eItem).Available;
		m_bDisabledSpell = bItemDataAvailable && !m_bAvailable && (bSpell || bEnchantment);
		if (m_battle != null)
		{
			bool bCanBuy = m_bAvailable && DoesPlayerHaveEnoughResourceToBuy() && (!m_battle.BattleGUI.Marketplace.LockMarketplaceItems || m_bAvailableForTutorial);
			if (bCanBuy && m_bCanUseInMap)
			{
				m_itemPic.Texture = m_itemTexEnabled;
				m_priceTagPic.Texture = m_priceTagTexEnabled;
				m_priceText.Colour = ((m_battle.Game.SharedState.Side == ESide.Order) ? Global.Consts.UI.FontColour.DefaultOrder : Global.Consts.UI.FontColour.DefaultChaos);
				m_lockedPic.Alpha = 0;
			}
			else
			{
				m_itemPic.Texture = m_itemTexDisabled;
				m_priceTagPic.Texture = m_priceTagTexDisabled;
				m_priceText.Colour = ((m_battle.Game.SharedState.Side == ESide.Order) ? Global.Consts.UI.FontColour.CantAffordOrder : Global.Consts.UI.FontColour.CantAffordChaos);
			}
			// A disabled spell is checked first, so it hides the lock overlay even though the item
			// is not in the available list.
			if (m_bDisabledSpell)
			{
				m_priceText.Alpha = 0;
				m_priceTagPic.Alpha = 0;
				if (m_lockedPic != null)
				{
					m_lockedPic.Alpha = 0;
				}
			}
			else if (m_bAvailable)
			{
				m_priceText.Alpha = GetTextAlpha();
				m_priceTagPic.Alpha = 1;
				if (m_lockedPic != null)
				{
					m_lockedPic.Alpha = 0;
				}
			}
			else
			{
				m_itemPic.Texture = m_itemTexDisabled;
				m_priceTagPic.Texture = m_priceTagTexDisabled;
				m_priceText.Alpha = 0;
				m_priceTagPic.Alpha = 0;
				m_lockedPic.Alpha = 1;
			}
		}
		else if (m_bAvailable)
		{
			m_itemPic.Texture = m_itemTexEnabled;
			m_lockedPic.Alpha = 0;
		}
		else
		{
			m_itemPic.Texture = m_itemTexDisabled;
			m_lockedPic.Alpha = 1;
		}
	}

	/// <summary>
	/// Gives all four display objects back to the world and clears the fields. Call it only when
	/// the item is finished with, because Update and the position helpers use these fields without
	/// null checks.
	/// </summary>
	public void DestroyImages()
	{
		m_world.Sprites.Destroy(m_itemPic);
		m_itemPic = null;
		m_world.Sprites.Destroy(m_priceTagPic);
		m_priceTagPic = null;
		m_world.Sprites.Destroy(m_lockedPic);
		m_lockedPic = null;
		m_world.Texts.Destroy(m_priceText);
		m_priceText = null;
	}

	/// <summary>
	/// Normal draws everything at full alpha. FadeOut uses the square of the phase's InvValue for
	/// both the item and the price, and does not refresh availability. Respawn fades the item in as
	/// Value² (for example, 0.5 gives 0.25) while the price stays opaque. Both animations stop when
	/// the phase reaches its maximum.
	/// </summary>
	public void Update(FixedPoint fDeltaTime, FixedPoint fMarketplaceOffsetY)
	{
		switch (m_eState)
		{
		case EState.Normal:
			UpdateImages(fMarketplaceOffsetY, 1, 1);
			UpdateItemAvailability();
			break;
		case EState.FadeOut:
		{
			m_animationPhase.Increment(fDeltaTime, Global.Consts.UI.Marketplace.ItemFadeOutTime);
			FixedPoint fFadeAlpha = m_animationPhase.InvValue * m_animationPhase.InvValue;
			UpdateImages(fMarketplaceOffsetY, fFadeAlpha, fFadeAlpha);
			if (m_animationPhase.IsAtMax())
			{
				// Dead is set before the marketplace swaps in the hole, so any later Update call
				// on this item does nothing.
				State = EState.Dead;
				m_marketplace.ReplaceWithShrinkingHole(this);
			}
			break;
		}
		case EState.Respawn:
		{
			m_animationPhase.Increment(fDeltaTime, Global.Consts.UI.Marketplace.ItemRespawnTime);
			FixedPoint fItemPicAlpha = m_animationPhase.Value * m_animationPhase.Value;
			UpdateImages(fMarketplaceOffsetY, fItemPicAlpha, 1);
			UpdateItemAvailability();
			if (m_animationPhase.IsAtMax())
			{
				m_eState = EState.Normal;
			}
			break;
		}
		case EState.Dead:
			break;
		}
	}

	/// <summary>
	/// The picture of the marketplace's SelectedItem is not moved back to the track, but its tag
	/// and text are. Unavailable items hide the price and keep the lock overlay on the item
	/// picture. In Normal, UpdateItemAvailability runs afterwards and can replace the text alpha
	/// set here.
	/// </summary>
	protected void UpdateImages(FixedPoint fMarketplaceOffsetY, FixedPoint fItemPicAlpha, FixedPoint fPriceAlpha)
	{
		m_itemPic.Alpha = (IsSemiTransparent ? Global.Consts.UI.Marketplace.GrabbedItemAlpha : fItemPicAlpha);
		if (m_marketplace.SelectedItem != this)
		{
			m_itemPic.CenterPos = GetItemPicPos(fMarketplaceOffsetY);
		}
		m_priceTagPic.CenterPos = GetPriceTagPos(fMarketplaceOffsetY);
		m_priceText.CenterPos = GetPriceTextPos(fMarketplaceOffsetY) + new FixedVector2(0, 3 * Stage.FixNoStretch);
		if (m_bAvailable)
		{
			m_priceTagPic.Alpha = fPriceAlpha;
			m_priceText.Alpha = fPriceAlpha;
		}
		else
		{
			m_priceTagPic.Alpha = 0;
			m_priceText.Alpha = 0;
		}
		if (!m_bAvailable)
		{
			m_lockedPic.CenterPos = m_itemPic.CenterPos;
		}
	}

	/// <summary>
	/// Starts a FadeOut right away and also turns off respawning, so a later purchase of this item
	/// also fades it out instead of respawning it.
	/// </summary>
	public void FadeOut()
	{
		m_bRespawnAfterConsumption = false;
		m_animationPhase.Value = Phase.MIN;
		m_eState = EState.FadeOut;
	}
}
