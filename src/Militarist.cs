/*
 * Picks the next warrior to buy by weighted random choice among the entries added with AddWarrior.
 * It targets the Castle for Order warriors and the MainCamp otherwise. Spending speed goes from 20
 * at strength 0 to 10 at strength 1, with ±10% jitter.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// AI support
/// </summary>
public class Militarist : Strategist
{
	public void Init(Battle match, FixedPoint fStrengthOfAI)
	{
		m_battle = match;
		m_marketplace = match.BattleGUI.Marketplace;

		FixedPoint	fSpendingSpeed = MathFixed.Lerp((FixedPoint)20.0f, (FixedPoint)10.0f, fStrengthOfAI) * (FixedPoint)Random.Range(0.9f, 1.1f);

		Init(match, fStrengthOfAI, fSpendingSpeed);
	}

	public void AddWarrior(EMarketplaceItem eWarrior, FixedPoint fImportance)
	{
		WarriorData	warriorData = new WarriorData();

		warriorData.m_eWarrior = eWarrior;
		warriorData.m_fImportance = fImportance;

		m_allWarriorsData.Add(warriorData);

		m_fTotalImportance += fImportance;
	}

	protected override void	ChooseWhatToBuyAndWhere()
	{
		// Draws a value between 0 and the total. With weights 1 and 3 and a draw of 2.5, the value
		// is 1.5 after the first entry and -1.5 after the second, so the second is picked; the
		// last entry also catches any leftover.
		FixedPoint	fPicked = (FixedPoint)Random.Range(0, m_fTotalImportance.ToFloat());

		foreach (WarriorData warriorData in m_allWarriorsData)
		{
			m_eNextItemToBuy = warriorData.m_eWarrior;

			fPicked -= warriorData.m_fImportance;

			if (fPicked <= 0)
			{
				break;
			}
		}

		EWarrior		eWarrior = Marketplace.GetWarriorType(m_eNextItemToBuy);
		ESide			eSide = ItemDataManager.GetWarriorSide(eWarrior);
		ELevelObj		spawnBuildingType = eSide == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp;

		m_keyLevelObj = m_battle.Game.World.LevelObjs.FindFirstLevelObj(spawnBuildingType);
	}

	protected class
	WarriorData
	{
		public EMarketplaceItem m_eWarrior;
		public FixedPoint		m_fImportance;
	};

	protected Marketplace				m_marketplace;

	protected List<WarriorData>			m_allWarriorsData	= new List<WarriorData>();
	protected FixedPoint				m_fTotalImportance	= (FixedPoint)0;
};
