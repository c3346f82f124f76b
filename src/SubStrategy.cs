/*
 * Bundle of weighted purchase options plus limits that switch the bundle off. Setup calls
 * InvalidIfMoreThan and AddOption, and AddOption infers the bundle's side from building and
 * warrior options. IsValid is false when any limit is exceeded or there are no options.
 * ChooseRandomOption refreshes each option's weight from how many of its item already exist, draws
 * one option in proportion to the weights, and finds a level object to act on, returning both
 * through ref parameters.
 */
using UnityEngine;
using System.Collections.Generic;

public class SubStrategy
{
	// Measurements define the conditions to evaluate this sub strategy
	public enum EMeasurementType
	{
		TowerDefenseValue,
		WarriorsCombatValue,
		ProductionBuildingsValue,
	};

	//////////////////////////////////////////////////////////////////////////
	
	protected class Measurement
	{
		public EMeasurementType m_eMeasurementType;
		/// <summary>
		/// The measurement trips only when the computed value is strictly greater than this.
		/// </summary>
		public int m_nMinValue;
		
		//////////////////////////////////////////////////////////////////////////
		
		public Measurement( EMeasurementType eMeasurementType, int nMinValue )
		{
			m_eMeasurementType = eMeasurementType;
			m_nMinValue = nMinValue;
		}
		
		//////////////////////////////////////////////////////////////////////////
		
		public bool IsMoreThanValue( Battle match, ESide eSide )
		{
			// Weighted count for the side: cheaper types count 1, stronger ones 2 or 4. For
			// example, Order with 3 GuardTower and 2 CannonTower scores 3 + 4 = 7, which trips a
			// limit of 6 but not of 7.
			int nValue = 0;
			// Is this measurement greater than the current value
			//////////////////////////////////////////////////////////////////////////
			// Towers
			switch ( m_eMeasurementType )
			{
			case EMeasurementType.TowerDefenseValue:
				if ( eSide == ESide.Order )
				{
					nValue += match.Game.World.LevelObjs.List( ELevelObj.GuardTower ).Count * 1;
					nValue += match.Game.World.LevelObjs.List( ELevelObj.CannonTower ).Count * 2;
				}
				else
				{
					nValue += match.Game.World.LevelObjs.List( ELevelObj.ScoutTower ).Count * 1;
					nValue += match.Game.World.LevelObjs.List( ELevelObj.PoisonTower ).Count * 2;
				}
				break;
			case EMeasurementType.ProductionBuildingsValue:
				if ( eSide == ESide.Order )
				{
					nValue += match.Game.World.LevelObjs.List( ELevelObj.Cottage ).Count * 1;
				}
				else
				{
					nValue += match.Game.World.LevelObjs.List( ELevelObj.Slaughterhouse ).Count * 1;
				}
				break;
			case EMeasurementType.WarriorsCombatValue:
				if ( eSide == ESide.Order )
				{
					nValue += match.God.GetWarriorsTotalCount( EWarrior.Mercenary ) * 1;
					nValue += match.God.GetWarriorsTotalCount( EWarrior.Knight ) * 2;
					nValue += match.God.GetWarriorsTotalCount( EWarrior.Paladin ) * 4;
				}
				else
				{
					nValue += match.God.GetWarriorsTotalCount( EWarrior.Goblin ) * 1;
					nValue += match.God.GetWarriorsTotalCount( EWarrior.Orc ) * 2;
					nValue += match.God.GetWarriorsTotalCount( EWarrior.Mutant ) * 4;
				}
				// Soul strength of this side's dead warriors is added to the live weighted count.
				nValue += match.Game.World.DeadWarriorSoulsManager.GetSoulStrength( eSide );
				break;
			}
			return nValue > m_nMinValue;
		}
	}

	//////////////////////////////////////////////////////////////////////////
	
	protected class Option
	{
		public EStrategicOption m_eStrategicOption;
		public EMarketplaceItem m_eMarketplaceItem;
		/// <summary>
		/// Weight by existing count: entry n applies when n exist, or entry n - 1 for n upgradeable
		/// objects; counts past the end reuse the last entry.
		/// </summary>
		public List< FixedPoint > m_importanceList;
		/// <summary>
		/// Set by UpdateImportancesAndGetTotal and read by the weighted draw in ChooseRandomOption.
		/// </summary>
		public FixedPoint m_fLastImportance;
		
		//////////////////////////////////////////////////////////////////////////
		
