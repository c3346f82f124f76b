using ClashOfLights;

/// <summary>
/// The missions of each campaign map, one row a map (0 to 19) for each side. The first mission of
/// a row counts on every difficulty, the second from Hard on, the third from Unfair on, so a row
/// runs from the easiest to the hardest. An objective of 0 is unused by its mission type.
/// </summary>
public static class MapMissionsFactory
{
	private static readonly EMission[,] ms_eOrderMissions =
	{
		{ EMission.BuildCottages,		EMission.BuyMercenaries,		EMission.DontLoseBuildings },		// 0
		{ EMission.BuyMercenaries,		EMission.BuildCottages,			EMission.WinFast },
		{ EMission.BuildTemples,		EMission.BuyKnights,			EMission.UseSpells },
		{ EMission.BuildGuardTowers,	EMission.KillEnemies,			EMission.DontLoseBuildings },
		{ EMission.LevelUpCastle,		EMission.BuyKnights,			EMission.WinFast },
		{ EMission.UseEnchants,			EMission.LevelUpBuildings,		EMission.BuyLessWarriors },		// 5
		{ EMission.BuildCottages,		EMission.RepairBuildings,		EMission.WinWithoutPaladins },
		{ EMission.BuyPaladins,			EMission.LevelUpWarriors,		EMission.DestroyFast },
		{ EMission.KillEnemies,			EMission.DestroyWithTowers,		EMission.BuildLessBuildings },
		{ EMission.DestroyAllBuildings,	EMission.LevelUpCottages,		EMission.WinWithoutMercenaries },
		{ EMission.BuildTemples,		EMission.UseSpells,				EMission.DontLoseBuildings },		// 10
		{ EMission.LevelUpTowers,		EMission.BuyKnights,			EMission.WinFast },
		{ EMission.LevelUpTemples,		EMission.UseEnchants,			EMission.WinWithoutKnights },
		{ EMission.LevelUpWarriors,		EMission.DestroyLessBuildings,	EMission.BuyLessWarriors },
		{ EMission.BuyPaladins,			EMission.RepairBuildings,		EMission.DestroyFast },
		{ EMission.DestroyAllBuildings,	EMission.KillEnemies,			EMission.DontBuyWarriors },		// 15
		{ EMission.LevelUpBuildings,	EMission.DestroyWithTowers,		EMission.WinInOneDay },
		{ EMission.LevelUpCottages,		EMission.LevelUpTowers,			EMission.BuildLessBuildings },
		{ EMission.UseSpells,			EMission.LevelUpWarriors,		EMission.DontLoseBuildings },
		{ EMission.DestroyAllBuildings,	EMission.LevelUpVillage,		EMission.WinFast },
	};

	private static readonly int[,] ms_nOrderObjectives =
	{
		{ 1, 3, 0 },		// 0
		{ 5, 2, 4 },
		{ 1, 2, 2 },
		{ 1, 20, 0 },
		{ 1, 4, 3 },
		{ 2, 3, 15 },		// 5
		{ 3, 2, 0 },
		{ 2, 3, 2 },
		{ 40, 1, 6 },
		{ 0, 1, 0 },
		{ 2, 5, 0 },		// 10
		{ 1, 8, 3 },
		{ 1, 4, 0 },
		{ 6, 3, 12 },
		{ 4, 4, 3 },
		{ 0, 80, 0 },		// 15
		{ 8, 2, 0 },
		{ 2, 2, 5 },
		{ 8, 10, 0 },
		{ 0, 0, 2 },
	};

