/// <summary>
/// Three values, 0 to 2; Outside, 0, is also default(EMarketplaceSelect).
/// </summary>
public enum EMarketplaceSelect
{
    Outside,
    Panel,
    Item,
}
