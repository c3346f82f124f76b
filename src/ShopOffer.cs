/*
 * Holds a time-limited percentage discount on one marketplace item, priced in gold or diamonds,
 * and applies it to prices. The gold-price method returns the price unchanged for diamond offers.
 * The diamond-price method returns it unchanged for gold offers.
 */
using System;

public class ShopOffer
{
    protected int               m_nPercentDiscount;
    protected DateTime          m_timeValidUntil;
    protected EMarketplaceItem  m_eOfferItem;
    protected EShopOfferCurrency         m_eCurrency;

    protected bool m_bShown = false;


    public ShopOffer(int nDiscount, DateTime validUntil, EMarketplaceItem eOfferItem, EShopOfferCurrency eCurrency)
    {
        m_nPercentDiscount = nDiscount;
        m_timeValidUntil = validUntil;
        m_eOfferItem = eOfferItem;
        m_eCurrency = eCurrency;
    }
  
    // properties
    public int PercentDiscount { get { return m_nPercentDiscount; } set { m_nPercentDiscount = value; } }
    public DateTime TimeValidUntil { get { return m_timeValidUntil; } set { m_timeValidUntil = value; } }
    public EMarketplaceItem MarketplaceItem { get { return m_eOfferItem; } set { m_eOfferItem = value; } }
    public EShopOfferCurrency ECurrency { get { return m_eCurrency; } set { m_eCurrency = value; } }
    public ECurrencyPic GetCurrencyPic() { return m_eCurrency == EShopOfferCurrency.Diamonds ? ECurrencyPic.GoldCoinDiscount : ECurrencyPic.DiamondDiscount; }
    public bool IsShown { get { return m_bShown; } set { m_bShown = value; } }

    // methods
    public int GetDiscountedGoldPrice(int nPrice)
    {
        if (m_eCurrency == EShopOfferCurrency.Diamonds)
        {
            return nPrice;
        }
        // Example: 20% off a price of 10 gives multiplier 0.8 and a price of 8. Math.Max keeps a
        // discount of 100% or more from going below a price of 1.
        FixedPoint fMultiplier = 1 - (m_nPercentDiscount / 100.0f);
        return Math.Max(MathFixed.RoundToInt(nPrice * fMultiplier), 1);
    }
    public int GetDiscountedDiamondsPrice(int nPrice)
    {
        if (m_eCurrency == EShopOfferCurrency.Gold)
        {
            return nPrice;
        }
        // Same formula as the gold price, so the two methods differ only in which currency they
        // skip.
        FixedPoint fMultiplier = 1 - (m_nPercentDiscount / 100.0f);
        return Math.Max(MathFixed.RoundToInt(nPrice * fMultiplier), 1);
    }
 
}
