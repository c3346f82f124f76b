/*
 * Builds social-share messages and queues them instead of sending them. Each Post method fills a
 * string-keyed parameter dictionary whose object values are a page URL from one of the static
 * tables plus the current locale's query suffix. Counts and levels go in as strings. The method
 * then appends an OpenGraphMessage with the matching EAggregation to
 * sharedState.UnsentOpenGraphMessages. Every lookup uses the Dictionary indexer, so an item
 * missing from the chosen table, or a locale missing from m_localeUrls, throws
 * KeyNotFoundException before anything is queued. The stat helpers supply the computed stat value
 * that PostUpgradedItems reports.
 */
using System.Collections.Generic;

public class OpenGraph
{
	/// <summary>
	/// Pairs an aggregation kind with the parameter dictionary that goes with it; the constructor
	/// stores both references as given, with no copying.
	/// </summary>
	public class Message
	{
		public EAggregation EAggregation;
		public Dictionary<string, object> Parameters;

		public Message( EAggregation eAggregation, Dictionary<string, object> parameters )
		{
			EAggregation = eAggregation;
			Parameters = parameters;
		}
	}

	#region Meta data collections
	/// <summary>
	/// Query-string suffix appended to every object URL, so the table URLs must not already carry a
	/// query. Only these six locales are mapped; any other value from GetCurrentGameLocale makes
	/// every Post method throw.
	/// </summary>
	protected static Dictionary<EGameLocale, string> m_localeUrls = new Dictionary<EGameLocale, string>()
	{
		{ EGameLocale.EN, "?fb_locale=en_US" },
		{ EGameLocale.RU, "?fb_locale=ru_RU" },
		{ EGameLocale.DE, "?fb_locale=de_DE" },
		{ EGameLocale.FR, "?fb_locale=fr_FR" },
		{ EGameLocale.IT, "?fb_locale=it_IT" },
		{ EGameLocale.ES, "?fb_locale=es_ES" },
	};

	/// <summary>
	/// Maps each aggregation kind to its action path; the six keys match the six Post methods one
	/// to one.
	/// </summary>
	protected static Dictionary<EAggregation, string> m_postToUrls = new Dictionary<EAggregation, string>()
	{
		{ EAggregation.FavouriteSpells, "me/battletowers:use" },
		{ EAggregation.RecruitedWarriors, "me/battletowers:recruit" },
		{ EAggregation.ConstructedBuildings, "me/battletowers:construct" },
		{ EAggregation.UnlockedItems, "me/battletowers:unlock" },
		{ EAggregation.UpgradedItems, "me/battletowers:upgrade" },
		{ EAggregation.CollectedStars, "me/battletowers:collect" },
	};

	/// <summary>
	/// The only object URL that is not looked up per item; PostCollectedStars uses it for every
	/// star count.
	/// </summary>
	protected static string strStarUrl = "http://www.game-studio.example/btog/star.php";

