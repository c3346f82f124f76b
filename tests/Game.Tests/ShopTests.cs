using UnityEngine;
using Xunit;

/// <summary>
/// An upgrade bought with gold in the shop. The gold button runs Shop.BuyWithGoldAction, which
/// needs the whole campaign map scene (a started Game with its sound player and server link, the
/// stage, fonts and art of the panel), so these tests take the steps of its upgrade branch with
/// the objects that it uses: the player's SharedState as loaded at the start, its ItemDataManager
/// and the item's ItemUpgrade price table.
/// </summary>
public class ShopTests
{
	private static readonly string ms_strDataFolder = SaveGameTests.CreateDataFolder("ShopTests");

	public ShopTests()
	{
		EngineHost.Reset();
		EngineHost.DataFolder = ms_strDataFolder;
	}

	[Fact]
	public void AnUpgradeCostsThePriceOfItsLevelAndStrengthensTheItemInBattle()
	{
		SharedState state = LoadNewOrderPlayer();
		UpgradableItemData mercenary = (UpgradableItemData)state.ItemManager.GetItemData(EMarketplaceItem.Warrior_Mercenary);
		UpgradableItemData.Stat health = mercenary.GetStat(EStatType.WarriorHealth);
		int nGold = state.PlayerGold.Get();
		FixedPoint fHealth = state.ItemManager.GetWarriorHealth(EWarrior.Mercenary, 0);
		int nFirstPrice = mercenary.Upgrades.GetStatPriceGold(EStatType.WarriorHealth, 0);

		Assert.True(BuyWithGold(state, mercenary, health));
		Assert.Equal(nGold - nFirstPrice, state.PlayerGold.Get());
		Assert.Equal(1, health.Level);
		Assert.Equal(1, mercenary.GetTotalUpgradesCount());
		Assert.True(state.ItemManager.GetWarriorHealth(EWarrior.Mercenary, 0) > fHealth);

		// The next level is priced from the next entry of the table, and costs more.
		int nSecondPrice = mercenary.Upgrades.GetStatPriceGold(EStatType.WarriorHealth, 1);
		Assert.True(nSecondPrice > nFirstPrice);
		Assert.True(BuyWithGold(state, mercenary, health));
		Assert.Equal(nGold - nFirstPrice - nSecondPrice, state.PlayerGold.Get());
		Assert.Equal(2, health.Level);
	}

	[Fact]
	public void WithoutEnoughGoldNothingIsBought()
	{
		SharedState state = LoadNewOrderPlayer();
		UpgradableItemData mercenary = (UpgradableItemData)state.ItemManager.GetItemData(EMarketplaceItem.Warrior_Mercenary);
		UpgradableItemData.Stat damage = mercenary.GetStat(EStatType.WarriorsDamage);
		int nPrice = mercenary.Upgrades.GetStatPriceGold(EStatType.WarriorsDamage, 0);
		state.PlayerGold.Set(nPrice - 1);
		FixedPoint fDamage = state.ItemManager.GetWarriorDamageMax(EWarrior.Mercenary);

		Assert.False(BuyWithGold(state, mercenary, damage));
		Assert.Equal(nPrice - 1, state.PlayerGold.Get());
		Assert.Equal(0, damage.Level);
		Assert.Equal(0, mercenary.GetTotalUpgradesCount());
		Assert.Equal(fDamage, state.ItemManager.GetWarriorDamageMax(EWarrior.Mercenary));
	}

	/// <summary>
	/// A new player on the campaign map of Order: the state loaded at the start, and the side whose
	/// items count as the player's (CampaignMap sets it when it opens).
	/// </summary>
	private static SharedState LoadNewOrderPlayer()
	{
		SharedState state;
		SaveGameTests.StartGame(out state);
		ItemDataManager.ms_ePlayersSide = state.Side;
		Assert.Equal(ESide.Order, state.Side);
		return state;
	}

	/// <summary>
	/// The upgrade branch of Shop.BuyWithGoldAction for an unlocked item: the price of the stat's
	/// current level, bought only if the gold covers it, then the level raised and the gold paid
	/// (Shop.PayGold).
	/// </summary>
	private static bool BuyWithGold(SharedState state, UpgradableItemData item, UpgradableItemData.Stat stat)
	{
		int nItemPrice = item.Upgrades.GetStatPriceGold(stat.Type, stat.Level);
		if (state.PlayerGold.Get() >= nItemPrice)
		{
			stat.Level++;
			state.PlayerGold.Dec(nItemPrice);
			return true;
		}
		return false;
	}
}
