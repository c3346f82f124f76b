/*
 * Turns fixed per-side tables into the mission list of one campaign map. Each side has two
 * rectangular tables of the same shape, mission types and objectives, where the row is the map and
 * the column the mission slot, so cell [n, j] of one table belongs to cell [n, j] of the other.
 * CreateMapMissions picks the side's pair of tables, walks the chosen row column by column and
 * builds one Mission from each pair, with its text description. This class only reads the tables,
 * so every call sees the same data.
 */
using ClashOfLights;

/// <summary>
/// The missions of each campaign map, one row a map (0 to 19) for each side. The first three
/// missions of a row count on every difficulty, the fourth from Hard on, the fifth from Unfair on
/// (Consts.Battle.Missions), so a row runs from the easiest to the hardest. An objective of 0 is
/// unused by its mission type.
/// </summary>
public static class MapMissionsFactory
{
	/// <summary>
	/// Order mission types. Moving a mission to another column also means moving its objective in
	/// ms_nOrderObjectives, because the two tables are read with the same indices.
	/// </summary>
	private static readonly EMission[,] ms_eOrderMissions =
	{
		{ EMission.BuildCottages, EMission.BuyMercenaries, EMission.DontLoseBuildings, EMission.KillEnemies, EMission.DestroyFast },		// 0
		{ EMission.BuyMercenaries, EMission.BuildCottages, EMission.WinFast, EMission.WinInOneDay, EMission.DontLoseBuildings },
		{ EMission.BuildTemples, EMission.BuyKnights, EMission.UseSpells, EMission.BuyLessWarriors, EMission.BuildLessBuildings },
		{ EMission.BuildGuardTowers, EMission.KillEnemies, EMission.DontLoseBuildings, EMission.WinFast, EMission.DestroyWithTowers },
		{ EMission.LevelUpCastle, EMission.BuyKnights, EMission.WinFast, EMission.DontBuyWarriors, EMission.RepairBuildings },
		{ EMission.UseEnchants, EMission.LevelUpBuildings, EMission.BuyLessWarriors, EMission.KillEnemies, EMission.DestroyFast },		// 5
		{ EMission.BuildCottages, EMission.RepairBuildings, EMission.WinWithoutPaladins, EMission.WinInOneDay, EMission.DontLoseBuildings },
		{ EMission.BuyPaladins, EMission.LevelUpWarriors, EMission.DestroyFast, EMission.BuyLessWarriors, EMission.BuildLessBuildings },
		{ EMission.KillEnemies, EMission.DestroyWithTowers, EMission.BuildLessBuildings, EMission.WinFast, EMission.DontBuyWarriors },
		{ EMission.DestroyAllBuildings, EMission.LevelUpCottages, EMission.WinWithoutMercenaries, EMission.RepairBuildings, EMission.KillEnemies },
		{ EMission.BuildTemples, EMission.UseSpells, EMission.DontLoseBuildings, EMission.DestroyFast, EMission.WinInOneDay },		// 10
		{ EMission.LevelUpTowers, EMission.BuyKnights, EMission.WinFast, EMission.DontLoseBuildings, EMission.BuyLessWarriors },
		{ EMission.LevelUpTemples, EMission.UseEnchants, EMission.WinWithoutKnights, EMission.BuildLessBuildings, EMission.WinFast },
		{ EMission.LevelUpWarriors, EMission.DestroyLessBuildings, EMission.BuyLessWarriors, EMission.DestroyWithTowers, EMission.DontBuyWarriors },
		{ EMission.BuyPaladins, EMission.RepairBuildings, EMission.DestroyFast, EMission.KillEnemies, EMission.WinInOneDay },
		{ EMission.DestroyAllBuildings, EMission.KillEnemies, EMission.DontBuyWarriors, EMission.DontLoseBuildings, EMission.BuyLessWarriors },		// 15
		{ EMission.LevelUpBuildings, EMission.DestroyWithTowers, EMission.WinInOneDay, EMission.BuildLessBuildings, EMission.WinFast },
		{ EMission.LevelUpCottages, EMission.LevelUpTowers, EMission.BuildLessBuildings, EMission.DestroyWithTowers, EMission.DontBuyWarriors },
		{ EMission.UseSpells, EMission.LevelUpWarriors, EMission.DontLoseBuildings, EMission.RepairBuildings, EMission.KillEnemies },
		{ EMission.DestroyAllBuildings, EMission.LevelUpVillage, EMission.WinFast, EMission.DestroyFast, EMission.WinInOneDay },
	};

