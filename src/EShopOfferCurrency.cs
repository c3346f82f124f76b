/// <summary>
/// Gold is 0 and Diamonds 1; All is simply 2, not Gold combined with Diamonds as flags.
/// </summary>
public enum EShopOfferCurrency
{
    Gold,
    Diamonds,
    All,
}
