/// <summary>
/// Tracks the current side's player contribution scores per country and city, loading them through
/// the base constructor from two serialized strings in the shared state. Each added score updates
/// both the country and the city data, then writes the whole data set back into those same two
/// shared-state properties, so the stored strings match memory after every add. Reads go straight
/// to the in-memory data.
/// </summary>
public class PlayersScoreTracker : ScoreTracker
{
	public PlayersScoreTracker(SharedState sharedState)
		: base(sharedState, sharedState.CurrentSidePlayerContributionCountriesWithScores, sharedState.CurrentSidePlayerContributionCountryCitiesWithScores)
	{
	}

	public void AddScoreToCountryAndCity(string strCountry, string strCity, int nScore)
	{
		m_worldScoringData.AddScoreToCountryAndCity(strCountry, strCity, nScore);
		SaveToSharedState();
	}

	private void SaveToSharedState()
	{
		string strSerializedCountriesWithNumScores;
		string strSerializedCountryCitiesWithNumScores;

		m_worldScoringData.Serialize(out strSerializedCountriesWithNumScores, out strSerializedCountryCitiesWithNumScores);

		m_sharedState.CurrentSidePlayerContributionCountriesWithScores = strSerializedCountriesWithNumScores;
		m_sharedState.CurrentSidePlayerContributionCountryCitiesWithScores = strSerializedCountryCitiesWithNumScores;
	}

	public int GetCountryScore(string strCountry)
	{
		return m_worldScoringData.GetCountryScore(strCountry);
	}

	public int GetCountryCityScore(string strCountry, string strCity)
	{
		return m_worldScoringData.GetCityScore(strCountry, strCity);
	}
}
