/// <summary>
/// Readonly record handed to IOpenGraph.PostUpgradedItems; the constructor copies the stat's type
/// and level out of the Stat object and keeps the item data reference as given.
/// </summary>
public class OpenGraphItemUpgrade
{
	// ASSOCIATIONS &
	// ATTRIBUTES
	public readonly EMarketplaceItem Item;
	public readonly EStatType StatType;
	public readonly int UpgradeLvl;
	public readonly int MoneyPaid;
	public readonly bool PaidGold;
	public readonly UpgradableItemData ItemData;

	// METHODS
	
	public OpenGraphItemUpgrade(EMarketplaceItem eItem, UpgradableItemData.Stat stat, int moneyPaid, bool bPaidGold, UpgradableItemData itemData)
	{
		Item = eItem;
		StatType = stat.Type;
		UpgradeLvl = stat.Level;
		MoneyPaid = moneyPaid;
		PaidGold = bPaidGold;
		ItemData = itemData;
	}

}
