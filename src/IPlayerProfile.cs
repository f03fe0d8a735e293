/*
 * Declares a player's profile: settable social and internal network ids; read-only name, score,
 * lives, image, friend list and network details; save, load and rename methods that return bool;
 * and SyncInternalNetworkId, whose callback receives an IPlayerProfile.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public interface IPlayerProfile
{
	string						SocialNetworkId					{ get; set; }
	int							InternalNetworkId				{ get; set; }
	string						Name							{ get; }
	string						NetworkName						{ get; }
	int							Score							{ get; }
	int							LivesCount						{get;	}
	Texture2D					ProfileImage					{ get; }
	List<IFriendProfile>		Friends							{ get; }

	ISocialNetwork	ParentSocialNetwork					{ get; }
    SocialNetworkManager.NetworkType    NetworkType     { get; }
	string							FacebookId					{ get; }
	string							GoogleId					{ get; }
	
	
	bool SaveData		();
	bool LoadData		();
	bool Rename			(string newName);
	void SyncInternalNetworkId(Action<IPlayerProfile> callback);
}
