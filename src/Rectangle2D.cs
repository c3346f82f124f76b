/// <summary>
/// A 2D entity whose native texture ID starts as int.MaxValue.
/// </summary>
public class Rectangle2D : Entity2D
{
    // Operations
    public Rectangle2D()
    {
        NativeTextureID = int.MaxValue;
    }
}
