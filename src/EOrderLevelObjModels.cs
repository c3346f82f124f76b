/// <summary>
/// Fifteen model values counted from 0 in groups of three levels per building, so each Level1 value
/// is a multiple of three (Cottage 3, CannonTower 12); Unknown is -1.
/// </summary>
public enum EOrderLevelObjModels
{
    Unknown = -1,
    Castle_Level1 = 0,
    Castle_Level2,
    Castle_Level3,
    Cottage_Level1,
    Cottage_Level2,
    Cottage_Level3,
    Temple_Level1,
    Temple_Level2,
    Temple_Level3,
    GuardTower_Level1,
    GuardTower_Level2,
    GuardTower_Level3,
    CannonTower_Level1,
    CannonTower_Level2,
    CannonTower_Level3,
}
