/// <summary>
/// Marketplace item kinds numbered from 0, with Unknown as -1 outside that range.
/// </summary>
public enum EMarketplaceItemType
{
    Unknown = -1,
    Building = 0,
    Warrior,
    Enchantment,
    Spell,
}
