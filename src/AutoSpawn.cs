/*
 * Converts the AutoSpawnWarriors components on AutoSpawn-tagged scene objects into SpawnData
 * entries in Init. On each Update tick it then counts down every entry's timers and spawns that
 * entry's warrior at a random point along its line. Init must run before Update, which reads
 * m_battle and m_allSpawnData. Each spawned warrior gets the entry's level, multipliers, attack
 * behaviour and optional material or texture. Spawning happens only while the side's Castle or
 * MainCamp exists with health above zero.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Tag: AutoSpawn
/// </summary>
[Obfuscation(ApplyToMembers = false)]
public class AutoSpawn
{
	protected Battle	m_battle;

	/// <summary>
	/// Per-component settings; Update counts the three timers down in place, so entries are runtime
	/// state as well as configuration.
	/// </summary>
	protected class
	SpawnData
	{
		public EWarrior m_eWarrior = EWarrior.Unknown;
		public ESide	m_eSide;

		public FixedPoint	m_fDelayBeforeSpawning	= (FixedPoint)0.5f;
		public FixedPoint	m_fSpawnFrequency		= (FixedPoint)1.0f;
		public FixedPoint	m_fSpawnDuration		= (FixedPoint)0;

		public FixedVector3 m_vSpawnFrom;
		public FixedVector3 m_vSpawnTo;

		public int	m_nLevel = 1;

		public Phase	m_spawnPhase = new Phase();

		public FixedPoint m_fScaleMult		= (FixedPoint)1;
		public FixedPoint m_fHealthMult		= (FixedPoint)1;
		public FixedPoint m_fDamageMult		= (FixedPoint)1;
		public FixedPoint m_fHealAtHome		= (FixedPoint)Global.Consts.Battle.Warriors.AllWarriorsHealHP;

		public Texture2D m_customSkinTexture;
		public Material m_customMaterial;

		public bool m_bForceAttack		= true;
	};

	protected List<SpawnData>	m_allSpawnData = new List<SpawnData>();

	public
	AutoSpawn()
	{
	}

	public void Init(Battle match)
	{
		m_battle = match;

		GameObject[]	autoSpawnArray = GameObject.FindGameObjectsWithTag("AutoSpawn");

		if (autoSpawnArray.Length == 0)
		{
			// ok, the feature is not used, all is fine
			return;
		}

		// Each component with a known warrior yields its own entry; components left at
		// EWarrior.Unknown are ignored.
		foreach (GameObject autoSpawnGO in autoSpawnArray)
		{
			AutoSpawnWarriors[]	autoSpawnArray2 = autoSpawnGO.GetComponents<AutoSpawnWarriors>();

			foreach (AutoSpawnWarriors autoSpawn in autoSpawnArray2)
			{
				if (autoSpawn.m_Warrior != EWarrior.Unknown)
				{
					SpawnData	spawnData = new SpawnData();

					spawnData.m_eSide = ItemDataManager.GetWarriorSide(autoSpawn.m_Warrior);
					spawnData.m_eWarrior = autoSpawn.m_Warrior;

					// Seconds are scaled by 1000, the same factor applied to the tick in Update. A
					// duration of 0 becomes FixedPoint.MaxValue, so that entry effectively never
					// stops.
					spawnData.m_fDelayBeforeSpawning = (FixedPoint)(autoSpawn.m_DelayBeforeSpawning * 1000.0f);
					spawnData.m_fSpawnFrequency = (FixedPoint)(autoSpawn.m_SpawnFrequency * 1000.0f);
					spawnData.m_fSpawnDuration = autoSpawn.m_SpawnDuration == 0 ? FixedPoint.MaxValue : (FixedPoint)(autoSpawn.m_SpawnDuration * 1000.0f);

					// The two ends lie on the object's local z axis, half the width either side of
					// its origin, so width 4 gives local z = +2 and z = -2; y is then zeroed on
					// both.
					spawnData.m_vSpawnFrom = (FixedVector3)autoSpawnGO.transform.TransformPoint(0, 0, +autoSpawn.m_SpawnWidth / 2);
					spawnData.m_vSpawnFrom.y = (FixedPoint)0;
					spawnData.m_vSpawnTo = (FixedVector3)autoSpawnGO.transform.TransformPoint(0, 0, -autoSpawn.m_SpawnWidth / 2);
					spawnData.m_vSpawnTo.y = (FixedPoint)0;

					// Clamped to 1..4 and rounded, so 2.6 becomes 3 and 7 becomes 4.
					spawnData.m_nLevel = Mathf.RoundToInt(Mathf.Clamp(autoSpawn.m_Level, 1, 4));
					spawnData.m_fScaleMult = (FixedPoint)autoSpawn.m_ScaleMult;
					spawnData.m_fHealthMult = (FixedPoint)autoSpawn.m_HealthMult;
					spawnData.m_fDamageMult = (FixedPoint)autoSpawn.m_DamageMult;
					spawnData.m_fHealAtHome = (FixedPoint)autoSpawn.m_HealAtHome;
					spawnData.m_customMaterial = autoSpawn.m_customMaterial;
					spawnData.m_customSkinTexture = autoSpawn.m_CustomSkinTexture;
					spawnData.m_bForceAttack = autoSpawn.m_ForceAttack;

					m_allSpawnData.Add(spawnData);
				}
			}
		}
	}

	/// <summary>
	/// True if any entry names this warrior, even one whose duration has already run out.
	/// </summary>
	public bool CanSpawn(EWarrior eWarrior)
	{
		foreach (SpawnData spawnData in m_allSpawnData)
		{
			if (spawnData.m_eWarrior == eWarrior)
			{
				return true;
			}
		}

		return false;
	}

	public void Update(FixedPoint fDeltaTime)
	{
		FixedPoint	fRealDeltaTime = fDeltaTime * (FixedPoint)1000 / ((FixedPoint)Global.Consts.Battle.Time.DayTimesPerDay * Global.Consts.Battle.Time.DayTimeDuration);

		foreach (SpawnData spawnData in m_allSpawnData)
		{
			bool	bPerformSpawn = false;

			// The duration also runs during the initial delay, and all spawning stops once it
			// reaches zero. Min makes the delay land exactly on 0, which fires the first spawn on
			// that tick; later spawns come from m_spawnPhase.
			if (spawnData.m_fSpawnDuration > 0)
			{
				spawnData.m_fSpawnDuration -= MathFixed.Min(spawnData.m_fSpawnDuration, fRealDeltaTime);

				if (spawnData.m_fDelayBeforeSpawning > 0)
				{
					spawnData.m_fDelayBeforeSpawning -= MathFixed.Min(spawnData.m_fDelayBeforeSpawning, fRealDeltaTime);

					if (spawnData.m_fDelayBeforeSpawning == 0)
					{
						bPerformSpawn = true;
					}
				}
				else if (spawnData.m_spawnPhase.IncrementCycled(fRealDeltaTime, spawnData.m_fSpawnFrequency))
				{
					bPerformSpawn = true;
				}
			}


			if (bPerformSpawn)
			{
				ESide			eSide = spawnData.m_eSide == ESide.Unknown ? ItemDataManager.GetWarriorSide(spawnData.m_eWarrior) : spawnData.m_eSide;
				ELevelObj		spawnBuildingType = eSide == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp;
				LevelObjModel	spawnBuilding = m_battle.Game.World.LevelObjs.FindFirstLevelObj(spawnBuildingType);

				// do not spawn anything if the building is gone
				if (spawnBuilding == null || spawnBuilding.HealthNow <= 0)
				{
					return;
				}

				// Picks a random position on the segment. Because y was zeroed in Init, the swap
				// below turns, for example, (3, 0, 5) into (3, 5, 0).
				FixedVector3	vSpawnPos = FixedVector3.Lerp(spawnData.m_vSpawnFrom, spawnData.m_vSpawnTo, (FixedPoint)(Random.value));

				// switch Y and Z coords
				FixedPoint	fTemp = vSpawnPos.z;
				vSpawnPos.z = vSpawnPos.y;
				vSpawnPos.y = fTemp;

				// force such warriors to go to the battlefield
				WarriorModel	warriorModel = m_battle.God.SpawnWarriorInFieldNow(spawnData.m_eWarrior, vSpawnPos);
				WarriorSoul		warriorSoul = warriorModel.Soul;

				warriorSoul.ForceAttack = spawnData.m_bForceAttack;

				// Force-attacking warriors lose their home. Others are registered with God and
				// sent home at once if their side should not be spawning.
				if (warriorSoul.ForceAttack)
				{
					warriorSoul.Home = null;
				}
				else
				{
					m_battle.God.RegisterNewWarriorCreated(spawnData.m_eWarrior);

					if (!m_battle.ShouldSpawnWarriors(warriorModel.Side))
					{
						// force return home if needed
						warriorSoul.ReturnHomeNow();
					}
				}

				warriorSoul.Level = spawnData.m_nLevel;

				warriorSoul.CustomScaleMult = spawnData.m_fScaleMult;
				warriorSoul.CustomDamagMult = spawnData.m_fDamageMult;
				warriorSoul.CustomHealthMult = spawnData.m_fHealthMult;
				warriorSoul.HealAtHome = spawnData.m_fHealAtHome;

				// Stats are rebuilt only after the level and multipliers are set, and health is
				// then refilled to the new HealthMax.
				warriorSoul.UpdateLevelStats();

				warriorModel.HealthNow = warriorModel.HealthMax;

				// reset animation speeds
				m_battle.God.ResetWarriorAnimationSpeeds(warriorModel);

				if (spawnData.m_customMaterial != null)
				{
					warriorModel.SetMaterial(spawnData.m_customMaterial);
				}

				if (spawnData.m_customSkinTexture != null)
				{
					warriorModel.SetTexture(spawnData.m_customSkinTexture);
				}
			}
		}
	}
};
