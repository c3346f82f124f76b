/*
 * Keeps a list of time-limited shop discounts, with at most one offer per marketplace item when
 * offers arrive through Add. GenerateNewRandomOffer rolls whether an offer appears at all, then
 * picks a currency with its discount range, a lifetime of one to three hours and an item of the
 * requested side, and passes the offer to Add. Add and GenerateNewRandomOffer both call Cleanup
 * first, so expired offers are dropped before any duplicate check. Callers read the list, look up
 * the first unseen offer for a side and mark offers as shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopOffers
{
    protected List<ShopOffer> m_shopOffersList = new List<ShopOffer>();

    //
    // PUBLIC METHODS
    //
    public List<ShopOffer> List
    {
        get { return m_shopOffersList; }
    }

    public void MarkAsShown(EMarketplaceItem eItemShown)
    {
        foreach (ShopOffer shopOffer in m_shopOffersList)
        {
            if (shopOffer.MarketplaceItem == eItemShown)
                shopOffer.IsShown = true;
        }
    }
    
    public ShopOffer GetShopOffer(EMarketplaceItem eItem)
    {
        foreach (ShopOffer shopOffer in m_shopOffersList)
        {
            if (shopOffer.MarketplaceItem == eItem)
                return shopOffer;
        }

        return null;
    }

    /// <summary>
    /// Scans in insertion order, so the oldest unseen offer of the side wins; returns null when
    /// every offer is shown or belongs to another side.
    /// </summary>
    public ShopOffer FindFirstNewShopOffer(ESide eSide)
    {
        foreach (ShopOffer shopOffer in m_shopOffersList)
        {
            ESide eOfferSide = Marketplace.GetMarketplaceItemSide(shopOffer.MarketplaceItem);
            
            if ((eOfferSide == eSide) && !shopOffer.IsShown)
                return shopOffer;    
        }
        
        return null;
    }
    
    public void Add(ShopOffer newShopOffer)
    {
        // Pruning first lets an expired offer for the same item be replaced instead of blocking
        // the new one.
        Cleanup();
        
        if (GetShopOffer(newShopOffer.MarketplaceItem) != null)
            return;

        m_shopOffersList.Add(newShopOffer);
    }

    /// <summary>
    /// Candidates are upgradable items on the given side whose total upgrade count is below the cap
    /// of 20; items of any other kind are never picked, and Unknown is returned when no pick is
    /// made.
    /// </summary>
    protected EMarketplaceItem GetRandomMarketplaceItem(ItemDataManager itemDataManager, ESide eSide)
    {
        EMarketplaceItem eItem = EMarketplaceItem.Unknown;    
        List<EMarketplaceItem> possibleItemsList = new List<EMarketplaceItem>();
        int nMaximumSidesUpgrades = 20;
        
        foreach (ItemData itemData in itemDataManager.ItemsData)
        {
            ESide eItemSide = Marketplace.GetMarketplaceItemSide(itemData.MarketItem);
            
            if (eItemSide != eSide)
                continue;
            
            if (itemData is UpgradableItemData)
            {
                UpgradableItemData upgradableItemData = itemData as UpgradableItemData;
                int nCurrentUpgradesCount = upgradableItemData.GetTotalUpgradesCount();
                
                if (nCurrentUpgradesCount < nMaximumSidesUpgrades)
                    possibleItemsList.Add(itemData.MarketItem);
            }
        }
        
        if (possibleItemsList.Count > 1)
        {
            // Scales a uniform value in [0,1] to an index in [0, Count-1]; with 4 candidates, a
            // value of 0.5 gives round(1.5), which is index 2.
            int nRandomItemIndex = Mathf.RoundToInt((possibleItemsList.Count - 1) * UnityEngine.Random.value);
            eItem = possibleItemsList[nRandomItemIndex];
        }

        return eItem;
    }

    public void GenerateNewRandomOffer(ItemDataManager itemDataManager, ESide eSide, FixedPoint fProbability)
    {
        Cleanup();
        
        // An offer is attempted only when the roll is at or below fProbability, so a probability
        // of 1 always proceeds.
        if ((FixedPoint)UnityEngine.Random.value > fProbability)
            return;

        // Currency
        FixedPoint fCurrencyRandom = (FixedPoint)UnityEngine.Random.value;

        // Currency values
        EShopOfferCurrency eCurrency = EShopOfferCurrency.Diamonds;
        int nOfferPercentageMin = 10;
        int nOfferPercentageMax = 50;
        int nOfferPercentageDevidableBy = 10;

        // Rolls up to 0.35 give an all-currency offer of 10–40% in steps of 10, rolls up to 0.60
        // give a gold offer of 10–50% in steps of 5, and the rest keep the diamond default of
        // 10–50% in steps of 10.
        if (fCurrencyRandom <= (FixedPoint)0.35f)
        {
            eCurrency = EShopOfferCurrency.All;
            nOfferPercentageMin = 10;
            nOfferPercentageMax = 40;
            nOfferPercentageDevidableBy = 10;
        }
        else if (fCurrencyRandom <= (FixedPoint)0.60f)
        {
            eCurrency = EShopOfferCurrency.Gold;
            nOfferPercentageMin = 10;
            nOfferPercentageMax = 50;
            nOfferPercentageDevidableBy = 5;
        }
        
        // Discount values
        int nDiscountRandomOffset = UnityEngine.Mathf.FloorToInt(
            UnityEngine.Mathf.Sqrt(
            UnityEngine.Random.value * UnityEngine.Mathf.Pow(nOfferPercentageMax - nOfferPercentageMin, 2))
            / nOfferPercentageDevidableBy);

        // The offset is floor(sqrt(r) * range / step), and the square root favours larger
        // discounts: for diamonds, r = 0.5 gives floor(28.28 / 10) = 2, so 30%, and only r = 1
        // reaches 50%.
        int nOfferPercentage = nOfferPercentageMin + nDiscountRandomOffset * nOfferPercentageDevidableBy;

        // Time
        DateTime timeValidUntil = DateTime.Now + 
            TimeSpan.FromMinutes(60f + UnityEngine.Random.value *
                120f);

        // Item
        EMarketplaceItem eMarketplaceItem = GetRandomMarketplaceItem(itemDataManager, eSide);

        // No offer is added when no item qualifies, but the cleanup above has already run.
        if (eMarketplaceItem == EMarketplaceItem.Unknown)
            return;

        ShopOffer shopOffer = new ShopOffer(nOfferPercentage, timeValidUntil, eMarketplaceItem, eCurrency);
        Add(shopOffer);
    }
    
    public void Cleanup()
    {
        // Compares against local DateTime.Now, the same clock GenerateNewRandomOffer uses to set
        // the expiry.
        m_shopOffersList.RemoveAll(shopOffer => shopOffer.TimeValidUntil < DateTime.Now);
    }
}
