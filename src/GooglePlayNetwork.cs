/*
 * Adapts Google Play Games sign-in, friends, leaderboard and achievements to the ISocialNetwork
 * contract that SocialNetworkManager drives. Login first reports LoggingIn. It then either refills
 * the profile at once, if a session already exists, or authenticates through Social.localUser; on
 * success FillPlayerData builds a GooglePlayPlayerProfiel from the local user and FillFriends
 * loads friends into it before LoggedIn is reported. The profile field is the shared state:
 * FillPlayerData creates it, FillFriends adds to it and Logout clears it, so friends can only be
 * filled after the player data. Most operations check IsLoggedIn and answer through a callback
 * carrying a SocilaNetworkCallbackParams error, or null when there is no error.
 */
using System;
using System.Collections.Generic;

using GooglePlayGames;

using UnityEngine;
using UnityEngine.SocialPlatforms;


public class GooglePlayNetwork : ISocialNetwork
{
  #region Private Fields

  /// <summary>
  /// Null until FillPlayerData runs; each FillPlayerData call replaces it, and Logout sets it back
  /// to null, which is what CurrentPlayer then returns.
  /// </summary>
  private GooglePlayPlayerProfiel _googlePlayerProfile;

  #endregion

  #region Constructions And Destructions

  public GooglePlayNetwork()
  {
    // Activate makes the Play Games platform the active Social platform, which is what routes the
    // Social.localUser, Social.ReportScore and Social.ShowAchievementsUI calls below to Google
    // Play.
    PlayGamesPlatform.Activate();
  }

  #endregion

  #region Properties

  public IPlayerProfile CurrentPlayer
  {
    get { return _googlePlayerProfile; }
  }

  public bool IsCanInviteFriends
  {
    get { return false; }
  }

  public bool IsCanSendToWall
  {
    get { return true; }
  }

  public bool IsHasLeaderBoard
  {
    get { return true; }
  }

  public bool IsCanGetScore
  {
    get { return true; }
  }

  public bool IsCanPostScore
  {
    get { return true; }
  }

  public string NetworkName
  {
    get { return "Google Play"; }
  }

  public bool IsLoggedIn
  {
    get
    {
      // Read from the platform on every access rather than cached, so a SignOut or a platform-side
      // logout shows up on the next read.
      return PlayGamesPlatform.Instance.IsAuthenticated();
    }
  }


  /// <summary>
  /// Set by Login and cleared as soon as the already-signed-in check or the authentication result
  /// comes back; Logout also clears it.
  /// </summary>
  public bool IsLoggingIn
  {
    get;
    private set;
  }

  public SocialNetworkManager.NetworkType NetworkType
  {
    get { return SocialNetworkManager.NetworkType.GooglePlay; }
  }

  #endregion

  #region ISocialNetwork Members

