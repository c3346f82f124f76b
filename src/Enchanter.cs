/*
 * Chooses which enchantment the AI buys next and which of its own buildings to cast it on. Each
 * decision runs RecalculateImportance, which asks CollectAllImprovementOptions for scored
 * candidate buildings for every enchantment added through AddEnchantment. It draws one target per
 * enchantment by weighted random choice. ChooseWhatToBuyAndWhere may then decide to buy nothing,
 * or it draws an enchantment weighted by its summed importance. Candidate scores come from the
 * Prefer* evaluators, which turn health ratio and attacker count into a value that
 * CollectAllBuildings multiplies by a per-case weight.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// AI support
/// </summary>
public class Enchanter : Strategist
{
	public void Init(Battle battle, FixedPoint fStrengthOfAI)
	{
		m_battle = battle;
		m_marketplace = battle.BattleGUI.Marketplace;

		// Spending speed falls from 6 at strength 0 to 2 at strength 1, with ±10% random jitter;
		// strength 0.5 gives a base of 4.
		FixedPoint	fSpendingSpeed = MathFixed.Lerp((FixedPoint)6, (FixedPoint)2, fStrengthOfAI) * (FixedPoint)Random.Range(0.9f, 1.1f);

		Init(battle, fStrengthOfAI, fSpendingSpeed);
	}

	public void AddEnchantment(EEnchantment eEnchantment)
	{
		EnchantmentData		enchantmentData = new EnchantmentData();

		enchantmentData.m_eEnchantment = eEnchantment;
		enchantmentData.m_fImportance = (FixedPoint)0;

		// This is overwritten on every call, so only the side of the last added enchantment is
		// used for all building lookups.
		m_eSide = ItemDataManager.GetEnchantSide(eEnchantment);

		m_allEnchantmentsData.Add(enchantmentData);
	}

	/// <summary>
	/// One scored candidate building; its importance is positive because CollectAllBuildings drops
	/// zero scores.
	/// </summary>
	public class
	ImprovementOption
	{
		public LevelObjModel	m_building;
		public FixedPoint		m_fImportance;
	};

	/// <summary>
	/// Selects which building types CollectAllBuildings keeps; the switch there defines the members
	/// of each group.
	/// </summary>
	protected enum EBuildingGroup
	{
		Order_Production,
		Order_FiringEnabledBuildings,
		Order_Any,
		Chaos_MainCamp,
		Chaos_Production,
		Chaos_Towers,
		Chaos_Any,
	}

	protected delegate FixedPoint	ImportanceEvaluator(LevelObjModel building);

	/// <summary>
	/// Skips the side's buildings that are already enchanted, outside the group, or not in an
	/// allowed state. A building's score is the largest evaluator result times the weight at the
	/// same index, so there must be at least as many weights as evaluators. For example, results
	/// 0.25 and 0 with weights 600 and 10000 give 150. Only positive scores are kept, and each is
	/// added to rfTotalImportance, which RecalculateImportance zeroes beforehand.
	/// </summary>
	protected List<ImprovementOption>	CollectAllBuildings(EBuildingGroup eBuildingGroup, List<ELevelObjState> validStateList, ImportanceEvaluator[] importanceEvaluatorsArray, FixedPoint[] importanceMultArray, ref FixedPoint rfTotalImportance)
	{
		List<ImprovementOption>		improvementOptionList = new List<ImprovementOption>();
		WorldLevelObjManager		buildingList = m_battle.Game.World.LevelObjs;

		foreach (LevelObjModel building in buildingList.List(m_eSide))
		{
			if (building.Soul.Enchantment != EEnchantment.Unknown)
			{
				continue;
			}

			switch (eBuildingGroup)
			{
			case EBuildingGroup.Order_Production:
				if ((building.LevelObj != ELevelObj.Cottage) && (building.LevelObj != ELevelObj.Temple) && (building.LevelObj != ELevelObj.Castle))
				{
					continue;
				}
				break;
			case EBuildingGroup.Order_FiringEnabledBuildings:
				if ((building.LevelObj != ELevelObj.GuardTower) && (building.LevelObj != ELevelObj.CannonTower))
				{
					continue;
				}
				break;
			case EBuildingGroup.Order_Any:
				if (ItemDataManager.GetLevelObjSide(building.LevelObj) != ESide.Order)
				{
					continue;
				}
				break;
			case EBuildingGroup.Chaos_MainCamp:
				if (building.LevelObj != ELevelObj.MainCamp)
				{
					continue;
				}
				break;
			case EBuildingGroup.Chaos_Production:
				if ((building.LevelObj != ELevelObj.Slaughterhouse) && (building.LevelObj != ELevelObj.MainCamp))
				{
					continue;
				}
				break;
			case EBuildingGroup.Chaos_Towers:
				if ((building.LevelObj != ELevelObj.ScoutTower) && (building.LevelObj != ELevelObj.PoisonTower))
				{
					continue;
				}
				break;
			case EBuildingGroup.Chaos_Any:
				if (ItemDataManager.GetLevelObjSide(building.LevelObj) != ESide.Chaos)
				{
					continue;
				}
				break;
			}

			if (!validStateList.Contains(building.Soul.LevelObjState))
			{
				continue;
			}

			FixedPoint	fDistance = 0;

			for (int nIndex = 0; nIndex < importanceEvaluatorsArray.Length; nIndex++)
			{
				FixedPoint	fValue = importanceEvaluatorsArray[nIndex](building) * importanceMultArray[nIndex];

				fDistance = MathFixed.Max(fDistance, fValue);
			}

			if (fDistance > 0)
			{
				ImprovementOption	improvementOption = new ImprovementOption();

				improvementOption.m_building = building;
				improvementOption.m_fImportance = fDistance;

				improvementOptionList.Add(improvementOption);

				rfTotalImportance += fDistance;
			}
		}

		return improvementOptionList;
	}

	/// <summary>
	/// Maps health ratio 0.8..1 onto 0..1, so 0.9 gives 0.5, and multiplies by attackers over five,
	/// capped at 1. The product is squared, so full health with 2 attackers gives 0.4² = 0.16.
	/// </summary>
	protected FixedPoint	PreferHealthyAndUnderAttack(LevelObjModel building)
	{
		FixedPoint	fHealthRatio = building.HealthNow / building.HealthMax;
		FixedPoint	fDamaged01 = MathFixed.InverseLerp((FixedPoint)0.8f, (FixedPoint)1.0f, fHealthRatio);

		int			nWarriorsAttacking = building.WarriorsAttackingCount;
		FixedPoint	fAttacking01 = (FixedPoint)Mathf.Clamp01(nWarriorsAttacking / 5.0f);

		FixedPoint	f01 = fDamaged01 * fAttacking01;

		f01 *= f01;

		return f01;
	}

	/// <summary>
	/// Same shape, but damage counts: ratio 0.8 maps to 0 and 0.3 to 1. A ratio of 0.55 with five
	/// or more attackers scores 0.5² = 0.25.
	/// </summary>
	protected FixedPoint	PreferDamagedAndUnderAttack(LevelObjModel building)
	{
		FixedPoint	fHealthRatio = building.HealthNow / building.HealthMax;
		FixedPoint	fDamaged01 = MathFixed.InverseLerp((FixedPoint)0.8f, (FixedPoint)0.3f, fHealthRatio);

		int			nWarriorsAttacking = building.WarriorsAttackingCount;
		FixedPoint	fAttacking01 = (FixedPoint)Mathf.Clamp01(nWarriorsAttacking / 5.0f);

		FixedPoint	f01 = fDamaged01 * fAttacking01;

		f01 *= f01;

		return f01;
	}

	/// <summary>
	/// Health-only variant with no attacker factor: ratio 0.9 maps to 0.5, which squares to 0.25.
	/// </summary>
	protected FixedPoint	PreferHealthyBuildings(LevelObjModel building)
	{
		FixedPoint	fHealthRatio = building.HealthNow / building.HealthMax;
		FixedPoint	fDamaged01 = MathFixed.InverseLerp((FixedPoint)0.8f, (FixedPoint)1.0f, fHealthRatio);
		FixedPoint	f01 = fDamaged01 * fDamaged01;

		return f01;
	}

	/// <summary>
	/// Uses a wider band than PreferHealthyAndUnderAttack, mapping ratio 0.5 to 0 and 1 to 1. A
	/// ratio of 0.75 with five attackers gives 0.25.
	/// </summary>
	protected FixedPoint	PreferSomewhatHealthyAndUnderAttack(LevelObjModel building)
	{
		FixedPoint	fHealthRatio = building.HealthNow / building.HealthMax;
		FixedPoint	fDamaged01 = MathFixed.InverseLerp((FixedPoint)0.5f, (FixedPoint)1.0f, fHealthRatio);

		int			nWarriorsAttacking = building.WarriorsAttackingCount;
		FixedPoint	fAttacking01 = (FixedPoint)Mathf.Clamp01(nWarriorsAttacking / 5.0f);

		FixedPoint	f01 = fDamaged01 * fAttacking01;

		f01 *= f01;

		return f01;
	}

	/// <summary>
	/// Nonzero only for a Castle or MainCamp with at least one attacker. Ratio 0.5 maps to 0 and 0
	/// to 1, then the result is cubed, so 0.25 gives 0.125, which a weight of 10000 turns into
	/// 1250.
	/// </summary>
	protected FixedPoint	PreferRescueMainBuilding(LevelObjModel building)
	{
		FixedPoint	f01 = (FixedPoint)0;

		if ((building.LevelObj == ELevelObj.MainCamp) || (building.LevelObj == ELevelObj.Castle))
		{
			int	nWarriorsAttacking = building.WarriorsAttackingCount;

			if (nWarriorsAttacking > 0)
			{
				FixedPoint	fHealthRatio = building.HealthNow / building.HealthMax;
				FixedPoint	fDamaged01 = MathFixed.InverseLerp((FixedPoint)0.5f, (FixedPoint)0, fHealthRatio);

				f01 = fDamaged01 * fDamaged01 * fDamaged01;
			}
		}

		return f01;
	}

	/// <summary>
	/// Like PreferRescueMainBuilding, but with no attacker check and over the full range: ratio 0.5
	/// maps to 0.5, which cubes to 0.125.
	/// </summary>
	protected FixedPoint	PreferDamagedMainBuilding(LevelObjModel building)
	{
		FixedPoint	f01 = (FixedPoint)0;

		if ((building.LevelObj == ELevelObj.MainCamp) || (building.LevelObj == ELevelObj.Castle))
		{
			FixedPoint	fHealthRatio = building.HealthNow / building.HealthMax;
			FixedPoint	fDamaged01 = MathFixed.InverseLerp((FixedPoint)1.0f, (FixedPoint)0, fHealthRatio);

			f01 = fDamaged01 * fDamaged01 * fDamaged01;
		}

		return f01;
	}

	/// <summary>
	/// Ratio 0.7 maps to 0 and 0 maps to 1, then the result is squared, so a building at 35% health
	/// scores 0.25.
	/// </summary>
	protected FixedPoint	PreferDamagedBuildings(LevelObjModel building)
	{
		FixedPoint	fHealthRatio = building.HealthNow / building.HealthMax;
		FixedPoint	fDamaged01 = MathFixed.InverseLerp((FixedPoint)0.7f, (FixedPoint)0, fHealthRatio);
		FixedPoint	f01 = fDamaged01 * fDamaged01;

		return f01;
	}

	/// <summary>
	/// Builds the candidate list for one enchantment. Armour, Explosives, Fear and Spikes produce
	/// options only while enemy warriors are in the side's territory, checked with the enemy side.
	/// Repair switches between two weight sets on ShouldSpawnWarriors(Chaos). DoubleEffort,
	/// Overwork and PatchUp use other building groups when there is no attack. Unlisted
	/// enchantments and unmet conditions return an empty list and leave the total untouched.
	/// </summary>
	protected
	List<ImprovementOption>
	CollectAllImprovementOptions(EEnchantment eEnchantment, ref FixedPoint rfTotalImportance)
	{
		ESide						eSideToConsider = ItemDataManager.GetEnemySide(m_eSide);
		bool						bEnemiesAttacking = m_battle.Game.World.Warriors.HaveEnemyWarriorsInOurTerritory(eSideToConsider);
		List<ImprovementOption>		improvementOptionList = new List<ImprovementOption>();

		switch (eEnchantment)
		{
		case EEnchantment.Armour:
			if (bEnemiesAttacking)
			{
				improvementOptionList = CollectAllBuildings(
					EBuildingGroup.Order_Any,
					new List<ELevelObjState>() { ELevelObjState.Normal },
					new ImportanceEvaluator[] { PreferSomewhatHealthyAndUnderAttack, PreferRescueMainBuilding },
					new FixedPoint[] { 600, 10000 },
					ref rfTotalImportance);
			}
			break;

		case EEnchantment.Repair:
			if (m_battle.ShouldSpawnWarriors(ESide.Chaos))
			{
				improvementOptionList = CollectAllBuildings(
					EBuildingGroup.Order_Any,
					new List<ELevelObjState>() { ELevelObjState.Normal },
					new ImportanceEvaluator[] { PreferDamagedBuildings, PreferDamagedMainBuilding },
					new FixedPoint[] { 75, 3000 },
					ref rfTotalImportance);
			}
			else
			{
				improvementOptionList = CollectAllBuildings(
					EBuildingGroup.Order_Any,
					new List<ELevelObjState>() { ELevelObjState.Normal },
					new ImportanceEvaluator[] { PreferDamagedBuildings, PreferDamagedMainBuilding },
					new FixedPoint[] { 400, 5000 },
					ref rfTotalImportance);
			}
			break;

		case EEnchantment.Explosives:
			if (bEnemiesAttacking)
			{
				improvementOptionList = CollectAllBuildings(
					EBuildingGroup.Order_FiringEnabledBuildings,
					new List<ELevelObjState>() { ELevelObjState.Normal },
					new ImportanceEvaluator[] { PreferHealthyAndUnderAttack },
					new FixedPoint[] { 400 },
					ref rfTotalImportance);
			}
			break;

		case EEnchantment.DoubleEffort:
			if (bEnemiesAttacking)
			{
				improvementOptionList = CollectAllBuildings(
					EBuildingGroup.Order_FiringEnabledBuildings,
					new List<ELevelObjState>() { ELevelObjState.Normal },
					new ImportanceEvaluator[] { PreferHealthyAndUnderAttack },
					new FixedPoint[] { 400 },
					ref rfTotalImportance);
			}
			else
			{
				// Without an attack, buildings still under construction also qualify.
				improvementOptionList = CollectAllBuildings(
					EBuildingGroup.Order_Production,
					new List<ELevelObjState>() { ELevelObjState.Building, ELevelObjState.Normal },
					new ImportanceEvaluator[] { PreferHealthyBuildings },
					new FixedPoint[] { 30 },
					ref rfTotalImportance);
			}
			break;

		case EEnchantment.Fear:
			if (bEnemiesAttacking)
			{
				improvementOptionList = CollectAllBuildings(
					EBuildingGroup.Chaos_Any,
					new List<ELevelObjState>() { ELevelObjState.Normal },
					new ImportanceEvaluator[] { PreferDamagedAndUnderAttack, PreferRescueMainBuilding },
					new FixedPoint[] { 100, 10000 },
					ref rfTotalImportance);
			}
			break;

		case EEnchantment.Overwork:
			if (bEnemiesAttacking)
			{
				improvementOptionList = CollectAllBuildings(
					EBuildingGroup.Chaos_Towers,
					new List<ELevelObjState>() { ELevelObjState.Normal },
					new ImportanceEvaluator[] { PreferHealthyAndUnderAttack },
					new FixedPoint[] { 500 },
					ref rfTotalImportance);
			}
			else
			{
				improvementOptionList = CollectAllBuildings(
					EBuildingGroup.Chaos_Production,
					new List<ELevelObjState>() { ELevelObjState.Building, ELevelObjState.Normal },
					new ImportanceEvaluator[] { PreferHealthyBuildings },
					new FixedPoint[] { 100 },
					ref rfTotalImportance);
			}
			break;

		case EEnchantment.PatchUp:
			if (bEnemiesAttacking)
			{
				improvementOptionList = CollectAllBuildings(
					EBuildingGroup.Chaos_MainCamp,
					new List<ELevelObjState>() { ELevelObjState.Normal },
					new ImportanceEvaluator[] { PreferDamagedMainBuilding },
					new FixedPoint[] { 300 },
					ref rfTotalImportance);
			}
			else
			{
				improvementOptionList = CollectAllBuildings(
					EBuildingGroup.Chaos_Any,
					new List<ELevelObjState>() { ELevelObjState.Normal },
					new ImportanceEvaluator[] { PreferDamagedBuildings, PreferDamagedMainBuilding },
					new FixedPoint[] { 200, 1000 },
					ref rfTotalImportance);
			}
			break;

		case EEnchantment.Spikes:
			if (bEnemiesAttacking)
			{
				improvementOptionList = CollectAllBuildings(
					EBuildingGroup.Chaos_Any,
					new List<ELevelObjState>() { ELevelObjState.Normal },
					new ImportanceEvaluator[] { PreferHealthyAndUnderAttack },
					new FixedPoint[] { 200 },
					ref rfTotalImportance);
			}
			break;

		default:
			break;
		}

		return improvementOptionList;
	}

	/// <summary>
	/// Each enchantment's importance becomes the sum of its candidates' scores, and its target is
	/// drawn by weighted random choice. For example, scores 100 and 300 with Random.value 0.5 give
	/// fPicked 200, which drops to 100 and then to -100, so the second building is picked. The
	/// target is assigned before the check, so the last candidate catches any leftover. With no
	/// candidates, the target stays null and the importance stays 0.
	/// </summary>
	protected void	RecalculateImportance()
	{
		m_fTotalImportance = (FixedPoint)0;

		foreach (EnchantmentData enchantmentData in m_allEnchantmentsData)
		{
			enchantmentData.m_fImportance = (FixedPoint)0;
			enchantmentData.m_targetBuilding = null;

			List<ImprovementOption>	improvementOptionList = CollectAllImprovementOptions(enchantmentData.m_eEnchantment, ref enchantmentData.m_fImportance);
			FixedPoint				fPicked = enchantmentData.m_fImportance * (FixedPoint)(Random.value);

			foreach (ImprovementOption improvementOption in improvementOptionList)
			{
				enchantmentData.m_targetBuilding = improvementOption.m_building;

				fPicked -= improvementOption.m_fImportance;

				if (fPicked <= 0)
				{
					break;
				}
			}

			m_fTotalImportance += enchantmentData.m_fImportance;
		}
	}

	protected override void	ChooseWhatToBuyAndWhere()
	{
		m_eNextItemToBuy = EMarketplaceItem.Unknown;
		m_keyLevelObj = null;

		RecalculateImportance();

		if ((FixedPoint)Random.Range(0, (m_fTotalImportance + Global.Consts.Battle.AI.Improver.IndecisivenessValue).ToFloat()) <= Global.Consts.Battle.AI.Improver.IndecisivenessValue)
		{
			return;
		}

		// Weighted draw over enchantments by summed importance; the chosen entry also supplies the
		// target picked for it in RecalculateImportance.
		FixedPoint	fPicked = (FixedPoint)Random.Range(0, m_fTotalImportance.ToFloat());

		foreach (EnchantmentData enchantmentData in m_allEnchantmentsData)
		{
			m_eNextItemToBuy = Marketplace.GetMarketplaceItem(enchantmentData.m_eEnchantment);
			m_keyLevelObj = enchantmentData.m_targetBuilding;

			fPicked -= enchantmentData.m_fImportance;

			if (fPicked <= 0)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Per-enchantment state, rebuilt by every RecalculateImportance call.
	/// </summary>
	protected class
	EnchantmentData
	{
		public LevelObjModel	m_targetBuilding;
		public EEnchantment		m_eEnchantment;
		public FixedPoint		m_fImportance;
	};

	protected Marketplace				m_marketplace;
	protected ESide						m_eSide;

	protected List<EnchantmentData>		m_allEnchantmentsData	= new List<EnchantmentData>();

	/// <summary>
	/// Sum of all enchantment importances from the latest RecalculateImportance.
	/// </summary>
	protected FixedPoint				m_fTotalImportance		= (FixedPoint)0;
};
