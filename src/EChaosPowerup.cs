/// <summary>
/// Four Chaos powerups numbered from 0, with Unknown as -1.
/// </summary>
public enum EChaosPowerup
{
    Unknown = -1,
    Fear = 0,
    Overwork,
    PatchUp,
    Spikes,
}
