// Stand-in for the Unity engine: Application, Debug and the log callbacks.
using System;

namespace UnityEngine
{
  public enum LogType { Error, Assert, Warning, Log, Exception }

  public enum SystemLanguage { English, Russian }

  public static class Application
  {
    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    internal static event LogCallback logMessageReceived;

    /// <summary>The save folder (the host sets it).</summary>
    public static string persistentDataPath { get; set; } = System.IO.Path.GetTempPath();

    public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

    public static bool isPlaying
    {
      get { return true; }
    }

    public static bool isEditor
    {
      get { return false; }
    }

    public static int targetFrameRate { get; set; }

    public static string loadedLevelName { get; internal set; }

    public static int loadedLevel { get; internal set; }

    public static void RegisterLogCallback(LogCallback handler)
    {
      logMessageReceived = handler;
    }

    internal static void Log(string condition, string stackTrace, LogType type)
    {
      var handler = logMessageReceived;
      if (handler != null) handler(condition, stackTrace, type);
    }

    public static void LoadLevel(string name)
    {
      Engine.LoadLevelAtEndOfFrame(name);
    }

    public static AsyncOperation LoadLevelAsync(string name)
    {
      var op = new AsyncOperation(name);
      Engine.pendingLoad = op;
      return op;
    }

    /// <summary>
    /// Only logs the address, where Unity opens it with the device's browser or handler.
    /// </summary>
    public static void OpenURL(string url)
    {
      Debug.Log("Application.OpenURL " + url);
    }

    /// <summary>
    /// Logs and raises Engine.QuitRequested if it is set, but does not end the process itself,
    /// where Unity closes the player.
    /// </summary>
    public static void Quit()
    {
      Debug.Log("Application.Quit");
      if (Engine.QuitRequested != null) Engine.QuitRequested();
    }
  }

  public static class Debug
  {
    public static void Log(object message)
    {
      Write(message, LogType.Log, null);
    }

    public static void LogWarning(object message)
    {
      Write(message, LogType.Warning, null);
    }

    public static void LogError(object message)
    {
      Write(message, LogType.Error, Environment.StackTrace);
    }

    /// <summary>
    /// The context is dropped; in Unity it marks the object that the message belongs to in the
    /// editor.
    /// </summary>
    public static void LogError(object message, Object context)
    {
      LogError(message);
    }

    public static void LogException(Exception exception)
    {
      Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace);
    }

    private static void Write(object message, LogType type, string stackTrace)
    {
      var text = message == null ? "Null" : message.ToString();
      var prefix = type == LogType.Log ? "" : type + ": ";
      Engine.Output(prefix + text + (type == LogType.Exception ? "\n" + stackTrace : ""));
      Application.Log(text, stackTrace ?? string.Empty, type);
    }
  }
}
