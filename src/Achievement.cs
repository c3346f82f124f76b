/*
 * Tracks one achievement's progress toward a fixed objective and maps achievement groups to a
 * side, a tier index, the neighbouring groups and a reward. The ten groups form two rings of five,
 * one per side, and the static helpers walk both rings. Writes to Progress pass through
 * CanIncreaseProgress, which needs an owning collection on the same side, an objective not yet met
 * and, for Duelist and Brawler, automatch. An accepted write is capped by
 * ForceSilentProgressUpdate, sets a flag that WasRecentlyChanged reads and clears, and notifies
 * the collection when it completes the achievement.
 */
using System;
using System.Reflection;

[Obfuscation(ApplyToMembers = false)]
public class Achievement
{
    /// <summary>
    /// The currency and amount pair that GetReward returns.
    /// </summary>
    public class Reward
    {
        public ECurrency Currency;
        public int Amount;

        public Reward(ECurrency eCurrency, int nAmount)
        {
            Currency = eCurrency;
            Amount = nAmount;
        }
    }
    
    /// <summary>
    /// Null until set through AchievementsCollection; while it is null, the Progress setter ignores
    /// every write.
    /// </summary>
    protected AchievementsCollection m_achievementsCollection;

    protected ESide m_eSide;
	protected EAchievmentGroup m_eGroup;
	/// <summary>
	/// Set by the Progress setter when the stored value changes, and cleared when
	/// WasRecentlyChanged is read.
	/// </summary>
	protected bool m_bWasRecentlyChanged;

    protected int m_nProgress;
    protected int m_nObjective;

    protected string m_strType;
    protected string m_strName;
    protected string m_strTask;

    protected string m_strGameCenterID;


	public Achievement(ESide eSide, string strType, EAchievmentGroup eGroup, int nObjective, string strName, string strTask, string strGameCenterID)
    {
        m_eSide = eSide;
        m_strType = strType;
		m_eGroup = eGroup;
        m_nObjective = nObjective;
        m_strName = strName;
        m_strTask = strTask;
        m_strGameCenterID = strGameCenterID;
    }

    public AchievementsCollection   AchievementsCollection                      { get{ return m_achievementsCollection; }         set{ m_achievementsCollection = value; }}
    
    public ESide                    Side                                        { get{ return m_eSide; } }
    public EAchievmentGroup         Group                                       { get{ return m_eGroup; } }
    
    /// <summary>
    /// Maps each Order group and its Chaos counterpart to the same tier from 0 to 4; for example,
    /// Emperor and Warlord both give 2. Any other value gives -1.
    /// </summary>
    public static int GetGroupIndex(EAchievmentGroup eGroup)
    {
        switch (eGroup)
        {
            case EAchievmentGroup.Novice:
            case EAchievmentGroup.Greenhorn:
                return 0;
            
            case EAchievmentGroup.Duke:
            case EAchievmentGroup.Brute:
                return 1;

            case EAchievmentGroup.Emperor:
            case EAchievmentGroup.Warlord:
                return 2;

             case EAchievmentGroup.Crusade:
             case EAchievmentGroup.Carnage:
                return 3;

            case EAchievmentGroup.Duelist:
            case EAchievmentGroup.Brawler:
                return 4;

            default:
                return -1;
        }
    }
	
	/// <summary>
	/// Each side's five groups form a ring: Novice, Duke, Emperor, Crusade, Duelist, then back to
	/// Novice; and Greenhorn, Brute, Warlord, Carnage, Brawler, then back to Greenhorn. A value
	/// outside both rings gives Duke.
	/// </summary>
	public static EAchievmentGroup GetNextAchievementsGroup(EAchievmentGroup eGroup)
	{
		switch (eGroup)
		{
		    case EAchievmentGroup.Novice:
		        return EAchievmentGroup.Duke;
		    
		    case EAchievmentGroup.Duke:
		        return EAchievmentGroup.Emperor;
		    
		    case EAchievmentGroup.Emperor:
		        return EAchievmentGroup.Crusade;
		    
		    case EAchievmentGroup.Crusade:
		        return EAchievmentGroup.Duelist;
		    
		    case EAchievmentGroup.Duelist:
		        return EAchievmentGroup.Novice;
		        
		    case EAchievmentGroup.Greenhorn:
		        return EAchievmentGroup.Brute;
		    
		    case EAchievmentGroup.Brute:
		        return EAchievmentGroup.Warlord;
		        
		    case EAchievmentGroup.Warlord:
		        return EAchievmentGroup.Carnage;
		    
		    case EAchievmentGroup.Carnage:
		        return EAchievmentGroup.Brawler;
		    
		    case EAchievmentGroup.Brawler:
		        return EAchievmentGroup.Greenhorn;
				
			default:
				return EAchievmentGroup.Duke;
		}
	}


    /// <summary>
    /// The groups of the first ring belong to Order and those of the second to Chaos; anything else
    /// gives Unknown.
    /// </summary>
    public static ESide GetAchievementsSide( EAchievmentGroup eGroup )
    {
		switch (eGroup)
		{
		    case EAchievmentGroup.Novice:
		    case EAchievmentGroup.Duke:
		    case EAchievmentGroup.Emperor:
		    case EAchievmentGroup.Crusade:
		    case EAchievmentGroup.Duelist:
				return ESide.Order;
		        
		    case EAchievmentGroup.Greenhorn:
		    case EAchievmentGroup.Brute:
		    case EAchievmentGroup.Warlord:
		    case EAchievmentGroup.Carnage:
		    case EAchievmentGroup.Brawler:
				return ESide.Chaos;
				
			default:
				return ESide.Unknown;
		}
    }
	
