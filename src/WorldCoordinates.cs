/// <summary>
/// Immutable pair of latitude and longitude in FixedPoint degrees, with a haversine great-circle
/// distance between two pairs on a sphere of radius 6371 km.
/// </summary>
public class WorldCoordinates
{
	// ------------------------------------------------------------------------------------------------------------------------- Constants
	private static readonly FixedPoint EarthRadiusInKilometers = 6371;
	// -------------------------------------------------------------------------------------------------------------------------

	readonly FixedPoint m_latitude;
	readonly FixedPoint m_longitude;

	public WorldCoordinates(FixedPoint latitude, FixedPoint longitude)
	{
		m_latitude  = latitude;
		m_longitude = longitude;
	}

	public FixedPoint Latitude {
		get {
			return m_latitude;
		}
	}

	public FixedPoint Longitude {
		get {
			return m_longitude;
		}
	}

	public static FixedPoint DistanceInMeters(WorldCoordinates coordinates1, WorldCoordinates coordinates2)
	{
		// See: http://en.wikipedia.org/wiki/Haversine_formula
		FixedPoint dLat1InRad = MathFixed.Deg2Rad * coordinates1.Latitude;
		FixedPoint dLat2InRad = MathFixed.Deg2Rad * coordinates2.Latitude;
		FixedPoint dLong1InRad = MathFixed.Deg2Rad * coordinates1.Longitude;
		FixedPoint dLong2InRad = MathFixed.Deg2Rad * coordinates2.Longitude;

		FixedPoint dLongitude = dLong2InRad - dLong1InRad;
		FixedPoint dLatitude = dLat2InRad - dLat1InRad;

		// a = sin²(Δlat/2) + cos lat1 · cos lat2 · sin²(Δlong/2), the squared half-chord, which
		// lies between 0 and 1.
		FixedPoint haversine = MathFixed.Sin(dLatitude / 2) * MathFixed.Sin(dLatitude / 2) +
			MathFixed.Cos(dLat1InRad) * MathFixed.Cos(dLat2InRad) * MathFixed.Sin(dLongitude / 2) * MathFixed.Sin(dLongitude / 2);

		// Example: 1° of longitude at latitude 60° gives a ≈ 0.25 · 0.0087266² ≈ 1.9e-5, a central
		// angle of about 0.0087 rad and a distance of about 55.6 km.
		FixedPoint centralAngle = 2 * MathFixed.Atan2(MathFixed.Sqrt(haversine), MathFixed.Sqrt(1 - haversine));
		// The central angle in radians times the radius gives kilometres.
		FixedPoint distanceInKilometers = EarthRadiusInKilometers * centralAngle;

		// The value returned is in metres; one degree of latitude gives about 111200. FixedPoint
		// holds at most about 524288, so any distance beyond about 524 km gives that largest value.
		return MathFixed.Min(distanceInKilometers, FixedPoint.MaxValue / 1000) * 1000;
	}

	public override string ToString ()
	{
		return string.Format("Latitude: {0}, Longitude: {1}", m_latitude, m_longitude);
	}
}