		public Option( EStrategicOption eStrategicOption, EMarketplaceItem eMarketplaceItem, List< FixedPoint > importanceList )
		{
			m_eStrategicOption = eStrategicOption;
			m_eMarketplaceItem = eMarketplaceItem;
			m_importanceList = importanceList;
		}
	}

	//////////////////////////////////////////////////////////////////////////
	
	protected Battle m_battle;
	/// <summary>
	/// Unknown until AddOption infers it; ChooseRandomOption returns at once while it stays
	/// Unknown.
	/// </summary>
	protected ESide m_eSide;
	protected List< Measurement > m_allMeasurementsList = new List< Measurement >();
    protected List< Option > m_allOptionsList = new List< Option >();

    //////////////////////////////////////////////////////////////////////////
    
    public SubStrategy( Battle match )
	{
		m_battle = match;
	}
	
	//////////////////////////////////////////////////////////////////////////
	
	public void InvalidIfMoreThan( EMeasurementType eMeasurementType, int nValue )
	{
		m_allMeasurementsList.Add( new Measurement( eMeasurementType, nValue ) );
	}

	public void AddOption( EStrategicOption eStrategicOption, EMarketplaceItem eMarketplaceItem, List< FixedPoint > importanceList )
	{
		m_allOptionsList.Add( new Option( eStrategicOption, eMarketplaceItem, importanceList ) );
		
		// Only construct, upgrade and recruit options yield a side; other kinds give Unknown,
		// which leaves an unset side unset and does not match a set one in the assert.
		ESide eOptionSide = ESide.Unknown;
		switch ( eStrategicOption )
		{
		case EStrategicOption.ConstructBuilding:
		case EStrategicOption.UpgradeBuilding:
			ELevelObj eLevelObj = Marketplace.GetLevelObjType( eMarketplaceItem );
			eOptionSide = ItemDataManager.GetLevelObjSide( eLevelObj );
			break;
		case EStrategicOption.RecruitWarrior:
			EWarrior eWarrior = Marketplace.GetWarriorType( eMarketplaceItem );
			eOptionSide = ItemDataManager.GetWarriorSide( eWarrior );
			break;
		default:
			break;
		}
		
		if ( m_eSide == ESide.Unknown )
		{
			m_eSide = eOptionSide;
		}
		else
		{
			Debug.Assert( m_eSide == eOptionSide, "2 Sides in the substrategy! Not clean!" );
		}
	}

	public bool IsValid()
	{
		foreach ( Measurement measurement in m_allMeasurementsList )
		{
			if ( measurement.IsMoreThanValue( m_battle, m_eSide ) )
			{
				return false;
			}
		}
		// Checked after the limits; a bundle without options is never valid.
		if ( m_allOptionsList.Count == 0 )
		{
			return false;
		}
		return true;
	}
	
	//////////////////////////////////////////////////////////////////////////
	
