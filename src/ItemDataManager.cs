/*
 * Keeps one ItemData entry per marketplace item and answers the balance lookups the battle code
 * makes for buildings, warriors, enchantments and spells. Many getters pick a base value from
 * Global.Consts with a switch on the enum, map the object to its marketplace item, and pass the
 * value through GetModifiedItemStat. That method scales the value by the item's upgrade
 * multipliers and adds at a level chosen from the shared static side, the AI shop level and the
 * supercharged item. When an item belongs to the other side and a second manager is linked through
 * NetworkItemManager, the lookup is handed to that manager, so each side's own upgrades apply.
 * Availability and extra per-item data round-trip as a checksummed text record through
 * GetDataString and SetItemsData. Static helpers classify sides and object types and compute radii
 * and level-based multipliers without touching instance state.
 */
using System.Collections.Generic;

/*
 * This class is used to hold the Game Properties
 */
public class ItemDataManager
{
    /// <summary>
    /// Creates entries for the 34 marketplace item values 0 through 33. Buildings and warriors get
    /// an UpgradableItemData, which carries per-stat upgrade tables, while enchantments and spells
    /// get a SpellItemData. A value whose type falls outside those four cases gets no entry, so
    /// GetItemData returns null for it. The list follows enum order, and SetItemsData relies on
    /// that order when it matches serialized segments to entries by position.
    /// </summary>
    public ItemDataManager(Texts texts)
    {
        m_itemsData = new List<ItemData>();
        // Integers are cast straight to EMarketplaceItem, so which items exist and their order in
        // the list depend on the enum's numbering.
        for (int nI = 0; nI < 34; ++nI)
        {
            EMarketplaceItem eMarketItem = (EMarketplaceItem)nI;
            // The marketplace item type decides which ItemData subclass backs the entry, and
            // therefore whether the item can carry upgradable stats.
            EMarketplaceItemType eMarketItemType = Marketplace.GetMarketplaceItemType(eMarketItem);
            switch (eMarketItemType)
            {
                case EMarketplaceItemType.Building:
                case EMarketplaceItemType.Warrior:
                    m_itemsData.Add(new UpgradableItemData(texts, eMarketItem));
                    break;

                case EMarketplaceItemType.Enchantment:
                case EMarketplaceItemType.Spell:
                    m_itemsData.Add(new SpellItemData(eMarketItem));
                    break;
            }
        }

        // Both sides' default items start available. Each item named in these two lists must have
        // an entry from the loop above, because the GetItemData result is dereferenced with no
        // null check.
        foreach (EMarketplaceItem eMarket in Global.Consts.Battle.Marketplace.OrderDefaultItems)
            GetItemData(eMarket).Available = true;

        foreach (EMarketplaceItem eMarket in Global.Consts.Battle.Marketplace.ChaosDefaultItems)
            GetItemData(eMarket).Available = true;
    }

    /// <summary>
    /// Shared by all managers: the one item whose stats GetModifiedItemStat evaluates at level 5,
    /// whatever its side or the shop level. While it holds Unknown it matches nothing the getters
    /// here pass, because each of them checks for Unknown before calling GetModifiedItemStat.
    /// </summary>
    public static EMarketplaceItem ms_eSuperchargedItem = EMarketplaceItem.Unknown;
    /// <summary>
    /// Optional second manager that holds the other side's item data. When it is set,
    /// GetModifiedItemStat hands it any item whose side differs from ms_ePlayersSide.
    /// </summary>
    public ItemDataManager NetworkItemManager { get { return m_networkItemManager; } set { m_networkItemManager = value; } }
    /// <summary>
    /// Exposes the live list itself. Replacing it changes what GetItemData, the valid-item arrays
    /// and serialization see. SetItemsData expects the list order to match the string it reads.
    /// </summary>
    public List<ItemData> ItemsData { get { return m_itemsData; } set { m_itemsData = value; } }

    /// <summary>
    /// Linear search that returns the first entry whose MarketItem matches. It returns null when
    /// none matches, for example for a value the constructor skipped.
    /// </summary>
    public ItemData GetItemData(EMarketplaceItem eMarketItem)
	{
        foreach (ItemData data in m_itemsData)
            if (data.MarketItem == eMarketItem)
                return data;
        return null;
	}

    /// <summary>
    /// Applies upgrades as value × multiplier^level + add × level, reading the multiplier and add
    /// from this stat's slot in the item's upgrade tables. Example: base 100, multiplier 1.1 and
    /// add 2 at level 2 gives 100 × 1.21 + 4 = 125. Items that are not UpgradableItemData, or that
    /// lack the stat, come back unchanged, because the multiplier stays 1 and the add stays 0.
    /// </summary>
    public FixedPoint GetModifiedItemStat(FixedPoint fStatValue, EMarketplaceItem eMarketItem, EStatType eStat)
    {
        FixedPoint fStatMult = 1;
        FixedPoint fStatAdd = 0;

        ESide eItemSide = Marketplace.GetMarketplaceItemSide(eMarketItem);
        // Items of the side not evaluated here are resolved by the linked manager. The shared
        // static side is switched to the item's side for that call, so inside it the item counts
        // as the player's own and its purchased stat levels are used. The previous side is
        // restored afterwards so later lookups here are not affected.
        if (eItemSide != ms_ePlayersSide && m_networkItemManager != null)
        {
            ESide bp = ms_ePlayersSide;
            ms_ePlayersSide = eItemSide;
            FixedPoint result = m_networkItemManager.GetModifiedItemStat(fStatValue, eMarketItem, eStat);
            ms_ePlayersSide = bp;
            return result;
        }

        // The as-cast yields null for spell and enchantment entries and for missing entries. In
        // those cases the base value passes through unmodified.
        UpgradableItemData itemData = (GetItemData(eMarketItem) as UpgradableItemData);
        if (itemData != null)
        {
            UpgradableItemData.Stat stat = itemData.GetStat(eStat);
            // The stat number indexes the parallel StatMultipliers and StatAdds arrays of the
            // item's upgrade data.
            int nStatNum = itemData.Upgrades.GetStatNum(eStat);
            if (stat != null)
            {
                // The level is chosen in this order. The supercharged item always uses 5.
                // Otherwise the player's own side uses the level bought for this stat, and the
                // other side uses the shared AI shop level. Level 0 gives multiplier^0 = 1 and add
                // × 0 = 0, so the base value comes through unchanged.
                int nLevel = eMarketItem == ms_eSuperchargedItem ? 5 : eItemSide == ms_ePlayersSide ? stat.Level : ms_nAIShopLevel;

                fStatMult = MathFixed.Pow(itemData.Upgrades.StatMultipliers[nStatNum], nLevel);
                fStatAdd = itemData.Upgrades.StatAdds[nStatNum] * nLevel;
            }
        }

        // The multiplier is applied before the add, so an add is not scaled by the multiplier.
        return fStatValue * fStatMult + fStatAdd;
    }

    /// <summary>
    /// Collects the available items whose marketplace side is Order, in list order. The Chaos
    /// method below differs only in the side it tests. Both return an empty array when nothing
    /// qualifies.
    /// </summary>
    public EMarketplaceItem[] GetValidOrderItemArray()
    {
        List<EMarketplaceItem> OrderItemArray = new List<EMarketplaceItem>();
        foreach (ItemData data in m_itemsData)
            if (data.Available && Marketplace.GetMarketplaceItemSide(data.MarketItem) == ESide.Order)
                OrderItemArray.Add(data.MarketItem);

        return OrderItemArray.ToArray();
    }

    public EMarketplaceItem[] GetValidChaosItemArray()
    {
        List<EMarketplaceItem> ChaosItemArray = new List<EMarketplaceItem>();
        foreach (ItemData data in m_itemsData)
            if (data.Available && Marketplace.GetMarketplaceItemSide(data.MarketItem) == ESide.Chaos)
                ChaosItemArray.Add(data.MarketItem);

        return ChaosItemArray.ToArray();
    }

	/// <summary>
	/// Writes each entry as a segment of '|', the item name, '?', a flag of 1 if available or 0 if
	/// not, the entry's own extra data and a newline. It then appends '=' and the MD5 sum of
	/// everything before it. Two entries Spell_Heal (available) and Warrior_Knight (not available)
	/// with no extra data give |Spell_Heal?1, newline, |Warrior_Knight?0, newline, then '=' and the
	/// sum.
	/// </summary>
	public string GetDataString()
	{
		string str = string.Empty;
		foreach (ItemData data in m_itemsData)
		{
			// The leading '|' means splitting the record on '|' yields an empty first element.
			// SetItemsData accounts for this with its nI + 1 offset.
			str += "|";
			str += data.MarketItem;
			str += "?";
			str += data.Available ? 1 : 0;
			
            // get any extra item data
			str += data.GetDataString();
			str += "\n";
		}
		// The sum is computed over the whole body, separators and newlines included, and is
		// appended last.
		str += "=" + Global.Helper.GetMd5Sum(str);
		return str;
	}

    /// <summary>
    /// Reads a record produced by GetDataString back into the existing entries. It adds no entries
    /// and removes none; it only updates availability and per-item data.
    /// </summary>
    public void SetItemsData(string strDatasString)
    {
        string strItemDatasString;
        // If the checksum helper reports failure, the method returns before any entry changes.
        // Otherwise its out string is the text that gets parsed.
        if (Global.Helper.FailedChecksumCheck(strDatasString, out strItemDatasString))
            return;

        // The text before the first '|' becomes element 0, so entry nI is read from element nI +
        // 1.
        string[] strSplitDatas = strItemDatasString.Split('|');

        // The loop is bounded by the local list, not by the segment count, so the record must hold
        // at least as many segments as there are entries.
        for (int nI = 0; nI < m_itemsData.Count; ++nI)
        {
            // Holds the position just after the last '?' in the segment. For a segment beginning
            // Spell_Heal?1, the '?' is at index 10, so this value is 11. The name is then
            // characters 0 to 9, the flag is the character at 11, and the extra data starts at 12.
            int nFirstQuestionMarkIndex = strSplitDatas[nI + 1].LastIndexOf("?") + 1;

            string strItemSubString = strSplitDatas[nI + 1].Substring(0, nFirstQuestionMarkIndex - 1);

            // A segment whose name differs from the entry at the same position is skipped, and
            // that entry's availability and data stay as they were.
            if (m_itemsData[nI].MarketItem.ToString() == strItemSubString)
            {
                // Only the character '1' marks the item available; any other character clears it.
                m_itemsData[nI].Available = strSplitDatas[nI + 1][nFirstQuestionMarkIndex] == '1' ? true : false;

                // Everything after the flag character, to the end of the segment, is handed to the
                // entry's own SetItemData.
                string strItemData = strSplitDatas[nI + 1].Substring(nFirstQuestionMarkIndex + 1, strSplitDatas[nI + 1].Length - (nFirstQuestionMarkIndex + 1));
                m_itemsData[nI].SetItemData(strItemData);
            }
        }
    }

