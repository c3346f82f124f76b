using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// State machine that decides when the army spawns and attacks, pulls back, or waits to heal.
/// </summary>
public class Tactician
{
	//////////////////////////////////////////////////////////////////////////

	public enum ERules
	{
		NormalAI,
		DefensiveAI,
		ForceAttacks,
		SitInCastle,
	}

	//////////////////////////////////////////////////////////////////////////
	
	// Here are some states about what the enemy army is doing
	protected enum EState
	{
		// Start here. Wait for enough force to assemble.
		WaitForArmyToAssemble,
		// If you have strong enough army OR you have needed "slaves", 
		// then stop spawning and wait until the right time for attack to arrive.
		// THEN switch to attacking state. Another option is to switch to attacking state 
		// when the enemies come to your territory
		// Or just force switch if World.HasBuildingsLeft( "enemy" )
		WaitToAttack,
		// As soon as you have spawned enough soldiers, 
		// or nests are multiplying,
		// so that there won't be very long queue of spawning warriors,
		//  switch to "spawning" stage
		SpawnWarriorsForAttack,
		// Evaluate how much damage you have done.
		// If army has damaged enough enemy troops or buildings,
		// switch to the waiting state, so that we can see where the enemies go.
		WaitToRetreat,
		// Here we monitor how they retreat and wait.
		// There are 2 cases:
		// - If enemies from our territory so far from our base, 
		// that by the time they come here we would be able to spawn all our warriors and kill them,
		// - then wait for them to return before spawning our own.
		// Otherwise, if our army is being eaten by the enemies, do this:
		// - If the enemies come to our territory, but to a point,
		// that is so near our base, that by the time we spawn all the warriors, 
		// the enemies would have killed some of ours,
		// - then wait until our warriors are healed (soon as they talk chat-phrases).
		WaitForWarriorsToReturn,
		// For the scenario when our army is chasing the enemy so far, 
		// that it is out of our territory:
		// Evaluate how much damage the enemies have done. 
		// If they have done more than something, 
		// we want them to go back and follow, so that we can hit them back.
		// If the enemies ignored us or escaped from us, 
		//   then we wait for them to return to our territory to fight.
		WaitForWarriorsToHeal,
	}

	//////////////////////////////////////////////////////////////////////////

	protected ERules m_eRules;
	protected Battle m_battle;
	protected ESide m_eOurSide;
	protected EState m_eState;
	
	// Delay between this AI making decisions. They make it more human-like
	protected Phase m_actionPhase = new Phase();
	/// <summary>
	/// Derived from AI strength in the constructor: the maximum delay at strength 0 and the minimum
	/// at strength 1.
	/// </summary>
	protected FixedPoint m_fActionDelay = 1f;
	
	// Wait a bit before starting to work, so that it reacts slower on the beginning
	// and there is some more time to build when the AI is just starting.
	protected FixedPoint m_fDamageDoneToRetreat = 1f;
	/// <summary>
	/// Counts up to the initial delay; attacks are blocked until it is full.
	/// </summary>
	protected Phase m_initialWaitPhase = new Phase();

	//////////////////////////////////////////////////////////////////////////

	public Tactician( Battle match, ESide eOurSide, FixedPoint fAIStrength )
	{
		m_battle = match;
		m_eOurSide = eOurSide;

		m_fActionDelay = MathFixed.Lerp( Global.Consts.Battle.AI.Tactician.ActionDelayMax, Global.Consts.Battle.AI.Tactician.ActionDelayMin, fAIStrength );
	}

	public Tactician.ERules Rules
	{
		get
		{
			return m_eRules;
		}
		set
		{
			// Only a change of rules toggles spawning. SitInCastle and ForceAttacks also stop
			// Update from running the state machine.
			if ( m_eRules != value )
			{
				m_eRules = value;
				switch ( m_eRules )
				{
				case ERules.SitInCastle:
				{
					m_battle.SetSpawningWarriors( m_eOurSide, false );
					break;
				}
				case ERules.ForceAttacks:
				{
					m_battle.SetSpawningWarriors( m_eOurSide, true );
					break;
				}
				}
			}
		}
	}

