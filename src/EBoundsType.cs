/// <summary>
/// Bounds shapes: Unknown is zero, followed by four ground or volume shapes.
/// </summary>
public enum EBoundsType
{
    Unknown,
    GroundCircle,
    BoundingSphere,
    GroundRectangle,
    BoundingBox,
}
