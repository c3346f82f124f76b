/*
 * Turns a device position into a named country and city in two stages. Events from the coordinate
 * detector start a reverse geocoding request, whose result is stored in the shared state and
 * announced through LocationRefreshEnded. Progress events from both stages are passed on unchanged
 * to listeners. A new lookup runs only when no country is stored or the device moved more than
 * 5000 metres from the stored coordinates; otherwise the stored location is reported as unchanged.
 * Outside the editor, errors fall back to the stored location when one is known and reach
 * ErrorOccured only when none is.
 */
using UnityEngine;

public class DeviceLocationRefresher
{
	// Events
	/////////////////
	public event System.Action<FixedPoint> 		CoordinateDetectionStarted;
	public event System.Action<FixedPoint>		CoordinateDetectionProgressTick;
	public event System.Action<FixedPoint>		LocationResolutionStarted;
	public event System.Action<FixedPoint>		LocationResolutionProgressTick;
	/// <summary>
	/// The state tells listeners whether a fresh location was resolved or the stored one was kept.
	/// </summary>
	public event System.Action<Location, ERefreshedLocationState>	LocationRefreshEnded;
	public event System.Action<EDeviceLocationRefreshError, string> ErrorOccured;


	// Fields
	/////////////////
	private static readonly ILogger Logger = Loggers.Null;
	
	private readonly Game m_game;
	private readonly SharedState m_sharedState;
	private readonly DeviceWorldCoordinateDetector m_coordinateDetector;
	private readonly ReverseGeocoder m_reverseGeocoder;
	/// <summary>
	/// Coordinates from the current refresh are held until the geocoder answers, so they can be
	/// stored together with the resolved location. They are cleared when a new detection starts.
	/// </summary>
	private WorldCoordinates m_lastFoundWorldCoordinates;
	
	
	// Interface methods
	/////////////////
	public DeviceLocationRefresher(Game game)
	{
		m_game = game;
		m_sharedState = game.SharedState;
		
		m_coordinateDetector = new DeviceWorldCoordinateDetector (game.SharedState);
		m_coordinateDetector.CoordinateDetectionStarted += OnCoordinateDetectionStarted;
		m_coordinateDetector.CoordinateDetectionProgressTick += OnCoordinateDetectionProgressTick;
		m_coordinateDetector.CoordinatesDetected += OnCoordinatesDetected;
		m_coordinateDetector.ErrorOccured += OnCoordinateDetectorErrorOccured;
		
		m_reverseGeocoder = new GeoNamesReverseGeocoder(game.SharedState);
		m_reverseGeocoder.LocationResolutionStarted += OnLocationResolutionStarted;
		m_reverseGeocoder.LocationResolutionProgressTick += OnLocationResolutionProgressTick;
		m_reverseGeocoder.LocationResolved += OnLocationResolved;
		m_reverseGeocoder.ErrorOccured += OnReverseGeocoderErrorOccured;
	}

	/// <summary>
	/// Starts the whole chain; every result arrives later through the events above.
	/// </summary>
	public void TryStartLocationRefresh(FixedPoint fDelayBeforeStart)
	{
		m_coordinateDetector.TryStartCoordinateDetection(fDelayBeforeStart);
	}


	// Debugging / imitation methods
	/////////////////
	private static readonly Location[] DebugLocations = new []
							{
		Location.CreateWithTruncation("Japan", "Tokyo"),
		Location.CreateWithTruncation("Germany", "Munich"),
		Location.CreateWithTruncation("USA", "New York"),
		Location.CreateWithTruncation("United Kingdom", "London"),
		Location.CreateWithTruncation("Czech", "Prague"),
		Location.CreateWithTruncation("Austria", "Vienna"),
		Location.CreateWithTruncation("Lithuania", "Vilnius"),
		Location.CreateWithTruncation("Lithuania", "Kaunas"),
		Location.CreateWithTruncation("Poland", "Warsaw"),
		Location.CreateWithTruncation("Poland", "Cracow"),
		Location.CreateWithTruncation("Russia", "Moscow"),
		Location.CreateWithTruncation("Russia", "Saint Petersburg"),
		Location.CreateWithTruncation("France", "Paris"),
		Location.CreateWithTruncation("France", "Avignon"),
		Location.CreateWithTruncation("China", "Shanghai"),
		Location.CreateWithTruncation("China", "Beijing"),
		Location.CreateWithTruncation("Italy", "Rome"),
		Location.CreateWithTruncation("Italy", "Lucca"),
		Location.CreateWithTruncation("Italy", "Florence"),
		Location.CreateWithTruncation("Italy", "Verona")
							};

	/// <summary>
	/// Stands in for a real lookup by picking a fixed city per device and setting zero coordinates
	/// before taking the normal success path.
	/// </summary>
	private void ImitateLocationDetected()
	{
		int nLocationIndex = GetDebugLocationIndex();
		Location debugLocation = DebugLocations[nLocationIndex];

		m_lastFoundWorldCoordinates = new WorldCoordinates((FixedPoint)0, (FixedPoint)0);
		OnLocationResolved(debugLocation);
	}