	//////////////////////////////////////////////////////////////////////////

	protected int GetWarriorsAtHome( bool bWaiting )
	{
		int nTotal = 0;
		if ( m_eOurSide == ESide.Order )
		{
			nTotal += m_battle.God.GetWarriorsInBuildingsCount( EWarrior.Mercenary );
			nTotal += m_battle.God.GetWarriorsInBuildingsCount( EWarrior.Knight );
			nTotal += m_battle.God.GetWarriorsInBuildingsCount( EWarrior.Paladin );
		}
		else
		{
			nTotal += m_battle.God.GetWarriorsInBuildingsCount( EWarrior.Goblin );
			nTotal += m_battle.God.GetWarriorsInBuildingsCount( EWarrior.Orc );
			nTotal += m_battle.God.GetWarriorsInBuildingsCount( EWarrior.Mutant );
		}
		return nTotal;
	}
	
	protected bool EnemiesInOurTerritory( ESide eEnemySide )
	{
		LinkedList< WarriorModel > allEnemyWarriors = m_battle.Game.World.Warriors.List( eEnemySide );
		foreach ( WarriorModel warrior in allEnemyWarriors )
		{
			// Only live ones
			if ( warrior.HealthNow > 0 )
			{
				bool bInSight;
				if ( eEnemySide == ESide.Order )
				{
					// The side of the map is told by the sign of x: Order enemies count as inside
					// when x is above 0, the others when x is below 0.
					bInSight = warrior.Position.x > 0;
				}
				else
				{
					bInSight = warrior.Position.x < 0;
				}
				if ( bInSight )
				{
					return true;
				}
			}
		}
		return false;
	}
	
	protected bool HaveOurWarriorsOnField()
	{
		LinkedList< WarriorModel > allOurWarriors = m_battle.Game.World.Warriors.List( m_eOurSide );
		foreach ( WarriorModel warrior in allOurWarriors )
		{
			// Only live ones
			if ( warrior.HealthNow > 0 )
			{
				return true;
			}
		}
		return false;
	}
	
	protected bool AllWarriorsAtHomeHealthy()
	{
		// Check if any of the warriors are hurt
		foreach ( LevelObjModel keyBuilding in m_battle.Game.World.LevelObjs.List( m_eOurSide ) )
		{
			switch ( keyBuilding.LevelObj )
			{
			case ELevelObj.Castle:
			case ELevelObj.MainCamp:
				{
					foreach ( WarriorInBuilding warriorInBuilding in keyBuilding.Soul.AllWarriorsWaiting.List ) // Only waiting (all are!)
					{
						// Warriors are counted as hurt only while below the threshold and still
						// healing at home.
						FixedPoint fHPPercent = warriorInBuilding.HealthNow / warriorInBuilding.HealthMax;
						// Is our warrior currently healing, if it's damaged
						if ( fHPPercent < Global.Consts.Battle.AI.Tactician.MinHPForHealthyWarrior && warriorInBuilding.HealAtHome > 0 )
						{
							return false;
						}
					}
				}
				break;
			}
		}
		return true;
	}

	protected bool IsHomeLowOnHealth()
	{
		// Is the home so low on health that we just have to go and defend it?
		ELevelObj eKeyBuilding = m_eOurSide == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp;
		LevelObjModel keyBuilding = m_battle.Game.World.LevelObjs.FindFirstLevelObj( eKeyBuilding );
		if ( keyBuilding != null )
		{
			FixedPoint fHPPercent = keyBuilding.HealthNow / keyBuilding.HealthMax;
			return fHPPercent <= Global.Consts.Battle.AI.Tactician.HomeLowOnHP;
		}
		// No key building at all counts as low health.
		return true;
	}

