/// <summary>
/// Chaos level object models: three levels for each of five building kinds, numbered from 0, with
/// Unknown as -1.
/// </summary>
public enum EChaosLevelObjModels
{
    Unknown = -1,
    MainCamp_Level1 = 0,
    MainCamp_Level2,
    MainCamp_Level3,
    Slaughterhouse_Level1,
    Slaughterhouse_Level2,
    Slaughterhouse_Level3,
    SlavesCage_Level1,
    SlavesCage_Level2,
    SlavesCage_Level3,
    ScoutTower_Level1,
    ScoutTower_Level2,
    ScoutTower_Level3,
    PoisonTower_Level1,
    PoisonTower_Level2,
    PoisonTower_Level3,
}
