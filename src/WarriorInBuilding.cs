

/// <summary>
/// Plain state record for a warrior kept inside a building, with no logic of its own: each value is
/// read and written through a matching property. It holds the warrior type, which starts as
/// Unknown, and current and maximum health and experience. It also holds a level starting at 1, the
/// home level object, a poison damage value and a summoned flag. Custom multipliers for scale,
/// damage and health start at 1, so they leave values unchanged until set. The heal-at-home amount
/// starts from the AllWarriorsHealHP battle constant.
/// </summary>
public class WarriorInBuilding
{
	protected int			m_nExperienceNow;
	protected int			m_nExperienceMax;
	protected EWarrior		m_eWarrior = EWarrior.Unknown;
	protected LevelObjModel	m_home;
	protected FixedPoint 	m_fHealthNow = (FixedPoint)0.0f;
	protected FixedPoint	m_fHealthMax = (FixedPoint)0.0f;
	protected int			m_nLevel = 1;
	protected FixedPoint	m_fPoisonDamage = (FixedPoint)0;
	protected bool			m_bSummoned = false;
	protected FixedPoint	m_fCustomScaleMult   = (FixedPoint)1.0f;
	protected FixedPoint	m_fCustomDamageMult  = (FixedPoint)1.0f;
	private   FixedPoint    m_fCustomHealthMult  = (FixedPoint)1.0f;
	private   FixedPoint    m_fHealAtHome        = (FixedPoint)Global.Consts.Battle.Warriors.AllWarriorsHealHP;

	public WarriorInBuilding()
	{
	}

	public EWarrior Warrior
	{
		get { return m_eWarrior ; }
		set { m_eWarrior = value ; }
	}

	public FixedPoint HealthNow
	{
		get { return m_fHealthNow ; }
		set { m_fHealthNow = value ; }
	}

	public FixedPoint HealthMax
	{
		get { return m_fHealthMax ; }
		set { m_fHealthMax = value ; }
	}

	public int ExperienceNow
	{
		get { return m_nExperienceNow ; }
		set { m_nExperienceNow = value ; }
	}

	public int ExperienceMax
	{
		get { return m_nExperienceMax ; }
		set { m_nExperienceMax = value ; }
	}

	public int Level
	{
		get { return m_nLevel ; }
		set { m_nLevel = value ; }
	}

	public LevelObjModel Home
	{
		get { return m_home ; }
		set { m_home = value ; }
	}

	public FixedPoint PoisonDamage
	{
		get { return m_fPoisonDamage ; }
		set { m_fPoisonDamage = value ; }
	}

	public bool Summoned
	{
		get { return m_bSummoned ; }
		set { m_bSummoned = value; }
	}
	
	public FixedPoint CustomScaleMult
	{
		get { return m_fCustomScaleMult; }
		set { m_fCustomScaleMult = value; }
	}

	public FixedPoint CustomDamageMult
	{
		get { return m_fCustomDamageMult; }
		set { m_fCustomDamageMult = value; }
	}
	
	public FixedPoint CustomHealthMult
	{
		get { return m_fCustomHealthMult; }
		set { m_fCustomHealthMult = value; }
	}

	public FixedPoint HealAtHome
	{
		get { return m_fHealAtHome; }
		set { m_fHealAtHome = value; }
	}
}
