/*
 * Holds scores at two levels, a sorted country list and a sorted city list per country, and
 * converts both levels to and from two strings. The constructor parses the country string and the
 * nested city string, and Serialize rebuilds them. Adding a score to a country and city updates
 * both levels, creating a city list for a new country on demand. Queries for unknown countries or
 * cities return 0, empty arrays or a shared empty list instead of throwing.
 */
using System.Collections.Generic;

public class WorldScoringData
{
	/// <summary>
	/// Separates each country name from its serialized city list in the city string. The same
	/// separator is passed to Serializer both when reading and when writing.
	/// </summary>
	private const string CountryDataSerializationSeparator = "}{";

	#region Fields

	private readonly NamesWithScores m_countriesWithScores;
	private readonly Dictionary<string, NamesWithScores> m_citiesWithScoresByCountries;

	#endregion

	#region Constructing

	public WorldScoringData(string strSerializedCountriesWithScores, string strSerializedCountryCitiesWithScores)
	{
		m_countriesWithScores = DeserializeCountriesWithScores(strSerializedCountriesWithScores);
		m_citiesWithScoresByCountries = DeserializeSerializedCountryCitiesWithScores(strSerializedCountryCitiesWithScores);
	}

	#endregion

	/// <summary>
	/// A single shared empty list that GetCitiesWithScores returns for every unknown country.
	/// </summary>
	private static readonly List<NameWithScore> EmptyNamesWithScores = new List<NameWithScore>();

	/// <summary>
	/// Empty arrays handed to the serializer for a country with no city list, so the serializer
	/// still receives a name-and-score pair.
	/// </summary>
	private static readonly string[] NoCities = new string[0];
	private static readonly int[] NoScores = new int[0];

	private NamesWithScores DeserializeCountriesWithScores(string strSerializedData)
	{
		string[] countriesNames;
		int[] scores;

		Serializer.Deserialize(strSerializedData, int.Parse, out countriesNames, out scores);

		return new NamesWithScores(countriesNames, scores);
	}

	private Dictionary<string, NamesWithScores> DeserializeSerializedCountryCitiesWithScores(string strSerializedData)
	{
		Dictionary<string, NamesWithScores> citiesWithScoresByCountries = new Dictionary<string, NamesWithScores>();

		string[] countries;
		string[] serializedCountryCitiesWithNumScores;

		// Produces parallel arrays: countries[i] goes with
		// serializedCountryCitiesWithNumScores[i], which is then parsed the same way as the
		// country string.
		Serializer.Deserialize(strSerializedData, CountryDataSerializationSeparator, out countries, out serializedCountryCitiesWithNumScores);

		for (int i = 0, nLen = countries.Length; i < nLen; ++i)
		{
			string strCountryName = countries[i];
			string strSerilizedCityList = serializedCountryCitiesWithNumScores[i];

			string[] strCityList;
			int[] nCityScoreList;

			Serializer.Deserialize(strSerilizedCityList, int.Parse, out strCityList, out nCityScoreList);

			// Dictionary.Add throws if the same country appears twice in the input.
			citiesWithScoresByCountries.Add(strCountryName, new NamesWithScores(strCityList, nCityScoreList));

		}

		return citiesWithScoresByCountries;
	}

	public void Serialize(out string strSerializedCountriesWithScores, out string strSerializedCountryCitiesWithScores)
	{
		strSerializedCountriesWithScores = SerializeCountriesWithScores();
		strSerializedCountryCitiesWithScores = SerializeCountryCitiesWithScores();
	}

	string SerializeCountriesWithScores()
	{
		string[] strCountryNames = m_countriesWithScores.GetNames();
		int[] nScores = m_countriesWithScores.GetScores();

		return Serializer.Serialize(strCountryNames, nScores);
	}

