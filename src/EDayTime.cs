/// <summary>
/// Day times Morning to Night, valued 1 to 4; MAX is 5.
/// </summary>
public enum EDayTime
{
    Unknown = 0,
    Undefined = Unknown,
    Morning = 1,
    Noon,
    Evening,
    Night,
    MAX,
    OrderAttackTime = Noon,
    OrcAttackTime = Night,
    Daytime = Morning,
}
