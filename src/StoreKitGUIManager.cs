/*
 * Subscribes on Start to the StoreKit product-list event, logging the product count and storing
 * the received list in _products.
 */
using System.Collections.Generic;
using UnityEngine;
using Prime31;


public class StoreKitGUIManager : MonoBehaviourGUI
{
	void Start()
	{
		StoreKitManager.productListReceivedEvent += allProducts =>
		{
			Debug.Log("received total products: " + allProducts.Count);
			_products = allProducts;
		};
	}


	List<StoreKitProduct> _products;
}
