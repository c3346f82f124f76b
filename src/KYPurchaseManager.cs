/*
 * Connects the game to the KYPurchase payment calls and credits currency after a payment. One
 * instance survives scene loads, and Start initializes the payment layer. A payment request first
 * fetches a key from the configured billing key server using the device identifier, then passes
 * the amount, identifier, key and info to KYPurchase. PurchaseSucceed parses the reported deal
 * string and adds gold, diamonds or a first-pay bundle, depending on the currency selected in the
 * shared state.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class KYPurchaseManager : MonoBehaviour 
{
	public static KYPurchaseManager instance = null;

	private Game m_game;

	public Game pGame {
		get {
			return m_game;
		}
		
		set {
			m_game = value;
		}
	}

	private SharedState m_sharedState;
	
	public SharedState pSharedState {
		get {
			return m_sharedState;
		}
		
		set {
			m_sharedState = value;
		}
	}
	
	protected string uid;

	void Awake()
	{
		// The first instance becomes the global one and is kept across scene loads; later copies
		// destroy their own game object.
		if (instance == null) 
		{
			instance = this;
			
			DontDestroyOnLoad(gameObject);
		} 
		else 
		{
			Destroy (gameObject);
		}

		this.initGameAndSharedState ();
	}

	/// <summary>
	/// Finds Game and SharedState in the scene when they are not already set. The found state is
	/// linked into the game only when it had to be searched for and both were found.
	/// </summary>
	private void initGameAndSharedState()
	{
		if(m_game == null)
		{
			m_game = FindObjectOfType<Game> ();
		}

		if (m_sharedState == null)
		{
			m_sharedState = FindObjectOfType<SharedState> ();

			if(m_game != null && m_sharedState != null)
			{
				m_game.SharedState = m_sharedState;
			}
		}
	}

	// Use this for initialization
	void Start () {

		this.InitKYSDK ();
		this.SingleGameIn ();
	}

	public void InitKYSDK()
	{
		KYPurchase.InitKYSDK ();
	}

	public void SingleGameIn()
	{
		KYPurchase.SingleGameIn ();
	}

	public void PayKYSDKInfo(string money, string info)
	{		
		StartCoroutine(Randomkey(money, info));
	}
	/// <summary>
	/// Pays the KYSD k info.
	/// </summary>
	/// <param name="money">Money.</param>
	/// <param name="uid">Uid.</param>
	/// <param name="dealseq">Dealseq.</param>
	/// <param name="info">Info.</param>
	public void PayKYSDKInfo(string money, string uid, string dealseq, string info)
	{
		StartCoroutine(Randomkey(money, info));
	}

	/// <summary>
	/// A coroutine, so the key request completes across frames before the payment call is made.
	/// </summary>
	IEnumerator Randomkey(string money, string info)
	{
		this.uid = SystemInfo.deviceUniqueIdentifier;
		var url = "http://" + Global.Consts.Billing.KeyServerAddress + "/alipay/randomkey.php";

		WWW www = new WWW(string.Format("{0}?uid={1}", url, this.uid));
		
		yield return www;

		if (www.text != null)
		{
			// The identifier loses its dashes, and spaces and line breaks in the returned key
			// become 'o', before both go to the payment call.
			KYPurchase.PayKYSDKInfo(money, this.uid.Replace("-", string.Empty), www.text.Replace(' ', 'o').Replace('\n', 'o'), info);
		}

	}

	public void CheckResult(string dealseq, string game, string md5Key)
	{
		KYPurchase.CheckResult(dealseq, game, md5Key);
	}

	public void PurchaseSucceed(string dealSeq)
	{
		// Fields are separated by '*'. The second field is the amount as a two-decimal string, and
		// the third must be "0" for anything to be credited. For example, "x*18.00*0" adds 80000
		// gold in gold mode, 100 diamonds in diamond mode, and 150 diamonds plus 16000 gold in
		// first-pay mode. Amounts not listed credit nothing.
		string[] info = dealSeq.Split (new char[] {'*'});

		if(info[1] != null && info[1] != string.Empty && info[2] != null && info[2] == "0")
		{
			if(m_game.SharedState.m_eCurrency == ECurrency.Gold)
			{
				switch(info[1])
				{
					case "100.00": // 80万金币
						m_game.SharedState.PlayerGold.Inc(800000);
						break;

					case "50.00": // 40万
						m_game.SharedState.PlayerGold.Inc(400000);
						break;

					case "25.00": // 16万
						m_game.SharedState.PlayerGold.Inc(160000);
						break;

					case "18.00": // 8万
						m_game.SharedState.PlayerGold.Inc(80000);
						break;

					case "12.00": // 4万
						m_game.SharedState.PlayerGold.Inc(40000);
						break;
					
					case "6.00": // 1.65万
						m_game.SharedState.PlayerGold.Inc(16500);
						break;

					default:
						break;
				}
			}
			else if(m_game.SharedState.m_eCurrency == ECurrency.Diamonds)
			{
				switch(info[1])
				{
					case "100.00": // 1200钻石
						m_game.SharedState.PlayerDiamonds.Inc(1200);
						break;
					
					case "50.00": // 500钻石
						m_game.SharedState.PlayerDiamonds.Inc(500);
						break;
					
					case "25.00": // 200钻石
						m_game.SharedState.PlayerDiamonds.Inc(200);
						break;
					
					case "18.00": // 100钻石
						m_game.SharedState.PlayerDiamonds.Inc(100);
						break;
					
					case "12.00": // 50钻石
						m_game.SharedState.PlayerDiamonds.Inc(50);
						break;
					
					case "6.00": // 20钻石
						m_game.SharedState.PlayerDiamonds.Inc(20);
						break;
					
					default:
						break;
				}
			}
			else if(m_game.SharedState.m_eCurrency == ECurrency.FirstPay)
			{
				if(info[1] == "18.00")
				{
					m_game.SharedState.PlayerDiamonds.Inc(150);
					m_game.SharedState.PlayerGold.Inc(16000);
				}
			}
		}
	}
}
