/// <summary>
/// Seven narrator values numbered 0 to 6 in declaration order.
/// </summary>
public enum ETutorialNarrator
{
    OrderRecklessCommander,
    OrderExperiencedCommander,
    OrderSoldier,
    ChaosGoblin,
    ChaosCommander,
    OrderGirlScared,
    OrderGirlNormal,
}
