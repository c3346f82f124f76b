/// <summary>
/// Single member LongE with the explicit value 4; default(ETexBtnEmptyIndex) is 0, which no member
/// has.
/// </summary>
public enum ETexBtnEmptyIndex
{
    LongE = 4,
}
