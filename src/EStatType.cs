/// <summary>
/// Nine stat kinds numbered 0 to 8 in declaration order.
/// </summary>
public enum EStatType
{
    BuildingHealth,
    ProductionQuantity,
    ProductionSpeed,
    Price,
    TowersDamage,
    FiringRange,
    WarriorHealth,
    WarriorsDamage,
    WarriorSpeed,
}
