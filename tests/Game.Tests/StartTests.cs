using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs as a player reaches them: the scenes built by the start program (host/), frames run
/// by the engine stand-in and taps at pixels of the 800x480 screen, as host/Program.cs feeds them.
/// </summary>
public class StartTests : IDisposable
{
	private static readonly string ms_strDataFolder = SaveGameTests.CreateDataFolder("StartTests");

	// The scenes loaded since the start, and the stages that their Games ran, in order.
	private static readonly List<string> ms_listScenes = new List<string>();
	private static readonly List<string> ms_listStages = new List<string>();
	private static Stage ms_lastStage;

	// The statics that keep the state of a run, and their values before any test ran (NoteFirstValues).
	private static Dictionary<FieldInfo, object> ms_dictFirstValues;

	// The Upgrades shop on the screen, from the top left: the rows of the item's four stats and the gold button.
	private const float ShopStatRowX = 400;
	private static readonly float[] ms_afShopStatRowY = { 186, 239, 292, 344 };
	private const float ShopGoldButtonX = 677;
	private const float ShopGoldButtonY = 405;

	public StartTests()
	{
		NewInstall(ms_strDataFolder);
	}

	// Nothing of the game runs on into the next test.
	public void Dispose()
	{
		NewProcess();
	}

	[Fact]
	public void AFirstStartShowsTheTutorialAndSkippingItOpensTheCampaignMap()
	{
		StartGame();

		Assert.True(RunUntil(() => GetStage() is Battle, 600));
		Assert.Equal(new[] { "Logo", "Intro", "TutorialOrderMap" }, ms_listScenes);
		// The Intro's video, OS logo and splash, then the tutorial scene's own splash before the battle.
		Assert.Equal(new[] { "IntroVideo", "OSLogo", "SplashScreen", "SplashScreen", "TutorialOrder" }, ms_listStages);
		Assert.Equal("TutorialOrderMap", Application.loadedLevelName);
		Battle tutorial = (Battle)GetStage();
		Assert.Equal("TutorialOrder", tutorial.name);
		Assert.NotNull(tutorial.Tutorial);
		Assert.False(GetGame().SharedState.CompletedTutorial);

		SkipTutorial();

		Assert.Equal("CampaignMapOrder", Application.loadedLevelName);
		Assert.Equal("CampaignMapOrder", GetStage().name);
		Assert.True(GetGame().SharedState.CompletedTutorial);
		Assert.Equal(ESide.Order, GetGame().SharedState.Side);
	}

	[Fact]
	public void ALaterStartOpensTheCampaignMapOfTheSavedSide()
	{
		StartNewPlayer();
		FollowUpgradeGuide();
		CloseShop();
		SwitchSide();
		Assert.Equal("CampaignMapChaos", Application.loadedLevelName);
		EngineHost.Quit();

		NewProcess();
		StartGame();

		WaitForCampaignMap();
		Assert.Equal(new[] { "Logo", "Intro", "CampaignMapChaos" }, ms_listScenes);
		Assert.Equal(new[] { "IntroVideo", "OSLogo", "SplashScreen", "SplashScreen", "CampaignMapChaos" }, ms_listStages);
		Assert.Equal("CampaignMapChaos", GetStage().name);
		Assert.Equal(ESide.Chaos, GetGame().SharedState.Side);
		Assert.True(GetGame().SharedState.CompletedTutorial);
	}

	[Fact]
	public void ACampaignBattleRunsToItsEndScreen()
	{
		StartNewPlayer();
		FollowUpgradeGuide();
		CloseShop();
		SwitchSide();

		Battle battle = StartFirstBattle();
		Assert.Equal("StoryChaosMap0", Application.loadedLevelName);
		Assert.Equal("GameplayChaos", battle.name);

		// The back key: Play on the loading screen, once its button has come in.
		RunFrames(100);
		PressKey(KeyCode.Escape);
		Assert.True(RunUntil(() => battle.GameState == EGameState.Playing, 100));

		// Nobody gives orders on the player's side: the battle ends when a main building falls.
		// What the game logs meanwhile is kept, to see that nothing failed.
		string strLog = Logged(() => Assert.True(RunUntil(() => GetStage() is EndGame, 6000)));
		Assert.DoesNotContain("Exception:", strLog);
		Assert.Equal("EndGameChaos", Application.loadedLevelName);
		ELastGame eResult = GetGame().SharedState.LastGame;
		Assert.Equal("EndGameChaos" + eResult, GetStage().name);
	}

