/// <summary>
/// The outcome of the last game: Victory at 0 or Defeat at 1.
/// </summary>
public enum ELastGame
{
    Victory,
    Defeat,
}
