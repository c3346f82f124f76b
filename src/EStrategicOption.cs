/// <summary>
/// Three values, 0 to 2; Build, Upgrade and Recruit are aliases equal to them.
/// </summary>
public enum EStrategicOption
{
    ConstructBuilding,
    UpgradeBuilding,
    RecruitWarrior,
    Build = ConstructBuilding,
    Upgrade = UpgradeBuilding,
    Recruit = RecruitWarrior,
}
