using System;
using Xunit;

/// <summary>
/// The Upgrades shop on the campaign map, used as a player does: a tap on a stat row chooses the
/// stat, the gold button buys its next level. A new player gets there through the first start
/// (StartTests): the tutorial skipped, then the map's guide, which opens the shop, has the
/// Mercenary's first stat bought and ends with the shop open on the Cottage.
/// </summary>
public class ShopTests : IDisposable
{
	private static readonly string ms_strDataFolder = SaveGameTests.CreateDataFolder("ShopTests");

	public ShopTests()
	{
		StartTests.NewInstall(ms_strDataFolder);
	}

	// Nothing of the game runs on into the next test.
	public void Dispose()
	{
		StartTests.NewProcess();
	}

	[Fact]
	public void AnUpgradeBoughtWithGoldCostsItsPriceAndRaisesTheStatLevel()
	{
		Shop shop = OpenShopAsANewPlayer();
		SharedState state = StartTests.GetGame().SharedState;
		Assert.Equal(EMarketplaceItem.Building_Cottage, shop.SelectedItem);
		UpgradableItemData cottage = (UpgradableItemData)state.ItemManager.GetItemData(EMarketplaceItem.Building_Cottage);
		UpgradableItemData.Stat food = cottage.GetStat(EStatType.ProductionQuantity);
		int nGold = state.PlayerGold.Get();
		int nPrice = cottage.Upgrades.GetStatPriceGold(EStatType.ProductionQuantity, 0);
		FixedPoint fFood = state.ItemManager.GetBuildingProductionQuantity(ELevelObj.Cottage);

		StartTests.ChooseStat(1);
		Assert.Same(food, cottage.GetStat(shop.SelectedStatNum));
		StartTests.BuyWithGold();

		Assert.Equal(nGold - nPrice, state.PlayerGold.Get());
		Assert.Equal(1, food.Level);
		Assert.True(state.ItemManager.GetBuildingProductionQuantity(ELevelObj.Cottage) > fFood);
		Assert.Equal(0, cottage.GetStat(EStatType.ProductionSpeed).Level);
		Assert.True(shop.Visible);
	}

	[Fact]
	public void WithoutEnoughGoldNothingIsBought()
	{
		Shop shop = OpenShopAsANewPlayer();
		SharedState state = StartTests.GetGame().SharedState;
		UpgradableItemData cottage = (UpgradableItemData)state.ItemManager.GetItemData(EMarketplaceItem.Building_Cottage);

		// The gold goes on the Cottage's first levels, one stat after the other.
		for (int nRow = 0; nRow < 4; nRow++)
		{
			StartTests.ChooseStat(nRow);
			StartTests.BuyWithGold();
			Assert.Equal(1, cottage.GetStat(nRow).Level);
		}
		// A swipe to the right goes back to the guide's Mercenary, whose Speed costs more than is left.
		StartTests.Swipe(300, 220, 400, 220);
		StartTests.RunFrames(30);
		Assert.Equal(EMarketplaceItem.Warrior_Mercenary, shop.SelectedItem);
		UpgradableItemData mercenary = (UpgradableItemData)state.ItemManager.GetItemData(EMarketplaceItem.Warrior_Mercenary);
		UpgradableItemData.Stat speed = mercenary.GetStat(EStatType.WarriorSpeed);
		StartTests.ChooseStat(2);
		Assert.Same(speed, mercenary.GetStat(shop.SelectedStatNum));
		int nGold = state.PlayerGold.Get();
		Assert.True(mercenary.Upgrades.GetStatPriceGold(EStatType.WarriorSpeed, 0) > nGold);

		StartTests.BuyWithGold();

		Assert.Equal(nGold, state.PlayerGold.Get());
		Assert.Equal(0, speed.Level);
		// The shop makes way for the message that the gold is short.
		Assert.False(shop.Visible);
	}

	[Fact]
	public void AnOfferOnTheShownItemLowersThePriceThatItsUpgradeCosts()
	{
		StartTests.StartNewPlayer();
		SharedState state = StartTests.GetGame().SharedState;
		ShopOffer offer = new ShopOffer(50, DateTime.Now.AddHours(1), EMarketplaceItem.Building_Cottage, EShopOfferCurrency.Gold);
		state.ShopOffers.Add(offer);
		// The guide ends on the Cottage.
		StartTests.FollowUpgradeGuide();
		UpgradableItemData cottage = (UpgradableItemData)state.ItemManager.GetItemData(EMarketplaceItem.Building_Cottage);
		int nFullPrice = cottage.Upgrades.GetStatPriceGold(EStatType.ProductionQuantity, 0);
		int nPrice = offer.GetDiscountedGoldPrice(nFullPrice);
		Assert.True(nPrice < nFullPrice);
		int nGold = state.PlayerGold.Get();

		StartTests.ChooseStat(1);
		StartTests.BuyWithGold();

		Assert.Equal(nGold - nPrice, state.PlayerGold.Get());
		Assert.Equal(1, cottage.GetStat(EStatType.ProductionQuantity).Level);
	}

	/// <summary>
	/// A new player's first start up to the campaign map, where the guide opens the shop.
	/// </summary>
	private static Shop OpenShopAsANewPlayer()
	{
		StartTests.StartNewPlayer();
		StartTests.FollowUpgradeGuide();
		Shop shop = StartTests.GetShop();
		Assert.True(shop.Visible);
		return shop;
	}
}
