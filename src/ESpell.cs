/// <summary>
/// Spells numbered from 0; Max, 8, follows the last spell and equals their count.
/// </summary>
public enum ESpell
{
    Unknown = -1,
    Sprint = 0,
    Heal,
    Might,
    Duplicate,
    Berserker,
    StoneSkin,
    Reanimate,
    Invisibility,
    Max,
}