	/// <summary>
	/// General item pages covering all four categories, used by PostUnlockedItem and
	/// PostUpgradedItems so any marketplace item can be unlocked or upgraded.
	/// </summary>
	protected static Dictionary<EMarketplaceItem, string> m_shopItemUrls = new Dictionary<EMarketplaceItem, string>()
	{
		{ EMarketplaceItem.Building_Castle, "http://www.game-studio.example/btog/item/castle.php" },
		{ EMarketplaceItem.Building_Cottage, "http://www.game-studio.example/btog/item/cottages.php" },
		{ EMarketplaceItem.Building_Temple, "http://www.game-studio.example/btog/item/temples.php" },
		{ EMarketplaceItem.Building_GuardTower, "http://www.game-studio.example/btog/item/guardtowers.php" },
		{ EMarketplaceItem.Building_CannonTower, "http://www.game-studio.example/btog/item/cannontowers.php" },
		{ EMarketplaceItem.Warrior_Mercenary, "http://www.game-studio.example/btog/item/mercenaries.php" },
		{ EMarketplaceItem.Warrior_Knight, "http://www.game-studio.example/btog/item/knights.php" },
		{ EMarketplaceItem.Warrior_Paladin, "http://www.game-studio.example/btog/item/paladins.php" },
		{ EMarketplaceItem.Enchantment_Armour, "http://www.game-studio.example/btog/item/armor.php" },
		{ EMarketplaceItem.Enchantment_Repair, "http://www.game-studio.example/btog/item/repair.php" },
		{ EMarketplaceItem.Enchantment_Explosives, "http://www.game-studio.example/btog/item/explosives.php" },
		{ EMarketplaceItem.Enchantment_DoubleEffort, "http://www.game-studio.example/btog/item/doubleeffort.php" },
		{ EMarketplaceItem.Spell_Heal, "http://www.game-studio.example/btog/item/heal.php" },
		{ EMarketplaceItem.Spell_Sprint, "http://www.game-studio.example/btog/item/sprint.php" },
		{ EMarketplaceItem.Spell_Might, "http://www.game-studio.example/btog/item/might.php" },
		{ EMarketplaceItem.Spell_Duplicate, "http://www.game-studio.example/btog/item/duplicate.php" },
		{ EMarketplaceItem.Building_MainCamp, "http://www.game-studio.example/btog/item/maincamp.php" },
		{ EMarketplaceItem.Building_Butchery, "http://www.game-studio.example/btog/item/butcheries.php" },
		{ EMarketplaceItem.Building_Trap, "http://www.game-studio.example/btog/item/traps.php" },
		{ EMarketplaceItem.Building_ScoutTower, "http://www.game-studio.example/btog/item/scouttowers.php" },
		{ EMarketplaceItem.Building_PoisonTower, "http://www.game-studio.example/btog/item/poisontowers.php" },
		{ EMarketplaceItem.Warrior_Goblin, "http://www.game-studio.example/btog/item/goblins.php" },
		{ EMarketplaceItem.Warrior_Orc, "http://www.game-studio.example/btog/item/orcs.php" },
		{ EMarketplaceItem.Warrior_Mutant, "http://www.game-studio.example/btog/item/mutants.php" },
		{ EMarketplaceItem.Enchantment_PatchUp, "http://www.game-studio.example/btog/item/patchup.php" },
		{ EMarketplaceItem.Enchantment_Fear, "http://www.game-studio.example/btog/item/fear.php" },
		{ EMarketplaceItem.Enchantment_Overwork, "http://www.game-studio.example/btog/item/overwork.php" },
		{ EMarketplaceItem.Enchantment_Spikes, "http://www.game-studio.example/btog/item/spikes.php" },
		{ EMarketplaceItem.Spell_Berserker, "http://www.game-studio.example/btog/item/berserk.php" },
		{ EMarketplaceItem.Spell_StoneSkin, "http://www.game-studio.example/btog/item/stoneskin.php" },
		{ EMarketplaceItem.Spell_Reanimate, "http://www.game-studio.example/btog/item/reanimate.php" },
		{ EMarketplaceItem.Spell_Invisibility, "http://www.game-studio.example/btog/item/invisibility.php" },
		{ EMarketplaceItem.Warrior_ChiefPaladin, "http://www.game-studio.example/btog/item/chiefpaladins.php" },
		{ EMarketplaceItem.Warrior_SuperMutant, "http://www.game-studio.example/btog/item/supermutants.php" },
	};

