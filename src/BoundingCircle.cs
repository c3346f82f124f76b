/// <summary>
/// A hit is when the picked ground point's flat distance from the model is within the model radius
/// plus the map's circle sensitivity margin.
/// </summary>
public class BoundingCircle : BoundingShape
{
	public BoundingCircle(Model model) : base(model, EBoundsType.GroundCircle)
	{
	}

	public override bool IsInContact(FixedVector3 vCameraPos, FixedVector3 vGroundPos, FixedPoint fCamVectorLen)
	{
		FixedVector2 direction = Position - new FixedVector2(vGroundPos.x, vGroundPos.y);
		FixedPoint dist = direction.Magnitude();
		FixedPoint radius = Radius + Global.Consts.UI.Map.CircleSensitiveAreaAdd;
		bool inSensitiveArea = (dist <= radius);
		
		return inSensitiveArea;
	}
}
