/// <summary>
/// Currency pictures with the fixed values 0, 1, 4 and 5.
/// </summary>
public enum ECurrencyPic
{
    Diamonds = 0,
    Coins = 1,
    GoldCoinDiscount = 4,
    DiamondDiscount = 5,
}