    /// <summary>
    /// Base hit points come from the per-object constants, with the Default constant for any object
    /// without a case. If the object maps to a marketplace item, the value is then upgraded through
    /// the BuildingHealth stat; otherwise it is returned as read.
    /// </summary>
    public FixedPoint GetLevelObjHealth(ELevelObj eLevelObj)
    {
        FixedPoint nHealth = 0f;
        switch (eLevelObj)
        {
            case ELevelObj.MainCamp: nHealth = Global.Consts.Battle.LevelObjs.HP.MainCamp; break;
            case ELevelObj.SlavesCage: nHealth = Global.Consts.Battle.LevelObjs.HP.SlavesCage; break;
            case ELevelObj.Slaughterhouse: nHealth = Global.Consts.Battle.LevelObjs.HP.Slaughterhouse; break;
            case ELevelObj.ScoutTower: nHealth = Global.Consts.Battle.LevelObjs.HP.ScoutTower; break;
            case ELevelObj.PoisonTower: nHealth = Global.Consts.Battle.LevelObjs.HP.PoisonTower; break;
            case ELevelObj.Castle: nHealth = Global.Consts.Battle.LevelObjs.HP.Castle; break;
            case ELevelObj.Cottage: nHealth = Global.Consts.Battle.LevelObjs.HP.Cottage; break;
            case ELevelObj.Temple: nHealth = Global.Consts.Battle.LevelObjs.HP.Temple; break;
            case ELevelObj.GuardTower: nHealth = Global.Consts.Battle.LevelObjs.HP.GuardTower; break;
            case ELevelObj.CannonTower: nHealth = Global.Consts.Battle.LevelObjs.HP.CannonTower; break;
            case ELevelObj.Prop: nHealth = Global.Consts.Battle.LevelObjs.HP.Prop; break;
            default: nHealth = Global.Consts.Battle.LevelObjs.HP.Default; break;
        }
        EMarketplaceItem item = Marketplace.GetMarketplaceItem(eLevelObj);
        // Objects with no marketplace item, such as a Prop when it maps to Unknown, skip upgrades
        // entirely.
        if (item != EMarketplaceItem.Unknown)
            return GetModifiedItemStat(nHealth, item, EStatType.BuildingHealth);
        return nHealth;
    }

    /// <summary>
    /// Objects without a case start at 0. If the object has a marketplace item, GetModifiedItemStat
    /// can still raise that 0 through its additive part. The cage reads the SlavesCageNoPrisoner
    /// rage constant.
    /// </summary>
    public FixedPoint GetBuildingProductionQuantity(ELevelObj eLevelObj)
    {
        FixedPoint nQuantity = 0f;
        switch (eLevelObj)
        {
            case ELevelObj.MainCamp: nQuantity = Global.Consts.Battle.LevelObjs.Production.ChaosFood.MainCamp; break;
            case ELevelObj.SlavesCage: nQuantity = Global.Consts.Battle.LevelObjs.Production.Rage.SlavesCageNoPrisoner; break;
            case ELevelObj.Slaughterhouse: nQuantity = Global.Consts.Battle.LevelObjs.Production.ChaosFood.Slaughterhouse; break;
            case ELevelObj.Castle: nQuantity = Global.Consts.Battle.LevelObjs.Production.OrderFood.Castle; break;
            case ELevelObj.Cottage: nQuantity = Global.Consts.Battle.LevelObjs.Production.OrderFood.Cottage; break;
            case ELevelObj.Temple: nQuantity = Global.Consts.Battle.LevelObjs.Production.Faith.Temple; break;
        }
        EMarketplaceItem item = Marketplace.GetMarketplaceItem(eLevelObj);
        if (item != EMarketplaceItem.Unknown)
            return GetModifiedItemStat(nQuantity, item, EStatType.ProductionQuantity);
        return nQuantity;
    }

    /// <summary>
    /// Returns a production time read from the ResourceProductionTime constants, upgraded through
    /// the ProductionSpeed stat. Whether upgrades lengthen or shorten it depends only on the
    /// multipliers and adds configured for that stat.
    /// </summary>
    public FixedPoint GetBuildingProductionSpeed(ELevelObj eLevelObj)
    {
        FixedPoint fTime = 0f;
        switch (eLevelObj)
        {
            case ELevelObj.MainCamp: fTime = Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.MainCamp; break;
            case ELevelObj.Castle: fTime = Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.Castle; break;
            case ELevelObj.SlavesCage: fTime = Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.SlavesCage; break;
            case ELevelObj.Slaughterhouse: fTime = Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.Slaughterhouse; break;
            case ELevelObj.Cottage: fTime = Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.Cottage; break;
            case ELevelObj.Temple: fTime = Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.Temple; break;
        }
        EMarketplaceItem item = Marketplace.GetMarketplaceItem(eLevelObj);
        if (item != EMarketplaceItem.Unknown)
            return GetModifiedItemStat(fTime, item, EStatType.ProductionSpeed);
        return fTime;
    }

    /// <summary>
    /// The cost is upgraded through the Price stat and then rounded with MathFixed.RoundToInt.
    /// Example: a base of 100 with a price multiplier of 0.9 and an add of 0 at level 1 gives 90.
    /// Objects without a case start from 0.
    /// </summary>
    public int GetBuildingCost(ELevelObj eLevelObj)
    {
        int nCost = 0;
        switch (eLevelObj)
        {
            case ELevelObj.MainCamp: nCost = Global.Consts.Battle.LevelObjs.Cost.MainCamp; break;
            case ELevelObj.SlavesCage: nCost = Global.Consts.Battle.LevelObjs.Cost.SlavesCage; break;
            case ELevelObj.Slaughterhouse: nCost = Global.Consts.Battle.LevelObjs.Cost.Slaughterhouse; break;
            case ELevelObj.ScoutTower: nCost = Global.Consts.Battle.LevelObjs.Cost.ScoutTower; break;
            case ELevelObj.PoisonTower: nCost = Global.Consts.Battle.LevelObjs.Cost.PoisonTower; break;
            case ELevelObj.Castle: nCost = Global.Consts.Battle.LevelObjs.Cost.Castle; break;
            case ELevelObj.Cottage: nCost = Global.Consts.Battle.LevelObjs.Cost.Cottage; break;
            case ELevelObj.Temple: nCost = Global.Consts.Battle.LevelObjs.Cost.Temple; break;
            case ELevelObj.GuardTower: nCost = Global.Consts.Battle.LevelObjs.Cost.GuardTower; break;
            case ELevelObj.CannonTower: nCost = Global.Consts.Battle.LevelObjs.Cost.CannonTower; break;
        }
        EMarketplaceItem item = Marketplace.GetMarketplaceItem(eLevelObj);
        if (item != EMarketplaceItem.Unknown)
            return MathFixed.RoundToInt(GetModifiedItemStat(nCost, item, EStatType.Price));
        return nCost;
    }

    /// <summary>
    /// Reload times are plain constants with no upgrade step. Objects without a weapon case get 0.
    /// </summary>
    public FixedPoint GetBuildingReloadTime(ELevelObj eLevelObj)
    {
        FixedPoint fDuration = 0;
        switch (eLevelObj)
        {
            case ELevelObj.Castle:
                fDuration = Global.Consts.Battle.LevelObjs.Weapons.ReloadTime.Castle;
                break;

            case ELevelObj.GuardTower:
                fDuration = Global.Consts.Battle.LevelObjs.Weapons.ReloadTime.GuardTower;
                break;

            case ELevelObj.CannonTower:
                fDuration = Global.Consts.Battle.LevelObjs.Weapons.ReloadTime.CannonTower;
                break;

            case ELevelObj.MainCamp:
                fDuration = Global.Consts.Battle.LevelObjs.Weapons.ReloadTime.MainCamp;
                break;

            case ELevelObj.ScoutTower:
                fDuration = Global.Consts.Battle.LevelObjs.Weapons.ReloadTime.ScoutTower;
                break;

            case ELevelObj.PoisonTower:
                fDuration = Global.Consts.Battle.LevelObjs.Weapons.ReloadTime.PoisonTower;
                break;
        }

        return fDuration;
    }

    /// <summary>
    /// The minimum and maximum damage methods both go through the shared TowersDamage stat, so one
    /// upgrade scales both bounds alike.
    /// </summary>
    public FixedPoint GetBuildingDamageMin(ELevelObj eLevelObj)
    {
        FixedPoint nDamageMin = 0;
        switch (eLevelObj)
        {
            case ELevelObj.Castle:
                nDamageMin = Global.Consts.Battle.LevelObjs.Weapons.Damage.CastleMin;
                break;

            case ELevelObj.GuardTower:
                nDamageMin = Global.Consts.Battle.LevelObjs.Weapons.Damage.GuardTowerMin;
                break;

            case ELevelObj.CannonTower:
                nDamageMin = Global.Consts.Battle.LevelObjs.Weapons.Damage.CannonTowerMin;
                break;

            case ELevelObj.MainCamp:
                nDamageMin = Global.Consts.Battle.LevelObjs.Weapons.Damage.MainCampMin;
                break;

            case ELevelObj.ScoutTower:
                nDamageMin = Global.Consts.Battle.LevelObjs.Weapons.Damage.ScoutTowerMin;
                break;

            case ELevelObj.PoisonTower:
                nDamageMin = Global.Consts.Battle.LevelObjs.Weapons.Damage.PoisonTowerMin;
                break;
        }
        EMarketplaceItem item = Marketplace.GetMarketplaceItem(eLevelObj);
        if (item != EMarketplaceItem.Unknown)
            return GetModifiedItemStat(nDamageMin, item, EStatType.TowersDamage);
        return nDamageMin;
    }

