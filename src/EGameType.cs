/// <summary>
/// Four game types, from Campaign at 0 to Multiplayer at 3.
/// </summary>
public enum EGameType
{
    Campaign,
    QuickGame,
    SingleMultiplayer,
    Multiplayer,
}