	private static readonly EMission[,] ms_eChaosMissions =
	{
		{ EMission.BuildSlaughterhouses,	EMission.BuyGoblins,			EMission.DontLoseBuildings },		// 0
		{ EMission.BuyGoblins,				EMission.BuildSlaughterhouses,	EMission.WinFast },
		{ EMission.BuildSlaveCages,			EMission.BuyOrcs,				EMission.UseSpells },
		{ EMission.BuildScoutTowers,		EMission.KillEnemies,			EMission.KillWithSlaveCages },
		{ EMission.LevelUpMainCamp,			EMission.BuyOrcs,				EMission.WinFast },
		{ EMission.UseEnchants,				EMission.LevelUpBuildings,		EMission.BuyLessWarriors },		// 5
		{ EMission.BuildSlaughterhouses,	EMission.RepairBuildings,		EMission.WinWithoutMutants },
		{ EMission.BuyMutants,				EMission.LevelUpWarriors,		EMission.DestroyFast },
		{ EMission.KillWithSlaveCages,		EMission.DestroyWithTowers,		EMission.BuildLessBuildings },
		{ EMission.DestroyAllBuildings,		EMission.LevelUpSlaughterhouses,	EMission.WinWithoutGoblins },
		{ EMission.BuildSlaveCages,			EMission.UseSpells,				EMission.DontLoseBuildings },		// 10
		{ EMission.LevelUpTowers,			EMission.BuyOrcs,				EMission.WinFast },
		{ EMission.LevelUpSlaveCages,		EMission.UseEnchants,			EMission.WinWithoutOrcs },
		{ EMission.LevelUpWarriors,			EMission.DestroyLessBuildings,	EMission.BuyLessWarriors },
		{ EMission.BuyMutants,				EMission.KillWithSlaveCages,	EMission.DestroyFast },
		{ EMission.DestroyAllBuildings,		EMission.KillEnemies,			EMission.DontBuyWarriors },		// 15
		{ EMission.LevelUpBuildings,		EMission.DestroyWithTowers,		EMission.WinInOneDay },
		{ EMission.LevelUpSlaughterhouses,	EMission.LevelUpTowers,			EMission.BuildLessBuildings },
		{ EMission.UseSpells,				EMission.LevelUpWarriors,		EMission.DontLoseBuildings },
		{ EMission.DestroyAllBuildings,		EMission.LevelUpVillage,		EMission.WinFast },
	};

	private static readonly int[,] ms_nChaosObjectives =
	{
		{ 1, 3, 0 },		// 0
		{ 6, 2, 4 },
		{ 1, 2, 2 },
		{ 1, 20, 1 },
		{ 1, 4, 3 },
		{ 2, 3, 15 },		// 5
		{ 3, 2, 0 },
		{ 2, 3, 2 },
		{ 3, 1, 6 },
		{ 0, 1, 0 },
		{ 2, 5, 0 },		// 10
		{ 1, 8, 3 },
		{ 1, 4, 0 },
		{ 6, 3, 12 },
		{ 4, 5, 3 },
		{ 0, 80, 0 },		// 15
		{ 8, 2, 0 },
		{ 2, 2, 5 },
		{ 8, 10, 0 },
		{ 0, 0, 2 },
	};

	/// <summary>
	/// Fresh missions of map nIndex, none completed, each described by the text "Mission&lt;Type&gt;"
	/// with {0} the objective ({1} the day limit of DestroyFast).
	/// </summary>
	public static MapMissions CreateMapMissions(Texts texts, ESide eSide, int nIndex)
	{
		EMission[,] eMissions = (eSide == ESide.Order) ? ms_eOrderMissions : ms_eChaosMissions;
		int[,] nObjectives = (eSide == ESide.Order) ? ms_nOrderObjectives : ms_nChaosObjectives;

		MapMissions mapMissions = new MapMissions();
		for (int i = 0; i < eMissions.GetLength(1); i++)
		{
			Mission mission = new Mission(eMissions[nIndex, i], nObjectives[nIndex, i]);
			mission.Description = string.Format(texts.GetText("Mission" + mission.Type.ToString()), mission.Objective, Global.Consts.Battle.Missions.DestroyFastMissionTimer);
			mapMissions.AllMissionsList.Add(mission);
		}
		return mapMissions;
	}
}