	[Fact]
	public void AFirstStartPlaysTheTutorialBattleToItsEnd()
	{
		StartGame();
		// The fights go the same way at each run: the Game seeds the engine's random numbers from
		// the clock, and an object added to the tutorial's scene seeds them again after it.
		Assert.True(RunUntil(() => Application.loadedLevelName == "TutorialOrderMap", 600));
		new GameObject("FixedSeed").AddComponent<FixedSeed>();
		Assert.True(RunUntil(() => GetStage() is Battle, 600));
		Tutorial tutorial = ((Battle)GetStage()).Tutorial;
		// The back key: Play on the loading screen, once its button has come in.
		RunFrames(100);
		PressKey(KeyCode.Escape);

		// What the steps ask for: the combat button at the top, the scout tower, the places for three
		// towers and the orc that the camera centres, three paladins dragged up from the marketplace,
		// the combat button again and the main camp.
		if (PlayTutorialUntil(tutorial, Tutorial.ETutorialPart.WaitForAttack))
		{
			Tap(400, 17);
		}
		if (PlayTutorialUntil(tutorial, Tutorial.ETutorialPart.WaitForTargetTower))
		{
			Tap(400, 252);
		}
		// The army may have fallen back by itself by then.
		if (PlayTutorialUntil(tutorial, Tutorial.ETutorialPart.WaitForRetreat))
		{
			Tap(400, 17);
		}
		foreach (Tutorial.ETutorialPart eStep in new[] { Tutorial.ETutorialPart.WaitTillTower1Built, Tutorial.ETutorialPart.WaitTillTower2Built, Tutorial.ETutorialPart.WaitTillTower3Built })
		{
			PlayTutorialUntil(tutorial, eStep);
			Swipe(400, 412, 400, 211);
		}
		PlayTutorialUntil(tutorial, Tutorial.ETutorialPart.WaitForTargetOrc);
		// The camera zooms in on the orc first.
		RunFrames(60);
		Tap(397, 219);
		PlayTutorialUntil(tutorial, Tutorial.ETutorialPart.WaitForPaladinPurchase);
		for (int i = 0; i < 3; i++)
		{
			Swipe(400, 412, 400, 200);
			RunFrames(30);
		}
		if (PlayTutorialUntil(tutorial, Tutorial.ETutorialPart.WaitForAttack2))
		{
			Tap(400, 17);
		}
		if (PlayTutorialUntil(tutorial, Tutorial.ETutorialPart.WaitForTargetMainCamp))
		{
			Tap(400, 247);
		}

		// The paladins destroy the main camp: the victory leads to the campaign map.
		Assert.True(RunUntil(() => GetStage() is CampaignMap, 1500));
		Assert.Equal("CampaignMapOrder", Application.loadedLevelName);
		Assert.True(GetGame().SharedState.CompletedTutorial);
	}

	[Fact]
	public void TheBackKeyOnTheCampaignMapQuitsAndTheNextStartKeepsWhatWasSpent()
	{
		StartNewPlayer();
		FollowUpgradeGuide();
		CloseShop();
		int nGold = GetGame().SharedState.PlayerGold.Get();

		// The phone's exit dialog, confirmed; the game quits a second later.
		PressKey(KeyCode.Escape);
		Assert.True(RunUntil(() => EngineHost.HasQuit, 45));

		NewProcess();
		StartGame();
		WaitForCampaignMap();
		Assert.Equal(nGold, GetGame().SharedState.PlayerGold.Get());
	}

	[Fact]
	public void EachPackOfGoldAndDiamondsCreditsTheAmountThatItShows()
	{
		StartNewPlayer();
		FollowUpgradeGuide();
		CloseShop();

		// The gold and diamond bars at the top open "Buy gold" and "Buy diamonds".
		BuyEachPack(190, Global.Consts.Campaign.PurchasePanel.GoldTexts, () => GetGame().SharedState.PlayerGold.Get());
		BuyEachPack(400, Global.Consts.Campaign.PurchasePanel.DiamondTexts, () => GetGame().SharedState.PlayerDiamonds.Get());
	}

