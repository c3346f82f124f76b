/*
 * Holds a market item's upgrade levels as a list of stats chosen by item category, together with
 * its ItemUpgrade data, and converts those levels to and from text. Buildings, towers and warriors
 * each get three category stats followed by Price; any other item gets no stats. GetDataString and
 * SetItemData must agree on the format and on four stats.
 */
using System.Collections.Generic;


public class UpgradableItemData : ItemData
{
	protected List<Stat> m_Stats;
	protected ItemUpgrade m_upgrades;
	
	public UpgradableItemData(Texts texts, EMarketplaceItem eMarketItem) : base(eMarketItem)
	{
		m_Stats = new List<Stat> {};
		
		switch (eMarketItem)
		{
		case EMarketplaceItem.Building_Castle:
		case EMarketplaceItem.Building_Cottage:
		case EMarketplaceItem.Building_Temple:
		case EMarketplaceItem.Building_MainCamp:
		case EMarketplaceItem.Building_Butchery:
		case EMarketplaceItem.Building_Trap:
			m_Stats.Add(new Stat(EStatType.BuildingHealth));
			m_Stats.Add(new Stat(EStatType.ProductionQuantity));
			m_Stats.Add(new Stat(EStatType.ProductionSpeed));
			m_Stats.Add(new Stat(EStatType.Price));
			break;

		case EMarketplaceItem.Building_GuardTower:
		case EMarketplaceItem.Building_CannonTower:
		case EMarketplaceItem.Building_ScoutTower:
		case EMarketplaceItem.Building_PoisonTower:
			m_Stats.Add(new Stat(EStatType.BuildingHealth));
			m_Stats.Add(new Stat(EStatType.TowersDamage));
			m_Stats.Add(new Stat(EStatType.FiringRange));
			m_Stats.Add(new Stat(EStatType.Price));
			break;
		
		case EMarketplaceItem.Warrior_Mercenary:
		case EMarketplaceItem.Warrior_Knight:
		case EMarketplaceItem.Warrior_Paladin:
		case EMarketplaceItem.Warrior_Goblin:
		case EMarketplaceItem.Warrior_Orc:
		case EMarketplaceItem.Warrior_Mutant:
		case EMarketplaceItem.Warrior_ChiefPaladin:
		case EMarketplaceItem.Warrior_SuperMutant:
			m_Stats.Add(new Stat(EStatType.WarriorHealth));
			m_Stats.Add(new Stat(EStatType.WarriorsDamage));
			m_Stats.Add(new Stat(EStatType.WarriorSpeed));
			m_Stats.Add(new Stat(EStatType.Price));
			break;	
		}

		m_upgrades = new ItemUpgrade(texts, eMarketItem);
	}

	/// <summary>
	/// One upgradable property: its type and current level, which starts at 0.
	/// </summary>
	public class Stat
	{
		protected int m_nLevel;
		protected EStatType m_eType;
		
		public Stat(EStatType eType)
		{
			m_eType = eType;
			m_nLevel = 0;
		}
		
		public int Level
		{
			get { return m_nLevel ; }
			set { m_nLevel = value ; }
		}
		
		public EStatType Type
		{
			get { return m_eType ; }
			set { m_eType = value ; }
		}
	}

	/// <summary>
	/// The index follows the order used in the constructor, so index 3 is Price for every category
	/// that has stats.
	/// </summary>
	public Stat GetStat(int nStat)
	{
		return m_Stats[nStat];
	}

	public Stat GetStat(EStatType eStat)
	{
		foreach (Stat stat in m_Stats)
		{
			if (stat.Type == eStat)
			{
				return stat;
			}
		}
		
		return null;
	}

	public ItemUpgrade Upgrades
	{
		get { return m_upgrades ; }
		set { m_upgrades = value ; }
	}

	/// <summary>
	/// Sums levels over all stats, Price included.
	/// </summary>
	public int GetTotalUpgradesCount()
	{
		int nCount = 0;
		foreach (Stat stat in m_Stats)
		{
			nCount += stat.Level;
		}
		
		return nCount;
	}

	public override string GetDataString()
	{
		string strData = string.Empty;
		// Writes ":Type,Level" for each stat, for example
		// ":BuildingHealth,2:ProductionQuantity,0:ProductionSpeed,1:Price,3".
		for (int i=0; i<m_Stats.Count; i++)
		{
			strData += ":" + m_Stats[i].Type;
			strData += "," + m_Stats[i].Level;
		}
		
		return strData;
	}
	
	public override void SetItemData(string strData)
	{
		const int nStatCount = 4;
		
		for (int i=0; i<nStatCount; i++)
		{
			string[] strRegions = strData.Split(':');
			// Region 0 is the text before the first colon, so stats start at region 1. The level
			// is read as the single character after the last comma, so levels must stay between 0
			// and 9 to read back unchanged.
			int nLevelIndex = strRegions[i+1].LastIndexOf(",") + 1;
			string strType = strRegions[i+1].Substring(0, nLevelIndex-1);
			// The type is taken from the text too, so the stored order replaces the constructor's
			// order.
			m_Stats[i].Type = (EStatType)System.Enum.Parse(typeof(EStatType), strType);
			m_Stats[i].Level = int.Parse("" + strRegions[i+1][nLevelIndex]);
		}
	}
}