	/// <summary>
	/// Category table for PostConstructedBuildings; it holds only Building_ entries, so passing a
	/// warrior or spell item there throws.
	/// </summary>
	protected static Dictionary<EMarketplaceItem, string> m_buildingUrls = new Dictionary<EMarketplaceItem, string>()
	{
		{ EMarketplaceItem.Building_Castle, "http://www.game-studio.example/btog/buildings/castle.php" },
		{ EMarketplaceItem.Building_Cottage, "http://www.game-studio.example/btog/buildings/cottages.php" },
		{ EMarketplaceItem.Building_Temple, "http://www.game-studio.example/btog/buildings/temples.php" },
		{ EMarketplaceItem.Building_GuardTower, "http://www.game-studio.example/btog/buildings/guardtowers.php" },
		{ EMarketplaceItem.Building_CannonTower, "http://www.game-studio.example/btog/buildings/cannontowers.php" },
		{ EMarketplaceItem.Building_MainCamp, "http://www.game-studio.example/btog/buildings/maincamp.php" },
		{ EMarketplaceItem.Building_Butchery, "http://www.game-studio.example/btog/buildings/butcheries.php" },
		{ EMarketplaceItem.Building_Trap, "http://www.game-studio.example/btog/buildings/traps.php" },
		{ EMarketplaceItem.Building_ScoutTower, "http://www.game-studio.example/btog/buildings/scouttowers.php" },
		{ EMarketplaceItem.Building_PoisonTower, "http://www.game-studio.example/btog/buildings/poisontowers.php" },
	};

	/// <summary>
	/// Category table for PostRecruitedWarriors; it holds only Warrior_ entries.
	/// </summary>
	protected static Dictionary<EMarketplaceItem, string> m_warriorUrls = new Dictionary<EMarketplaceItem, string>()
	{
		{ EMarketplaceItem.Warrior_Mercenary, "http://www.game-studio.example/btog/warriors/mercenaries.php" },
		{ EMarketplaceItem.Warrior_Knight, "http://www.game-studio.example/btog/warriors/knights.php" },
		{ EMarketplaceItem.Warrior_Paladin, "http://www.game-studio.example/btog/warriors/paladins.php" },
		{ EMarketplaceItem.Warrior_ChiefPaladin, "http://www.game-studio.example/btog/warriors/chiefpaladins.php" },
		{ EMarketplaceItem.Warrior_Goblin, "http://www.game-studio.example/btog/warriors/goblins.php" },
		{ EMarketplaceItem.Warrior_Orc, "http://www.game-studio.example/btog/warriors/orcs.php" },
		{ EMarketplaceItem.Warrior_Mutant, "http://www.game-studio.example/btog/warriors/mutants.php" },
		{ EMarketplaceItem.Warrior_SuperMutant, "http://www.game-studio.example/btog/warriors/supermutants.php" },
	};

	/// <summary>
	/// Category table for PostFavouriteSpell. It holds both Spell_ and Enchantment_ entries, so
	/// enchantments are reported through the same favourite-spell action.
	/// </summary>
	protected static Dictionary<EMarketplaceItem, string> m_spellUrls = new Dictionary<EMarketplaceItem, string>()
	{
		{ EMarketplaceItem.Spell_Heal, "http://www.game-studio.example/btog/spells/heal.php" },
		{ EMarketplaceItem.Spell_Sprint, "http://www.game-studio.example/btog/spells/sprint.php" },
		{ EMarketplaceItem.Spell_Might, "http://www.game-studio.example/btog/spells/might.php" },
		{ EMarketplaceItem.Spell_Duplicate, "http://www.game-studio.example/btog/spells/duplicate.php" },
		{ EMarketplaceItem.Enchantment_Armour, "http://www.game-studio.example/btog/spells/armor.php" },
		{ EMarketplaceItem.Enchantment_Repair, "http://www.game-studio.example/btog/spells/repair.php" },
		{ EMarketplaceItem.Enchantment_Explosives, "http://www.game-studio.example/btog/spells/explosives.php" },
		{ EMarketplaceItem.Enchantment_DoubleEffort, "http://www.game-studio.example/btog/spells/doubleeffort.php" },
		{ EMarketplaceItem.Enchantment_PatchUp, "http://www.game-studio.example/btog/spells/patchup.php" },
		{ EMarketplaceItem.Enchantment_Fear, "http://www.game-studio.example/btog/spells/fear.php" },
		{ EMarketplaceItem.Enchantment_Overwork, "http://www.game-studio.example/btog/spells/overwork.php" },
		{ EMarketplaceItem.Enchantment_Spikes, "http://www.game-studio.example/btog/spells/spikes.php" },
		{ EMarketplaceItem.Spell_Berserker, "http://www.game-studio.example/btog/spells/berserk.php" },
		{ EMarketplaceItem.Spell_StoneSkin, "http://www.game-studio.example/btog/spells/stoneskin.php" },
		{ EMarketplaceItem.Spell_Reanimate, "http://www.game-studio.example/btog/spells/reanimate.php" },
		{ EMarketplaceItem.Spell_Invisibility, "http://www.game-studio.example/btog/spells/invisibility.php" },
	};
	#endregion

