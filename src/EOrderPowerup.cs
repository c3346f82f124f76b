/// <summary>
/// Eight values numbered 0 to 7 from Armour, with Unknown as -1.
/// </summary>
public enum EOrderPowerup
{
    Unknown = -1,
    Armour = 0,
    DoubleEffort,
    Explosives,
    Repair,
    Heal,
    Might,
    Sprint,
    Duplicate,
}
