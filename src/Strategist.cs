/*
 * Abstract AI buyer that picks one marketplace item and a target level object, then saves up until
 * it can afford it. Update acts only on think ticks of m_thinkPhase: with nothing chosen it calls
 * the subclass's ChooseWhatToBuyAndWhere and prices whatever item that leaves set.
 * TryToBuyNextItem then attempts the purchase once the resource suffices and clears the choice
 * afterwards. Init must run before Update, since every step reads m_battle.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Strategist
{
	//////////////////////////////////////////////////////////////////////////
	// Every Xsec we try to buy the item,
	// if not successful we just reevaluate again and try to buy different item
    protected EMarketplaceItem m_eNextItemToBuy = EMarketplaceItem.Unknown;
	/// <summary>
	/// Price and resource type are filled together by GetItemPriceForAI, only in the tick a new
	/// item is chosen.
	/// </summary>
	protected int m_nNextItemPrice;
	protected EBattleResource m_eNextItemNeedsGameResource;
	//////////////////////////////////////////////////////////////////////////
	
	protected Battle m_battle;
	/// <summary>
	/// Target of the pending purchase; if it is null when the item becomes affordable, the choice
	/// is dropped without buying.
	/// </summary>
	protected LevelObjModel m_keyLevelObj;
	protected FixedPoint m_fStrengthOfAI;
	
	protected FixedPoint m_fThinkDelay = 0;
	protected Phase m_thinkPhase = new Phase();
	
	//////////////////////////////////////////////////////////////////////////
	
	public void MakeSureNoOneTargets( LevelObjModel building )
	{
		// Only the current target is affected; clearing the item too makes the next think tick
		// choose afresh instead of waiting with no target.
		if ( m_keyLevelObj == building )
		{
			m_keyLevelObj = null;
            m_eNextItemToBuy = EMarketplaceItem.Unknown;
		}
	}
	
    /// <summary>
    /// Moves the enchantment centre off building to cover as many enchantable objects as possible.
    /// Candidates lie within twice the range of building; probe points lie on a circle of radius
    /// range minus ReduceEnchantRange, at randomly stepped angles. The best count starts at 1, so a
    /// probe must cover at least two objects to replace building's own position.
    /// </summary>
    protected bool ApplyEnchantAroundBuilding( LevelObjModel building, EEnchantment eEnchant )
    {
		ESide eTargetSide = ItemDataManager.GetEnchantSide( eEnchant );
		FixedPoint fEnchantRange = m_battle.ItemManager.GetEnchantmentArea( eEnchant );
		FixedPoint fEnchantRangeSqr = fEnchantRange * fEnchantRange;
		// Squared distance for twice the range: (2r)^2 = 4r^2, so for r = 5 candidates must lie
		// within 10 units, squared 100.
		FixedPoint fEnchantRangeSqrX4 = 4 * fEnchantRangeSqr;
		FixedPoint fProbingDistance = fEnchantRange - Global.Consts.Battle.AI.Improver.ReduceEnchantRange;


		// The center of the enchantment area
		FixedVector3 vBestPosition = building.Position;

		// Must be better than the current building
		int nBestBuildingsNumGood = 1;


		var allPotentialBuildings = new List<LevelObjModel>();
		foreach ( var building2 in m_battle.Game.World.LevelObjs.List( eTargetSide ) )
		{
			if ( building2.Soul.CanApplyEnchantment( eEnchant ) )
			{
				if ( ( building.Position - building2.Position ).SqrMagnitude() <= fEnchantRangeSqrX4 )
				{
					allPotentialBuildings.Add( building2 );
				}
			}
		}

		FixedPoint fAngleDeg = UnityEngine.Random.value * Global.Consts.Battle.AI.Improver.EnchantProbingAngleStepDeg;
		while ( fAngleDeg < 360 )
		{
			FixedPoint fAngleRad = fAngleDeg * MathFixed.Deg2Rad;
			// Sin feeds x and Cos feeds y, so angle 0 probes along +y; z stays 0.
			FixedVector3 vTestPosition = building.Position + new FixedVector3(
				MathFixed.Sin( fAngleRad ) * fProbingDistance,
				MathFixed.Cos( fAngleRad ) * fProbingDistance,
				0 );

			int nNumBuildingsGood = GetBuildingsGoodForEnchant( allPotentialBuildings, fEnchantRangeSqr, vTestPosition, eEnchant );
			if ( nNumBuildingsGood > nBestBuildingsNumGood )
			{
				nBestBuildingsNumGood = nNumBuildingsGood;
				vBestPosition = vTestPosition;
			}
			fAngleDeg += UnityEngine.Random.value * Global.Consts.Battle.AI.Improver.EnchantProbingAngleStepDeg;
		}

		bool bEnchanted = m_battle.ApplyEnchantAtPosition( vBestPosition, eEnchant );
        return bEnchanted;
    }
	
	/// <summary>
	/// Counts candidates strictly inside the range by squared distance, so an object exactly on the
	/// edge is not counted.
	/// </summary>
	protected int GetBuildingsGoodForEnchant( List<LevelObjModel> allPotentialBuildings, FixedPoint fEnchantRangeSqr, FixedVector3 vTestPosition, EEnchantment eEnchant )
	{
		int nBuildingsGood = 0;
		foreach ( var building2 in allPotentialBuildings )
		{
			// If could affect this building
			if ( ( building2.Position - vTestPosition ).SqrMagnitude() < fEnchantRangeSqr )
			{
				nBuildingsGood++;
			}
		}
		return nBuildingsGood;
	}
	
	/// <summary>
	/// Does nothing until the chosen resource reaches the price, so the choice persists across
	/// ticks while saving. Once affordable it charges only on a reported success, then clears item
	/// and target either way, so a failed attempt leads to a fresh choice next tick.
	/// </summary>
	protected void TryToBuyNextItem()
	{
		// Something has been chosen
		// Wait until we have enough money, then make the purchase
		if ( m_battle.GameResourcesCurrent.GetResource( m_eNextItemNeedsGameResource ) >= m_nNextItemPrice )
		{
			if ( m_keyLevelObj != null ) // Still valid
			{
                bool bPurchased = false;

				EMarketplaceItemType eItemType = Marketplace.GetMarketplaceItemType( m_eNextItemToBuy );
				switch ( eItemType )
				{
				case EMarketplaceItemType.Building:
					ELevelObj eLevelObj = Marketplace.GetLevelObjType( m_eNextItemToBuy );
					bPurchased = m_battle.TryBuild( m_battle.GetLevelObjPrefab( eLevelObj ), m_keyLevelObj );
					break;
				case EMarketplaceItemType.Warrior:
					// Warrior items not listed here leave bPurchased false, so nothing is charged
					// and the choice is still cleared.
					switch( m_eNextItemToBuy )
					{
					case EMarketplaceItem.Warrior_Mercenary:
						bPurchased = m_battle.TryPurchaseWarriorInBuilding( m_keyLevelObj, EWarrior.Mercenary );
						break;
					case EMarketplaceItem.Warrior_Knight:
						bPurchased = m_battle.TryPurchaseWarriorInBuilding( m_keyLevelObj, EWarrior.Knight );
						break;
					case EMarketplaceItem.Warrior_Paladin:
						bPurchased = m_battle.TryPurchaseWarriorInBuilding( m_keyLevelObj, EWarrior.Paladin );
						break;
					case EMarketplaceItem.Warrior_Goblin:
						bPurchased = m_battle.TryPurchaseWarriorInBuilding( m_keyLevelObj, EWarrior.Goblin );
						break;
					case EMarketplaceItem.Warrior_Orc:
						bPurchased = m_battle.TryPurchaseWarriorInBuilding( m_keyLevelObj, EWarrior.Orc );
						break;
					case EMarketplaceItem.Warrior_Mutant:
						bPurchased = m_battle.TryPurchaseWarriorInBuilding( m_keyLevelObj, EWarrior.Mutant );
						break;
					}
					break;
				case EMarketplaceItemType.Enchantment:
					// A target with no health gets no enchantment; the choice is still cleared
					// below.
					if ( m_keyLevelObj.HealthNow > 0 )
					{
						switch ( m_eNextItemToBuy )
						{
						case EMarketplaceItem.Enchantment_Armour:
							bPurchased = ApplyEnchantAroundBuilding( m_keyLevelObj, EEnchantment.Armour );
							break;
						case EMarketplaceItem.Enchantment_Repair:
							bPurchased = ApplyEnchantAroundBuilding( m_keyLevelObj, EEnchantment.Repair );
							break;
						case EMarketplaceItem.Enchantment_Explosives:
							bPurchased = ApplyEnchantAroundBuilding( m_keyLevelObj, EEnchantment.Explosives );
							break;
						case EMarketplaceItem.Enchantment_DoubleEffort:
							bPurchased = ApplyEnchantAroundBuilding( m_keyLevelObj, EEnchantment.DoubleEffort );
							break;
						case EMarketplaceItem.Enchantment_Fear:
							bPurchased = ApplyEnchantAroundBuilding( m_keyLevelObj, EEnchantment.Fear );
							break;
						case EMarketplaceItem.Enchantment_Overwork:
							bPurchased = ApplyEnchantAroundBuilding( m_keyLevelObj, EEnchantment.Overwork );
							break;
						case EMarketplaceItem.Enchantment_PatchUp:
							bPurchased = ApplyEnchantAroundBuilding( m_keyLevelObj, EEnchantment.PatchUp );
							break;
						case EMarketplaceItem.Enchantment_Spikes:
							bPurchased = ApplyEnchantAroundBuilding( m_keyLevelObj, EEnchantment.Spikes );
							break;
						}
					}
					break;
				}

                if ( bPurchased )
                {
                    m_battle.GameResourcesCurrent.DecrementTowardsZero( m_eNextItemNeedsGameResource, m_nNextItemPrice );
                }
			} // end if m_keyLevelObj exists

			// We have either bought what we wanted, or we lost the target on the way
			m_eNextItemToBuy = EMarketplaceItem.Unknown; // So we can choose again

			// Also since we may have bought a building,
			// we need to choose to which building to apply the next action
			m_keyLevelObj = null;
		}
	}
	
	public void Init( Battle match, FixedPoint fStrengthOfAI, FixedPoint fThinkDelay )
	{
		m_battle = match;
		m_fStrengthOfAI = fStrengthOfAI;
		m_fThinkDelay = fThinkDelay;
	}
	
	//////////////////////////////////////////////////////////////////////////
	
	public void Update( FixedPoint fDeltaTime )
	{
		// Decisions run only on ticks where the phase reports a completed cycle of m_fThinkDelay.
		if ( m_thinkPhase.IncrementCycled( fDeltaTime, m_fThinkDelay ) )
		{
			//////////////////////////////////////////////////////////////////////////
			// STEP 1: CHOOSE WHAT TO BUY AND WHERE
			//////////////////////////////////////////////////////////////////////////
			if ( m_eNextItemToBuy == EMarketplaceItem.Unknown )
			{
				ChooseWhatToBuyAndWhere();
				
				// The subclass may leave the item Unknown, in which case nothing is priced or
				// bought this tick.
				if ( m_eNextItemToBuy != EMarketplaceItem.Unknown )
				{
					m_nNextItemPrice = m_battle.ItemManager.GetItemPriceForAI( m_eNextItemToBuy, ref m_eNextItemNeedsGameResource );
				}
			}
			
			//////////////////////////////////////////////////////////////////////////
			// STEP 2: TRY TO BUY WHATEVER IS CHOSEN
			//////////////////////////////////////////////////////////////////////////
			if ( m_eNextItemToBuy != EMarketplaceItem.Unknown )
			{
				// Runs in the same tick as a fresh choice, so an already affordable item is bought
				// at once.
				TryToBuyNextItem();
			}
		} // END IsImportantCycled
	}
	
	//////////////////////////////////////////////////////////////////////////
	
	protected abstract void ChooseWhatToBuyAndWhere();
}
