/*
 * Base class for turning WorldCoordinates into a Location through an HTTP request whose XML answer
 * a subclass reads. StartLocationResolution runs a coroutine that fetches the subclass's URL with
 * WWW and polls every 0.2 seconds for up to 5 seconds, raising progress ticks with the remaining
 * time. It reports timeouts, request errors and unparseable XML itself; otherwise
 * ExtractLocationFromXml must end the run by calling EndSearchWithSuccess or an EndSearchWithError
 * overload. No in-progress flag is kept, so each call starts its own request.
 */
using System;
using System.Collections;
using System.Xml;
using UnityEngine;

public abstract class ReverseGeocoder
{
	// ------------------------------------------------------------------------------------------------------------------------- Constants
	private static readonly FixedPoint s_rTimeoutInSeconds			 = 5;
	private static readonly FixedPoint s_rSingleWaitDurationInSeconds = 0.2f;
	// -------------------------------------------------------------------------------------------------------------------------
	
	// --------------------------------------------------------------------------------------------------------- Private members
	private static readonly ILogger s_Logger = Loggers.Null;
	
	private readonly MonoBehaviour	m_coroutineRunner;
	// ---------------------------------------------------------------------------------------------------------

	// -------------------------------------------------------------------------------------------------------------- Events
	public event Action<FixedPoint> LocationResolutionStarted;
	public event Action<FixedPoint> LocationResolutionProgressTick;
	public event Action<Location>	LocationResolved;
	public event Action<string>		ErrorOccured;
	// --------------------------------------------------------------------------------------------------------------
	
	protected abstract string BuildReverseGeocodingUrl(WorldCoordinates worldCoordinates);
	/// <summary>
	/// Called only with a document that has a root element.
	/// </summary>
	protected abstract void   ExtractLocationFromXml(XmlDocument xmlDocument);

	protected ReverseGeocoder(MonoBehaviour coroutineRunner)
	{
		m_coroutineRunner = coroutineRunner;
	}

	public void StartLocationResolution(WorldCoordinates coordinates)
	{
		m_coroutineRunner.StartCoroutine(FindLocationAtCoordinatesCoroutine(coordinates));
	}

	IEnumerator FindLocationAtCoordinatesCoroutine(WorldCoordinates worldCoordinates)
	{
		string strUrl	= BuildReverseGeocodingUrl(worldCoordinates);
		var wwwRequestGeonames	= new WWW(strUrl);
		
		FixedPoint fRemainingWaitTime = s_rTimeoutInSeconds;
		StartSearch(fRemainingWaitTime);
		
		while (!wwwRequestGeonames.isDone && fRemainingWaitTime > 0) {
			yield return new WaitForSeconds(s_rSingleWaitDurationInSeconds.ToFloat());
			// Clamped at 0 so the equality test below holds once the time is used up.
			fRemainingWaitTime = MathFixed.Max(0, fRemainingWaitTime - s_rSingleWaitDurationInSeconds);
			LocationResolutionProgressTick.SafeRaise(fRemainingWaitTime);
		}

		// This is checked first, so a request that completes on the last poll is still reported as
		// timed out.
		if (fRemainingWaitTime == 0) {
			EndSearchWithError("WWW request timed out.");
			yield break;
		}

		if (wwwRequestGeonames.error != null) {
			EndSearchWithError("Could not retrieve XML from the URL.", wwwRequestGeonames.error);
			yield break;
		}
		
		var xmlDocument = CreateXmlDocument(wwwRequestGeonames.text);

		if (xmlDocument.DocumentElement == null) {
			EndSearchWithError("Could not load or parse XML.");
			yield break;
		}

		ExtractLocationFromXml(xmlDocument);
	}
	
	void StartSearch(FixedPoint fRemainingWaitTime)
	{
		LocationResolutionStarted.SafeRaise(fRemainingWaitTime);
	}
	
	protected void EndSearchWithSuccess(Location location)
	{
		LocationResolved.SafeRaise(location);
	}
	
	protected void EndSearchWithError(string strErrorMessage)
	{
		s_Logger.LogError(strErrorMessage);
		ErrorOccured.SafeRaise(strErrorMessage);
	}
	
	protected void EndSearchWithError(string strShortErrorMessage, string strLongErrorMessage)
	{
		string strErrorMessage = string.Format("{0}. Error details: {1}", strShortErrorMessage, strLongErrorMessage);
		EndSearchWithError(strErrorMessage);
	}
	
	/// <summary>
	/// Builds one line holding the short text, the code and the details, then goes through the
	/// single-string overload so that logging and ErrorOccured happen in one place.
	/// </summary>
	protected void EndSearchWithError(string strShortErrorMessage, int nErrorCode, string strLongErrorMessage)
	{
		string strErrorMessage = string.Format("{0}. Error code: {1}. Error details: {2}",
		                                    strShortErrorMessage, nErrorCode, strLongErrorMessage);
		EndSearchWithError(strErrorMessage);
	}

	XmlDocument CreateXmlDocument(string strXml)
	{
		var xmlDocument = new XmlDocument();
		// With no resolver, external DTDs and entities are not fetched while parsing.
		xmlDocument.XmlResolver = null;

		try {
			xmlDocument.LoadXml(strXml);
		}
		catch (Exception){}

		return xmlDocument;
	}
}
