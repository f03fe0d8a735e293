/*
 * Coordinates three social network controllers (the internal game server, Facebook and Google
 * Play) behind one lazily created singleton, with one slot per NetworkType in each of its arrays.
 * Log-ins reach OnNetworkStateChanged, which records the state, notifies listeners, syncs the
 * player's internal id and then, in OnPlayerSynced, either checks and downloads server progress
 * for the internal account or compares and links the Facebook or Google Play account with it. In
 * the other direction, PublishGlobalScore and ReportProgress push unsynchronized level scores one
 * request at a time, then skills, then save progress locally. Log-in flags kept in PlayerPrefs let
 * Init restore the external log-ins at start-up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class SocialNetworkManager
{
    /// <summary>
    /// The values are array indices: GooglePlay is last, so (int)GooglePlay + 1 gives the size 3 of
    /// every per-network array, and the literal indices 0, 1 and 2 used in CheckGooglePlayer and
    /// CheckFacebookPlayer follow this order.
    /// </summary>
    public enum NetworkType
    {
        InternalNetwork,
        Facebook,
        GooglePlay,
    }

    public enum NetworkState
    {
        LoggedOut,
        LoggingIn,
        LoggedIn,
    }

    /// <summary>
    /// Created on first access to Instance.
    /// </summary>
    private static SocialNetworkManager _instance;
    /// <summary>
    /// Static, so the controllers are shared by every caller; each slot stays null until its
    /// controller property is first read.
    /// </summary>
    private static readonly ISocialNetwork[] SocialNetworks = new ISocialNetwork[(int) NetworkType.GooglePlay + 1];

    /// <summary>
    /// Written only by OnNetworkStateChanged; the NetworkStates property returns this array itself,
    /// so callers see later changes.
    /// </summary>
    private readonly NetworkState[] _networkStates = new NetworkState[(int) NetworkType.GooglePlay + 1];

    /// <summary>
    /// The profile from the last sync of each network, stored by OnPlayerSynced; the account checks
    /// compare slots 0, 1 and 2, and FindFriendById searches their friend lists.
    /// </summary>
    private readonly IPlayerProfile[] _socialNetworkProfiles = new IPlayerProfile[(int) NetworkType.GooglePlay + 1];
    /// <summary>
    /// A set, so a listener added twice is still notified once per state change.
    /// </summary>
    private readonly HashSet<ILoginStateListener> _loginStateListeners = new HashSet<ILoginStateListener>();

    /// <summary>
    /// True while a chain of level-progress requests runs; a ReportProgress call made meanwhile
    /// returns at once through its callback instead of starting a second chain.
    /// </summary>
    private bool _isProgressReporting = false;
    /// <summary>
    /// Index of the request in flight; ReportProgress sends item 0 itself.
    /// </summary>
    private int _reportingIdx = 0;
    /// <summary>
    /// The requests of the current chain; OnLevelProgressReported sends them in order and clears
    /// the list when the chain ends.
    /// </summary>
    private readonly List<SetLevelProgressRequest> _reportRequests = new List<SetLevelProgressRequest>();

    public NetworkState[] NetworkStates
    {
        get { return _networkStates; }
    }

    /// <summary>
    /// Internal profile from the previous internal sync; CheckProgress gets it as the old player,
    /// so a switch to another account clears the old account's local progress.
    /// </summary>
    private IPlayerProfile _prevInternalPlayerProfile;

    public static SocialNetworkManager Instance
    {
        get { return _instance ?? (_instance = new SocialNetworkManager()); }
    }

    public static ISocialNetwork InternalSocialNetworkController
    {
        get
        {
            // Reading the property creates the controller on first use, so a network's slot is
            // filled only after some code has asked for it.
            return SocialNetworks[(int)NetworkType.InternalNetwork] ?? 
                (SocialNetworks[(int) NetworkType.InternalNetwork] = new InternalSocialNetwork());
        }
    }

    public static ISocialNetwork FacebookController
    {
        get
        {
            return SocialNetworks[(int) NetworkType.Facebook] ??
                (SocialNetworks[(int) NetworkType.Facebook] = new FacebookNetwork());
        }
    }

    public static ISocialNetwork GooglePlayController
    {
        get
        {
            return SocialNetworks[(int) NetworkType.GooglePlay] ??
                (SocialNetworks[(int) NetworkType.GooglePlay] = new GooglePlayNetwork());
        }
    }

    public void PublishGlobalScore(int score, int lastLevelId, int lives)
    {
        // The game server keeps the score and last level (SetProgress) and the level scores and
        // skills (ReportProgress) that a new device downloads.
        InternalSocialNetworkController.PublishScores(score, lastLevelId, lives, LogError);
        // Errors from the reporting chain are only logged; nothing waits for it to finish.
        ReportProgress(LogError);
        // Google Play gets the scores only while logged in; the internal server gets them in every
        // case.
        if (GooglePlayController.IsLoggedIn)
        {
            GooglePlayController.PublishScores(score, lastLevelId, lives, LogError);
        }
    }

    /// <summary>
    /// Collects the current player's levels not yet marked synchronized and sends one
    /// SetLevelProgressRequest per level, one after another through OnLevelProgressReported, then
    /// reports skills and saves progress. With no unsynchronized levels it goes straight to the
    /// skills step, and that path does not save progress.
    /// </summary>
    public void ReportProgress(Action<SocilaNetworkCallbackParams> callback, SocilaNetworkCallbackParams cbParams = null )
    {
        // Nothing is queued: the caller's callback runs with its own cbParams and the levels wait
        // for the next call.
        if (_isProgressReporting || InGameData.Instance == null)
        {
            callback.UseCallback(cbParams);
            return;
        }

        var currentPlayer = InternalSocialNetworkController.CurrentPlayer as InternalPlayerProfile;
        // Reporting needs an internal account with a non-zero id and a local progress entry keyed
        // by its SocialNetworkId.
        if (currentPlayer == null || currentPlayer.InternalNetworkId == 0 || !InGameData.Instance.Progress.PlayersProgress.ContainsKey(currentPlayer.SocialNetworkId))
        {
            callback.UseCallback(cbParams);
            return;
        }

        var playerProgress = InGameData.Instance.Progress.PlayersProgress[currentPlayer.SocialNetworkId];
        var notReportedLevels =
            playerProgress.Progress.Where(x => !x.Value.IsSynchronized).Select(x => x.Value).ToList();

        _reportRequests.Clear();
        foreach (var progressData in notReportedLevels)
        {
            var lvl = InGameData.Instance.Progress.GetLevelIdxByName(progressData.LevelName);
            // A level index of 0 is treated as an unknown level name and is left out of the
            // report.
            if(lvl == 0) continue;

            var request = new SetLevelProgressRequest
            {
                UserId = currentPlayer.InternalNetworkId,
                LevelId = lvl,
                LevelScore = progressData.Score
            };

            _reportRequests.Add(request);
        }

        if (!_reportRequests.Any())
        {
            ReportSkillsProgress(callback, cbParams);
            return;
        }
        
        // The flag and index are set before the first send, so a call arriving while the response
        // is awaited finds the flag set.
        _isProgressReporting = true;
        _reportingIdx = 0;
        //At least 1 request presents, so it's safe
        XmlRpcHandler.SendRequest(_reportRequests[0],
            info => OnLevelProgressReported(info, playerProgress, callback, cbParams));

    }

    /// <summary>
    /// Sends every skill not yet synchronized in one SetSkillsRequest and, on success, marks each
    /// of them through UnlockSkill(skill, true). The callback runs on success and on failure alike,
    /// so a failed report only leaves the skills unsynchronized for the next attempt.
    /// </summary>
    private void ReportSkillsProgress(Action<SocilaNetworkCallbackParams> callback, SocilaNetworkCallbackParams cbParams = null)
    {
        var currentPlayer = InternalSocialNetworkController.CurrentPlayer;
        // Same preconditions as ReportProgress: game data, an internal player with a non-zero id,
        // and a local progress entry.
        if (InGameData.Instance == null ||
            currentPlayer == null ||
            currentPlayer.InternalNetworkId == 0 ||
            !InGameData.Instance.Progress.PlayersProgress.ContainsKey(currentPlayer.SocialNetworkId))
        {
            callback.UseCallback(cbParams);
            return;
        }

        var playerProgress = InGameData.Instance.Progress.PlayersProgress[currentPlayer.SocialNetworkId];
        // The list is taken before sending, so only skills that were actually in the request get
        // marked afterwards.
        var skills = playerProgress.NonSynchronizedSkills.ToList();
        if (!skills.Any())
        {
            callback.UseCallback(cbParams);
            return;
        }

        var request = new SetSkillsRequest
        {
            UserId = currentPlayer.InternalNetworkId,
            Skills = skills.Select(x => (object)x)
        };
        XmlRpcHandler.SendRequest(request, info =>
        {
            // Success needs an empty transport error, a response with no error, and the request
            // still being a SetSkillsRequest.
            if (string.IsNullOrEmpty(info.ErrorMessage) &&
               info.Response != null &&
               string.IsNullOrEmpty(info.Response.Error) &&
               info.Request is SetSkillsRequest)
            {
                foreach (var skill in skills)
                {
                    playerProgress.UnlockSkill(skill, true);
                }
            }

            callback.UseCallback(cbParams);
        });
    }

    /// <summary>
    /// Handles one response of the level chain. On success it maps the level index back to its name
    /// and marks that level synchronized; on failure the level stays unsynchronized and is sent
    /// again by a later ReportProgress. Either way the index advances and the next request is sent,
    /// until the list is exhausted.
    /// </summary>
    private void OnLevelProgressReported(RequestResponseInfo info, PlayerProgress playerProgress, Action<SocilaNetworkCallbackParams> callback, SocilaNetworkCallbackParams cbParams = null)
    {
        if (string.IsNullOrEmpty(info.ErrorMessage) &&
            string.IsNullOrEmpty(info.Response.Error))
        {
            // The level is taken from the echoed request, not from the loop state, so each
            // response marks the level it answered.
            var req = info.Request as SetLevelProgressRequest;
            if (req != null)
            {
                var levelName = InGameData.Instance.Progress.GetLevelNameByIdx(req.LevelId);
                Debug.Log("OnLevelProgressReported: " + levelName + " is synchronized");
                if (playerProgress.Progress.ContainsKey(levelName))
                {
                    playerProgress.Progress[levelName].IsSynchronized = true;
                }
            }
        }

        // For example, with 3 requests the index goes 0→1 here and request 1 is sent; once it
        // reaches 3, the chain ends and the flag is cleared before the skills step.
        if (++_reportingIdx >= _reportRequests.Count)
        {
            _reportRequests.Clear();
            // The flag is cleared before the skills step, so a ReportProgress call from a later
            // callback can start a new chain.
            _isProgressReporting = false;

            // After the skills step, progress is saved and the caller's callback receives the
            // parameters the skills step passed on.
            ReportSkillsProgress((cbInfo) =>
            {
                InGameData.Instance.Progress.SaveProgress(res => callback.UseCallback(cbInfo));
            }, cbParams);

            return;
        }

        XmlRpcHandler.SendRequest(_reportRequests[_reportingIdx],
            info1 => OnLevelProgressReported(info1, playerProgress, callback, cbParams));
    }

    /// <summary>
    /// Used where a failure needs no handling: a null result means no error, anything else is
    /// written to the log.
    /// </summary>
    private static void LogError(SocilaNetworkCallbackParams cbParams)
    {
        if (cbParams == null) return;

        Debug.Log(string.Format("[Social network error] {0}: {1}", cbParams.Error, cbParams.Message));
    }

    /// <summary>
    /// Logs back in to the networks whose PlayerPrefs flags are set, Google Play first. If
    /// Global.Instance already exists, the method returns without calling the callback. The
    /// callback gets the result of the last log-in attempted.
    /// </summary>
    public void RestoreLoginState(Action<SocilaNetworkCallbackParams> callback, SocilaNetworkCallbackParams cbParams = null)
    {
        if (Global.Instance != null) return;
        
        //first check google play login
        if (PlayerPrefs.GetInt("LoggedToGooglePlay", 0) == 1)
        {
            GooglePlayController.Login(
                (gcb) => 
                {

                    // Facebook is tried after Google Play only if its flag is set and
                    // Global.Instance is still null at that point.
                    if (PlayerPrefs.GetInt("LoggedToFacebook", 0) != 0 && Global.Instance == null)
                    {

                        FacebookController.Login(
                            (fcb) =>
                            {
                                callback.UseCallback(fcb);
                            });
                    }
                    else
                    {
                        callback.UseCallback(gcb);
                    }
                });
        }
        else if (PlayerPrefs.GetInt("LoggedToFacebook", 0) != 0)
        {
            FacebookController.Login(
                (fcb) =>
                {
                    // Rewrites the Facebook flag from the actual log-in state, so a restore that
                    // failed clears the flag.
                    StoreLoginState();
                    callback.UseCallback(fcb);
                });
        }
        else
        {
            callback.UseCallback(cbParams);
        }
    }

    /// <summary>
    /// Downloads level data for the index range when startLevelIdx is below lastLevelIdx, then the
    /// opened skills, then saves progress and calls back. Equal indices skip the level request and
    /// fetch only skills; a range with lastLevelIdx below startLevelIdx downloads nothing.
    /// </summary>
    private void DownloadProgress(int startLevelIdx, int lastLevelIdx, Action<SocilaNetworkCallbackParams> callback, SocilaNetworkCallbackParams cbParams = null)
    {
        if (InGameData.Instance == null || lastLevelIdx < startLevelIdx ||             
            InternalSocialNetworkController.CurrentPlayer == null ||  
            InternalSocialNetworkController.CurrentPlayer.InternalNetworkId == 0)
        {
            callback.UseCallback(cbParams);
            return;
        }

        var userId = InternalSocialNetworkController.CurrentPlayer.InternalNetworkId;

        if (startLevelIdx < lastLevelIdx)
        {
            //Load levels progress
            var getLevelsProgressRequest = new GetRangeLevelsProgressRequest
            {
                UserId = userId,
                LevelFrom = startLevelIdx,
                LevelTo = lastLevelIdx
            };

            XmlRpcHandler.SendRequest(getLevelsProgressRequest, (info) =>
            {
                var resp = info.Response as GetRangeLevelsProgressResponse;
                // A failed or empty level response is ignored, and the chain still goes on to the
                // skills.
                if (info.NoErrors && resp != null && resp.LevelsData.Any())
                {
                    foreach (var keyValue in resp.LevelsData)
                    {
                        InGameData.Instance.Progress.SetCurrenPlayerLevelProgress(keyValue.Key, keyValue.Value, true);
                    }
                }

                DownloadOppenedSkills(snParams =>
                {
                    InGameData.Instance.Progress.SaveProgress(res => callback.UseCallback(snParams));
                }, cbParams);


            });
        }
        else
        {
            DownloadOppenedSkills(snParams =>
              {
                  InGameData.Instance.Progress.SaveProgress(res => callback.UseCallback(snParams));
              }, cbParams);
        }
    }

    /// <summary>
    /// Replaces the local skill set with the server's for the current internal account.
    /// </summary>
    private void DownloadOppenedSkills(Action<SocilaNetworkCallbackParams> callback, SocilaNetworkCallbackParams cbParams = null)
    {
        var player = InternalSocialNetworkController.CurrentPlayer;
        if (InGameData.Instance == null || player == null || player.InternalNetworkId == 0)
        {
            callback.UseCallback(cbParams);
            return;
        }

        if (InGameData.Instance.Progress.PlayersProgress.ContainsKey(player.SocialNetworkId))
        {
            // The local skills are cleared before the request is sent, so this happens whether or
            // not the download succeeds.
            InGameData.Instance.Progress.PlayersProgress[player.SocialNetworkId].ClearSkills();
        }

        var req = new GetSkillsRequest { UserId = player.InternalNetworkId };

        XmlRpcHandler.SendRequest(req, (info) =>
        {
            var resp = info.Response as GetSkillsResponse;
            if (!string.IsNullOrEmpty(info.ErrorMessage) ||
                resp == null ||
                !string.IsNullOrEmpty(info.Response.Error) ||
                !(info.Request is GetSkillsRequest))
            {
                callback.UseCallback(cbParams);
                return;
            }

            var playerProgress = InGameData.Instance.Progress.PlayersProgress[player.SocialNetworkId];
            // Null entries in the server's list are skipped.
            foreach (var skill in resp.Skills.Where(x => x != null))
            {
                playerProgress.UnlockSkill(skill, true);
            }

            callback.UseCallback(cbParams);
        });


    }

    /// <summary>
    /// Fetches the server's last level and key count and downloads the levels the device lacks. The
    /// starting level is the player's LastLevelId, or 0 if the account changed or forceFetch is
    /// set. Example: locally 5 and on the server 9 gives DownloadProgress(5, 9); with forceFetch it
    /// gives DownloadProgress(0, 9).
    /// </summary>
    private void CheckProgress(IPlayerProfile oldPlayer, Action<SocilaNetworkCallbackParams> callback, SocilaNetworkCallbackParams cbParams = null, bool forceFetch = false)
    {
        var player = InternalSocialNetworkController.CurrentPlayer as InternalPlayerProfile;
        if (InGameData.Instance == null || player == null || player.InternalNetworkId == 0)
        {
            callback.UseCallback(cbParams);
            return;
        }

        // Captured before the request, because the response handler overwrites player.LastLevelId
        // before the comparison below.
        var lastLevelId = player.LastLevelId;
        // On an account switch the old player's local progress is dropped and an empty entry is
        // created for the new one, so all levels are downloaded again.
        if (oldPlayer != null && oldPlayer.InternalNetworkId != InternalSocialNetworkController.CurrentPlayer.InternalNetworkId)
        {
            InGameData.Instance.Progress.ClearProgress(oldPlayer.SocialNetworkId);
            InGameData.Instance.Progress.CreateEmptyProgress(InternalSocialNetworkController.CurrentPlayer.SocialNetworkId);
            lastLevelId = 0;
        }

        if (forceFetch)
        {
            lastLevelId = 0;
        }


        var req = new GetProgressRequest { UserId = player.InternalNetworkId };

        XmlRpcHandler.SendRequest(req, (info) =>
        {
            if (!string.IsNullOrEmpty(info.ErrorMessage) ||
                info.Response == null ||
                !string.IsNullOrEmpty(info.Response.Error) ||
                !(info.Response is GetProgressResponse))
            {
                // Progress is saved when there was no previous player or the account changed; for
                // the same account only the callback runs.
                if(oldPlayer == null ||
                   (oldPlayer.InternalNetworkId != player.InternalNetworkId &&
                    InGameData.Instance != null))
                {
                    InGameData.Instance.Progress.SaveProgress(res => callback.UseCallback(cbParams));
                }
                else
                {
                    callback.UseCallback(cbParams);
                }

                return;
            }

            var resp = (GetProgressResponse)info.Response;
            player.LastLevelId = resp.LastLevelId;
            player.KeysCount = resp.Keys;
            if (InGameData.Instance.Progress.PlayersProgress.ContainsKey(player.SocialNetworkId))
            {
                InGameData.Instance.Progress.PlayersProgress[player.SocialNetworkId].LastLevelId = resp.LastLevelId;
            }

            // DownloadProgress handles saving and the callback itself on this path.
            if (resp.LastLevelId > lastLevelId)
            {
                DownloadProgress(lastLevelId, resp.LastLevelId, callback, cbParams);
            }
            else if (oldPlayer == null ||
                (oldPlayer.InternalNetworkId != player.InternalNetworkId &&
                 InGameData.Instance != null))
            {
                InGameData.Instance.Progress.SaveProgress(res => callback.UseCallback(cbParams));
            }
            else
            {
                callback.UseCallback(cbParams);
            }
        });
    }

    /// <summary>
    /// Only the Facebook flag is stored here; Google Play has its own method.
    /// </summary>
    public static void StoreLoginState()
    {
        StoreFacebookInstantState(FacebookController.IsLoggedIn);
    }

    public static void StoreGooglePlayLoginState()
    {
        PlayerPrefs.SetInt("LoggedToGooglePlay", GooglePlayController.IsLoggedIn ? 1 : 0);
        // Saving at once keeps the flag if the app is killed before PlayerPrefs would otherwise be
        // written.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// RestoreLoginState treats any non-zero value as logged in.
    /// </summary>
    public static void StoreFacebookInstantState(bool loggedIn)
    {
        PlayerPrefs.SetInt("LoggedToFacebook", loggedIn ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void OnNetworkStateChanged(NetworkType networkType, NetworkState networkState, Action<SocilaNetworkCallbackParams> callback = null)
    {
        Debug.Log("~~~ OnNetworkStateChanged(" + networkType + ", " + networkState + ")");

        // State and listeners are updated before the account sync, so listeners learn of a log-in
        // before its progress is checked.
        _networkStates[(int)networkType] = networkState;
        foreach (var stateListener in _loginStateListeners)
        {
            stateListener.OnNetworkStateChanged(networkType, networkState);
        }

        // A log-in is followed by the player's sync with the game server, and the callback waits
        // for it.
        var network = SocialNetworks[(int)networkType];
        // The controller slot can be null if its property was never read; then no sync starts.
        if (networkState == NetworkState.LoggedIn && network != null && network.CurrentPlayer != null)
        {
            network.CurrentPlayer.SyncInternalNetworkId(player => OnPlayerSynced(player, callback));
            return;
        }

        // States other than LoggedIn, or a network without a current player, finish at once with
        // null parameters.
        callback.UseCallback(null);
    }

    public void AddLoginStateListener(ILoginStateListener listener)
    {
        _loginStateListeners.Add(listener);
    }

    public void RemoveLoginStateListener(ILoginStateListener listener)
    {
        _loginStateListeners.Remove(listener);
    }

    /// <summary>
    /// Start-up order: internal log-in, then the restore of external log-ins, then a progress
    /// download for an account with no local data. The internal log-in's result is not passed on.
    /// </summary>
    public void Init(Action<SocilaNetworkCallbackParams> callback)
    {
        //login to internal network
        InternalSocialNetworkController.Login((cb) =>
        {
            //restore logins to facebook and google play, then the progress of an account new to this device
            RestoreLoginState(rcb => CheckAndRestoreProgress(callback, rcb));
        });
    }

    /// <summary>
    /// Acts only for an internal account with a non-zero id that has no local progress entry. It
    /// creates an empty entry and runs CheckProgress with forceFetch, so every level from 0 up to
    /// the server's last level is downloaded. The profile is passed as its own old player, so
    /// nothing is cleared.
    /// </summary>
    private void CheckAndRestoreProgress(Action<SocilaNetworkCallbackParams> callback, SocilaNetworkCallbackParams cbParams)
    {
        var cProfile = InternalSocialNetworkController.CurrentPlayer;
        if (cProfile == null || 
            cProfile.InternalNetworkId == 0 ||
            InGameData.Instance == null ||
            InGameData.Instance.Progress.PlayersProgress.ContainsKey(cProfile.SocialNetworkId))
        {
            callback.UseCallback(cbParams);
            return;
        }

        InGameData.Instance.Progress.CreateEmptyProgress(cProfile.SocialNetworkId);
        CheckProgress(cProfile, callback, cbParams, forceFetch: true);


    }

    /// <summary>
    /// A null player ends here without calling the callback.
    /// </summary>
    private void OnPlayerSynced(IPlayerProfile player, Action<SocilaNetworkCallbackParams> callback)
    {
        if (player == null) return;
        Debug.Log("=== OnPlayerSynced: " + player.NetworkType);
        Debug.Log("=== Player: " + player.InternalNetworkId + " " + player.FacebookId + " " + player.GoogleId);

        _socialNetworkProfiles[(int)player.NetworkType] = player;

        switch (player.NetworkType)
        {
            case NetworkType.InternalNetwork:
                // On the first internal sync the player is its own previous profile, so
                // CheckProgress does not treat it as an account switch.
                _prevInternalPlayerProfile = _prevInternalPlayerProfile ?? player;

                CheckProgress(_prevInternalPlayerProfile, (sncb) =>
                {
                    player.SaveData();
                    callback.UseCallback(sncb);
                });

                // Updated right after CheckProgress starts, so the next internal sync compares
                // against this profile.
                _prevInternalPlayerProfile = player;

                break;
            case NetworkType.GooglePlay:
                CheckGooglePlayer(callback);
                break;
            case NetworkType.Facebook:
                CheckFacebookPlayer(callback);
                break;
        }
    }

    /// <summary>
    /// Compares the Google Play profile's internal id with the internal account's. Matching ids
    /// finish at once. A Google account with no internal id, while the internal account has an
    /// empty GoogleId, is linked. Otherwise, when the main menu exists, the internal network logs
    /// in again as the Google account's user and Facebook is logged out. If neither case applies,
    /// the callback is not called.
    /// </summary>
    private void CheckGooglePlayer(Action<SocilaNetworkCallbackParams> callback)
    {
        Debug.Log("=== CheckGooglePlayer");
        var internalPlayer = _socialNetworkProfiles[0];
        var googlePlyer = _socialNetworkProfiles[2];
        if (internalPlayer == null || googlePlyer == null || string.IsNullOrEmpty(googlePlyer.SocialNetworkId) || internalPlayer.InternalNetworkId == 0)
        {
            Debug.Log("=== G: CheckGooglePlayer failed");

            // Failure is reported with Error set to "Error", which LogError and other handlers
            // treat as a failure.
            if (callback != null)
            {
                var cbParams = new SocilaNetworkCallbackParams();
                cbParams.Error = "Error";
                cbParams.Message = "CheckGooglePlayer failed";
                callback(cbParams);
            }
            
            return;
        }

        if (internalPlayer.InternalNetworkId == googlePlyer.InternalNetworkId)
        {
            Debug.Log("=== G: Already linked");
            callback.UseCallback(null);
            return;
        }

        if (googlePlyer.InternalNetworkId == 0 && internalPlayer.GoogleId == string.Empty)
        {
            Debug.Log("=== G: New google player");

            var req = new SetUserIdGPRequest()
            {
                UserId = internalPlayer.InternalNetworkId, 
                SocialNetworkId = googlePlyer.SocialNetworkId
            };

            // The link response is ignored and the callback runs without waiting for it.
            XmlRpcHandler.SendRequest(req, (linkInfo) =>
            {
            });

            callback.UseCallback(null);

            return;
        }

        var menuController = MainMenuController.Instance;
        // Both the re-login and the Facebook log-out are given the caller's callback.
        if (menuController != null && googlePlyer.InternalNetworkId != internalPlayer.InternalNetworkId)
        {
            Debug.Log("=== G: Both users are exist");
            ((InternalSocialNetwork) InternalSocialNetworkController).Relogin(googlePlyer.InternalNetworkId, callback);
            FacebookController.Logout(callback);
        }
    }

    /// <summary>
    /// Same checks as CheckGooglePlayer, using slot 1. When both accounts exist, the internal
    /// network logs in again as the Facebook account's user and Google Play is logged out instead.
    /// </summary>
    private void CheckFacebookPlayer(Action<SocilaNetworkCallbackParams> callback)
    {
        var internalPlayer = _socialNetworkProfiles[0];
        var facebookPlayer = _socialNetworkProfiles[1];
        if (internalPlayer == null || facebookPlayer == null || string.IsNullOrEmpty(facebookPlayer.SocialNetworkId) || internalPlayer.InternalNetworkId == 0)
        {
            Debug.Log("=== F: CheckFacebookPlayer failed");

            if (callback != null)
            {
                var cbParams = new SocilaNetworkCallbackParams();
                cbParams.Error = "Error";
                cbParams.Message = "CheckFacebookPlayer failed";
                callback(cbParams);
            }

            return;
        }

        Debug.Log("=== F: internalPlayer: " + internalPlayer.InternalNetworkId);
        Debug.Log("=== F: facebookPlayer: " + facebookPlayer.InternalNetworkId);

        if (internalPlayer.InternalNetworkId == facebookPlayer.InternalNetworkId)
        {
            Debug.Log("=== F: Already linked");
            callback.UseCallback(null);
            return;
        }

        // Linking needs a Facebook account with no internal id and an internal account whose
        // FacebookId equals string.Empty.
        if (facebookPlayer.InternalNetworkId == 0 && internalPlayer.FacebookId == string.Empty)
        {
            Debug.Log("=== F: New facebook player");

            var req = new SetUserIdFBRequest()
            {
                UserId = internalPlayer.InternalNetworkId,
                SocialNetworkId = facebookPlayer.SocialNetworkId
            };

            XmlRpcHandler.SendRequest(req, (linkInfo) =>
            {
            });

            callback.UseCallback(null);

            return;
        }

        var menuController = MainMenuController.Instance;
        if (menuController != null && facebookPlayer.InternalNetworkId != internalPlayer.InternalNetworkId)
        {
            Debug.Log("=== F: Both users are exist");
            ((InternalSocialNetwork) InternalSocialNetworkController).Relogin(facebookPlayer.InternalNetworkId, callback);
            GooglePlayController.Logout(callback);
        }
    }

    /// <summary>
    /// Searches the friend lists of the synced profiles in NetworkType order and returns the first
    /// friend whose internal id matches, or null if there is none.
    /// </summary>
    public IFriendProfile FindFriendById(int id)
    {
        foreach (var profile in _socialNetworkProfiles.Where(x => x != null && x.Friends != null && x.Friends.Any()))
        {
            var friend = profile.Friends.FirstOrDefault(x => x.InternalNetworkId == id);
            if (friend != null) return friend;
        }

        return null;
    }

    public void OnApplicationQuit()
    {
        // Logs out of Facebook with no callback when the application quits.
        if (FacebookController.IsLoggedIn)
        {
            FacebookController.Logout(null);
        }
    }
}

/// <summary>
/// Result passed to every callback in this code. Both fields start empty, and handlers such as
/// LogError read a null instance as no error.
/// </summary>
public class SocilaNetworkCallbackParams
{
    public string Error = string.Empty;
    public string Message = string.Empty;


    /// <summary>
    /// Writes both fields to the log in one line.
    /// </summary>
    public void ShowDebugMessage()
    {
        Debug.Log("==== Error: " + Error + " Message: " + Message + " ====");
    }
}

/// <summary>
/// Adds the ids of invited friends to the result; the list starts empty.
/// </summary>
public class InviteFriendsCallback : SocilaNetworkCallbackParams
{
    public List<string> InvitedIds = new List<string>();
}