	/// <summary>
	/// Objectives for ms_eOrderMissions, cell for cell. For example, row 0 column 3 gives
	/// KillEnemies the objective 20, and column 2 gives DontLoseBuildings 0.
	/// </summary>
	private static readonly int[,] ms_nOrderObjectives =
	{
		{ 1, 3, 0, 20, 2 },		// 0
		{ 5, 2, 4, 0, 0 },
		{ 1, 2, 2, 15, 6 },
		{ 1, 20, 0, 4, 1 },
		{ 1, 4, 3, 0, 2 },
		{ 2, 3, 15, 20, 2 },		// 5
		{ 3, 2, 0, 0, 0 },
		{ 2, 3, 2, 15, 6 },
		{ 40, 1, 6, 4, 0 },
		{ 0, 1, 0, 2, 20 },
		{ 2, 5, 0, 2, 0 },		// 10
		{ 1, 8, 3, 0, 15 },
		{ 1, 4, 0, 6, 4 },
		{ 6, 3, 12, 1, 0 },
		{ 4, 4, 3, 20, 0 },
		{ 0, 80, 0, 0, 15 },		// 15
		{ 8, 2, 0, 6, 4 },
		{ 2, 2, 5, 1, 0 },
		{ 8, 10, 0, 2, 20 },
		{ 0, 0, 2, 2, 0 },
	};

	/// <summary>
	/// Chaos mission types, in the same layout. Rows are not the Order rows with other units: in
	/// row 3, column 2 holds KillWithSlaveCages where Order has DontLoseBuildings, so each side's
	/// row is edited separately.
	/// </summary>
	private static readonly EMission[,] ms_eChaosMissions =
	{
		{ EMission.BuildSlaughterhouses, EMission.BuyGoblins, EMission.DontLoseBuildings, EMission.KillEnemies, EMission.DestroyFast },		// 0
		{ EMission.BuyGoblins, EMission.BuildSlaughterhouses, EMission.WinFast, EMission.WinInOneDay, EMission.DontLoseBuildings },
		{ EMission.BuildSlaveCages, EMission.BuyOrcs, EMission.UseSpells, EMission.BuyLessWarriors, EMission.KillWithSlaveCages },
		{ EMission.BuildScoutTowers, EMission.KillEnemies, EMission.KillWithSlaveCages, EMission.BuildLessBuildings, EMission.WinFast },
		{ EMission.LevelUpMainCamp, EMission.BuyOrcs, EMission.WinFast, EMission.DestroyWithTowers, EMission.DontBuyWarriors },
		{ EMission.UseEnchants, EMission.LevelUpBuildings, EMission.BuyLessWarriors, EMission.KillEnemies, EMission.DestroyFast },		// 5
		{ EMission.BuildSlaughterhouses, EMission.RepairBuildings, EMission.WinWithoutMutants, EMission.WinInOneDay, EMission.DontLoseBuildings },
		{ EMission.BuyMutants, EMission.LevelUpWarriors, EMission.DestroyFast, EMission.BuyLessWarriors, EMission.KillWithSlaveCages },
		{ EMission.KillWithSlaveCages, EMission.DestroyWithTowers, EMission.BuildLessBuildings, EMission.WinFast, EMission.DontBuyWarriors },
		{ EMission.DestroyAllBuildings, EMission.LevelUpSlaughterhouses, EMission.WinWithoutGoblins, EMission.KillEnemies, EMission.DestroyFast },
		{ EMission.BuildSlaveCages, EMission.UseSpells, EMission.DontLoseBuildings, EMission.WinInOneDay, EMission.BuyLessWarriors },		// 10
		{ EMission.LevelUpTowers, EMission.BuyOrcs, EMission.WinFast, EMission.KillWithSlaveCages, EMission.BuildLessBuildings },
		{ EMission.LevelUpSlaveCages, EMission.UseEnchants, EMission.WinWithoutOrcs, EMission.WinFast, EMission.DestroyWithTowers },
		{ EMission.LevelUpWarriors, EMission.DestroyLessBuildings, EMission.BuyLessWarriors, EMission.DontBuyWarriors, EMission.KillEnemies },
		{ EMission.BuyMutants, EMission.KillWithSlaveCages, EMission.DestroyFast, EMission.WinInOneDay, EMission.DontLoseBuildings },
		{ EMission.DestroyAllBuildings, EMission.KillEnemies, EMission.DontBuyWarriors, EMission.BuyLessWarriors, EMission.KillWithSlaveCages },		// 15
		{ EMission.LevelUpBuildings, EMission.DestroyWithTowers, EMission.WinInOneDay, EMission.BuildLessBuildings, EMission.WinFast },
		{ EMission.LevelUpSlaughterhouses, EMission.LevelUpTowers, EMission.BuildLessBuildings, EMission.DestroyWithTowers, EMission.DontBuyWarriors },
		{ EMission.UseSpells, EMission.LevelUpWarriors, EMission.DontLoseBuildings, EMission.KillEnemies, EMission.DestroyFast },
		{ EMission.DestroyAllBuildings, EMission.LevelUpVillage, EMission.WinFast, EMission.WinInOneDay, EMission.DontLoseBuildings },
	};

