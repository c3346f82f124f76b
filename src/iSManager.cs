/*
 * Keeps one persistent manager that links the scene's Game and SharedState, starts in-app
 * purchases, and credits gold or diamonds when a pay result arrives. Start keeps the first
 * instance across scene loads and destroys later ones. It initialises the purchase SDK only for
 * the I4 style, then wires SharedState into Game. Paying runs a coroutine that fetches a key from
 * the billing key server before handing off to iSPurchase. The result callback picks the reward
 * from m_eCurrency and m_money, so callers must set these before paying.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class iSManager : MonoBehaviour
{
    protected Game m_game;
    public SharedState m_sharedState;
    static Dictionary<string, int> lb;
    static Dictionary<string, int> lc;
    static Dictionary<string, int> ld;
    public static iSManager instance = null;
    /// <summary>
    /// asPayResultCallBack reads this currency and the price string below, and must find them set
    /// before a result arrives. With the default values it credits nothing.
    /// </summary>
    public ECurrency m_eCurrency = ECurrency.UnKnow;
    public string m_money = "0";

    public Game pGame{
        get { return m_game; }
        protected set { m_game = value; }
    }
    SharedState pSharedState
    {
        get { return m_sharedState; }
        set { m_sharedState = value; }
    }

    private void Start()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
        switch (Define.g_purchaseStyle)
        {
            case Define.PURCHASE_STYLE.I4_PURCHASE:
                iSPurchase.iSInit();
                break;
            default:
                break;
        }
        initGameAndSharedState();
    }

    void initGameAndSharedState()
    {
        // Fields already assigned in the inspector are kept; only missing ones are looked up in
        // the scene.
        if(m_game == null)
        {
            m_game = FindObjectOfType<Game>();
        }
        if(m_sharedState == null)
        {
            m_sharedState = FindObjectOfType<SharedState>();
        }
        // Game receives the SharedState only when both objects are found; otherwise nothing is
        // linked.
        if(m_game != null && m_sharedState != null)
        {
            m_game.SharedState = m_sharedState;
        }
    }

    public void iSManagerPay(int money, string title)
    {
        StartCoroutine(iSManagerPayWith(money, title));
    }

    System.Collections.IEnumerator iSManagerPayWith(int money, string title)
    {
        using (WWW www = new WWW("http://" + Global.Consts.Billing.KeyServerAddress + ":18880/randomkey.php"))
        {
            // Waits until the key download finishes before paying.
            yield return www;
            // The last character of the response is dropped before the text is passed as the key;
            // an empty response makes Remove throw.
            iSPurchase.iSPay(money, www.text.Remove(www.text.Length - 1), title, "0", 0);
        }
    }

    protected void asLoginCallBack(string result)
    {
        if (result.Equals("0"))
        {

        }
    }

    protected void asClosePageViewCallBack()
    {
        // Closing the page view quits the application.
        Application.Quit();
    }

    protected void asPayResultCallBack(string payIndex)
    {
        // payIndex is not used. The reward depends only on the currency and price chosen before
        // paying, e.g. Gold with "25" adds 160000 gold and Diamonds with "25" adds 200 diamonds;
        // unlisted prices add nothing.
        switch (m_eCurrency)
        {
            case ECurrency.Gold:
                switch (m_money)
                {
                    case "100":
                        m_game.SharedState.PlayerGold.Inc(800000);
                        break;
                    case "50":
                        m_game.SharedState.PlayerGold.Inc(400000);
                        break;
                    case "25":
                        m_game.SharedState.PlayerGold.Inc(160000);
                        break;
                    case "18":
                        m_game.SharedState.PlayerGold.Inc(80000);
                        break;
                    case "12":
                        m_game.SharedState.PlayerGold.Inc(40000);
                        break;
                    case "6":
                        m_game.SharedState.PlayerGold.Inc(16500);
                        break;
                    default:
                        break;
                }
                break;

            case ECurrency.Diamonds:
                switch (m_money)
                {
                    case "100":
                        m_game.SharedState.PlayerDiamonds.Inc(1200);
                        break;
                    case "50":
                        m_game.SharedState.PlayerDiamonds.Inc(500);
                        break;
                    case "25":
                        m_game.SharedState.PlayerDiamonds.Inc(200);
                        break;
                    case "18":
                        m_game.SharedState.PlayerDiamonds.Inc(100);
                        break;
                    case "12":
                        m_game.SharedState.PlayerDiamonds.Inc(50);
                        break;
                    case "6":
                        m_game.SharedState.PlayerDiamonds.Inc(20);
                        break;
                    default:
                        break;
                }
                break;
            // The first purchase pays out only for price "8", giving both 48 diamonds and 9999
            // gold.
            case ECurrency.FirstPay:
                switch (m_money)
                {
                    case "8":
                        m_game.SharedState.PlayerDiamonds.Inc(48);
                        m_game.SharedState.PlayerGold.Inc(9999);
                        // The flag is written only when the key already exists, so a missing key
                        // stays missing.
                        if (PlayerPrefs.HasKey("FirstPayBtn"))
                        {
                            PlayerPrefs.SetInt("FirstPayBtn", 1);
                        }
                        break;
                    default:
                        break;
                }
                break;
            default:
                break;
        }
    }
}
