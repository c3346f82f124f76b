/// <summary>
/// Abstract base for pick shapes that read position and radius live from their model, so they
/// follow it as it moves. Subclasses decide contact from camera and ground points.
/// </summary>
public abstract class BoundingShape
{
	protected EBoundsType m_eBoundType;
	protected Model m_model;

	public BoundingShape(Model model, EBoundsType eType)
	{
		m_model = model;
		m_eBoundType = eType;
	}
	
	public EBoundsType BoundType
	{
		get { return m_eBoundType ; }
	}
	
	public FixedVector2 Position
	{
		get { return (FixedVector2)m_model.Position ; }
	}
	
	public FixedPoint Radius
	{
		get { return m_model.Radius ; }
	}
	
	
	public abstract bool IsInContact(FixedVector3 vCameraPos, FixedVector3 vGroundPos, FixedPoint fCamVectorLen);	
}
