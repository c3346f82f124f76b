/*
 * Turns each mission of the current map into a live status by comparing battle statistics, elapsed
 * days or level objects with the mission's Objective. Goals to reach return Success once met and
 * DoableOrLose until then. Limits to stay within return DoableOrWin while kept and Failed once
 * broken. GetStatus finds the mission through GetCurrentMission, which picks the Order or Chaos
 * list by the player's side and the map number, and GetActiveMissionsCount tells how many missions
 * the last difficulty enables.
 */
using System;
using System.Collections.Generic;

public class MissionStatus
{
	/// <summary>
	/// Failed and Success are the settled results. GetStatus returns DoableOrLose for goals not yet
	/// reached and DoableOrWin for limits not yet broken.
	/// </summary>
	public enum EStatus
	{
		Failed,
		DoableOrLose,
		DoableOrWin,
		Success,
	}

    ////////////////////////////////////////////////////////

    public MissionStatus( Battle battle )
    {
        m_battle = battle;
    }

    /// <summary>
    /// nMission indexes the mission list of the current map and side, so both it and MapNumber must
    /// be in range for their lists.
    /// </summary>
    public Mission GetCurrentMission(int nMission )
    {
        SharedState sharedState = m_battle.Game.SharedState;

        int nMapNumber = sharedState.MapNumber;

        List<Mission> missions = ( sharedState.Side == ESide.Order ) ? sharedState.OrderMissionLists[nMapNumber].AllMissionsList
                                                                    : sharedState.ChaosMissionLists[nMapNumber].AllMissionsList;

        return missions[nMission];
    }

    /// <summary>
    /// Maps the last difficulty to a mission count from the constants; any difficulty other than
    /// Easy, Hard, Unfair or Impossible gives 0.
    /// </summary>
    public int GetActiveMissionsCount()
    {
        int nActiveMissionsCount = 0;

        switch ( m_battle.Game.SharedState.LastDifficulty )
        {
            case EDifficulty.Easy:
                nActiveMissionsCount = Global.Consts.Battle.Missions.EasyMissions;
                break;

            case EDifficulty.Hard:
                nActiveMissionsCount = Global.Consts.Battle.Missions.HardMissions;
                break;

            case EDifficulty.Unfair:
            case EDifficulty.Impossible:
                nActiveMissionsCount = Global.Consts.Battle.Missions.UnfairMissions;
                break;
        }

        return nActiveMissionsCount;
    }

    /////////////////////////////////////////////////////////////////////////

    public bool IsFastDestructionTime()
    {
        // Days are counted from 0, so adding 1 makes the first day day 1: with a timer of 3 this
        // holds for DaysInGame 0, 1 and 2.
        bool bFastDestruction = ( m_battle.BattleTime.DaysInGame + 1 <= Global.Consts.Battle.Missions.DestroyFastMissionTimer );

        return bFastDestruction;
    }

    /////////////////////////////////////////////////////////////////////////

