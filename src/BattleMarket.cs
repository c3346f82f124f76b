/*
 * Runs the in-battle marketplace strip for the player's side. The constructor collects which item
 * types to show and which can be bought. Setup creates the panel sprite and lays out items,
 * repeating the type list in whole cycles. Each frame, Update moves the panel by its hiding phase
 * and updates every item with the resulting offset. Hit tests classify or grab screen points
 * against the items. A two-step scroll, SetupScrollToMarketplaceItem once and then
 * ScrollMarketplaceToItem every frame, moves the strip until a chosen item is centred. The item
 * lists, hiding phase and panel sprite are inherited from Marketplace.
 */
using UnityEngine;
public class BattleMarket : Marketplace
{
	protected Battle m_battle;

	// public (x)
    #region BattleMarket (x)
    public bool OnlyTempleSelectable;
    public bool SelectingEnabled = true;
    protected EMarketplaceItem m_centerItem = EMarketplaceItem.Unknown;
	
    public EMarketplaceItem CenterItem
    {
        get
        {
            return m_centerItem;
        }

        set
        {
            m_centerItem = value;
        }
    }
    #endregion

    // protected(x)
    #region BattleMarket (x)
    protected Phase m_scrollToItemPhase = new Phase();

    /// <summary>
    /// Scroll target set by SetupScrollToMarketplaceItem. m_fScrolledDistance is the step applied
    /// in the latest frame, and m_fPrevScrolledDistance is the running total already moved.
    /// </summary>
    protected float m_fDistanceToCenterItem;
	protected float m_fScrolledDistance;
    protected float m_fPrevScrolledDistance;

    protected FixedVector2 m_vTargetDragPos;
    public FixedVector2 TargetDragPos
    {
        get
        {
            return m_vTargetDragPos;
        }

        set
        {
            m_vTargetDragPos = value;
        }
    }
    #endregion

    #region BattleMarket constructor
    public BattleMarket(Game game, Battle battle, BattleResources currentResources)
	{
		m_game = game;
		m_battle = battle;

		m_elements = battle.MarketElements;
		m_texMarketplacePanel = m_elements.m_texMarketplacePanel;

		m_currentResources = currentResources;

        // Items are created one layer above the panel, at nDepth + 1.
        nDepth = 7;

		// The item lists must be filled here, before Setup, which sizes and lays out the strip
		// from them.
		AddAllAvailableItemTypes();
	}
    #endregion

    #region SetupScrollToMarketplaceItem
    public void SetupScrollToMarketplaceItem(EMarketplaceItem eItem)
	{
		foreach(MarketplaceItem item in m_allItems)
		{
		    if(item.Item == eItem)
			{
			    // Uses the negative of the item's horizontal offset from the panel centre, divided
			    // by Stage.FixX. Only the first matching item in list order counts. With no match,
			    // the previous distance is kept.
			    m_fDistanceToCenterItem = -(item.GetItemPosX() - GetMarketplacePanelPos().x.ToFloat()) / Stage.FixX.ToFloat();
			    break;
			}
		}
		
		// Resetting the phase and the running total restarts the scroll animation from zero.
		m_scrollToItemPhase.Value = 0;
        m_fPrevScrolledDistance = 0;
	}
    #endregion

    #region ScrollMarketplaceToItem
    public void ScrollMarketplaceToItem(FixedPoint fDeltaTime, EMarketplaceItem eItem)
	{
        if(!m_scrollToItemPhase.IsAtMax())
        {
            m_scrollToItemPhase.Increment(fDeltaTime, 1.0f);
            // Lerp gives the total distance due at the current phase, and subtracting what was
            // already moved leaves this frame's step. For a target of 100, phases 0.3 then 0.5
            // move 30 then 20. Mathf.Lerp clamps its factor, so the total never passes the target.
            m_fScrolledDistance = Mathf.Lerp(0, m_fDistanceToCenterItem, m_scrollToItemPhase.Value.ToFloat());
            m_fScrolledDistance -= m_fPrevScrolledDistance;

            HorizontalMove(m_fScrolledDistance);

            m_fPrevScrolledDistance += m_fScrolledDistance;
        }
        else
        {
            // Once the phase is full, battle-input auto-scroll is stopped and the item becomes
            // CenterItem. This branch repeats on every later call.
            m_battle.BattleInput.MarketplaceAutoScrollSpeed = 0;
            m_centerItem = eItem;
        }
	}
    #endregion

