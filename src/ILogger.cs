/// <summary>
/// Logs any object as a message, a warning or an error.
/// </summary>
public interface ILogger
{
    void Log(object message);
    void LogError(object message);
    void LogWarning(object message);
}
