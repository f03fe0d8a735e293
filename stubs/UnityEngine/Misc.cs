// Stand-in for the Unity engine: the immediate-mode GUI and gizmos (they draw nothing), the Android
// bridge (each call is reported to the host's output and answers a default) and WWW (real HTTP).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
  public class GUIStyleState
  {
    public Color textColor;
  }

  public class GUIStyle
  {
    public int fontSize { get; set; }
    public GUIStyleState normal { get; } = new GUIStyleState();
  }

  public class GUISkin : ScriptableObject
  {
    public GUIStyle textArea = new GUIStyle();
  }

  public static class GUI
  {
    public static void Label(Rect position, string text, GUIStyle style) { }
    public static void Box(Rect position, string text, GUIStyle style) { }
    public static string TextArea(Rect position, string text, GUIStyle style) { return text; }
  }

  public static class GUILayout
  {
    public static void BeginArea(Rect screenRect) { }
    public static void EndArea() { }
    public static void Box(string text, GUIStyle style) { }
  }

  public static class Gizmos
  {
    public static void DrawLine(Vector3 from, Vector3 to) { }
  }

  public class AndroidJavaObject
  {
    protected readonly string className;

    internal AndroidJavaObject(string className)
    {
      this.className = className;
    }
  }

  public class AndroidJavaClass : AndroidJavaObject
  {
    public AndroidJavaClass(string className) : base(className)
    {
    }

    public void CallStatic(string methodName, params object[] args)
    {
      Debug.Log("[Android] " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
    }

    /// <summary>Defaults, but for UnityPlayer.currentActivity, which is there.</summary>
    public T GetStatic<T>(string fieldName)
    {
      Debug.Log("[Android] " + className + "." + fieldName);
      if (typeof(T) == typeof(AndroidJavaObject) && fieldName == "currentActivity")
        return (T)(object)new AndroidJavaObject("android.app.Activity");
      return default(T);
    }
  }

  /// <summary>A real HTTP request, done in the background; isDone once the answer is in.</summary>
  public class WWW
  {
    private static readonly HttpClient Client = new HttpClient();
    private readonly Task _task;

    public WWW(string url) : this(url, null, null)
    {
    }

    public WWW(string url, byte[] postData, Dictionary<string, string> headers)
    {
      this.url = url;
      _task = Run(postData, headers);
    }

    public string url { get; private set; }
    public string text { get; private set; }
    public byte[] bytes { get; private set; }
    public string error { get; private set; }

    public bool isDone
    {
      get { return _task.IsCompleted; }
    }

    /// <summary>A frame of the player lasts its step in real time: a coroutine waits that long for the answer.</summary>
    internal bool WaitFor(float seconds)
    {
      return _task.Wait(TimeSpan.FromSeconds(seconds));
    }

    /// <summary>An image answer becomes a texture of its size; nothing is decoded here.</summary>
    public Texture2D texture
    {
      get { return error == null ? new Texture2D(0, 0, TextureFormat.ARGB32, false) : null; }
    }

    public static WWW LoadFromCacheOrDownload(string url, int version)
    {
      return new WWW(url);
    }

    private async Task Run(byte[] postData, Dictionary<string, string> headers)
    {
      try
      {
        var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
        if (postData != null)
        {
          request.Content = new ByteArrayContent(postData);
          if (headers != null)
            foreach (var h in headers)
              if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
                request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
        }
        var response = await Client.SendAsync(request).ConfigureAwait(false);
        bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
        text = System.Text.Encoding.UTF8.GetString(bytes);
        if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
      }
      catch (Exception e)
      {
        error = e.Message;
      }
    }
  }
}
