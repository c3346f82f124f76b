

/// <summary> Some statistics about everything, like placed buildings, actions performed and resources spent.
///           Used for Quest requirement checks </summary>
public class BattleStatistics
{
    /// <summary>
    /// Every counter here is a plain public field that starts at zero; this class never bounds,
    /// resets or reads them itself.
    /// </summary>
    public int  MaxLvlWarriors;
    public int  DestroyedEnemyBuildings;
    public int  DestroyedBuildingsBeforeTimer;
    /// <summary>
    /// Starts true, unlike PlayerWasHeavilyAttacked, so a new instance reads as having enemy
    /// buildings left until some caller clears it.
    /// </summary>
    public bool AnyEnemyBuildingsRemaining = true;
    public int  DestroyedPlayerBuildings;
    public int  MaxLvlCottages;
    public int  MaxLvlTemples;
    public int  MaxLvlTowers;
    public int  MaxLvlSlaughterhouses;
    public int  MaxLvlSlaveCages;
    public int  LeveledBuildings;
    public int  BuiltPlayerBuildings;
    
    public int LostUnits;
    public int KilledEnemies;
    public int KilledInSlaveCage;

    public int CombatButtonClicks;
    public bool PlayerWasHeavilyAttacked;

    public int RescuedSlaves;
    public int CapturedSlaves;
    public int HealedPoisonedUnits;
    public int PoisonedEnemiesOnThisAttack;

    public int   PurchasedMercenaries;
    public int   PurchasedKnights;
    public int   PurchasedPaladins;
    public int   PurchasedGoblins;
    public int   PurchasedOrcs;
    public int   PurchasedMutants;
    public int   PurchasedWarriors;

    public int   UpgradedCastle;
    public int   UpgradedMainCamp;
    public int PurchasedCottages;
    public int PurchasedTemples;
    public int PurchasedGuardTowers;
    public int PurchasedCannonTowers;
    public int PurchasedButcheries;
    public int PurchasedSlaveCages;
    public int PurchasedScoutTowers;
    public int PurchasedBuildings;

    public int UsedSpells;
    public int UsedEnchants;
    public int RepairedBuildings;
    public int DestroyedBuildingsWithTowers;
    /// <summary>
    /// Kept as FixedPoint rather than int, so fractional damage amounts accumulate without
    /// rounding; explicitly starts at 0.
    /// </summary>
    public FixedPoint TotalPlayerBuildingDamageToday = 0;

    public int Actions;
    /// <summary>
    /// Also FixedPoint starting at 0; nothing in this class advances or resets it, so its callers
    /// own that timing.
    /// </summary>
    public FixedPoint TimeSinceLastTouch = 0;

    // Global.Quests.Combat
    public int HitsShielded;
    /// <summary>
    /// These combat counters follow the same pattern: callers increment them, and the class itself
    /// only stores them.
    /// </summary>
    public int HealSpellsUsed;
    public int BerserkSpellsUsed;
    public int PatchUpEnchantUses;
    public int ReanimatedWarriors;
    public int TargetingUsed;
    public int FearEnchantUsed;
} // end BattleStatistics
