/// <summary>
/// Attack-type waypoint that also carries a target soul, which can be replaced after construction.
/// </summary>
public class AttackWaypoint : Waypoint
{
protected ModelSoul m_Target;
public AttackWaypoint(ModelSoul Target, FixedVector2 Pos, FixedPoint fReachDistance) : base(Pos, fReachDistance)
{
this.m_Type = Waypoint.EType.Attack;
this.m_Target = Target;
}
public ModelSoul Target
{
get
{
return this.m_Target;
}
set
{
this.m_Target = value;
}
}
}
