/// <summary>
/// Pairs a fixed name with a running score that AddScore increases.
/// </summary>
public class NameWithScore
{
	private readonly string m_strName;
	private int m_nScore;

	public NameWithScore( string strName, int nScore )
	{
		m_strName = strName;
		m_nScore = nScore;
	}

	public string Name { get { return m_strName; } }

	public int Score { get { return m_nScore; } }

	public void AddScore( int nScore )
	{
		m_nScore += nScore;
	}
}