	#region Stat modification formulas
	/// <summary>
	/// Computes fDefaultValue * Pow(fMult, nLevel) + fAdd * nLevel: a compounding multiplier plus a
	/// linear bonus per level. For example, default 10, mult 2, add 3 and level 2 give 10 * 4 + 6 =
	/// 46. At level 0 the multiplier term is Pow(fMult, 0) and the bonus term is 0.
	/// </summary>
	protected static FixedPoint GetModifiedStatValue( FixedPoint fDefaultValue, FixedPoint fMult, FixedPoint fAdd, int nLevel )
	{
		FixedPoint fMultiplier = MathFixed.Pow( fMult, (FixedPoint)nLevel );
		FixedPoint fTotalAddition = fAdd * (FixedPoint)nLevel;

		return fDefaultValue * fMultiplier + fTotalAddition;
	}

	/// <summary>
	/// Reads the three stat coefficients at the same index, so StatDefaultValues, StatMultipliers
	/// and StatAdds must be parallel arrays indexed by the number GetStatNum returns for eStatType.
	/// </summary>
	protected static FixedPoint GetStatValue( ItemUpgrade itemUpgrade, EStatType eStatType, int nLevel )
	{
		int nStatNum = itemUpgrade.GetStatNum( eStatType );

		FixedPoint fDefaultValue = itemUpgrade.StatDefaultValues[ nStatNum ];
		FixedPoint fMult = itemUpgrade.StatMultipliers[ nStatNum ];
		FixedPoint fAdd = itemUpgrade.StatAdds[ nStatNum ];

		return GetModifiedStatValue( fDefaultValue, fMult, fAdd, nLevel );
	}
	#endregion

	#region Sharing methods
	/// <param name="eAggregation">Enum representing the aggregation to be used</param>
	/// <param name="parameters">The parameters dictionary, keys should match the object arguments in the Open Graph page, values are strings.</param>
	public static void SendData( EAggregation eAggregation, Dictionary<string, object> parameters )
	{
	}

	/// <summary>
	/// Both arguments are ignored; any completed request marks the message as delivered through the
	/// shared static flag.
	/// </summary>
	public static void OnGraphRequestCompleted( string str, object obj )
	{
		MainServerCommunications.m_bOpenGraphMessageDelivered = true;
	}

	/// <summary>
	/// nUseCount is sent as a string, like every count in this class. eItem may be any spell or
	/// enchantment present in m_spellUrls.
	/// </summary>
	public static void PostFavouriteSpell( EMarketplaceItem eItem, int nUseCount, SharedState sharedState )
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();

