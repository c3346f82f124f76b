/*
 * Runs a coroutine on the given MonoBehaviour that starts Unity's location service and polls it
 * until it leaves the Initializing state or a 30-second budget runs out. It reports the outcome
 * through events: CoordinateDetectionStarted and each progress tick carry the remaining seconds,
 * and the run ends with either CoordinatesDetected or ErrorOccured. m_detectionInProgress is true
 * from StartSearch until either ending, and TryStartCoordinateDetection starts nothing while it
 * is.
 */
using System;
using System.Collections;
using UnityEngine;

public class DeviceWorldCoordinateDetector
{
	// ------------------------------------------------------------------------------------------------------------------------- Constants
	private static readonly FixedPoint s_rTimeoutInSeconds			= 30;
	/// <summary>
	/// Poll period; with the 30-second timeout this allows at most 150 polls and progress ticks.
	/// </summary>
	private static readonly FixedPoint s_rSingleWaitDurationInSeconds	= 0.2f;

	private const float 			   DesiredAccuracyInMeters			= 1000f;
	// -------------------------------------------------------------------------------------------------------------------------

	// --------------------------------------------------------------------------------------------------------------- Private members
	private static readonly ILogger	s_Logger = Loggers.Null;

	private readonly MonoBehaviour	m_coroutineRunner;

	bool m_detectionInProgress;
	// ---------------------------------------------------------------------------------------------------------------

	// -------------------------------------------------------------------------------------------------------------- Events
	public event Action<FixedPoint>						CoordinateDetectionStarted;
	public event Action<FixedPoint>						CoordinateDetectionProgressTick;
	public event Action<WorldCoordinates>				CoordinatesDetected;
	public event Action<EDeviceWorldCoordinateDetectionError, string>	ErrorOccured;
	// --------------------------------------------------------------------------------------------------------------

	public DeviceWorldCoordinateDetector(MonoBehaviour coroutineRunner)
	{
		m_coroutineRunner = coroutineRunner;
	}

	public void TryStartCoordinateDetection(FixedPoint fDelayBeforeStart)
	{
		if (!m_detectionInProgress) 
		{
			// The in-progress flag is only set inside the coroutine, once the start delay has
			// elapsed.
			m_coroutineRunner.StartCoroutine(DetectCoordinatesCoroutine(fDelayBeforeStart, Input.location));
		}
	}

	IEnumerator DetectCoordinatesCoroutine(FixedPoint fDelayBeforeStart, LocationService locationService)
	{
		yield return new WaitForSeconds(fDelayBeforeStart.ToFloat());

		FixedPoint fRemainingWaitTime = s_rTimeoutInSeconds;
		StartSearch(fRemainingWaitTime);

		// StartSearch has already run, so listeners see CoordinateDetectionStarted before the
		// LocationServiceDisabledByUser error.
		if (!locationService.isEnabledByUser) {
			EndSearchWithError(EDeviceWorldCoordinateDetectionError.LocationServiceDisabledByUser);
			yield break;
		}

		locationService.Start(DesiredAccuracyInMeters);

		while (locationService.status == LocationServiceStatus.Initializing && fRemainingWaitTime > 0) {
			s_Logger.Log("LocationService --> Waiting. Location service status: " + locationService.status);
			yield return new WaitForSeconds(s_rSingleWaitDurationInSeconds.ToFloat());
			// Clamping at 0 keeps the exact equality test below reachable even if the step does
			// not divide the timeout evenly in FixedPoint.
			fRemainingWaitTime = MathFixed.Max(0, fRemainingWaitTime - s_rSingleWaitDurationInSeconds);

			CoordinateDetectionProgressTick.SafeRaise(fRemainingWaitTime);
		}
		
		s_Logger.Log("LocationService --> Stopped waiting. Location service status: " + locationService.status);

		// This is tested before the status, so a service that finishes on the very poll that uses
		// up the budget is still reported as timed out.
		if (fRemainingWaitTime == 0) {
			EndSearchWithError(EDeviceWorldCoordinateDetectionError.DetectionTimedOut);
			yield break;
		}

		// Once past the loop with time left, the status is no longer Initializing. Anything other
		// than Failed or Stopped is therefore Running and falls through to success.
		if (locationService.status == LocationServiceStatus.Failed || locationService.status == LocationServiceStatus.Stopped) {
			EndSearchWithError(EDeviceWorldCoordinateDetectionError.LocationServiceStoppedOrFailed);
			yield break;
		}

		locationService.Stop();
		EndSearchWithSuccess(locationService.lastData);
	}

	void StartSearch(FixedPoint fRemainingWaitTime)
	{
		m_detectionInProgress = true;
		CoordinateDetectionStarted.SafeRaise(fRemainingWaitTime);
	}

	void EndSearchWithError(EDeviceWorldCoordinateDetectionError eError)
	{
		string strErrorMessage = GetErrorMessage(eError);
		m_detectionInProgress = false;
		s_Logger.LogError(strErrorMessage);
		ErrorOccured.SafeRaise(eError, strErrorMessage);
	}

	string GetErrorMessage(EDeviceWorldCoordinateDetectionError eError)
	{
		switch (eError)
		{
			case EDeviceWorldCoordinateDetectionError.LocationServiceDisabledByUser:
				return "Device world coordinate detection service disabled by user.";
			
			case EDeviceWorldCoordinateDetectionError.DetectionTimedOut:
				return "Device world coordinate detection timed out.";
			
			case EDeviceWorldCoordinateDetectionError.LocationServiceStoppedOrFailed:
				return "Unable to determine device world coordinates.";

			default:
				return "Unknown error";
		}
	}

	void EndSearchWithSuccess(LocationInfo locationInfo)
	{
		m_detectionInProgress = false;
		// The latitude and longitude in degrees from the last reading go into the
		// WorldCoordinates.
		var coordinates = new WorldCoordinates(locationInfo.latitude, locationInfo.longitude);
		s_Logger.Log("Location coordinates detected: " + coordinates);
		CoordinatesDetected.SafeRaise(coordinates);
	}
}