	/// <summary>
	/// Opens the purchase panel from its currency bar and taps each pack's button, from button 0 on;
	/// the phone's billing answers unpaid, and the test answers the same code paid.
	/// </summary>
	private static void BuyEachPack(float fBarX, string[] astrShown, Func<int> getAmount)
	{
		float[] afPackX = { 550, 280, 550, 280 };
		float[] afPackY = { 424, 424, 254, 254 };
		Tap(fBarX, 21);
		RunFrames(60);
		for (int i = 0; i < afPackX.Length; i++)
		{
			string strLog = Logged(() => Tap(afPackX[i], afPackY[i]));
			string strCode = System.Text.RegularExpressions.Regex.Match(strLog, @"BillingResult=(\d+)\|0").Groups[1].Value;
			int nBefore = getAmount();
			GameObject.Find("AutoControl").SendMessage("OnBillingResult", strCode + "|1");
			Assert.Equal(int.Parse(astrShown[i]), getAmount() - nBefore);
		}
		Tap(fBarX, 21);
		RunFrames(60);
	}

	[Fact]
	public void TheSuperchargedOfferForAWarriorIsBoughtOnceAndTheBattleStarts()
	{
		Battle battle = StartFirstChaosBattle();

		// The loading screen's offer, as it comes up on a later map, for the goblins.
		GetGame().SharedState.PlayerDiamonds.Inc(Global.Consts.Battle.SuperchargedOffer.CostDiamonds);
		int nDiamonds = GetGame().SharedState.PlayerDiamonds.Get();
		battle.BattleGUI.OfferItem = EMarketplaceItem.Warrior_Goblin;
		battle.BattleGUI.SetupSuperOfferPanel();
		battle.BattleGUI.SuperOfferPanel.Visible = true;
		RunFrames(30);
		Entity2D buy = battle.BattleGUI.SuperOfferPanel.BtnBuyWithDiamonds.Button.Entity;
		string strLog = Logged(() => Tap((float)buy.CenterPos.x, (float)buy.CenterPos.y));

		Assert.DoesNotContain("Exception:", strLog);
		Assert.Equal(nDiamonds - Global.Consts.Battle.SuperchargedOffer.CostDiamonds, GetGame().SharedState.PlayerDiamonds.Get());
		Assert.Equal(EMarketplaceItem.Warrior_Goblin, ItemDataManager.ms_eSuperchargedItem);
		Assert.False(battle.BattleGUI.SuperOfferPanel.Visible);
		Assert.True(RunUntil(() => battle.GameState == EGameState.Playing, 100));
	}

	[Fact]
	public void GoldConfirmedUnderThePauseMenuLeavesTheBattlePaused()
	{
		Battle battle = PlayFirstChaosBattle();

		// The back key, once the battle runs, opens the pause menu; gold for earlier achievements
		// comes in meanwhile.
		RunFrames(30);
		PressKey(KeyCode.Escape);
		Assert.True(battle.BattleGUI.PauseMissionsPanel.Visible);
		GetGame().AddPendingCurrencyNotification('G', 100);
		Assert.True(RunUntil(() => battle.BattleGUI.MessageReward.Visible, 300));
		RunFrames(30);
		int nGold = GetGame().SharedState.PlayerGold.Get();
		Entity2D confirm = battle.BattleGUI.MessageReward.BtnConfirm.Entity;
		Tap((float)confirm.CenterPos.x, (float)confirm.CenterPos.y);

		Assert.Equal(nGold + 100, GetGame().SharedState.PlayerGold.Get());
		Assert.Equal(EGameState.Paused, battle.GameState);
		Assert.True(battle.BattleGUI.PauseMissionsPanel.Visible);
	}

