/// <summary>
/// Level object states, from Building at 0 to Collapsing, with Unknown as -1.
/// </summary>
public enum ELevelObjState
{
    Unknown = -1,
    Building = 0,
    Normal,
    NoHealth,
    Collapsing,
}
