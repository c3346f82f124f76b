/// <summary>
/// Three values, Order, ChaosLeft and ChaosRight, numbered 0 to 2.
/// </summary>
public enum EFix
{
    Order,
    ChaosLeft,
    ChaosRight,
}
