/*
 * Base for a store integration that turns a currency pack choice or a one-time diamond offer into
 * a product ID from the subclass's ID table. It packs player level, cost and currency counts into
 * a hex-encoded payload and hands both to the subclass's PurchaseProduct. Prices are read from a
 * dictionary keyed by the same product IDs. Subclasses report readiness, set the last error
 * message, and call OnPurchaseDone or RaisePurchaseFailed to notify listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class InAppPurchases
{
    protected Game m_game;

    /// <summary>
    /// Written only by QuickCheckForInternet.
    /// </summary>
    protected bool m_bInternetIsAvailable = false;

    // Events
    public event EventHandler PurchaseDone;
    public event EventHandler PurchaseFailed;

    // Public members 
    public abstract bool HaveAllPrices();
    public abstract bool IsReadyForPurchase();

    // Private and protected members
    protected string m_strLastErrorMsg = string.Empty;
    protected Dictionary<string, string> m_itemPricesDict = new Dictionary<string, string>();

	protected InAppPurchases(Game game)
    {
        m_game = game;
    }

	private static readonly ILogger Logger = Loggers.Debug;

    /// <summary>
    /// The shared-state flag is set before PurchaseDone is raised, so handlers already see that the
    /// player has bought something.
    /// </summary>
    protected void OnPurchaseDone()
    {
        if (!m_game.SharedState.PurchasedAnything)
        {
            m_game.SharedState.PurchasedAnything = true;
        }

        this.RaisePurchaseDone();
    }

    private void RaisePurchaseDone()
    {
        EventHandler handler = this.PurchaseDone;

        handler.SafeRaise(this);
    }

    protected void RaisePurchaseFailed()
    {
        EventHandler handler = this.PurchaseFailed;

        handler.SafeRaise(this);
    }

    /// <summary>
    /// An out-of-range pack index resolves to an empty product ID, which the private Purchase then
    /// skips without buying or reporting anything.
    /// </summary>
    public void Purchase(ECurrency eCurrency, bool bTrippleOffer, int nButton, FixedPoint fCostUSD, int nCurrencyCountNoBonus, int nCurrencyCountTotal)
    {
        string strProductID = GetProductID(eCurrency, bTrippleOffer, nButton);
        Purchase(strProductID, eCurrency, fCostUSD, nCurrencyCountNoBonus, nCurrencyCountTotal);
    }
    /// <summary>
    /// The same count is passed as both total and no-bonus, so the bonus field in the payload is
    /// always zero for this offer.
    /// </summary>
    public void PurchaseOneTimeOfferDiamonds(EABTestingGroup eABTestingGroup, FixedPoint fCostUSD, int nCurrencyCountTotalAndNoBonus)
    {
        string strProductID = GetOneTimeOfferDiamondsProductID(eABTestingGroup);
        Purchase(strProductID, ECurrency.Diamonds, fCostUSD, nCurrencyCountTotalAndNoBonus, nCurrencyCountTotalAndNoBonus);
    }
    private void Purchase(string strProductID, ECurrency eCurrency, FixedPoint fCostUSD, int nCurrencyCountNoBonus, int nCurrencyCountTotal)
    {
        // When not ready, nothing is bought; the stored error message is logged and also shown to
        // the player as a toast.
        if (IsReadyForPurchase())
        {
            Logger.Log("Try to purchase: " + strProductID);

            if (strProductID.Length > 0)
            {
				// Player level is the total number of won maps of both kinds, the same value
				// SplashScreen sends at game start.
				int playerLevel = m_game.SharedState.WonOrderMaps + m_game.SharedState.WonChaosMaps;
				int anotherCurrency = nCurrencyCountTotal - nCurrencyCountNoBonus;
				string currency = eCurrency == ECurrency.Gold ? "Gold" : "Diamonds";
				// Fields are joined with "]![" before hex conversion; for example level 7, total
				// 120 and no-bonus 100 give "7]![<cost>]![120]![20]![Gold". Any currency other
				// than Gold is written as Diamonds.
				string paymentExtraInfo = playerLevel + "]![" + fCostUSD + "]![" + nCurrencyCountTotal + "]![" + anotherCurrency + "]![" + currency;
				string strHexValue = Global.Helper.ConvertStringToHex(paymentExtraInfo);
                PurchaseProduct(strProductID, strHexValue);
            }
        }
        else
        {
            Logger.LogError( GetLastErrorMsg() );
            Wrappers.CallFn_onShowToast( GetLastErrorMsg() );
        }
    }
    protected abstract void PurchaseProduct(string strProductID, string strPayload);

    private string GetProductID(ECurrency eCurrency, bool bTrippleOffer, int nButton)
    {
        string[] astrAllProductIDs = GetAllProductIDs();

        // The ID table holds blocks of six: single gold at 0, single diamonds at 6, triple gold at
        // 12, triple diamonds at 18, plus the button index. For example, triple diamonds with
        // button 2 gives 12 + 6 + 2 = 20.
        int nIdx = bTrippleOffer ? 12 : 0;
        if (eCurrency == ECurrency.Diamonds)
        {
            nIdx += 6;
        }
        nIdx += nButton;

        if (nIdx >= astrAllProductIDs.Length)
            return string.Empty;

        return astrAllProductIDs[nIdx];
    }

    private string GetOneTimeOfferDiamondsProductID(EABTestingGroup eABTestingGroup)
    {
        string[] astrAllProductIDs = GetAllProductIDs();

        // One-time offers use fixed slots after the 24 pack entries: 24 for Variation_0 and 25 for
        // any other group.
        int nIdx = eABTestingGroup == EABTestingGroup.Variation_0 ? 24 : 25;
        return astrAllProductIDs[nIdx];
    }
    protected abstract string[] GetAllProductIDs();

    #region Price

    /// <summary>
    /// Returns an empty string when no price is stored for the ID, which includes the empty ID of
    /// an out-of-range pack.
    /// </summary>
    public string GetPrice(ECurrency eCurrency, bool bTrippleOffer, int nButton)
    {
        string strProductID = GetProductID(eCurrency, bTrippleOffer, nButton);

        return m_itemPricesDict.GetValueOrDefault(strProductID, string.Empty);
    }

    public string GetOneTimeOfferPrice(EABTestingGroup eABTestingGroup)
    {
        string strProductID = GetOneTimeOfferDiamondsProductID(eABTestingGroup);
        Logger.Log("GetOneTimeOfferPrice() ==> eABTestingGroup: " + eABTestingGroup + ", strProductID: " + strProductID);
        return m_itemPricesDict.GetValueOrDefault(strProductID, string.Empty);
    }

    #endregion Price

    /// <summary>
    /// Only asks for the reachability reported by Wrappers; no connection is attempted.
    /// </summary>
    protected void QuickCheckForInternet()
    {
        m_bInternetIsAvailable = (Wrappers.GetReachability() != NetworkReachability.NotReachable);
        if (!m_bInternetIsAvailable)
        {
            m_strLastErrorMsg = m_game.SharedState.Texts.GetText("ErrorNoInternet");
        }
    }

    public string GetLastErrorMsg()
    {
        return m_strLastErrorMsg;
    }
}
