/// <summary>
/// Lists fourteen battle-marker picture identifiers, numbered from zero in declared order.
/// </summary>
public enum EBattleMarkerPic
{
    Dot,
    LevelDone,
    LevelDoneAllStars,
    StarEmpty,
    StarFull,
    Glow1,
    Glow2,
    Swords1,
    Swords2,
    BossLevel1,
    BossLevel2,
    BossLevelDone,
    TapHereBox,
    TutorialIcon,
}
