/// <summary>
/// Holds the locale value EGameLocale.EN under the constant name ENGLISH.
/// </summary>
public static class RegionLanguage
{
    public const EGameLocale ENGLISH = EGameLocale.EN;
}
