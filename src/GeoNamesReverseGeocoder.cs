/*
 * Supplies the GeoNames part of ReverseGeocoder: it builds a findNearbyPlaceName query for the
 * coordinates and turns the XML answer into a Location or an error. A status element is checked
 * first and reported with its numeric code, short text and message. Otherwise the first geoname
 * element supplies the country and city names.
 */
using System.Globalization;
using System.Xml;
using UnityEngine;

public class GeoNamesReverseGeocoder : ReverseGeocoder
{
	// ------------------------------------------------------------------------------------------------------------------------- Constants
	const string UserName = "YOUR_GEONAMES_USERNAME";
	const string Language = "en";
	// -------------------------------------------------------------------------------------------------------------------------

	public GeoNamesReverseGeocoder(MonoBehaviour coroutineRunner) : base(coroutineRunner){
	}

	protected override string BuildReverseGeocodingUrl(WorldCoordinates worldCoordinates)
	{
		// Forcing '.' as the decimal separator keeps the lat and lng query values valid whatever
		// the device culture, which could otherwise write a comma.
		var numberFormatInfo = new NumberFormatInfo();
		numberFormatInfo.NumberDecimalSeparator	= ".";

		string strLongitude	= worldCoordinates.Longitude.ToDouble().ToString(numberFormatInfo);
		string strLatitude	= worldCoordinates.Latitude.ToDouble().ToString(numberFormatInfo);

		return string.Format("http://ws.geonames.org/findNearbyPlaceName?lat={0}&lng={1}&username={2}&lang={3}&cities=cities15000",
		                     strLatitude, strLongitude, UserName, Language);
	}

	protected override void ExtractLocationFromXml(XmlDocument xmlDocument)
	{
		// Check if this is an error message XML document.
		XmlElement statusTag = xmlDocument.DocumentElement["status"];

		if (statusTag != null)
		{
			// An unlisted code such as 99 is still reported, as ???. Error code: 99. Error
			// details: followed by the message attribute.
			string strValue 	= statusTag.Attributes["value"].InnerText;
			string strMessage	= statusTag.Attributes["message"].InnerText;
			int    nErrorCode	= int.Parse(strValue);
			string strErrorMessage	= GetShortErrorMessageByErrorCode(nErrorCode);
			EndSearchWithError(strErrorMessage, nErrorCode, strMessage);
			return;
		}

		// Try to extract country and city names.
		XmlElement geonameTag = xmlDocument.DocumentElement["geoname"];

		if (geonameTag != null)
		{
			string strCountry	= geonameTag["countryName"].InnerText;
			string strCity		= geonameTag["name"].InnerText;

			// Both names must be non-empty; CreateWithTruncation then cuts each one to the
			// Location length limit.
			if(!string.IsNullOrEmpty(strCountry) && !string.IsNullOrEmpty(strCity)){
				EndSearchWithSuccess(Location.CreateWithTruncation(strCountry, strCity));
			}
			else{
				EndSearchWithError("Country and/or city name fields are empty.");
			}

			return;
		}

		// Reached only when the root element has neither a status nor a geoname child.
		EndSearchWithError("Could not extract location from XML.",
		                   "XML had neither the \"geoname\" nor the \"status\" tags.");
	}

	/// <summary>
	/// Maps the numeric status codes 10 to 23 to short texts, and any other code to ???.
	/// </summary>
	string GetShortErrorMessageByErrorCode(int nErrorCode)
	{
		switch (nErrorCode) {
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

			default:
				return "???";
		}
	}
}
