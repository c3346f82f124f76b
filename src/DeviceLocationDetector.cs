/*
 * Finds the device's place name in two stages, run as Unity coroutines on a MonoBehaviour that the
 * caller supplies. The first stage reads latitude and longitude from Unity's location service. The
 * second sends them to a reverse-geocoding URL and parses the XML reply. Subclasses build the URL
 * and read the XML, and must report the result through EndSearchWithSuccess or EndSearchWithError.
 * Events mark the start of detection, the coordinates found, the final location and any error.
 */
using System;
using System.Collections;
using System.Xml;

using UnityEngine;

public abstract class DeviceLocationDetector
{
	/// <summary>
	/// The longest wait for the service to leave Initializing is 100 polls × 0.2 s = 20 seconds.
	/// </summary>
	private const float CoordinateDetectionSingleWaitDurationInSeconds = 0.2f; // GPS Needs MORE than this on iOS, so changed from 0.1f!
	private const int CoordinateDetectionMaxWaitCount = 100;

	private static readonly ILogger Logger = Loggers.Null;

	private readonly MonoBehaviour m_coroutineRunner;

	/// <summary>
	/// Blocks a second detection while one is running. It is set in the coroutine and cleared after
	/// both stages finish or one of them fails.
	/// </summary>
	private bool m_detectionInProgress;

	private WorldCoordinates m_lastFoundWorldCoordinates;

	public event Action LocationDetectionStarted;
	public event Action<WorldCoordinates> LocationCoordinatesDetected;
	public event Action<Location> LocationDetected;
	public event Action<string> ErrorOccured;

	protected DeviceLocationDetector( MonoBehaviour coroutineRunner )
	{
		m_coroutineRunner = coroutineRunner;
	}

	protected abstract string BuildReverseGeocodingUrl( FixedPoint fLatitude, FixedPoint fLongitude );

	protected abstract void ExtractLocationFromXml( XmlDocument xmlDocument );

	public void StartLocationDetection()
	{
		if ( m_detectionInProgress ) {
			return;
		}
		
		// StartCoroutine runs the coroutine up to its first yield before returning, so the
		// in-progress flag is already set when this call returns.
		m_coroutineRunner.StartCoroutine( DetectLocationCoroutine() ); //  important
	}    //  End of StartLocationDetection(...)

	private IEnumerator DetectLocationCoroutine()
	{
		m_detectionInProgress = true;
		
		EventHandlerExtensions.SafeRaise( LocationDetectionStarted );
		
		yield return new WaitForSeconds( 3f );
		
		yield return m_coroutineRunner.StartCoroutine( GetDeviceWorldCoordinatesCoroutine( Input.location ) );

		// The coordinates stay null after any failure in the first stage. That error has already
		// been reported, so reverse geocoding is skipped.
		if ( m_lastFoundWorldCoordinates != null )
			yield return m_coroutineRunner.StartCoroutine( FindLocationAtCoordinatesCoroutine( m_lastFoundWorldCoordinates ) );

		m_detectionInProgress = false;
	}    //  End of DetectLocationCoroutine(...)

	private IEnumerator GetDeviceWorldCoordinatesCoroutine( LocationService locationService )
	{
		m_lastFoundWorldCoordinates = null;
		
		if ( !locationService.isEnabledByUser ) {
			EndSearchWithError( "Location service disabled by user." );
			yield break;
		}

		locationService.Start();

		int remainingWaiting = CoordinateDetectionMaxWaitCount;
		while ( ( locationService.status == LocationServiceStatus.Initializing ) && ( remainingWaiting > 0 ) ) {
			yield return new WaitForSeconds( CoordinateDetectionSingleWaitDurationInSeconds );
			--remainingWaiting;
		}

		// The counter reaches zero only if the service was still initializing at every poll. That
		// case is reported as a timeout rather than checked further.
		if ( remainingWaiting == 0 ) {
			EndSearchWithError( "Location service timed out." );
			yield break;
		}

		if ( ( locationService.status == LocationServiceStatus.Failed ) || ( locationService.status == LocationServiceStatus.Stopped ) ) {
			EndSearchWithError( "Unable to determine device world coordinates." );
			yield break;
		}

		locationService.Stop();

		LocationInfo locationInfo = locationService.lastData;

		// The stored coordinates are what the second stage reads.
		m_lastFoundWorldCoordinates = new WorldCoordinates( (FixedPoint) locationInfo.latitude, (FixedPoint) locationInfo.longitude );

		EventHandlerExtensions.SafeRaise( LocationCoordinatesDetected, m_lastFoundWorldCoordinates );
	}    //  End of GetDeviceWorldCoordinatesCoroutine(...)

	private IEnumerator FindLocationAtCoordinatesCoroutine( WorldCoordinates worldCoordinates )
	{
		string strUrl = BuildReverseGeocodingUrl( worldCoordinates.Latitude, worldCoordinates.Longitude );

		WWW www = new WWW( strUrl );
		yield return www;
		
		if ( www.error != null ) {
			EndSearchWithError( "Could not retrieve XML from the URL.", www.error );
			yield break;
		}

		// If parsing fails, CreateXmlDocument returns a document with no root element, and the
		// check below turns that into an error event.
		XmlDocument xmlDocument = CreateXmlDocument( www.text );

		if ( xmlDocument.DocumentElement == null ) {
			EndSearchWithError( "Could not load or parse XML." );
			yield break;
		}

		ExtractLocationFromXml( xmlDocument );
	}    //  End of FindLocationAtCoordinatesCoroutine(...)

	/// <summary>
	/// Subclasses call this from ExtractLocationFromXml when they find a location.
	/// </summary>
	protected void EndSearchWithSuccess( Location location )
	{
		EventHandlerExtensions.SafeRaise( LocationDetected, location );
	}

	protected void EndSearchWithError( string strErrorMessage )
	{
		Logger.LogError( strErrorMessage );

		EventHandlerExtensions.SafeRaise( ErrorOccured, strErrorMessage );
	}    //  End of EndSearchWithError(...)

	protected void EndSearchWithError( string strShortErrorMessage, string strLongErrorMessage )
	{
		string strErrorMessage = string.Format( "{0}. Error details: {1}", strShortErrorMessage, strLongErrorMessage );
		EndSearchWithError( strErrorMessage );
	}    //  End of EndSearchWithError(...)

	protected void EndSearchWithError( string strShortErrorMessage, int nErrorCode, string strLongErrorMessage )
	{
		string strErrorMessage = string.Format( "{0}. Error code: {1}. Error details: {2}", strShortErrorMessage, nErrorCode, strLongErrorMessage );
		EndSearchWithError( strErrorMessage );
	}    //  End of EndSearchWithError(...)

	/// <summary>
	/// Clearing XmlResolver stops the parser from fetching external resources named in the reply.
	/// Parse exceptions are swallowed, so callers must test DocumentElement for null.
	/// </summary>
	private XmlDocument CreateXmlDocument( string strXml )
	{
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.XmlResolver = null;
		try {
			xmlDocument.LoadXml( strXml );
		}
		catch ( Exception ) {
		}

		return xmlDocument;
	}
}
