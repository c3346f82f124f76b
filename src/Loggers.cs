/// <summary>
/// Supplies three shared ILogger instances: Null drops every message, Debug passes each level to
/// the matching UnityEngine.Debug call, and Global routes all levels into the single
/// global::Global.Log string call, tagging errors and warnings with a text prefix.
/// </summary>
public static class Loggers {
  public static readonly ILogger Null = new NullLogger();
  public static readonly ILogger Debug = new DebugLogger();
  public static readonly ILogger Global = new GlobalLogger();
  private class NullLogger : ILogger {
    public void Log(object message) {
    }
    public void LogError(object message) {
    }
    public void LogWarning(object message) {
    }
  }
  private class DebugLogger : ILogger {
    public void Log(object message) {
      UnityEngine.Debug.Log(message);
    }
    public void LogError(object message) {
      UnityEngine.Debug.LogError(message);
    }
    public void LogWarning(object message) {
      UnityEngine.Debug.LogWarning(message);
    }
  }
  private class GlobalLogger : ILogger {
    public void Log(object message) {
      // Resolves to the private string overload because ToString already yields a string, so it
      // does not recurse; a null message throws on ToString here.
      Log(message.ToString());
    }
    public void LogError(object message) {
      Log("ERROR: " + message);
    }
    public void LogWarning(object message) {
      Log("WARNING: " + message);
    }
    private void Log(string strMessage) {
      global::Global.Log(strMessage);
    }
  }
}
