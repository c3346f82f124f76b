/*
 * Keeps a country leaderboard and per-country city leaderboards decoded from pipe-separated name
 * and score strings. Countries are held in two parallel arrays, and cities in two dictionaries
 * keyed by country name. The retrieval handlers fill these stores. Callers should check
 * AreCountriesAvailable or AreCountryCitiesAvailable before calling the getters: the city getters
 * use the dictionary indexer, which throws KeyNotFoundException for a country never loaded.
 */
using System.Collections.Generic;

public class GeographicalScoringData
{
    private readonly MainServerCommunications m_mainServerCommunications;

    private string[] m_strCountries;

    private int[] m_nCountryScores;

    private readonly Dictionary<string, string[]> m_citiesByCountries;

    private readonly Dictionary<string, int[]> m_cityScoresByCountries;

    public GeographicalScoringData(MainServerCommunications mainServerCommunications)
    {
        m_mainServerCommunications = mainServerCommunications;
        m_citiesByCountries = new Dictionary<string, string[]>();
        m_cityScoresByCountries = new Dictionary<string, int[]>();
    }

    public void StartRefreshingCountriesWithScores()
    {
        if (!AreCountriesAvailable())
        {

        }
    }

    public void StartRefreshingCountryCitiesWithScores(string strCountry)
    {
    }

    private void OnCountriesWithScoresRetrieved(string strCountriesWithScores)
    {
        ExtractSerializedCountriesOrCitiesWithScores(strCountriesWithScores, out m_strCountries, out m_nCountryScores);
    }

    private void OnCountryCitiesWithScoresRetrieved(string strCountry, string strCitiesWithScores)
    {
        string[] strCities;
        int[] nCities;
        ExtractSerializedCountriesOrCitiesWithScores(strCitiesWithScores, out strCities, out nCities);

        // A later retrieval for the same country replaces its earlier lists.
        m_citiesByCountries[strCountry] = strCities;
        m_cityScoresByCountries[strCountry] = nCities;
    }

    private static void ExtractSerializedCountriesOrCitiesWithScores(string strSerializedData, out string[] strCountriesOrCities, out int[] nScores)
    {
        // Empty parts are dropped, so "A|3||B|5|" still yields two pairs.
        string[] strPairs = strSerializedData.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);
        
        // Array size comes from the pair count, so each slot holds one name and its score;
        // e.g. "A|3|B|5" splits into 4 parts, giving 2 slots for 2 pairs.
        int nCountryCount = strPairs.Length / 2;
        strCountriesOrCities = new string[nCountryCount];
        nScores = new int[nCountryCount];

        int nCountryIndex = 0;
        for (int nPairIndex = 0; nPairIndex < strPairs.Length; nPairIndex += 2)
        {
            string strCountryOrCity = strPairs[nPairIndex];
            // Parts are read strictly as name then score. With an odd number of parts this index
            // runs past the array and throws, and a non-numeric score makes int.Parse throw.
            string strScore = strPairs[nPairIndex + 1];

            int nScore = int.Parse(strScore);

            strCountriesOrCities[nCountryIndex] = strCountryOrCity;
            nScores[nCountryIndex] = nScore;

            nCountryIndex++;
        }
    }

    public bool AreCountriesAvailable()
    {
        return m_strCountries != null;
    }

    public bool AreCountryCitiesAvailable(string strCountry)
    {
        // Also requires countries to be loaded, so cities stored before any country list count as
        // unavailable.
        return m_strCountries != null && m_citiesByCountries.ContainsKey(strCountry);
    }

    public string[] GetCountries()
    {
        return m_strCountries;
    }

    public int[] GetCountryScores()
    {
        return m_nCountryScores;
    }

    public string[] GetCountryCities(string strCountry)
    {
        return m_citiesByCountries[strCountry];
    }

    public int[] GetCountryCityScores(string strCountry)
    {
        return m_cityScoresByCountries[strCountry];
    }
}
