// Stand-in for the MiniJSON parser that the Facebook SDK ships, under both names that src uses; Newtonsoft.Json parses.
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
  public static class Json
  {
    /// <summary>Objects become dictionaries, arrays lists, numbers long or double; bad input gives null.</summary>
    public static object Deserialize(string json)
    {
      try
      {
        // Strings stay strings, dates among them; text after the value is bad input.
        using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
        {
          var value = JToken.ReadFrom(reader);
          return reader.Read() ? null : Convert(value);
        }
      }
      catch (JsonReaderException)
      {
        return null;
      }
    }

    private static object Convert(JToken token)
    {
      switch (token.Type)
      {
        case JTokenType.Object:
          return ((JObject)token).Properties().ToDictionary(p => p.Name, p => Convert(p.Value));
        case JTokenType.Array:
          return token.Select(Convert).ToList();
        case JTokenType.String:
          return (string)token;
        case JTokenType.Integer:
          return (long)token;
        case JTokenType.Float:
          return (double)token;
        case JTokenType.Boolean:
          return (bool)token;
        default:
          return null;
      }
    }
  }
}

namespace MiniJSON
{
  public static class Json
  {
    public static object Deserialize(string json)
    {
      return Facebook.MiniJSON.Json.Deserialize(json);
    }
  }
}
