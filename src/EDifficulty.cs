/// <summary>
/// Four difficulty levels, numbered from Easy at 0 to Impossible at 3.
/// </summary>
public enum EDifficulty
{
    Easy,
    Hard,
    Unfair,
    Impossible,
}
