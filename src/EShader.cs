/// <summary>
/// Default is 0, so it is also the enum's default value.
/// </summary>
public enum EShader
{
    Default,
    AlphaShift,
    TransparentColored,
}
