/// <summary>
/// Diamonds, 0, is also default(EValueTexture); Gardeners is 1.
/// </summary>
public enum EValueTexture
{
    Diamonds,
    Gardeners,
}
