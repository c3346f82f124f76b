/// <summary>
/// Builds, for one marketplace item chosen by an EMarketplaceItem value, a table of upgradeable
/// stats. Each stat gets localized texts, five-level gold, diamond and requirement arrays, and a
/// FixedPoint base value, multiplier and add. The constructor creates eleven empty parallel lists,
/// keeps the Texts source and calls SetupItem. SetupItem's switch sets the item-wide fields and
/// appends one row per stat to every list. The lookup methods find the first matching type in
/// StatTypes, use its index to pick the row in the matching list, then use the level to pick the
/// array entry. An absent type yields 0, and so does any item the switch does not handle, because
/// its lists stay empty.
/// </summary>
public class ItemUpgrade {
    /// <summary>
    /// Localized display name of the item, assigned only inside SetupItem's cases. For an
    /// EMarketplaceItem value with no matching case nothing assigns it, so it keeps the
    /// reference-type default of null and any caller formatting it must allow for that.
    /// </summary>
    public string Name;
    /// <summary>
    /// Localized description of the item as a whole, fetched once from m_texts during setup. It is
    /// a single string rather than a per-stat list, and it also stays null when SetupItem matches
    /// no case.
    /// </summary>
    public string DescriptionsText;
    /// <summary>
    /// Short localized label for each stat. This and the other ten Stat* lists form one parallel
    /// table: entry i of every list describes the stat whose type is StatTypes[i]. Code that
    /// appends to one list must append to all eleven, in the same order, or the index found through
    /// StatTypes would read another stat's prices, texts or values.
    /// </summary>
    public System.Collections.Generic.List<string> StatNames;
    /// <summary>
    /// Localized heading for upgrading the stat in the same row. In every case the key is the
    /// stat's name key with "Upgrade" appended, so "Strength" pairs with "StrengthUpgrade" and
    /// "Rage" with "RageUpgrade". A new stat added by hand should keep that pairing if the headings
    /// are to stay consistent with the labels.
    /// </summary>
    public System.Collections.Generic.List<string> StatTitles;
    /// <summary>
    /// Localized longer text for the stat in the same row. Keys are chosen per case, and the same
    /// description key can appear in rows whose StatNames differ, so this list cannot be rebuilt
    /// from StatNames alone.
    /// </summary>
    public System.Collections.Generic.List<string> StatDescriptions;
    /// <summary>
    /// Composite format string per stat: the already translated label, then ": {0}". string.Format
    /// with one argument of 350 gives the label, a colon, a space and 350. The label is translated
    /// when the item is built, so a later change of language in Texts does not reach an existing
    /// instance.
    /// </summary>
    public System.Collections.Generic.List<string> StatDescriptionsFinal;
    /// <summary>
    /// Key column of the parallel table. Every lookup scans it from index 0 and stops at the first
    /// match, so a type's position here decides which row of every other list belongs to it. Each
    /// shown case adds exactly four types, with BuildingHealth or WarriorHealth at index 0 and
    /// Price at index 3.
    /// </summary>
    public System.Collections.Generic.List<EStatType> StatTypes;
    /// <summary>
    /// Gold cost per stat, one int array per row, indexed by level. Every array SetupItem adds has
    /// five entries, so the lookups accept levels 0 through 4 only. The list and its arrays are
    /// public and mutable. Writing into StatPricesGold[i][j] changes what GetStatPriceGold returns
    /// afterwards for this instance.
    /// </summary>
    public System.Collections.Generic.List<int[]> StatPricesGold;
    /// <summary>
    /// Diamond cost per stat, shaped like StatPricesGold: one five-entry array per row, read by
    /// GetStatPriceDiamonds with the same row index and level. No shown diamond table contains 0,
    /// so a result of 0 from that method can only mean the type was not found.
    /// </summary>
    public System.Collections.Generic.List<int[]> StatPricesDiamonds;
    /// <summary>
    /// Requirement value per stat and level, five entries per row, read by GetStatLvlRequirement.
    /// Many rows begin with 0 at level 0, for example every Castle stat except BuildingHealth. This
    /// class only stores and returns these numbers and never compares them with anything.
    /// </summary>
    public System.Collections.Generic.List<int[]> StatLvlRequirements;
    /// <summary>
    /// Base value of each stat, taken at setup from the Global.Consts.Battle entry named in each
    /// case. For damage rows the entry read is the one ending in Max, for example
    /// Weapons.Damage.KnightMax for Knight. Building rows read LevelObjs entries and warrior rows
    /// read Warriors entries.
    /// </summary>
    public System.Collections.Generic.List<FixedPoint> StatDefaultValues;
    /// <summary>
    /// Per-stat factor stored as FixedPoint. In the shown data it is below 1 only on
    /// ProductionSpeed rows (0.95, or 0.94 for MainCamp). It is 1.05 to 1.1 on most damage, speed
    /// and range rows, and exactly 1 on health, quantity and price rows.
    /// </summary>
    public System.Collections.Generic.List<FixedPoint> StatMultipliers;
    /// <summary>
    /// Per-stat additive amount stored as FixedPoint. In every shown row exactly one of the pair
    /// departs from neutral: a multiplier other than 1 comes with add 0, and a multiplier of 1
    /// comes with a nonzero add. Price rows always add a negative amount, from -15 for Cottage to
    /// -125 for ChiefPaladin.
    /// </summary>
    public System.Collections.Generic.List<FixedPoint> StatAdds;
    /// <summary>
    /// Gold cost to unlock the whole item. Together with UnlockPriceDiamonds and
    /// UnlockStarRequirement it is set in every case. All three are 0 for eight of the eighteen
    /// handled items, and they also stay at the int default of 0 when no case matches.
    /// </summary>
    public int UnlockPriceGold;
    public int UnlockPriceDiamonds;
    /// <summary>
    /// Star count tied to unlocking the item. The shown values range from 0 up to 150 for Mutant.
    /// Like the two unlock prices it is stored only, and nothing in this class checks it.
    /// </summary>
    public int UnlockStarRequirement;
    /// <summary>
    /// Localization source used by every GetText call in SetupItem. It is protected, so derived
    /// classes can read it. If it is null, any handled case throws NullReferenceException at its
    /// first GetText call. An unhandled item makes no call, so then nothing throws.
    /// </summary>
    protected Texts m_texts;
    /// <summary>
    /// Prepares an empty table and fills it for eMarketItem. The order of the steps matters.
    /// m_texts must be set and every list created before SetupItem runs, because SetupItem reads
    /// m_texts and calls Add on each list. Swapping either step would throw NullReferenceException
    /// on the first handled case.
    /// </summary>
    public ItemUpgrade(Texts texts, EMarketplaceItem eMarketItem) {
        // Stored before anything else so the GetText calls inside SetupItem, reached at the end of
        // this constructor, can use it.
        m_texts = texts;
        // Each instance gets its own fresh lists, so rows from one item never mix with another's
        // and SetupItem always starts from an empty table here.
        StatTypes = new System.Collections.Generic.List<EStatType>();
        StatNames = new System.Collections.Generic.List<string>();
        StatTitles = new System.Collections.Generic.List<string>();
        StatDescriptions = new System.Collections.Generic.List<string>();
        StatDescriptionsFinal = new System.Collections.Generic.List<string>();
        StatPricesGold = new System.Collections.Generic.List<int[]>();
        StatPricesDiamonds = new System.Collections.Generic.List<int[]>();
        StatLvlRequirements = new System.Collections.Generic.List<int[]>();
        StatDefaultValues = new System.Collections.Generic.List<FixedPoint>();
        StatMultipliers = new System.Collections.Generic.List<FixedPoint>();
        StatAdds = new System.Collections.Generic.List<FixedPoint>();
        // Runs last, after every list exists. If eMarketItem matches no case, the constructor
        // still completes and returns an item with empty lists, null texts and zero unlock values.
        SetupItem(eMarketItem);
    }
    /// <summary>
    /// Returns the gold cost of stat eType at level nLevel. It scans StatTypes for the row index,
    /// then reads that row's price array at nLevel. Example for Castle with Price and level 2:
    /// StatTypes is BuildingHealth, ProductionQuantity, ProductionSpeed, Price, so the match is at
    /// 3, the row is {1200, 4000, 10000, 26000, 40000}, and the result is 10000.
    /// </summary>
    public int GetStatPriceGold(EStatType eType, int nLevel) {
        // The scan covers only StatTypes.Count entries. It relies on StatPricesGold having at
        // least as many rows, which holds as long as every list grows together.
        for (int a = 0; a < StatTypes.Count; a++) {
            if (StatTypes[a] == eType) {
                // The first matching row wins. If SetupItem ran twice on one instance and a type
                // appeared twice, later rows would never be read. A level outside 0 to 4 throws
                // IndexOutOfRangeException here, because every array has five entries.
                return StatPricesGold[a][nLevel];
            }
        }
        // Reached when eType is absent, including every query on an item whose lists stayed empty.
        // nLevel is not checked on this path, so even a level of -1 returns 0 without throwing. No
        // shown gold table contains 0, so 0 reliably signals "not found" here.
        return 0;
    }
    /// <summary>
    /// Same scan as GetStatPriceGold, reading StatPricesDiamonds instead. Example for Knight with
    /// WarriorsDamage and level 4: the type sits at index 1, the row is {3, 7, 12, 22, 25}, and the
    /// result is 25.
    /// </summary>
    public int GetStatPriceDiamonds(EStatType eType, int nLevel) {
        for (int a = 0; a < StatTypes.Count; a++) {
            if (StatTypes[a] == eType) {
                // Index and level are resolved exactly as for gold, so a level outside 0 to 4
                // throws IndexOutOfRangeException for any type that is present.
                return StatPricesDiamonds[a][nLevel];
            }
        }
        // Returned when eType is absent. nLevel is ignored in that case, so out-of-range levels do
        // not throw.
        return 0;
    }
    /// <summary>
    /// Same scan, reading StatLvlRequirements. Example for MainCamp with ProductionSpeed and level
    /// 1: ProductionSpeed is at index 2, the row is {0, 15, 35, 80, 100}, and the result is 15.
    /// </summary>
    public int GetStatLvlRequirement(EStatType eType, int nLevel) {
        for (int a = 0; a < StatTypes.Count; a++) {
            if (StatTypes[a] == eType) {
                // Uses the same row index as the two price lookups, so for any type and level the
                // three methods describe the same upgrade step.
                return StatLvlRequirements[a][nLevel];
            }
        }
        // Returned for an absent type. Unlike the price lookups, this 0 is ambiguous: many shown
        // requirement rows hold 0 at level 0. Callers that must tell "free at this level" from "no
        // such stat" need to check StatTypes.Contains(eType) themselves.
        return 0;
    }
    /// <summary>
    /// Returns the row index of eType, which callers can use with any Stat* list, for example
    /// StatDefaultValues[GetStatNum(t)]. Example for GuardTower with FiringRange: the order is
    /// BuildingHealth, TowersDamage, FiringRange, Price, so the result is 2.
    /// </summary>
    public int GetStatNum(EStatType eType) {
        for (int a = 0; a < StatTypes.Count; a++) {
            if (StatTypes[a] == eType) {
                // The first match is returned, the same rule the price and requirement lookups
                // use, so the index agrees with the row those methods read.
                return a;
            }
        }
        // An absent type also gives 0, the index of the BuildingHealth or WarriorHealth row in
        // every shown case. Using this result for a type the item lacks therefore reads that first
        // stat's data instead of failing. On an item whose lists are empty, indexing with 0 throws
        // ArgumentOutOfRangeException.
        return 0;
    }
    /// <summary>
    /// Fills the table for eItem and is public, so it can be called again after construction. A
    /// second call appends four more rows to every list and overwrites Name, DescriptionsText and
    /// the unlock fields. The lookups keep returning the first rows, which come from the earlier
    /// call.
    /// </summary>
    public void SetupItem(EMarketplaceItem eItem) {
        // There is no default branch. An EMarketplaceItem value without a case leaves every field
        // and list as it was. Each handled case sets the item-wide fields, then appends four stat
        // rows of eleven Adds each, one Add per list.
        switch (eItem) {
            // Castle: no unlock cost. Its BuildingHealth row is the only one here with a nonzero
            // level-0 requirement (3). GetStatLvlRequirement(BuildingHealth, 0) gives 3, while the
            // other three stats give 0 at level 0.
            case EMarketplaceItem.Building_Castle:
                Name = m_texts.GetText("Castle");
                DescriptionsText = m_texts.GetText("CastleDescription");
                UnlockPriceGold = 0;
                UnlockPriceDiamonds = 0;
                UnlockStarRequirement = 0;
                // Each stat row starts with its type and then adds, in a fixed order, name, title,
                // description, format string, gold, diamonds, requirements, default, multiplier
                // and add. Keeping this order in every row keeps all eleven lists the same length.
                StatTypes.Add(EStatType.BuildingHealth);
                StatNames.Add(m_texts.GetText("Strength"));
                StatTitles.Add(m_texts.GetText("StrengthUpgrade"));
                StatDescriptions.Add(m_texts.GetText("StrengthUpgradeDescription"));
                // The translated label is fetched a second time with the same key as the StatNames
                // entry above and joined with ": {0}". Both entries therefore hold the same
                // translated label.
                StatDescriptionsFinal.Add(m_texts.GetText("Strength") + ": {0}");
                StatPricesGold.Add(new int[] {1500, 4000, 10000, 26000, 40000});
                StatPricesDiamonds.Add(new int[] {2, 4, 8, 17, 25});
                StatLvlRequirements.Add(new int[] {3, 15, 35, 70, 90});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.HP.Castle);
                // An int literal is passed where a FixedPoint is expected. For this to compile,
                // FixedPoint must provide an implicit conversion from int, and that conversion
                // produces the stored value.
                StatMultipliers.Add(1);
                // BuildingHealth add for Castle is 100 with multiplier 1, the largest health add
                // among buildings apart from MainCamp's, which is also 100.
                StatAdds.Add(100);
                StatTypes.Add(EStatType.ProductionQuantity);
                StatNames.Add(m_texts.GetText("Food"));
                StatTitles.Add(m_texts.GetText("FoodUpgrade"));
                StatDescriptions.Add(m_texts.GetText("FoodUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Food") + ": {0}");
                StatPricesGold.Add(new int[] {1000, 2500, 7000, 16000, 22000});
                StatPricesDiamonds.Add(new int[] {1, 3, 6, 12, 15});
                StatLvlRequirements.Add(new int[] {0, 7, 20, 45, 60});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Production.OrderFood.Castle);
                StatMultipliers.Add(1);
                StatAdds.Add(3);
                StatTypes.Add(EStatType.ProductionSpeed);
                StatNames.Add(m_texts.GetText("Production"));
                StatTitles.Add(m_texts.GetText("ProductionUpgrade"));
                StatDescriptions.Add(m_texts.GetText("ProductionUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Production") + ": {0}");
                StatPricesGold.Add(new int[] {1000, 3000, 8000, 18000, 25000});
                StatPricesDiamonds.Add(new int[] {1, 3, 7, 13, 17});
                StatLvlRequirements.Add(new int[] {0, 10, 25, 60, 80});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.Castle);
                // The float literal 0.95f reaches FixedPoint through an implicit conversion from
                // float. The stored value is whatever that conversion makes of the nearest float
                // to 0.95, which is not exactly 0.95 in binary.
                StatMultipliers.Add(0.95f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.Price);
                StatNames.Add(m_texts.GetText("Price"));
                StatTitles.Add(m_texts.GetText("PriceUpgrade"));
                StatDescriptions.Add(m_texts.GetText("PriceUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Price") + ": {0}");
                StatPricesGold.Add(new int[] {1200, 4000, 10000, 26000, 40000});
                StatPricesDiamonds.Add(new int[] {2, 4, 8, 15, 20});
                StatLvlRequirements.Add(new int[] {0, 6, 16, 36, 48});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Cost.Castle);
                StatMultipliers.Add(1);
                // Castle's Price row pairs multiplier 1 with add -60, the same pair CannonTower's
                // Price row uses.
                StatAdds.Add(-60);
                break;
            // Cottage: no unlock cost. Its rows differ from Castle's mainly in the health row
            // (prices 500 to 10000, add 10) and smaller adds, food 1 and price -15.
            // GetStatPriceGold(ProductionQuantity, 3) returns 16000, the same as Castle's food
            // row.
            case EMarketplaceItem.Building_Cottage:
                Name = m_texts.GetText("Cottages");
                DescriptionsText = m_texts.GetText("CottagesDescription");
                UnlockPriceGold = 0;
                UnlockPriceDiamonds = 0;
                UnlockStarRequirement = 0;
                StatTypes.Add(EStatType.BuildingHealth);
                StatNames.Add(m_texts.GetText("Strength"));
                StatTitles.Add(m_texts.GetText("StrengthUpgrade"));
                StatDescriptions.Add(m_texts.GetText("StrengthUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Strength") + ": {0}");
                StatPricesGold.Add(new int[] {500, 1200, 3000, 7000, 10000});
                StatPricesDiamonds.Add(new int[] {1, 2, 4, 8, 10});
                StatLvlRequirements.Add(new int[] {0, 10, 25, 60, 80});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.HP.Cottage);
                StatMultipliers.Add(1);
                StatAdds.Add(10);
                StatTypes.Add(EStatType.ProductionQuantity);
                StatNames.Add(m_texts.GetText("Food"));
                StatTitles.Add(m_texts.GetText("FoodUpgrade"));
                StatDescriptions.Add(m_texts.GetText("FoodUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Food") + ": {0}");
                StatPricesGold.Add(new int[] {1000, 2500, 7000, 16000, 22000});
                StatPricesDiamonds.Add(new int[] {1, 3, 6, 12, 15});
                StatLvlRequirements.Add(new int[] {0, 7, 20, 45, 60});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Production.OrderFood.Cottage);
                StatMultipliers.Add(1);
                // Food add 1 here against 3 for Castle; the multiplier is 1 in both rows, so the
                // difference lies entirely in the add.
                StatAdds.Add(1);
                StatTypes.Add(EStatType.ProductionSpeed);
                StatNames.Add(m_texts.GetText("Production"));
                StatTitles.Add(m_texts.GetText("ProductionUpgrade"));
                StatDescriptions.Add(m_texts.GetText("ProductionUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Production") + ": {0}");
                StatPricesGold.Add(new int[] {1000, 3000, 8000, 18000, 25000});
                StatPricesDiamonds.Add(new int[] {1, 3, 7, 13, 17});
                StatLvlRequirements.Add(new int[] {0, 10, 25, 60, 80});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.Cottage);
                StatMultipliers.Add(0.95f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.Price);
                StatNames.Add(m_texts.GetText("Price"));
                StatTitles.Add(m_texts.GetText("PriceUpgrade"));
                StatDescriptions.Add(m_texts.GetText("PriceUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Price") + ": {0}");
                StatPricesGold.Add(new int[] {1200, 4000, 10000, 26000, 40000});
                StatPricesDiamonds.Add(new int[] {2, 4, 8, 15, 20});
                StatLvlRequirements.Add(new int[] {0, 6, 16, 36, 48});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Cost.Cottage);
                StatMultipliers.Add(1);
                StatAdds.Add(-15);
                break;
            // Temple: first handled item with a nonzero unlock, 30000 gold, 25 diamonds and a star
            // requirement of 5. Its second row is still typed ProductionQuantity, but it is
            // labelled with the "Faith" key and its default comes from Production.Faith.Temple.
            case EMarketplaceItem.Building_Temple:
                Name = m_texts.GetText("Temples");
                DescriptionsText = m_texts.GetText("TemplesDescription");
                UnlockPriceGold = 30000;
                UnlockPriceDiamonds = 25;
                UnlockStarRequirement = 5;
                StatTypes.Add(EStatType.BuildingHealth);
                StatNames.Add(m_texts.GetText("Strength"));
                StatTitles.Add(m_texts.GetText("StrengthUpgrade"));
                StatDescriptions.Add(m_texts.GetText("StrengthUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Strength") + ": {0}");
                StatPricesGold.Add(new int[] {700, 2000, 6000, 15000, 25000});
                StatPricesDiamonds.Add(new int[] {1, 3, 6, 12, 15});
                StatLvlRequirements.Add(new int[] {0, 10, 25, 60, 80});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.HP.Temple);
                StatMultipliers.Add(1);
                StatAdds.Add(20);
                StatTypes.Add(EStatType.ProductionQuantity);
                // Only the label and format string use the "Faith" key. The row's type stays
                // ProductionQuantity, so GetStatNum(ProductionQuantity) still returns 1 for
                // Temple.
                StatNames.Add(m_texts.GetText("Faith"));
                StatTitles.Add(m_texts.GetText("FaithUpgrade"));
                StatDescriptions.Add(m_texts.GetText("FoodUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Faith") + ": {0}");
                StatPricesGold.Add(new int[] {1000, 2500, 7000, 16000, 22000});
                StatPricesDiamonds.Add(new int[] {1, 3, 6, 12, 15});
                StatLvlRequirements.Add(new int[] {0, 7, 20, 45, 60});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Production.Faith.Temple);
                StatMultipliers.Add(1);
                StatAdds.Add(2);
                StatTypes.Add(EStatType.ProductionSpeed);
                StatNames.Add(m_texts.GetText("Production"));
                StatTitles.Add(m_texts.GetText("ProductionUpgrade"));
                StatDescriptions.Add(m_texts.GetText("ProductionUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Production") + ": {0}");
                StatPricesGold.Add(new int[] {1000, 3000, 8000, 18000, 25000});
                StatPricesDiamonds.Add(new int[] {1, 3, 7, 13, 17});
                StatLvlRequirements.Add(new int[] {0, 10, 25, 60, 80});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.Temple);
                StatMultipliers.Add(0.95f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.Price);
                StatNames.Add(m_texts.GetText("Price"));
                StatTitles.Add(m_texts.GetText("PriceUpgrade"));
                StatDescriptions.Add(m_texts.GetText("PriceUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Price") + ": {0}");
                StatPricesGold.Add(new int[] {1200, 4000, 10000, 26000, 40000});
                StatPricesDiamonds.Add(new int[] {2, 4, 8, 15, 20});
                StatLvlRequirements.Add(new int[] {0, 6, 16, 36, 48});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Cost.Temple);
                StatMultipliers.Add(1);
                StatAdds.Add(-30);
                break;
            // Mercenary: the first warrior item, with no unlock cost. Warrior items use
            // WarriorHealth, WarriorsDamage, WarriorSpeed and Price in that order. Example:
            // GetStatPriceGold(WarriorsDamage, 0) returns 5000 and
            // GetStatLvlRequirement(WarriorsDamage, 0) returns 3.
            case EMarketplaceItem.Warrior_Mercenary:
                Name = m_texts.GetText("Mercenaries");
                DescriptionsText = m_texts.GetText("MercenariesDescription");
                UnlockPriceGold = 0;
                UnlockPriceDiamonds = 0;
                UnlockStarRequirement = 0;
                StatTypes.Add(EStatType.WarriorHealth);
                StatNames.Add(m_texts.GetText("Health"));
                StatTitles.Add(m_texts.GetText("HealthUpgrade"));
                StatDescriptions.Add(m_texts.GetText("HealthUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Health") + ": {0}");
                StatPricesGold.Add(new int[] {500, 1000, 3000, 7000, 10000});
                StatPricesDiamonds.Add(new int[] {1, 2, 4, 8, 10});
                StatLvlRequirements.Add(new int[] {0, 5, 15, 30, 40});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.HP.Mercenary);
                StatMultipliers.Add(1);
                StatAdds.Add(2);
                StatTypes.Add(EStatType.WarriorsDamage);
                StatNames.Add(m_texts.GetText("Damage"));
                StatTitles.Add(m_texts.GetText("DamageUpgrade"));
                StatDescriptions.Add(m_texts.GetText("DamageUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Damage") + ": {0}");
                StatPricesGold.Add(new int[] {5000, 12000, 25000, 45000, 55000});
                StatPricesDiamonds.Add(new int[] {3, 5, 8, 17, 20});
                StatLvlRequirements.Add(new int[] {3, 10, 20, 50, 70});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Weapons.Damage.MercenaryMax);
                // Damage uses multiplier 1.05 with add 0, while the speed row below uses 1.06.
                // That split holds for Mercenary, Knight, Paladin, Goblin and Orc.
                StatMultipliers.Add(1.05f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.WarriorSpeed);
                StatNames.Add(m_texts.GetText("Speed"));
                StatTitles.Add(m_texts.GetText("SpeedUpgrade"));
                StatDescriptions.Add(m_texts.GetText("SpeedUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Speed") + ": {0}");
                StatPricesGold.Add(new int[] {1500, 5000, 12000, 27000, 35000});
                StatPricesDiamonds.Add(new int[] {2, 5, 10, 20, 25});
                StatLvlRequirements.Add(new int[] {0, 10, 25, 60, 70});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Speed.Mercenary);
                StatMultipliers.Add(1.06f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.Price);
                StatNames.Add(m_texts.GetText("Price"));
                StatTitles.Add(m_texts.GetText("PriceUpgrade"));
                StatDescriptions.Add(m_texts.GetText("PriceUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Price") + ": {0}");
                StatPricesGold.Add(new int[] {700, 2000, 4000, 8000, 12000});
                StatPricesDiamonds.Add(new int[] {1, 2, 5, 10, 15});
                StatLvlRequirements.Add(new int[] {0, 6, 16, 36, 48});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Cost.Mercenary);
                StatMultipliers.Add(1);
                StatAdds.Add(-16);
                break;
            // Knight: unlock costs 40000 gold and 50 diamonds, with a star requirement of 40.
            // Example: GetStatPriceDiamonds(WarriorSpeed, 2) finds index 2, reads {2, 5, 10, 20,
            // 25} and returns 10.
            case EMarketplaceItem.Warrior_Knight:
                Name = m_texts.GetText("Knights");
                DescriptionsText = m_texts.GetText("KnightsDescription");
                UnlockPriceGold = 40000;
                UnlockPriceDiamonds = 50;
                UnlockStarRequirement = 40;
                StatTypes.Add(EStatType.WarriorHealth);
                StatNames.Add(m_texts.GetText("Health"));
                StatTitles.Add(m_texts.GetText("HealthUpgrade"));
                StatDescriptions.Add(m_texts.GetText("HealthUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Health") + ": {0}");
                StatPricesGold.Add(new int[] {700, 2000, 6000, 15000, 25000});
                StatPricesDiamonds.Add(new int[] {1, 3, 6, 12, 15});
                StatLvlRequirements.Add(new int[] {0, 10, 25, 60, 80});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.HP.Knight);
                StatMultipliers.Add(1);
                StatAdds.Add(5);
                StatTypes.Add(EStatType.WarriorsDamage);
                StatNames.Add(m_texts.GetText("Damage"));
                StatTitles.Add(m_texts.GetText("DamageUpgrade"));
                StatDescriptions.Add(m_texts.GetText("DamageUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Damage") + ": {0}");
                StatPricesGold.Add(new int[] {7000, 20000, 40000, 65000, 80000});
                StatPricesDiamonds.Add(new int[] {3, 7, 12, 22, 25});
                // Knight damage requirements begin at 5, so GetStatLvlRequirement(WarriorsDamage,
                // 0) returns 5 rather than 0.
                StatLvlRequirements.Add(new int[] {5, 12, 30, 65, 85});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Weapons.Damage.KnightMax);
                StatMultipliers.Add(1.05f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.WarriorSpeed);
                StatNames.Add(m_texts.GetText("Speed"));
                StatTitles.Add(m_texts.GetText("SpeedUpgrade"));
                StatDescriptions.Add(m_texts.GetText("SpeedUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Speed") + ": {0}");
                StatPricesGold.Add(new int[] {2000, 5000, 12000, 27000, 35000});
                StatPricesDiamonds.Add(new int[] {2, 5, 10, 20, 25});
                StatLvlRequirements.Add(new int[] {0, 10, 25, 60, 70});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Speed.Knight);
                StatMultipliers.Add(1.06f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.Price);
                StatNames.Add(m_texts.GetText("Price"));
                StatTitles.Add(m_texts.GetText("PriceUpgrade"));
                StatDescriptions.Add(m_texts.GetText("PriceUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Price") + ": {0}");
                StatPricesGold.Add(new int[] {1500, 4000, 9000, 26000, 40000});
                StatPricesDiamonds.Add(new int[] {1, 3, 7, 15, 20});
                StatLvlRequirements.Add(new int[] {0, 6, 16, 36, 48});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Cost.Knight);
                StatMultipliers.Add(1);
                StatAdds.Add(-32);
                break;
            // Paladin: unlock costs 80000 gold and 70 diamonds, with a star requirement of 80. Its
            // Price requirement row is {0, 6, 18, 36, 48}. Calling GetStatLvlRequirement(Price, 2)
            // on it therefore returns 18, where Knight's row gives 16.
            case EMarketplaceItem.Warrior_Paladin:
                Name = m_texts.GetText("Paladins");
                DescriptionsText = m_texts.GetText("PaladinsDescription");
                UnlockPriceGold = 80000;
                UnlockPriceDiamonds = 70;
                UnlockStarRequirement = 80;
                StatTypes.Add(EStatType.WarriorHealth);
                StatNames.Add(m_texts.GetText("Health"));
                StatTitles.Add(m_texts.GetText("HealthUpgrade"));
                StatDescriptions.Add(m_texts.GetText("HealthUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Health") + ": {0}");
                StatPricesGold.Add(new int[] {1500, 4500, 10000, 18000, 22000});
                StatPricesDiamonds.Add(new int[] {1, 5, 10, 20, 25});
                StatLvlRequirements.Add(new int[] {0, 10, 25, 60, 70});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.HP.Paladin);
                StatMultipliers.Add(1);
                // Health add 20 here against 5 for Knight and 2 for Mercenary. All three rows keep
                // multiplier 1.
                StatAdds.Add(20);
                StatTypes.Add(EStatType.WarriorsDamage);
                StatNames.Add(m_texts.GetText("Damage"));
                StatTitles.Add(m_texts.GetText("DamageUpgrade"));
                StatDescriptions.Add(m_texts.GetText("DamageUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Damage") + ": {0}");
                StatPricesGold.Add(new int[] {8000, 20000, 40000, 75000, 100000});
                StatPricesDiamonds.Add(new int[] {3, 8, 15, 25, 30});
                StatLvlRequirements.Add(new int[] {5, 15, 40, 70, 90});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Weapons.Damage.PaladinMax);
                StatMultipliers.Add(1.05f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.WarriorSpeed);
                StatNames.Add(m_texts.GetText("Speed"));
                StatTitles.Add(m_texts.GetText("SpeedUpgrade"));
                StatDescriptions.Add(m_texts.GetText("SpeedUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Speed") + ": {0}");
                StatPricesGold.Add(new int[] {2000, 5000, 12000, 27000, 35000});
                StatPricesDiamonds.Add(new int[] {2, 5, 10, 20, 25});
                StatLvlRequirements.Add(new int[] {0, 10, 25, 60, 70});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Speed.Paladin);
                StatMultipliers.Add(1.06f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.Price);
                StatNames.Add(m_texts.GetText("Price"));
                StatTitles.Add(m_texts.GetText("PriceUpgrade"));
                StatDescriptions.Add(m_texts.GetText("PriceUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Price") + ": {0}");
                StatPricesGold.Add(new int[] {2000, 5000, 10000, 20000, 25000});
                StatPricesDiamonds.Add(new int[] {2, 4, 8, 17, 25});
                StatLvlRequirements.Add(new int[] {0, 6, 18, 36, 48});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Cost.Paladin);
                StatMultipliers.Add(1);
                StatAdds.Add(-40);
                break;
            // ChiefPaladin: no unlock cost, but the steepest warrior tables so far. Damage gold
            // reaches 200000 at level 4, its damage and speed multipliers are 1.1, and its Price
            // add is -125, the most negative in the shown data.
            case EMarketplaceItem.Warrior_ChiefPaladin:
                Name = m_texts.GetText("ChiefPaladins");
                DescriptionsText = m_texts.GetText("ChiefPaladinsDescription");
                UnlockPriceGold = 0;
                UnlockPriceDiamonds = 0;
                UnlockStarRequirement = 0;
                StatTypes.Add(EStatType.WarriorHealth);
                StatNames.Add(m_texts.GetText("Health"));
                StatTitles.Add(m_texts.GetText("HealthUpgrade"));
                StatDescriptions.Add(m_texts.GetText("HealthUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Health") + ": {0}");
                StatPricesGold.Add(new int[] {3000, 9000, 20000, 36000, 45000});
                StatPricesDiamonds.Add(new int[] {2, 10, 20, 40, 50});
                // Requirements for health run up to 140, so GetStatLvlRequirement(WarriorHealth,
                // 4) returns 140 for this item.
                StatLvlRequirements.Add(new int[] {5, 15, 40, 90, 140});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.HP.ChiefPaladin);
                StatMultipliers.Add(1);
                StatAdds.Add(50);
                StatTypes.Add(EStatType.WarriorsDamage);
                StatNames.Add(m_texts.GetText("Damage"));
                StatTitles.Add(m_texts.GetText("DamageUpgrade"));
                StatDescriptions.Add(m_texts.GetText("DamageUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Damage") + ": {0}");
                StatPricesGold.Add(new int[] {16000, 40000, 80000, 150000, 200000});
                StatPricesDiamonds.Add(new int[] {6, 16, 30, 50, 60});
                StatLvlRequirements.Add(new int[] {8, 25, 60, 105, 135});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Weapons.Damage.ChiefPaladinMax);
                StatMultipliers.Add(1.1f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.WarriorSpeed);
                StatNames.Add(m_texts.GetText("Speed"));
                StatTitles.Add(m_texts.GetText("SpeedUpgrade"));
                StatDescriptions.Add(m_texts.GetText("SpeedUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Speed") + ": {0}");
                StatPricesGold.Add(new int[] {4000, 10000, 24000, 34000, 70000});
                StatPricesDiamonds.Add(new int[] {4, 10, 20, 40, 50});
                StatLvlRequirements.Add(new int[] {5, 15, 40, 90, 105});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Speed.ChiefPaladin);
                StatMultipliers.Add(1.1f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.Price);
                StatNames.Add(m_texts.GetText("Price"));
                StatTitles.Add(m_texts.GetText("PriceUpgrade"));
                StatDescriptions.Add(m_texts.GetText("PriceUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Price") + ": {0}");
                StatPricesGold.Add(new int[] {4000, 10000, 20000, 40000, 50000});
                StatPricesDiamonds.Add(new int[] {4, 8, 16, 34, 50});
                StatLvlRequirements.Add(new int[] {6, 9, 27, 48, 75});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Cost.ChiefPaladin);
                StatMultipliers.Add(1);
                StatAdds.Add(-125);
                break;
            // GuardTower: no unlock cost. Tower items use BuildingHealth, TowersDamage,
            // FiringRange and Price. GetStatNum(FiringRange) returns 2 and
            // GetStatPriceGold(FiringRange, 1) returns 5000.
            case EMarketplaceItem.Building_GuardTower:
                Name = m_texts.GetText("GuardTowers");
                DescriptionsText = m_texts.GetText("GuardTowersDescription");
                UnlockPriceGold = 0;
                UnlockPriceDiamonds = 0;
                UnlockStarRequirement = 0;
                StatTypes.Add(EStatType.BuildingHealth);
                StatNames.Add(m_texts.GetText("Strength"));
                StatTitles.Add(m_texts.GetText("StrengthUpgrade"));
                StatDescriptions.Add(m_texts.GetText("StrengthUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Strength") + ": {0}");
                StatPricesGold.Add(new int[] {500, 1000, 3000, 7000, 10000});
                StatPricesDiamonds.Add(new int[] {1, 2, 4, 8, 10});
                StatLvlRequirements.Add(new int[] {0, 5, 15, 30, 40});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.HP.GuardTower);
                StatMultipliers.Add(1);
                StatAdds.Add(20);
                StatTypes.Add(EStatType.TowersDamage);
                StatNames.Add(m_texts.GetText("Damage"));
                StatTitles.Add(m_texts.GetText("DamageUpgrade"));
                StatDescriptions.Add(m_texts.GetText("DamageUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Damage") + ": {0}");
                StatPricesGold.Add(new int[] {3000, 7500, 17000, 40000, 50000});
                StatPricesDiamonds.Add(new int[] {4, 8, 17, 27, 35});
                StatLvlRequirements.Add(new int[] {0, 10, 25, 60, 70});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Weapons.Damage.GuardTowerMax);
                StatMultipliers.Add(1.05f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.FiringRange);
                StatNames.Add(m_texts.GetText("Range"));
                StatTitles.Add(m_texts.GetText("RangeUpgrade"));
                StatDescriptions.Add(m_texts.GetText("RangeUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Range") + ": {0}");
                StatPricesGold.Add(new int[] {2000, 5000, 12000, 27000, 35000});
                StatPricesDiamonds.Add(new int[] {2, 5, 10, 20, 25});
                StatLvlRequirements.Add(new int[] {0, 10, 25, 60, 70});
                // The range base value comes from Weapons.Range.GuardTower, and the 1.05
                // multiplier below is stored next to it in the same row.
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Weapons.Range.GuardTower);
                StatMultipliers.Add(1.05f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.Price);
                StatNames.Add(m_texts.GetText("Price"));
                StatTitles.Add(m_texts.GetText("PriceUpgrade"));
                StatDescriptions.Add(m_texts.GetText("PriceUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Price") + ": {0}");
                StatPricesGold.Add(new int[] {1200, 4000, 10000, 26000, 40000});
                StatPricesDiamonds.Add(new int[] {2, 4, 8, 15, 20});
                StatLvlRequirements.Add(new int[] {0, 6, 16, 36, 48});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Cost.GuardTower);
                StatMultipliers.Add(1);
                StatAdds.Add(-20);
                break;
            // CannonTower: unlock costs 100000 gold and 120 diamonds, with a star requirement of
            // 60. Its range row uses multiplier 1.06, unlike the 1.05 of GuardTower, ScoutTower
            // and PoisonTower.
            case EMarketplaceItem.Building_CannonTower:
                Name = m_texts.GetText("CannonTowers");
                DescriptionsText = m_texts.GetText("CannonTowersDescription");
                UnlockPriceGold = 100000;
                UnlockPriceDiamonds = 120;
                UnlockStarRequirement = 60;
                StatTypes.Add(EStatType.BuildingHealth);
                StatNames.Add(m_texts.GetText("Strength"));
                StatTitles.Add(m_texts.GetText("StrengthUpgrade"));
                StatDescriptions.Add(m_texts.GetText("StrengthUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Strength") + ": {0}");
                StatPricesGold.Add(new int[] {1500, 4000, 10000, 26000, 40000});
                StatPricesDiamonds.Add(new int[] {2, 4, 9, 17, 25});
                StatLvlRequirements.Add(new int[] {3, 15, 40, 70, 90});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.HP.CannonTower);
                StatMultipliers.Add(1);
                StatAdds.Add(50);
                StatTypes.Add(EStatType.TowersDamage);
                StatNames.Add(m_texts.GetText("Damage"));
                StatTitles.Add(m_texts.GetText("DamageUpgrade"));
                StatDescriptions.Add(m_texts.GetText("DamageUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Damage") + ": {0}");
                StatPricesGold.Add(new int[] {3000, 8000, 15000, 40000, 50000});
                StatPricesDiamonds.Add(new int[] {3, 9, 18, 27, 35});
                StatLvlRequirements.Add(new int[] {0, 10, 30, 60, 70});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Weapons.Damage.CannonTowerMax);
                // This damage row is the only one in the shown data with multiplier 1 and a
                // nonzero add (50). Every other damage row uses a multiplier above 1 with add 0.
                StatMultipliers.Add(1);
                StatAdds.Add(50);
                StatTypes.Add(EStatType.FiringRange);
                StatNames.Add(m_texts.GetText("Range"));
                StatTitles.Add(m_texts.GetText("RangeUpgrade"));
                StatDescriptions.Add(m_texts.GetText("RangeUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Range") + ": {0}");
                StatPricesGold.Add(new int[] {1500, 5500, 12000, 27000, 35000});
                StatPricesDiamonds.Add(new int[] {2, 6, 11, 20, 25});
                StatLvlRequirements.Add(new int[] {0, 10, 30, 60, 70});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Weapons.Range.CannonTower);
                StatMultipliers.Add(1.06f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.Price);
                StatNames.Add(m_texts.GetText("Price"));
                StatTitles.Add(m_texts.GetText("PriceUpgrade"));
                StatDescriptions.Add(m_texts.GetText("PriceUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Price") + ": {0}");
                StatPricesGold.Add(new int[] {1500, 4000, 11000, 26000, 40000});
                StatPricesDiamonds.Add(new int[] {1, 3, 8, 15, 20});
                StatLvlRequirements.Add(new int[] {0, 6, 17, 36, 48});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Cost.CannonTower);
                StatMultipliers.Add(1);
                StatAdds.Add(-60);
                break;
            // MainCamp: unlock costs 35000 gold and 30 diamonds, with a star requirement of 30.
            // Food defaults come from a ChaosFood entry rather than OrderFood. Example:
            // GetStatLvlRequirement(BuildingHealth, 4) returns 140.
            case EMarketplaceItem.Building_MainCamp:
                Name = m_texts.GetText("MainCamp");
                DescriptionsText = m_texts.GetText("MainCampDescription");
                UnlockPriceGold = 35000;
                UnlockPriceDiamonds = 30;
                UnlockStarRequirement = 30;
                StatTypes.Add(EStatType.BuildingHealth);
                StatNames.Add(m_texts.GetText("Strength"));
                StatTitles.Add(m_texts.GetText("StrengthUpgrade"));
                StatDescriptions.Add(m_texts.GetText("StrengthUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Strength") + ": {0}");
                StatPricesGold.Add(new int[] {2500, 7000, 17000, 40000, 70000});
                StatPricesDiamonds.Add(new int[] {4, 8, 16, 34, 50});
                StatLvlRequirements.Add(new int[] {5, 25, 60, 110, 140});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.HP.MainCamp);
                StatMultipliers.Add(1);
                StatAdds.Add(100);
                StatTypes.Add(EStatType.ProductionQuantity);
                StatNames.Add(m_texts.GetText("Food"));
                StatTitles.Add(m_texts.GetText("FoodUpgrade"));
                StatDescriptions.Add(m_texts.GetText("FoodUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Food") + ": {0}");
                StatPricesGold.Add(new int[] {1500, 4000, 11000, 24000, 35000});
                StatPricesDiamonds.Add(new int[] {2, 6, 12, 24, 30});
                StatLvlRequirements.Add(new int[] {0, 11, 30, 60, 90});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Production.ChaosFood.MainCamp);
                StatMultipliers.Add(1);
                StatAdds.Add(2);
                StatTypes.Add(EStatType.ProductionSpeed);
                StatNames.Add(m_texts.GetText("Production"));
                StatTitles.Add(m_texts.GetText("ProductionUpgrade"));
                StatDescriptions.Add(m_texts.GetText("ProductionUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Production") + ": {0}");
                StatPricesGold.Add(new int[] {1700, 4500, 13000, 28000, 35000});
                StatPricesDiamonds.Add(new int[] {2, 6, 14, 26, 35});
                StatLvlRequirements.Add(new int[] {0, 15, 35, 80, 100});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.MainCamp);
                // 0.94 is the only ProductionSpeed multiplier in the shown data that is not 0.95.
                StatMultipliers.Add(0.94f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.Price);
                StatNames.Add(m_texts.GetText("Price"));
                StatTitles.Add(m_texts.GetText("PriceUpgrade"));
                StatDescriptions.Add(m_texts.GetText("PriceUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Price") + ": {0}");
                StatPricesGold.Add(new int[] {1800, 5000, 12000, 30000, 50000});
                StatPricesDiamonds.Add(new int[] {3, 7, 15, 20, 25});
                StatLvlRequirements.Add(new int[] {0, 9, 20, 40, 60});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Cost.MainCamp);
                StatMultipliers.Add(1);
                StatAdds.Add(-90);
                break;
            // Butchery: unlock costs 20000 gold and 24 diamonds, with a star requirement of 40.
            // Its defaults are read from Global.Consts entries named Slaughterhouse, so editing a
            // constant under that name changes this item. Example: GetStatPriceGold(Price, 4)
            // returns 60000.
            case EMarketplaceItem.Building_Butchery:
                Name = m_texts.GetText("Butcheries");
                DescriptionsText = m_texts.GetText("ButcheriesDescription");
                UnlockPriceGold = 20000;
                UnlockPriceDiamonds = 24;
                UnlockStarRequirement = 40;
                StatTypes.Add(EStatType.BuildingHealth);
                StatNames.Add(m_texts.GetText("Strength"));
                StatTitles.Add(m_texts.GetText("StrengthUpgrade"));
                StatDescriptions.Add(m_texts.GetText("StrengthUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Strength") + ": {0}");
                StatPricesGold.Add(new int[] {500, 1200, 3000, 7000, 10000});
                StatPricesDiamonds.Add(new int[] {1, 2, 4, 8, 10});
                StatLvlRequirements.Add(new int[] {0, 15, 40, 90, 120});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.HP.Slaughterhouse);
                StatMultipliers.Add(1);
                StatAdds.Add(25);
                StatTypes.Add(EStatType.ProductionQuantity);
                StatNames.Add(m_texts.GetText("Food"));
                StatTitles.Add(m_texts.GetText("FoodUpgrade"));
                StatDescriptions.Add(m_texts.GetText("FoodUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Food") + ": {0}");
                StatPricesGold.Add(new int[] {1000, 2500, 7000, 16000, 22000});
                StatPricesDiamonds.Add(new int[] {1, 3, 6, 12, 15});
                // Food requirements start at 5, so even level 0 of this stat returns a nonzero
                // requirement.
                StatLvlRequirements.Add(new int[] {5, 14, 30, 60, 90});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Production.ChaosFood.Slaughterhouse);
                StatMultipliers.Add(1);
                StatAdds.Add(3);
                StatTypes.Add(EStatType.ProductionSpeed);
                StatNames.Add(m_texts.GetText("Production"));
                StatTitles.Add(m_texts.GetText("ProductionUpgrade"));
                StatDescriptions.Add(m_texts.GetText("ProductionUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Production") + ": {0}");
                StatPricesGold.Add(new int[] {1000, 3000, 8000, 18000, 25000});
                StatPricesDiamonds.Add(new int[] {1, 3, 7, 13, 17});
                StatLvlRequirements.Add(new int[] {5, 15, 40, 90, 120});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.Slaughterhouse);
                StatMultipliers.Add(0.95f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.Price);
                StatNames.Add(m_texts.GetText("Price"));
                StatTitles.Add(m_texts.GetText("PriceUpgrade"));
                StatDescriptions.Add(m_texts.GetText("PriceUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Price") + ": {0}");
                StatPricesGold.Add(new int[] {1800, 6000, 15000, 38000, 60000});
                StatPricesDiamonds.Add(new int[] {3, 6, 12, 22, 30});
                StatLvlRequirements.Add(new int[] {3, 9, 24, 50, 70});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Cost.Slaughterhouse);
                StatMultipliers.Add(1);
                StatAdds.Add(-30);
                break;
            // Trap: unlock costs 37500 gold and 25 diamonds, with a star requirement of 25. Its
            // defaults come from entries named SlavesCage, and its ProductionQuantity row is
            // labelled with the "Rage" key. Example: GetStatPriceDiamonds(ProductionQuantity, 4)
            // returns 8.
            case EMarketplaceItem.Building_Trap:
                Name = m_texts.GetText("Traps");
                DescriptionsText = m_texts.GetText("TrapsDescription");
                UnlockPriceGold = 37500;
                UnlockPriceDiamonds = 25;
                UnlockStarRequirement = 25;
                StatTypes.Add(EStatType.BuildingHealth);
                StatNames.Add(m_texts.GetText("Strength"));
                StatTitles.Add(m_texts.GetText("StrengthUpgrade"));
                StatDescriptions.Add(m_texts.GetText("StrengthUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Strength") + ": {0}");
                StatPricesGold.Add(new int[] {700, 2000, 6000, 15000, 25000});
                StatPricesDiamonds.Add(new int[] {1, 3, 6, 12, 15});
                StatLvlRequirements.Add(new int[] {0, 10, 25, 60, 80});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.HP.SlavesCage);
                StatMultipliers.Add(1);
                StatAdds.Add(15);
                StatTypes.Add(EStatType.ProductionQuantity);
                StatNames.Add(m_texts.GetText("Rage"));
                StatTitles.Add(m_texts.GetText("RageUpgrade"));
                StatDescriptions.Add(m_texts.GetText("FoodUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Rage") + ": {0}");
                StatPricesGold.Add(new int[] {500, 1200, 3500, 8000, 11000});
                StatPricesDiamonds.Add(new int[] {1, 2, 3, 6, 8});
                StatLvlRequirements.Add(new int[] {0, 7, 20, 45, 60});
                // The quantity base value is Production.Rage.SlavesCageNoPrisoner, copied into
                // StatDefaultValues at setup like every other default.
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Production.Rage.SlavesCageNoPrisoner);
                StatMultipliers.Add(1);
                StatAdds.Add(1);
                StatTypes.Add(EStatType.ProductionSpeed);
                StatNames.Add(m_texts.GetText("Production"));
                StatTitles.Add(m_texts.GetText("ProductionUpgrade"));
                StatDescriptions.Add(m_texts.GetText("ProductionUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Production") + ": {0}");
                StatPricesGold.Add(new int[] {1000, 3000, 8000, 18000, 25000});
                StatPricesDiamonds.Add(new int[] {1, 3, 7, 13, 17});
                StatLvlRequirements.Add(new int[] {0, 10, 25, 60, 80});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.SlavesCage);
                StatMultipliers.Add(0.95f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.Price);
                StatNames.Add(m_texts.GetText("Price"));
                StatTitles.Add(m_texts.GetText("PriceUpgrade"));
                StatDescriptions.Add(m_texts.GetText("PriceUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Price") + ": {0}");
                StatPricesGold.Add(new int[] {2400, 8000, 20000, 50000, 80000});
                StatPricesDiamonds.Add(new int[] {4, 8, 16, 30, 40});
                StatLvlRequirements.Add(new int[] {0, 6, 16, 36, 48});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Cost.SlavesCage);
                StatMultipliers.Add(1);
                StatAdds.Add(-50);
                break;
            // Goblin: no unlock cost. Its speed requirements start at 10, so
            // GetStatLvlRequirement(WarriorSpeed, 0) returns 10, and its Price row adds -20.
            case EMarketplaceItem.Warrior_Goblin:
                Name = m_texts.GetText("Goblins");
                DescriptionsText = m_texts.GetText("GoblinsDescription");
                UnlockPriceGold = 0;
                UnlockPriceDiamonds = 0;
                UnlockStarRequirement = 0;
                StatTypes.Add(EStatType.WarriorHealth);
                StatNames.Add(m_texts.GetText("Health"));
                StatTitles.Add(m_texts.GetText("HealthUpgrade"));
                StatDescriptions.Add(m_texts.GetText("HealthUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Health") + ": {0}");
                StatPricesGold.Add(new int[] {750, 1500, 4500, 10000, 15000});
                StatPricesDiamonds.Add(new int[] {2, 3, 6, 12, 15});
                StatLvlRequirements.Add(new int[] {5, 8, 25, 45, 60});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.HP.Goblin);
                StatMultipliers.Add(1);
                StatAdds.Add(2);
                StatTypes.Add(EStatType.WarriorsDamage);
                StatNames.Add(m_texts.GetText("Damage"));
                StatTitles.Add(m_texts.GetText("DamageUpgrade"));
                StatDescriptions.Add(m_texts.GetText("DamageUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Damage") + ": {0}");
                // Damage gold runs 7500 to 80000. GetStatPriceGold(WarriorsDamage, 2) returns
                // 36000.
                StatPricesGold.Add(new int[] {7500, 18000, 36000, 60000, 80000});
                StatPricesDiamonds.Add(new int[] {4, 7, 12, 23, 30});
                StatLvlRequirements.Add(new int[] {5, 15, 30, 75, 105});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Weapons.Damage.GoblinMax);
                StatMultipliers.Add(1.05f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.WarriorSpeed);
                StatNames.Add(m_texts.GetText("Speed"));
                StatTitles.Add(m_texts.GetText("SpeedUpgrade"));
                StatDescriptions.Add(m_texts.GetText("SpeedUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Speed") + ": {0}");
                StatPricesGold.Add(new int[] {2000, 7500, 18000, 35000, 50000});
                StatPricesDiamonds.Add(new int[] {3, 8, 15, 30, 40});
                StatLvlRequirements.Add(new int[] {10, 15, 40, 90, 105});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Speed.Goblin);
                StatMultipliers.Add(1.06f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.Price);
                StatNames.Add(m_texts.GetText("Price"));
                StatTitles.Add(m_texts.GetText("PriceUpgrade"));
                StatDescriptions.Add(m_texts.GetText("PriceUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Price") + ": {0}");
                StatPricesGold.Add(new int[] {1000, 3000, 6000, 12000, 18000});
                StatPricesDiamonds.Add(new int[] {1, 3, 8, 15, 22});
                StatLvlRequirements.Add(new int[] {6, 9, 24, 50, 75});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Cost.Goblin);
                StatMultipliers.Add(1);
                StatAdds.Add(-20);
                break;
            // Orc: unlock costs 75000 gold and 90 diamonds, with a star requirement of 75.
            // Example: GetStatPriceGold(WarriorsDamage, 4) reads {10000, 30000, 60000, 90000,
            // 120000} at index 4 and returns 120000.
            case EMarketplaceItem.Warrior_Orc:
                Name = m_texts.GetText("Orcs");
                DescriptionsText = m_texts.GetText("OrcsDescription");
                UnlockPriceGold = 75000;
                UnlockPriceDiamonds = 90;
                UnlockStarRequirement = 75;
                StatTypes.Add(EStatType.WarriorHealth);
                StatNames.Add(m_texts.GetText("Health"));
                StatTitles.Add(m_texts.GetText("HealthUpgrade"));
                StatDescriptions.Add(m_texts.GetText("HealthUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Health") + ": {0}");
                StatPricesGold.Add(new int[] {1000, 3000, 9000, 22000, 40000});
                StatPricesDiamonds.Add(new int[] {1, 4, 9, 18, 25});
                StatLvlRequirements.Add(new int[] {10, 15, 40, 90, 120});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.HP.Orc);
                StatMultipliers.Add(1);
                StatAdds.Add(5);
                StatTypes.Add(EStatType.WarriorsDamage);
                StatNames.Add(m_texts.GetText("Damage"));
                StatTitles.Add(m_texts.GetText("DamageUpgrade"));
                StatDescriptions.Add(m_texts.GetText("DamageUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Damage") + ": {0}");
                StatPricesGold.Add(new int[] {10000, 30000, 60000, 90000, 120000});
                StatPricesDiamonds.Add(new int[] {4, 10, 18, 30, 40});
                // Damage requirements climb to 140 at level 4, matching the health and speed
                // ceilings of ChiefPaladin and SuperMutant.
                StatLvlRequirements.Add(new int[] {8, 18, 45, 90, 140});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Weapons.Damage.OrcMax);
                StatMultipliers.Add(1.05f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.WarriorSpeed);
                StatNames.Add(m_texts.GetText("Speed"));
                StatTitles.Add(m_texts.GetText("SpeedUpgrade"));
                StatDescriptions.Add(m_texts.GetText("SpeedUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Speed") + ": {0}");
                StatPricesGold.Add(new int[] {3000, 7500, 18000, 35000, 50000});
                StatPricesDiamonds.Add(new int[] {3, 8, 15, 30, 40});
                StatLvlRequirements.Add(new int[] {10, 15, 40, 90, 105});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Speed.Orc);
                StatMultipliers.Add(1.06f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.Price);
                StatNames.Add(m_texts.GetText("Price"));
                StatTitles.Add(m_texts.GetText("PriceUpgrade"));
                StatDescriptions.Add(m_texts.GetText("PriceUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Price") + ": {0}");
                StatPricesGold.Add(new int[] {2000, 6000, 13000, 39000, 60000});
                StatPricesDiamonds.Add(new int[] {2, 4, 10, 22, 30});
                StatLvlRequirements.Add(new int[] {6, 9, 24, 48, 75});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Cost.Orc);
                StatMultipliers.Add(1);
                StatAdds.Add(-32);
                break;
            // Mutant: the highest unlock values in the shown data, 200000 gold, 150 diamonds and a
            // star requirement of 150. Its damage multiplier is 1.06 and its speed multiplier
            // 1.05, the reverse of the Mercenary, Knight, Paladin, Goblin and Orc rows.
            case EMarketplaceItem.Warrior_Mutant:
                Name = m_texts.GetText("Mutants");
                DescriptionsText = m_texts.GetText("MutantsDescription");
                UnlockPriceGold = 200000;
                UnlockPriceDiamonds = 150;
                UnlockStarRequirement = 150;
                StatTypes.Add(EStatType.WarriorHealth);
                StatNames.Add(m_texts.GetText("Health"));
                StatTitles.Add(m_texts.GetText("HealthUpgrade"));
                StatDescriptions.Add(m_texts.GetText("HealthUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Health") + ": {0}");
                StatPricesGold.Add(new int[] {2000, 6000, 15000, 27000, 33000});
                StatPricesDiamonds.Add(new int[] {2, 6, 15, 27, 33});
                StatLvlRequirements.Add(new int[] {10, 15, 40, 90, 105});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.HP.Mutant);
                StatMultipliers.Add(1);
                // Health add 20 with multiplier 1; the base value comes from Warriors.HP.Mutant.
                StatAdds.Add(20);
                StatTypes.Add(EStatType.WarriorsDamage);
                StatNames.Add(m_texts.GetText("Damage"));
                StatTitles.Add(m_texts.GetText("DamageUpgrade"));
                StatDescriptions.Add(m_texts.GetText("DamageUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Damage") + ": {0}");
                StatPricesGold.Add(new int[] {12000, 30000, 60000, 100000, 150000});
                StatPricesDiamonds.Add(new int[] {5, 12, 22, 36, 45});
                StatLvlRequirements.Add(new int[] {8, 25, 60, 105, 135});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Weapons.Damage.MutantMax);
                StatMultipliers.Add(1.06f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.WarriorSpeed);
                StatNames.Add(m_texts.GetText("Speed"));
                StatTitles.Add(m_texts.GetText("SpeedUpgrade"));
                StatDescriptions.Add(m_texts.GetText("SpeedUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Speed") + ": {0}");
                StatPricesGold.Add(new int[] {3000, 7500, 18000, 40000, 50000});
                StatPricesDiamonds.Add(new int[] {3, 8, 15, 30, 40});
                StatLvlRequirements.Add(new int[] {10, 15, 40, 90, 105});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Speed.Mutant);
                StatMultipliers.Add(1.05f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.Price);
                StatNames.Add(m_texts.GetText("Price"));
                StatTitles.Add(m_texts.GetText("PriceUpgrade"));
                StatDescriptions.Add(m_texts.GetText("PriceUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Price") + ": {0}");
                StatPricesGold.Add(new int[] {3000, 7500, 15000, 30000, 40000});
                StatPricesDiamonds.Add(new int[] {3, 6, 12, 25, 35});
                StatLvlRequirements.Add(new int[] {6, 9, 27, 50, 75});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Cost.Mutant);
                StatMultipliers.Add(1);
                StatAdds.Add(-50);
                break;
            // SuperMutant: no unlock cost, but the largest upgrade prices. Damage gold reaches
            // 300000 at level 4 and the Price diamond row ends at 100, so
            // GetStatPriceDiamonds(Price, 4) returns 100.
            case EMarketplaceItem.Warrior_SuperMutant:
                Name = m_texts.GetText("SuperMutants");
                DescriptionsText = m_texts.GetText("SuperMutantsDescription");
                UnlockPriceGold = 0;
                UnlockPriceDiamonds = 0;
                UnlockStarRequirement = 0;
                StatTypes.Add(EStatType.WarriorHealth);
                StatNames.Add(m_texts.GetText("Health"));
                StatTitles.Add(m_texts.GetText("HealthUpgrade"));
                StatDescriptions.Add(m_texts.GetText("HealthUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Health") + ": {0}");
                StatPricesGold.Add(new int[] {3500, 13500, 30000, 50000, 70000});
                StatPricesDiamonds.Add(new int[] {3, 15, 30, 60, 75});
                StatLvlRequirements.Add(new int[] {10, 20, 50, 120, 140});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.HP.SuperMutant);
                StatMultipliers.Add(1);
                // Health add 66 is the largest warrior health add in the shown data.
                StatAdds.Add(66);
                StatTypes.Add(EStatType.WarriorsDamage);
                StatNames.Add(m_texts.GetText("Damage"));
                StatTitles.Add(m_texts.GetText("DamageUpgrade"));
                StatDescriptions.Add(m_texts.GetText("DamageUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Damage") + ": {0}");
                StatPricesGold.Add(new int[] {24000, 60000, 120000, 200000, 300000});
                StatPricesDiamonds.Add(new int[] {9, 24, 45, 75, 90});
                // Damage requirements reach 180 at level 4, the highest requirement value in the
                // shown data.
                StatLvlRequirements.Add(new int[] {10, 30, 60, 140, 180});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Weapons.Damage.SuperMutantMax);
                StatMultipliers.Add(1.1f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.WarriorSpeed);
                StatNames.Add(m_texts.GetText("Speed"));
                StatTitles.Add(m_texts.GetText("SpeedUpgrade"));
                StatDescriptions.Add(m_texts.GetText("SpeedUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Speed") + ": {0}");
                StatPricesGold.Add(new int[] {6000, 15000, 36000, 81000, 120000});
                StatPricesDiamonds.Add(new int[] {6, 16, 30, 60, 75});
                StatLvlRequirements.Add(new int[] {10, 20, 50, 120, 140});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Speed.SuperMutant);
                StatMultipliers.Add(1.1f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.Price);
                StatNames.Add(m_texts.GetText("Price"));
                StatTitles.Add(m_texts.GetText("PriceUpgrade"));
                StatDescriptions.Add(m_texts.GetText("PriceUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Price") + ": {0}");
                StatPricesGold.Add(new int[] {8000, 20000, 40000, 80000, 100000});
                StatPricesDiamonds.Add(new int[] {8, 16, 32, 55, 100});
                StatLvlRequirements.Add(new int[] {6, 12, 36, 48, 75});
                StatDefaultValues.Add(Global.Consts.Battle.Warriors.Cost.SuperMutant);
                StatMultipliers.Add(1);
                StatAdds.Add(-100);
                break;
            // ScoutTower: no unlock cost, with the same four tower stats as GuardTower. Its range
            // requirements are {10, 15, 40, 90, 140}, so GetStatLvlRequirement(FiringRange, 4)
            // returns 140.
            case EMarketplaceItem.Building_ScoutTower:
                Name = m_texts.GetText("ScoutTowers");
                DescriptionsText = m_texts.GetText("ScoutTowersDescription");
                UnlockPriceGold = 0;
                UnlockPriceDiamonds = 0;
                UnlockStarRequirement = 0;
                StatTypes.Add(EStatType.BuildingHealth);
                StatNames.Add(m_texts.GetText("Strength"));
                StatTitles.Add(m_texts.GetText("StrengthUpgrade"));
                StatDescriptions.Add(m_texts.GetText("StrengthUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Strength") + ": {0}");
                StatPricesGold.Add(new int[] {750, 1500, 4500, 10000, 15000});
                StatPricesDiamonds.Add(new int[] {1, 3, 6, 12, 15});
                StatLvlRequirements.Add(new int[] {5, 7, 25, 45, 60});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.HP.ScoutTower);
                StatMultipliers.Add(1);
                StatAdds.Add(18);
                StatTypes.Add(EStatType.TowersDamage);
                StatNames.Add(m_texts.GetText("Damage"));
                StatTitles.Add(m_texts.GetText("DamageUpgrade"));
                StatDescriptions.Add(m_texts.GetText("DamageUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Damage") + ": {0}");
                // Damage gold runs 4500 to 75000, with multiplier 1.05 and add 0 below.
                StatPricesGold.Add(new int[] {4500, 10000, 25000, 60000, 75000});
                StatPricesDiamonds.Add(new int[] {6, 12, 25, 40, 50});
                StatLvlRequirements.Add(new int[] {10, 15, 45, 90, 105});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Weapons.Damage.ScoutTowerMax);
                StatMultipliers.Add(1.05f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.FiringRange);
                StatNames.Add(m_texts.GetText("Range"));
                StatTitles.Add(m_texts.GetText("RangeUpgrade"));
                StatDescriptions.Add(m_texts.GetText("RangeUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Range") + ": {0}");
                StatPricesGold.Add(new int[] {3000, 7500, 18000, 40000, 55000});
                StatPricesDiamonds.Add(new int[] {3, 7, 15, 30, 40});
                StatLvlRequirements.Add(new int[] {10, 15, 40, 90, 140});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Weapons.Range.ScoutTower);
                StatMultipliers.Add(1.05f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.Price);
                StatNames.Add(m_texts.GetText("Price"));
                StatTitles.Add(m_texts.GetText("PriceUpgrade"));
                StatDescriptions.Add(m_texts.GetText("PriceUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Price") + ": {0}");
                StatPricesGold.Add(new int[] {1800, 6000, 15000, 38000, 60000});
                StatPricesDiamonds.Add(new int[] {3, 6, 12, 23, 30});
                StatLvlRequirements.Add(new int[] {6, 9, 24, 48, 75});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Cost.ScoutTower);
                StatMultipliers.Add(1);
                StatAdds.Add(-20);
                break;
            // PoisonTower: unlock costs 150000 gold and 125 diamonds, with a star requirement of
            // 125. It is the last handled case. Example: GetStatPriceGold(TowersDamage, 3) returns
            // 80000.
            case EMarketplaceItem.Building_PoisonTower:
                Name = m_texts.GetText("PoisonTowers");
                DescriptionsText = m_texts.GetText("PoisonTowersDescription");
                UnlockPriceGold = 150000;
                UnlockPriceDiamonds = 125;
                UnlockStarRequirement = 125;
                StatTypes.Add(EStatType.BuildingHealth);
                StatNames.Add(m_texts.GetText("Strength"));
                StatTitles.Add(m_texts.GetText("StrengthUpgrade"));
                StatDescriptions.Add(m_texts.GetText("StrengthUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Strength") + ": {0}");
                StatPricesGold.Add(new int[] {1000, 2000, 6000, 14000, 20000});
                StatPricesDiamonds.Add(new int[] {2, 4, 8, 16, 20});
                StatLvlRequirements.Add(new int[] {5, 8, 25, 45, 60});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.HP.PoisonTower);
                StatMultipliers.Add(1);
                StatAdds.Add(25);
                StatTypes.Add(EStatType.TowersDamage);
                StatNames.Add(m_texts.GetText("Damage"));
                StatTitles.Add(m_texts.GetText("DamageUpgrade"));
                StatDescriptions.Add(m_texts.GetText("DamageUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Damage") + ": {0}");
                StatPricesGold.Add(new int[] {6000, 15000, 34000, 80000, 100000});
                StatPricesDiamonds.Add(new int[] {8, 16, 34, 54, 70});
                StatLvlRequirements.Add(new int[] {10, 15, 40, 90, 105});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Weapons.Damage.PoisonTowerMax);
                StatMultipliers.Add(1.05f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.FiringRange);
                StatNames.Add(m_texts.GetText("Range"));
                StatTitles.Add(m_texts.GetText("RangeUpgrade"));
                StatDescriptions.Add(m_texts.GetText("RangeUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Range") + ": {0}");
                StatPricesGold.Add(new int[] {4000, 10000, 24000, 54000, 70000});
                StatPricesDiamonds.Add(new int[] {4, 10, 20, 40, 50});
                StatLvlRequirements.Add(new int[] {10, 15, 40, 90, 105});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Weapons.Range.PoisonTower);
                StatMultipliers.Add(1.05f);
                StatAdds.Add(0);
                StatTypes.Add(EStatType.Price);
                StatNames.Add(m_texts.GetText("Price"));
                StatTitles.Add(m_texts.GetText("PriceUpgrade"));
                StatDescriptions.Add(m_texts.GetText("PriceUpgradeDescription"));
                StatDescriptionsFinal.Add(m_texts.GetText("Price") + ": {0}");
                StatPricesGold.Add(new int[] {2400, 8000, 20000, 52000, 80000});
                // Levels 3 and 4 of this diamond row both hold 30. GetStatPriceDiamonds(Price, 3)
                // and GetStatPriceDiamonds(Price, 4) therefore return the same 30.
                StatPricesDiamonds.Add(new int[] {4, 8, 16, 30, 30});
                StatLvlRequirements.Add(new int[] {6, 9, 24, 48, 75});
                StatDefaultValues.Add(Global.Consts.Battle.LevelObjs.Cost.PoisonTower);
                StatMultipliers.Add(1);
                StatAdds.Add(-20);
                // Ends the last case. Control then leaves the switch and SetupItem returns with
                // four rows appended for a handled item, or with nothing changed for any other
                // EMarketplaceItem value.
                break;
        }
    }
}
