/// <summary>
/// Two values: 0 when a refresh left things the same, 1 when it changed them.
/// </summary>
public enum ERefreshedLocationState
{
    SameAsBeforeRefresh,
    DifferentThanBeforeRefresh,
}
