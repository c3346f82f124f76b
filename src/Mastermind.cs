/*
 * Delegates each purchase decision to the SubStrategy objects in the order they were added. It
 * stops at the first valid one that chooses an item.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// AI support
/// </summary>
public class Mastermind : Strategist
{
	public void Init(Battle match, FixedPoint fStrengthOfAI)
	{
		m_battle = match;

		// Eases the strength as 1 − (1 − s)². For s = 0.5 this gives 0.75, so the base spending
		// speed is Lerp(20, 1.5, 0.75) = 6.125.
		FixedPoint	fFormula = (FixedPoint)1 - ((FixedPoint)1 - fStrengthOfAI) * ((FixedPoint)1 - fStrengthOfAI);

		FixedPoint	fSpendingSpeed = MathFixed.Lerp((FixedPoint)20, (FixedPoint)1.5f, fFormula) * (FixedPoint)Random.Range(0.9f, 1.1f);

		Init(match, fStrengthOfAI, fSpendingSpeed);
	}

	public void Add(SubStrategy subStrategy)
	{
		m_allSubStrategies.Add(subStrategy);
	}

	protected override void	ChooseWhatToBuyAndWhere()
	{
		foreach (SubStrategy subStrategy in m_allSubStrategies)
		{
			if (subStrategy.IsValid())
			{
				subStrategy.ChooseRandomOption(ref m_eNextItemToBuy, ref m_keyLevelObj);

				if (m_eNextItemToBuy != EMarketplaceItem.Unknown)
				{
					break;
				}
			}
		}
	}

	protected List<SubStrategy>	m_allSubStrategies = new List<SubStrategy>();
};
