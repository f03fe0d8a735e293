// Stand-in for the MiniJSON parser that the Facebook SDK ships, under both names that src uses; System.Text.Json parses.
using System.Linq;
using System.Text.Json;

namespace Facebook.MiniJSON
{
  public static class Json
  {
    /// <summary>Objects become dictionaries, arrays lists, numbers long or double; bad input gives null.</summary>
    public static object Deserialize(string json)
    {
      try
      {
        using (var document = JsonDocument.Parse(json))
          return Convert(document.RootElement);
      }
      catch (JsonException)
      {
        return null;
      }
    }

    private static object Convert(JsonElement element)
    {
      long number;
      switch (element.ValueKind)
      {
        case JsonValueKind.Object:
          return element.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
        case JsonValueKind.Array:
          return element.EnumerateArray().Select(Convert).ToList();
        case JsonValueKind.String:
          return element.GetString();
        case JsonValueKind.Number:
          return element.TryGetInt64(out number) ? number : (object)element.GetDouble();
        case JsonValueKind.True:
          return true;
        case JsonValueKind.False:
          return false;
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
