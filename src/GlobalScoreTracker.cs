/*
 * Keeps country and city score tables for the player's current side and caches them in the shared
 * state. Each refresh call either asks the main server for fresh data or reports completion at
 * once, depending on whether the cache is empty or older than the caching duration. Server replies
 * for the other side are ignored. A successful reply replaces the scores, stamps the refresh time
 * and writes everything back to the shared state. Both success and error end by raising the
 * matching refresh-ended event, so listeners always get a completion.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class GlobalScoreTracker : ScoreTracker
{
	private readonly MainServerCommunications m_mainServerCommunications;
	private DateTime m_lastRefreshTimeForAllCountries;
	private readonly Dictionary<string, DateTime> m_lastRefreshTimesByCountries;

	public event EventHandler CountriesWithScoresRefreshEnded;
	public event EventHandler<CountryCitiesWithScoresRefreshEndedEventArgs> CountryCitiesWithScoresRefreshEnded;

	public GlobalScoreTracker( SharedState sharedState, MainServerCommunications mainServerCommunications ) : base( sharedState, sharedState.CurrentSideLastKnownCountriesWithScores, sharedState.CurrentSideLastKnownCountryCitiesWithScores )
	{
		Logger.Log("Creating GlobalScoreTracker!!!"); 
		m_mainServerCommunications = mainServerCommunications;

		m_mainServerCommunications.CountryCitiesWithScoresRetrieved += OnCountryCitiesWithScoresRetrieved;
		m_mainServerCommunications.CountryCitiesWithScoresRetrievalErrorOccured += OnCountryCitiesWithScoresRetrievalErrorOccured;

		m_mainServerCommunications.CountriesWithScoresRetrieved += OnCountriesWithScoresRetrieved;
		m_mainServerCommunications.CountriesWithScoresRetrievalErrorOccured += OnCountriesWithScoresRetrievalErrorOccured;

		// Restores the last all-countries refresh time and the per-country refresh times that
		// SaveToSharedState wrote earlier.
		m_lastRefreshTimeForAllCountries = DateTime.FromBinary( m_sharedState.CurrentSideLastRefreshTimeForAllCountries );

		Serializer.Deserialize( m_sharedState.CurrentSideLastRefreshTimesByCountries, strCountry => strCountry, Global.Helper.BinaryStringToDateTime, out m_lastRefreshTimesByCountries );
	}

	public void StartRefreshingCountriesWithScores()
	{
		//  2016-OCT-31: Added "AreCountriesAvailable()" as a "should-be-not-required", but "Better-Safe-Than-Sorry" condition...
		if ( !AreCountriesAvailable() || IsCacheRefreshNeeded( m_lastRefreshTimeForAllCountries ) )
			m_mainServerCommunications.StartGetCountriesWithScores( m_sharedState.Side );
		else
			RaiseCountriesWithScoresRefreshEnded();
	}

	public void StartRefreshingCountryCitiesWithScores( string strCountry )
	{
		// Adding a missing country first makes sure the dictionary lookup below cannot throw. Its
		// DateTime.MinValue entry always counts as stale.
		AddCountryLastRefreshTimeIfNotExists( strCountry );

		//  2016-OCT-31: Added "AreCountryCitiesAvailable( strCountry )" as a "should-be-not-required", but "Better-Safe-Than-Sorry" condition...
		if ( !AreCountryCitiesAvailable( strCountry ) || IsCacheRefreshNeeded( m_lastRefreshTimesByCountries[ strCountry ] ) )
			m_mainServerCommunications.StartGetCountryCitiesWithScores( strCountry, m_sharedState.Side );
		else
			RaiseCountryCitiesWithScoresRefreshEnded( strCountry );
	}

	/// <summary>
	/// Uses the time since the last refresh. For example, with a 10-minute caching duration, a
	/// refresh 4 minutes ago gives 4 &lt; 10 and the cache is reused. A time of DateTime.MinValue
	/// always forces a refresh.
	/// </summary>
	private bool IsCacheRefreshNeeded( DateTime lastRefreshTime )
	{
		var elapsedTime = DateTime.Now - lastRefreshTime;
		bool bNeedsCacheRefresh = elapsedTime >= Global.Consts.Multiplayer.GlobalGame.ScoreDataCachingDuration;
		return bNeedsCacheRefresh;
	}

	private void OnCountriesWithScoresRetrieved( object sender, CountriesWithScoresRetrievedEventArgs e )
	{
		Logger.Log("OnCountriesWithScoresRetrieved");
		if ( e.Side == m_sharedState.Side ) {
			m_worldScoringData.SetCountryScores( e.Countries, e.CountryScores );
			m_lastRefreshTimeForAllCountries = DateTime.Now;
			SaveToSharedState();
			RaiseCountriesWithScoresRefreshEnded();
		}
	}

	/// <summary>
	/// On error the cached scores and refresh time are left unchanged. Only the completion event is
	/// raised, so waiting listeners can move on.
	/// </summary>
	private void OnCountriesWithScoresRetrievalErrorOccured( object sender, CountriesWithScoresRetrievalErrorOccuredEventArgs e )
	{
		Logger.Log("OnCountriesWithScoresRetrievalErrorOccured(strError = " + e.Error + ")"); 
	  if ( e.Side == m_sharedState.Side )
        RaiseCountriesWithScoresRefreshEnded();
	}

	private void OnCountryCitiesWithScoresRetrieved( object sender, CountryCitiesWithScoresRetrievedEventArgs e )
	{
		Logger.Log("OnCountryCitiesWithScoresRetrieved");
		if ( e.Side == m_sharedState.Side ) {
			m_worldScoringData.SetCityScores( e.Country, e.Cities, e.CityScores );
			m_lastRefreshTimesByCountries[ e.Country ] = DateTime.Now;
			SaveToSharedState();
			RaiseCountryCitiesWithScoresRefreshEnded( e.Country );
		}
	}

	private void OnCountryCitiesWithScoresRetrievalErrorOccured( object sender, CountryCitiesWithScoresRetrievalErrorOccuredEventArgs e )
	{
		Logger.Log("OnCountryCitiesWithScoresRetrievalErrorOccured(strError = " + e.Error + ")"); 
		if ( e.Side == m_sharedState.Side )
			RaiseCountryCitiesWithScoresRefreshEnded( e.Country );
	}

	private void RaiseCountriesWithScoresRefreshEnded()
	{
		EventHandlerExtensions.SafeRaise( CountriesWithScoresRefreshEnded, this );
	}

	private void RaiseCountryCitiesWithScoresRefreshEnded( string strCountry )
	{
		EventHandlerExtensions.SafeRaise( CountryCitiesWithScoresRefreshEnded, this, new CountryCitiesWithScoresRefreshEndedEventArgs( strCountry ) );
	}

	/// <summary>
	/// Adds the country with a score of 0 and saves only if the scoring data reports that it was
	/// actually added.
	/// </summary>
	public void EnsureCountryExists( string strCountry )
	{
		bool bCacheUpdated = m_worldScoringData.AddScoreToCountry( strCountry, 0 );
		if ( bCacheUpdated )
			SaveToSharedState();
		AddCountryLastRefreshTimeIfNotExists( strCountry );
	}    //  End of EnsureCountryExists(...)

	public void EnsureCountryAndCityExists( string strCountry, string strCity )
	{
		bool bCacheUpdated = m_worldScoringData.AddScoreToCountryAndCity( strCountry, strCity, 0 );
		if ( bCacheUpdated )
			SaveToSharedState();
		AddCountryLastRefreshTimeIfNotExists( strCountry );
	}    //  End of EnsureCountryAndCityExists(...)

	private void AddCountryLastRefreshTimeIfNotExists( string strCountry )
	{
		if ( !m_lastRefreshTimesByCountries.ContainsKey( strCountry ) )
			m_lastRefreshTimesByCountries.Add( strCountry, DateTime.MinValue );
	}

	/// <summary>
	/// Unlike the Ensure methods, this always saves after adding.
	/// </summary>
	public void AddScoreToCountryAndCity( string strCountry, string strCity, int nScore )
	{
		m_worldScoringData.AddScoreToCountryAndCity( strCountry, strCity, nScore );
		SaveToSharedState();
	}

	/// <summary>
	/// Writes both score tables, the all-countries refresh time and the per-country refresh times,
	/// each in the form the constructor reads back.
	/// </summary>
	private void SaveToSharedState()
	{
		string strCurrentSideLastKnownCountriesWithScores;
		string strCurrentSideLastKnownCountryCitiesWithScores;
		m_worldScoringData.Serialize( out strCurrentSideLastKnownCountriesWithScores, out strCurrentSideLastKnownCountryCitiesWithScores );

		m_sharedState.CurrentSideLastKnownCountriesWithScores = strCurrentSideLastKnownCountriesWithScores;
		m_sharedState.CurrentSideLastKnownCountryCitiesWithScores = strCurrentSideLastKnownCountryCitiesWithScores;

		m_sharedState.CurrentSideLastRefreshTimeForAllCountries = m_lastRefreshTimeForAllCountries.ToBinary();

		m_sharedState.CurrentSideLastRefreshTimesByCountries = Serializer.Serialize( m_lastRefreshTimesByCountries, Global.Helper.DateTimeToBinaryString );
	}

	public bool AreCountriesAvailable()
	{
		bool bAreCountriesAvailable = m_worldScoringData.GetCountryCount() > 0;

		return bAreCountriesAvailable;
	}

	public bool AreCountryCitiesAvailable( string strCountry )
	{
		bool bAreCityStatisticsAvailable = m_worldScoringData.GetCityCount( strCountry ) > 0;

		return bAreCityStatisticsAvailable;
	}

	public List<NameWithScore> GetCountriesWithScores()
	{
		return m_worldScoringData.GetCountriesWithScores();
	}

	public List<NameWithScore> GetCitiesWithScores( string strCountry )
	{
		return m_worldScoringData.GetCitiesWithScores( strCountry );
	}

	public int GetCountryScore( string strCountry )
	{
		return m_worldScoringData.GetCountryScore( strCountry );
	}

	public int GetCityScore( string strCountry, string strCity )
	{
		return m_worldScoringData.GetCityScore( strCountry, strCity );
	}
}
