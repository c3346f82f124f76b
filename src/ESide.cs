public enum ESide
{
    Unknown = -1,
    Order = 0,
    Chaos,
    Neutral,
    Empty,
    Null,
}