	protected int HaveTotalWarriorsCount()
	{
		// Count Our total possible warrior count (so that others cannot manipulate it)
		int nOurSoldiersCount = 0;
		if ( m_eOurSide == ESide.Order )
		{
			nOurSoldiersCount += m_battle.God.GetWarriorsTotalCount( EWarrior.Mercenary );
			nOurSoldiersCount += m_battle.God.GetWarriorsTotalCount( EWarrior.Knight );
			nOurSoldiersCount += m_battle.God.GetWarriorsTotalCount( EWarrior.Paladin );
		}
		else
		{
			nOurSoldiersCount += m_battle.God.GetWarriorsTotalCount( EWarrior.Goblin );
			nOurSoldiersCount += m_battle.God.GetWarriorsTotalCount( EWarrior.Orc );
			nOurSoldiersCount += m_battle.God.GetWarriorsTotalCount( EWarrior.Mutant );
		}
		return nOurSoldiersCount;
	}
	
	protected FixedPoint GetTotalWarriorsOnFieldHP()
	{
		// Count the total military strength (metric) of the army that is outside our castle
		// But add to that value the total life of all warriors waiting and spawning.
		FixedPoint fTotal = 0;
		LinkedList< WarriorModel > allWarriors = m_battle.Game.World.Warriors.List( m_eOurSide );
		foreach ( WarriorModel warrior in allWarriors )
		{
			fTotal += warrior.HealthNow;
		}
		if ( m_eOurSide == ESide.Order )
		{
			LinkedList< LevelObjModel > allBuildings = m_battle.Game.World.LevelObjs.List( ELevelObj.SlavesCage );
			foreach ( LevelObjModel building in allBuildings )
			{
				foreach ( WarriorInBuilding warrior in building.Soul.AllWarriorsWaiting.List )
				{
					fTotal += warrior.HealthNow;
				}
				foreach ( WarriorInBuilding warrior in building.Soul.AllWarriorsSpawning.List )
				{
					fTotal += warrior.HealthNow;
				}
			}
		}
		return fTotal;
	}
	
	protected FixedPoint GetTotalEnemyBuildingsHP()
	{
		FixedPoint fTotal = 0;
		ESide eEnemySide = ItemDataManager.GetEnemySide( m_eOurSide );
		foreach ( LevelObjModel keyBuilding in m_battle.Game.World.LevelObjs.List( eEnemySide ) )
		{
			fTotal += keyBuilding.HealthNow;
		}
		return fTotal;
	}
	
	//////////////////////////////////////////////////////////////////////////
	
	protected bool IsAttackTooSoon()
	{
		return ! m_initialWaitPhase.IsAtMax();
	}
	
	protected bool IsNowBestTimeToAttack()
	{
		// If it's our time of the day
		EDayTime eORCTimeOfDay = m_eOurSide == ESide.Order ? EDayTime.OrderAttackTime : EDayTime.OrcAttackTime;
		return ! IsAttackTooSoon() && m_battle.BattleTime.CurrentDayTime == eORCTimeOfDay;
	}
	
	protected bool IsNowOKTimeToAttack()
	{
		// Attack at the ending of our day
		EDayTime eEndOfOurDay = m_eOurSide == ESide.Order ? EDayTime.Evening : EDayTime.Daytime;
		bool bIsOppositeTimeOfDay = false;
		// True only in the first part of our closing day phase. The share grows with difficulty;
		// for example, difficulty 2 gives phase values below 0.5.
		bool bIsEndOfTheDay = 
			m_battle.BattleTime.CurrentDayTime == eEndOfOurDay && 
				m_battle.BattleTime.DayTimePhase.Value < m_battle.Game.SharedState.Difficulty * 0.25f;
		return ! IsAttackTooSoon() && ( bIsOppositeTimeOfDay || bIsEndOfTheDay );
	}
	
	protected bool IsEnemyWeak()
	{
		// Evaluate if enemy is weak
		FixedPoint fOurArmyHP = GetTotalWarriorsOnFieldHP();
		FixedPoint fTargetBuildingsHP = GetTotalEnemyBuildingsHP();
		// Consider the enemy weak if the strength of the buildings they have is less than our army
		return fTargetBuildingsHP < fOurArmyHP;
	}