	protected FixedPoint UpdateImportancesAndGetTotal()
	{
		// Each option's weight is reset to 0 before lookup, so an option whose conditions fail
		// adds nothing to the total.
		FixedPoint fTotalImportance = 0;
		foreach ( Option option in m_allOptionsList )
		{
			EMarketplaceItem eMarketplaceItem = option.m_eMarketplaceItem;

			option.m_fLastImportance = 0;
			int nCount = 0;
			// Count how many buildings of this type we have
			// Then count how many buildings this option type is for
			// Then get the value from the correct index of the building num list		
			switch ( option.m_eStrategicOption )
			{
			// If it's building construction, then count the other buildings,
			// and count how many can be built
			case EStrategicOption.ConstructBuilding:
				ELevelObj eLevelObj = Marketplace.GetLevelObjType( eMarketplaceItem );
				// Count how many are under construction	
				FixedPoint fConstructedPercent = 0;
				// The count also reports fConstructedPercent through ref; the weight stays 0 once
				// that reaches 1.
				nCount = m_battle.GetLevelObjTotalCount( eLevelObj, m_eSide, ref fConstructedPercent );
				// Only if it's not fully built
				if ( fConstructedPercent < 1 )
				{
					// With list [5, 3, 1]: none existing gives 5, one gives 3, four or more give
					// 1; an empty list leaves 0.
					if ( nCount < option.m_importanceList.Count )
					{
						option.m_fLastImportance = option.m_importanceList[ nCount ];
					}
					else if ( option.m_importanceList.Count > 0 )
					{
						option.m_fLastImportance = option.m_importanceList[ option.m_importanceList.Count - 1 ];
					}
				}
				break;
			case EStrategicOption.UpgradeBuilding:
				ELevelObj eLevelObj2 = Marketplace.GetLevelObjType( eMarketplaceItem );
				// Only upgradeable buildings
				int nUpgradeableCount = m_battle.GetUpgradableLevelObjTotalCount( eLevelObj2, m_eSide );
				if ( nUpgradeableCount > 0 )
				{
					if ( nUpgradeableCount <= option.m_importanceList.Count )
					{
						// Offset by one because zero upgradeable objects already means weight 0,
						// so one object uses entry 0.
						option.m_fLastImportance = option.m_importanceList[ nUpgradeableCount - 1 ];
					}
					else if ( option.m_importanceList.Count > 0 )
					{
						option.m_fLastImportance = option.m_importanceList[ option.m_importanceList.Count - 1 ];
					}
				}
				break;
			case EStrategicOption.RecruitWarrior:
				EWarrior eWarrior = Marketplace.GetWarriorType( eMarketplaceItem );
				// Living warriors plus souls of that type form the count.
				nCount = m_battle.God.GetWarriorsTotalCount( eWarrior ) + m_battle.Game.World.DeadWarriorSoulsManager.GetSoulsCount( eWarrior );
				if ( nCount < option.m_importanceList.Count )
				{
					option.m_fLastImportance = option.m_importanceList[ nCount ];
				}
				else if ( option.m_importanceList.Count > 0 )
				{
					option.m_fLastImportance = option.m_importanceList[ option.m_importanceList.Count - 1 ];
				}
				break;
			}
			fTotalImportance += option.m_fLastImportance;
		}
		return fTotalImportance;
	}
	
	public void ChooseRandomOption( ref EMarketplaceItem reMarketplaceItem, ref LevelObjModel rLevelObj )
	{		
		// Sanity check: Does this subtrategy have valid options
		if ( m_eSide == ESide.Unknown )
		{
			return;
		}
		
		// Cleared only after the side check, so an early return leaves the caller's values
		// untouched.
		reMarketplaceItem = EMarketplaceItem.Unknown;
		rLevelObj = null;
		
		FixedPoint fTotalImportance = UpdateImportancesAndGetTotal();
		
		// Do the weighted random  
		Option option = null;
		// Draw between 0 and the total, then subtract each weight until the remainder is at most
		// 0. With weights 2, 0, 3 and a draw of 2.5 the remainder goes 0.5, 0.5, -2.5, choosing
		// the third; a total of 0 draws 0 and picks the first option.
		FixedPoint fRand = UnityEngine.Random.Range( 0, fTotalImportance.ToFloat() );
		foreach ( Option pcheckOption in m_allOptionsList )
		{
			// If the remainder never reaches 0, the loop ends on the last option.
			option = pcheckOption;
			reMarketplaceItem = pcheckOption.m_eMarketplaceItem;
			fRand -= pcheckOption.m_fLastImportance;
			if ( fRand <= 0 )
			{
				break;
			}
		}
		// Choose the destination for this
		switch ( option.m_eStrategicOption )
		{
		case EStrategicOption.ConstructBuilding:
			ELevelObj eLevelObj = Marketplace.GetLevelObjType( reMarketplaceItem );
			rLevelObj = m_battle.Game.World.LevelObjs.FindNiceBuildingPlaceFor( eLevelObj, m_eSide );
			break;
		case EStrategicOption.UpgradeBuilding:
			ELevelObj eLevelObj2 = Marketplace.GetLevelObjType( reMarketplaceItem );
			rLevelObj = m_battle.Game.World.LevelObjs.FindRandomLevelObjForUpgrading( eLevelObj2, m_eSide );
			break;
		case EStrategicOption.RecruitWarrior:
			// Find any building suitable for making nice warriors.
			ELevelObj eFavoriteBuilding = m_eSide == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp;
			// Recruiting targets the first Castle for Order, otherwise the first MainCamp,
			// whatever the warrior type.
			rLevelObj = m_battle.Game.World.LevelObjs.FindFirstLevelObj( eFavoriteBuilding );
			break;
		}
		// Just to be safe:
		if ( rLevelObj == null )
		{
			// Without a target the item is reported Unknown, so the caller sees no choice.
			reMarketplaceItem = EMarketplaceItem.Unknown;
		}
	}

}
