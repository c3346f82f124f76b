/// <summary>
/// No explicit numbers, so values run from 0 and Unknown comes last, at 4.
/// </summary>
public enum EProjectile
{
    GuardTowerArrow,
    CannonTowerBall,
    ScoutTowerSpear,
    PoisonTowerDart,
    Unknown,
}
