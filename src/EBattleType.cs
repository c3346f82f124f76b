/// <summary>
/// Three battle types, Normal, Survival and EndlessSurvival, numbered zero to two.
/// </summary>
public enum EBattleType
{
    Normal,
    Survival,
    EndlessSurvival,
}
