/// <summary>
/// The three ways detecting device world coordinates can fail.
/// </summary>
public enum EDeviceWorldCoordinateDetectionError
{
    LocationServiceDisabledByUser,
    LocationServiceStoppedOrFailed,
    DetectionTimedOut,
}
