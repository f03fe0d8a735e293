/*
 * Keeps the on-device player profile: id, name, score, lives, keys, last level and chosen skills.
 * SaveData writes to PlayerPrefs and into the per-player progress held by InGameData, creating an
 * empty progress entry first when none exists for this id; LoadData reads skills from PlayerPrefs
 * and everything else from the first non-null progress entry. Every constructor call also becomes
 * the static Instance, so the most recently built profile is the one shared across the game.
 * SyncInternalNetworkId chains three server requests: one for the server user id, then one each
 * for the linked Facebook and Google Play ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


public class InternalPlayerProfile : IPlayerProfile
{
  #region Constants

  /// <summary>
  /// Base number of skill slots; ExternalSkillSlots adds to it, capped so the total never exceeds
  /// MaxSkills.
  /// </summary>
  public const int MinSkillsCount = 3;
  /// <summary>
  /// Length of SelectedSkills and number of Skill0..Skill4 PlayerPrefs keys.
  /// </summary>
  private const int MaxSkills = 5;

  #endregion

  #region Public Fields

  public int LastLevelId;

  /// <summary>
  /// MaxSkills long after SaveData or LoadData; after LoadData, slots at or beyond SkillSlots hold
  /// empty strings.
  /// </summary>
  public string[] SelectedSkills;

  #endregion

  #region Private Fields

  private static InternalPlayerProfile _instance;

  #endregion

  #region Constructions And Destructions

  /// <summary>
  /// Example: yields a profile with a new random GUID as its id, name "Player", score 0, 5 lives
  /// and 0 keys.
  /// </summary>
  public InternalPlayerProfile(ISocialNetwork parentSocialNetwork)
    : this(parentSocialNetwork, Guid.NewGuid(), "Player", 0, 5, 0)
  {
  }

  public InternalPlayerProfile(ISocialNetwork parentSocialNetwork, Guid playerId, string name, int score, int livesCount, int keysCount)
  {
    ParentSocialNetwork = parentSocialNetwork;
    InternalNetworkId = 0;
    SocialNetworkId = playerId.ToString();
    Name = name;
    Score = score;
    LivesCount = livesCount;
    KeysCount = keysCount;

    // Overwrites the shared instance on every construction, including the profiles that
    // InternalSocialNetwork builds on each login.
    _instance = this;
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
    // With no parent network, the name is empty and NetworkType below falls back to Facebook.
    get { return ParentSocialNetwork == null ? string.Empty : ParentSocialNetwork.NetworkName; }
  }

  public ISocialNetwork ParentSocialNetwork
  {
    get;
    private set;
  }

  public SocialNetworkManager.NetworkType NetworkType
  {
    get { return ParentSocialNetwork == null ? SocialNetworkManager.NetworkType.Facebook : ParentSocialNetwork.NetworkType; }
  }

  public int Score
  {
    get;
    set;
  }

  public int LivesCount
  {
    get;
    private set;
  }

  public int ExternalSkillSlots
  {
    get;
    set;
  }

  public int KeysCount
  {
    get;
    set;
  }

  public Texture2D ProfileImage
  {
    get;
    private set;
  }

  public List<IFriendProfile> Friends
  {
    // Always null, so callers must check before iterating.
    get { return null; }
  }

  public int SkillSlots
  {
    // Example: ExternalSkillSlots 1 gives 3 + 1 = 4 slots.
    get { return MinSkillsCount + ExternalSkillSlots; }
  }

  public string FacebookId
  {
    get;
    private set;
  }

  public string GoogleId
  {
    get;
    private set;
  }

  /// <summary>
  /// With no profile yet, the getter builds one with no parent, and that constructor stores it, so
  /// later reads return the same object.
  /// </summary>
  public static InternalPlayerProfile Instance
  {
    get { return _instance ?? new InternalPlayerProfile(null);}
  }

  #endregion

  #region IPlayerProfile Members

  public bool SaveData()
  {
    PlayerPrefs.SetString("PlayerId", SocialNetworkId);
    PlayerPrefs.SetString("PlayerName", Name);
    PlayerPrefs.SetInt("PlayerScore", Score);
    PlayerPrefs.SetInt("PlayerLivesCount", LivesCount);

    PlayerPrefs.SetInt("LastLevelId", LastLevelId);

    if (SelectedSkills == null)
    {
      SelectedSkills = new string[MaxSkills];
      for (int i = 0; i < MaxSkills; ++i)
      {
        SelectedSkills[i] = string.Empty;
      }
    }

    // All five keys are written; null entries and indexes past the array's end are stored as empty
    // strings, e.g. a 3-long array writes Skill3 and Skill4 as "".
    for (int i = 0; i < MaxSkills; ++i)
    {
      string key = string.Format("Skill{0}", i);
      string value = i < SelectedSkills.Count() ? SelectedSkills[i] : string.Empty;
      PlayerPrefs.SetString(key, string.IsNullOrEmpty(value) ? string.Empty : value);
    }

    PlayerPrefs.Save();

    // PlayerPrefs are already saved when this returns false for a missing InGameData.
    if (InGameData.Instance == null)
      return false;

    GameProgress progress = InGameData.Instance.Progress;
    // Progress is keyed by SocialNetworkId; for a new id the live data is reset before an empty
    // entry is created and saved.
    if (!progress.PlayersProgress.ContainsKey(SocialNetworkId))
    {
      if(LiveController.Instance != null)
        LiveController.Instance.ResetInternalData();
      progress.CreateEmptyProgress(SocialNetworkId);
      progress.SaveProgress();
    }

    // The entry's fields are set after SaveProgress above, and no further save call follows here.
    if (InGameData.Instance.Progress.PlayersProgress.ContainsKey(SocialNetworkId))
    {
      PlayerProgress playerProgress = InGameData.Instance.Progress.PlayersProgress[SocialNetworkId];
      playerProgress.Score = Score;
      playerProgress.LivesCount = LivesCount;
      playerProgress.LastLevelId = LastLevelId;
    }

    return true;
  }

  public bool LoadData()
  {
    // Skills are read first, so they are filled from PlayerPrefs even when the method returns
    // false below.
    SelectedSkills = new string[MaxSkills];
    for (int i = 0; i < MaxSkills; ++i)
    {
      string key = string.Format("Skill{0}", i);
      SelectedSkills[i] = PlayerPrefs.GetString(key, string.Empty);
    }

    // An empty progress dictionary also returns false, since All is true when there are no
    // elements.
    if (InGameData.Instance == null || InGameData.Instance.Progress.PlayersProgress.All(x => x.Value == null))
      return false;

    // Takes the first non-null entry whatever this profile's current id is, so the profile adopts
    // that entry's PlayerId.
    PlayerProgress data = InGameData.Instance.Progress.PlayersProgress.FirstOrDefault(x => x.Value != null).Value;

    SocialNetworkId = data.PlayerId;
    Name = data.PlayerName;
    Score = data.Score;
    LivesCount = data.LivesCount;

    LastLevelId = data.LastLevelId;

    ExternalSkillSlots = data.ExternalSkillSlots;
    SelectedSkills = new string[MaxSkills];
    for (int i = 0; i < MaxSkills; ++i)
    {
      string key = string.Format("Skill{0}", i);
      // Example: with ExternalSkillSlots 0, Skill0..Skill2 are loaded and slots 3 and 4 are
      // blanked.
      SelectedSkills[i] = i < MinSkillsCount + ExternalSkillSlots ? PlayerPrefs.GetString(key, string.Empty) : string.Empty;
    }

    return true;
  }

  public bool Rename(string newName)
  {
    // Only the empty string is rejected; null is accepted as a name.
    if (newName == string.Empty)
      return false;

    Name = newName;
    return true;
  }

  public void AddExternalSkillSlot(Action<bool> result)
  {
    // Clamped to 5 - 3 = 2 extra slots; the count is raised before the InGameData check, so it
    // stays raised even when result receives false.
    ExternalSkillSlots = Mathf.Min(ExternalSkillSlots + 1, MaxSkills - MinSkillsCount);

    if (InGameData.Instance == null || InGameData.Instance.Progress == null)
    {
      if (result != null) 
        result(false);
      return;
    }

    GameProgress progress = InGameData.Instance.Progress;
    progress.UpdateCurrenPlayerExternalSkillSlots(result);
  }

  /// <summary>
  /// Ids are reset first; a failed first request answers at once with InternalNetworkId 0, while a
  /// failed Facebook or Google Play lookup only leaves that id empty and the chain goes on.
  /// </summary>
  public void SyncInternalNetworkId(Action<IPlayerProfile> callback)
  {
    InternalNetworkId = 0;
    GoogleId = string.Empty;
    FacebookId = string.Empty;
    if (SocialNetworkId == string.Empty)
    {
      if (callback != null)
        callback(this);

      return;
    }

    var request = new GetUserIdIGRequest
                  {
                    InternalUserId = SocialNetworkId
                  };

    XmlRpcHandler.SendRequest(request, cbInfo =>
    {
      if (cbInfo.ErrorMessage != null || (cbInfo.Response as GetUserIdIGResponse) == null || !string.IsNullOrEmpty(cbInfo.Response.Error))
      {
        if (callback != null)
          callback(this);

        return;
      }

      InternalNetworkId = ((GetUserIdIGResponse) cbInfo.Response).UserId;

      var fbRequest = new FindUserFBRequest
                      {
                        UserId = InternalNetworkId
                      };

      XmlRpcHandler.SendRequest(fbRequest, fbcbInfo =>
      {
        if (fbcbInfo.ErrorMessage == null && (fbcbInfo.Response as FindUserFBResponse) != null
            && string.IsNullOrEmpty(fbcbInfo.Response.Error))
        {
          FacebookId = ((FindUserFBResponse) fbcbInfo.Response).FacebookUserId;
        }

        // Sent only after the Facebook lookup answers, so the callback always comes last, after
        // both ids are set.
        var gpRequest = new FindUserGPRequest
                        {
                          UserId = InternalNetworkId
                        };

        XmlRpcHandler.SendRequest(gpRequest, gpcbInfo =>
        {
          if (gpcbInfo.ErrorMessage == null && (gpcbInfo.Response as FindUserGPResponse) != null
              && string.IsNullOrEmpty(gpcbInfo.Response.Error))
          {
            GoogleId = ((FindUserGPResponse) gpcbInfo.Response).GooglePlayUserId;
          }

          if (callback != null)
            callback(this);
        });
      });
    });
  }

  #endregion

  #region Private Methods

  private void GetFacebookId()
  {
  }

  private void GetGooglePlayId()
  {
  }

  #endregion
}