	private int GetDebugLocationIndex()
	{
		string strDeviceID = m_game.GetDeviceUniqueID();
		// The first character's code selects an entry. An ID starting with 'A' (65) gives 65 % 20
		// = 5, which is Austria/Vienna. An empty ID uses the first entry.
		int nLocationIndex = strDeviceID.Length > 0 ? strDeviceID[0] % DebugLocations.Length : 0;
		return nLocationIndex;
	}


	// DeviceWorldCoordinateDetector event handlers
	/////////////////
	private void OnCoordinateDetectionStarted(FixedPoint fRemainingWaitTime)
	{
		m_lastFoundWorldCoordinates = null;
		CoordinateDetectionStarted.SafeRaise(fRemainingWaitTime);
	}

	private void OnCoordinateDetectionProgressTick(FixedPoint fRemainingWaitTime)
	{
		CoordinateDetectionProgressTick.SafeRaise(fRemainingWaitTime);
	}

	private void OnCoordinatesDetected(WorldCoordinates worldCoordinates)
	{
		m_lastFoundWorldCoordinates = worldCoordinates;
		
		// Geocoding is skipped only when a country is already stored and the device stayed within
		// 5000 metres of the stored coordinates.
		if (!IsPreviousLocationKnown() || IsCoordinateChangeSignificant(worldCoordinates))
		{
			m_reverseGeocoder.StartLocationResolution(worldCoordinates);
		}
		else
		{
			// Listeners still get a completion event carrying the stored location, so the refresh
			// always ends with an outcome.
			LocationRefreshEnded.SafeRaise(m_sharedState.LastKnownDeviceLocation, ERefreshedLocationState.SameAsBeforeRefresh);
		}
	}
	
	private bool IsPreviousLocationKnown()
	{
		Logger.Log("IsPreviousLocationKnown() (value: " + m_sharedState.LastKnownDeviceLocationCountry + "): " + 
		           !string.IsNullOrEmpty(m_sharedState.LastKnownDeviceLocationCountry));
		// A stored country name, not stored coordinates, is what counts as a known location.
		return !string.IsNullOrEmpty(m_sharedState.LastKnownDeviceLocationCountry);
	}
	
	private bool IsCoordinateChangeSignificant(WorldCoordinates newCoordinates)
	{
		// Moves of 5000 metres or less count as the same place: 4800 m keeps the stored location,
		// while 5200 m triggers geocoding.
		FixedPoint fCountryChangeTriggerDistance = (FixedPoint)5000;
		WorldCoordinates oldCoordinates = m_sharedState.LastKnownDeviceCoordinates;
		FixedPoint fDistance = WorldCoordinates.DistanceInMeters(oldCoordinates, newCoordinates);
		bool bChangeSignificant = fDistance > fCountryChangeTriggerDistance;
		
		Logger.Log("IsCoordChangeLarge => old: " + oldCoordinates + ", new: " + newCoordinates);
		Logger.Log("IsCoordChangeLarge => fDistance: " + fDistance + ", bChangeSignificant: " + bChangeSignificant);
		
		return bChangeSignificant;
	}
	
	private void OnCoordinateDetectorErrorOccured(EDeviceWorldCoordinateDetectionError eCoordinateDetectionError, 
	                                              string strError)
	{
		HandleError(EDeviceLocationRefreshError.FailedToDetermineDeviceCoordinates, strError);
	}
	
	private void OnReverseGeocoderErrorOccured(string strError)
	{
		HandleError(EDeviceLocationRefreshError.FailedToResolveDeviceLocation, strError);
	}
	
	private void HandleError(EDeviceLocationRefreshError eLocationRefreshError, string strError)
	{
		Logger.LogError("OnErrorOccured() ==> " + strError);
		
		// In the editor, every failure is replaced by a fixed location with zero coordinates, so
		// the rest of the flow runs without device services.
		if (Platform.IsUnityEditor)
		{
			m_lastFoundWorldCoordinates = new WorldCoordinates((FixedPoint)0, (FixedPoint)0);
			OnLocationResolved(Location.CreateWithTruncation("Lithuania", "Vilnius"));
			return;
		}
		
		if (IsPreviousLocationKnown())
		{
			LocationRefreshEnded.SafeRaise(m_sharedState.LastKnownDeviceLocation, ERefreshedLocationState.SameAsBeforeRefresh);
		}
		else
		{
			ErrorOccured.SafeRaise(eLocationRefreshError, strError);
		}
	}
	
	
	// ReverseGeocoder event handlers
	/////////////////
	private void OnLocationResolutionStarted(FixedPoint fRemainingWaitTime)
	{
		LocationResolutionStarted.SafeRaise(fRemainingWaitTime);
	}
	
	private void OnLocationResolutionProgressTick(FixedPoint fRemainingWaitTime)
	{
		LocationResolutionProgressTick.SafeRaise(fRemainingWaitTime);
	}

	private void OnLocationResolved(Location location)
	{
		// Coordinates and location are stored as a pair. These coordinates are the ones later
		// compared in IsCoordinateChangeSignificant.
		m_sharedState.LastKnownDeviceCoordinates = m_lastFoundWorldCoordinates;
		m_sharedState.LastKnownDeviceLocation = location;
		
		LocationRefreshEnded.SafeRaise(location, ERefreshedLocationState.DifferentThanBeforeRefresh);
	}
}