	private string SerializeCountryCitiesWithScores()
	{
		// Country names come from the country list, so a city list stored for a country that has
		// no country entry (which SetCityScores can create) is not written out.
		string[] strCountryNames = m_countriesWithScores.GetNames();


		string[] strSerializedCityNamesAndScores = new string[strCountryNames.Length];

		for (int i = 0; i < strCountryNames.Length; i++)
		{
			string strCountry = strCountryNames[i];

			string[] strCityNames = GetCities(strCountry);
			int[] nCityScores = GetCityScores(strCountry);

			string strSerializedCityNamesAndScore = Serializer.Serialize(strCityNames, nCityScores);
			strSerializedCityNamesAndScores[i] = strSerializedCityNamesAndScore;
		}

		return Serializer.Serialize(CountryDataSerializationSeparator, strCountryNames, strSerializedCityNamesAndScores);
	}

	private string[] GetCities(string strCountry)
	{
		return m_citiesWithScoresByCountries.ContainsKey(strCountry) ?
			m_citiesWithScoresByCountries[strCountry].GetNames() :
			NoCities;
	}

	private int[] GetCityScores(string strCountry)
	{
		return m_citiesWithScoresByCountries.ContainsKey(strCountry) ?
			m_citiesWithScoresByCountries[strCountry].GetScores() :
			NoScores;
	}

	public void SetCountryScores(string[] strCountries, int[] nScores)
	{
		m_countriesWithScores.SetScores(strCountries, nScores);
	}

	/// <summary>
	/// Both adds always run, because &amp;= does not short-circuit. The result is true only when
	/// both the country and the city were new; for example, an existing country with a new city
	/// gives false &amp; true = false.
	/// </summary>
	public bool AddScoreToCountryAndCity(string strCountry, string strCity, int nScore)
	{
		bool result = true;
		result &= AddScoreToCountry(strCountry, nScore);
		result &= AddScoreToCity(strCountry, strCity, nScore);

		return result;
	}

	public bool AddScoreToCountry(string strCountry, int nScore)
	{
		return m_countriesWithScores.AddScore(strCountry, nScore);
	}

	private bool AddScoreToCity(string strCountry, string strCity, int nScore)
	{
		NamesWithScores citiesWithScores = GetOrCreateCitiesWithScores(strCountry);

		return citiesWithScores.AddScore(strCity, nScore);
	}

	public void SetCityScores(string strCountry, string[] strCities, int[] nScores)
	{
		NamesWithScores citiesWithScores = GetOrCreateCitiesWithScores(strCountry);
		citiesWithScores.SetScores(strCities, nScores);
	}

	private NamesWithScores GetOrCreateCitiesWithScores(string strCountry)
	{
		// Creating an empty list on demand lets the first city score for an unknown country
		// succeed.
		if (!m_citiesWithScoresByCountries.ContainsKey(strCountry)) { m_citiesWithScoresByCountries.Add(strCountry, new NamesWithScores()); }
		return m_citiesWithScoresByCountries[strCountry];
	}

	public int GetCountryScore(string strCountry)
	{
		return m_countriesWithScores.GetScore(strCountry);
	}

	public int GetCityScore(string strCountry, string strCity)
	{
		return m_citiesWithScoresByCountries.ContainsKey(strCountry) ?
			m_citiesWithScoresByCountries[strCountry].GetScore(strCity) :
			0;
	}

	public int GetCountryCount()
	{
		return m_countriesWithScores.Count;
	}

	public int GetCityCount(string strCountry)
	{
		return m_citiesWithScoresByCountries.ContainsKey(strCountry) ?
			m_citiesWithScoresByCountries[strCountry].Count :
			0;
	}

	/// <summary>
	/// Returns the live internal list, so edits made through it change the stored data and skip the
	/// re-sort.
	/// </summary>
	public List<NameWithScore> GetCountriesWithScores()
	{
		return m_countriesWithScores.All;
	}

	public List<NameWithScore> GetCitiesWithScores(string strCountry)
	{
		return m_citiesWithScoresByCountries.ContainsKey(strCountry) ?
			m_citiesWithScoresByCountries[strCountry].All :
			EmptyNamesWithScores;
	}
}
