/*
 * Runs a horizontally scrolling strip of marketplace items, the animated gaps (holes) left when
 * items are taken out, and the pictures of consumed items, and holds static lookups between
 * marketplace item enums and the game's building, warrior, spell, enchantment and powerup enums.
 * Each UpdateMarketplace call advances every hole's contraction, pushes items and other holes away
 * from or toward it by half its size change on each side, and shifts the whole strip by half that
 * change. It then pops finished holes off the front, destroys items queued by
 * ReplaceWithShrinkingHole, and updates and disposes finished consumed items. Items move in pixels
 * while holes and ItemSpacingSum use spacing units; the two convert through the ItemPosToX minus
 * ItemPosFromX distance. Dragging works on SelectedItem together with a stored grab position that
 * MoveAnItem and MoveItemWithoutOffset keep in step with the mouse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Reflection;

[Obfuscation(ApplyToMembers=false)]
public class Marketplace
{
	/// <summary>
	/// Supplies the player's side, which picks the hole animation and the drag height rule, and the
	/// world passed when consumed item pictures are destroyed.
	/// </summary>
	protected Game							m_game;
	protected Phase							m_hidingPhase = new Phase();
	protected BattleResources				m_currentResources;
	protected MarketplaceElements			m_elements;
	protected int							nDepth;

	/// <summary>
	/// Items currently on the strip; an item queued for removal stays here until UpdateMarketplace,
	/// so it still receives hole adjustments in the meantime.
	/// </summary>
	protected List<MarketplaceItem>			m_allItems = new List<MarketplaceItem>();
	/// <summary>
	/// Filled by ReplaceWithShrinkingHole and emptied by UpdateMarketplace after the holes have
	/// been processed.
	/// </summary>
	protected List<MarketplaceItem>			m_allItemsToRemove = new List<MarketplaceItem>();
	protected FixedPoint					m_fMarketplaceScrollMult = (FixedPoint)1f;

	protected bool							m_bShow = true;
	protected Sprite2D						m_MarketplacePanel;
	protected FastTexture					m_texMarketplacePanel;

	protected bool							m_bLockMarketplaceItems;
	protected MarketplaceItem				m_selectedItem;
	/// <summary>
	/// Mouse position from the last drag call. MoveAnItem moves the item by the difference from
	/// this point, so after a new item is selected it measures from the previous stored position
	/// unless MoveItemWithoutOffset resets it first.
	/// </summary>
	protected FixedVector2					m_vSelectedItemGrabPos = FixedVector2.zero;
	protected int							m_nItemsBought;

	/// <summary>
	/// Width of the strip in spacing units taken by items. Added to GetTotalHolesSize, it gives the
	/// wrap length HorizontalMove uses for holes.
	/// </summary>
	protected float							m_fItemSpacingSum;

	/// <summary>
	/// Pool indexed with wraparound by GetItemByItemTypeID; Remove takes entries out of it, which
	/// shifts the index of every later entry.
	/// </summary>
	protected List<EMarketplaceItem>		m_allValidItemTypes = new List<EMarketplaceItem>(34);
	protected List<EMarketplaceItem>		m_allAvailableItemTypes = new List<EMarketplaceItem>(34);
	protected List<FixedPoint>				m_allItemWeights = new List<FixedPoint>(34);
	/// <summary>
	/// Updated every frame and disposed only from the front, once the front one reports a finished
	/// animation.
	/// </summary>
	protected LinkedList<ConsumedItem>		m_allConsumedItems = new LinkedList<ConsumedItem>();
	/// <summary>
	/// Kept in creation order; holes are removed only from the front, so a finished hole behind an
	/// unfinished one waits.
	/// </summary>
	protected LinkedList<Hole>				m_allHoles = new LinkedList<Hole>();

	public			Game	Game { get { return m_game; } }
	public	Phase	HidingPhase { get { return m_hidingPhase; } set { m_hidingPhase = value; } }
	public	List<MarketplaceItem>	AllItems { get { return m_allItems; } }

	/// <summary>
	/// The new hole starts one spacing wide, so the strip length is unchanged at that moment: for
	/// example, with five items and no holes, 5 spacings becomes 4 item spacings plus a 1-spacing
	/// hole. The item itself is destroyed later in UpdateMarketplace.
	/// </summary>
	public	void	ReplaceWithShrinkingHole(MarketplaceItem item)
	{
		AddHole(this, item.HorizontalPosition);
		ItemSpacingSum -= Global.Consts.UI.Marketplace.ItemSpacing;
		m_allItemsToRemove.Add(item);
	}

	public	FixedPoint	MarketplaceScrollMult { get { return m_fMarketplaceScrollMult; } }
	public	Sprite2D	MarketplacePanel { get { return m_MarketplacePanel; } set { m_MarketplacePanel = value; } }
	public	bool		LockMarketplaceItems { get { return m_bLockMarketplaceItems; } set { m_bLockMarketplaceItems = value; } }
	public	MarketplaceItem	SelectedItem { get { return m_selectedItem; } set { m_selectedItem = value; } }
	public	float		ItemSpacingSum { get { return m_fItemSpacingSum; } set { m_fItemSpacingSum = value; } }
	public	List<EMarketplaceItem>	AllValidItemTypes { get { return m_allValidItemTypes; } set { m_allValidItemTypes = value; } }
	public	List<EMarketplaceItem>	AvailableItemTypes { get { return m_allAvailableItemTypes; } set { m_allAvailableItemTypes = value; } }

	public	void	AddConsumedItem(ConsumedItem item)
	{
		m_allConsumedItems.AddLast(item);
	}
		
	/// <summary>
	/// Linear scan that returns null when there are no items. The strict comparison keeps the first
	/// item found when several share the largest position.
	/// </summary>
	public MarketplaceItem GetRightmostItem()
	{
		MarketplaceItem item = null;
		FixedPoint rightmostPoint = FixedPoint.MinValue;

		foreach(MarketplaceItem currentItem in m_allItems)
		{
			if((FixedPoint)currentItem.HorizontalPosition > rightmostPoint)
			{
				rightmostPoint = (FixedPoint)currentItem.HorizontalPosition;
				item = currentItem;
			}
		}

		return item;
	}

	/// <summary>
	/// Mirror of GetRightmostItem: null on an empty list, and the first of any items tied at the
	/// smallest position wins.
	/// </summary>
	public MarketplaceItem GetLeftmostItem()
	{
		MarketplaceItem item = null;
		FixedPoint leftmostPoint = FixedPoint.MaxValue;

		foreach(MarketplaceItem currentItem in m_allItems)
		{
			if((FixedPoint)currentItem.HorizontalPosition < leftmostPoint)
			{
				leftmostPoint = (FixedPoint)currentItem.HorizontalPosition;
				item = currentItem;
			}
		}

		return item;
	}


	/// <summary>
	/// C# remainder keeps the sign of the dividend, so a negative ID is shifted up by Count. With
	/// 10 valid types, -3 becomes 7 and 23 becomes 3. An empty list throws on the division.
	/// </summary>
	public EMarketplaceItem GetItemByItemTypeID(int nItemTypeID)
	{
		nItemTypeID %= m_allValidItemTypes.Count;
		if (nItemTypeID < 0)
			nItemTypeID += m_allValidItemTypes.Count; 
		return m_allValidItemTypes[nItemTypeID % m_allValidItemTypes.Count]; 
	}

	/// <summary>
	/// A gap whose Size animates from one spacing down to zero as ContractionPhase runs from MIN to
	/// max. Change holds the per-update size difference split in half, which Marketplace applies to
	/// each side of the gap.
	/// </summary>
	protected	class	Hole
	{
		protected float m_fPosition;
		protected float m_fSize;
		protected float m_fChange;
		protected Phase m_contractionPhase = new Phase(Phase.MIN);

		public Phase		ContractionPhase { get { return m_contractionPhase; } set { m_contractionPhase = value; } }
		public float		Position { get { return m_fPosition; } set { m_fPosition = value; } }
		public float		Size { get { return m_fSize; } set { m_fSize = value; } }
		public float		Change { get { return m_fChange; } set { m_fChange = value; } }

		/// <summary>
		/// Maps fTime to t, which is 1 at fFromTime and 0 at fToTime, eases it with 1-(1-t)^2, then
		/// interpolates from fToY at t=0 to fFromY at t=1. For example, t=0.5 gives 0.75 of the way
		/// toward fFromY.
		/// </summary>
		protected float	AcceleratedMove(float fTime, float fFromTime, float fToTime, float fFromY, float fToY)
		{
			float time = (fTime - fToTime) / (fFromTime - fToTime);
			time = 1.0f - (1.0f - time) * (1.0f - time);
			float deltaY = (fFromY - fToY) * time;
			float fNewY = fToY + deltaY;
			return fNewY;
		}
		/// <summary>
		/// Same mapping as AcceleratedMove, but it eases with t squared, so t=0.5 gives only 0.25
		/// of the way toward fFromY.
		/// </summary>
		protected float	InvAcceleratedMove(float fTime, float fFromTime, float fToTime, float fFromY, float fToY)
		{
			float time = (fTime - fToTime) / (fFromTime - fToTime);
			time *= time;
			float deltaY = (fFromY - fToY) * time;
			float fNewY = fToY + deltaY;
			return fNewY;
		}
		/// <summary>
		/// Plain linear interpolation using the same time mapping as the eased versions.
		/// </summary>
		protected float	NormalMove(float fTime, float fFromTime, float fToTime, float fFromY, float fToY)
		{
			float time = (fTime - fToTime) / (fFromTime - fToTime);
			float deltaY = (fFromY - fToY) * time;
			float fNewY = fToY + deltaY;
			return fNewY;
		}
	
		/// <summary>
		/// Piecewise curve over the phase value, checked from the top band down; the Chaos size is
		/// spacing times one minus this factor. As the value rises, the factor goes 0 at 0.0, -0.1
		/// at 0.08, 1.0 at 0.5, 0.9 at 0.625, 1.0 at 0.75, 0.98 at 0.875 and 1.0 at 1.0. The hole
		/// therefore starts at full width, briefly grows to 1.1 spacings, closes by mid-phase, then
		/// bounces slightly open twice. A value below zero falls through to 0, which means full
		/// width.
		/// </summary>
		protected	float	GetChaosSizeFromPhase()
		{
			float high =		1.0f;
			float slightlyLower =	0.98f;
			float evenLower =	1.0f;
			float moreLower =	0.90f;
			float lowest =		1.0f;
			float negative =	-0.1f;
			float zero =		0.0f;

			float time1 =	1.0f;
			float time2 =	0.875f;
			float time3 =	0.75f;
			float time4 =	0.625f;
			float time5 =	0.5f;
			float time6 =	0.08f;
			float time7 =	0.0f;

			float value = m_contractionPhase.Value.ToFloat();

			if(value >= time2)
			{
				return NormalMove(value, time1, time2, high, slightlyLower);
			}
			else if(value >= time3)
			{
				return AcceleratedMove(value, time2, time3, slightlyLower, evenLower);
			}
			else if(value >= time4)
			{
				return InvAcceleratedMove(value, time3, time4, evenLower, moreLower);
			}
			else if(value >= time5)
			{
				return AcceleratedMove(value, time4, time5, moreLower, lowest);
			}
			else if(value >= time6)
			{
				return InvAcceleratedMove(value, time5, time6, lowest, negative);
			}
			else if(value >= time7)
			{
				return AcceleratedMove(value, time6, time7, negative, zero);
			}

			return 0.0f;
		}

		/// <summary>
		/// The animation duration is chosen by side before the phase advances; the size is then
		/// recomputed from the new phase rather than accumulated.
		/// </summary>
		public void	Update(Marketplace marketplace, FixedPoint fDeltaTime)
		{
			float lastSize = m_fSize;

			bool isSideOrder = marketplace.Game.SharedState.Side == ESide.Order;

			FixedPoint phaseTime = isSideOrder ? Global.Consts.UI.Marketplace.Contraction.AnimationTime.Order : Global.Consts.UI.Marketplace.Contraction.AnimationTime.Chaos;
			m_contractionPhase.Increment(fDeltaTime, phaseTime);

			float itemSpacing = Global.Consts.UI.Marketplace.ItemSpacing;
			m_fSize = 0.0f;

			if(isSideOrder)
			{
				// Order curve: with v = InvValue, s = 2v-1 lies in [-1,1]; s is eased on its
				// magnitude with its sign kept, then mapped back to [0,1]. For example, v=0.75
				// gives s=0.5, eased to 0.75, mapped to 0.875 of a spacing; v=0.5 gives half a
				// spacing.
				m_fSize = (m_contractionPhase.InvValue.ToFloat() * 2.0f) - 1.0f;
				float sign = Mathf.Sign(m_fSize);
				m_fSize = Mathf.Abs(m_fSize);
				m_fSize = 1.0f - ((1.0f - m_fSize) * (1.0f - m_fSize));
				m_fSize *= sign;
				m_fSize = (m_fSize + 1.0f) / 2.0f;
				m_fSize = itemSpacing * m_fSize;
			}
			else
			{
				//it's actually contracting in the other direction...
				m_fSize = itemSpacing * (1.0f - GetChaosSizeFromPhase());
			}

			// Halved because AdjustItemsAndHoles moves each side of the hole by this amount in
			// opposite directions, so the two sides together move by the full size difference. The
			// value is negative while the hole shrinks.
			m_fChange = (m_fSize - lastSize) / 2.0f;
		}
	}

	/// <summary>
	/// The hole starts one spacing wide with its phase at MIN and is appended, so front-first
	/// removal retires holes in creation order.
	/// </summary>
	public	void	AddHole(Marketplace			marketplace, float fPosition)
	{
		Hole hole = new Hole();

		hole.Size = Global.Consts.UI.Marketplace.ItemSpacing;
		hole.Position = fPosition;

		m_allHoles.AddLast(hole);
	}

	/// <summary>
	/// Sum in spacing units; 0 when there are no holes.
	/// </summary>
	public	float	GetTotalHolesSize()
	{
		float total = 0.0f;
		foreach(Hole hole in m_allHoles)
		{
			total += hole.Size;
		}

		return total;
	}

	/// <summary>
	/// Items strictly left of fPosition move left by fChange converted to pixels; items at or right
	/// of it move right. Other holes move the same way in spacing units, and ignoreHole is skipped
	/// so the source hole keeps its place. For example, fChange -0.05 with a 400-pixel distance
	/// moves left items 20 px right and right items 20 px left, closing the gap.
	/// </summary>
	protected	void	AdjustItemsAndHoles(FixedPoint fPosition, float fChange, Hole ignoreHole)
	{
		float pixelDist = (Global.Consts.UI.Marketplace.ItemPosToX - Global.Consts.UI.Marketplace.ItemPosFromX);
		float movementToAddOrSubtract = fChange * pixelDist;

		foreach(MarketplaceItem item in m_allItems)
		{
			float xAmt = ((FixedPoint)item.HorizontalPosition < fPosition) ? -movementToAddOrSubtract : movementToAddOrSubtract;
			item.HorizontalMove(xAmt);
		}

		foreach(Hole hole in m_allHoles)
		{
			if(hole == ignoreHole) continue;
			hole.Position += ((FixedPoint)hole.Position < fPosition) ? -fChange : fChange;
		}
	}

	/// <summary>
	/// Side lookup per item; HQ, Pit, ChapelOfTheFallen and any value not listed give Unknown.
	/// </summary>
	public static	ESide		GetMarketplaceItemSide(EMarketplaceItem eItem)
	{
		switch (eItem)
		{
			case EMarketplaceItem.Building_Castle:				return ESide.Order;
			case EMarketplaceItem.Building_Cottage:				return ESide.Order;
			case EMarketplaceItem.Building_Temple:				return ESide.Order;
			case EMarketplaceItem.Building_GuardTower:			return ESide.Order;
			case EMarketplaceItem.Building_CannonTower:			return ESide.Order;
			case EMarketplaceItem.Building_MainCamp:			return ESide.Chaos;
			case EMarketplaceItem.Building_Butchery:			return ESide.Chaos;
			case EMarketplaceItem.Building_Trap:				return ESide.Chaos;
			case EMarketplaceItem.Building_ScoutTower:			return ESide.Chaos;
			case EMarketplaceItem.Building_PoisonTower:			return ESide.Chaos;
			
			case EMarketplaceItem.Warrior_Mercenary:			return ESide.Order;
			case EMarketplaceItem.Warrior_Knight:				return ESide.Order;
			case EMarketplaceItem.Warrior_Paladin:				return ESide.Order;
			case EMarketplaceItem.Warrior_Goblin:				return ESide.Chaos;
			case EMarketplaceItem.Warrior_Orc:					return ESide.Chaos;
			case EMarketplaceItem.Warrior_Mutant:				return ESide.Chaos;
			
			case EMarketplaceItem.Enchantment_Armour:			return ESide.Order;
			case EMarketplaceItem.Enchantment_Repair:			return ESide.Order;
			case EMarketplaceItem.Enchantment_Explosives:		return ESide.Order;
			case EMarketplaceItem.Enchantment_DoubleEffort:		return ESide.Order;
			case EMarketplaceItem.Enchantment_PatchUp:			return ESide.Chaos;
			case EMarketplaceItem.Enchantment_Fear:			return ESide.Chaos;
			case EMarketplaceItem.Enchantment_Overwork:		return ESide.Chaos;
			case EMarketplaceItem.Enchantment_Spikes:			return ESide.Chaos;
			
			case EMarketplaceItem.Spell_Heal:					return ESide.Order;
			case EMarketplaceItem.Spell_Sprint:					return ESide.Order;
			case EMarketplaceItem.Spell_Might:					return ESide.Order;
			case EMarketplaceItem.Spell_Duplicate:				return ESide.Order;
			case EMarketplaceItem.Spell_Berserker:				return ESide.Chaos;
			case EMarketplaceItem.Spell_StoneSkin:				return ESide.Chaos;
			case EMarketplaceItem.Spell_Reanimate:				return ESide.Chaos;
			case EMarketplaceItem.Spell_Invisibility:			return ESide.Chaos;

			case EMarketplaceItem.Warrior_ChiefPaladin:			return ESide.Order;
			case EMarketplaceItem.Warrior_SuperMutant:			return ESide.Chaos;

			case EMarketplaceItem.Building_HQ:					return ESide.Unknown;
			case EMarketplaceItem.Building_Pit:					return ESide.Unknown;
			case EMarketplaceItem.Building_ChapelOfTheFallen:	return ESide.Unknown;
			default:											return ESide.Unknown;
		}
	}

	/// <summary>
	/// Category lookup; the three special buildings and any value not listed give Unknown.
	/// </summary>
	public static	EMarketplaceItemType		GetMarketplaceItemType(EMarketplaceItem eItem)
	{
		switch (eItem)
		{
			case EMarketplaceItem.Warrior_Mercenary:			return	EMarketplaceItemType.Warrior;
			case EMarketplaceItem.Warrior_Knight:				return	EMarketplaceItemType.Warrior;
			case EMarketplaceItem.Warrior_Paladin:				return	EMarketplaceItemType.Warrior;
			case EMarketplaceItem.Warrior_Goblin:				return	EMarketplaceItemType.Warrior;
			case EMarketplaceItem.Warrior_Orc:					return	EMarketplaceItemType.Warrior;
			case EMarketplaceItem.Warrior_Mutant:				return	EMarketplaceItemType.Warrior;
			case EMarketplaceItem.Warrior_ChiefPaladin:			return	EMarketplaceItemType.Warrior;
			case EMarketplaceItem.Warrior_SuperMutant:			return	EMarketplaceItemType.Warrior;

			case EMarketplaceItem.Building_Castle:				return	EMarketplaceItemType.Building;
			case EMarketplaceItem.Building_Cottage:				return	EMarketplaceItemType.Building;
			case EMarketplaceItem.Building_Temple:				return	EMarketplaceItemType.Building;
			case EMarketplaceItem.Building_GuardTower:			return	EMarketplaceItemType.Building;
			case EMarketplaceItem.Building_CannonTower:			return	EMarketplaceItemType.Building;
			case EMarketplaceItem.Building_MainCamp:			return	EMarketplaceItemType.Building;
			case EMarketplaceItem.Building_Butchery:			return	EMarketplaceItemType.Building;
			case EMarketplaceItem.Building_Trap:				return	EMarketplaceItemType.Building;
			case EMarketplaceItem.Building_ScoutTower:			return	EMarketplaceItemType.Building;
			case EMarketplaceItem.Building_PoisonTower:			return	EMarketplaceItemType.Building;

			case EMarketplaceItem.Enchantment_Armour:			return	EMarketplaceItemType.Enchantment;
			case EMarketplaceItem.Enchantment_Repair:			return	EMarketplaceItemType.Enchantment;
			case EMarketplaceItem.Enchantment_Explosives:		return	EMarketplaceItemType.Enchantment;
			case EMarketplaceItem.Enchantment_DoubleEffort:		return	EMarketplaceItemType.Enchantment;
			case EMarketplaceItem.Enchantment_PatchUp:			return	EMarketplaceItemType.Enchantment;
			case EMarketplaceItem.Enchantment_Fear:			return	EMarketplaceItemType.Enchantment;
			case EMarketplaceItem.Enchantment_Overwork:		return	EMarketplaceItemType.Enchantment;
			case EMarketplaceItem.Enchantment_Spikes:			return	EMarketplaceItemType.Enchantment;
			
			case EMarketplaceItem.Spell_Heal:					return	EMarketplaceItemType.Spell;
			case EMarketplaceItem.Spell_Sprint:					return	EMarketplaceItemType.Spell;
			case EMarketplaceItem.Spell_Might:					return	EMarketplaceItemType.Spell;
			case EMarketplaceItem.Spell_Duplicate:				return	EMarketplaceItemType.Spell;
			case EMarketplaceItem.Spell_Berserker:				return	EMarketplaceItemType.Spell;
			case EMarketplaceItem.Spell_StoneSkin:				return	EMarketplaceItemType.Spell;
			case EMarketplaceItem.Spell_Reanimate:				return	EMarketplaceItemType.Spell;
			case EMarketplaceItem.Spell_Invisibility:			return	EMarketplaceItemType.Spell;

			case EMarketplaceItem.Building_HQ:					return	EMarketplaceItemType.Unknown;
			case EMarketplaceItem.Building_Pit:					return	EMarketplaceItemType.Unknown;
			case EMarketplaceItem.Building_ChapelOfTheFallen:	return	EMarketplaceItemType.Unknown;

			default:											return	EMarketplaceItemType.Unknown;
		}
	}

	/// <summary>
	/// Inverse of GetLevelObjType for the ten buildings listed, including Slaughterhouse to
	/// Butchery and SlavesCage to Trap; any other level object gives Unknown.
	/// </summary>
	public static	EMarketplaceItem	GetMarketplaceItem(ELevelObj eLevelObj)
	{
		switch (eLevelObj)
		{
			case ELevelObj.Castle:				return	EMarketplaceItem.Building_Castle;
			case ELevelObj.CannonTower:			return	EMarketplaceItem.Building_CannonTower;
			case ELevelObj.GuardTower:			return	EMarketplaceItem.Building_GuardTower;
			case ELevelObj.Cottage:				return	EMarketplaceItem.Building_Cottage;
			case ELevelObj.Temple:				return	EMarketplaceItem.Building_Temple;
			case ELevelObj.MainCamp:			return	EMarketplaceItem.Building_MainCamp;
			case ELevelObj.ScoutTower:			return	EMarketplaceItem.Building_ScoutTower;
			case ELevelObj.PoisonTower:			return	EMarketplaceItem.Building_PoisonTower;
			case ELevelObj.Slaughterhouse:		return	EMarketplaceItem.Building_Butchery;
			case ELevelObj.SlavesCage:			return	EMarketplaceItem.Building_Trap;

			default:							return	EMarketplaceItem.Unknown;
		}
	}

	/// <summary>
	/// Inverse of GetEnchantmentType for the same eight enchantments; any other value gives
	/// Unknown.
	/// </summary>
	public static	EMarketplaceItem	GetMarketplaceItem(EEnchantment eEnchant)
	{
		switch (eEnchant)
		{
			case EEnchantment.Armour:			return	EMarketplaceItem.Enchantment_Armour;
			case EEnchantment.Repair:			return	EMarketplaceItem.Enchantment_Repair;
			case EEnchantment.Explosives:		return	EMarketplaceItem.Enchantment_Explosives;
			case EEnchantment.DoubleEffort:		return	EMarketplaceItem.Enchantment_DoubleEffort;
			case EEnchantment.Fear:			return	EMarketplaceItem.Enchantment_Fear;
			case EEnchantment.Overwork:		return	EMarketplaceItem.Enchantment_Overwork;
			case EEnchantment.PatchUp:			return	EMarketplaceItem.Enchantment_PatchUp;
			case EEnchantment.Spikes:			return	EMarketplaceItem.Enchantment_Spikes;

			default:							return	EMarketplaceItem.Unknown;
		}
	}

	/// <summary>
	/// Inverse of GetSpellType for the same eight spells.
	/// </summary>
	public static	EMarketplaceItem	GetMarketplaceItem(ESpell eSpell)
	{
		switch (eSpell)
		{
			case ESpell.Heal:			return	EMarketplaceItem.Spell_Heal;
			case ESpell.Sprint:			return	EMarketplaceItem.Spell_Sprint;
			case ESpell.Might:			return	EMarketplaceItem.Spell_Might;
			case ESpell.Duplicate:		return	EMarketplaceItem.Spell_Duplicate;
			case ESpell.Berserker:		return	EMarketplaceItem.Spell_Berserker;
			case ESpell.StoneSkin:		return	EMarketplaceItem.Spell_StoneSkin;
			case ESpell.Reanimate:		return	EMarketplaceItem.Spell_Reanimate;
			case ESpell.Invisibility:	return	EMarketplaceItem.Spell_Invisibility;
			default:					return	EMarketplaceItem.Unknown;
		}
	}

	/// <summary>
	/// Inverse of GetWarriorType for the same eight warriors.
	/// </summary>
	public static	EMarketplaceItem	GetMarketplaceItem(EWarrior eWarrior)
	{
		switch (eWarrior)
		{
			case EWarrior.Mercenary:		return	EMarketplaceItem.Warrior_Mercenary;
			case EWarrior.Knight:			return	EMarketplaceItem.Warrior_Knight;
			case EWarrior.Paladin:			return	EMarketplaceItem.Warrior_Paladin;
			case EWarrior.ChiefPaladin:		return	EMarketplaceItem.Warrior_ChiefPaladin;
			case EWarrior.Goblin:			return	EMarketplaceItem.Warrior_Goblin;
			case EWarrior.Orc:				return	EMarketplaceItem.Warrior_Orc;
			case EWarrior.Mutant:			return	EMarketplaceItem.Warrior_Mutant;
			case EWarrior.SuperMutant:		return	EMarketplaceItem.Warrior_SuperMutant;

			default:							return	EMarketplaceItem.Unknown;
		}
	}

	public static	ESpell				GetSpellType(EMarketplaceItem eItem)
	{
		switch (eItem)
		{
			case EMarketplaceItem.Spell_Heal:				return	ESpell.Heal;
			case EMarketplaceItem.Spell_Sprint:				return	ESpell.Sprint;
			case EMarketplaceItem.Spell_Might:				return	ESpell.Might;
			case EMarketplaceItem.Spell_Duplicate:			return	ESpell.Duplicate;
			case EMarketplaceItem.Spell_Berserker:			return	ESpell.Berserker;
			case EMarketplaceItem.Spell_StoneSkin:			return	ESpell.StoneSkin;
			case EMarketplaceItem.Spell_Reanimate:			return	ESpell.Reanimate;
			case EMarketplaceItem.Spell_Invisibility:		return	ESpell.Invisibility;
			default:										return	ESpell.Unknown;
		}
	}

	public static	EEnchantment		GetEnchantmentType(EMarketplaceItem eItem)
	{
		switch (eItem)
		{
			case EMarketplaceItem.Enchantment_Armour:		return	EEnchantment.Armour;
			case EMarketplaceItem.Enchantment_Repair:		return	EEnchantment.Repair;
			case EMarketplaceItem.Enchantment_Explosives:	return	EEnchantment.Explosives;
			case EMarketplaceItem.Enchantment_DoubleEffort:	return	EEnchantment.DoubleEffort;
			case EMarketplaceItem.Enchantment_Fear:		return	EEnchantment.Fear;
			case EMarketplaceItem.Enchantment_Overwork:	return	EEnchantment.Overwork;
			case EMarketplaceItem.Enchantment_PatchUp:		return	EEnchantment.PatchUp;
			case EMarketplaceItem.Enchantment_Spikes:		return	EEnchantment.Spikes;
			
			default:										return	EEnchantment.Unknown;
		}
	}

	public static	EWarrior			GetWarriorType(EMarketplaceItem eItem)
	{
		switch (eItem)
		{
			case EMarketplaceItem.Warrior_Mercenary:		return	EWarrior.Mercenary;
			case EMarketplaceItem.Warrior_Knight:			return	EWarrior.Knight;
			case EMarketplaceItem.Warrior_Paladin:			return	EWarrior.Paladin;
			case EMarketplaceItem.Warrior_ChiefPaladin:		return	EWarrior.ChiefPaladin;
			case EMarketplaceItem.Warrior_Goblin:			return	EWarrior.Goblin;
			case EMarketplaceItem.Warrior_Orc:				return	EWarrior.Orc;
			case EMarketplaceItem.Warrior_Mutant:			return	EWarrior.Mutant;
			case EMarketplaceItem.Warrior_SuperMutant:		return	EWarrior.SuperMutant;
			
			default:										return	EWarrior.Unknown;
		}
	}

	public static	ELevelObj			GetLevelObjType(EMarketplaceItem eItem)
	{
		switch (eItem)
		{
			case EMarketplaceItem.Building_Castle:			return	ELevelObj.Castle;
			case EMarketplaceItem.Building_Cottage:			return	ELevelObj.Cottage;
			case EMarketplaceItem.Building_Temple:			return	ELevelObj.Temple;
			case EMarketplaceItem.Building_GuardTower:		return	ELevelObj.GuardTower;
			case EMarketplaceItem.Building_CannonTower:		return	ELevelObj.CannonTower;
			case EMarketplaceItem.Building_MainCamp:		return	ELevelObj.MainCamp;
			case EMarketplaceItem.Building_Butchery:		return	ELevelObj.Slaughterhouse;
			case EMarketplaceItem.Building_Trap:			return	ELevelObj.SlavesCage;
			case EMarketplaceItem.Building_ScoutTower:		return	ELevelObj.ScoutTower;
			case EMarketplaceItem.Building_PoisonTower:		return	ELevelObj.PoisonTower;
			
			default:										return	ELevelObj.Unknown;
		}
	}

	/// <summary>
	/// Covers the four Order enchantments and four Order spells; every other item, Chaos ones
	/// included, gives Unknown.
	/// </summary>
	public static	EOrderPowerup		GetOrderPowerupType(EMarketplaceItem eItem)
	{
		switch (eItem)
		{
			case EMarketplaceItem.Enchantment_Armour:		return	EOrderPowerup.Armour;
			case EMarketplaceItem.Enchantment_DoubleEffort:	return	EOrderPowerup.DoubleEffort;
			case EMarketplaceItem.Enchantment_Explosives:	return	EOrderPowerup.Explosives;
			case EMarketplaceItem.Enchantment_Repair:		return	EOrderPowerup.Repair;
			case EMarketplaceItem.Spell_Heal:				return	EOrderPowerup.Heal;
			case EMarketplaceItem.Spell_Might:				return	EOrderPowerup.Might;
			case EMarketplaceItem.Spell_Sprint:				return	EOrderPowerup.Sprint;
			case EMarketplaceItem.Spell_Duplicate:			return	EOrderPowerup.Duplicate;

			default:										return	EOrderPowerup.Unknown;
		}
	}

	/// <summary>
	/// Only the four Chaos enchantments map; Chaos spells and all other items give Unknown.
	/// </summary>
	public static	EChaosPowerup		GetChaosPowerupType(EMarketplaceItem eItem)
	{
		switch (eItem)
		{
			case EMarketplaceItem.Enchantment_Fear:		return	EChaosPowerup.Fear;
			case EMarketplaceItem.Enchantment_Overwork:	return	EChaosPowerup.Overwork;
			case EMarketplaceItem.Enchantment_PatchUp:		return	EChaosPowerup.PatchUp;
			case EMarketplaceItem.Enchantment_Spikes:		return	EChaosPowerup.Spikes;

			default:										return	EChaosPowerup.Unknown;
		}
	}

	/// <summary>
	/// FixedPoint form of Hole's float AcceleratedMove, using the same time mapping and ease-out
	/// curve.
	/// </summary>
	protected	FixedPoint			AcceleratedMove(FixedPoint fTime, FixedPoint fFromTime, FixedPoint fToTime, FixedPoint fFromY, FixedPoint fToY)
	{
		FixedPoint time = (fTime - fToTime) / (fFromTime - fToTime);
		time = (FixedPoint)1f - ((FixedPoint)1f - time) * ((FixedPoint)1f - time);
		FixedPoint fNewY = fToY + (fFromY - fToY) * time;
		return	fNewY;
	}
	/// <summary>
	/// FixedPoint form of the linear interpolation.
	/// </summary>
	protected	FixedPoint			NormalMove(FixedPoint fTime, FixedPoint fFromTime, FixedPoint fToTime, FixedPoint fFromY, FixedPoint fToY)
	{
		FixedPoint time = (fTime - fToTime) / (fFromTime - fToTime);
		FixedPoint fNewY = fToY + (fFromY - fToY) * time;
		return	fNewY;
	}

	public	void	Show(bool bShow)
	{
		m_bShow = bShow;
	}

	/// <summary>
	/// Items take the move in pixels, while holes take it divided by the pixel distance, in spacing
	/// units.
	/// </summary>
	public	void	HorizontalMove(float fMovePixels)
	{
		foreach (var item in m_allItems)
		{
			item.HorizontalMove(fMovePixels);
		}

		float pixelDist = (Global.Consts.UI.Marketplace.ItemPosToX - Global.Consts.UI.Marketplace.ItemPosFromX);
		float itemsMovement = fMovePixels / pixelDist;
		// Strip length in spacing units, used as the wrap range for hole positions.
		float totalSum = ItemSpacingSum + GetTotalHolesSize();

		foreach (Hole hole in m_allHoles)
		{
			hole.Position += itemsMovement;
			// A hole scrolled outside the strip is wrapped back into range and marked finished
			// with zero size, so it stops pushing items and is dropped once it reaches the front
			// of the list. For example, with totalSum 6 a position of 6.3 wraps to 0.3.
			if(hole.Position < 0.0f || hole.Position > totalSum)
			{
				hole.Position = Mathf.Repeat(hole.Position, totalSum);
				hole.ContractionPhase.Value = Phase.MAX;
				hole.Size = 0.0f;
			}
		}
	}

	/// <summary>
	/// Does nothing when no item is selected.
	/// </summary>
	public	void	MoveAnItem(int nX, int nY)
	{
		if (m_selectedItem == null)
			return;

		FixedVector2 mouseCoord = (FixedVector2)new Vector2(nX, nY);
		
		m_selectedItem.Position += (mouseCoord - m_vSelectedItemGrabPos);
		// Ground height for the item's current x, computed with a flag for the Chaos side.
		FixedPoint groundDrag = MarketplaceItem.GetItemPicPosY(m_selectedItem.Position.x, (FixedPoint)0f, m_game.SharedState.Side == ESide.Chaos);
		// Caps y at the ground value and rounds it to a whole number; fGravityCorrection is how
		// far the cap moved the item.
		FixedPoint van = (FixedPoint)MathFixed.RoundToInt(MathFixed.Min(m_selectedItem.Position.y, groundDrag));
		FixedPoint fGravityCorrection = van - m_selectedItem.Position.y;
		m_selectedItem.Position += new FixedVector2((FixedPoint)0f, fGravityCorrection);
	
		m_vSelectedItemGrabPos.x = mouseCoord.x;
		// The correction is also folded into the stored grab y, so mouse travel past the cap is
		// not replayed later. For example, with grab y 50 and item y 80, moving the mouse to 65
		// pushes the item to 95; it is capped to 90 and the grab becomes 60. Moving the mouse back
		// to 55 then puts the item at 85 at once.
		m_vSelectedItemGrabPos.y = mouseCoord.y + fGravityCorrection;
	}

	/// <summary>
	/// Snaps the item exactly onto the mouse with no height cap, and resets the grab position so a
	/// following MoveAnItem starts from a zero difference.
	/// </summary>
	public void MoveItemWithoutOffset(int nX, int nY)
	{
		if (m_selectedItem == null)
			return;

		FixedVector2 mouseCoord = new FixedVector2((FixedPoint)nX, (FixedPoint)nY);
		m_selectedItem.Position = mouseCoord;
		
		m_vSelectedItemGrabPos.x = mouseCoord.x;
		m_vSelectedItemGrabPos.y = mouseCoord.y;
	}

	/// <summary>
	/// Clears only the selection; the stored grab position is left as it was.
	/// </summary>
	public	void	ReleaseGrabbedItem()
	{
		if (m_selectedItem != null)
			m_selectedItem = null;
	}

	public	MarketplaceItem		GetSelectedItem()
	{
		return	m_selectedItem;
	}
	
	public	void	UpdateCanUseBuildingItemsInMap(int nMaxLevel)
	{
		foreach (MarketplaceItem item in m_allItems)
		{
			item.UpdateCanUseBuildingItemInMap(nMaxLevel);
		}
	}
	
	public	void	UpdateCanUseWarriorsSpellInMap()
	{
		foreach (MarketplaceItem item in m_allItems)
		{
			item.UpdateCanUseWarriorsSpellItemInMap();
		}
	}
	
	/// <summary>
	/// Does nothing for a type that is not in the pool. List.Remove drops only the first matching
	/// entry, and items of that type only start fading here; they stay in AllItems.
	/// </summary>
	public void Remove(EMarketplaceItem eItem)
	{
		if (!AllValidItemTypes.Contains(eItem))
			return;
		AllValidItemTypes.Remove(eItem);
		
		foreach (MarketplaceItem item in AllItems)
		{
			if (item.Item == eItem)
				item.FadeOut();
		}
	}

	protected	void	UpdateMarketplace(FixedPoint fDeltaTime)
	{
		// Each hole is updated and then applied before the next one. HorizontalMove can also wrap
		// and finish holes during this loop.
		foreach (Hole hole in m_allHoles)
		{
			hole.Update(this, fDeltaTime);
			AdjustItemsAndHoles((FixedPoint)hole.Position, hole.Change, hole);

			// Adjust the entire contraction.
			float pixelDist = (Global.Consts.UI.Marketplace.ItemPosToX - Global.Consts.UI.Marketplace.ItemPosFromX);
			// Shifts everything, this hole included, by half the pixel change. With change +0.1
			// and a 400-pixel distance, left items end 20 px left and right items 60 px right,
			// which widens the gap by the hole's full 0.2 growth, and the hole moves 0.05 right.
			HorizontalMove(hole.Change * pixelDist * 0.5f);
		}

		// Stops at the first unfinished hole, so only a finished run at the front is removed.
		while(m_allHoles.Count > 0)
		{
			if(m_allHoles.First.Value.ContractionPhase.IsAtMax() == false) break;
			m_allHoles.RemoveFirst();
		}

		// Removal is deferred to this point; each item's images are destroyed before it leaves
		// AllItems, and the queue is cleared afterward.
		if(m_allItemsToRemove.Count > 0)
		{
			foreach(MarketplaceItem item in m_allItemsToRemove)
			{
				item.DestroyImages();
				AllItems.Remove(item);
			}
			m_allItemsToRemove.Clear();
		}
		
		foreach(var consumedItem in m_allConsumedItems)
		{
			consumedItem.Update(fDeltaTime);
		}
		
		// Disposal is front-first like the holes: a finished item behind an unfinished one is kept
		// until the earlier one finishes.
		while(m_allConsumedItems.Count > 0)
		{
			var consumedItem = m_allConsumedItems.First.Value;
			if (!consumedItem.FinishedAnimation())
				break;
			consumedItem.DestroyPic(m_game.World);
			m_allConsumedItems.RemoveFirst();
		}
	}
}
