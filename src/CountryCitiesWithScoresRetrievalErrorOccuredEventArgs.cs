using System;

/// <summary>
/// Event data naming the country and side whose city scores could not be had from the main server,
/// and why.
/// </summary>
public class CountryCitiesWithScoresRetrievalErrorOccuredEventArgs : EventArgs
{
	private readonly string m_strCountry;
	private readonly ESide m_eSide;
	private readonly string m_strError;

	public CountryCitiesWithScoresRetrievalErrorOccuredEventArgs( string strCountry, ESide eSide, string strError )
	{
		m_strCountry = strCountry;
		m_eSide = eSide;
		m_strError = strError;
	}

	public string Country { get { return m_strCountry; } }

	public ESide Side { get { return m_eSide; } }

	public string Error { get { return m_strError; } }
}
