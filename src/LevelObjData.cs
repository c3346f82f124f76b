/*
 * Describes a level object's type, side, health, level, targeting radius and destruction
 * behaviour. In the editor it draws its radius in blue and its bounding radius in white.
 */
using UnityEngine;

using UnityProfiler = UnityEngine.Profiling.Profiler;


public class LevelObjData : MonoBehaviour
{
	public ELevelObj m_levelObj;
	public ESide m_side;
	public float m_health = 1.0f;
	public int m_level = 1;
	public float m_radius = Global.Consts.Battle.LevelObjs.DefaultRadius.ToFloat();	//	Used only to select targets to attack - this is not used in collision detection.
	public GameObject m_prfbReplaceOnDestruction = null;
	public bool m_destructable;
	public bool m_enableGizmos = true;
	
	protected ItemDataManager m_itemManager;
	
	
	/// <summary>
	/// Copies only the gameplay fields. m_enableGizmos and m_itemManager are left as they are on
	/// the target.
	/// </summary>
	public static void CopyFromTo( LevelObjData from, LevelObjData to )
	{
		to.m_levelObj = from.m_levelObj;
		to.m_side = from.m_side;
		to.m_health = from.m_health;
		to.m_level = from.m_level;
		to.m_radius = from.m_radius;
		to.m_prfbReplaceOnDestruction = from.m_prfbReplaceOnDestruction;
		to.m_destructable = from.m_destructable;
	}	//	End of CopyFromTo(...)
	
	
	/// <summary>
	/// Draws a flat polygon of 20 segments in the XZ plane around the object.
	/// </summary>
	private void DrawCircle( FixedPoint fRadius, Color color )
	{
		Gizmos.color = color;	//	can't handle alpha...
		const int nSides = 20;
		for ( int i = 0; i < nSides; ++i )
		{
			// Each step is 2π/20 ≈ 0.314 rad (18°). The last segment ends at 2π, which closes the
			// circle.
			FixedPoint fAngle = (FixedPoint) ( i * 2 * 3.1415927f / nSides );
			FixedVector3 vStart = new FixedVector3( fRadius * MathFixed.Cos( fAngle ), (FixedPoint) 0.0f, fRadius * MathFixed.Sin( fAngle ) );
			vStart += (FixedVector3) transform.position;
			FixedPoint fAngle2 = (FixedPoint) ( (i+1) * 2 * 3.1415927f / nSides );
			FixedVector3 vEnd = new FixedVector3( fRadius * MathFixed.Cos( fAngle2 ), (FixedPoint) 0.0f, fRadius * MathFixed.Sin( fAngle2 ) );
			vEnd += (FixedVector3) transform.position;
			Gizmos.DrawLine( vStart.ToVector3(), vEnd.ToVector3() );
			vStart = vEnd;
		}
	}	//	End of DrawCircle(...)
	
	
	void OnDrawGizmos()
	{
		if ( m_enableGizmos )
		{
			FixedPoint rad = (FixedPoint) m_radius;
			DrawCircle( rad, Color.blue );
			// The bounding radius comes from ItemDataManager based on the object's type, side and
			// own radius.
			FixedPoint bound = ItemDataManager.GetBoundingRadius( m_levelObj, m_side, (FixedPoint) m_radius );
			DrawCircle( bound, Color.white );
			
			if ( ( m_levelObj != ELevelObj.SlavesCage ) && ( ItemDataManager.GetLevelObjType( m_levelObj ) != ELevelObjType.Defense ) && ( m_levelObj != ELevelObj.Castle ) && ( m_levelObj == ELevelObj.MainCamp ) )
			{
			}
		}
	}	//	End of OnDrawGizmos(...)
}	//	End of class LevelObjData
