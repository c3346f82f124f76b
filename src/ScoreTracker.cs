
/// <summary>
/// Base for score trackers. It keeps the shared state and builds a WorldScoringData from the two
/// serialized strings the subclass chooses. Its logger is the null logger.
/// </summary>
public abstract class ScoreTracker
{
	protected static readonly ILogger Logger = Loggers.Null;

	#region Private Fields

	protected readonly SharedState m_sharedState;
	protected readonly WorldScoringData m_worldScoringData;

	#endregion

	#region Constructing

	protected ScoreTracker(SharedState sharedState, string strSerializedCountriesWithScores, string strSerializedCountryCitiesWithScores)
	{
		m_sharedState = sharedState;
		m_worldScoringData = new WorldScoringData(strSerializedCountriesWithScores, strSerializedCountryCitiesWithScores);
	}

	#endregion
}