	/// <summary>
	/// Objectives for ms_eChaosMissions, cell for cell. They may differ from Order's: row 1 column
	/// 0 is 6 here but 5 in the Order table.
	/// </summary>
	private static readonly int[,] ms_nChaosObjectives =
	{
		{ 1, 3, 0, 20, 2 },		// 0
		{ 6, 2, 4, 0, 0 },
		{ 1, 2, 2, 15, 1 },
		{ 1, 20, 1, 6, 4 },
		{ 1, 4, 3, 1, 0 },
		{ 2, 3, 15, 20, 2 },		// 5
		{ 3, 2, 0, 0, 0 },
		{ 2, 3, 2, 15, 1 },
		{ 3, 1, 6, 4, 0 },
		{ 0, 1, 0, 20, 2 },
		{ 2, 5, 0, 0, 15 },		// 10
		{ 1, 8, 3, 1, 6 },
		{ 1, 4, 0, 4, 1 },
		{ 6, 3, 12, 0, 20 },
		{ 4, 5, 3, 0, 0 },
		{ 0, 80, 0, 15, 1 },		// 15
		{ 8, 2, 0, 6, 4 },
		{ 2, 2, 5, 1, 0 },
		{ 8, 10, 0, 20, 2 },
		{ 0, 0, 2, 0, 0 },
	};

	/// <summary>
	/// Fresh missions of map nIndex, none completed, each described by the text "Mission&lt;Type&gt;"
	/// with {0} the objective ({1} the day limit of DestroyFast).
	/// </summary>
	public static MapMissions CreateMapMissions(Texts texts, ESide eSide, int nIndex)
	{
		// Both tables are chosen by the same test, so any side other than Order gets the Chaos
		// pair.
		EMission[,] eMissions = (eSide == ESide.Order) ? ms_eOrderMissions : ms_eChaosMissions;
		int[,] nObjectives = (eSide == ESide.Order) ? ms_nOrderObjectives : ms_nChaosObjectives;

		MapMissions mapMissions = new MapMissions();
		// The column count comes from the mission table only, so the objective table needs at
		// least as many columns. An nIndex outside the rows throws IndexOutOfRangeException on the
		// first read below.
		for (int i = 0; i < eMissions.GetLength(1); i++)
		{
			Mission mission = new Mission(eMissions[nIndex, i], nObjectives[nIndex, i]);
			// The text key is built from the enum name, so renaming an EMission member changes the
			// key that is looked up. A text that uses only {0} ignores the timer argument.
			// Example: Order map 0, column 3 looks up "MissionKillEnemies" and formats {0} as 20.
			mission.Description = string.Format(texts.GetText("Mission" + mission.Type.ToString()), mission.Objective, Global.Consts.Battle.Missions.DestroyFastMissionTimer);
			// Missions are added in column order, so list index i is column i and keeps the
			// difficulty order of the row.
			mapMissions.AllMissionsList.Add(mission);
		}
		return mapMissions;
	}
}
