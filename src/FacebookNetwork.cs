/*
 * Implements the social network interface on top of the Facebook SDK: logging in, loading the
 * player and the friends who have the app installed, posting feed stories, sending app requests
 * and publishing scores. A login runs FB.Init when needed, then FB.Login, then LoadPlayerData,
 * which builds the player profile and hands the same callback on to FillFriends. FillFriends
 * reports LoggedIn to SocialNetworkManager and starts draining the queue of actions that were
 * requested while a login was in progress. Calls that need a session either queue themselves,
 * start a login and retry when its callback gets null, or fail through their callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.MiniJSON;
using UnityEngine;


public class FacebookNetwork : ISocialNetwork
{
	#region Fields

	/// <summary>
	/// Profile built by LoadPlayerData, replaced on each successful profile load and set to null by
	/// Logout; FillFriends and InviteToGame read its friend list, so they need it to have been set.
	/// </summary>
	private FacebookPlayerProfile _internalPlayer;
	/// <summary>
	/// Actions requested while a login was in progress, run one at a time in insertion order by
	/// IteratePostLoginAction; the front entry stays in the list while its action runs so its
	/// Callback can still be read when the action finishes.
	/// </summary>
	private readonly LinkedList<PostLoginActionInfo> _postLoginActions = new LinkedList<PostLoginActionInfo>();
	/// <summary>
	/// True while the front queued action has not yet called its continuation; stops
	/// IteratePostLoginAction from starting a second action at the same time.
	/// </summary>
	private bool _isPostLoginActionRunning;

	#region Callbacks
	private Action<SocilaNetworkCallbackParams> _loginCallbackWhileInit;
	#endregion

	private AskForKeyProfile _askForKeyProfile;
	private AskForLiveProfile _askForLiveProfile;
	private InviteFriendsProfile _inviteFriendsProfile;

	#endregion

	#region Constructor

	public FacebookNetwork()
	{
		Init();
	}

	#endregion

	#region Private

	/// <summary>
	/// Pairs a deferred action, which takes a completion callback, with the caller's callback that
	/// receives that action's result.
	/// </summary>
	private struct PostLoginActionInfo
	{
		public Action<Action<SocilaNetworkCallbackParams>> PostloginAction;
		public Action<SocilaNetworkCallbackParams> Callback;
	}

	#endregion

	#region ISocialNetwork

	public IPlayerProfile CurrentPlayer { get { return _internalPlayer; } }
	public bool IsCanInviteFriends { get { return true; } }
	public bool IsCanSendToWall { get { return true; } }
	public bool IsHasLeaderBoard { get { return true; } }
	public bool IsCanGetScore { get { return false; } }
	public bool IsCanPostScore { get { return false; } }
	public string NetworkName { get { return "Facebook"; } }
	public bool IsLoggedIn { get { return FB.IsLoggedIn; } }
	public bool IsInitialized { get { return FB.IsInitialized; } }
	/// <summary>
	/// Set when Login starts an SDK login and cleared when the SDK login result arrives, on Logout,
	/// or when Login finds a session already open; while it is set, AskForLive and AskForKeys queue
	/// themselves instead of starting another login.
	/// </summary>
	public bool IsLoggingIn { get; private set; }
	public SocialNetworkManager.NetworkType NetworkType { get { return SocialNetworkManager.NetworkType.Facebook; } }
	/// <summary>
	/// Set by AskForLive and AskForKeys when they queue during a login; OnInitComplete reads it to
	/// decide whether to log in again.
	/// </summary>
	public bool LoginAfterInit { get; private set; }

	/// <summary>
	/// Loads the three dialog configurations from Resources; a profile that fails to load stays
	/// null, and the method that uses it then reports an error through its callback.
	/// </summary>
	public void Init()
	{
		_askForKeyProfile = Resources.Load<AskForKeyProfile>("DesignData/SocialNetworkConfig/FacebookConfig/AskForKeyProfile");
		_askForLiveProfile = Resources.Load<AskForLiveProfile>("DesignData/SocialNetworkConfig/FacebookConfig/AskForLiveProfile");
		_inviteFriendsProfile = Resources.Load<InviteFriendsProfile>("DesignData/SocialNetworkConfig/FacebookConfig/InviteFriendsProfile");
	}

	/// <summary>
	/// With an open session it skips the SDK login and goes straight to loading the player data and
	/// friends; otherwise it clears the stored instant-login flag, reports LoggingIn and runs
	/// FB.Init first if the SDK is not initialized yet.
	/// </summary>
	public void Login(Action<SocilaNetworkCallbackParams> callback)
	{
		if (IsLoggedIn)
		{
			IsLoggingIn = false;
			FillPlayerData(callback);
		    SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.Facebook,
		        SocialNetworkManager.NetworkState.LoggedIn);
		}
		else
		{
			SocialNetworkManager.StoreFacebookInstantState(false);

			SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.Facebook, SocialNetworkManager.NetworkState.LoggingIn);

			IsLoggingIn = true;

			if (!IsInitialized)
			{
				FB.Init(() =>
				        {
					        // When InGameData exists, the login is delayed 0.1 seconds through a
					        // coroutine running on it; otherwise it starts at once inside the init
					        // callback.
					        if (InGameData.Instance == null)
					        {
						        InternalLogin(callback);
					        }
					        else
					        {
						        InGameData.Instance.StartCoroutine(WaitForLogin(0.1f, callback));
					        }
				        });
			}
			else
			{
				InternalLogin(callback);
			}
		}
	}

	/// <summary>
	/// Coroutine that waits delay seconds of scaled game time before starting the login.
	/// </summary>
	private IEnumerator WaitForLogin(float delay, Action<SocilaNetworkCallbackParams> callback)
	{
		yield return new WaitForSeconds(delay);
		InternalLogin(callback);
	}

	/// <summary>
	/// Asks for public profile, email and friends permissions. If the SDK is still not initialized,
	/// the callback gets an error and IsLoggingIn stays set.
	/// </summary>
	private void InternalLogin(Action<SocilaNetworkCallbackParams> callback)
	{
		if (!IsInitialized)
		{
			var cbres = new SocilaNetworkCallbackParams();
			cbres.Error = "Login Error";
			cbres.Message = "Cannot initialize Facebook";
			callback.UseCallback(cbres);
			return;
		}

		FB.Login("public_profile,email,user_friends", result =>
		{
			IsLoggingIn = false;
			
			var cbres = new SocilaNetworkCallbackParams();
			// The login counts as valid only if the SDK reports a session and the JSON reply
			// parses to a dictionary holding an is_logged_in entry.
			var dict = Json.Deserialize(result.Text) as IDictionary;
			if (!FB.IsLoggedIn || dict == null || !dict.Contains("is_logged_in"))
			{
                SocialNetworkManager.StoreFacebookInstantState(false);
				cbres.Error = "Login Error";
				cbres.Message = "Wrong incoming data";
				callback.UseCallback(cbres);
			    SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.Facebook,
			        SocialNetworkManager.NetworkState.LoggedOut);
			}
			else
			{
				// The cast expects is_logged_in to have been parsed as a JSON boolean.
				bool loggedIn = (bool)dict["is_logged_in"];

				if (!loggedIn)
				{
					cbres.Error = "Login Error";
					cbres.Message = "Login has been cancelled";
					callback.UseCallback(cbres);
                    SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.Facebook, SocialNetworkManager.NetworkState.LoggedOut);
				}
				else
				{
					if (result.Error != string.Empty)
					{
						cbres.Error = result.Error;
						cbres.Message = result.Text;
					}

                    // Success records the instant-login flag and continues into loading the player
                    // data, which ends by reporting LoggedIn.
                    SocialNetworkManager.StoreFacebookInstantState(true);

					FillPlayerData(callback);
				}
			}
		});
	}

	/// <summary>
	/// Starts the loading chain after a login: LoadPlayerData builds the profile and then calls
	/// FillFriends, which passes the callback on to SocialNetworkManager.OnNetworkStateChanged.
	/// </summary>
	public void FillPlayerData(Action<SocilaNetworkCallbackParams> callback)
	{
		LoadPlayerData(callback);
	}

	/// <summary>
	/// Requests the friend list with the installed flag, name and picture, adds each installed
	/// friend to the current profile, and asks each one to sync, removing it again if the sync
	/// reports false. The score request and the queue drain start right after the friends request
	/// is sent, without waiting for its reply.
	/// </summary>
	public void FillFriends(Action<SocilaNetworkCallbackParams> callback)
	{
		FB.API("/me/friends?fields=installed,name,picture",
		       HttpMethod.GET,
			   result =>
			   {
				   var dict = Json.Deserialize(result.Text) as IDictionary;
				   // A reply without a data array still reports LoggedIn, so the login finishes
				   // without adding any friends.
				   if (dict == null || !dict.Contains("data") || !(dict["data"] is IEnumerable<object>))
				   {
					   SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.Facebook, SocialNetworkManager.NetworkState.LoggedIn, callback);
					   return;
				   }

				   var data = dict["data"] as IEnumerable<object>;

				   foreach (var dataDict in data)
				   {
					   var friendData = dataDict as IDictionary;
					   // Entries whose installed value is not a boolean true are skipped, so both
					   // installed:false and a missing flag leave that friend out.
					   if (friendData == null || !(friendData["installed"] is bool) || (bool)friendData["installed"] == false)
					   {
						   continue;
					   }

					   var name = (string)friendData["name"];
					   var id = (string)friendData["id"];
					   
					   // The avatar URL is read from picture.data.url; these casts expect that
					   // nesting to be present for installed friends.
					   var pic2 = (IDictionary)friendData["picture"];
					   var pic = (IDictionary)pic2["data"];
					   var avatarUrl = (string)pic["url"];
					   var friend = new FacebookFriend(id, name, avatarUrl);
					   // The friend is added before its sync result arrives, so the list can hold,
					   // for a while, friends that are later removed when their sync reports
					   // false.
					   _internalPlayer.AddFriend(friend);
					   friend.SyncProfile((res) =>
					   {
						   if (!res)
						   {
							   _internalPlayer.RemoveFriend(friend);
						   }
					   });
				   }

				   // This report does not wait for the sync callbacks, so a sync whose result
				   // arrives later can still remove a friend.
				   SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.Facebook, SocialNetworkManager.NetworkState.LoggedIn, callback);
			   });

			GetScores();
			
		IteratePostLoginAction();
	}
	
	/// <summary>
	/// Runs queued actions strictly one after another. It returns while an action is running or the
	/// queue is empty, drops entries that have no action, and otherwise starts the front action
	/// with a continuation that hands the result to the stored callback, removes the entry and
	/// moves on. Example: with AskForLive and then AskForKeys queued, AskForKeys starts only after
	/// AskForLive calls its continuation.
	/// </summary>
	private void IteratePostLoginAction()
	{
		if (_isPostLoginActionRunning || !_postLoginActions.Any())
		{
			return;
		}

		var postloginAction = _postLoginActions.First.Value.PostloginAction;

		if (postloginAction == null)
		{
			_postLoginActions.RemoveFirst();

			IteratePostLoginAction();
			return;
		}

		_isPostLoginActionRunning = true;
		// The entry is removed only inside the continuation, so First.Value still refers to this
		// action's entry when its result arrives.
		postloginAction(cbres =>
		                {
			                _isPostLoginActionRunning = false;
			                var callback = _postLoginActions.First.Value.Callback;

			                if (callback != null)
			                {
				                callback(cbres);
			                }

			                _postLoginActions.RemoveFirst();
			                IteratePostLoginAction();
			                return;
		                });
	}

	/// <summary>
	/// Requests the app's scores from the Graph API; the reply goes to OnScoresReceived.
	/// </summary>
	private void GetScores()
	{		
		FB.API(FB.AppId + "/scores", HttpMethod.GET, OnScoresReceived);
	}

	private void OnScoresReceived(FBResult result)
	{
		var dict = Json.Deserialize(result.Text) as IDictionary;
	}



	/// <summary>
	/// Clears the local profile and the login flag before closing the SDK session. It reports
	/// LoggedOut and passes the callback to the manager even when no session was open.
	/// </summary>
	public void Logout(Action<SocilaNetworkCallbackParams> callback)
	{
		IsLoggingIn = false;
		_internalPlayer = null;
		
		if (IsLoggedIn)
		{
			FB.Logout();
		}
		SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.Facebook, SocialNetworkManager.NetworkState.LoggedOut, callback);
	}

	public void SavePlayerData(Action<SocilaNetworkCallbackParams> callback)
	{

	}

	/// <summary>
	/// Requests the current user's id, name and picture. On success it builds a new
	/// FacebookPlayerProfile, replacing any earlier one, and continues into FillFriends with the
	/// same callback.
	/// </summary>
	public void LoadPlayerData(Action<SocilaNetworkCallbackParams> callback)
	{
		FB.API("/me?fields=id,name,picture", HttpMethod.GET, result =>
		{
			if (result.Error != null && callback != null)
			{
				var cbres = new SocilaNetworkCallbackParams { Error = result.Error, Message = result.Text };
				callback(cbres);
			}
			else
			{
				var dict = Json.Deserialize(result.Text) as IDictionary;
				// ParsePicture returns an empty string when the picture object lacks data.url, and
				// the profile then gets an empty picture URL.
				_internalPlayer = new FacebookPlayerProfile(this, dict["id"].ToString(), dict["name"].ToString(), ParsePicture(dict["picture"]));
				_internalPlayer.LoadData();

				FillFriends(callback);
			}
		});
	}

	public void InviteFriends(Action<SocilaNetworkCallbackParams> callback)
	{
	}

	public void PostToWall(IWallData wallData, Action<SocilaNetworkCallbackParams> callback)
	{
	}

	#region Event handlers

	/// <summary>
	/// Runs Login again with the stored callback when a queued action has set LoginAfterInit.
	/// </summary>
	private void OnInitComplete()
	{
		if (LoginAfterInit)
		{
			Login(_loginCallbackWhileInit);
		}
	}

	private void OnGameHidden(bool soleArg)
	{
	}
	#endregion

	#region Login sequence signals
	/// <summary>
	/// Single exit of the login sequence: hands the result to the callback saved by
	/// StartLoginSequence, if there is one.
	/// </summary>
	private void OnSequenceLoginCallback(SocilaNetworkCallbackParams cbParams)
	{
		if (_sequenceLoginCallback != null)
		{
			_sequenceLoginCallback(cbParams);
		}
	}
	#endregion
	#endregion

	/// <summary>
	/// Saves the caller's callback, then either reports success with null at once when a session is
	/// open, or logs in and continues through OnSequenceLoggedIn. A second call before the first
	/// one finishes replaces the saved callback, so only the latest caller is notified.
	/// </summary>
	public void StartLoginSequence(Action<SocilaNetworkCallbackParams> callback)
	{
		_sequenceLoginCallback = callback;

		if (IsLoggedIn)
		{
			OnSequenceLoginCallback(null);
			return;
		}

		Login(OnSequenceLoggedIn);
	}

	/// <summary>
	/// Fails at once through the callback when no session is open. Otherwise it posts the score,
	/// and the callback gets null on success or the Graph error and reply text.
	/// </summary>
	public void PublishScores(int score, int lastLevelId, int lives, Action<SocilaNetworkCallbackParams> callback)
	{
		if (!IsLoggedIn)
		{
			if (callback != null)
			{
				var cbres = new SocilaNetworkCallbackParams { Error = "FB is not logged in" };
				callback(cbres);
			}
			return;
		}
		
		// The callback is kept in a field, so a second call made before the first reply arrives
		// replaces it, and both replies then go to the newer callback.
		_publishScoresCallback = callback;
		var args = new Dictionary<string, string> { { "score", score.ToString() } };
		
		FB.API("/me/scores", HttpMethod.POST, result =>
		{
			if (result.Error != null)
			{
				if (_publishScoresCallback != null)
				{
					var cbres = new SocilaNetworkCallbackParams { Error = result.Error, Message = result.Text };
					_publishScoresCallback(cbres);
				}
				return;
			}
			
			if (_publishScoresCallback != null)
			{
				_publishScoresCallback(null);
			}
		}, args);
	}

	#region Sequence login handlers
	/// <summary>
	/// Callback of the current login sequence; each StartLoginSequence overwrites it.
	/// </summary>
	private Action<SocilaNetworkCallbackParams> _sequenceLoginCallback;
	private Action<SocilaNetworkCallbackParams> _publishScoresCallback;

	private void OnSequenceLoggedIn(SocilaNetworkCallbackParams callback)
	{
		// Login already loads the player data and friends, so on success they are not loaded again.
		if ((callback != null && callback.Error != null) || _internalPlayer != null)
		{
			OnSequenceLoginCallback(callback);
		}
		else
		{
			LoadPlayerData(OnSequencePlayerDataLoaded);
		}
	}

	/// <summary>
	/// Stops the sequence on a profile error; otherwise it loads the friends and ends the sequence
	/// with whatever FillFriends passes back.
	/// </summary>
	private void OnSequencePlayerDataLoaded(SocilaNetworkCallbackParams callback)
	{
		if (callback != null && callback.Error != null)
		{
			OnSequenceLoginCallback(callback);
		}
		else
		{
			FillFriends(LoadSequenceFriends);
		}
	}

	private void LoadSequenceFriends(SocilaNetworkCallbackParams callback)
	{
		OnSequenceLoginCallback(callback);
	}
	#endregion 

	#region Static parsers

	/// <summary>
	/// Extracts data.url from a Graph picture object, so {data:{url:U}} gives U; input that is not
	/// a dictionary, or a key missing at either level, gives an empty string.
	/// </summary>
	public static string ParsePicture(object data)
	{
		var dictionary = data as IDictionary;

		if (dictionary == null || !dictionary.Contains("data"))
		{
			return string.Empty;
		}

		var dataDictionary = dictionary["data"] as IDictionary;

		if (dataDictionary == null || !dataDictionary.Contains("url"))
		{
			return string.Empty;
		}

		return dataDictionary["url"].ToString();
	}
	#endregion 

	private void OnHideUnity(bool isGameShown)
	{
	}
	
	/// <summary>
	/// Posts a feed story built from the AskForLive profile. Without a session it either queues
	/// itself behind the running login or starts a login and retries when the login callback gets
	/// null, passing any non-null login result straight to the callback. The callback gets null on
	/// success and an error with the reply text otherwise; with a null callback the result is
	/// dropped.
	/// </summary>
	public void AskForLive(Action<SocilaNetworkCallbackParams> callback)
	{
		if (_askForLiveProfile == null || !_askForLiveProfile.IsValid)
		{
			if (callback != null)
			{
				var cbres = new SocilaNetworkCallbackParams();
				cbres.Error = "AskForLive error";
				cbres.Message = "AskForLiveProfile is wrong or doesn't exist";
				callback(cbres);
			}
			return;
		}
		
		if (!IsLoggedIn)
		{
			if (IsLoggingIn)
			{
				// The queued entry runs when FillFriends drains the queue after the pending login
				// has loaded the player.
				LoginAfterInit = true;

				var info = new PostLoginActionInfo();
				info.PostloginAction = AskForLive;
				info.Callback = callback;
				_postLoginActions.AddLast(info);
			}
			else
			{
				Login(cbParams =>
				      {
					      if (cbParams != null)
					      {
						      if (callback != null)
						      {
				                  callback(cbParams);
						      }
					      }
					      else
					      {
					      	AskForLive(callback);
					      }
				      });
			}
			return;
		}

	    FB.Feed(string.Empty,
	        _askForLiveProfile.Link,
	        _askForLiveProfile.LinkName,
	        _askForLiveProfile.LinkCaption,
	        _askForLiveProfile.LinkDescription,
	        _askForLiveProfile.PicureUrl,
	        string.Empty,
	        string.Empty,
	        string.Empty,
	        string.Empty,
	        new Dictionary<string, string[]>(),
	        result =>
	        {
	            if (callback == null)
	            {
	                return;
	            }
	            SocilaNetworkCallbackParams cbres = null;
	            if (!string.IsNullOrEmpty(result.Error))
	            {
	                cbres = new SocilaNetworkCallbackParams();
	                cbres.Error = result.Error;
	                cbres.Message = result.Text;
	            }

	            callback(cbres);
	        });
	}
	
	/// <summary>
	/// Follows the same profile check, queue-or-login step and feed flow as AskForLive, using the
	/// AskForKey profile.
	/// </summary>
	public void AskForKeys(Action<SocilaNetworkCallbackParams> callback)
	{
		if (_askForKeyProfile == null || !_askForKeyProfile.IsValid)
		{
			if (callback != null)
			{
				var cbres = new SocilaNetworkCallbackParams();
				cbres.Error = "AskForKey error";
				cbres.Message = "AskForKeyProfile is wrong or doesn't exist";
				callback(cbres);
			}
			return;
		}
		
		if (!IsLoggedIn)
		{
			if (IsLoggingIn)
			{
				LoginAfterInit = true;

				var info = new PostLoginActionInfo();
				info.PostloginAction = AskForKeys;
				info.Callback = callback;
				_postLoginActions.AddLast(info);
			}
			else
			{
				Login(cbParams =>
				      {
					      if (cbParams != null)
					      {
						      return;
					      }
					      AskForKeys(callback);
				      });
			}
			return;
		}

	    FB.Feed(string.Empty,
	        _askForKeyProfile.Link,
	        _askForKeyProfile.LinkName,
	        _askForKeyProfile.LinkCaption,
	        _askForKeyProfile.LinkDescription,
	        _askForKeyProfile.PicureUrl,
	        string.Empty,
	        string.Empty,
	        string.Empty,
	        string.Empty,
	        new Dictionary<string, string[]>(),
	        result =>
	        {
	            if (callback == null)
	            {
	                return;
	            }
	            SocilaNetworkCallbackParams cbres = null;
	            if (!string.IsNullOrEmpty(result.Error))
	            {
	                cbres = new SocilaNetworkCallbackParams();
	                cbres.Error = result.Error;
	                cbres.Message = result.Text;
	            }

	            callback(cbres);
	        });
	}
	
	/// <summary>
	/// Opens an app request dialog for inviting friends. It fails at once while a login is in
	/// progress instead of queuing. On success the callback receives an InviteFriendsCallback
	/// listing the chosen recipient ids, and a reply without a to array is reported as Cancelled.
	/// </summary>
	public void InviteToGame(Action<SocilaNetworkCallbackParams> callback, IEnumerable<string> exclude)
	{
		if (_inviteFriendsProfile == null || !_inviteFriendsProfile.IsValid)
		{
			var cbres = new SocilaNetworkCallbackParams();
			cbres.Error = "InviteToGame error";
			cbres.Message = "InviteFriendsProfile is not valid or doesn't exist";
			callback.UseCallback(cbres);
			return;
		}
		
		if (!IsLoggedIn)
		{
			if (IsLoggingIn)
			{
				var cbres = new SocilaNetworkCallbackParams();
				cbres.Error = "InviteToGame error";
				cbres.Message = "Facebook is logging in now";
				callback.UseCallback(cbres);
			}
			else
			{
				Login(cbParams =>
				      {
					      if (cbParams != null)
					      {
						      return;
					      }
					      InviteToGame(callback, exclude);
				      });	
			}
			return;
		}

		// keys, that already sended
		var invitedFriends = new HashSet<string>();
		if (InGameData.Instance != null && InGameData.Instance.Progress != null)
		{
			var playerProgress = InGameData.Instance.Progress.FirstPlayerProgress;
			if (playerProgress != null)
			{
				invitedFriends.UnionWith(playerProgress.InvitedFacebookFriendsIds);
			}
		}

		// active FB app users, that already invited
		var installedFriends = _internalPlayer.Friends;
		// Example: installed friends {a,b}, stored invites {c} and exclude {b,d} give the excluded
		// set {a,b,c,d}, with the duplicate b kept only once.
		var playingFriends = new HashSet<string>(installedFriends.Select(x => x.SocialNetworkId));
		playingFriends.UnionWith(invitedFriends);

		// friends, that already send gift
		if (exclude != null)
		{
			playingFriends.UnionWith(exclude);
		}

		// final excluded array
		var excludedIds = playingFriends.Any() ? playingFriends.ToArray() : null;
		
		// excludedIds is null when nothing is excluded, rather than an empty array.
		FB.AppRequest(Localization.Get(_inviteFriendsProfile.Message),
			null,
			null,
			excludedIds,
			null,
			string.Empty,
			Localization.Get(_inviteFriendsProfile.WindowTitle),
			res =>
			{
				if (!string.IsNullOrEmpty(res.Error))
				{
					var cbres = new SocilaNetworkCallbackParams();
					cbres.Error = res.Error;
					cbres.Message = res.Text;
					callback.UseCallback(cbres);
				}
				else
				{
					var dict = MiniJSON.Json.Deserialize(res.Text) as IDictionary;
					if (dict == null || !dict.Contains("to") || !(dict["to"] is IEnumerable<object>))
					{
						var cbres = new SocilaNetworkCallbackParams();
						cbres.Error = "InviteToGame error";
						cbres.Message = "Cancelled";
						callback.UseCallback(cbres);
					}
					else
					{
						// Entries of to that are not strings become null in this list.
						var friendsToInvite = (dict["to"] as IEnumerable<object>)
							.Select(x => x as string)
							.ToList();

						var cbres = new InviteFriendsCallback();
						cbres.InvitedIds = friendsToInvite;
						callback.UseCallback(cbres);
					}
				}
			});
	}
	
	public void ShowAchievementsUI()
	{
	}
	
	public void ShowLeaderBoardUI()
	{
	}
	
}
