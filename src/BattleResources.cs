/*
 * Holds one battle's resource amounts in six MaskedInt slots indexed by the EBattleResource value,
 * plus running totals of what each resource has gained. Increment and IncrementTowardsMax raise a
 * slot and its total together. SetResource, Pay and DecrementTowardsZero change the slot only.
 * Static flags shared by every instance decide whether faith and rage production is shown.
 */
using System.Collections.Generic;

public class BattleResources
{
	public int TotalAcquiredOrderFood = 0;
	public int TotalAcquiredChaosFood = 0;
	
	public int TotalAcquiredFaith = 0;
	public int TotalAcquiredRage = 0;
	
	/// <summary>
	/// Indexed by casting EBattleResource to int, so any resource used must map to a value below
	/// six.
	/// </summary>
	protected List<MaskedInt> m_allBattleResources = new List<MaskedInt>(6);

    protected static bool ms_bShowFaith = true;
    protected static bool ms_bShowRage = true;
    
    #region BattleResources (x)
    public static bool ShowFaith
    {
        get
        {
            return ms_bShowFaith;
        }
        set
        {
            ms_bShowFaith = value;
        }
    }

    public static bool ShowRage
    {
        get
        {
            return ms_bShowRage;
        }
        set
        {
            ms_bShowRage = value;
        }
    }

    public List<MaskedInt> AllBattleResources
    {
        get
        {
            return m_allBattleResources;
        }
    }
    #endregion

    #region BattleResources constructor
    public BattleResources()
	{
		for(int n = 0; n < 6; n++)
		{
			m_allBattleResources.Add(new MaskedInt());
		}
	}
    #endregion

    #region GetResource
    public int GetResource(EBattleResource eBattleResource)
	{
		return m_allBattleResources[(int)eBattleResource].Get();
	}
    #endregion

    #region IncTotalAcquiredResource
    /// <summary>
    /// Only the four listed resources keep totals; any other value is ignored.
    /// </summary>
    public void IncTotalAcquiredResource(EBattleResource eResource, int nAmmount)
	{
		switch(eResource)
		{
		case EBattleResource.OrderFood:
			TotalAcquiredOrderFood += nAmmount;
			break;
			
		case EBattleResource.ChaosFood:
			TotalAcquiredChaosFood += nAmmount;
			break;
			
		case EBattleResource.Faith:
			TotalAcquiredFaith += nAmmount;
			break;
			
		case EBattleResource.Rage:
			TotalAcquiredRage += nAmmount;
			break;
		}
	}
    #endregion

    #region GetTotalAcquiredFood
    public int GetTotalAcquiredFood(ESide side)
	{
		return (side == ESide.Order) ? TotalAcquiredOrderFood : TotalAcquiredChaosFood;
	}
    #endregion

    #region GetTotalAcquiredMana
    public int GetTotalAcquiredMana(ESide side)
	{
		return (side == ESide.Order) ? TotalAcquiredFaith : TotalAcquiredRage;
	}
    #endregion

    #region IsResourceProductionVisible
    /// <summary>
    /// A side always sees its own food, sees its mana (faith for Order, rage for Chaos) only when
    /// the shared static flag allows, and sees none of the other side's resources.
    /// </summary>
    public static bool IsResourceProductionVisible(EBattleResource eResource, ESide eSide)
	{
	    switch(eSide)
	    {
	    case ESide.Order:
		    switch(eResource)
		    {
		    case EBattleResource.OrderFood: return true;
		    case EBattleResource.Faith: return ShowFaith;
	    	
		    default: return false;
		    }
	    	
	    case ESide.Chaos:
		    switch(eResource)
		    {
		    case EBattleResource.ChaosFood: return true;
		    case EBattleResource.Rage: return ShowRage;
	        
		    default: return false;
		    }	    	
	    }
	    
	    return false;
	}
    #endregion

    #region SetResource
    public void SetResource(EBattleResource eGameResource, int nValue)
	{
		m_allBattleResources[(int)eGameResource].Set(nValue);
	}
    #endregion

    #region DecrementTowardsZero
    public void DecrementTowardsZero(EBattleResource eGameResource, int nDecrement)
	{
		// Clamped at zero and not counted in the totals: 3 minus 5 leaves 0.
		m_allBattleResources[(int)eGameResource].Set(System.Math.Max(0, m_allBattleResources[(int)eGameResource].Get() - nDecrement));
	}
    #endregion

    #region Increment
    public void Increment(EBattleResource eGameResource, int nIncrement)
	{
		// No limit is applied here; IncrementTowardsMax is the capped variant.
		m_allBattleResources[(int)eGameResource].Inc(nIncrement);
		IncTotalAcquiredResource(eGameResource, nIncrement);
	}
    #endregion

    #region GetMaxLimit
    public static int GetMaxLimit(EBattleResource eGameResource)
	{
	    switch(eGameResource)
	    {
	    case EBattleResource.Rage:
	    case EBattleResource.Faith:
			return Global.Consts.Battle.Resources.MaxLimit.Divine;
	    	
	    default:
			return Global.Consts.Battle.Resources.MaxLimit.Production;
	    }		
	}
    #endregion

    #region IncrementTowardsMax
    public int IncrementTowardsMax(EBattleResource eGameResource, int nDesiredIncrement)
	{
		int nMax = GetMaxLimit(eGameResource);
		// Example: with a limit of 100, a current value of 90 and a request of 25, this adds and
		// returns 10, and the total also grows by 10.
		int nDifferenceTowardsMax = nMax - m_allBattleResources[(int)eGameResource].Get();

		int nRealtimeIncrement = System.Math.Min(nDesiredIncrement, nDifferenceTowardsMax);
		
		m_allBattleResources[(int)eGameResource].Inc(nRealtimeIncrement);
		IncTotalAcquiredResource(eGameResource, nRealtimeIncrement);
		
		return nRealtimeIncrement;
	}
    #endregion

    #region Pay
    public bool Pay(EBattleResource eResource, int nAmount)
	{
		// All or nothing: if there is too little, the slot stays untouched and the result is
		// false.
		if(m_allBattleResources[(int)eResource].Get() >= nAmount)
		{
			m_allBattleResources[(int)eResource].Dec(nAmount);
			return true;
		}
		
		return false;
	}
    #endregion

    #region GetSumOfProductionResources
    /// <summary>
    /// Only the side's own food slot counts as production.
    /// </summary>
    public int GetSumOfProductionResources(ESide eSide)
	{
		if(eSide == ESide.Order)
		{
			return GetResource(EBattleResource.OrderFood);
		}
		else
		{
			return GetResource(EBattleResource.ChaosFood);
		}
	}
    #endregion
}