    public FixedPoint GetBuildingDamageMax(ELevelObj eLevelObj)
    {
        FixedPoint nDamageMax = 0;
        switch (eLevelObj)
        {
            case ELevelObj.Castle:
                nDamageMax = Global.Consts.Battle.LevelObjs.Weapons.Damage.CastleMax;
                break;

            case ELevelObj.GuardTower:
                nDamageMax = Global.Consts.Battle.LevelObjs.Weapons.Damage.GuardTowerMax;
                break;

            case ELevelObj.CannonTower:
                nDamageMax = Global.Consts.Battle.LevelObjs.Weapons.Damage.CannonTowerMax;
                break;

            case ELevelObj.MainCamp:
                nDamageMax = Global.Consts.Battle.LevelObjs.Weapons.Damage.MainCampMax;
                break;

            case ELevelObj.ScoutTower:
                nDamageMax = Global.Consts.Battle.LevelObjs.Weapons.Damage.ScoutTowerMax;
                break;

            case ELevelObj.PoisonTower:
                nDamageMax = Global.Consts.Battle.LevelObjs.Weapons.Damage.PoisonTowerMax;
                break;
        }
        EMarketplaceItem item = Marketplace.GetMarketplaceItem(eLevelObj);
        if (item != EMarketplaceItem.Unknown)
            return GetModifiedItemStat(nDamageMax, item, EStatType.TowersDamage);
        return nDamageMax;
    }

    /// <summary>
    /// Objects without a weapon start at 0 range. The FiringRange upgrade is still applied if they
    /// map to a marketplace item.
    /// </summary>
    public FixedPoint GetBuildingFiringRange(ELevelObj eLevelObj)
    {
        FixedPoint nRange = 0;
        switch (eLevelObj)
        {
            case ELevelObj.Castle:
                nRange = Global.Consts.Battle.LevelObjs.Weapons.Range.Castle;
                break;

            case ELevelObj.GuardTower:
                nRange = Global.Consts.Battle.LevelObjs.Weapons.Range.GuardTower;
                break;

            case ELevelObj.CannonTower:
                nRange = Global.Consts.Battle.LevelObjs.Weapons.Range.CannonTower;
                break;

            case ELevelObj.MainCamp:
                nRange = Global.Consts.Battle.LevelObjs.Weapons.Range.MainCamp;
                break;

            case ELevelObj.ScoutTower:
                nRange = Global.Consts.Battle.LevelObjs.Weapons.Range.ScoutTower;
                break;

            case ELevelObj.PoisonTower:
                nRange = Global.Consts.Battle.LevelObjs.Weapons.Range.PoisonTower;
                break;

            default:
                nRange = 0f;
                break;
        }
        EMarketplaceItem item = Marketplace.GetMarketplaceItem(eLevelObj);
        if (item != EMarketplaceItem.Unknown)
            return GetModifiedItemStat(nRange, item, EStatType.FiringRange);
        return nRange;
    }

    /// <summary>
    /// Static and without upgrades. Warriors without a case, ChiefPaladin and SuperMutant among
    /// them, get 1 rather than 0.
    /// </summary>
    static public FixedPoint GetWarriorResurrectTime(EWarrior eWarrior)
    {
        FixedPoint Time = 0;
        switch (eWarrior)
        {
            case EWarrior.Mercenary: Time = Global.Consts.Battle.Warriors.ResurrectTime.Mercenary; break;
            case EWarrior.Knight: Time = Global.Consts.Battle.Warriors.ResurrectTime.Knight; break;
            case EWarrior.Paladin: Time = Global.Consts.Battle.Warriors.ResurrectTime.Paladin; break;
            case EWarrior.Goblin: Time = Global.Consts.Battle.Warriors.ResurrectTime.Goblin; break;
            case EWarrior.Orc: Time = Global.Consts.Battle.Warriors.ResurrectTime.Orc; break;
            case EWarrior.Mutant: Time = Global.Consts.Battle.Warriors.ResurrectTime.Mutant; break;
            default: return 1f;
        }
        return Time;
    }

    /// <summary>
    /// nLevel is an exponent, not the warrior's displayed level. The GetWarriorData overloads pass
    /// Level - 1, so a level 1 warrior gets HealthMaxMult^0 = 1. The upgrade step runs first, so
    /// its additive part is scaled by the level multiplier too. Example: upgraded health of 200
    /// with a multiplier of 1.2 at nLevel 2 gives 200 × 1.44 = 288.
    /// </summary>
    public FixedPoint GetWarriorHealth(EWarrior eWarrior, int nLevel)
    {
        FixedPoint Health = 0;
        switch (eWarrior)
        {
            case EWarrior.Mercenary: Health = Global.Consts.Battle.Warriors.HP.Mercenary; break;
            case EWarrior.Knight: Health = Global.Consts.Battle.Warriors.HP.Knight; break;
            case EWarrior.Paladin: Health = Global.Consts.Battle.Warriors.HP.Paladin; break;
            case EWarrior.ChiefPaladin: Health = Global.Consts.Battle.Warriors.HP.ChiefPaladin; break;
            case EWarrior.Goblin: Health = Global.Consts.Battle.Warriors.HP.Goblin; break;
            case EWarrior.Orc: Health = Global.Consts.Battle.Warriors.HP.Orc; break;
            case EWarrior.Mutant: Health = Global.Consts.Battle.Warriors.HP.Mutant; break;
            case EWarrior.SuperMutant: Health = Global.Consts.Battle.Warriors.HP.SuperMutant; break;
        }
        EMarketplaceItem item = Marketplace.GetMarketplaceItem(eWarrior);
        if (item != EMarketplaceItem.Unknown)
            Health = GetModifiedItemStat(Health, item, EStatType.WarriorHealth);

        return Health * MathFixed.Pow(Global.Consts.Battle.Warriors.LevelUp.HealthMaxMult, nLevel);
    }

    /// <summary>
    /// Warriors without a case return 0 at once and skip the modifier. Both damage bounds share the
    /// WarriorsDamage stat.
    /// </summary>
    public FixedPoint GetWarriorDamageMin(EWarrior eWarrior)
    {
        FixedPoint Damage = 0;
        switch (eWarrior)
        {
            case EWarrior.Mercenary: Damage = Global.Consts.Battle.Warriors.Weapons.Damage.MercenaryMin; break;
            case EWarrior.Knight: Damage = Global.Consts.Battle.Warriors.Weapons.Damage.KnightMin; break;
            case EWarrior.Paladin: Damage = Global.Consts.Battle.Warriors.Weapons.Damage.PaladinMin; break;
            case EWarrior.ChiefPaladin: Damage = Global.Consts.Battle.Warriors.Weapons.Damage.ChiefPaladinMin; break;
            case EWarrior.Goblin: Damage = Global.Consts.Battle.Warriors.Weapons.Damage.GoblinMin; break;
            case EWarrior.Orc: Damage = Global.Consts.Battle.Warriors.Weapons.Damage.OrcMin; break;
            case EWarrior.Mutant: Damage = Global.Consts.Battle.Warriors.Weapons.Damage.MutantMin; break;
            case EWarrior.SuperMutant: Damage = Global.Consts.Battle.Warriors.Weapons.Damage.SuperMutantMin; break;
            default: return 0f;
        }
        EMarketplaceItem item = Marketplace.GetMarketplaceItem(eWarrior);
        if (item != EMarketplaceItem.Unknown)
            return GetModifiedItemStat(Damage, item, EStatType.WarriorsDamage);
        return Damage;
    }

    public FixedPoint GetWarriorDamageMax(EWarrior eWarrior)
    {
        FixedPoint Damage = 0;
        switch (eWarrior)
        {
            case EWarrior.Mercenary: Damage = Global.Consts.Battle.Warriors.Weapons.Damage.MercenaryMax; break;
            case EWarrior.Knight: Damage = Global.Consts.Battle.Warriors.Weapons.Damage.KnightMax; break;
            case EWarrior.Paladin: Damage = Global.Consts.Battle.Warriors.Weapons.Damage.PaladinMax; break;
            case EWarrior.ChiefPaladin: Damage = Global.Consts.Battle.Warriors.Weapons.Damage.ChiefPaladinMax; break;
            case EWarrior.Goblin: Damage = Global.Consts.Battle.Warriors.Weapons.Damage.GoblinMax; break;
            case EWarrior.Orc: Damage = Global.Consts.Battle.Warriors.Weapons.Damage.OrcMax; break;
            case EWarrior.Mutant: Damage = Global.Consts.Battle.Warriors.Weapons.Damage.MutantMax; break;
            case EWarrior.SuperMutant: Damage = Global.Consts.Battle.Warriors.Weapons.Damage.SuperMutantMax; break;
            default: return 0f;
        }
        EMarketplaceItem item = Marketplace.GetMarketplaceItem(eWarrior);
        if (item != EMarketplaceItem.Unknown)
            return GetModifiedItemStat(Damage, item, EStatType.WarriorsDamage);
        return Damage;
    }

