// Stand-in for the Unity engine: LocationService, LocationInfo and LocationServiceStatus. There is no location here: the user has not enabled the service, starting it fails and no position is reported.
namespace UnityEngine
{
	public class LocationService
	{
		private LocationServiceStatus m_eStatus = LocationServiceStatus.Stopped;

		public bool isEnabledByUser
		{
			get { return false; }
		}

		public LocationServiceStatus status
		{
			get { return m_eStatus; }
		}

		// No position: latitude and longitude 0.
		public LocationInfo lastData
		{
			get { return new LocationInfo(); }
		}

		public void Start()
		{
			m_eStatus = LocationServiceStatus.Failed;
		}

		public void Start(float desiredAccuracyInMeters)
		{
			Start();
		}

		public void Stop()
		{
			m_eStatus = LocationServiceStatus.Stopped;
		}
	}

	public struct LocationInfo
	{
		public float latitude
		{
			get { return 0f; }
		}

		public float longitude
		{
			get { return 0f; }
		}
	}

	public enum LocationServiceStatus
	{
		Stopped = 0,
		Initializing = 1,
		Failed = 3,
	}
}
