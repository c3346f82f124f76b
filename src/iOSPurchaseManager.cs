/*
 * Persistent singleton that starts App Store requests. Gold, diamond and first-pay events from
 * SharedPanels, BattleGUI and CampaignMap each request data for a fixed list of product
 * identifiers and show the store UI. The product list that StoreKitManager reports back is cached,
 * and PurchaseProductAndCount proceeds only once that cache holds products. Results come back
 * through StoreKitManager events handled by the listener that credits currency.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
 
public class iOSPurchaseManager : MonoBehaviour {
    public static iOSPurchaseManager instance = null;
    
    /// <summary>
    /// The first instance is kept and survives scene loads; any later copy destroys its own
    /// GameObject.
    /// </summary>
    void Awake() {
        if (instance == null) {
            instance = this;
            GameObject.DontDestroyOnLoad(gameObject);
        } else {
            Destroy(gameObject);
        }
    }
    /// <summary>
    /// Stays null until the first product list arrives, and is replaced wholesale by each later
    /// list.
    /// </summary>
    private List<StoreKitProduct> _products;
         
    void OnEnable() {
        SharedPanels.OnOpenGoldStore += new EventHandler(OnPurchaseGoldCurrency);
        SharedPanels.OnOpenDiamondsStore += new EventHandler(OnPurchaseDiamondsCurrency);
		BattleGUI.OnOpenGoldStore += new EventHandler(OnPurchaseGoldCurrency);
        BattleGUI.OnOpenDiamondsStore += new EventHandler(OnPurchaseDiamondsCurrency);
			CampaignMap.OnFirstPayEventHandle += new EventHandler(OnFirstPayCurrency);
        // Caches whichever list arrives, whether it came from the gold, diamond or first-pay
        // request.
        StoreKitManager.productListReceivedEvent += (List<StoreKitProduct> allProducts) => {
            Debug.Log("received total products: " + allProducts.Count);
            _products = allProducts;
        };
    }
    void OnDisable()
    {
        // Removal works with a new delegate because delegates to the same method on the same
        // instance compare equal.
        SharedPanels.OnOpenGoldStore -= new EventHandler(OnPurchaseGoldCurrency);
        SharedPanels.OnOpenDiamondsStore -= new EventHandler(OnPurchaseDiamondsCurrency);
		BattleGUI.OnOpenGoldStore -= new EventHandler(OnPurchaseGoldCurrency);
        BattleGUI.OnOpenDiamondsStore -= new EventHandler(OnPurchaseDiamondsCurrency);
		CampaignMap.OnFirstPayEventHandle -= new EventHandler(OnFirstPayCurrency);
    }
    
	/// <summary>
	/// When the device cannot make payments, nothing is requested and no UI appears.
	/// </summary>
	protected void OnPurchaseGoldCurrency(object sender, System.EventArgs e) {
		bool canMakePayments = StoreKitBinding.canMakePayments();        
        if (canMakePayments) {
			string[] productIdentifiers = {"com.jalnetix.battletower.j1","com.jalnetix.battletower.j2","com.jalnetix.battletower.j3","com.jalnetix.battletower.j4",
			"com.jalnetix.battletower.j5","com.jalnetix.battletower.j6"};
            StoreKitBinding.requestProductData(productIdentifiers);
			StoreKitBinding.storeKitDisplayStoreUI(true);
		}
	}
	
	protected void OnPurchaseDiamondsCurrency(object sender, System.EventArgs e) {
		bool canMakePayments = StoreKitBinding.canMakePayments();        
        if (canMakePayments) {
			string[] productIdentifiers = {"com.jalnetix.battletower.d1","com.jalnetix.battletower.d2","com.jalnetix.battletower.d3","com.jalnetix.battletower.d4","com.jalnetix.battletower.d5","com.jalnetix.battletower.d6"};
            StoreKitBinding.requestProductData(productIdentifiers);
			StoreKitBinding.storeKitDisplayStoreUI(true);
		}
	}	
	
	/// <summary>
	/// Requests only the c1 bundle, which the listener credits with both currencies.
	/// </summary>
	protected void OnFirstPayCurrency(object sender, System.EventArgs e) {
		bool canMakePayments = StoreKitBinding.canMakePayments();        
        if (canMakePayments) {
			string[] productIdentifiers = {"com.jalnetix.battletower.c1"};
            StoreKitBinding.requestProductData(productIdentifiers);
			StoreKitBinding.storeKitDisplayStoreUI(true);
		}
	}		
         
    /// <summary>
    /// The identifier is not checked against the cached list; the call is skipped only when no
    /// products have been received yet.
    /// </summary>
    public void PurchaseProductAndCount(string productIdentifier,int count) {
        if (this._products != null && this._products.Count > 0) {            
            StoreKitBinding.purchaseProduct(productIdentifier,count);
			StoreKitBinding.storeKitDisplayStoreUI(true);
        } else {
        }
    }
         		  
    /// <summary>
    /// Outcomes arrive through the restore finished and failed events, which hide the store UI
    /// again.
    /// </summary>
    public void  RestoreCompletedTransactions() {
        bool  canMakePayments = StoreKitBinding.canMakePayments();
        if (canMakePayments) {
			StoreKitBinding.restoreCompletedTransactions();
			StoreKitBinding.storeKitDisplayStoreUI(true);
		}
    }
}