    /// <summary>
    /// Unknown warriors start at speed 0. The WarriorSpeed upgrade is applied only when the warrior
    /// maps to a marketplace item.
    /// </summary>
    public FixedPoint GetWarriorSpeed(EWarrior eWarrior)
    {
        FixedPoint fSpeed = 0f;
        switch (eWarrior)
        {
            case EWarrior.Knight: fSpeed = Global.Consts.Battle.Warriors.Speed.Knight; break;
            case EWarrior.Mercenary: fSpeed = Global.Consts.Battle.Warriors.Speed.Mercenary; break;
            case EWarrior.Paladin: fSpeed = Global.Consts.Battle.Warriors.Speed.Paladin; break;
            case EWarrior.ChiefPaladin: fSpeed = Global.Consts.Battle.Warriors.Speed.ChiefPaladin; break;
            case EWarrior.Orc: fSpeed = Global.Consts.Battle.Warriors.Speed.Orc; break;
            case EWarrior.Goblin: fSpeed = Global.Consts.Battle.Warriors.Speed.Goblin; break;
            case EWarrior.Mutant: fSpeed = Global.Consts.Battle.Warriors.Speed.Mutant; break;
            case EWarrior.SuperMutant: fSpeed = Global.Consts.Battle.Warriors.Speed.SuperMutant; break;
        }
        EMarketplaceItem item = Marketplace.GetMarketplaceItem(eWarrior);
        if (item != EMarketplaceItem.Unknown)
            return GetModifiedItemStat(fSpeed, item, EStatType.WarriorSpeed);
        return fSpeed;
    }

    /// <summary>
    /// Unlike the other getters, the Unknown check is on the item passed in. Any other item, even
    /// one without a case here, goes through the Price stat with a base of 0, so only its additive
    /// part can make the cost nonzero. The result is rounded to an int.
    /// </summary>
    public int GetWarriorCost(EMarketplaceItem eMarketItem)
    {
        int nCost = 0;
        switch (eMarketItem)
        {
            case EMarketplaceItem.Warrior_Mercenary: nCost = Global.Consts.Battle.Warriors.Cost.Mercenary; break;
            case EMarketplaceItem.Warrior_Knight: nCost = Global.Consts.Battle.Warriors.Cost.Knight; break;
            case EMarketplaceItem.Warrior_Paladin: nCost = Global.Consts.Battle.Warriors.Cost.Paladin; break;
            case EMarketplaceItem.Warrior_ChiefPaladin: nCost = Global.Consts.Battle.Warriors.Cost.ChiefPaladin; break;
            case EMarketplaceItem.Warrior_Goblin: nCost = Global.Consts.Battle.Warriors.Cost.Goblin; break;
            case EMarketplaceItem.Warrior_Orc: nCost = Global.Consts.Battle.Warriors.Cost.Orc; break;
            case EMarketplaceItem.Warrior_Mutant: nCost = Global.Consts.Battle.Warriors.Cost.Mutant; break;
            case EMarketplaceItem.Warrior_SuperMutant: nCost = Global.Consts.Battle.Warriors.Cost.SuperMutant; break;
        }
        if (eMarketItem != EMarketplaceItem.Unknown)
            return MathFixed.RoundToInt(GetModifiedItemStat(nCost, eMarketItem, EStatType.Price));
        return nCost;
    }

    /// <summary>
    /// Enchantment duration, area and cost come straight from constants with no upgrade step.
    /// Enchantments without a case give 0.
    /// </summary>
    public FixedPoint GetEnchantmentDuration(EEnchantment eEnchantment)
    {
        FixedPoint fDuration = 0f;
        switch (eEnchantment)
        {
            case EEnchantment.Armour: fDuration = Global.Consts.Battle.Enchantments.Duration.Armour; break;
            case EEnchantment.Repair: fDuration = Global.Consts.Battle.Enchantments.Duration.Repair; break;
            case EEnchantment.Explosives: fDuration = Global.Consts.Battle.Enchantments.Duration.Explosives; break;
            case EEnchantment.DoubleEffort: fDuration = Global.Consts.Battle.Enchantments.Duration.DoubleEffort; break;
            case EEnchantment.PatchUp: fDuration = Global.Consts.Battle.Enchantments.Duration.PatchUp; break;
            case EEnchantment.Fear: fDuration = Global.Consts.Battle.Enchantments.Duration.Fear; break;
            case EEnchantment.Overwork: fDuration = Global.Consts.Battle.Enchantments.Duration.Overwork; break;
            case EEnchantment.Spikes: fDuration = Global.Consts.Battle.Enchantments.Duration.Spikes; break;
        }
        return fDuration;
    }

    public FixedPoint GetEnchantmentArea(EEnchantment eEnchantment)
    {
        FixedPoint fArea = 0f;
        switch (eEnchantment)
        {
            case EEnchantment.Armour: fArea = Global.Consts.Battle.Enchantments.Range.Armour; break;
            case EEnchantment.Repair: fArea = Global.Consts.Battle.Enchantments.Range.Repair; break;
            case EEnchantment.Explosives: fArea = Global.Consts.Battle.Enchantments.Range.Explosives; break;
            case EEnchantment.DoubleEffort: fArea = Global.Consts.Battle.Enchantments.Range.DoubleEffort; break;
            case EEnchantment.PatchUp: fArea = Global.Consts.Battle.Enchantments.Range.PatchUp; break;
            case EEnchantment.Fear: fArea = Global.Consts.Battle.Enchantments.Range.Fear; break;
            case EEnchantment.Overwork: fArea = Global.Consts.Battle.Enchantments.Range.Overwork; break;
            case EEnchantment.Spikes: fArea = Global.Consts.Battle.Enchantments.Range.Spikes; break;
        }
        return fArea;
    }

    public FixedPoint GetEnchantmentEffect(EEnchantment eEnchantment, FixedPoint fBaseEffect)
    {
        return fBaseEffect;
    }

    public int GetEnchantmentCost(EMarketplaceItem eMarketItem)
    {
        int nCost = 0;
        switch (eMarketItem)
        {
            case EMarketplaceItem.Enchantment_Armour: nCost = Global.Consts.Battle.Enchantments.Cost.Armour; break;
            case EMarketplaceItem.Enchantment_Repair: nCost = Global.Consts.Battle.Enchantments.Cost.Repair; break;
            case EMarketplaceItem.Enchantment_Explosives: nCost = Global.Consts.Battle.Enchantments.Cost.Explosives; break;
            case EMarketplaceItem.Enchantment_Fear: nCost = Global.Consts.Battle.Enchantments.Cost.Fear; break;
            case EMarketplaceItem.Enchantment_Overwork: nCost = Global.Consts.Battle.Enchantments.Cost.Overwork; break;
            case EMarketplaceItem.Enchantment_PatchUp: nCost = Global.Consts.Battle.Enchantments.Cost.PatchUp; break;
            case EMarketplaceItem.Enchantment_DoubleEffort: nCost = Global.Consts.Battle.Enchantments.Cost.DoubleEffort; break;
            case EMarketplaceItem.Enchantment_Spikes: nCost = Global.Consts.Battle.Enchantments.Cost.Spikes; break;
        }
        return nCost;
    }

    /// <summary>
    /// Spell duration and area are plain constants. Spells without a case give 0.
    /// </summary>
    public FixedPoint GetSpellDuration(ESpell eSpell)
    {
        FixedPoint fDuration = 0;
        switch (eSpell)
        {
            case ESpell.Heal: fDuration = Global.Consts.Battle.Spells.Duration.Heal; break;
            case ESpell.Sprint: fDuration = Global.Consts.Battle.Spells.Duration.Sprint; break;
            case ESpell.Might: fDuration = Global.Consts.Battle.Spells.Duration.Might; break;
            case ESpell.Duplicate: fDuration = Global.Consts.Battle.Spells.Duration.Duplicate; break;
            case ESpell.Berserker: fDuration = Global.Consts.Battle.Spells.Duration.Berserker; break;
            case ESpell.StoneSkin: fDuration = Global.Consts.Battle.Spells.Duration.StoneSkin; break;
            case ESpell.Reanimate: fDuration = Global.Consts.Battle.Spells.Duration.Reanimate; break;
            case ESpell.Invisibility: fDuration = Global.Consts.Battle.Spells.Duration.Invisibility; break;
        }
        return fDuration;
    }

    public FixedPoint GetSpellArea(ESpell eSpell)
    {
        FixedPoint fArea = 0;
        switch (eSpell)
        {
            case ESpell.Heal: fArea = Global.Consts.Battle.Spells.Range.Heal; break;
            case ESpell.Sprint: fArea = Global.Consts.Battle.Spells.Range.Sprint; break;
            case ESpell.Might: fArea = Global.Consts.Battle.Spells.Range.Might; break;
            case ESpell.Duplicate: fArea = Global.Consts.Battle.Spells.Range.Duplicate; break;
            case ESpell.Berserker: fArea = Global.Consts.Battle.Spells.Range.Berserker; break;
            case ESpell.StoneSkin: fArea = Global.Consts.Battle.Spells.Range.StoneSkin; break;
            case ESpell.Reanimate: fArea = Global.Consts.Battle.Spells.Range.Reanimate; break;
            case ESpell.Invisibility: fArea = Global.Consts.Battle.Spells.Range.Invisibility; break;
        }
        return fArea;
    }

    /// <summary>
    /// Only Heal and Sprint have a base effect; every other spell gets 0. For Sprint the value is
    /// the SprintRunSpeedMult constant.
    /// </summary>
    public FixedPoint GetSpellBaseEffect(ESpell eSpell)
    {
        FixedPoint fEffect = 0;
        switch (eSpell)
        {
            case ESpell.Heal: fEffect = Global.Consts.Battle.Spells.Effect.Heal; break;
            case ESpell.Sprint: fEffect = Global.Consts.Battle.Spells.Effect.SprintRunSpeedMult; break;
        }
        return fEffect;
    }