	[Fact]
	public void ABuildingThatOverworkBringsDownWhileItIsBuiltStaysDown()
	{
		Battle battle = PlayFirstChaosBattle();

		// A slaughterhouse on a free place of the player's side, overworked while it goes up.
		LevelObjModel place = null;
		foreach (LevelObjModel levelObj in battle.Game.World.LevelObjs.List(ESide.Chaos))
		{
			if (levelObj.LevelObj == ELevelObj.BuildingPlace) place = levelObj;
		}
		Assert.True(battle.TryBuild(battle.GetLevelObjPrefab(ELevelObj.Slaughterhouse), place));
		LevelObjModel building = null;
		foreach (LevelObjModel levelObj in battle.Game.World.LevelObjs.List(ESide.Chaos))
		{
			if (levelObj.LevelObj == ELevelObj.Slaughterhouse) building = levelObj;
		}
		RunFrames(5);
		building.Soul.ApplyEnchantment(EEnchantment.Overwork);

		// Its health kept below a frame's overwork damage until that damage brings it down.
		for (int i = 0; i < 100 && building.Soul.LevelObjState == ELevelObjState.Building; i++)
		{
			building.HealthNow = 0.1f;
			RunFrames(1);
		}
		Assert.Equal(ELevelObjState.Collapsing, building.Soul.LevelObjState);
		Assert.Equal(FixedPoint.Zero, building.HealthNow);
	}

	[Fact]
	public void ADuelPlaysItsFramesSlowerWhileFewWaitSoThatAReserveBuildsUp()
	{
		StartNewPlayer();
		FollowUpgradeGuide();
		CloseShop();
		// Multiplayer, Order; with no main server to name the action server, its buttons stay
		// disabled, so the map loads the duel as they would have it do.
		Tap(400, 425);
		RunFrames(60);
		Tap(280, 260);
		RunFrames(60);
		typeof(CampaignMap).GetMethod("LoadMultiplayerLevel", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(GetStage(), null);
		Assert.True(RunUntil(() => GetStage() is Battle, 600));
		Battle battle = (Battle)GetStage();
		Assert.True(battle.Multiplayer);

		// Paired, as the ActionServer begins a match, with an opponent that has sent all its frames.
		battle.LateInitEverythingForMultiplayer(GetGame().SharedState.ItemManager.GetDataString());
		battle.NetworkManager.BeginMatch(ESide.Order);
		battle.NetworkManager.ReceivedOpponentFrames("100000");
		RunFrames(150);

		// The local frames close at the clock's pace; while few of them wait, they are played
		// more slowly than that, so a reserve of frames builds up.
		Assert.True(battle.NetworkManager.GetMovieAvailableInSeconds() > (FixedPoint)0.3f);
	}

	/// <summary>
	/// A new player's first battle on the Chaos side, from the start, on its loading screen.
	/// </summary>
	private static Battle StartFirstChaosBattle()
	{
		StartNewPlayer();
		FollowUpgradeGuide();
		CloseShop();
		SwitchSide();
		Battle battle = StartFirstBattle();
		RunFrames(100);
		return battle;
	}

	/// <summary>
	/// That battle, with Play on its loading screen.
	/// </summary>
	private static Battle PlayFirstChaosBattle()
	{
		Battle battle = StartFirstChaosBattle();
		PressKey(KeyCode.Escape);
		Assert.True(RunUntil(() => battle.GameState == EGameState.Playing, 100));
		return battle;
	}

	/// <summary>
	/// The first battle marker of the map, Fight on its missions panel, a Normal start: the battle's loading screen.
	/// </summary>
	private static Battle StartFirstBattle()
	{
		Tap(546, 240);
		RunFrames(60);
		Tap(495, 429);
		RunFrames(60);
		Tap(190, 435);
		Assert.True(RunUntil(() => GetStage() is Battle, 300));
		return (Battle)GetStage();
	}

	/// <summary>
	/// What the game logs while the action runs; it goes to the console as well.
	/// </summary>
	private static string Logged(Action action)
	{
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(console);
			Console.Write(log.ToString());
		}
		return log.ToString();
	}

	/// <summary>
	/// Runs the tutorial until it comes to the step, closing each line of its story with a tap; true
	/// when it waits at the step, false when the step was met without the player.
	/// </summary>
	private static bool PlayTutorialUntil(Tutorial tutorial, Tutorial.ETutorialPart eStep)
	{
		StoryManager story = tutorial.StoryManager;
		for (int i = 0; i < 1000 && tutorial.TutorialPart < (int)eStep; i++)
		{
			if (story.Visible && story.Skippable)
			{
				Tap(400, 240);
				RunFrames(20);
			}
			RunFrames(1);
		}
		Assert.True(tutorial.TutorialPart >= (int)eStep, "The tutorial stopped before " + eStep);
		bool bAtStep = tutorial.TutorialPart == (int)eStep;
		RunFrames(30);
		return bAtStep;
	}