	//////////////////////////////////////////////////////////////////////////

	public void Update( FixedPoint fDeltaTime )
	{
		if ( m_eRules == ERules.SitInCastle || 
		     m_eRules == ERules.ForceAttacks )
		{
			return;
		}
		
		// The initial wait keeps counting even between action ticks.
		m_initialWaitPhase.Increment( fDeltaTime, Global.Consts.Battle.AI.Tactician.InitialDelay );

		if ( m_actionPhase.IncrementCycled( fDeltaTime, m_fActionDelay ) )
		{
			ESide eEnemySide = ItemDataManager.GetEnemySide( m_eOurSide );
			switch ( m_eState )
			{
			case EState.WaitForArmyToAssemble:
			{
				bool bEnemiesAreAroundAndOn = m_battle.Game.World.Warriors.HaveEnemyWarriorsInOurTerritory( eEnemySide );
				int nOurWarriorsStrength = m_battle.God.GetLiveWarriorsTotalStrength( m_eOurSide );
				int nOurSoulsStrength = m_battle.Game.World.DeadWarriorSoulsManager.GetSoulStrength( m_eOurSide );
				// Ready once live strength beats soul strength, or as soon as any troops exist
				// while enemies are inside our territory.
				if ( nOurWarriorsStrength > nOurSoulsStrength ||
				    ( bEnemiesAreAroundAndOn && nOurWarriorsStrength > 0 ) ) // If they have responded to enemy attack, then switch to waiting
				{
					m_eState = EState.WaitToAttack;
				}
				break;
			}
			case EState.WaitToAttack:
			{
				// If there are still buildings they can attack
				bool bEnemyHasBuildingsLeftIfYouWouldBeSoKindAsToAssume = m_battle.Game.World.LevelObjs.HasBuildingsLeft( eEnemySide );
				bool bEnemiesAreAroundAndOn = m_battle.Game.World.Warriors.HaveEnemyWarriorsInOurTerritory( eEnemySide );
				bool bNowIsNicePartOfDay = IsNowBestTimeToAttack() || IsNowOKTimeToAttack();
				// Enemies in our territory trigger an attack at any time; otherwise only NormalAI
				// attacks at a good time of day. In both cases the enemy must have buildings left.
				bool bActuallyGoForAttack = ( bEnemiesAreAroundAndOn ||
					// But ONLY at the right part of day
					( bNowIsNicePartOfDay && m_eRules == ERules.NormalAI ) ) &&
						bEnemyHasBuildingsLeftIfYouWouldBeSoKindAsToAssume;
				
				if ( bActuallyGoForAttack )
				{
					SwitchIntoAttackMode( bNowIsNicePartOfDay );
				}
				break;
			}
			case EState.SpawnWarriorsForAttack:
				{
					int nOurSoldiersAtHomeStaticNumber = GetWarriorsAtHome( false );
					// All troops have left home, so the attack phase has begun.
					if ( nOurSoldiersAtHomeStaticNumber == 0 )
					{
						m_battle.BattleStatistics.PoisonedEnemiesOnThisAttack = 0; // Reset after every attack
						m_eState = EState.WaitToRetreat;
					}
				}
				break;
			case EState.WaitToRetreat:
				{
					// if we have not HURT the enemy yet, just continue waiting for them to follow
					if ( m_battle.God.HealthStatistics( m_eOurSide ).m_fSpawnedHP == 0 )
					{
						m_eState = EState.WaitForArmyToAssemble;
						break;
					}

					FixedPoint fDamageDonePercent = m_battle.God.HealthStatistics( m_eOurSide ).m_fDamageHP / m_battle.God.HealthStatistics( m_eOurSide ).m_fSpawnedHP;
					bool bDamageDoneToAllowRetreat = fDamageDonePercent >= m_fDamageDoneToRetreat;
					bool bEnemiesAreAroundAndOn = m_battle.Game.World.Warriors.HaveEnemyWarriorsInOurTerritory( eEnemySide );
					// We do a general pre-test of the case we might be retreating or coming back to healy soon
					bool bHomeLowOnHP = IsHomeLowOnHealth() && bEnemiesAreAroundAndOn;
					// Decide: should we return or not?
					bool bNowIsNicePartOfDay = IsNowBestTimeToAttack() || IsNowOKTimeToAttack();
					// Operator precedence: && binds tighter than ||, so this reads as (reasons to
					// stay and not enough damage done yet) or home low and threatened.
					bool bShoudNotReturn =
						(( bEnemiesAreAroundAndOn || IsEnemyWeak() ) ||
							// Should we wait until the best time comes?
							(m_eRules == ERules.NormalAI && bNowIsNicePartOfDay) ) &&
							// Should we resist if the home is under attack but it's not time to FINALLY return?
							!bDamageDoneToAllowRetreat ||
							bHomeLowOnHP;
							
					if ( !bShoudNotReturn )
					{
						m_battle.SetSpawningWarriors( m_eOurSide, false );
						if ( bDamageDoneToAllowRetreat && !bHomeLowOnHP )
						{
							m_eState = EState.WaitForWarriorsToReturn;
						}
						else
						{
							m_eState = EState.WaitForWarriorsToHeal;
						}
					}
					break;
				}
			case EState.WaitForWarriorsToReturn:
			{
				if ( ! HaveOurWarriorsOnField() )
				{
					m_eState = EState.WaitForWarriorsToHeal;
				}
			}
				break;
			case EState.WaitForWarriorsToHeal:
			{
				bool bEnemiesAreAroundAndOn = m_battle.Game.World.Warriors.HaveEnemyWarriorsInOurTerritory( eEnemySide );
				bool bHomeLowOnHPAndThreatened = IsHomeLowOnHealth() && bEnemiesAreAroundAndOn;
				
				if ( bHomeLowOnHPAndThreatened )
				{
					SwitchIntoAttackMode( true );
					// Reset to 1 so the retreat rule again requires the full 1.0 damage ratio,
					// matching the starting value.
					m_fDamageDoneToRetreat = 1;
				}
				else if ( ! HaveOurWarriorsOnField() && 
				    AllWarriorsAtHomeHealthy() )
				{
					m_eState = EState.WaitForArmyToAssemble;
				}
			}
				break;
			}
		} // END IsImportantCycled
	}
	
