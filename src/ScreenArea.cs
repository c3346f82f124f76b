/// <summary>
/// Base class for screen regions that report whether an integer pixel position lies inside.
/// </summary>
public abstract class ScreenArea
{
    public abstract bool IsWithinArea(int nPosX, int nPosY);
}
