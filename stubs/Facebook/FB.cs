// Stand-in for the Facebook SDK: a sign-in service that logs in a local player from FacebookPlayers.json beside the
// game (SIGNIN_PLAYER picks one by index; "installed": false marks one who hasn't the game); API answers /me,
// /me/friends and scores from it; Feed and AppRequest answer with the ids they were sent to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public enum HttpMethod
{
  GET,
  POST
}

public class FBResult
{
  public FBResult(string text, string error = null)
  {
    Text = text;
    Error = error;
  }

  public string Text { get; private set; }
  public string Error { get; private set; }
}

public static class FB
{
  private static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
  private static JToken _player;

  public static string AppId
  {
    // A fixed id, unlike the SDK, whose AppId is the one set in the project's Facebook settings.
    get { return "local-app"; }
  }

  public static bool IsInitialized { get; private set; }
  public static bool IsLoggedIn { get; private set; }

  public static void Init(Action onInitComplete)
  {
    // Init finishes and calls back at once, before returning, where the SDK's Init completes
    // later.
    IsInitialized = true;
    onInitComplete();
  }

  public static void Login(string scope, Action<FBResult> callback)
  {
    int index;
    var players = Players();
    // No login dialog is shown and the scope is ignored; an unset or non-numeric SIGNIN_PLAYER
    // means player 0, and an index outside the file's players fails the login.
    if (!int.TryParse(Environment.GetEnvironmentVariable("SIGNIN_PLAYER"), out index)) index = 0;
    IsLoggedIn = index >= 0 && index < players.Length;
    if (IsLoggedIn) _player = players[index];
    Debug.Log("[Facebook] login " + (IsLoggedIn ? Id(_player) + " " + Name(_player) : "failed"));
    callback(Answer(new { is_logged_in = IsLoggedIn }));
  }

  public static void Logout()
  {
    IsLoggedIn = false;
    Debug.Log("[Facebook] logout");
  }

  public static void API(string query, HttpMethod method, Action<FBResult> callback, Dictionary<string, string> formData = null)
  {
    // Nothing goes to the Graph API: the query string is dropped and only the paths below are
    // answered.
    var path = query.Split('?')[0];
    if (!IsLoggedIn)
      callback(new FBResult("not logged in", "not logged in"));
    else if (path == "/me")
      callback(Answer(Profile(_player)));
    else if (path == "/me/friends")
      callback(Answer(new { data = Friends() }));
    else if (path == "/me/scores" && method == HttpMethod.POST)
    {
      Scores[Id(_player)] = long.Parse(formData["score"]);
      Debug.Log("[Facebook] score " + formData["score"] + " of " + Id(_player));
      callback(Answer(new { success = true }));
    }
    else if (path == AppId + "/scores")
      callback(Answer(new { data = Scores.Select(s => new { user = new { id = s.Key }, score = s.Value }) }));
    else
      callback(new FBResult("no such path: " + path, "no such path: " + path));
  }

  public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription,
    string picture, string mediaSource, string actionName, string actionLink, string reference,
    Dictionary<string, string[]> properties, Action<FBResult> callback)
  {
    Send("feed " + linkName, new[] { string.IsNullOrEmpty(toId) && IsLoggedIn ? Id(_player) : toId }, callback);
  }

  /// <summary>With no recipients given, the request goes to every friend not excluded.</summary>
  public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds,
    int? maxRecipients, string data, string title, Action<FBResult> callback)
  {
    var ids = (to ?? (IsLoggedIn ? Friends().Select(f => f.id).ToArray() : new string[0]))
      .Except(excludeIds ?? new string[0]).Take(maxRecipients ?? int.MaxValue);
    Send("request \"" + message + "\"", ids.ToArray(), callback);
  }

  private static void Send(string what, string[] ids, Action<FBResult> callback)
  {
    if (!IsLoggedIn)
    {
      callback(new FBResult("not logged in", "not logged in"));
      return;
    }
    Debug.Log("[Facebook] " + what + " to " + string.Join(", ", ids));
    callback(Answer(new { to = ids }));
  }

  private static JToken[] Players()
  {
    var file = Path.Combine(Path.GetDirectoryName(typeof(FB).Assembly.Location), "FacebookPlayers.json");
    return JObject.Parse(File.ReadAllText(file))["players"].ToArray();
  }

  private static User[] Friends()
  {
    var ids = _player["friends"].Select(f => (string)f).ToList();
    return Players().Where(p => ids.Contains(Id(p))).Select(Profile).ToArray();
  }

  private static User Profile(JToken player)
  {
    return new User
    {
      id = Id(player),
      name = Name(player),
      installed = player["installed"] == null || (bool)player["installed"],
      picture = new { data = new { url = string.Empty } }
    };
  }

  private static string Id(JToken player)
  {
    return (string)player["id"];
  }

  private static string Name(JToken player)
  {
    return (string)player["name"];
  }

  private static FBResult Answer(object value)
  {
    return new FBResult(JsonConvert.SerializeObject(value));
  }

  private class User
  {
    public string id { get; set; }
    public string name { get; set; }
    public bool installed { get; set; }
    public object picture { get; set; }
  }
}
