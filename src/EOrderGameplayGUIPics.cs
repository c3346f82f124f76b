/// <summary>
/// Values with explicit numbers that skip 3, 8 and 9; the btnAccelerator pair continues from
/// BtnPause at 11 and 12.
/// </summary>
public enum EOrderGameplayGUIPics
{
    PanelLeft = 0,
    PanelRight = 1,
    BtnMissions = 2,
    BtnWarriors = 4,
    BtnWarriorsPush = 5,
    BtnWarriorsDisabled = 6,
    BtnWarriorsPushDisabled = 7,
    BtnPause = 10,
    btnAccelerator = 11,
    btnAcceleratorPush = 12,
}
