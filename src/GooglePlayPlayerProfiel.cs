/*
 * Holds the signed-in Google Play player's id, name, picture and friends for GooglePlayNetwork,
 * which builds it from the local user and adds friends through AddFriend. SyncInternalNetworkId
 * maps the Google Play id to a game-server user id with a GetUserIdGPRequest, then takes
 * FacebookId from the internal player when both share that server id, or asks the server with a
 * FindUserFBRequest otherwise. Saving, loading and renaming are not supported and return false.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class GooglePlayPlayerProfiel : IPlayerProfile
{
  #region Private Fields

  /// <summary>
  /// Created once per profile and exposed directly through Friends, so callers of Friends share
  /// this same list.
  /// </summary>
  private readonly List<IFriendProfile> _friends = new List<IFriendProfile>();

  #endregion

  #region Constructions And Destructions

  public GooglePlayPlayerProfiel(ISocialNetwork parentSocialNetwork, string id, string name, Texture2D image)
  {
    ParentSocialNetwork = parentSocialNetwork;
    // 0 means no server account yet, until SyncInternalNetworkId finds one.
    InternalNetworkId = 0;
    SocialNetworkId = id;
    Name = name;
    ProfileImage = image;
  }

  #endregion

  #region Properties

  public string SocialNetworkId
  {
    get;
    set;
  }

  public int InternalNetworkId
  {
    get;
    set;
  }

  public string Name
  {
    get;
    private set;
  }

  public string NetworkName
  {
    get { return ParentSocialNetwork.NetworkName; }
  }

  public ISocialNetwork ParentSocialNetwork
  {
    get;
    private set;
  }

  public int Score
  {
    get;
    private set;
  }

  public int LivesCount
  {
    get;
    private set;
  }

  public Texture2D ProfileImage
  {
    get;
    private set;
  }

  public List<IFriendProfile> Friends
  {
    get{ return _friends; }
  }

  public SocialNetworkManager.NetworkType NetworkType
  {
    get { return ParentSocialNetwork.NetworkType; }
  }

  public string FacebookId
  {
    get;
    private set;
  }

  public string GoogleId
  {
    get { return SocialNetworkId; }
  }

  #endregion

  #region IPlayerProfile Members

  public bool SaveData()
  {
    return false;
  }

  public bool LoadData()
  {
    return false;
  }

  public bool Rename(string newName)
  {
    return false;
  }

  /// <summary>
  /// Both ids are reset first, so any failed request leaves InternalNetworkId at 0 and FacebookId
  /// empty; every path ends by passing this profile to the callback.
  /// </summary>
  public void SyncInternalNetworkId(Action<IPlayerProfile> callback)
  {
    InternalNetworkId = 0;
    FacebookId = string.Empty;
    // Only the empty string short-circuits here; a null id goes on to the server request.
    if (SocialNetworkId == string.Empty)
    {
      if (callback != null)
        callback(this);

      return;
    }

    var request = new GetUserIdGPRequest
                  {
                    GooglePlayUserId = SocialNetworkId
                  };

    XmlRpcHandler.SendRequest(request, cbInfo =>
    {
      if (cbInfo.ErrorMessage != null || (cbInfo.Response as GetUserIdGPResponse) == null || !string.IsNullOrEmpty(cbInfo.Response.Error))
      {
        if (callback != null)
          callback(this);

        return;
      }

      InternalNetworkId = ((GetUserIdGPResponse) cbInfo.Response).UserId;

      // When the internal player maps to the same server account, its FacebookId is copied, so the
      // second server request is not needed.
      if (SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer != null
          && SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer.InternalNetworkId == InternalNetworkId)
      {
        FacebookId = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer.FacebookId;
        if (callback != null)
          callback(this);

        return;
      }

      var fbRequest = new FindUserFBRequest
                      {
                        UserId = InternalNetworkId
                      };

      XmlRpcHandler.SendRequest(fbRequest, fbcbInfo =>
      {
        // A failed Facebook lookup still answers the callback, with FacebookId left empty.
        if (fbcbInfo.ErrorMessage == null && (fbcbInfo.Response as FindUserFBResponse) != null
            && string.IsNullOrEmpty(fbcbInfo.Response.Error))
        {
          FacebookId = ((FindUserFBResponse) fbcbInfo.Response).FacebookUserId;
        }

        if (callback != null)
          callback(this);
      });
    });
  }

  #endregion
  public void AddFriend(GooglePlayFriend friend)
  {
    Friends.Add(friend);
  }
}
