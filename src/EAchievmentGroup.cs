/// <summary>
/// Lists ten achievement groups, numbered from zero in declared order.
/// </summary>
public enum EAchievmentGroup
{
    Novice,
    Duke,
    Emperor,
    Crusade,
    Duelist,
    Greenhorn,
    Brute,
    Warlord,
    Carnage,
    Brawler,
}
