/// <summary>
/// Warriors numbered from 0; EndMarker, 8, follows the last one and equals their count.
/// </summary>
public enum EWarrior
{
    Unknown = -1,
    Mercenary = 0,
    Knight,
    Paladin,
    Goblin,
    Orc,
    Mutant,
    ChiefPaladin,
    SuperMutant,
    EndMarker,
}
