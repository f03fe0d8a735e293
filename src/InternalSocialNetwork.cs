/*
 * Implements ISocialNetwork with the on-device InternalPlayerProfile and the game server. Login
 * builds a profile from the first stored progress key, or from a new GUID, loads it or saves
 * defaults, and reports LoggedIn; Relogin instead asks the server about a given server user id and
 * builds a profile carrying that id. IsLoggedIn requires a server id above zero, so a plain Login
 * leaves it false until the profile's id is synced. PublishScores sends progress only for such a
 * synced player. Friend, wall and fill calls succeed at once, while life, key and invite-to-game
 * requests fail with a "No implementation" error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


public class InternalSocialNetwork : ISocialNetwork
{
  #region Constructions And Destructions

  public InternalSocialNetwork()
  {
  }

  #endregion

  #region ISocialNetwork Members

  #region Properties

  public IPlayerProfile CurrentPlayer
  {
    get;
    private set;
  }

  public bool IsCanInviteFriends
  {
    get { return false; }
  }

  public bool IsCanSendToWall
  {
    get { return false; }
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
    get { return "Internal"; }
  }

  public bool IsLoggedIn
  {
    // A profile that is only loaded has InternalNetworkId 0 and counts as logged out.
    get { return CurrentPlayer != null && CurrentPlayer.InternalNetworkId > 0; }
  }

  public bool IsLoggingIn
  {
    get;
    private set;
  }

  public SocialNetworkManager.NetworkType NetworkType
  {
    get { return SocialNetworkManager.NetworkType.InternalNetwork; }
  }

  #endregion

  public void Relogin(int internalUserId, Action<SocilaNetworkCallbackParams> callback)
  {
    // Clearing the player first makes IsLoggedIn false on the next line, so Logout runs only when
    // a login is still in progress.
    CurrentPlayer = null;

    if (IsLoggedIn || IsLoggingIn)
      Logout(null);

    SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.InternalNetwork,
      SocialNetworkManager.NetworkState.LoggingIn);
    IsLoggingIn = true;

    var request = new FindUserIGRequest
                  {
                    UserId = internalUserId
                  };

    XmlRpcHandler.SendRequest(request, info =>
    {
      // Every failure path below reuses this object, reports LoggedOut to the manager and then
      // hands it to the caller with its own message.
      var cbParams = new SocilaNetworkCallbackParams();
      cbParams.Error = "Error";

      if (!string.IsNullOrEmpty(info.ErrorMessage))
      {
        cbParams.Message = info.ErrorMessage;
        SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.InternalNetwork,
          SocialNetworkManager.NetworkState.LoggedOut);
        GameObjectUtility.UseCallback(callback, cbParams);
        return;
      }

      var response = info.Response as FindUserIGResponse;
      if (response == null || !string.IsNullOrEmpty(response.Error))
      {
        cbParams.Message = response == null ? "Response isn't FindUserIGResponse" : response.Error;
        SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.InternalNetwork,
          SocialNetworkManager.NetworkState.LoggedOut);
        GameObjectUtility.UseCallback(callback, cbParams);
        return;
      }

      // An empty internal id in a valid response means no user has this server id.
      if (response.InternalUserId == string.Empty)
      {
        cbParams.Message = "User not found";
        SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.InternalNetwork,
          SocialNetworkManager.NetworkState.LoggedOut);
        GameObjectUtility.UseCallback(callback, cbParams);
        return;
      }

      // new Guid throws if the returned id is not in GUID format; the server id passed in, not one
      // from the response, becomes InternalNetworkId, which makes IsLoggedIn true when it is above
      // zero.
      var internalPlayer = new InternalPlayerProfile(this, new Guid(response.InternalUserId), "Player", 0,
        5, 0)
                           {
                             InternalNetworkId = internalUserId
                           };

      CurrentPlayer = internalPlayer;
      IsLoggingIn = false;
      SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.InternalNetwork,
        SocialNetworkManager.NetworkState.LoggedIn, callback);
    });
  }

  public void Login(Action<SocilaNetworkCallbackParams> callback)
  {
    // Login sets this flag but does not clear it; Logout and a successful Relogin do.
    IsLoggingIn = true;

    var guid = Guid.NewGuid();

    // Reuses the key of the first stored progress entry, which must be in GUID format for the Guid
    // constructor.
    if(InGameData.Instance != null && InGameData.Instance.Progress.PlayersProgress.Any())
      guid = new Guid(InGameData.Instance.Progress.PlayersProgress.First().Key);

    CurrentPlayer = new InternalPlayerProfile(this, guid, "Player", 0, 5, 0);
    // When nothing is stored, the defaults are saved, and that save also creates an empty progress
    // entry for the new id.
    if (!CurrentPlayer.LoadData())
      CurrentPlayer.SaveData();

    SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.InternalNetwork,
      SocialNetworkManager.NetworkState.LoggedIn, callback);

  }

  /// <summary>
  /// CurrentPlayer is kept, so IsLoggedIn can stay true after this call.
  /// </summary>
  public void Logout(Action<SocilaNetworkCallbackParams> callback)
  {
    IsLoggingIn = false;
    SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.InternalNetwork, SocialNetworkManager.NetworkState.LoggedOut, callback);
  }

  /// <summary>
  /// The callback gets null whatever SaveData returns.
  /// </summary>
  public void SavePlayerData(Action<SocilaNetworkCallbackParams> callback)
  {
    if(CurrentPlayer != null)
      CurrentPlayer.SaveData();

    GameObjectUtility.UseCallback(callback, null);
  }

  public void LoadPlayerData(Action<SocilaNetworkCallbackParams> callback)
  {
    if (CurrentPlayer != null)
      CurrentPlayer.LoadData();

    GameObjectUtility.UseCallback(callback, null);
  }

  public void InviteFriends(Action<SocilaNetworkCallbackParams> callback)
  {
    GameObjectUtility.UseCallback(callback, null);
  }

  public void PostToWall(IWallData wallData, Action<SocilaNetworkCallbackParams> callback)
  {
    GameObjectUtility.UseCallback(callback, null);
  }

  /// <summary>
  /// Login has already built and loaded the profile, so this and FillFriends answer success at
  /// once.
  /// </summary>
  public void FillPlayerData(Action<SocilaNetworkCallbackParams> callback)
  {
    GameObjectUtility.UseCallback(callback, null);
  }

  public void FillFriends(Action<SocilaNetworkCallbackParams> callback)
  {
    GameObjectUtility.UseCallback(callback, null);
  }

  /// <summary>
  /// Empty body: the callback is never invoked.
  /// </summary>
  public void StartLoginSequence(Action<SocilaNetworkCallbackParams> callback)
  {
  }

  public void PublishScores(int score, int lastLevelId, int lives, Action<SocilaNetworkCallbackParams> callback)
  {
    // Example: after a plain Login the profile's InternalNetworkId is 0, so the caller gets the
    // "Not synced" error.
    if (CurrentPlayer == null || CurrentPlayer.InternalNetworkId < 1)
    {
      if (callback != null)
      {
        var cb = new SocilaNetworkCallbackParams
                 {
                   Error = "Not synced",
                   Message = "Player is not synces with server"
                 };

        callback(cb);
      }

      return;
    }

    var request = new SetProgressRequest
                  {
                    UserId = CurrentPlayer.InternalNetworkId,
                    Score = score,
                    LastLevelId = lastLevelId,
                    Lives = lives
                  };

    // Sent with no response handler, and the callback is not invoked on this path.
    XmlRpcHandler.SendRequest(request);
  }

  /// <summary>
  /// Unlike the Google Play version, these return early on a null callback and invoke it directly.
  /// </summary>
  public void AskForLive(Action<SocilaNetworkCallbackParams> callback)
  {
    if (callback == null)
      return;

    var cb = new SocilaNetworkCallbackParams();
    cb.Error = "InternalSocialNetwork AskForLive error";
    cb.Message = "No implementation";

    callback(cb);
  }

  public void AskForKeys(Action<SocilaNetworkCallbackParams> callback)
  {
    if (callback == null)
      return;

    var cb = new SocilaNetworkCallbackParams();
    cb.Error = "InternalSocialNetwork AskForKeys error";
    cb.Message = "No implementation";

    callback(cb);
  }

  public void InviteToGame(Action<SocilaNetworkCallbackParams> callback, IEnumerable<string> exclude)
  {
    if (callback == null)
      return;

    var cb = new SocilaNetworkCallbackParams();
    cb.Error = "InternalSocialNetwork InviteToGame error";
    cb.Message = "No implementation";

    callback(cb);
  }

  public void ShowAchievementsUI(){}

  public void ShowLeaderBoardUI(){}

  #endregion
}
