/// <summary>
/// Unknown is -1 and MAX counts the six real resources; Coins and Diamonds alias Gold and Diamond.
/// </summary>
public enum EBattleResource
{
    Unknown = -1,
    ChaosFood = 0,
    Rage,
    OrderFood,
    Faith,
    Diamond,
    Gold,
    MAX,
    Coins = Gold,
    Diamonds = Diamond,
}
