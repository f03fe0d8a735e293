// Stand-in for NGUI: Localization from the "Localization" CSV text asset, and UILocalize, which shows a key's text.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
  private static Dictionary<string, string[]> _dictionary;
  private static string[] _languages;
  private static int _index;

  /// <summary>Each key with its texts, one a language, in the asset's column order.</summary>
  public static Dictionary<string, string[]> dictionary
  {
    get
    {
      if (_dictionary == null) Load();
      return _dictionary;
    }
  }

  /// <summary>Setting a language the asset has no column for keeps the current one.</summary>
  public static string language
  {
    get
    {
      if (_dictionary == null) Load();
      return _languages[_index];
    }
    set
    {
      if (_dictionary == null) Load();
      var i = System.Array.IndexOf(_languages, value);
      if (i < 0 || i == _index) return;
      _index = i;
      foreach (var l in Object.FindObjectsOfType<UILocalize>()) l.OnLocalize();
    }
  }

  public static bool Exists(string key)
  {
    return dictionary.ContainsKey(key);
  }

  /// <summary>The key's text in the current language, or the key itself where there is none.</summary>
  public static string Get(string key)
  {
    string[] texts;
    if (key != null && dictionary.TryGetValue(key, out texts) && _index < texts.Length && texts[_index] != "")
      return texts[_index];
    return key;
  }

  private static void Load()
  {
    _dictionary = new Dictionary<string, string[]>();
    _languages = new[] { "English" };
    var asset = Resources.Load<TextAsset>("Localization");
    if (asset == null) return;
    var rows = asset.text.Replace("\r", "").Split('\n');
    var header = Split(rows[0]);
    _languages = header.GetRange(1, header.Count - 1).ToArray();
    for (var i = 1; i < rows.Length; i++)
    {
      var fields = Split(rows[i]);
      if (fields[0] != "") _dictionary[fields[0]] = fields.GetRange(1, fields.Count - 1).ToArray();
    }
  }

  /// <summary>One CSV row: fields split at commas, a quoted field may hold commas and doubled quotes.</summary>
  private static List<string> Split(string row)
  {
    var fields = new List<string>();
    var field = new StringBuilder();
    var quoted = false;
    for (var i = 0; i < row.Length; i++)
    {
      var c = row[i];
      if (c == '"' && quoted && i + 1 < row.Length && row[i + 1] == '"') field.Append(row[++i]);
      else if (c == '"') quoted = !quoted;
      else if (c == ',' && !quoted)
      {
        fields.Add(field.ToString());
        field.Clear();
      }
      else field.Append(c);
    }
    fields.Add(field.ToString());
    return fields;
  }
}

public class UILocalize : MonoBehaviour
{
  [SerializeField]
  private string _key;

  /// <summary>The key whose text the label on this object shows; setting it shows the text at once.</summary>
  public string key
  {
    get { return _key; }
    set
    {
      _key = value;
      OnLocalize();
    }
  }

  private void OnEnable()
  {
    OnLocalize();
  }

  internal void OnLocalize()
  {
    var label = GetComponent<UILabel>();
    if (label != null && !string.IsNullOrEmpty(_key)) label.text = Localization.Get(_key);
  }
}
