using System;

/// <summary>
/// Event data naming the side whose country scores could not be had from the main server, and why.
/// </summary>
public class CountriesWithScoresRetrievalErrorOccuredEventArgs : EventArgs
{
	private readonly ESide m_eSide;
	private readonly string m_strError;

	public CountriesWithScoresRetrievalErrorOccuredEventArgs( ESide eSide, string strError )
	{
		m_eSide = eSide;
		m_strError = strError;
	}

	public ESide Side { get { return m_eSide; } }

	public string Error { get { return m_strError; } }
}
