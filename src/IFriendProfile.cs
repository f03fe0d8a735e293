/*
 * Declares a friend's read-only profile data, including incoming messages, score and last level.
 * It also declares three asynchronous calls that deliver a success flag, a Texture2D or a level
 * score through callbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public interface IFriendProfile
{
	string				SocialNetworkId					{ get; }
	int					InternalNetworkId				{ get; }
	string				Name							{ get; }
	Texture2D			ProfileImage					{ get; }
	List<IIncomeGameMessage> IncomeMessagess		{ get; }
	int					Score							{ get; }
	int					LastLevelId						{ get; }
	
	void SyncProfile(Action<bool>	result);
	void DownloadProfileImage(Action<Texture2D>	result);
	void GetLevelScore(int levelId, Action<int> result);
}
