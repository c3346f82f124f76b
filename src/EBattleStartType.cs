/// <summary>
/// Unknown is -1; Normal, Better and Best take the values zero to two.
/// </summary>
public enum EBattleStartType
{
    Unknown = -1,
    Normal = 0,
    Better,
    Best,
}
