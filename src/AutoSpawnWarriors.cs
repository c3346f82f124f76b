/*
 * Holds inspector settings for spawning one warrior type from this object. In the editor it draws
 * an icon for the warrior's side and a line showing the spawn segment. Only m_Warrior and
 * m_SpawnWidth are read here.
 */
using UnityEngine;

using UnityProfiler = UnityEngine.Profiling.Profiler;


public class AutoSpawnWarriors : MonoBehaviour
{
	public EWarrior m_Warrior = EWarrior.Unknown;
	public float m_SpawnWidth = 1.0f;
	public float m_DelayBeforeSpawning = 0.5f;
	public float m_SpawnDuration;
	public float m_SpawnFrequency = 1.0f;
	public int m_Level = 1;
	public float m_ScaleMult = 1.0f;
	public float m_HealthMult = 1.0f;
	public float m_DamageMult = 1.0f;
	public float m_HealAtHome = Global.Consts.Battle.Warriors.AllWarriorsHealHP;
	public bool m_ForceAttack = true;
	public Texture2D m_CustomSkinTexture = null;
	public Material m_customMaterial = null;


	private void OnDrawGizmos()
	{
		// A side other than Order or Chaos matches no case, so it gets no icon, only the segment
		// line.
		ESide eSide = ItemDataManager.GetWarriorSide( m_Warrior );
		
		switch ( eSide )
		{
			case ESide.Order:
			{
				Gizmos.DrawIcon( transform.position, "OrderSpawnIcon.png" );
			}
			break;
			
			case ESide.Chaos:
			{
				Gizmos.DrawIcon( transform.position, "ChaosSpawnIcon.png" );
			}
			break;
		}
		
		// The segment lies along local Z and is centred on the object. With m_SpawnWidth 1 it runs
		// from z = +0.5 to -0.5 before TransformPoint moves it into world space.
		Vector3 vSegmentStart = transform.TransformPoint( 0f, 0f, m_SpawnWidth / 2.0f );
		Vector3 vSegmentEnd = transform.TransformPoint( 0f, 0f, -m_SpawnWidth / 2.0f );
		Gizmos.DrawLine( vSegmentStart, vSegmentEnd );
	}	//	End of OnDrawGizmos(...)
}	//	End of AutoSpawnWarriors
