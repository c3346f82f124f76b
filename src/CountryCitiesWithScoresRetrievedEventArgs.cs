using System;

/// <summary>
/// Event data with the cities of one country for one side and their scores, as the main server
/// sent them; the two arrays are in the same order.
/// </summary>
public class CountryCitiesWithScoresRetrievedEventArgs : EventArgs
{
	private readonly string m_strCountry;
	private readonly ESide m_eSide;
	private readonly string[] m_strCities;
	private readonly int[] m_nCityScores;

	public CountryCitiesWithScoresRetrievedEventArgs( string strCountry, ESide eSide, string[] strCities, int[] nCityScores )
	{
		m_strCountry = strCountry;
		m_eSide = eSide;
		m_strCities = strCities;
		m_nCityScores = nCityScores;
	}

	public string Country { get { return m_strCountry; } }

	public ESide Side { get { return m_eSide; } }

	public string[] Cities { get { return m_strCities; } }

	public int[] CityScores { get { return m_nCityScores; } }
}
