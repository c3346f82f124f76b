/// <summary>
/// Ten picture identifiers for the chaos gameplay GUI; PanelLeft and PanelRight alias
/// ResourcesPanel and TroopsPanel.
/// </summary>
public enum EChaosGameplayGUIPics
{
    ResourcesPanel,
    TroopsPanel,
    MissionsBtn,
    TimeIndicatorArrow,
    AttackBtn,
    DefenseBtn,
    AttackBtnInactive,
    DefenseBtnInactive,
    TimeIndicator,
    BtnSurrender,
    PanelLeft = ResourcesPanel,
    PanelRight = TroopsPanel,
}
