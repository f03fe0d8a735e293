/*
 * Represents a Google Play friend created with only its id, name and image. SyncProfile asks the
 * game server for the matching internal user id and reports whether it was found. The image
 * download and level score calls return null and 0 through their callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePlayFriend : IFriendProfile
{
	public GooglePlayFriend(string id, string name, Texture2D image)
	{
		SocialNetworkId = id;
		Name = name;
		ProfileImage = image;
		Debug.Log(String.Format("[Google play friend] {0}:{1}", id, name));
	}

	public string SocialNetworkId { get; private set; }
	public int InternalNetworkId { get; private set; }
	public string Name { get; private set; }
	public string PictureUrl { get; private set; }
	public Texture2D ProfileImage { get; private set; }
	public List<IIncomeGameMessage> IncomeMessagess { get; private set; }
	public int Score { get; private set; }
	public int LastLevelId { get; private set; }
	
	/// <summary>
	/// An empty id fails without sending a request; a transport error, a wrong response type or a
	/// server error also reports false and leaves InternalNetworkId unchanged.
	/// </summary>
	public void SyncProfile(Action<bool> result)
	{
		if (string.IsNullOrEmpty(SocialNetworkId))
		{
			result.UseCallback(false);
			return;
		}

		XmlRpcHandler.SendRequest(new GetUserIdGPRequest() { GooglePlayUserId = SocialNetworkId }, info =>
		{
			if (!string.IsNullOrEmpty(info.ErrorMessage) ||
				!(info.Response is GetUserIdGPResponse) ||
				!string.IsNullOrEmpty(info.Response.Error))
			{
				result.UseCallback(false);
				return;
			}

			InternalNetworkId = (info.Response as GetUserIdGPResponse).UserId;
			
			result.UseCallback(true);
		});
	}

	public void DownloadProfileImage(Action<Texture2D> result)
	{
		result.UseCallback(null);
	}

	public void GetLevelScore(int levelId, Action<int> result)
	{
		result.UseCallback(0);
	}

}