		parameters.Add( "spell", m_spellUrls[ eItem ] + m_localeUrls[ Global.Helper.GetCurrentGameLocale() ] );
		parameters.Add( "spellnumber", nUseCount.ToString() );
		sharedState.UnsentOpenGraphMessages.Add( new OpenGraphMessage( EAggregation.FavouriteSpells, parameters ) );
	}

	/// <summary>
	/// Uses the warrior table, so eItem must be a Warrior_ value.
	/// </summary>
	public static void PostRecruitedWarriors( EMarketplaceItem eItem, int nRecruitCount, SharedState sharedState )
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();

		parameters.Add( "warrior", m_warriorUrls[ eItem ] + m_localeUrls[ Global.Helper.GetCurrentGameLocale() ] );
		parameters.Add( "warriorscount", nRecruitCount.ToString() );
		sharedState.UnsentOpenGraphMessages.Add( new OpenGraphMessage( EAggregation.RecruitedWarriors, parameters ) );
	}

	/// <summary>
	/// Uses the building table, so eItem must be a Building_ value.
	/// </summary>
	public static void PostConstructedBuildings( EMarketplaceItem eItem, int nBuildCount, SharedState sharedState )
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();

		parameters.Add( "building", m_buildingUrls[ eItem ] + m_localeUrls[ Global.Helper.GetCurrentGameLocale() ] );
		parameters.Add( "buildingscount", nBuildCount.ToString() );
		sharedState.UnsentOpenGraphMessages.Add( new OpenGraphMessage( EAggregation.ConstructedBuildings, parameters ) );
	}

	/// <summary>
	/// Sends only the item URL, with no count, because an unlock is a single event.
	/// </summary>
	public static void PostUnlockedItem( EMarketplaceItem eItem, SharedState sharedState )
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();

		parameters.Add( "item", m_shopItemUrls[ eItem ] + m_localeUrls[ Global.Helper.GetCurrentGameLocale() ] );
		sharedState.UnsentOpenGraphMessages.Add( new OpenGraphMessage( EAggregation.UnlockedItems, parameters ) );
	}

	/// <summary>
	/// Reports one stat upgrade. It records the localized currency name chosen by bPaidGold, the
	/// amount paid, the stat's display name, the new level, the stat value at that level and the
	/// item's total upgrade count.
	/// </summary>
	public static void PostUpgradedItems( EMarketplaceItem eItem, EStatType eStatType, int nUpgradeLvl, int nMoneyPaid, bool bPaidGold, UpgradableItemData itemData, SharedState sharedState )
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();

		// Localized currency label: Gold when bPaidGold is true, otherwise Diamonds.
		var strCurrency = bPaidGold ? sharedState.Texts.GetText( "Gold" ) : sharedState.Texts.GetText( "Diamonds" );
		var nTotalUpgradeCount = itemData.GetTotalUpgradesCount();

		// A new ItemUpgrade is built for eItem so its stat tables and names can be read; the same
		// nStatNum indexes StatNames further down.
		ItemUpgrade itemUpgrade = new ItemUpgrade( sharedState.Texts, eItem );
		int nStatNum = itemUpgrade.GetStatNum( eStatType );

		// The efficiency is the stat value at nUpgradeLvl, computed with the same formula as
		// GetModifiedStatValue. It is sent through FixedPoint.ToString.
		FixedPoint fStatValue = GetStatValue( itemUpgrade, eStatType, nUpgradeLvl );
		parameters.Add( "item", m_shopItemUrls[ eItem ] + m_localeUrls[ Global.Helper.GetCurrentGameLocale() ] );
		parameters.Add( "money", nMoneyPaid.ToString() );
		parameters.Add( "currency", strCurrency );
		parameters.Add( "skill", itemUpgrade.StatNames[ nStatNum ] );
		parameters.Add( "upgrade", nUpgradeLvl.ToString() );
		parameters.Add( "efficiency", fStatValue.ToString() );
		parameters.Add( "totalupgrades", nTotalUpgradeCount.ToString() );
		sharedState.UnsentOpenGraphMessages.Add( new OpenGraphMessage( EAggregation.UpgradedItems, parameters ) );
	}

	/// <summary>
	/// The star page URL is fixed; only the count varies between calls.
	/// </summary>
	public static void PostCollectedStars( int nCollectedStars, SharedState sharedState )
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();

		parameters.Add( "stars", strStarUrl + m_localeUrls[ Global.Helper.GetCurrentGameLocale() ] );
		parameters.Add( "starscount", nCollectedStars.ToString() );
		sharedState.UnsentOpenGraphMessages.Add( new OpenGraphMessage( EAggregation.CollectedStars, parameters ) );
	}
	#endregion
}
