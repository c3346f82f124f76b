// Stand-in for Prime31's StoreKit plugin (the iOS App Store): there is no store here, so no payment can be
// made; a purchase or a restore fails, and only a test's own call may raise a successful transaction.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Imitates the StoreKit plugin with no store: canMakePayments gives false, and each product
/// request, purchase or restore raises its failure event at once with one fixed message instead of
/// reaching the App Store.
/// </summary>
public enum StoreKitTransactionState
{
	Purchasing,
	Purchased,
	Failed,
	Restored
}

public class StoreKitProduct
{
	public string productIdentifier;
}

public class StoreKitDownload
{
}

public class StoreKitTransaction
{
	public string productIdentifier;
	public StoreKitTransactionState transactionState;
}

public class StoreKitManager : MonoBehaviour
{
	public static event Action<List<StoreKitProduct>> productListReceivedEvent;
	public static event Action<string> productListRequestFailedEvent;
	public static event Action<StoreKitTransaction> productPurchaseAwaitingConfirmationEvent;
	public static event Action<StoreKitTransaction> purchaseSuccessfulEvent;
	public static event Action<string> purchaseCancelledEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<StoreKitTransaction> transactionUpdatedEvent;
	public static event Action<string> restoreTransactionsFailedEvent;
	public static event Action restoreTransactionsFinishedEvent;
	public static event Action<List<StoreKitDownload>> paymentQueueUpdatedDownloadsEvent;

	internal static void RaiseProductListRequestFailed(string error)
	{
		if (productListRequestFailedEvent != null)
			productListRequestFailedEvent(error);
	}

	internal static void RaisePurchaseFailed(string error)
	{
		if (purchaseFailedEvent != null)
			purchaseFailedEvent(error);
	}

	internal static void RaiseRestoreTransactionsFailed(string error)
	{
		if (restoreTransactionsFailedEvent != null)
			restoreTransactionsFailedEvent(error);
	}
}

public class StoreKitBinding
{
	const string NoStore = "No App Store here";

	public static bool canMakePayments()
	{
		return false;
	}

	public static void requestProductData(string[] productIdentifiers)
	{
		StoreKitManager.RaiseProductListRequestFailed(NoStore);
	}

	public static void purchaseProduct(string productIdentifier, int quantity)
	{
		StoreKitManager.RaisePurchaseFailed(NoStore);
	}

	public static void restoreCompletedTransactions()
	{
		StoreKitManager.RaiseRestoreTransactionsFailed(NoStore);
	}

	public static void storeKitDisplayStoreUI(bool show)
	{
	}
}