    /// <summary>
    /// Unlike building and warrior costs, spell costs are returned as FixedPoint, without the Price
    /// upgrade or rounding. Items without a case give 0.
    /// </summary>
    public FixedPoint GetSpellCost(EMarketplaceItem eMarketItem)
    {
        FixedPoint nCost = 0;
        switch (eMarketItem)
        {
            case EMarketplaceItem.Spell_Heal: nCost = Global.Consts.Battle.Spells.Cost.Heal; break;
            case EMarketplaceItem.Spell_Sprint: nCost = Global.Consts.Battle.Spells.Cost.Sprint; break;
            case EMarketplaceItem.Spell_Might: nCost = Global.Consts.Battle.Spells.Cost.Might; break;
            case EMarketplaceItem.Spell_Duplicate: nCost = Global.Consts.Battle.Spells.Cost.Duplicate; break;
            case EMarketplaceItem.Spell_Berserker: nCost = Global.Consts.Battle.Spells.Cost.Berserker; break;
            case EMarketplaceItem.Spell_StoneSkin: nCost = Global.Consts.Battle.Spells.Cost.StoneSkin; break;
            case EMarketplaceItem.Spell_Reanimate: nCost = Global.Consts.Battle.Spells.Cost.Reanimate; break;
            case EMarketplaceItem.Spell_Invisibility: nCost = Global.Consts.Battle.Spells.Cost.Invisibility; break;
        }
        return nCost;
    }

    /// <summary>
    /// MainCamp and Castle have no case, so they fall to the Default build time along with any
    /// other object.
    /// </summary>
    public FixedPoint GetConstructionTime(ELevelObj eBuilding)
    {
        switch (eBuilding)
        {
            case ELevelObj.SlavesCage: return Global.Consts.Battle.LevelObjs.BuildTime.SlavesCage;
            case ELevelObj.Slaughterhouse: return Global.Consts.Battle.LevelObjs.BuildTime.Slaughterhouse;
            case ELevelObj.ScoutTower: return Global.Consts.Battle.LevelObjs.BuildTime.ScoutTower;
            case ELevelObj.PoisonTower: return Global.Consts.Battle.LevelObjs.BuildTime.PoisonTower;
            case ELevelObj.Cottage: return Global.Consts.Battle.LevelObjs.BuildTime.Cottage;
            case ELevelObj.Temple: return Global.Consts.Battle.LevelObjs.BuildTime.Temple;
            case ELevelObj.GuardTower: return Global.Consts.Battle.LevelObjs.BuildTime.GuardTower;
            case ELevelObj.CannonTower: return Global.Consts.Battle.LevelObjs.BuildTime.CanonTower;
            default: return Global.Consts.Battle.LevelObjs.BuildTime.Default;
        }
    }

    /// <summary>
    /// BuildingPlace has its own height. Objects without a case, Prop included, use the Default
    /// height.
    /// </summary>
    public FixedPoint GetLevelObjHeight(ELevelObj eLevelObj)
    {
        switch (eLevelObj)
        {
            case ELevelObj.BuildingPlace: return Global.Consts.Battle.LevelObjs.Height.BuildingPlace;
            case ELevelObj.MainCamp: return Global.Consts.Battle.LevelObjs.Height.MainCamp;
            case ELevelObj.SlavesCage: return Global.Consts.Battle.LevelObjs.Height.SlavesCage;
            case ELevelObj.Slaughterhouse: return Global.Consts.Battle.LevelObjs.Height.Slaughterhouse;
            case ELevelObj.ScoutTower: return Global.Consts.Battle.LevelObjs.Height.ScoutTower;
            case ELevelObj.PoisonTower: return Global.Consts.Battle.LevelObjs.Height.PoisonTower;
            case ELevelObj.Castle: return Global.Consts.Battle.LevelObjs.Height.Castle;
            case ELevelObj.Cottage: return Global.Consts.Battle.LevelObjs.Height.Cottage;
            case ELevelObj.Temple: return Global.Consts.Battle.LevelObjs.Height.Temple;
            case ELevelObj.GuardTower: return Global.Consts.Battle.LevelObjs.Height.GuardTower;
            case ELevelObj.CannonTower: return Global.Consts.Battle.LevelObjs.Height.CannonTower;
            default: return Global.Consts.Battle.LevelObjs.Height.Default;
        }
    }

    /// <summary>
    /// Chaos-side objects yield faith when destroyed: the building cost times nLevel times
    /// OrderFaithOnDestructionCostMult, rounded. Example: a cost of 60 at level 2 with a multiplier
    /// of 0.5 gives 60 × 2 × 0.5 = 60. MainCamp is excluded up front even though GetLevelObjSide
    /// puts it on the Chaos side. Order-side and Unknown objects give 0.
    /// </summary>
    public int GetLevelObjFaithOnDestruction(ELevelObj eLevelObj, int nLevel)
    {
        if (eLevelObj == ELevelObj.MainCamp)
            return 0;

        int nFaithOnDestuction = 0;
        ESide side = GetLevelObjSide(eLevelObj);
        if (side == ESide.Chaos)
        {
            // GetBuildingCost already includes the Price upgrade, so buying that upgrade also
            // changes this reward.
            FixedPoint fBuildingFoodCost = GetBuildingCost(eLevelObj) * nLevel;
            nFaithOnDestuction = MathFixed.RoundToInt(fBuildingFoodCost * Global.Consts.Battle.LevelObjs.OrderFaithOnDestructionCostMult);
        }
        return nFaithOnDestuction;
    }

    /// <summary>
    /// Mirror of the faith reward. Order-side objects except Castle yield chaos food of cost ×
    /// nLevel × FoodOnDestructionCostMult, rounded. Chaos-side and Unknown objects give 0.
    /// </summary>
    public int GetLevelObjChaosFoodOnDestruction(ELevelObj eLevelObj, int nLevel)
    {
        if (eLevelObj == ELevelObj.Castle)
            return 0;

        int nChaosFoodOnDestuction = 0;
        ESide side = GetLevelObjSide(eLevelObj);
        if (side == ESide.Order)
        {
            FixedPoint fBuildingFoodCost = GetBuildingCost(eLevelObj) * nLevel;
            nChaosFoodOnDestuction = MathFixed.RoundToInt(fBuildingFoodCost * Global.Consts.Battle.LevelObjs.FoodOnDestructionCostMult);
        }
        return nChaosFoodOnDestuction;
    }

    /// <summary>
    /// Warriors without a case get height 0.
    /// </summary>
    public FixedPoint GetWarriorDefaultHeight(EWarrior eWarrior)
    {
        switch (eWarrior)
        {
            case EWarrior.Mercenary: return Global.Consts.Battle.Warriors.Height.Mercenary;
            case EWarrior.Knight: return Global.Consts.Battle.Warriors.Height.Knight;
            case EWarrior.Paladin: return Global.Consts.Battle.Warriors.Height.Paladin;
            case EWarrior.ChiefPaladin: return Global.Consts.Battle.Warriors.Height.ChiefPaladin;
            case EWarrior.Goblin: return Global.Consts.Battle.Warriors.Height.Goblin;
            case EWarrior.Orc: return Global.Consts.Battle.Warriors.Height.Orc;
            case EWarrior.Mutant: return Global.Consts.Battle.Warriors.Height.Mutant;
            case EWarrior.SuperMutant: return Global.Consts.Battle.Warriors.Height.SuperMutant;
            default: return 0f;
        }
    }

    /// <summary>
    /// Static constant lookup with no upgrade step. Objects without a weapon get 0.
    /// </summary>
    static public FixedPoint GetProjectileSpeed(ELevelObj eLevelObj)
    {
        switch (eLevelObj)
        {
            case ELevelObj.Castle: return Global.Consts.Battle.LevelObjs.Weapons.ProjectileSpeed.Castle;
            case ELevelObj.GuardTower: return Global.Consts.Battle.LevelObjs.Weapons.ProjectileSpeed.GuardTower;
            case ELevelObj.CannonTower: return Global.Consts.Battle.LevelObjs.Weapons.ProjectileSpeed.CannonTower;
            case ELevelObj.MainCamp: return Global.Consts.Battle.LevelObjs.Weapons.ProjectileSpeed.MainCamp;
            case ELevelObj.ScoutTower: return Global.Consts.Battle.LevelObjs.Weapons.ProjectileSpeed.ScoutTower;
            case ELevelObj.PoisonTower: return Global.Consts.Battle.LevelObjs.Weapons.ProjectileSpeed.PoisonTower;
            default: return 0f;
        }
    }

    /// <summary>
    /// Static constant lookup. Warriors without a case get mass 0.
    /// </summary>
    static public FixedPoint GetWarriorMass(EWarrior eWarrior)
    {
        FixedPoint Mass = 0;
        switch (eWarrior)
        {
            case EWarrior.Knight: Mass = Global.Consts.Battle.Warriors.Mass.Knight; break;
            case EWarrior.Mercenary: Mass = Global.Consts.Battle.Warriors.Mass.Mercenary; break;
            case EWarrior.Paladin: Mass = Global.Consts.Battle.Warriors.Mass.Paladin; break;
            case EWarrior.ChiefPaladin: Mass = Global.Consts.Battle.Warriors.Mass.ChiefPaladin; break;
            case EWarrior.Orc: Mass = Global.Consts.Battle.Warriors.Mass.Orc; break;
            case EWarrior.Goblin: Mass = Global.Consts.Battle.Warriors.Mass.Goblin; break;
            case EWarrior.Mutant: Mass = Global.Consts.Battle.Warriors.Mass.Mutant; break;
            case EWarrior.SuperMutant: Mass = Global.Consts.Battle.Warriors.Mass.SuperMutant; break;
        }
        return Mass;
    }

