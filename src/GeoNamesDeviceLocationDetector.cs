/*
 * Reverse-geocodes coordinates with the GeoNames findNearbyPlaceName service. It asks for the
 * nearest city from the cities15000 set with local-language names. A reply with a geoname element
 * ends the search with its country and place name. A reply with a status element ends it with an
 * error, and anything else is also reported as an error.
 */
using System.Globalization;
using System.Xml;

using UnityEngine;

public class GeoNamesDeviceLocationDetector : DeviceLocationDetector
{
	private const string UserName = "demo";

	public GeoNamesDeviceLocationDetector( MonoBehaviour coroutineRunner )
		: base( coroutineRunner )
	{
	}

	protected override string BuildReverseGeocodingUrl( FixedPoint fLatitude, FixedPoint fLongitude )
	{
		// A fixed '.' separator keeps coordinates such as 48.85 from being written as 48,85 under
		// cultures that use a comma.
		NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
		numberFormatInfo.NumberDecimalSeparator = ".";

		string strUrl = string.Format( "http://api.geonames.org/findNearbyPlaceName?lat={0}&lng={1}&username={2}&lang=local&cities=cities15000", fLatitude.ToDouble().ToString( numberFormatInfo ), fLongitude.ToDouble().ToString( numberFormatInfo ), UserName );

		return strUrl;
	}    //  End of BuildReverseGeocodingUrl(...)

	protected override void ExtractLocationFromXml( XmlDocument xmlDocument )
	{
		XmlElement rootNode = xmlDocument.DocumentElement;
		// The success path expects both countryName and name children under geoname.
		if ( rootNode[ "geoname" ] != null ) {
			XmlElement geoNameElement = (XmlElement) rootNode[ "geoname" ];
			string strCountryName = geoNameElement[ "countryName" ].InnerText;
			string strName = geoNameElement[ "name" ].InnerText;
			EndSearchWithSuccess( new Location( strCountryName, strName ) );
			return;
		}
		// A status element carries a numeric code in its value attribute and text in its message
		// attribute. Both are included in the error.
		XmlElement statusElement = rootNode[ "status" ];
		if ( statusElement != null ) {
			string strErrorCode = statusElement.Attributes[ "value" ].InnerText;
			string strErrorMessage = statusElement.Attributes[ "message" ].InnerText;
			int nErrorCode = int.Parse( strErrorCode );
			string strShortErrorMessage = GetShortErrorMessageByErrorCode( nErrorCode );
			EndSearchWithError( strShortErrorMessage, nErrorCode, strErrorMessage );
			return;
		}
		EndSearchWithError( "Could not extract location from XML.", "XML had neither the \"geoname\" nor the \"status\" tags." );
	}    //  End of ExtractLocationFromXml(...)

	/// <summary>
	/// Codes 10 through 23 each map to a short label. Any other code yields "???".
	/// </summary>
	private string GetShortErrorMessageByErrorCode( int nErrorCode )
	{
		switch ( nErrorCode ) {
		case 10:
			return "Authorization exception.";
		case 11:
			return "Record does not exist.";
		case 12:
			return "Other error.";
		case 13:
			return "Database timeout.";
		case 14:
			return "Invalid parameter.";
		case 15:
			return "No result found.";
		case 16:
			return "Duplicate exception.";
		case 17:
			return "Postal code not found.";
		case 18:
			return "Daily limit of credits exceeded.";
		case 19:
			return "Hourly limit of credits exceeded.";
		case 20:
			return "Weekly limit of credits exceeded.";
		case 21:
			return "Invalid input.";
		case 22:
			return "Server overloaded exception.";
		case 23:
			return "Service not implemented.";
		}
		return "???";
	}    //  End of GetShortErrorMessageByErrorCode(...)
}
