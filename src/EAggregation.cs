/// <summary>
/// Lists six aggregation categories, numbered zero through five in order.
/// </summary>
public enum EAggregation
{
    FavouriteSpells,
    RecruitedWarriors,
    ConstructedBuildings,
    UnlockedItems,
    UpgradedItems,
    CollectedStars,
}
