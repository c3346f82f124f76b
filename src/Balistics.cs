
/// <summary>
/// Moves a projectile along a ballistic arc from a launch point to a target using fixed-point math.
/// SetTargetPos works out the flat direction, the flight time from the horizontal speed, and the
/// upward speed that lands the arc at the target's height. Update advances the shared clock and
/// turns it into a flight fraction held in the phase. It then places the projectile with
/// GetPositionAtValue and aims it at a point slightly further along the arc. IsOver compares the
/// clock with a total time that outlasts the flight.
/// </summary>
public class Balistics
{
    protected FixedVector3 m_vHorizontalVector;
    protected FixedVector3 m_vLaunchPos;
    protected FixedVector3 m_vTargetPos;
    protected FixedVector3 m_vPosition = FixedVector3.zero;
    protected FixedVector3 m_rotation;
    protected Phase m_phase = new Phase();
    protected FixedPoint m_fTime = (FixedPoint)0.0f;
    protected FixedPoint m_fProjectileFlyTime = (FixedPoint)0.0f;
    protected FixedPoint m_fTotalTime = (FixedPoint)0.0f;
    protected FixedPoint m_fHorizontalSpeed = (FixedPoint)0.0f;
    protected FixedPoint m_fVerticalSpeed = (FixedPoint)0.0f;

	public Balistics(FixedVector3 vLaunchPos, FixedVector3 vTargetPos, FixedPoint fHolizontalSpeed)
	{
		m_vLaunchPos = vLaunchPos;
		m_fHorizontalSpeed = fHolizontalSpeed;
		// This call must come after the launch position and horizontal speed are stored, because
		// SetTargetPos reads both.
		SetTargetPos(vTargetPos);
	}

	public Phase Phase
	{
		get { return m_phase; }
	}

	public FixedPoint Time
	{
		get { return m_fTime; }
	}

	public FixedPoint ProjectileFlyTime
	{
		get { return m_fProjectileFlyTime; }
	}

	public FixedPoint TotalTime
	{
		get { return m_fTotalTime; }
	}

	public FixedPoint HorizontalSpeed
	{
		get { return m_fHorizontalSpeed; }
	}

	public FixedPoint VerticalSpeed
	{
		get { return m_fVerticalSpeed; }
		set { m_fVerticalSpeed = value; }
	}

	public FixedVector3 HorizontalVector
	{
		get { return m_vHorizontalVector; }
	}

	public FixedVector3 LaunchPos
	{
		get { return m_vLaunchPos; }
	}

	public FixedVector3 TargetPos
	{
		get { return m_vTargetPos; }
	}

	public FixedVector3 Position
	{
		get { return m_vPosition; }
		set { m_vPosition = value; }
	}

	public FixedVector3 Rotation
	{
		get { return m_rotation; }
		set { m_rotation = value; }
	}

    public FixedVector3 GetPositionAtValue(FixedPoint fValue)
    {
        // fValue is the fraction of the flight from 0 to 1. The flat part moves linearly along the
        // horizontal vector, while height uses elapsed seconds, so z = launch z + v*t - g*t*t/2.
        FixedPoint fSecondsOfFlyingInValue = fValue * m_fProjectileFlyTime;
        FixedVector3 vPosition = (m_vLaunchPos + (m_vHorizontalVector * fValue)) +
            (new FixedVector3((FixedPoint)0, (FixedPoint)0, ((m_fVerticalSpeed * fSecondsOfFlyingInValue) - (((Global.Consts.Battle.Physics.GravityForProjectiles * fSecondsOfFlyingInValue) * fSecondsOfFlyingInValue) * (FixedPoint)0.5f))));
        return vPosition;
    }

	public bool IsOver()
	{
		return m_fTime >= m_fTotalTime;
	}

    public void SetTargetPos(FixedVector3 vTargetPos)
    {
        m_vTargetPos = vTargetPos;
        m_vHorizontalVector = new FixedVector3(vTargetPos.x, vTargetPos.y, (FixedPoint)0) - new FixedVector3(m_vLaunchPos.x, m_vLaunchPos.y, (FixedPoint)0);
        FixedPoint distance = m_vHorizontalVector.Magnitude();
        m_fProjectileFlyTime = distance / m_fHorizontalSpeed;
        // The upward speed is chosen so the height at the full flight time equals the target's z.
        // For example, gravity 10, a flight of 2 s and equal heights give 10, which peaks 5 above
        // launch at 1 s. With no horizontal distance the flight time is zero and the upward speed
        // stays zero.
        m_fVerticalSpeed = m_fProjectileFlyTime > (FixedPoint)0 ? ((Global.Consts.Battle.Physics.GravityForProjectiles * m_fProjectileFlyTime) * (FixedPoint)0.5f) - ((m_vLaunchPos.z - vTargetPos.z) / m_fProjectileFlyTime) : (FixedPoint)0;
        // Adds the time the horizontal speed needs to cover the ProjectilesTail length, so IsOver
        // turns true only after that extra stretch past the landing time.
        m_fTotalTime = m_fProjectileFlyTime + ((Global.Consts.Battle.Particles.ProjectilesTail.TailSecondDist + (Global.Consts.Battle.Particles.ProjectilesTail.TailNextQuadsLen * (FixedPoint)Global.Consts.Battle.Particles.ProjectilesTail.Quads)) / m_fHorizontalSpeed);
    }

    public void Update(FixedPoint fDeltaTime)
    {
        m_fTime += fDeltaTime;
        // A zero flight time jumps straight to the end of the arc instead of dividing by zero.
        m_phase.Value = m_fProjectileFlyTime > (FixedPoint)0 ? MathFixed.Clamp01(m_fTime / m_fProjectileFlyTime) : (FixedPoint)1;
        m_vPosition = GetPositionAtValue(m_phase.Value);
        if (!m_phase.IsAtMax())
        {
            // A copy of the phase, moved a little ahead, gives the flight direction. Once the
            // phase is at its maximum, the last rotation is kept.
            Phase direction = new Phase(m_phase.Value);
            direction.Increment((FixedPoint)0.01f, m_fProjectileFlyTime);
            FixedVector3 toPos = GetPositionAtValue(direction.Value);
            m_rotation = new FixedVector3((FixedPoint)0, Global.Math.FindRotationAroundZ(m_vPosition, toPos) + (FixedPoint)90, Global.Math.FindRotationVertical(m_vPosition, toPos));
        }
    }
}
