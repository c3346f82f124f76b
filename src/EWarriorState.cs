/// <summary>
/// Six states numbered 0 to 5; Home, 0, is default(EWarriorState).
/// </summary>
public enum EWarriorState
{
    Home,
    Moving,
    Attacking,
    Dying,
    Dead,
    Prisoner,
}