	/// <summary>
	/// Seeds the engine's random numbers at its Start, which comes after the Starts of the objects
	/// that were in the scene before it.
	/// </summary>
	private class FixedSeed : MonoBehaviour
	{
		private void Start()
		{
			UnityEngine.Random.seed = 1;
		}
	}

	/// <summary>
	/// A fresh install: the data folder without a save, and a new run of the program.
	/// </summary>
	internal static void NewInstall(string strDataFolder)
	{
		EngineHost.DataFolder = strDataFolder;
		File.Delete(Path.Combine(strDataFolder, "PlayerPrefs.txt"));
		NewProcess();
	}

	/// <summary>
	/// What a new run of the program starts with: the engine without objects, the battle's random
	/// source at its first seed, and the statics in which the game keeps the state of a run (the
	/// Game's, the campaign map's guide for new players, the server client's gifts, clock and
	/// address) as they were before any test ran.
	/// The tests run many starts in one process.
	/// </summary>
	internal static void NewProcess()
	{
		EngineHost.Reset();
		Global.NetRandom.Reset();
		foreach (KeyValuePair<FieldInfo, object> firstValue in ms_dictFirstValues)
		{
			firstValue.Key.SetValue(null, firstValue.Value);
		}
	}

	/// <summary>
	/// Notes the first values of the statics that NewProcess sets back, when the tests' assembly
	/// loads, before any test runs.
	/// </summary>
	[ModuleInitializer]
	internal static void NoteFirstValues()
	{
		ms_dictFirstValues = new Dictionary<FieldInfo, object>();
		foreach (Type type in new[] { typeof(Game), typeof(CampaignMap), typeof(MainServerCommunications) })
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!field.IsLiteral && !field.IsInitOnly)
				{
					ms_dictFirstValues[field] = field.GetValue(null);
				}
			}
		}
	}

	/// <summary>
	/// What host/Program.cs does at a start: registers the scenes and loads scene 0.
	/// </summary>
	internal static void StartGame()
	{
		ms_listScenes.Clear();
		ms_listStages.Clear();
		ms_lastStage = null;
		GameHost.Scenes.RegisterAll();
		EngineHost.SetScreenSize(GameHost.Program.ScreenWidth, GameHost.Program.ScreenHeight);
		EngineHost.Start();
		NoteScene();
	}

	/// <summary>
	/// A first start up to the campaign map of Order: the tutorial battle, skipped.
	/// </summary>
	internal static void StartNewPlayer()
	{
		StartGame();
		Assert.True(RunUntil(() => GetStage() is Battle, 600));
		SkipTutorial();
	}

	/// <summary>
	/// The back key plays on the tutorial's loading screen, the back key again opens the skip
	/// dialog, and its Skip button leads to the campaign map.
	/// </summary>
	internal static void SkipTutorial()
	{
		// The Play button comes in after a while.
		RunFrames(100);
		PressKey(KeyCode.Escape);
		RunFrames(100);
		PressKey(KeyCode.Escape);
		RunFrames(60);
		Tap(305, 310);
		WaitForCampaignMap();
	}

	/// <summary>
	/// The guide that a new player meets on the campaign map of Order: it opens the Upgrades shop
	/// (on the Mercenary), has the first stat chosen and bought with gold, then the shop swiped
	/// on to the next item; until then it keeps the map's other buttons locked.
	/// </summary>
	internal static void FollowUpgradeGuide()
	{
		// The guide starts a second after the map opens.
		Assert.True(PlayerPrefs.HasKey("OpenPromptPanel"));
		Assert.Equal(0, PlayerPrefs.GetInt("OpenPromptPanel"));
		OpenShop();
		Assert.Equal(EMarketplaceItem.Warrior_Mercenary, GetShop().SelectedItem);
		ChooseStat(0);
		BuyWithGold();
		Swipe(400, 220, 300, 220);
		RunFrames(30);
		Assert.Equal(1, PlayerPrefs.GetInt("OpenPromptPanel"));
	}

	/// <summary>
	/// The Upgrades button on the currency bar at the top left.
	/// </summary>
	internal static void OpenShop()
	{
		Tap(58, 53);
		RunFrames(60);
		Assert.True(GetShop().Visible);
	}

	/// <summary>
	/// The shop in the middle of the three that the campaign map shows side by side.
	/// </summary>
	internal static Shop GetShop()
	{
		return ((CampaignMap)GetStage()).SharedPanels.ShopPanelCenter;
	}

	/// <summary>
	/// A tap on the row of the shown item's stat.
	/// </summary>
	internal static void ChooseStat(int nRow)
	{
		Tap(ShopStatRowX, ms_afShopStatRowY[nRow]);
		RunFrames(30);
		Assert.Equal(nRow, GetShop().SelectedStatNum);
	}

	/// <summary>
	/// A tap on the shop's gold button.
	/// </summary>
	internal static void BuyWithGold()
	{
		Tap(ShopGoldButtonX, ShopGoldButtonY);
		RunFrames(30);
	}

	/// <summary>
	/// The shop's close button at its top right.
	/// </summary>
	internal static void CloseShop()
	{
		Tap(692, 115);
		RunFrames(30);
		Assert.False(GetShop().Visible);
	}

	/// <summary>
	/// The change-side button at the bottom left of the campaign map, which loads the other side's map.
	/// </summary>
	internal static void SwitchSide()
	{
		string strScene = Application.loadedLevelName;
		Tap(75, 415);
		Assert.True(RunUntil(() => Application.loadedLevelName != strScene, 600));
		WaitForCampaignMap();
	}

	/// <summary>
	/// Runs until the campaign map opens and its splash has faded out.
	/// </summary>
	internal static void WaitForCampaignMap()
	{
		Assert.True(RunUntil(() => GetStage() is CampaignMap, 600));
		RunFrames(60);
	}

	internal static Game GetGame()
	{
		GameObject gameObject = GameObject.Find("Game");
		return gameObject == null ? null : gameObject.GetComponent<Game>();
	}

	/// <summary>
	/// The stage that the scene's Game runs, or null before it runs one.
	/// </summary>
	internal static Stage GetStage()
	{
		Game game = GetGame();
		return game == null || game.StageManager == null ? null : game.StageManager.StageCurrent;
	}

	internal static void RunFrames(int nCount)
	{
		for (int i = 0; i < nCount; i++)
		{
			EngineHost.RunFrame();
			NoteScene();
		}
	}

	/// <summary>
	/// Runs frames until the condition holds, at most nMaxFrames; says whether it came to hold.
	/// </summary>
	internal static bool RunUntil(Func<bool> isDone, int nMaxFrames)
	{
		for (int i = 0; i < nMaxFrames && !isDone(); i++)
		{
			RunFrames(1);
		}
		return isDone();
	}

	/// <summary>
	/// A tap at X, Y counted from the top left corner, held for a finger's tap, as host/Program.cs does.
	/// </summary>
	internal static void Tap(float fX, float fY)
	{
		float fEngineY = GameHost.Program.ScreenHeight - fY;
		EngineHost.Press(fX, fEngineY);
		RunFrames(GameHost.Program.TapFrames);
		EngineHost.Release(fX, fEngineY);
		RunFrames(1);
	}

	/// <summary>
	/// A press at the first point, a move in two steps to the second, a release there.
	/// </summary>
	internal static void Swipe(float fFromX, float fFromY, float fToX, float fToY)
	{
		EngineHost.Press(fFromX, GameHost.Program.ScreenHeight - fFromY);
		RunFrames(1);
		EngineHost.Move((fFromX + fToX) / 2, GameHost.Program.ScreenHeight - (fFromY + fToY) / 2);
		RunFrames(1);
		EngineHost.Move(fToX, GameHost.Program.ScreenHeight - fToY);
		RunFrames(1);
		EngineHost.Release(fToX, GameHost.Program.ScreenHeight - fToY);
		RunFrames(1);
	}

	internal static void PressKey(KeyCode eKey)
	{
		EngineHost.KeyDown(eKey);
		RunFrames(1);
		EngineHost.KeyUp(eKey);
		RunFrames(1);
	}

	private static void NoteScene()
	{
		string strScene = Application.loadedLevelName;
		if (ms_listScenes.Count == 0 || ms_listScenes[ms_listScenes.Count - 1] != strScene)
		{
			ms_listScenes.Add(strScene);
		}
		Stage stage = GetStage();
		if (stage != null && !ReferenceEquals(stage, ms_lastStage))
		{
			ms_listStages.Add(stage.name);
			ms_lastStage = stage;
		}
	}
}
