// Stand-in for the Google Play Games plug-in: PlayGamesPlatform, which plugs into the engine's local Social platform
// (stubs/UnityEngine/SocialPlatforms) and makes it the active one, and the multiplayer types that src's delegates name.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
  public class PlayGamesPlatform : Local
  {
    public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

    public static void Activate()
    {
      Social.Active = Instance;
    }

    public bool IsAuthenticated()
    {
      return localUser.authenticated;
    }

    /// <summary>For a sign-out that the service forces: the local one never forces one, so it is never called.</summary>
    public void SetEmergercyLoggedOutCallback(Action callback)
    {
    }

    public void ShowLeaderboardUI(string leaderboardId)
    {
      ShowLeaderboardUI();
    }
  }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
  public class Invitation
  {
  }

  public class TurnBasedMatch
  {
  }
}
