/// <summary>
/// Picks a model when the camera-to-ground-point line passes close to a point one third of the way
/// up the model's height.
/// </summary>
public class BoundingSphere : BoundingShape
{
	public BoundingSphere(Model model) : base(model, EBoundsType.BoundingSphere)
	{
	}
	
	public FixedPoint Height
	{
		get { return m_model.Height; }
	}

	public override bool IsInContact(FixedVector3 vCameraPos, FixedVector3 vGroundPos, FixedPoint fCamVectorLen)
	{
		FixedPoint heightFactorAtTouch = (FixedPoint)0.333f;
		FixedVector3 vAtTouchPos = new FixedVector3(this.Position.x, this.Position.y, this.Height * heightFactorAtTouch);
		// The cross product's length equals that distance times the camera-to-ground length, so
		// dividing by fCamVectorLen gives the distance when it is that length.
		FixedPoint distance = FixedVector3.Cross(vAtTouchPos - vCameraPos, vAtTouchPos - vGroundPos).Magnitude() / fCamVectorLen;
		FixedPoint radius = this.Radius + Global.Consts.UI.Map.SphereSensitiveAreaAdd;
		bool inSensitiveArea = (distance <= radius);
		
		return inSensitiveArea;
	}
}
