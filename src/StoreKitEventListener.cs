/*
 * Listens for StoreKit purchase events while enabled and turns successful purchases into gold or
 * diamond credits. After each scene load it finds the scene's Game and attaches the scene's
 * SharedState to it. purchaseSuccessfulEvent maps the product identifier to an amount added to
 * that SharedState. Most of the other handlers only hide the store UI that the purchase manager
 * shows when a request starts.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class StoreKitEventListener:MonoBehaviour 
{
	/// <summary>
	/// Null until a scene containing a Game has loaded, and purchaseSuccessfulEvent dereferences
	/// it, so a Game must be found before any purchase completes.
	/// </summary>
	protected Game m_game;//游戏节点

	public Game pGame
	{
		get {
			return m_game;
		}
		protected set {
			m_game = value;
		}
	}

	/// <summary>
	/// OnDisable removes exactly these method groups, so disabling and re-enabling does not
	/// register the handlers twice.
	/// </summary>
	void OnEnable()
	{
		StoreKitManager.transactionUpdatedEvent += transactionUpdatedEvent;
		StoreKitManager.productPurchaseAwaitingConfirmationEvent += productPurchaseAwaitingConfirmationEvent;
		StoreKitManager.purchaseSuccessfulEvent += purchaseSuccessfulEvent;
		StoreKitManager.purchaseCancelledEvent += purchaseCancelledEvent;
		StoreKitManager.purchaseFailedEvent += purchaseFailedEvent;
		StoreKitManager.productListReceivedEvent += productListReceivedEvent;
		StoreKitManager.productListRequestFailedEvent += productListRequestFailedEvent;
		StoreKitManager.restoreTransactionsFailedEvent += restoreTransactionsFailedEvent;
		StoreKitManager.restoreTransactionsFinishedEvent += restoreTransactionsFinishedEvent;
		StoreKitManager.paymentQueueUpdatedDownloadsEvent += paymentQueueUpdatedDownloadsEvent;
	}	
	void OnDisable()
	{
		StoreKitManager.transactionUpdatedEvent -= transactionUpdatedEvent;
		StoreKitManager.productPurchaseAwaitingConfirmationEvent -= productPurchaseAwaitingConfirmationEvent;
		StoreKitManager.purchaseSuccessfulEvent -= purchaseSuccessfulEvent;
		StoreKitManager.purchaseCancelledEvent -= purchaseCancelledEvent;
		StoreKitManager.purchaseFailedEvent -= purchaseFailedEvent;
		StoreKitManager.productListReceivedEvent -= productListReceivedEvent;
		StoreKitManager.productListRequestFailedEvent -= productListRequestFailedEvent;
		StoreKitManager.restoreTransactionsFailedEvent -= restoreTransactionsFailedEvent;
		StoreKitManager.restoreTransactionsFinishedEvent -= restoreTransactionsFinishedEvent;
		StoreKitManager.paymentQueueUpdatedDownloadsEvent -= paymentQueueUpdatedDownloadsEvent;
	}

	void OnLevelWasLoaded()
	{
		//初始化进入场景游戏节点
		m_game = GameObject.FindObjectOfType(typeof(Game)) as Game;
		// Unity's object test is false when no Game was found, which leaves SharedState
		// unassigned.
		if(m_game)
		{
			m_game.SharedState = GameObject.FindObjectOfType(typeof(SharedState)) as SharedState;		
			
			try {
				
			}catch(Exception){
			}		
		}
	}

	void transactionUpdatedEvent( StoreKitTransaction transaction )
	{		
		if (transaction == null) {
			return;
		}
		
		switch (transaction.transactionState) {
		case StoreKitTransactionState.Failed:						
			break;			
		case StoreKitTransactionState.Purchased:
			break;
		case StoreKitTransactionState.Purchasing:							
			break;
		case StoreKitTransactionState.Restored:			
			break;
		}
	}	
	/// <summary>
	/// Each product is logged before the store UI is hidden once the list has arrived.
	/// </summary>
	void productListReceivedEvent( List<StoreKitProduct> productList )
	{	
		foreach( StoreKitProduct product in productList )
		{
			Debug.Log( product.ToString() + "\n" );
		}
		StoreKitBinding.storeKitDisplayStoreUI(false);
	}
	void productListRequestFailedEvent( string error )
	{
		StoreKitBinding.storeKitDisplayStoreUI(false);
	}
	void purchaseFailedEvent( string error )
	{
		StoreKitBinding.storeKitDisplayStoreUI(false);
	}
	void purchaseCancelledEvent( string error )
	{
		StoreKitBinding.storeKitDisplayStoreUI(false);
	}	
	
	void productPurchaseAwaitingConfirmationEvent( StoreKitTransaction transaction )
	{
	}	
	
	void purchaseSuccessfulEvent( StoreKitTransaction transaction )
	{
		StoreKitBinding.storeKitDisplayStoreUI(false);
	    // Identifiers starting j add gold and those starting d add diamonds; for example
	    // com.jalnetix.battletower.j3 adds 80000 gold. An identifier matching no case credits
	    // nothing, but the store UI is still hidden above.
	    switch (transaction.productIdentifier)
		{
		case "com.jalnetix.battletower.j6":
			m_game.SharedState.PlayerGold.Inc (800000);
			break;
		
		case "com.jalnetix.battletower.j5":
			m_game.SharedState.PlayerGold.Inc (400000);
			break;
		
		case "com.jalnetix.battletower.j4":
			m_game.SharedState.PlayerGold.Inc (160000);
			break;
		
		case "com.jalnetix.battletower.j3":
			m_game.SharedState.PlayerGold.Inc (80000);
			break;
			
		case "com.jalnetix.battletower.j2":
			m_game.SharedState.PlayerGold.Inc (40000);
			break;
		
		case "com.jalnetix.battletower.j1":
			m_game.SharedState.PlayerGold.Inc (16500);
			break;
		case "com.jalnetix.battletower.d6":
			m_game.SharedState.PlayerDiamonds.Inc (1200);
			break;		
		case "com.jalnetix.battletower.d5":
			m_game.SharedState.PlayerDiamonds.Inc (500);
			break;
		
		case "com.jalnetix.battletower.d4":
			m_game.SharedState.PlayerDiamonds.Inc (200);
			break;
		
		case "com.jalnetix.battletower.d3":
			m_game.SharedState.PlayerDiamonds.Inc (100);
			break;
			
		case "com.jalnetix.battletower.d2":
			m_game.SharedState.PlayerDiamonds.Inc (50);
			break;
		
		case "com.jalnetix.battletower.d1":
			m_game.SharedState.PlayerDiamonds.Inc (20);
			break;
		// The c1 bundle, the only item the first-pay request asks for, credits both 48 diamonds
		// and 9999 gold.
		case "com.jalnetix.battletower.c1":
			m_game.SharedState.PlayerDiamonds.Inc (48);	
			m_game.SharedState.PlayerGold.Inc(9999);
			
			// FirstPayBtn is set to 1 only when PlayerPrefs already has that key; when the key is
			// absent, nothing is written.
			if (PlayerPrefs.HasKey("FirstPayBtn"))
			{
					PlayerPrefs.SetInt("FirstPayBtn",1);
			}			
			break;
		}
	}
	void restoreTransactionsFailedEvent( string error )
	{		
		StoreKitBinding.storeKitDisplayStoreUI(false);
	}	
	void restoreTransactionsFinishedEvent()
	{
		StoreKitBinding.storeKitDisplayStoreUI(false);
	}
	/// <summary>
	/// Each pending download is logged and nothing else is done with it.
	/// </summary>
	void paymentQueueUpdatedDownloadsEvent( List<StoreKitDownload>downloads)
	{
		foreach (StoreKitDownload dl in downloads) {
			Debug.Log(dl);
		}
	}
}
