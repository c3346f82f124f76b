/*
 * Keeps one persistent controller that links the scene's Game to its SharedState and turns billing
 * callbacks into in-game currency. Start claims the static instance or destroys a duplicate
 * object, then finds Game and SharedState and hands the state to the game. OnBillingResult splits
 * a '|'-separated result and, when the flag is "1", passes the item index to PurchaseSuccess,
 * which adds gold or diamonds through m_game.SharedState.
 */
using System;
using UnityEngine;

public class AutoControl: MonoBehaviour
{
	
    /// <summary>
    /// May be set in the Inspector; initGameAndSharedState searches the scene only while it is
    /// null.
    /// </summary>
    public SharedState m_sharedState;
    protected Game m_game;
    public Game pGame { get { return m_game; } protected set { m_game = value; } }
    private SharedState pSharedState { get { return m_sharedState; } set { m_sharedState = value; } }
    /// <summary>
    /// Set by the first AutoControl whose Start runs; later copies destroy their own GameObject.
    /// </summary>
    public static AutoControl instance = null;
	// Use this for initialization
	void Start ()
    {
        if (instance == null)
        {   instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
            Destroy(gameObject);
        initGameAndSharedState();
        


	}

    private void initGameAndSharedState()
    {
        if (m_game == null)
        {
            m_game = FindObjectOfType<Game>();
        }
        if (m_sharedState == null)
        {
            m_sharedState = FindObjectOfType<SharedState>();
        }
        // Links only when both were found; otherwise Game's SharedState is not assigned here.
        if (m_game != null && m_sharedState != null)
        {
            m_game.SharedState = m_sharedState;
        }
    }

	
    public ECurrency m_eCurrency = ECurrency.UnKnow;
    public string m_money = "0";

    void OnBillingResult(string result)
    {

        Debug.Log("BillingResult=" + result);
        // Expected form is index|flag, e.g. "003|1" grants 16500 gold; input without '|' makes
        // s[1] throw.
        string[] s = result.Split('|');
        if (s[1] == "1")
        {

            Debug.LogError("计费点索引： " + s[0]);
            PurchaseSuccess(s[0]);
        }
        else
        {

            
            
        }



    }

    public void ExitForDianXin(string strMessage)
    {
      // Looks up the GameObject named "Game" and asks it to run EndGameFromEclipse with the
      // argument "s".
      GameObject.Find("Game").SendMessage("EndGameFromEclipse", "s");
    }

    /// <summary>
    /// Unknown indexes grant nothing; "001" also adds 18 diamonds and sets FirstPayBtn once. Needs
    /// m_game to have been found in Start.
    /// </summary>
    public void PurchaseSuccess(string index)
    {
        switch (index)
        {
            case "001":
                // 购买成功得到相应内容
                m_game.SharedState.PlayerGold.Inc(9999);
                m_game.SharedState.PlayerDiamonds.Inc(18);
                if (!PlayerPrefs.HasKey("FirstPayBtn"))
                {
                    PlayerPrefs.SetInt("FirstPayBtn", 1);
                }
                break;

            case "002":
                // 购买成功得到相应内容

                m_game.SharedState.PlayerGold.Inc(5500);
                break;

            case "003":
                // 购买成功得到相应内容
                
                m_game.SharedState.PlayerGold.Inc(16500);
                break;

            case "004":
                // 购买成功得到相应内容

                m_game.SharedState.PlayerGold.Inc(40000);
                break;

            case "005":
                // 购买成功得到相应内容
                
                m_game.SharedState.PlayerGold.Inc(80000);
                break;

            case "006":
                // 购买成功得到相应内容

                m_game.SharedState.PlayerDiamonds.Inc(6);
                break;
                
            case "007":
                // 购买成功得到相应内容
                
                m_game.SharedState.PlayerDiamonds.Inc(20);
                break;
                
            case "008":
                // 购买成功得到相应内容
                
                m_game.SharedState.PlayerDiamonds.Inc(50);
                break;
                
            case "009":
                // 购买成功得到相应内容
                
                m_game.SharedState.PlayerDiamonds.Inc(100);
                break;
            default:
                break;

        }

    }

}
