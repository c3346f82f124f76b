/*
 * Values set in the inspector for a level's start: time of day, unit counts, resources, battle
 * type and time to survive.
 */
using UnityEngine;

public class InitialSettings : MonoBehaviour {
	public EDayTime StartingTime = EDayTime.Morning;
	
	public int m_nMercenaries;
	public int m_nPaladins;
	public int m_nGoblins;
	public int m_nMutants;

	public int m_nOrderFood = 600;
	public int m_nFaith = 777;
	public int m_nChaosFood = 500;
	public int m_nBlood = 666;

	public int m_nKnights = 4;
	public int m_nOrcs = 4;

	public EBattleType m_eBattleType;
	public float m_fTimeToSurvive;
}	//	End of class InitialSettings
