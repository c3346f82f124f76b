using System;

/// <summary>
/// Event data with the countries of one side and their scores, as the main server sent them; the
/// two arrays are in the same order.
/// </summary>
public class CountriesWithScoresRetrievedEventArgs : EventArgs
{
	private readonly ESide m_eSide;
	private readonly string[] m_strCountries;
	private readonly int[] m_nCountryScores;

	public CountriesWithScoresRetrievedEventArgs( ESide eSide, string[] strCountries, int[] nCountryScores )
	{
		m_eSide = eSide;
		m_strCountries = strCountries;
		m_nCountryScores = nCountryScores;
	}

	public ESide Side { get { return m_eSide; } }

	public string[] Countries { get { return m_strCountries; } }

	public int[] CountryScores { get { return m_nCountryScores; } }
}
