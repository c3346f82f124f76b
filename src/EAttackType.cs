/// <summary>
/// Three attack kinds, two normal variants and one rare, numbered from zero.
/// </summary>
public enum EAttackType
{
    Normal1,
    Normal2,
    Rare,
}