  /// <summary>
  /// Raises LoggingIn first, then LoggedIn once the profile is filled, or LoggedOut when
  /// authentication fails. An already authenticated session refills the profile without signing in.
  /// </summary>
  public void Login(Action<SocilaNetworkCallbackParams> callback)
  {
    Debug.Log("=== GooglePlayNetwork::Login");
    IsLoggingIn = true;
    SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.GooglePlay,
      SocialNetworkManager.NetworkState.LoggingIn);
    if (IsLoggedIn)
    {
      Debug.Log("=== GooglePlayNetwork::IsLoggedIn");
      IsLoggingIn = false;
      // The fill result is not inspected here: LoggedIn is raised with the caller's callback
      // whatever FillPlayerData reports.
      FillPlayerData(res => SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.GooglePlay,
        SocialNetworkManager.NetworkState.LoggedIn, callback));
      return;
    }

    Social.localUser.Authenticate(sucess =>
    {
      Debug.Log("=== GooglePlayNetwork::Authenticate: " + sucess);
      IsLoggingIn = false;
      if (sucess)
      {
        // Registered only after a successful sign-in, so a logout forced later by the platform
        // reaches the manager as LoggedOut.
        PlayGamesPlatform.Instance.SetEmergercyLoggedOutCallback(OnEmergercyLogout);
        // LoggedIn waits for the profile and friends, so the manager can sync the profile with the
        // game server before the caller hears back.
        FillPlayerData(res => SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.GooglePlay,
          SocialNetworkManager.NetworkState.LoggedIn, callback));
      }
      else
      {
        // The caller receives the error first, and only then does the manager hear LoggedOut.
        var cb = new SocilaNetworkCallbackParams
                 {
                   Error = "Error",
                   Message = "Can't login to Google Play services"
                 };

        GameObjectUtility.UseCallback(callback, cb);
        SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.GooglePlay,
          SocialNetworkManager.NetworkState.LoggedOut);
      }
    });
  }


  /// <summary>
  /// Reports LoggedOut to the manager but leaves the profile field and IsLoggingIn untouched.
  /// </summary>
  private void OnEmergercyLogout()
  {
    SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.GooglePlay,
      SocialNetworkManager.NetworkState.LoggedOut);
  }

  /// <summary>
  /// The profile is cleared before the state change, so listeners reacting to LoggedOut already see
  /// CurrentPlayer as null; SignOut is skipped when no session exists.
  /// </summary>
  public void Logout(Action<SocilaNetworkCallbackParams> callback)
  {
    IsLoggingIn = false;
    _googlePlayerProfile = null;
    if (IsLoggedIn)
    {
      PlayGamesPlatform.Instance.SignOut();
    }

    SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.GooglePlay,
      SocialNetworkManager.NetworkState.LoggedOut, callback);
  }

  /// <summary>
  /// These four members have empty bodies, so the callbacks passed to them are never invoked.
  /// </summary>
  public void SavePlayerData(Action<SocilaNetworkCallbackParams> callback)
  {
  }

  public void LoadPlayerData(Action<SocilaNetworkCallbackParams> callback)
  {
  }

  public void InviteFriends(Action<SocilaNetworkCallbackParams> callback)
  {
  }

  public void PostToWall(IWallData wallData, Action<SocilaNetworkCallbackParams> callback)
  {
  }

  /// <summary>
  /// Replaces any earlier profile, together with its friends, with a new one built from the
  /// signed-in local user, then hands the callback on to FillFriends, which is the call that
  /// finally answers.
  /// </summary>
  public void FillPlayerData(Action<SocilaNetworkCallbackParams> callback)
  {
    Debug.Log("=== GooglePlayNetwork::FillPlayerData");
    if (!IsLoggedIn)
    {
      Debug.Log("=== GooglePlayNetwork::FillPlayerData !IsLoggedIn");
      var cb = new SocilaNetworkCallbackParams
               {
                 Error = "Error",
                 Message = "Is not authenticated"
               };

      GameObjectUtility.UseCallback(callback, cb);
      return;
    }

    _googlePlayerProfile = new GooglePlayPlayerProfiel(this,
      Social.localUser.id,
      Social.localUser.userName,
      Social.localUser.image);
    FillFriends(callback);
  }

  /// <summary>
  /// Fills the current profile's friends from the platform list; when not signed in it checks the
  /// callback for null itself rather than going through UseCallback.
  /// </summary>
  public void FillFriends(Action<SocilaNetworkCallbackParams> callback)
  {
    Debug.Log("=== GooglePlayNetwork::FillFriends");
    if (!IsLoggedIn)
    {
      Debug.Log("=== GooglePlayNetwork::FillFriends !IsLoggedIn");
      if (callback != null)
      {
        var cb = new SocilaNetworkCallbackParams
                 {
                   Error = "Error",
                   Message = "Is not authenticated"
                 };

        callback.Invoke(cb);
      }

      return;
    }

    Social.localUser.LoadFriends(success =>
    {
      Debug.Log("=== GooglePlayNetwork::FillFriends: " + success);
      if (!success)
      {
        // A failed friend load also passes null, the same value the success path sends.
        GameObjectUtility.UseCallback(callback, null);
        return;
      }

      IUserProfile[] friends = Social.localUser.friends;
      foreach (IUserProfile friend in friends)
      {
        var fr = new GooglePlayFriend(friend.id, friend.userName, friend.image);
        // Friends are appended to the existing list, so running FillFriends twice on the same
        // profile adds each friend a second time.
        _googlePlayerProfile.AddFriend(fr);
        // Each friend's sync is started without a callback, so this method answers without waiting
        // for those syncs.
        fr.SyncProfile(null);
      }

      GameObjectUtility.UseCallback(callback, null);
    });
  }


  /// <summary>
  /// Only score reaches the leaderboard; lastLevelId and lives are accepted but not sent.
  /// </summary>
  public void PublishScores(int score, int lastLevelId, int lives, Action<SocilaNetworkCallbackParams> callback)
  {
    if (!IsLoggedIn)
    {
      var cb = new SocilaNetworkCallbackParams
               {
                 Error = "Error",
                 Message = "Is not authenticated"
               };

      GameObjectUtility.UseCallback(callback, cb);
      return;
    }

    // Same leaderboard id string as in ShowLeaderBoardUI; the two must stay equal for the posted
    // score to appear in the board that is shown.
    Social.ReportScore(score, "LEADERBOARD_ID_PLACEHOLDER", success =>
    {
      SocilaNetworkCallbackParams cb = success ? null
        : new SocilaNetworkCallbackParams
          {
            Error = "Error",
            Message = "Can't pos scores"
          };
      GameObjectUtility.UseCallback(callback, cb);
    });
  }

  /// <summary>
  /// AskForLive, AskForKeys and InviteToGame each answer at once with a "No implementation" error.
  /// </summary>
  public void AskForLive(Action<SocilaNetworkCallbackParams> callback)
  {
    var cb = new SocilaNetworkCallbackParams
             {
               Error = "GooglePlay AskForLive error",
               Message = "No implementation"
             };

    GameObjectUtility.UseCallback(callback, cb);
  }

  public void AskForKeys(Action<SocilaNetworkCallbackParams> callback)
  {
    var cb = new SocilaNetworkCallbackParams
             {
               Error = "GooglePlay AskForKeys error",
               Message = "No implementation"
             };

    GameObjectUtility.UseCallback(callback, cb);
  }

  public void InviteToGame(Action<SocilaNetworkCallbackParams> callback, IEnumerable<string> exclude)
  {
    var cb = new SocilaNetworkCallbackParams
             {
               Error = "GooglePlay InviteToGame error",
               Message = "No implementation"
             };

    GameObjectUtility.UseCallback(callback, cb);
  }

  /// <summary>
  /// Does nothing when not signed in; no error is reported.
  /// </summary>
  public void ShowAchievementsUI()
  {
    if (!IsLoggedIn)
      return;

    Social.ShowAchievementsUI();
  }

  public void ShowLeaderBoardUI()
  {
    if (!IsLoggedIn)
      return;

    PlayGamesPlatform.Instance.ShowLeaderboardUI("LEADERBOARD_ID_PLACEHOLDER");
  }

  #endregion

  #region Public Methods

  /// <summary>
  /// Null-safe invoke; called with one argument it passes null, which the sequence below treats as
  /// success.
  /// </summary>
  private static void InvokeCallback(Action<SocilaNetworkCallbackParams> callback, SocilaNetworkCallbackParams cbParams = null)
  {
    if (callback != null)
      callback(cbParams);
  }

  /// <summary>
  /// When already signed in, this answers success immediately without rebuilding the profile or
  /// reloading friends.
  /// </summary>
  public void StartLoginSequence(Action<SocilaNetworkCallbackParams> callback)
  {
    if (IsLoggedIn)
    {
      InvokeCallback(callback);
    }
    else
    {
      // Login already calls FillPlayerData, which calls FillFriends, so the chained steps below
      // run only when Login reported success without a profile.
      Login(cb1 =>
      {
        // Example: authentication fails, Login's callback receives the "Can't login to Google Play
        // services" params, cb1 is not null, and that error is forwarded unchanged.
        if (cb1 != null || _googlePlayerProfile != null)
        {
          InvokeCallback(callback, cb1);
        }
        else
        {
          FillPlayerData(cb2 =>
          {
            if (cb2 != null)
            {
              InvokeCallback(callback, cb2);
            }
            else
            {
              FillFriends((cb3 =>
              {
                InvokeCallback(callback, cb3);
              }));
            }
          });
        }
      });
    }

  }

  /// <summary>
  /// Reports 100.0, the value Unity's Social API treats as complete, so this call unlocks the
  /// achievement outright instead of adding partial progress.
  /// </summary>
  public void ReportProgress(string achievementId, Action<SocilaNetworkCallbackParams> callback)
  {
    Social.ReportProgress(achievementId, 100.0, success =>
    {
      SocilaNetworkCallbackParams cb = null;
      if (!success)
      {
        cb = new SocilaNetworkCallbackParams
             {
               Error = "Error",
               Message = "Can't open achievement"
             };
      }

      GameObjectUtility.UseCallback(callback, cb);
    });
  }

  #endregion
}
