/*
 * Carries the name of the country whose city scores have finished refreshing.
 */
using System;

public class CountryCitiesWithScoresRefreshEndedEventArgs : EventArgs
{
	private readonly string m_strCountry;

	public CountryCitiesWithScoresRefreshEndedEventArgs( string strCountry )
	{
		m_strCountry = strCountry;
	}

	public string Country { get { return m_strCountry; } }
}
