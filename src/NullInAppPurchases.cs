using UnityEngine;

/// <summary>
/// An implemented of InAppPurchases that assumes there aren't any, and 
/// adds all of the levels to the list of the player's accessible levels.
/// </summary>
public class NullInAppPurchases : InAppPurchases
{
	private static NullInAppPurchases ms_instance;

	private NullInAppPurchases(Game game)
		: base(game)
	{
	}
	
	public static NullInAppPurchases GetInstance(Game game)
	{
		// One shared instance; later calls rebind it to the newest game instead of constructing
		// again.
		if (ms_instance == null)
			ms_instance = new NullInAppPurchases(game);
		else
			ms_instance.m_game = game;
		return ms_instance;
	}
	 
	/// <summary>
	/// Always false because we don't load anything. We skip straight to the
	/// prices never being available.
	/// </summary>
	/// <returns></returns>
	public override bool HaveAllPrices()
	{
		return false;
	}

	public override bool IsReadyForPurchase()
	{
		return false;
	}
	
	/// <summary>
	/// There is nothing to buy, so this does nothing.
	/// </summary>
	protected override void PurchaseProduct(string strProductID, string strPayload)
	{
	}
	
	#region Virtual Unity Stage methods + CollectItems
	protected override string[] GetAllProductIDs()
	{
		// Returns an empty array rather than null, so callers can loop over it without a check.
		return new string[0];
	}
	
	#endregion //  Virtual Unity Stage methods + CollectItems
}
