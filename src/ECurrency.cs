/// <summary>
/// Currencies: Coins is another name for Gold, and FirstPay is 3.
/// </summary>
public enum ECurrency
{
    UnKnow = -1,
    Gold = 0,
    Diamonds,
    FirstPay = 3,
    Coins = Gold,
}
