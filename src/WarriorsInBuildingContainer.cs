/*
 * Keeps the warriors housed in a building as a list alongside a count for each type, and hands
 * them out at random.
 */
using System.Collections.Generic;


public class WarriorsInBuildingContainer
{
	protected List<WarriorInBuilding> m_allWarriors = new List<WarriorInBuilding>();
	/// <summary>
	/// Pre-filled with zero for every type below EndMarker, so GetCount and the increments never
	/// meet a missing key. Add and RemoveAtIndex keep it in step with the list; changing List
	/// directly bypasses this.
	/// </summary>
	protected Dictionary<EWarrior, int> m_allWarriorsCount = new Dictionary<EWarrior, int>((int)EWarrior.EndMarker);
	
	public WarriorsInBuildingContainer()
	{
		for (EWarrior eWarrior = (EWarrior)0; eWarrior < EWarrior.EndMarker; eWarrior++)
		{
			m_allWarriorsCount[eWarrior] = 0;
		}
	}
	
	public List<WarriorInBuilding> List
	{
		get { return m_allWarriors ; }
	}
	
	public int GetCount(EWarrior eWarrior)
	{
		return m_allWarriorsCount[eWarrior];
	}

	public void Add(WarriorInBuilding warriorInBuilding)
	{
		m_allWarriors.Add(warriorInBuilding);
		m_allWarriorsCount[warriorInBuilding.Warrior]++;
	}

	protected WarriorInBuilding RemoveAtIndex(int nWarriorIndex)
	{
		WarriorInBuilding warriorInBuilding = m_allWarriors[nWarriorIndex];
		m_allWarriorsCount[warriorInBuilding.Warrior]--;
		m_allWarriors.RemoveAt(nWarriorIndex);
		return warriorInBuilding;
	}

	public WarriorInBuilding TakeRandom()
	{
		if (m_allWarriors.Count == 0)
		{
			return null;
		}
		
		// Draws from the shared NetRandom generator with a label string. An empty container has
		// already returned null before any draw.
		int nWarriorIndex = Global.NetRandom.Range(0, m_allWarriors.Count, "WarriorsInBuildingContainer(61).TakeRandom()");
		WarriorInBuilding warriorInBuilding = RemoveAtIndex(nWarriorIndex);
		return warriorInBuilding;
	}
}
