/// <summary>
/// Three values, 0 to 2; the middle member, 1, repeats the enum's own name.
/// </summary>
public enum ETryMultiplayer
{
    Normal,
    ETryMultiplayer,
    Friends,
}
