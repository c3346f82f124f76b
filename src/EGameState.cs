/// <summary>
/// Six game states, from Playing at 0 to GoToCampaignMap at 5.
/// </summary>
public enum EGameState
{
    Playing,
    Paused,
    Frozen,
    EndGame,
    GoToRestart,
    GoToCampaignMap,
}
