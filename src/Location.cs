/// <summary>
/// Holds an immutable pair of country and city names. CreateWithTruncation passes each name through
/// Global.Helper.Truncate with MaxStringLength, which is 30, while the public constructor stores
/// the strings as given.
/// </summary>
public class Location
{
	// ------------------------------------------------------------------------------------------------------------------------- Constants
	const int MaxStringLength = 30;
	// -------------------------------------------------------------------------------------------------------------------------
	
	readonly string m_strCountry;
	readonly string	m_strCity;
	
	public Location(string strCountry, string strCity)
	{
		m_strCountry	= strCountry;
		m_strCity		= strCity;
	}
	
	public string Country {
		get {
			return m_strCountry;
		}
	}

	public string City {
		get {
			return m_strCity;
		}
	}

	public static Location CreateWithTruncation(string strCountry, string strCity)
	{
		// Country and city are cut separately, so each name may use the full limit.
		string strTruncatedCountry	= Global.Helper.Truncate(strCountry, MaxStringLength);
		string strTruncatedCity		= Global.Helper.Truncate(strCity, MaxStringLength);

		return new Location(strTruncatedCountry, strTruncatedCity);
	}

	public override string ToString()
	{
		return string.Format("Country: {0}, City: {1}", m_strCountry, m_strCity);
	}
}
