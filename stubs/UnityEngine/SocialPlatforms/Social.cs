// Stand-in for the Unity engine: UnityEngine.SocialPlatforms, the sign-in service that the Google Play
// Games plug-in plugs into. Its local user authenticates as a local player whose id, name and friends
// come from LocalPlayers.json beside it (the environment variable SIGNIN_PLAYER picks one by index);
// reported scores and achievement progress are logged, and nothing is shown.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine.SocialPlatforms
{
  public interface IUserProfile
  {
    string userName { get; }
    string id { get; }
    Texture2D image { get; }
  }

  public interface ILocalUser : IUserProfile
  {
    void Authenticate(Action<bool> callback);
    void LoadFriends(Action<bool> callback);
    IUserProfile[] friends { get; }
    bool authenticated { get; }
  }

  public interface ISocialPlatform
  {
    ILocalUser localUser { get; }
    void ReportScore(long score, string board, Action<bool> callback);
    void ReportProgress(string achievementID, double progress, Action<bool> callback);
    void ShowAchievementsUI();
    void ShowLeaderboardUI();
  }

  public class UserProfile : IUserProfile
  {
    public string userName { get; internal set; }
    public string id { get; internal set; }

    public Texture2D image
    {
      get { return null; }
    }
  }

  public class LocalUser : UserProfile, ILocalUser
  {
    public IUserProfile[] friends { get; private set; } = new IUserProfile[0];
    public bool authenticated { get; internal set; }

    public void Authenticate(Action<bool> callback)
    {
      // Unlike Unity's own Local platform, which always signs its user in, this one fails when
      // SIGNIN_PLAYER picks an index outside LocalPlayers.json. A value that is not a number picks
      // index 0.
      var player = Local.Player();
      authenticated = player != null;
      if (player != null)
      {
        id = (string)player["id"];
        userName = (string)player["userName"];
      }
      Debug.Log("[Social] authenticate " + (authenticated ? id + " " + userName : "failed"));
      callback(authenticated);
    }

    public void LoadFriends(Action<bool> callback)
    {
      if (!authenticated)
      {
        callback(false);
        return;
      }
      var ids = (Local.Player()["friends"] ?? new JArray()).Select(f => (string)f);
      friends = Local.Players().Where(p => ids.Contains((string)p["id"]))
        .Select(p => (IUserProfile)new UserProfile { id = (string)p["id"], userName = (string)p["userName"] }).ToArray();
      callback(true);
    }
  }

  /// <summary>The local platform: it logs what is reported to it.</summary>
  public class Local : ISocialPlatform
  {
    private readonly LocalUser _user = new LocalUser();

    public ILocalUser localUser
    {
      get { return _user; }
    }

    internal static JArray Players()
    {
      var file = Path.Combine(Path.GetDirectoryName(typeof(Local).Assembly.Location), "LocalPlayers.json");
      return (JArray)JObject.Parse(File.ReadAllText(file))["players"];
    }

    internal static JToken Player()
    {
      int index;
      var players = Players();
      if (!int.TryParse(Environment.GetEnvironmentVariable("SIGNIN_PLAYER"), out index)) index = 0;
      return index >= 0 && index < players.Count ? players[index] : null;
    }

    public void SignOut()
    {
      _user.authenticated = false;
      Debug.Log("[Social] sign out");
    }

    public void ReportScore(long score, string board, Action<bool> callback)
    {
      var ok = _user.authenticated;
      Debug.Log("[Social] report score " + score + " to " + board + (ok ? "" : ": not authenticated"));
      callback(ok);
    }

    public void ReportProgress(string achievementID, double progress, Action<bool> callback)
    {
      var ok = _user.authenticated;
      Debug.Log("[Social] report progress " + progress + " of " + achievementID + (ok ? "" : ": not authenticated"));
      callback(ok);
    }

    public void ShowAchievementsUI()
    {
      Debug.Log("[Social] show achievements");
    }

    public void ShowLeaderboardUI()
    {
      Debug.Log("[Social] show leaderboard");
    }
  }
}

namespace UnityEngine
{
  using SocialPlatforms;

  public static class Social
  {
    public static ISocialPlatform Active { get; set; } = new Local();

    public static ILocalUser localUser
    {
      get { return Active.localUser; }
    }

    public static void ReportScore(long score, string board, Action<bool> callback)
    {
      Active.ReportScore(score, board, callback);
    }

    public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
    {
      Active.ReportProgress(achievementID, progress, callback);
    }

    public static void ShowAchievementsUI()
    {
      Active.ShowAchievementsUI();
    }
  }
}