    /// <summary>
    /// Any attack type other than Normal1 selects the second duration table, so Rare passed here
    /// reads NormalAttackDuration2. Warriors without a case get 0.
    /// </summary>
    public FixedPoint GetWarriorNormalAttackDuration(EWarrior eWarrior, EAttackType eAttackType)
    {
        FixedPoint Duration = 0;
        switch (eWarrior)
        {
            case EWarrior.Knight: Duration = eAttackType == EAttackType.Normal1 ? Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.Knight : Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.Knight; break;
            case EWarrior.Mercenary: Duration = eAttackType == EAttackType.Normal1 ? Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.Mercenary : Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.Mercenary; break;
            case EWarrior.Paladin: Duration = eAttackType == EAttackType.Normal1 ? Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.Paladin : Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.Paladin; break;
            case EWarrior.ChiefPaladin: Duration = eAttackType == EAttackType.Normal1 ? Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.ChiefPaladin : Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.ChiefPaladin; break;
            case EWarrior.Orc: Duration = eAttackType == EAttackType.Normal1 ? Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.Orc : Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.Orc; break;
            case EWarrior.Goblin: Duration = eAttackType == EAttackType.Normal1 ? Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.Goblin : Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.Goblin; break;
            case EWarrior.Mutant: Duration = eAttackType == EAttackType.Normal1 ? Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.Mutant : Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.Mutant; break;
            case EWarrior.SuperMutant: Duration = eAttackType == EAttackType.Normal1 ? Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration1.SuperMutant : Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration2.SuperMutant; break;
        }
        return Duration;
    }

    public FixedPoint GetWarriorRareAttackDuration(EWarrior eWarrior)
    {
        FixedPoint Duration = 0;
        switch (eWarrior)
        {
            case EWarrior.Knight: Duration = Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Knight; break;
            case EWarrior.Mercenary: Duration = Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Mercenary; break;
            case EWarrior.Paladin: Duration = Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Paladin; break;
            case EWarrior.ChiefPaladin: Duration = Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.ChiefPaladin; break;
            case EWarrior.Orc: Duration = Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Orc; break;
            case EWarrior.Goblin: Duration = Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Goblin; break;
            case EWarrior.Mutant: Duration = Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Mutant; break;
            case EWarrior.SuperMutant: Duration = Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.SuperMutant; break;
        }
        return Duration;
    }

    /// <summary>
    /// Follows the same rule as the duration lookup: Normal1 reads the first phase table and any
    /// other type reads the second. Unknown warriors get phase 0.
    /// </summary>
    public FixedPoint GetWarriorNormalHitAtPhase(EWarrior eWarrior, EAttackType eAttackType)
    {
        FixedPoint Phase = 0;
        switch (eWarrior)
        {
            case EWarrior.Knight: Phase = eAttackType == EAttackType.Normal1 ? Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase1.Knight : Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase2.Knight; break;
            case EWarrior.Mercenary: Phase = eAttackType == EAttackType.Normal1 ? Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase1.Mercenary : Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase2.Mercenary; break;
            case EWarrior.Paladin: Phase = eAttackType == EAttackType.Normal1 ? Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase1.Paladin : Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase2.Paladin; break;
            case EWarrior.ChiefPaladin: Phase = eAttackType == EAttackType.Normal1 ? Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase1.ChiefPaladin : Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase2.ChiefPaladin; break;
            case EWarrior.Orc: Phase = eAttackType == EAttackType.Normal1 ? Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase1.Orc : Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase2.Orc; break;
            case EWarrior.Goblin: Phase = eAttackType == EAttackType.Normal1 ? Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase1.Goblin : Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase2.Goblin; break;
            case EWarrior.Mutant: Phase = eAttackType == EAttackType.Normal1 ? Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase1.Mutant : Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase2.Mutant; break;
            case EWarrior.SuperMutant: Phase = eAttackType == EAttackType.Normal1 ? Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase1.SuperMutant : Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase2.SuperMutant; break;
        }
        return Phase;
    }

    /// <summary>
    /// Returns FixedPoint.MaxValue for each warrior and attack type without a second hit. The
    /// combinations that have one are Orc, Mutant and SuperMutant on Normal1, Knight on Normal2,
    /// and Goblin on Rare. These are exactly the cases where GetWarriorAttackCount returns 2, so
    /// the two tables line up case by case.
    /// </summary>
    public FixedPoint GetWarriorSecondHitAtPhase(EWarrior eWarrior, EAttackType eAttackType)
    {
        FixedPoint fPhase = FixedPoint.MaxValue;
        switch (eAttackType)
        {
            case EAttackType.Normal1:
                switch (eWarrior)
                {
                    case EWarrior.Orc: fPhase = Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase1.Orc2; break;
                    case EWarrior.Mutant: fPhase = Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase1.Mutant2; break;
                    case EWarrior.SuperMutant: fPhase = Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase1.SuperMutant2; break;
                }
                break;

            case EAttackType.Normal2:
                switch (eWarrior)
                {
                    case EWarrior.Knight: fPhase = Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase2.Knight2; break;
                }
                break;

            case EAttackType.Rare:
                switch (eWarrior)
                {
                    case EWarrior.Goblin: fPhase = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.Goblin2; break;
                }
                break;
        }
        return fPhase;
    }

    /// <summary>
    /// The three Order foot soldiers other than Knight always hit once. Warriors without a case get
    /// 0 hits.
    /// </summary>
    public int GetWarriorAttackCount(EWarrior eWarrior, EAttackType eAttackType)
    {
        int nAttackCount = 0;
        switch (eWarrior)
        {
            case EWarrior.Mercenary:
            case EWarrior.Paladin:
            case EWarrior.ChiefPaladin:
                nAttackCount = 1; break;
            case EWarrior.Knight: nAttackCount = eAttackType == EAttackType.Normal2 ? 2 : 1; break;
            case EWarrior.Orc:
            case EWarrior.Mutant:
            case EWarrior.SuperMutant:
                nAttackCount = eAttackType == EAttackType.Normal1 ? 2 : 1; break;
            case EWarrior.Goblin: nAttackCount = eAttackType == EAttackType.Rare ? 2 : 1; break;
        }
        return nAttackCount;
    }

    /// <summary>
    /// The rare-attack hit phase has no attack-type split. Warriors without a case get 0.
    /// </summary>
    public FixedPoint GetWarriorRareHitAtPhase(EWarrior eWarrior)
    {
        FixedPoint Phase = 0;
        switch (eWarrior)
        {
            case EWarrior.Knight: Phase = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.Knight; break;
            case EWarrior.Mercenary: Phase = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.Mercenary; break;
            case EWarrior.Paladin: Phase = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.Paladin; break;
            case EWarrior.ChiefPaladin: Phase = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.ChiefPaladin; break;
            case EWarrior.Orc: Phase = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.Orc; break;
            case EWarrior.Goblin: Phase = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.Goblin; break;
            case EWarrior.Mutant: Phase = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.Mutant; break;
            case EWarrior.SuperMutant: Phase = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.SuperMutant; break;
        }
        return Phase;
    }

    /// <summary>
    /// Warriors without a case get a chance of 0.
    /// </summary>
    public FixedPoint GetWarriorNormalChangeTargetChance(EWarrior eWarrior)
    {
        FixedPoint Chance = 0;
        switch (eWarrior)
        {
            case EWarrior.Knight: Chance = Global.Consts.Battle.Warriors.NormalChangeTargetChance.Knight; break;
            case EWarrior.Mercenary: Chance = Global.Consts.Battle.Warriors.NormalChangeTargetChance.Mercenary; break;
            case EWarrior.Paladin: Chance = Global.Consts.Battle.Warriors.NormalChangeTargetChance.Paladin; break;
            case EWarrior.ChiefPaladin: Chance = Global.Consts.Battle.Warriors.NormalChangeTargetChance.ChiefPaladin; break;
            case EWarrior.Orc: Chance = Global.Consts.Battle.Warriors.NormalChangeTargetChance.Orc; break;
            case EWarrior.Goblin: Chance = Global.Consts.Battle.Warriors.NormalChangeTargetChance.Goblin; break;
            case EWarrior.Mutant: Chance = Global.Consts.Battle.Warriors.NormalChangeTargetChance.Mutant; break;
            case EWarrior.SuperMutant: Chance = Global.Consts.Battle.Warriors.NormalChangeTargetChance.SuperMutant; break;
        }
        return Chance;
    }

    /// <summary>
    /// Static. ChiefPaladin, SuperMutant and any other warrior without a case use the Default base.
    /// The base is scaled by ExperienceMaxMult^nLevel and rounded. Example: with base 100 and
    /// multiplier 1.5, nLevel 0 gives 100 and nLevel 2 gives 225.
    /// </summary>
    static public int GetWarriorLevelUpExperience(EWarrior eWarrior, int nLevel)
    {
        int Experience = 0;
        switch (eWarrior)
        {
            case EWarrior.Knight: Experience = Global.Consts.Battle.Warriors.LevelUpExperience.Knight; break;
            case EWarrior.Mercenary: Experience = Global.Consts.Battle.Warriors.LevelUpExperience.Mercenary; break;
            case EWarrior.Paladin: Experience = Global.Consts.Battle.Warriors.LevelUpExperience.Paladin; break;
            case EWarrior.Orc: Experience = Global.Consts.Battle.Warriors.LevelUpExperience.Orc; break;
            case EWarrior.Goblin: Experience = Global.Consts.Battle.Warriors.LevelUpExperience.Goblin; break;
            case EWarrior.Mutant: Experience = Global.Consts.Battle.Warriors.LevelUpExperience.Mutant; break;
            default: Experience = Global.Consts.Battle.Warriors.LevelUpExperience.Default; break;
        }
        return MathFixed.RoundToInt(Experience * MathFixed.Pow(Global.Consts.Battle.Warriors.LevelUp.ExperienceMaxMult, nLevel));
    }

    /// <summary>
    /// Only Mercenary, Knight and Paladin have their own value. Every other warrior, Chaos warriors
    /// included, gets the Default constant.
    /// </summary>
    public int GetWarriorChaosFoodOnKill(EWarrior eWarrior)
    {
        int nChaosFood = 0;
        switch (eWarrior)
        {
            case EWarrior.Mercenary: nChaosFood = Global.Consts.Battle.Warriors.ChaosFoodOnKill.Mercenary; break;
            case EWarrior.Knight: nChaosFood = Global.Consts.Battle.Warriors.ChaosFoodOnKill.Knight; break;
            case EWarrior.Paladin: nChaosFood = Global.Consts.Battle.Warriors.ChaosFoodOnKill.Paladin; break;
            default: nChaosFood = Global.Consts.Battle.Warriors.ChaosFoodOnKill.Default; break;
        }
        return nChaosFood;
    }

