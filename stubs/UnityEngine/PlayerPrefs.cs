// Stand-in for the Unity engine: PlayerPrefs, kept in a file under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
  public static class PlayerPrefs
  {
    private static Dictionary<string, object> _values;
    private static string _loadedFrom;

    private static string FilePath
    {
      get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
    }

    private static Dictionary<string, object> Values
    {
      get
      {
        if (_values == null || _loadedFrom != FilePath)
        {
          _loadedFrom = FilePath;
          _values = File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
            : new Dictionary<string, object>();
        }
        return _values;
      }
    }

    private static void Set(string key, object value)
    {
      Values[key] = value;
      // Each set writes the file at once, where Unity holds changes in memory until Save or quit.
      Save();
    }

    public static void SetInt(string key, int value)
    {
      Set(key, value);
    }

    public static void SetString(string key, string value)
    {
      Set(key, value);
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
      object v;
      return Values.TryGetValue(key, out v) && (v is long || v is int) ? System.Convert.ToInt32(v) : defaultValue;
    }

    public static string GetString(string key, string defaultValue = "")
    {
      object v;
      return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
    }

    public static void DeleteKey(string key)
    {
      if (Values.Remove(key)) Save();
    }

    public static void Save()
    {
      Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
      File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
    }
  }
}
