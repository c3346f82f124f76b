/// <summary>
/// Eight enchantments numbered from 0, with Unknown as -1.
/// </summary>
public enum EEnchantment
{
    Unknown = -1,
    Armour = 0,
    Repair,
    Explosives,
    DoubleEffort,
    PatchUp,
    Fear,
    Overwork,
    Spikes,
}