    /// <summary>
    /// Goblin, Orc and Mutant have their own value; every other warrior gets the Default constant.
    /// </summary>
    public int GetWarriorFaithOnKill(EWarrior eWarrior)
    {
        int nFaith = 0;
        switch (eWarrior)
        {
            case EWarrior.Goblin: nFaith = Global.Consts.Battle.Warriors.FaithOnKill.Goblin; break;
            case EWarrior.Orc: nFaith = Global.Consts.Battle.Warriors.FaithOnKill.Orc; break;
            case EWarrior.Mutant: nFaith = Global.Consts.Battle.Warriors.FaithOnKill.Mutant; break;
            default: nFaith = Global.Consts.Battle.Warriors.FaithOnKill.Default; break;
        }
        return nFaith;
    }

    /// <summary>
    /// Goblin, Orc and Mutant have their own value; every other warrior gets the Default constant.
    /// </summary>
    public int GetWarriorOrderFoodOnKill(EWarrior eWarrior, int nLevel)
    {
        int nOrderFood = 0;
        switch (eWarrior)
        {
            case EWarrior.Goblin: nOrderFood = Global.Consts.Battle.Warriors.OrderFoodOnKill.Goblin; break;
            case EWarrior.Orc: nOrderFood = Global.Consts.Battle.Warriors.OrderFoodOnKill.Orc; break;
            case EWarrior.Mutant: nOrderFood = Global.Consts.Battle.Warriors.OrderFoodOnKill.Mutant; break;
            default: nOrderFood = Global.Consts.Battle.Warriors.OrderFoodOnKill.Default; break;
        }
        return nOrderFood;
    }

    /// <summary>
    /// Builds a fresh level 1 record for a warrior stationed at home. It starts with zero
    /// experience, full health, no poison, not summoned, neutral custom multipliers and the global
    /// heal-at-home value.
    /// </summary>
    public WarriorInBuilding GetWarriorData(EWarrior eWarrior, LevelObjModel home)
    {
        WarriorInBuilding data = new WarriorInBuilding();
        data.Warrior = eWarrior;
        data.Level = 1;
        data.ExperienceNow = 0;
        data.ExperienceMax = GetWarriorLevelUpExperience(eWarrior, data.Level - 1);
        // This overload asks for both experience and health at level 0, matching Level - 1.
        data.HealthMax = GetWarriorHealth(eWarrior, data.Level - 1);
        data.HealthNow = data.HealthMax;
        data.Home = home;
        data.PoisonDamage = 0;
        data.Summoned = false;
        data.CustomDamageMult = 1f;
        data.CustomHealthMult = 1f;
        data.CustomScaleMult = 1f;
        data.HealAtHome = Global.Consts.Battle.Warriors.AllWarriorsHealHP;
        return data;
    }

    /// <summary>
    /// Same as the level 1 overload but at nLevel. The experience and health tables are indexed
    /// with nLevel - 1, so level 1 reads index 0.
    /// </summary>
    public WarriorInBuilding GetWarriorData(EWarrior eWarrior, LevelObjModel home, int nLevel)
    {
        WarriorInBuilding data = new WarriorInBuilding();
        data.Warrior = eWarrior;
        data.Level = nLevel;
        data.ExperienceNow = 0;
        data.ExperienceMax = GetWarriorLevelUpExperience(eWarrior, data.Level - 1);
        data.HealthMax = GetWarriorHealth(eWarrior, data.Level - 1);
        data.HealthNow = data.HealthMax;
        data.Home = home;
        data.PoisonDamage = 0;
        data.Summoned = false;
        data.CustomDamageMult = 1f;
        data.CustomHealthMult = 1f;
        data.CustomScaleMult = 1f;
        data.HealAtHome = Global.Consts.Battle.Warriors.AllWarriorsHealHP;
        return data;
    }

    /// <summary>
    /// With bAlmostLeveled, experience starts one point below the level-up threshold, so one more
    /// point makes it equal ExperienceMax.
    /// </summary>
    public WarriorInBuilding GetWarriorData(EWarrior eWarrior, LevelObjModel home, int nLevel, bool bAlmostLeveled)
    {
        WarriorInBuilding data = new WarriorInBuilding();
        data.Warrior = eWarrior;
        data.Level = nLevel;
        data.ExperienceNow = bAlmostLeveled ? GetWarriorLevelUpExperience(eWarrior, data.Level - 1) - 1 : 0;
        data.ExperienceMax = GetWarriorLevelUpExperience(eWarrior, data.Level - 1);
        data.HealthMax = GetWarriorHealth(eWarrior, data.Level - 1);
        data.HealthNow = data.HealthMax;
        data.Home = home;
        data.PoisonDamage = 0;
        data.Summoned = false;
        data.CustomDamageMult = 1f;
        data.CustomHealthMult = 1f;
        data.CustomScaleMult = 1f;
        data.HealAtHome = Global.Consts.Battle.Warriors.AllWarriorsHealHP;
        return data;
    }

    /// <summary>
    /// Snapshots a live warrior model into a WarriorInBuilding, copying level, experience, home and
    /// poison from its Soul and health and the summoned flag from the model. The custom multipliers
    /// and HealAtHome fall back to 1 and the global heal value when Soul is null.
    /// </summary>
    public WarriorInBuilding GetWarriorData(WarriorModel warrior)
    {
        return new WarriorInBuilding()
        {
            Warrior = warrior.Warrior,
            Level = warrior.Soul.Level,
            ExperienceNow = warrior.Soul.ExperienceNow,
            ExperienceMax = warrior.Soul.ExperienceMax,
            HealthMax = warrior.HealthMax,
            HealthNow = warrior.HealthNow,
            Home = warrior.Soul.Home,
            PoisonDamage = warrior.Soul.PoisonDamage,
            Summoned = warrior.Summoned,
            CustomDamageMult = warrior.Soul != null ? warrior.Soul.CustomDamagMult : 1f,
            CustomHealthMult = warrior.Soul != null ? warrior.Soul.CustomHealthMult : 1f,
            CustomScaleMult = warrior.Soul != null ? warrior.Soul.CustomScaleMult : 1f,
            HealAtHome = warrior.Soul != null ? warrior.Soul.HealAtHome : Global.Consts.Battle.Warriors.AllWarriorsHealHP
        };
    }

    /// <summary>
    /// Returns the price of an item and writes the resource paid for it into reGameResource. Order
    /// buildings and warriors use OrderFood and Chaos ones use ChaosFood. The first four
    /// enchantments use Faith and the other four use Rage. Items without a case, which includes
    /// spells, ChiefPaladin and SuperMutant, return 0 and leave reGameResource as the caller passed
    /// it.
    /// </summary>
    public int GetItemPriceForAI(EMarketplaceItem eItem, ref EBattleResource reGameResource)
    {
        int nPrice = 0;
        switch (eItem)
        {
            case EMarketplaceItem.Building_Castle:
            case EMarketplaceItem.Building_Cottage:
            case EMarketplaceItem.Building_Temple:
            case EMarketplaceItem.Building_GuardTower:
            case EMarketplaceItem.Building_CannonTower:
                // Building prices go through GetBuildingCost on the mapped object, so they include
                // the Price upgrade and rounding. Warrior prices likewise go through
                // GetWarriorCost.
                nPrice = GetBuildingCost(Marketplace.GetLevelObjType(eItem));
                reGameResource = EBattleResource.OrderFood;
                break;

            case EMarketplaceItem.Building_MainCamp:
            case EMarketplaceItem.Building_Butchery:
            case EMarketplaceItem.Building_Trap:
            case EMarketplaceItem.Building_ScoutTower:
            case EMarketplaceItem.Building_PoisonTower:
                nPrice = GetBuildingCost(Marketplace.GetLevelObjType(eItem));
                reGameResource = EBattleResource.ChaosFood;
                break;

            case EMarketplaceItem.Warrior_Goblin:
            case EMarketplaceItem.Warrior_Orc:
            case EMarketplaceItem.Warrior_Mutant:
                nPrice = GetWarriorCost(eItem);
                reGameResource = EBattleResource.ChaosFood;
                break;

            case EMarketplaceItem.Warrior_Mercenary:
            case EMarketplaceItem.Warrior_Knight:
            case EMarketplaceItem.Warrior_Paladin:
                nPrice = GetWarriorCost(eItem);
                reGameResource = EBattleResource.OrderFood;
                break;

            case EMarketplaceItem.Enchantment_Armour:
            case EMarketplaceItem.Enchantment_Repair:
            case EMarketplaceItem.Enchantment_Explosives:
            case EMarketplaceItem.Enchantment_DoubleEffort:
                nPrice = GetEnchantmentCost(eItem);
                reGameResource = EBattleResource.Faith;
                break;

            case EMarketplaceItem.Enchantment_PatchUp:
            case EMarketplaceItem.Enchantment_Fear:
            case EMarketplaceItem.Enchantment_Overwork:
            case EMarketplaceItem.Enchantment_Spikes:
                nPrice = GetEnchantmentCost(eItem);
                reGameResource = EBattleResource.Rage;
                break;
        }
        return nPrice;
    }

    /// <summary>
    /// Order and Chaos each get four warriors. Any other value is Unknown.
    /// </summary>
    static public ESide GetWarriorSide(EWarrior eWarrior)
    {
        ESide eSide = ESide.Unknown;
        switch (eWarrior)
        {
            case EWarrior.Mercenary:
            case EWarrior.Knight:
            case EWarrior.Paladin:
            case EWarrior.ChiefPaladin:
                eSide = ESide.Order; break;

            case EWarrior.Goblin:
            case EWarrior.Orc:
            case EWarrior.Mutant:
            case EWarrior.SuperMutant:
                eSide = ESide.Chaos; break;

            default:
                eSide = ESide.Unknown; break;
        }
        return eSide;
    }

