/*
 * Holds item and purchase state: an abstract item record whose subclasses convert their state to
 * and from a string, a record of in-game currency income with its reason, and a container for one
 * pending building, warrior, enchantment and spell purchase. Each nested purchase constructor sets
 * a static ready flag shared by every InGamePurchaseStates instance, and the flag stays set until
 * something writes false through HasStatesReady.
 */
using UnityEngine;

/// <summary>
/// Store and load item state.
/// </summary>
public abstract class ItemData
{
	protected EMarketplaceItem m_eMarketItem;
	protected bool m_bAvailable;
	
	/// <summary>
	/// Subclasses return their state as a string here; SetItemData takes a string and sets the
	/// item's state from it.
	/// </summary>
	public abstract string GetDataString();
	public abstract void SetItemData( string strData );
	
	/// <summary>
	/// Only the item is set, so m_bAvailable starts false until Available is assigned.
	/// </summary>
	public ItemData( EMarketplaceItem eMarketItem )
	{
		m_eMarketItem = eMarketItem;
	}
	
	public EMarketplaceItem MarketItem { get{ return m_eMarketItem; } set{ m_eMarketItem = value; } }
	public bool Available { get{ return m_bAvailable; } set{ m_bAvailable = value; } }
}


public class IngameResourcesIncome
{
	/// <summary>
	/// Names why currency was received; m_strInfo carries any free text that goes with it.
	/// </summary>
	public enum EReason{ Gift, Purchase, SpecialOffer };
	
	public EReason m_eReason;
	public int m_nAmount;
	public ECurrency m_eCurrency;
	public string m_strInfo;
}

public class InGamePurchaseStates
{	
	//Structures to Store data
	public BuildingPurchase Building;
	public WarriorPurchase Warrior;
	public EnchantmentPurchase Enchantment;
	public SpellPurchase Spell;
	
	//Control variables
	protected static bool m_bHasStatesReady = false;
	protected bool m_bMakePurchases;
	
	/// <summary>
	/// Although this is an instance property, reading or writing it affects every instance through
	/// the static field.
	/// </summary>
	public bool HasStatesReady{ get{ return m_bHasStatesReady; } set { m_bHasStatesReady = value; } }
	public bool MakePurchases{ get{ return m_bMakePurchases; } set{ m_bMakePurchases = value; } }
	
	/// <summary>
	/// Building data
	/// </summary>
	public class BuildingPurchase
	{
		public MarketplaceItem m_marketplaceItem;
		public LevelObjModel m_closestGoodModel;
		public ELevelObj m_ePickedLevelObj;
		
		/// <summary>
		/// Creating this object sets the shared flag even if it is never assigned to Building.
		/// </summary>
		public BuildingPurchase( MarketplaceItem marketplaceItem, LevelObjModel closestModel, ELevelObj eLevelObj  )
		{
			m_marketplaceItem = marketplaceItem;
			m_closestGoodModel = closestModel;
			m_ePickedLevelObj = eLevelObj;
			
			//State ready.
			m_bHasStatesReady = true;
		}		
	}
	
	/// <summary>
	/// Warrior data
	/// </summary>
	public class WarriorPurchase
	{
		public MarketplaceItem m_marketplaceItem;
		public FixedVector3 m_vGroundPos;
		public LevelObjModel m_mainBuilding;
		public WarriorPurchase( MarketplaceItem marketplaceItem, FixedVector3 vGroundPos, LevelObjModel mainBuilding )
		{
			m_marketplaceItem = marketplaceItem;
			m_vGroundPos = vGroundPos;
			m_mainBuilding = mainBuilding;
			
			//State ready.
			m_bHasStatesReady = true;
		}
	}
	
	/// <summary>
	/// Enchantment data
	/// </summary>
	public class EnchantmentPurchase
	{
		public MarketplaceItem m_marketplaceItem;
		public EEnchantment    m_eEnchantment;
		public FixedVector3 	m_vGroundPoint;
		
		public EnchantmentPurchase( MarketplaceItem marketplaceItem, EEnchantment eEnchantment, FixedVector3 vGroundPoint)
		{
			m_marketplaceItem = marketplaceItem;
			m_eEnchantment = eEnchantment;
			m_vGroundPoint = vGroundPoint;
			
			//State ready.
			m_bHasStatesReady = true;
		}
	}
	
	/// <summary>
	/// Spell data
	/// </summary>
	public class SpellPurchase
	{
		public MarketplaceItem m_marketplaceItem;
		public ESpell m_eSpell;
		public FixedVector3 m_vGroundPoint;
		
		public SpellPurchase( MarketplaceItem marketplaceItem, ESpell eSpell , FixedVector3 vGroundPoint )
		{
			m_marketplaceItem = marketplaceItem;
			m_eSpell = eSpell;
			m_vGroundPoint = vGroundPoint;
			
			//State ready.
			m_bHasStatesReady = true;
		}
	}
}
