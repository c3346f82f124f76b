/// <summary>
/// The two ways a refresh of the device location can fail.
/// </summary>
public enum EDeviceLocationRefreshError
{
    FailedToDetermineDeviceCoordinates,
    FailedToResolveDeviceLocation,
}
