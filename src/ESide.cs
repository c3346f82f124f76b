/// <summary>
/// Six values from 0; Unknown is first, so default(ESide) is Unknown.
/// </summary>
public enum ESide
{
    Unknown,
    Order,
    Chaos,
    Neutral,
    Empty,
    Null,
}
