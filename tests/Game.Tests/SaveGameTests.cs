using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The save game as the game keeps it: SharedStateManager writes the player's SharedState to
/// PlayerPrefs and reads it back into the SharedState of the next start.
/// </summary>
public class SaveGameTests
{
	private static readonly string ms_strDataFolder = CreateDataFolder("SaveGameTests");

	public SaveGameTests()
	{
		EngineHost.Reset();
		EngineHost.DataFolder = ms_strDataFolder;
		File.Delete(Path.Combine(ms_strDataFolder, "PlayerPrefs.txt"));
	}

	[Fact]
	public void WhatThePlayerChangedComesBackAtTheNextStart()
	{
		SharedState state;
		SharedStateManager manager = StartGame(out state);
		state.PlayerGold.Dec(1500);
		state.PlayerDiamonds.Inc(7);
		state.Side = ESide.Chaos;
		state.WonChaosMaps = 3;
		state.ChaosMissionLists[2].AllMissionsList[1].Completed = true;
		((UpgradableItemData)state.ItemManager.GetItemData(EMarketplaceItem.Warrior_Goblin)).GetStat(EStatType.WarriorsDamage).Level = 2;
		manager.SaveSharedState();

		EngineHost.Reset();
		SharedState loaded;
		StartGame(out loaded);

		Assert.Equal(3500, loaded.PlayerGold.Get());
		Assert.Equal(27, loaded.PlayerDiamonds.Get());
		Assert.Equal(ESide.Chaos, loaded.Side);
		Assert.Equal(3, loaded.WonChaosMaps);
		Assert.True(loaded.ChaosMissionLists[2].AllMissionsList[1].Completed);
		Assert.False(loaded.ChaosMissionLists[2].AllMissionsList[0].Completed);
		Assert.False(loaded.OrderMissionLists[2].AllMissionsList[1].Completed);
		UpgradableItemData goblin = (UpgradableItemData)loaded.ItemManager.GetItemData(EMarketplaceItem.Warrior_Goblin);
		Assert.Equal(2, goblin.GetStat(EStatType.WarriorsDamage).Level);
		Assert.Equal(0, goblin.GetStat(EStatType.WarriorHealth).Level);
	}

	[Fact]
	public void ASaveChangedOutsideTheGameIsIgnoredAndTheDefaultsStay()
	{
		SharedState state;
		SharedStateManager manager = StartGame(out state);
		state.PlayerGold.Set(1234);
		state.Side = ESide.Chaos;
		state.WonChaosMaps = 3;
		manager.SaveSharedState();

		// One character changed: the gold the save holds, 1234, made 9234.
		string strSave = PlayerPrefs.GetString("Save");
		string strGold = "PlayerGold]![" + Global.Helper.ConvertStringToHex("1234");
		Assert.Contains(strGold, strSave);
		PlayerPrefs.SetString("Save", strSave.Replace(strGold, "PlayerGold]![" + Global.Helper.ConvertStringToHex("9234")));
		PlayerPrefs.Save();

		EngineHost.Reset();
		SharedState loaded;
		StartGame(out loaded);

		// The checksum fails, so nothing of the save is read: every value is that of a new player.
		Assert.Equal(5000, loaded.PlayerGold.Get());
		Assert.Equal(20, loaded.PlayerDiamonds.Get());
		Assert.Equal(ESide.Order, loaded.Side);
		Assert.Equal(0, loaded.WonChaosMaps);
		Assert.Equal(2, loaded.WonOrderMaps);
		Assert.False(loaded.ChaosMissionLists[2].AllMissionsList[1].Completed);
	}

	/// <summary>
	/// What the first Game of a run does (Game.FindOrCreateSharedState): it takes the scene's
	/// NewSharedState and loads the save into it through a SharedStateManager of its own.
	/// </summary>
	internal static SharedStateManager StartGame(out SharedState state)
	{
		Game game = new GameObject("Game").AddComponent<Game>();
		// Game's own Start (the whole scene's set-up) stays out.
		game.enabled = false;
		game.SharedState = new GameObject("NewSharedState").AddComponent<SharedState>();
		// A new player starts on the side that the scene sets.
		game.SharedState.Side = ESide.Order;
		SharedStateManager manager = new SharedStateManager(game);
		manager.LoadSharedState();
		state = game.SharedState;
		return manager;
	}

	/// <summary>
	/// A new folder for PlayerPrefs: an install of its own (the Resources are read beside the tests).
	/// </summary>
	internal static string CreateDataFolder(string strName)
	{
		string strFolder = Path.Combine(Path.GetTempPath(), strName + "-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(strFolder);
		return strFolder;
	}
}
