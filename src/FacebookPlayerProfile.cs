/*
 * Holds the signed-in Facebook player's profile: id, name, avatar and the friend list that
 * FacebookNetwork fills. Setting a new picture URL starts an avatar download that fills
 * ProfileImage when it completes. SyncInternalNetworkId looks up the game server user id from the
 * Facebook id and then the linked Google Play id, and calls back with the profile whether or not
 * either lookup succeeds.
 */
using System;
using System.Collections.Generic;

public class FacebookPlayerProfile : IPlayerProfile
{
	#region Fields

	private string _pictureUrl;
    private readonly List<IFriendProfile> _friends = new List<IFriendProfile>();

	#endregion

	#region Constructor

	public FacebookPlayerProfile(ISocialNetwork parentSocialNetwork)
	{
		ParentSocialNetwork = parentSocialNetwork;
	}

	public FacebookPlayerProfile(ISocialNetwork parentSocialNetwork, string id, string name, string pictureUrl)
		: this(parentSocialNetwork)
	{
		// 0 marks an id not yet synced with the game server, as it does after a sync that found none.
		InternalNetworkId = 0;
		this.SocialNetworkId = id;
		Name = name;
		PictureUrl = pictureUrl;
	}

	#endregion

	#region IPlayerProfile

	public string SocialNetworkId { get; set; }
	public int InternalNetworkId { get; set; }
	public string Name { get; private set; }
	public string NetworkName { get { return ParentSocialNetwork.NetworkName; } }
	public ISocialNetwork ParentSocialNetwork { get; private set; }

    public int Score { get; private set; }
    public int LivesCount { get; private set; }
    public UnityEngine.Texture2D ProfileImage{ get; private set; }
    public List<IFriendProfile> Friends { get { return _friends; } }
	public SocialNetworkManager.NetworkType NetworkType { get { return ParentSocialNetwork.NetworkType; } }

	public string FacebookId
	{
		get { return SocialNetworkId; }
	}

	public string GoogleId
	{
		get; private set;
	}

	/// <summary>
	/// Setting the same URL again does nothing; a new URL starts a download whose result replaces
	/// ProfileImage later.
	/// </summary>
	public string PictureUrl
	{
		get { return _pictureUrl; }
		private set
		{
			if (_pictureUrl == value)
				return;

			AvatarDownloader.Download(value, res => { ProfileImage = res;});
			_pictureUrl = value;
		}
	}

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
	#endregion 
	
	/// <summary>
	/// Resets both ids first, so a failed lookup leaves InternalNetworkId at 0 and GoogleId empty.
	/// The Google Play lookup runs only after the server id is found, and if it fails the server id
	/// is kept.
	/// </summary>
	public void SyncInternalNetworkId(Action<IPlayerProfile> callback)
	{
		InternalNetworkId = 0;
		GoogleId = string.Empty;

		// An empty Facebook id skips both requests.
		if (this.SocialNetworkId == string.Empty)
		{
			if (callback != null)
			{
				callback(this);
			}
			return;
		}

		var request = new GetUserIdFBRequest {FacebookUserId = SocialNetworkId};
		XmlRpcHandler.SendRequest(request, cbInfo =>
		{
			if (cbInfo.ErrorMessage != null || !(cbInfo.Response is GetUserIdFBResponse) ||
				!string.IsNullOrEmpty(cbInfo.Response.Error))
			{
				if (callback != null)
				{
					callback(this);
				}
			}
			else
			{
				InternalNetworkId = (cbInfo.Response as GetUserIdFBResponse).UserId;

				var request1 = new FindUserGPRequest {UserId = InternalNetworkId};
				XmlRpcHandler.SendRequest(request1, gpcbInfo =>
				{
					if (gpcbInfo.ErrorMessage == null && (gpcbInfo.Response is FindUserGPResponse) &&
						string.IsNullOrEmpty(gpcbInfo.Response.Error))
					{
						GoogleId = (gpcbInfo.Response as FindUserGPResponse).GooglePlayUserId;
					}

					if (callback != null) callback(this);
				});
			}
		});
	}
	
	/// <summary>
	/// Friends are stored as IFriendProfile; RemoveFriend removes the first entry equal to the
	/// given friend.
	/// </summary>
	public void AddFriend(FacebookFriend friend)
    {
        _friends.Add(friend);
    }

    public void RemoveFriend(FacebookFriend friend)
    {
        _friends.Remove(friend);
    }
}
