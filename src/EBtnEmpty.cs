/// <summary>
/// Two button colours, Green and Blue, with fixed values 3 and 5.
/// </summary>
public enum EBtnEmpty
{
    Green = 3,
    Blue = 5,
}