    #region AddMarketplaceItemIfAvailable
    protected void AddMarketplaceItemIfAvailable(EMarketplaceItem eMarketplaceItem)
	{
		EMarketplaceItemType eMarketplaceItemType = GetMarketplaceItemType(eMarketplaceItem);
		
		// Buildings and warriors always join the valid list that Setup lays out, whether or not
		// the player can use them. Other kinds join only when available. The available list holds
		// only what IsMarketplaceItemAvailableForPlayer allows.
		bool bIsBuilding = (eMarketplaceItemType == EMarketplaceItemType.Building);
		bool bIsWarrior = (eMarketplaceItemType == EMarketplaceItemType.Warrior);
		
		bool bIsAvailable = m_battle.IsMarketplaceItemAvailableForPlayer(eMarketplaceItem);

		if((bIsBuilding == true) || (bIsWarrior == true) || (bIsAvailable == true))
		{
    	    m_allValidItemTypes.Add(eMarketplaceItem);		    
		}		
		
		if(bIsAvailable == true)
		{
    	    m_allAvailableItemTypes.Add(eMarketplaceItem);
		}		
	}
    #endregion

    #region AddAllAvailableItemTypes
    /// <summary>
    /// The call order below fixes the order of the strip, because Setup lays out
    /// m_allValidItemTypes in list order.
    /// </summary>
    protected void AddAllAvailableItemTypes()
	{
		// Order:
		
		if(m_game.SharedState.Side == ESide.Order)
		{
    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_Cottage);
    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_Temple);
    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_GuardTower);
    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_CannonTower);
    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_Castle);

    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Warrior_Mercenary);
    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Warrior_Knight);
    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Warrior_Paladin);
    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Warrior_ChiefPaladin);
    		
    		// Order spells and enchantments are only considered from map number 1 on. Chaos
    		// considers them on every map.
    		if(m_game.SharedState.MapNumber >= 1)
    		{
    		    AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_Sprint);
    		    AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_Heal);
    		    AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_Might);
    		    AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_Duplicate);

    		    AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_Repair);
    		    AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_Armour);
    		    AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_DoubleEffort);
    		    AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_Explosives);
    		}
		}
		
		// Chaos:
		else
		{
    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_Trap);
    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_Butchery);
    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_ScoutTower);
    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_PoisonTower);
    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_MainCamp);

    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Warrior_Goblin);
    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Warrior_Orc);
    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Warrior_Mutant);
    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Warrior_SuperMutant);

    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_Berserker);
    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_Invisibility);
    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_StoneSkin);
    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_Reanimate);

    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_PatchUp);
    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_Fear);
    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_Spikes);
    		AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_Overwork);
		}
	}
    #endregion

    #region IsWithinArea
    public EMarketplaceSelect IsWithinArea(int nX, int nY)
	{
		FixedPoint fMarketplaceOffsetY = GetMarketplaceOffsetY();
		
		foreach(MarketplaceItem item in m_allItems)
		{
		    // The first item under the point decides. Normal or Respawn counts as an item hit. Any
		    // other state stops the search, and the point is then tested against the panel
		    // instead.
		    bool bIsWithinItem = item.IsPointWithinItem(fMarketplaceOffsetY, nX, nY);

		    if(bIsWithinItem == true)
		    {
		    	if(item.State == MarketplaceItem.EState.Normal || item.State == MarketplaceItem.EState.Respawn)
		    	{
		    		return EMarketplaceSelect.Item;
		    	}
		    	else
		    	{
		    		break;
		    	}
		    }
		}
		
		// Panel boundary: the item picture Y at this X under the current hide offset, moved by
		// PanelScrollAddY scaled by Stage.FixY. An nY not smaller than this counts as the panel;
		// anything else counts as outside.
		FixedPoint fMarketplacePanelCenterPosY = MarketplaceItem.GetItemPicPosY(nX, fMarketplaceOffsetY, m_game.SharedState.Side == ESide.Chaos) + Global.Consts.Battle.Marketplace.PanelScrollAddY * Stage.FixY;		
		
		return (fMarketplacePanelCenterPosY <= nY) ? EMarketplaceSelect.Panel : EMarketplaceSelect.Outside;
	}
    #endregion

    #region GrabAnItem
    public bool GrabAnItem(int nX, int nY)
	{
        // Cleared first, so a miss or a refused grab leaves no item selected.
        m_selectedItem = null;

		foreach(MarketplaceItem item in m_allItems)
		{
			bool bIsWithinItem = item.IsPointWithinItem(GetMarketplaceOffsetY(), nX, nY);
						
			if(bIsWithinItem == true)
			{
				// Only the first item under the point is considered. If it refuses grabbing, later
				// overlapping items are not tried.
				if(item.CanBeGrabbed() == true)
				{
                    m_selectedItem = item;
                    m_vSelectedItemGrabPos = new Vector2(nX, nY);

					return true;
				}
				else // if grabbing not allowed for this type, return false right away
				{
					return false;
				}
			}
		}
		
		return false;
	}
    #endregion

    #region ForceGrabAnItem
    /// <summary>
    /// Same search as GrabAnItem but skips the CanBeGrabbed check, so the first item under the
    /// point is taken in any state.
    /// </summary>
    public bool ForceGrabAnItem(int nX, int nY)
	{
        m_selectedItem = null;

		foreach(MarketplaceItem item in m_allItems)
		{
			bool bIsWithinItem = item.IsPointWithinItem(GetMarketplaceOffsetY(), nX, nY);
						
			if(bIsWithinItem == true)
			{
                m_selectedItem = item;
                m_vSelectedItemGrabPos = new Vector2(nX, nY);

				return true;				
			}
		}
		
		return false;
	}	
    #endregion

    #region GetMarketplacePanelPos
    public FixedVector2 GetMarketplacePanelPos()
	{
		// With an offset of 0 the panel is centred horizontally and its bottom edge sits at
		// Stage.ScreenHeight. The hide offset is added to that Y.
		return new FixedVector2(Stage.ScreenWidth/2,
						        Stage.ScreenHeight - m_MarketplacePanel.Height/2 + GetMarketplaceOffsetY());
	}
    #endregion

    #region GetMarketplaceOffsetY
    protected FixedPoint GetMarketplaceOffsetY()
	{
		if(m_game.SharedState.Side == ESide.Order)
		{
			// Order side: the offset grows with the square of the hiding phase, up to 128 scaled
			// units. For example, phase 0.5 gives 0.25 × 128 = 32.
			FixedPoint fOrderHideTargetPosY = 128f * Stage.FixNoStretch;
			FixedPoint fHidingOutPos = (m_hidingPhase.Value * m_hidingPhase.Value);

			return fHidingOutPos * fOrderHideTargetPosY;
		}

		FixedPoint fHideTargetPosY = 125f * Stage.FixNoStretch;

		// Chaos with the pause menu open uses the same squared curve, but up to 125.
		if(m_battle.IsPausedMenuVisible() == true)
		{
			FixedPoint fHidingOutPos = (m_hidingPhase.Value * m_hidingPhase.Value);

			return fHidingOutPos * fHideTargetPosY;
		}

		FixedPoint fFactor1 = 1.0f;
		FixedPoint fFactor2 = 0.5f;
		FixedPoint fFactor3 = 0.55f;

		FixedPoint fFactor4 = 0.2f;
		FixedPoint fFactor5 = 0.225f;

		FixedPoint fFactor6 = 0.0f;
		FixedPoint fFactor7 = 1f;

		FixedPoint fFactor8 = 0.7f;
		FixedPoint fFactor9 = 0.65f;

		FixedPoint fFactor10 = 0.35f;
		FixedPoint fFactor11 = 0.32f;

		FixedPoint fFactor12 = 0.0f;

		// Otherwise the phase is cut into five segments. As passed, each call pairs a segment's
		// phase bounds with fractions of the hide distance: 1→1.0 and 0.7→0.5, then 0.65→0.55,
		// 0.35→0.2, 0.32→0.225 and 0→0. The fraction rises twice as the phase falls (0.5 to 0.55
		// and 0.2 to 0.225). A negative phase gives 0.
		if(m_hidingPhase.Value >= fFactor8)
		{
		    return AcceleratedMove(m_hidingPhase.Value, fFactor7, fFactor8, fFactor1, fFactor2) * fHideTargetPosY;
		}
		else if(m_hidingPhase.Value >= fFactor9)
		{
		    return NormalMove(m_hidingPhase.Value, fFactor8, fFactor9, fFactor2, fFactor3) * fHideTargetPosY;
		}
		else if(m_hidingPhase.Value >= fFactor10)
		{
		    return AcceleratedMove(m_hidingPhase.Value, fFactor9, fFactor10, fFactor3, fFactor4) * fHideTargetPosY;
		}
		else if(m_hidingPhase.Value >= fFactor11)
		{
		    return NormalMove(m_hidingPhase.Value, fFactor10, fFactor11, fFactor4, fFactor5) * fHideTargetPosY;
		}
		else if(m_hidingPhase.Value >= fFactor12)
		{
		    return AcceleratedMove(m_hidingPhase.Value, fFactor11, fFactor12, fFactor5, fFactor6) * fHideTargetPosY;
		}
		else
		{
		    return 0;
		}
	}
    #endregion

    #region Setup
    public void Setup()
	{
		m_MarketplacePanel = m_game.World.Sprites.Create();
		m_MarketplacePanel.Texture = m_texMarketplacePanel;		
		m_MarketplacePanel.ResizeToTextureFixNoStretch();
		
		m_MarketplacePanel.Width = Stage.ScreenWidth;
		
		m_MarketplacePanel.CenterPos = GetMarketplacePanelPos();
		m_MarketplacePanel.Depth = nDepth;

        // minimum item count rounded up to whole cycles of the valid item types
        int nItemsCount = (Global.Consts.UI.Marketplace.ItemsCountMin + AllValidItemTypes.Count - 1) / AllValidItemTypes.Count * AllValidItemTypes.Count;

        // Needs at least one valid type for the division and the index. For example, a minimum of
        // 20 with 9 valid types gives (20+8)/9×9 = 27 items. Starting from the last type gives the
        // first item a type gap exactly when the wrap between cycles would, so every cycle is
        // spaced alike. Each change of type adds ItemTypeSpacing before the item, every item adds
        // ItemSpacing after it, and each item receives the running sum.
        EMarketplaceItemType ePrevMarketplaceItemType = GetMarketplaceItemType(m_allValidItemTypes[AllValidItemTypes.Count - 1]);

        m_fItemSpacingSum = 0;

        for(int nItemNum = 0; nItemNum < nItemsCount; nItemNum++)
        {
          	int nVisibleItemNum = nItemNum % AllValidItemTypes.Count;

            EMarketplaceItem eMarketplaceItem = m_allValidItemTypes[nVisibleItemNum];
            EMarketplaceItemType eMarketplaceItemType = GetMarketplaceItemType(eMarketplaceItem);

            if(ePrevMarketplaceItemType != eMarketplaceItemType)
            {
                m_fItemSpacingSum += Global.Consts.UI.Marketplace.ItemTypeSpacing;
            }

            ePrevMarketplaceItemType = eMarketplaceItemType;

			MarketplaceItem item = new MarketplaceItem(m_battle, m_game.World, this, m_currentResources, m_fItemSpacingSum, eMarketplaceItem, m_allAvailableItemTypes, nDepth + 1);			
			m_allItems.Add(item);

            m_fItemSpacingSum += Global.Consts.UI.Marketplace.ItemSpacing;
		}
	}
    #endregion

    #region RecalculateItemPrices
    /// <summary>
    /// Updates every item, including the repeated copies of the same type.
    /// </summary>
    public void RecalculateItemPrices()
	{
		foreach(MarketplaceItem item in m_allItems)
		{
			item.UpdateItemPrice();
        }
	}
    #endregion

    #region Update
    public void Update(FixedPoint fDeltaTime)
	{
		// While m_bShow is set, the hiding phase falls toward shown at the ShowTime rate;
		// otherwise it rises toward hidden at the HideTime rate. The panel and every item then use
		// the offset derived from it.
		if(m_bShow == true)
		{
		    m_hidingPhase.Decrement(fDeltaTime, Global.Consts.UI.Marketplace.ShowTime);
		}
		else
		{
		    m_hidingPhase.Increment(fDeltaTime, Global.Consts.UI.Marketplace.HideTime);
		}
		
		m_MarketplacePanel.CenterPos = GetMarketplacePanelPos();
		
		FixedPoint fMarketplaceOffsetY = GetMarketplaceOffsetY();
		
		FixedPoint fMarketplaceScrollMultDecrement = 0.25f;

        // The scroll multiplier decays by 0.25 per unit of fDeltaTime but never below 1. For
        // example, 2 with a delta of 2 becomes 1.5.
        m_fMarketplaceScrollMult = MathFixed.Max(1, m_fMarketplaceScrollMult - fDeltaTime * fMarketplaceScrollMultDecrement);

		foreach(MarketplaceItem item in m_allItems)
		{
		    item.Update(fDeltaTime, fMarketplaceOffsetY);
		}

        // The base update runs last, after the items have taken the new offset.
        UpdateMarketplace(fDeltaTime);		
	}
    #endregion
}