    public EStatus GetStatus( int nMission )
    {
        // Each mission type is checked against the battle's current state, so the result can
        // change as the battle goes on.
        Mission mission = GetCurrentMission( nMission );

		switch ( mission.Type )
		{
		// Succeeds only when the enemy side, derived from the player's side, has no buildings
		// standing.
		case EMission.DestroyAllBuildings:
			ESide eSide = ItemDataManager.GetEnemySide( m_battle.Game.SharedState.Side );
			return ( m_battle.Game.World.LevelObjs.AnyBuildingsStanding( eSide ) ) ? EStatus.DoableOrLose : EStatus.Success;

		case EMission.LevelUpWarriors:
			return ( m_battle.BattleStatistics.MaxLvlWarriors >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;
		case EMission.BuyMercenaries:
			return ( m_battle.BattleStatistics.PurchasedMercenaries >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;
		case EMission.BuyKnights:
			return ( m_battle.BattleStatistics.PurchasedKnights >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;
		case EMission.BuyPaladins:
			return ( m_battle.BattleStatistics.PurchasedPaladins >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;
		case EMission.BuyGoblins:
			return ( m_battle.BattleStatistics.PurchasedGoblins >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;
		case EMission.BuyOrcs:
			return ( m_battle.BattleStatistics.PurchasedOrcs >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;
		case EMission.BuyMutants:
			return ( m_battle.BattleStatistics.PurchasedMutants >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;

		case EMission.BuildCottages:
			return ( m_battle.BattleStatistics.PurchasedCottages >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;
		case EMission.BuildTemples:
			return ( m_battle.BattleStatistics.PurchasedTemples >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;
		case EMission.BuildGuardTowers:
			return ( m_battle.BattleStatistics.PurchasedGuardTowers >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;
		case EMission.BuildSlaughterhouses:
			return ( m_battle.BattleStatistics.PurchasedButcheries >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;
		case EMission.BuildSlaveCages:
			return ( m_battle.BattleStatistics.PurchasedSlaveCages >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;
		case EMission.BuildScoutTowers:
            return ( m_battle.BattleStatistics.PurchasedScoutTowers >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;
        
        // Limits like this one are inclusive: with an Objective of 2, destroying 2 enemy buildings
        // is still DoableOrWin, and destroying a third makes it Failed.
        case EMission.DestroyLessBuildings:
            return ( m_battle.BattleStatistics.DestroyedEnemyBuildings <= mission.Objective ) ? EStatus.DoableOrWin : EStatus.Failed;
        
        case EMission.LevelUpCottages:
            return ( m_battle.BattleStatistics.MaxLvlCottages >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;
		case EMission.LevelUpTemples:
			return ( m_battle.BattleStatistics.MaxLvlTemples >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;
		case EMission.LevelUpTowers:
			return ( m_battle.BattleStatistics.MaxLvlTowers >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;
		case EMission.LevelUpSlaughterhouses:
			return ( m_battle.BattleStatistics.MaxLvlSlaughterhouses >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;
		case EMission.LevelUpSlaveCages:
			return ( m_battle.BattleStatistics.MaxLvlSlaveCages >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;

		case EMission.UseSpells:
			return ( m_battle.BattleStatistics.UsedSpells >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;
		case EMission.UseEnchants:
			return ( m_battle.BattleStatistics.UsedEnchants >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;

		// Checks that every building on the player's side is at max level; Objective is not used.
		case EMission.LevelUpVillage:
			return ( m_battle.Game.World.LevelObjs.AllBuildingsMaxLevel( m_battle.Game.SharedState.Side ) ) ? EStatus.Success : EStatus.DoableOrLose;

		// The DontLoseBuildings and WinWithout cases ignore Objective, and any count above 0 fails
		// them.
		case EMission.DontLoseBuildings:
			return ( m_battle.BattleStatistics.DestroyedPlayerBuildings == 0 ) ? EStatus.DoableOrWin : EStatus.Failed;
		case EMission.WinWithoutMercenaries:
			return ( m_battle.BattleStatistics.PurchasedMercenaries == 0 ) ? EStatus.DoableOrWin : EStatus.Failed;
		case EMission.WinWithoutKnights:
			return ( m_battle.BattleStatistics.PurchasedKnights == 0 ) ? EStatus.DoableOrWin : EStatus.Failed;
		case EMission.WinWithoutPaladins:
			return ( m_battle.BattleStatistics.PurchasedPaladins == 0 ) ? EStatus.DoableOrWin : EStatus.Failed;
		case EMission.WinWithoutGoblins:
			return ( m_battle.BattleStatistics.PurchasedGoblins == 0 ) ? EStatus.DoableOrWin : EStatus.Failed;
		case EMission.WinWithoutOrcs:
			return ( m_battle.BattleStatistics.PurchasedOrcs == 0 ) ? EStatus.DoableOrWin : EStatus.Failed;
		case EMission.WinWithoutMutants:
			return ( m_battle.BattleStatistics.PurchasedMutants == 0 ) ? EStatus.DoableOrWin : EStatus.Failed;

		// Sums the three per-kind purchase counters that belong to the player's side before
		// comparing the total with the inclusive Objective.
		case EMission.BuyLessWarriors:
			int nPurchasedWarriors = 0;

			if ( m_battle.Game.SharedState.Side == ESide.Order )
			{
				nPurchasedWarriors = m_battle.BattleStatistics.PurchasedMercenaries + m_battle.BattleStatistics.PurchasedKnights + m_battle.BattleStatistics.PurchasedPaladins;
			}
			else
			{
				nPurchasedWarriors = m_battle.BattleStatistics.PurchasedGoblins + m_battle.BattleStatistics.PurchasedOrcs + m_battle.BattleStatistics.PurchasedMutants;
			}

			return ( nPurchasedWarriors <= mission.Objective ) ? EStatus.DoableOrWin : EStatus.Failed;

		case EMission.BuildLessBuildings:
			return ( m_battle.BattleStatistics.BuiltPlayerBuildings <= mission.Objective ) ? EStatus.DoableOrWin : EStatus.Failed;
        
		// Fails as soon as DaysInGame passes 0, that is, after the first day; Objective is not
		// read.
		case EMission.WinInOneDay:
			return ( m_battle.BattleTime.DaysInGame <= 0 ) ? EStatus.DoableOrWin : EStatus.Failed;	

		// Uses the same plus-one day count as IsFastDestructionTime: an Objective of 2 allows
		// DaysInGame 0 and 1, and day 2 fails.
		case EMission.WinFast:
            return ( m_battle.BattleTime.DaysInGame + 1 <= mission.Objective ) ? EStatus.DoableOrWin : EStatus.Failed;

		case EMission.KillWithSlaveCages:
			return ( m_battle.BattleStatistics.KilledInSlaveCage >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;

        // Success is checked first, so the mission stays Success after the timer runs out once the
        // objective is reached. Until then it is DoableOrLose while the timer lasts and Failed
        // after it ends.
        case EMission.DestroyFast:
            if ( m_battle.BattleStatistics.DestroyedBuildingsBeforeTimer >= mission.Objective )
            {
                return EStatus.Success;
            }
            return ( IsFastDestructionTime() ) ? EStatus.DoableOrLose : EStatus.Failed;

        // The castle and main camp missions succeed after any single upgrade; Objective is
        // ignored.
        case EMission.LevelUpCastle:
            return ( m_battle.BattleStatistics.UpgradedCastle > 0 ) ? EStatus.Success : EStatus.DoableOrLose;
        
        case EMission.LevelUpMainCamp:
            return ( m_battle.BattleStatistics.UpgradedMainCamp > 0 ) ? EStatus.Success : EStatus.DoableOrLose;

        case EMission.LevelUpBuildings:
            return ( m_battle.BattleStatistics.LeveledBuildings >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;

        case EMission.KillEnemies:
            return ( m_battle.BattleStatistics.KilledEnemies >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;

        case EMission.RepairBuildings:
            return ( m_battle.BattleStatistics.RepairedBuildings >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;

        // Uses the combined PurchasedWarriors counter rather than the per-kind counters summed for
        // BuyLessWarriors.
        case EMission.DontBuyWarriors:
            return ( m_battle.BattleStatistics.PurchasedWarriors == 0 ) ? EStatus.DoableOrWin : EStatus.Failed;

        case EMission.DestroyWithTowers:
            return ( m_battle.BattleStatistics.DestroyedBuildingsWithTowers >= mission.Objective ) ? EStatus.Success : EStatus.DoableOrLose;

        // Mission types with no case here, Unknown among them, report Failed.
        default:
            return EStatus.Failed;
		}
    }

	/// <summary>
	/// Supplies the statistics, battle time, world and shared state that every check reads.
	/// </summary>
	protected Battle m_battle;
}
