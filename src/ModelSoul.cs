/// <summary>
/// Abstract soul that adds battle and model references, a level and experience counters, all
/// exposed through plain accessors; subclasses must implement TakeDamage.
/// </summary>
public abstract class ModelSoul : Soul
{
	protected Battle m_battle;
	protected Model m_model;
	
	/// <summary>
	/// Level starts at 1 and both experience counters start at 0; no setter checks ranges or
	/// relates ExperienceNow to ExperienceMax.
	/// </summary>
	private int m_nLevel = 1;
	protected int m_nExperienceNow;
	protected int m_nExperienceMax;
	
	public Battle Battle
	{
		get
		{
			return m_battle;
		}
		set
		{
			m_battle = value;
		}
	}
	public Model Model
	{
		get
		{
			return m_model;
		}
		set
		{
			m_model = value;
		}
	}
	public int ExperienceNow
	{
		get
		{
			return m_nExperienceNow;
		}
		set
		{
			m_nExperienceNow = value;
		}
	}
	public int ExperienceMax
	{
		get
		{
			return m_nExperienceMax;
		}
		set
		{
			m_nExperienceMax = value;
		}
	}
	public int Level
	{
		get
		{
			return m_nLevel;
		}
		set
		{
			m_nLevel = value;
		}
	}
	
	public abstract void TakeDamage(FixedVector3 vAttackerPosition, FixedPoint fDamage);
}
