/*
 * Holds the state every achievement handler carries: the arrival flag with its dirty and sync
 * markers, the profile it was built from, an XML round trip for the local file, Google Play
 * reporting, and single-handler server upload and download. Subclasses override the empty event
 * hooks to count progress, set IsArrived when their condition holds, and encode progress through
 * ServerProgress and MergeServerProgress. MergeCounter and the sequence helpers give them a shared
 * way to merge numeric progress and lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using UnityEngine;

public abstract class AchievementHandlerBase<T> : IAchievementHandler where T : AchievementProfileBase
{
    public T Profile { get; private set; }
    public int Id { get { return Profile.Id; } }

    private bool _isArrived;
    public bool IsArrived
    {
        get { return _isArrived; }
        // Only a false-to-true change marks the handler dirty and needing a server commit.
        // Example: false to true sets IsDirty and clears IsServerSynchronized, while true to true,
        // or any change to false, touches neither flag.
        set {
            bool stateChanged = value && _isArrived != value;
            _isArrived = value;
            if (stateChanged) {
                IsServerSynchronized = false;
                IsDirty = true;
            }
        }
    }

    public bool IsServerSynchronized { get; set; }
    public bool IsGoogleSynchronized { get; protected set; }
    public abstract String ServerProgress { get; }
    public bool IsDirty { get; set; }
    public string Name { get { return Profile.name; } }
    public abstract bool HasContent { get; }

    /// <summary>
    /// The as cast gives null when the profile is not a T, leaving Profile null.
    /// </summary>
    public void Init(AchievementProfileBase profile) {
        Profile = profile as T;
    }

    public void SynchronizeWithGoogle(Action<bool> callback) {
        // Reports false, without contacting Google, for a handler already reported, not yet
        // arrived or lacking a GoogleId.
        if (IsGoogleSynchronized || !IsArrived || string.IsNullOrEmpty(Profile.GoogleId)) {
            callback.UseCallback(false);
            return;
        }
        GooglePlayNetwork gpn = SocialNetworkManager.GooglePlayController as GooglePlayNetwork;
        if (gpn == null || !gpn.IsLoggedIn) {
            callback.UseCallback(false);
            return;
        }
        gpn.ReportProgress(
            Profile.GoogleId,
            cbParam => {
                // ReportProgress signals success with a null argument; anything else counts as
                // failure and leaves IsGoogleSynchronized false.
                if (cbParam != null) {
                    callback.UseCallback(false);
                    return;
                }
                IsGoogleSynchronized = true;
                // Marked dirty so a later OnLevelComplete in the controller also flags it for a
                // server commit.
                IsDirty = true;
                callback.UseCallback(true);
            });
    }

    public virtual void CheckArrive() {
    }

    public virtual void OnLevelComplete()
    {
    }

    protected AchievementHandlerBase() { }

    /// <summary>
    /// Writes the name and the three flags; bool.ToString gives True or False, which ParseBool
    /// reads back. Virtual, so a handler can add attributes of its own.
    /// </summary>
    public virtual XmlNode CreateNode(XmlDocument document) {
        XmlElement elem = document.CreateElement("Achievement");
        XmlAttribute nameAttr = document.CreateAttribute("Name");
        nameAttr.Value = Name;
        XmlAttribute isArrivedAttr = document.CreateAttribute("IsArrived");
        isArrivedAttr.Value = IsArrived.ToString();
        XmlAttribute isGoogleSynchronizedAttr = document.CreateAttribute("IsGoogleSynchronized");
        isGoogleSynchronizedAttr.Value = IsGoogleSynchronized.ToString();
        XmlAttribute isServerSynchronizedAttr = document.CreateAttribute("IsServerSynchronized");
        isServerSynchronizedAttr.Value = IsServerSynchronized.ToString();
        elem.Attributes.Append(nameAttr);
        elem.Attributes.Append(isArrivedAttr);
        elem.Attributes.Append(isGoogleSynchronizedAttr);
        elem.Attributes.Append(isServerSynchronizedAttr);
        return elem;
    }

    public virtual void ReadNode(XmlNode node) {
        if (node == null || node.Attributes == null) {
            return;
        }
        // Sets the field directly, so restoring an arrival skips the setter's dirty and unsynced
        // marking; IsDirty is then cleared because the state matches the file.
        _isArrived = ParseBool(node, "IsArrived");
        IsGoogleSynchronized = ParseBool(node, "IsGoogleSynchronized");
        IsServerSynchronized = ParseBool(node, "IsServerSynchronized");
        IsDirty = false;
    }

    public static bool ParseBool(XmlNode node, string attributeName) {
        if (node == null || node.Attributes == null) {
            return false;
        }
        XmlAttribute attrValue = node.Attributes[attributeName];
        bool v;
        // Values that do not parse as a bool read as false.
        return bool.TryParse(attrValue.Value, out v) && v;
    }

    public abstract void MergeServerProgress(string progress);
    public virtual void OnCriticalDeath() {
    }

    public virtual void OnEnemyKilled(Unit killer, Unit opponent, Projectile projectile)
    {
    }

    public virtual void OnLevelStarted() {
    }

    public virtual void OnSkillOppened() {
    }

    public virtual void OnTutorialComplete() {
    }

    public virtual void OnCharacterMissed() {
    }

    public virtual void OnCharacterKilled() {
    }

    public virtual void OnBreakLevelAndRestart() {
    }

    public virtual void OnBuffStarted(AbstractBuff buff) {
    }

    public virtual void OnBuffStopped(AbstractBuff buff) {
    }

    public virtual void OnInstantKill(Unit victim) {
    }

    public virtual void OnInteractiveObjectDestoyed(IInteractiveObject interactiveObject) {
    }

    /// <summary>
    /// Sends this handler's arrival and progress to the server on its own, with no request when it
    /// is already synchronized; error text in the reply leaves it unsynchronized and reports false.
    /// </summary>
    public virtual void UploadProgress(Action<bool> result) {
        if (IsServerSynchronized) {
            result.UseCallback(true);
            return;
        }
        if (Profile == null || Profile.Id == 0) {
            result.UseCallback(false);
            return;
        }
        IPlayerProfile currentPlayer = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
        if (currentPlayer == null || currentPlayer.InternalNetworkId == 0) {
            result.UseCallback(false);
            return;
        }
        XmlRpcHandler.SendRequest(
            new SetAchievementRequest {
                AchievementId = Profile.Id,
                UserId = currentPlayer.InternalNetworkId,
                IsArrived = IsArrived,
                Progress = ServerProgress
            },
            info => {
                if (!string.IsNullOrEmpty(info.ErrorMessage) || !string.IsNullOrEmpty(info.Response.Error)) {
                    result.UseCallback(false);
                    return;
                }
                IsServerSynchronized = true;
                result.UseCallback(true);
            });
    }

    public void DownloadProgress(Action<bool> result) {
        // An arrived handler is treated as current without asking the server.
        if (IsArrived) {
            IsServerSynchronized = true;
            result.UseCallback(true);
            return;
        }
        // Cleared before the request, so any failure below leaves the handler marked stale.
        IsServerSynchronized = false;
        IPlayerProfile currentPlayer = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
        if (currentPlayer == null || currentPlayer.InternalNetworkId == 0 || Profile == null || Profile.Id == 0) {
            result.UseCallback(false);
            return;
        }
        XmlRpcHandler.SendRequest(
            new GetAchievementRequest {
                AchievementId = Profile.Id,
                UserId = currentPlayer.InternalNetworkId
            },
            info => {
                if (!string.IsNullOrEmpty(info.ErrorMessage) ||
                    !string.IsNullOrEmpty(info.Response.Error) ||
                    !(info.Response is GetAchievementResponse))
                {
                    result.UseCallback(false);
                    return;
                }
                IsServerSynchronized = true;
                GetAchievementResponse getAchievementResponse = info.Response as GetAchievementResponse;
                IsArrived |= getAchievementResponse.IsArrived;
                MergeServerProgress(getAchievementResponse.Progress);
                result.UseCallback(true);
            });
    }

    /// <summary>
    /// Splits on semicolons and keeps only entries that parse as ints. Example: "3;;7;x" gives [3,
    /// 7], and an empty string gives an empty list.
    /// </summary>
    public static List<int> ParseIntSequence(string data) {
        List<int> result = new List<int>(3);
        string[] levelIds = data.Split(';');
        foreach (string levelIdStr in levelIds.Where(x => !string.IsNullOrEmpty(x))) {
            int levelId = 0;
            if (int.TryParse(levelIdStr, out levelId)) {
                result.Add(levelId);
            }
        }
        return result;
    }

    /// <summary>
    /// Inverse of ParseIntSequence: [3, 7] becomes "3;7", and no items give an empty string.
    /// </summary>
    public static string CreateSequencedData<T0>(IEnumerable<T0> data) {
        string result = string.Empty;
        foreach (T0 levelId in data) {
            if (result != string.Empty) {
                result += ";";
            }
            result += levelId.ToString();
        }
        return result;
    }

    /// <summary>
    /// Merges a numeric server value into counter, keeping the larger. Example: local 3 and server
    /// "5" give 5, marked synchronized; local 7 and server "5" keep 7, marked unsynchronized so the
    /// controller uploads it. Equal or unparsable input changes nothing. CheckArrive then tests the
    /// merged count.
    /// </summary>
    protected void MergeCounter(string mergeData, ref int counter) {
        int mergeCount = 0;
        if (!int.TryParse(mergeData, out mergeCount) || counter == mergeCount) {
            return;
        }
        IsServerSynchronized = counter < mergeCount;
        counter = Mathf.Max(counter, mergeCount);
        CheckArrive();
    }
}
