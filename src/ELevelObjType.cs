/// <summary>
/// Level object kinds numbered from 0; Undefined is another name for Unknown, -1.
/// </summary>
public enum ELevelObjType
{
    Unknown = -1,
    Production = 0,
    Defense,
    BuildingPlace,
    Undefined = Unknown,
}
