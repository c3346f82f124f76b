/// <summary>
/// Has one member, Default, which is 0 and also default(EShopItemPic).
/// </summary>
public enum EShopItemPic
{
    Default,
}
