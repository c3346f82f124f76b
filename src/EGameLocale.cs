/// <summary>
/// Six game locales, numbered 0 to 5, starting with EN.
/// </summary>
public enum EGameLocale
{
    EN,
    RU,
    DE,
    FR,
    IT,
    ES,
}
