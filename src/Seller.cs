/*
 * Periodically decides whether to sell one of the side's buildings. Update advances m_thinkPhase
 * by the tick and calls ConsiderSellingSomeBuilding whenever the phase reports a cycle of
 * m_fThinkDelay. That method gathers eligible buildings, weights them and sells one chosen at
 * random. Init must run first to set the battle, the side and the building types.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Support for the AI battle bot.
/// </summary>
public class Seller
{
	public void Init(Battle match, ESide eSide, FixedPoint fAIStrength)
	{
		m_battle = match;
		m_eSide = eSide;
		m_eMainBuilding = eSide == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp;
		m_eProductionBuilding = eSide == ESide.Order ? ELevelObj.Cottage : ELevelObj.Slaughterhouse;

		// The delay grows from 10 at strength 0 to 20 at strength 1.
		FixedPoint	fThinkDelay = MathFixed.Lerp((FixedPoint)10, (FixedPoint)20, fAIStrength);

		m_fThinkDelay = fThinkDelay;
	}

	protected class
	BuildingForDemolition
	{
		public LevelObjModel	m_building;
		public FixedPoint		m_fImportance;
	};

	protected void	ConsiderSellingSomeBuilding()
	{
		FixedPoint	standardBuildingPlacePriceCount = 0;

		m_battle.GetLevelObjTotalCount(ELevelObj.BuildingPlace, m_eSide, ref standardBuildingPlacePriceCount);

		// Selling is considered only when the battle reports a BuildingPlace count of exactly 1
		// for this side.
		if (standardBuildingPlacePriceCount == 1)
		{
			// I can afford to sell some building, find some candidate

			FixedPoint	fSummaryImportance = 0;

			List<BuildingForDemolition>	buildingForDemolitionList = new List<BuildingForDemolition>();
			WorldLevelObjManager		buildingList = m_battle.Game.World.LevelObjs;

			foreach (LevelObjModel building in buildingList.List(m_eSide))
			{
				// The main building, building places, and any dead, non-Normal or enchanted
				// buildings are never candidates. Neither are buildings with warriors spawning or
				// waiting.
				if (building.LevelObj == m_eMainBuilding || building.LevelObj == ELevelObj.BuildingPlace || building.HealthNow <= 0 || building.Soul.LevelObjState != ELevelObjState.Normal || building.Soul.Enchantment != EEnchantment.Unknown)
				{
					continue;
				}

				if (building.Soul.AllWarriorsSpawning.List.Count > 0 || building.Soul.AllWarriorsWaiting.List.Count > 0)
				{
					continue;
				}

				FixedPoint	fDamaged01Heavily = (FixedPoint)0.3f;
				FixedPoint	fBuildingHealthRatio = building.HealthNow / building.HealthMax;

				// Production buildings always qualify with weight 1. Others qualify only at or
				// below 30% health and are weighted 3 − ratio / 0.3 × 3, so 10% health gives 2 and
				// exactly 30% gives 0.
				if (building.LevelObj != m_eProductionBuilding && fBuildingHealthRatio > fDamaged01Heavily)
				{
					continue;
				}

				BuildingForDemolition	buildingForDemolition = new BuildingForDemolition();

				buildingForDemolition.m_building = building;

				if (building.LevelObj == m_eProductionBuilding)
				{
					buildingForDemolition.m_fImportance = (FixedPoint)1.0f;
				}
				else
				{
					buildingForDemolition.m_fImportance = (FixedPoint)3.0f - (fBuildingHealthRatio / fDamaged01Heavily * (FixedPoint)3.0f);
				}

				buildingForDemolitionList.Add(buildingForDemolition);

				fSummaryImportance += buildingForDemolition.m_fImportance;
			}

			// When any weight is positive, the total is scaled by Random.value and the list is
			// walked subtracting weights. The building that brings the total to zero or below is
			// sold.
			if (fSummaryImportance > 0)
			{
				// sell a building

				fSummaryImportance *= (FixedPoint)(Random.value);

				foreach (BuildingForDemolition buildingForDemolition in buildingForDemolitionList)
				{
					fSummaryImportance -= buildingForDemolition.m_fImportance;

					if (fSummaryImportance <= 0)
					{
						m_battle.SellBuilding(buildingForDemolition.m_building);
						break;
					}
				}
			}
		}
	}

	public void	Update(FixedPoint fDeltaTime)
	{
		if (m_thinkPhase.IncrementCycled(fDeltaTime, m_fThinkDelay))
		{
			ConsiderSellingSomeBuilding();
		}
	}

	protected Battle m_battle;
	protected ESide	m_eSide;

	protected FixedPoint	m_fThinkDelay = (FixedPoint)0;

	protected Phase	m_thinkPhase = new Phase();

	protected ELevelObj	m_eMainBuilding = ELevelObj.Unknown;
	protected ELevelObj	m_eProductionBuilding = ELevelObj.Unknown;
};
