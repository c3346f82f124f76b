/*
 * Tracks the souls left by dead warriors, moves them each tick, draws them as particles and hands
 * them back to their home building for resurrection. SpawnNewSoul adds a soul and raises the
 * per-side strength and per-type counts. ReserveSoulForResurrect moves a ready soul out of the
 * active list into a per-building reservation, and ResurrectReservedSoul later restores the
 * warrior through the battle's God and lowers the counts. Per-side speed multipliers come from the
 * main building level and are pushed to live souls whenever that level changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class DeadWarriorSoulsManager
{
	protected Battle m_battle;
	/// <summary>
	/// Null when the Souls object has no ParticleSystem; then NotReady is true and SpawnNewSoul and
	/// Update do nothing.
	/// </summary>
	protected ParticleSystem m_soulsParticleSystem;

	protected List<DeadWarriorSoul> m_allSouls = new List<DeadWarriorSoul>();
	/// <summary>
	/// At most one reserved soul per building; souls here are out of m_allSouls but still included
	/// in both count dictionaries until resurrected or dropped.
	/// </summary>
	protected Dictionary<LevelObjModel, DeadWarriorSoul> m_soulsForResurrect = new Dictionary<LevelObjModel, DeadWarriorSoul>(2);
	/// <summary>
	/// Weighted sum per side: 1 for Mercenary or Goblin, 2 for Knight or Orc, 4 for Paladin or
	/// Mutant, so one dead Knight plus one dead Paladin gives Order 6.
	/// </summary>
	protected Dictionary<ESide, int> m_soulsStrengthCount = new Dictionary<ESide, int>(2);
	/// <summary>
	/// Keyed only by the six types seeded in the constructor; indexing any other type throws.
	/// </summary>
	protected Dictionary<EWarrior, int> m_soulsCount = new Dictionary<EWarrior, int>(6);
	

	/// <summary>
	/// Filled by UpdateMainBuildingLevel; SpawnNewSoul reads it by side, so a side needs an entry
	/// before its first soul spawns.
	/// </summary>
	protected Dictionary<ESide, FixedPoint> m_soulSpeedMultDict = new Dictionary<ESide, FixedPoint>();

	//-------------------------------------------------------------------------
	public DeadWarriorSoulsManager(Battle battle)
	{
		m_battle = battle;
		
		GameObject soulsGameObject = GameObject.Find("Souls");
		m_soulsParticleSystem = soulsGameObject.GetComponent<ParticleSystem>();
		soulsGameObject.transform.position = Vector3.zero;

		// Seeds the speed multiplier for each side whose main building exists; a side with no such
		// building gets no entry.
		UpdateMainBuildingLevel(ELevelObj.Castle);
		UpdateMainBuildingLevel(ELevelObj.MainCamp);

		m_soulsStrengthCount.Add(ESide.Order, 0);
		m_soulsStrengthCount.Add(ESide.Chaos, 0);

		m_soulsCount.Add(EWarrior.Mercenary, 0);
		m_soulsCount.Add(EWarrior.Knight, 0);
		m_soulsCount.Add(EWarrior.Paladin, 0);

		m_soulsCount.Add(EWarrior.Goblin, 0);
		m_soulsCount.Add(EWarrior.Orc, 0);
		m_soulsCount.Add(EWarrior.Mutant, 0);
	}

	/// <summary>
	/// Returns the live list, not a copy; it holds active souls only, reserved ones excluded.
	/// </summary>
	public List<DeadWarriorSoul> List { get { return m_allSouls; } }

	//-------------------------------------------------------------------------
	public int GetSoulStrength(ESide eSide)
	{
		return m_soulsStrengthCount[eSide];
	}
	

	/// <summary>
	/// Scans active souls in spawn order and returns the first of the given type, or the zero
	/// vector when there is none; reserved souls are never found.
	/// </summary>
	public FixedVector3 GetFirstDeadWarriorSoulPos(EWarrior eWarrior)
	{
		foreach (DeadWarriorSoul deadSoul in m_allSouls)
		{
			if (deadSoul.WarriorData.Warrior == eWarrior)
			{
				return deadSoul.Position;
			}
		}

		return (FixedVector3)Vector3.zero;
	}

	public int GetSoulsCount(EWarrior eWarrior)
	{
		// Unknown has no key in m_soulsCount, so it is answered here instead of reaching the
		// indexer.
		if (eWarrior == EWarrior.Unknown)
		{
			return 0;
		}
		return m_soulsCount[eWarrior];
	}
	
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	public void MakeSureToNotUse(WarriorSoul warriorSoul)
	{
		// Forwards to every active soul; reserved souls are not visited.
		foreach (DeadWarriorSoul deadWarriorSoul in m_allSouls)
		{
			deadWarriorSoul.MakeSureToNotUse(warriorSoul);
		}
	}

	/// <summary>
	/// Drops the building's reservation and every active soul whose home is that building, lowering
	/// the counts for each.
	/// </summary>
	public void MakeSureToNotUse(LevelObjModel building)
	{
		if (m_soulsForResurrect.ContainsKey(building))
		{
			// The reserved soul is already out of m_allSouls, so its counts are lowered here and
			// the pass below will not touch it.
			RemoveSoulFromLists(m_soulsForResurrect[building]);
			m_soulsForResurrect.Remove(building);
		}

		// The soul list is filtered and the strength and type counts are reduced to match.
		foreach (DeadWarriorSoul deadSoul in m_allSouls)
		{
			if (deadSoul.WarriorData.Home == building)
			{
				RemoveSoulFromLists(deadSoul);
			}
		}
		// Removal waits until after the loop because removing from m_allSouls inside the foreach
		// would invalidate its enumerator.
		m_allSouls.RemoveAll((soul) => soul.WarriorData.Home == building);
	}

	//-------------------------------------------------------------------------
	public WarriorInBuilding GetWarriorAboutToResurrect(LevelObjModel building)
	{
		// Gives the warrior data of the reserved soul, or null when the building has no
		// reservation.
		if (m_soulsForResurrect.ContainsKey(building))
		{
			DeadWarriorSoul soul = m_soulsForResurrect[building];
			return soul.WarriorData;
		}

		return null;
	}

	/// <summary>
	/// Returns true if the building already has a reservation; otherwise reserves the first active
	/// soul that is ready and belongs to the building, disposing its body.
	/// </summary>
	public bool ReserveSoulForResurrect(LevelObjModel building)
	{
		if (m_soulsForResurrect.ContainsKey(building))
		{
			return true;
		}
		
		foreach (DeadWarriorSoul soul in m_allSouls)
		{
			if (soul.ReadyToResurrect() && soul.WarriorData.Home == building)
			{
				soul.DisposeBody();

				m_soulsForResurrect.Add(building, soul);
				// Removing inside the foreach works only because the method returns before the
				// enumerator advances again.
				m_allSouls.Remove(soul);

				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Reverses the increments made in SpawnNewSoul with the same weights; the soul itself is not
	/// taken out of any collection here.
	/// </summary>
	protected void RemoveSoulFromLists(DeadWarriorSoul soul)
	{
		switch (soul.WarriorData.Warrior)
		{
			case EWarrior.Mercenary:
				m_soulsStrengthCount[ESide.Order] -= 1;
				break;
			
			case EWarrior.Knight:
				m_soulsStrengthCount[ESide.Order] -= 2;
				break;
			
			case EWarrior.Paladin:
				m_soulsStrengthCount[ESide.Order] -= 4;
				break;
			
			case EWarrior.Goblin:
				m_soulsStrengthCount[ESide.Chaos] -= 1;
				break;
			
			case EWarrior.Orc:
				m_soulsStrengthCount[ESide.Chaos] -= 2;
				break;
			
			case EWarrior.Mutant:
				m_soulsStrengthCount[ESide.Chaos] -= 4;
				break;
		}

		m_soulsCount[soul.WarriorData.Warrior] -= 1;
	}

	/// <summary>
	/// Requires a reservation for the building; the dictionary indexer throws otherwise.
	/// </summary>
	public void ResurrectReservedSoul(LevelObjModel building)
	{
		DeadWarriorSoul soul = m_soulsForResurrect[building];
		m_soulsForResurrect.Remove(building);
		
		ESide eSide = ItemDataManager.GetWarriorSide(soul.WarriorData.Warrior);
		// The warrior comes back at full health.
		soul.WarriorData.HealthNow = soul.WarriorData.HealthMax;

		// The battle decides, per side, whether a controllable warrior is also added, and that
		// flag is passed on to AddWarriorToBuilding.
		bool needAddControllableWarriorToSide = m_battle.ShouldSpawnWarriors(eSide);
		
		m_battle.God.AddWarriorToBuilding(soul.WarriorData.Home, soul.WarriorData, 
			needAddControllableWarriorToSide);
		if (soul.WarriorData.Home != null)
		{
			m_battle.God.RegisterNewWarriorCreated(soul.WarriorData.Warrior);
		}
		
		// Counts drop only now, so between reservation and resurrection the soul still adds to the
		// strength and type totals.
		RemoveSoulFromLists(soul);
	}


	//-------------------------------------------------------------------------
	public bool NotReady() { return m_soulsParticleSystem == null; }

	public void UpdateMainBuildingLevel(ELevelObj eLevelObj)
	{
		// With no building of this type there is no level to read, and the side's multiplier keeps
		// its previous value.
		if (m_battle.Game.World.LevelObjs.List(eLevelObj).Count == 0)
		{
			return;
		}
		
		ESide eSide = ItemDataManager.GetLevelObjSide(eLevelObj);
		// Only the first building of the type in the world list sets the level.
		int level = m_battle.Game.World.LevelObjs.List(eLevelObj).First.Value.Soul.Level;

		// The level-up factor is raised to level minus one and then multiplied by the side's base
		// factor: level 1 gives the base factor alone, and level 3 with factor f gives f squared
		// times the base.
		FixedPoint speedMult = MathFixed.Pow(
			Global.Consts.Battle.Warriors.Souls.MainBuildingLevelUpSpeedMult,
			level - 1);
		speedMult *= eSide == ESide.Order ?
			Global.Consts.Battle.Warriors.Souls.OrderSoulSpeedMult : Global.Consts.Battle.Warriors.Souls.ChaosSoulSpeedMult;

		m_soulSpeedMultDict[eSide] = speedMult;
		
		// Active souls of the side take the new speed at once; reserved souls are not in this
		// list.
		foreach (DeadWarriorSoul deadSoul in m_allSouls)
		{
			EWarrior eWarrior = deadSoul.WarriorData.Warrior;
			ESide soulSide = ItemDataManager.GetWarriorSide(eWarrior);
			
			if (soulSide == eSide)
			{
				deadSoul.UpdateSpeed(speedMult);
			}
		}
	}

	protected bool CanSpawnNewSoul(WarriorInBuilding warriorData)
	{
		// A soul is spawned only for a warrior whose home building exists and has health above
		// zero.
		bool canRevive = warriorData.Home != null && warriorData.Home.HealthNow > (FixedPoint)0;
		return canRevive;
	}


	public DeadWarriorSoul SpawnNewSoul(FixedVector3 vPosition, WarriorInBuilding warriorData, WarriorSoul deadSoul)
	{
		if (NotReady() || !CanSpawnNewSoul(warriorData))
		{
			return null;
		}

		DeadWarriorSoul newDeadSoul = new DeadWarriorSoul();
		// Builds a new vector from the components, so the soul does not hold the caller's vector
		// object.
		FixedVector3 vResPos = new FixedVector3(vPosition.x, vPosition.y, vPosition.z);
	
		ESide eSide = ItemDataManager.GetWarriorSide(warriorData.Warrior);
		// Throws if UpdateMainBuildingLevel never set an entry for this side.
		FixedPoint speedMult = m_soulSpeedMultDict[eSide];

		newDeadSoul.Init(vResPos, warriorData, deadSoul, m_battle.ItemManager, speedMult);
		
		// Uses the same weights as RemoveSoulFromLists; the two must stay in step or the strength
		// totals drift.
		switch(warriorData.Warrior)
		{
			case EWarrior.Mercenary:
				m_soulsStrengthCount[ESide.Order] += 1;
				break;
			case EWarrior.Knight:
				m_soulsStrengthCount[ESide.Order] += 2;
				break;
			case EWarrior.Paladin:
				m_soulsStrengthCount[ESide.Order] += 4;
				break;
			
			case EWarrior.Goblin:
				m_soulsStrengthCount[ESide.Chaos] += 1;
				break;
			case EWarrior.Orc:
				m_soulsStrengthCount[ESide.Chaos] += 2;
				break;
			case EWarrior.Mutant:
				m_soulsStrengthCount[ESide.Chaos] += 4;
				break;
		}
		
		m_soulsCount[warriorData.Warrior] += 1;

		m_allSouls.Add(newDeadSoul);
		
		return newDeadSoul;
	}

	
	
	//-------------------------------------------------------------------------
	public void Update(FixedPoint fDeltaTime)
	{
		if (NotReady())
		{
			return;
		}

		// Collects the level-object souls that the soul updates report, and checks them only after
		// every soul has moved.
		List<LevelObjSoul> objSoulsThatNeedAnUpdate = new List<LevelObjSoul>();

		foreach (DeadWarriorSoul curSoul in m_allSouls)
		{
			curSoul.Update(fDeltaTime, objSoulsThatNeedAnUpdate);
		}

		foreach (LevelObjSoul soul in objSoulsThatNeedAnUpdate)
		{
			soul.CheckForPossibilityToResurrect(false);
		}

		// The dim factor is 0.5 while the active camera forces a dimmed GUI, and 1 otherwise.
		FixedPoint dimAlpha = m_battle.Game.World.ActiveCamera.ForceDimGUI ? (FixedPoint)0.5f : (FixedPoint)1f;

		Color32 orderSoulTextColor = Global.Math.Dim(new Color32(32, 205, 255, 255), dimAlpha);
		Color32 chaosSoulTextColor = Global.Math.Dim(new Color32(205, 33, 23, 255), dimAlpha);

		// Rebuilt on every call with one particle per active soul, replacing the whole particle
		// set.
		ParticleSystem.Particle[] soulParticles = new ParticleSystem.Particle[m_allSouls.Count];

		for (int i = 0, len = m_allSouls.Count; i < len; i++)
		{
			DeadWarriorSoul deadSoul = m_allSouls[i];

			// Swaps y and z, the same mapping Entity3D.Position uses from game coordinates to
			// Unity coordinates.
			FixedVector3 soulPos =
				new FixedVector3(
					deadSoul.Position.x,
					deadSoul.Position.z,
					deadSoul.Position.y);

			soulParticles[i].position = soulPos.ToVector3();
			// Each particle gets lifetime 1; the set is overwritten on every Update call.
			soulParticles[i].lifetime = 1f;
			
			ESide eSide = ItemDataManager.GetWarriorSide(deadSoul.WarriorData.Warrior);
			soulParticles[i].color = eSide == ESide.Order ?
				orderSoulTextColor : chaosSoulTextColor;
			
			soulParticles[i].size = deadSoul.Size.ToFloat();
		}

		m_soulsParticleSystem.SetParticles(soulParticles, m_allSouls.Count);
	}
}