    /// <summary>
    /// Order gets Armour, Repair, Explosives and DoubleEffort, and Chaos gets the other four,
    /// matching the Faith and Rage split in GetItemPriceForAI. Anything else stays Unknown.
    /// </summary>
    static public ESide GetEnchantSide(EEnchantment eEnchantment)
    {
        ESide eSide = ESide.Unknown;
        switch (eEnchantment)
        {
            case EEnchantment.Armour:
            case EEnchantment.Repair:
            case EEnchantment.Explosives:
            case EEnchantment.DoubleEffort:
                eSide = ESide.Order; break;

            case EEnchantment.PatchUp:
            case EEnchantment.Fear:
            case EEnchantment.Spikes:
            case EEnchantment.Overwork:
                eSide = ESide.Chaos; break;
        }
        return eSide;
    }

    /// <summary>
    /// BuildingPlace and objects without a case, such as Prop, are Unknown, which makes both
    /// destruction-reward methods above return 0 for them.
    /// </summary>
    static public ESide GetLevelObjSide(ELevelObj eLevelObj)
    {
        ESide eSide = ESide.Unknown;
        switch (eLevelObj)
        {
            case ELevelObj.BuildingPlace: eSide = ESide.Unknown; break;

            case ELevelObj.Castle:
            case ELevelObj.Cottage:
            case ELevelObj.Temple:
            case ELevelObj.GuardTower:
            case ELevelObj.CannonTower: eSide = ESide.Order; break;

            case ELevelObj.MainCamp:
            case ELevelObj.Slaughterhouse:
            case ELevelObj.SlavesCage:
            case ELevelObj.ScoutTower:
            case ELevelObj.PoisonTower: eSide = ESide.Chaos; break;
        }
        return eSide;
    }

    /// <summary>
    /// Maps Order and Chaos to each other. Any other side, Unknown included, gives Unknown.
    /// </summary>
    static public ESide GetEnemySide(ESide eSide)
    {
        switch (eSide)
        {
            case ESide.Order: return ESide.Chaos;
            case ESide.Chaos: return ESide.Order;
        }
        return ESide.Unknown;
    }

    /// <summary>
    /// Heal, Sprint, Might and Duplicate belong to Order, and the other four spells to Chaos.
    /// Anything else is Unknown.
    /// </summary>
    static public ESide GetSpellSide(ESpell eSpell)
    {
        switch (eSpell)
        {
            case ESpell.Heal: return ESide.Order;
            case ESpell.Sprint: return ESide.Order;
            case ESpell.Might: return ESide.Order;
            case ESpell.Duplicate: return ESide.Order;
            case ESpell.Berserker: return ESide.Chaos;
            case ESpell.StoneSkin: return ESide.Chaos;
            case ESpell.Invisibility: return ESide.Chaos;
            case ESpell.Reanimate: return ESide.Chaos;
        }
        return ESide.Unknown;
    }

    /// <summary>
    /// Case order does not matter in a C# switch, so Prop and the default branch both give Unknown.
    /// SlavesCage counts as Defense, while Slaughterhouse counts as Production.
    /// </summary>
    static public ELevelObjType GetLevelObjType(ELevelObj eLevelObj)
    {
        switch (eLevelObj)
        {
            case ELevelObj.BuildingPlace: return ELevelObjType.BuildingPlace;
            case ELevelObj.MainCamp: return ELevelObjType.Production;
            case ELevelObj.Slaughterhouse: return ELevelObjType.Production;
            case ELevelObj.SlavesCage: return ELevelObjType.Defense;
            case ELevelObj.ScoutTower: return ELevelObjType.Defense;
            case ELevelObj.PoisonTower: return ELevelObjType.Defense;
            case ELevelObj.Castle: return ELevelObjType.Production;
            case ELevelObj.Cottage: return ELevelObjType.Production;
            case ELevelObj.Temple: return ELevelObjType.Production;
            case ELevelObj.GuardTower: return ELevelObjType.Defense;
            case ELevelObj.CannonTower: return ELevelObjType.Defense;
            default: return ELevelObjType.Unknown;
            case ELevelObj.Prop: return ELevelObjType.Unknown;
        }
    }

    /// <summary>
    /// Adds half of the largest warrior footprint to a parent radius. MainCamp, Castle and Prop use
    /// the caller's fRadius. Other objects use their side's maximum building radius, and any side
    /// other than Order takes the Chaos maximum. Example: a largest warrior radius of 1 with
    /// ScaleMult 1.1 widens to 1.3, so a parent of 5 gives 5 + 1.3 / 2 = 5.65.
    /// </summary>
    static public FixedPoint GetBoundingRadius(ELevelObj eLevelObj, ESide eSide, FixedPoint fRadius)
    {
        FixedPoint fParentRadius = 0;
        if (eLevelObj == ELevelObj.MainCamp || eLevelObj == ELevelObj.Castle || eLevelObj == ELevelObj.Prop)
            fParentRadius = fRadius;
        else
            fParentRadius = eSide == ESide.Order ? Global.Consts.Battle.LevelObjs.MaxOrderBuildingRadius : Global.Consts.Battle.LevelObjs.MaxChaosBuildingRadius;

        FixedPoint fChildRadius = 0;
        for (int nI = 0; nI < 8; ++nI)
        {
            // The <= comparison keeps the largest radius seen. The values 0 through 7 are cast
            // directly to EWarrior, so the result depends on the enum's numbering.
            if (fChildRadius <= GetWarriorDefaultRadius((EWarrior)nI))
                fChildRadius = GetWarriorDefaultRadius((EWarrior)nI);
        }
        // Widens the radius as if ScaleMult's excess over 1 were applied three times, linearly
        // rather than compounded.
        fChildRadius *= 1 + (Global.Consts.Battle.Warriors.LevelUp.ScaleMult - 1) * 3;
        return fParentRadius + fChildRadius / 2;
    }

    /// <summary>
    /// Warriors without a case get radius 0, so they never raise the maximum in GetBoundingRadius.
    /// </summary>
    static public FixedPoint GetWarriorDefaultRadius(EWarrior eWarrior)
    {
        switch (eWarrior)
        {
            case EWarrior.Mercenary: return Global.Consts.Battle.Warriors.Radius.Mercenary;
            case EWarrior.Knight: return Global.Consts.Battle.Warriors.Radius.Knight;
            case EWarrior.Paladin: return Global.Consts.Battle.Warriors.Radius.Paladin;
            case EWarrior.ChiefPaladin: return Global.Consts.Battle.Warriors.Radius.ChiefPaladin;
            case EWarrior.Goblin: return Global.Consts.Battle.Warriors.Radius.Goblin;
            case EWarrior.Orc: return Global.Consts.Battle.Warriors.Radius.Orc;
            case EWarrior.Mutant: return Global.Consts.Battle.Warriors.Radius.Mutant;
            case EWarrior.SuperMutant: return Global.Consts.Battle.Warriors.Radius.SuperMutant;
        }
        return 0f;
    }

    /// <summary>
    /// Static constant lookup. Warriors without a case get scale 0.
    /// </summary>
    static public FixedPoint GetWarriorScale(EWarrior eWarrior)
    {
        FixedPoint scale = 0f;
        switch (eWarrior)
        {
            case EWarrior.Knight: scale = Global.Consts.Battle.Warriors.Scale.Knight; break;
            case EWarrior.Mercenary: scale = Global.Consts.Battle.Warriors.Scale.Mercenary; break;
            case EWarrior.Paladin: scale = Global.Consts.Battle.Warriors.Scale.Paladin; break;
            case EWarrior.ChiefPaladin: scale = Global.Consts.Battle.Warriors.Scale.ChiefPaladin; break;
            case EWarrior.Orc: scale = Global.Consts.Battle.Warriors.Scale.Orc; break;
            case EWarrior.Goblin: scale = Global.Consts.Battle.Warriors.Scale.Goblin; break;
            case EWarrior.Mutant: scale = Global.Consts.Battle.Warriors.Scale.Mutant; break;
            case EWarrior.SuperMutant: scale = Global.Consts.Battle.Warriors.Scale.SuperMutant; break;
        }
        return scale;
    }

    /// <summary>
    /// Only the level equal to LevelCap is bumped by one. With a cap of 3, levels 1, 2 and 3 map to
    /// 1, 2 and 4, so reaching the cap jumps one extra step. Levels above the cap are returned as
    /// they are.
    /// </summary>
    static public int GetWarriorEffectiveLevel(int nLevel)
    {
        int nEffectiveLevel = nLevel == Global.Consts.Battle.Warriors.LevelCap ? nLevel + 1 : nLevel;
        return nEffectiveLevel;
    }

    /// <summary>
    /// Raises DeathRewardMult to the effective level minus 1, so level 1 gives 1. Example: with a
    /// multiplier of 2 and a cap of 3, level 3 has effective level 4 and gives 2^3 = 8.
    /// </summary>
    static public FixedPoint GetWarriorDeathRewardMult(int nLevel)
    {
        int nEffectiveLevel = GetWarriorEffectiveLevel(nLevel);
        FixedPoint fResult = MathFixed.Pow(Global.Consts.Battle.Warriors.LevelUp.DeathRewardMult, nEffectiveLevel - 1);
        return fResult;
    }

    /// <summary>
    /// Shared by every manager: the side whose own purchased stat levels apply in
    /// GetModifiedItemStat. That method swaps it temporarily while it delegates to the network
    /// manager.
    /// </summary>
    public static ESide ms_ePlayersSide;
    /// <summary>
    /// Shared upgrade level used for items of the side other than ms_ePlayersSide when no network
    /// manager takes the lookup.
    /// </summary>
    public static int ms_nAIShopLevel;

    /// <summary>
    /// Null unless assigned through NetworkItemManager. Setting it lets items of the other side be
    /// evaluated against that manager's own entries and levels.
    /// </summary>
    protected ItemDataManager m_networkItemManager;
    /// <summary>
    /// One entry per marketplace item the constructor accepted, in enum order. The valid-item
    /// arrays and the serialized record follow this order.
    /// </summary>
    protected List<ItemData> m_itemsData;
}
