public enum ECurrency
{
    UnKnow = -1,
    Gold = 0,
    Diamonds,
    Coins,
    FirstPay,
}