	/// <summary>
	/// The inverse of GetNextAchievementsGroup on both rings, so Prev(Next(g)) equals g for all ten
	/// groups; other values fall through to Duelist.
	/// </summary>
	public static EAchievmentGroup GetPrevAchievementsGroup( EAchievmentGroup eGroup )
    {
		switch (eGroup)
		{
		    case EAchievmentGroup.Novice:
		        return EAchievmentGroup.Duelist;
		    
		    case EAchievmentGroup.Duke:
		        return EAchievmentGroup.Novice;
		    
		    case EAchievmentGroup.Emperor:
		        return EAchievmentGroup.Duke;
		    
		    case EAchievmentGroup.Crusade:
		        return EAchievmentGroup.Emperor;
		    
		    case EAchievmentGroup.Duelist:
		        return EAchievmentGroup.Crusade;
		        
		    case EAchievmentGroup.Greenhorn:
		        return EAchievmentGroup.Brawler;
		    
		    case EAchievmentGroup.Brute:
		        return EAchievmentGroup.Greenhorn;
		        
		    case EAchievmentGroup.Warlord:
		        return EAchievmentGroup.Brute;
		    
		    case EAchievmentGroup.Carnage:
		        return EAchievmentGroup.Warlord;
		    
		    case EAchievmentGroup.Brawler:
		        return EAchievmentGroup.Carnage;
		}
        return EAchievmentGroup.Duelist;
    }



    public int GetGroupIndex()
    {
        return GetGroupIndex(m_eGroup);
    }
    
    /// <summary>
    /// The checks run in order: a missing collection, a side other than the collection's current
    /// side, or an objective already met each block progress.
    /// </summary>
    protected bool CanIncreaseProgress()
    {
        if (m_achievementsCollection == null)
            return false;

        bool bChangedSides = m_achievementsCollection.CurrentSide != Side;
        if (bChangedSides)
            return false;

        if (IsCompleted())
            return false;

        // Duelist and Brawler may only advance while the collection reports Automatch; every other
        // group advances regardless.
        bool b2v2OrBetter = m_eGroup != EAchievmentGroup.Brawler && m_eGroup != EAchievmentGroup.Duelist;
        bool bCanIncrease2v2PlusAchievements = b2v2OrBetter || m_achievementsCollection.Automatch;
        return bCanIncrease2v2PlusAchievements;
    }
    
    /// <summary>
    /// A read returns the flag and clears it, so a second read gives false until the next change.
    /// </summary>
    public bool WasRecentlyChanged  { 
		get{ 
			bool bChanged = m_bWasRecentlyChanged;
			m_bWasRecentlyChanged = false; 
			return bChanged;
		}
	}

    public int Progress
    {
        get { return m_nProgress; }

        set
        {
            // A completed achievement fails this check, so the new-achievement event is raised
            // only by the write that reaches the objective, unless progress is lowered again
            // through ForceSilentProgressUpdate.
            if (!CanIncreaseProgress())
                return;

			int nPrevProgress = m_nProgress;
            ForceSilentProgressUpdate(value); 
			
			// The comparison runs after capping, so with progress 4 and objective 10, writing 4
			// again leaves the flag unset.
			if (nPrevProgress != m_nProgress)
				m_bWasRecentlyChanged = true;

            if (IsCompleted() && m_achievementsCollection != null)
                m_achievementsCollection.RaiseOnNewAchievementEvent(this);
        }
    }
	
    /// <summary>
    /// Caps only at the objective: with objective 10, writing 15 stores 10. Lower and negative
    /// values pass through unchanged, and neither the flag nor the event is touched.
    /// </summary>
    public void ForceSilentProgressUpdate(int nProgress)
    {
        m_nProgress = Math.Min(nProgress, m_nObjective);
    }

    public int Objective            { get{ return m_nObjective; } }

    /// <summary>
    /// An objective of 0 or less counts as completed from the start.
    /// </summary>
    public bool IsCompleted()
    {
        return m_nProgress >= m_nObjective;
    }

    /// <summary>
    /// The division is in float: progress 3 of objective 12 gives 25, and an objective of 0 yields
    /// NaN or infinity instead of throwing.
    /// </summary>
    public float GetPercents()
    {
        return (m_nProgress * 100f) / m_nObjective;
    }
    
    public string Type              { get{ return m_strType; } }
    public string Name              { get{ return m_strName; } }
    public string Task              { get{ return m_strTask; } }
    public string GameCenterID      { get { return m_strGameCenterID; } }
    
    
    /// <summary>
    /// Each group has a fixed reward; any value outside the ten groups returns null, which callers
    /// must handle.
    /// </summary>
    public Reward GetReward()
    {
        switch (m_eGroup)
        {
        	case EAchievmentGroup.Novice:
        	    return new Reward(ECurrency.Gold, 500);
        	case EAchievmentGroup.Duke:
        	    return new Reward(ECurrency.Gold, 1000);
        	case EAchievmentGroup.Emperor:
        	    return new Reward(ECurrency.Diamonds, 1);
        	case EAchievmentGroup.Crusade:
        	    return new Reward(ECurrency.Diamonds, 1);
        	case EAchievmentGroup.Duelist:
        	    return new Reward(ECurrency.Diamonds, 2);
        	case EAchievmentGroup.Greenhorn:
        	    return new Reward(ECurrency.Gold, 1000);
        	case EAchievmentGroup.Brute:
        	    return new Reward(ECurrency.Diamonds, 1);
        	case EAchievmentGroup.Warlord:
        	    return new Reward(ECurrency.Diamonds, 2);
        	case EAchievmentGroup.Carnage:
        	    return new Reward(ECurrency.Diamonds, 2);
        	case EAchievmentGroup.Brawler:
        	    return new Reward(ECurrency.Diamonds, 3);
        }
        return null;
    }
}