	/// <summary>
	/// Starts spawning and resets the damage statistics that later decide the retreat. The
	/// threshold is set from how many troops are at home.
	/// </summary>
	protected void SwitchIntoAttackMode( bool bNowIsBestTimeToAttack )
	{
		// Go for attack
		m_battle.SetSpawningWarriors( m_eOurSide, true );
		
		m_eState = EState.SpawnWarriorsForAttack;
		// Include the number of troops we have that are not mobilized (their HP)
		m_battle.God.HealthStatistics( m_eOurSide ).m_fSpawnedHP = GetTotalWarriorsOnFieldHP();
		m_battle.God.HealthStatistics( m_eOurSide ).m_fDamageHP = 0;
		
		if ( bNowIsBestTimeToAttack )
		{
			int nOurForcesAtHomeWaiting = GetWarriorsAtHome( true );
			// If too little soldiers at home, resist even more
	if ( nOurForcesAtHomeWaiting <= 4 )
			{
				m_fDamageDoneToRetreat = Global.Consts.Battle.AI.Tactician.DamageDoneToRetreatLow;
			}
	else if ( nOurForcesAtHomeWaiting <= 7 )
			{
				m_fDamageDoneToRetreat = Global.Consts.Battle.AI.Tactician.DamageDoneToRetreatHigh;
			}
			else
			{
				// Get a random value between these 2 values
				m_fDamageDoneToRetreat = UnityEngine.Random.Range( Global.Consts.Battle.AI.Tactician.DamageDoneToRetreatLow.ToFloat(), 1 );
			}
		}
		else
		{
			m_fDamageDoneToRetreat = Global.Consts.Battle.AI.Tactician.DamageDoneToRetreatDefault;
		}
	}
}
