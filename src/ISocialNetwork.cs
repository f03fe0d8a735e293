/*
 * Declares the contract for a social network backend. It exposes the current player, its network
 * name and type, and login state. It also has capability flags that callers can test before using
 * a feature, and operations that report their outcome through a callback taking
 * SocilaNetworkCallbackParams.
 */
using System;
using System.Collections.Generic;

public interface ISocialNetwork
{
	IPlayerProfile CurrentPlayer { get; }
	/// <summary>
	/// Capability flags that pair with operations below, such as IsCanInviteFriends with
	/// InviteFriends and IsCanPostScore with PublishScores.
	/// </summary>
	bool IsCanInviteFriends { get; }
	bool IsCanSendToWall { get; }
	bool IsHasLeaderBoard { get; }
	bool IsCanGetScore { get; }
	bool IsCanPostScore { get; }
	string NetworkName { get; }
	bool IsLoggedIn { get; }
	/// <summary>
	/// Separate from IsLoggedIn, so a login still in progress can be told apart from a finished
	/// one.
	/// </summary>
	bool IsLoggingIn { get; }
	SocialNetworkManager.NetworkType NetworkType { get; }

	void Login(Action<SocilaNetworkCallbackParams> callback);
	void Logout(Action<SocilaNetworkCallbackParams> callback);
	void SavePlayerData(Action<SocilaNetworkCallbackParams> callback);
	void LoadPlayerData(Action<SocilaNetworkCallbackParams> callback);
	void InviteFriends(Action<SocilaNetworkCallbackParams> callback);
	void PostToWall(IWallData wallData, Action<SocilaNetworkCallbackParams> callback);
	void FillPlayerData(Action<SocilaNetworkCallbackParams> callback);
	void FillFriends(Action<SocilaNetworkCallbackParams> callback);
	void StartLoginSequence(Action<SocilaNetworkCallbackParams> callback);
	void PublishScores(int score, int lastLevelId, int lives, Action<SocilaNetworkCallbackParams> callback);
	void AskForLive(Action<SocilaNetworkCallbackParams> callback);
    void AskForKeys(Action<SocilaNetworkCallbackParams> callback);
    /// <summary>
    /// Unlike the other operations, this takes the callback first, followed by strings to exclude.
    /// </summary>
    void InviteToGame(Action<SocilaNetworkCallbackParams> callback, IEnumerable<string> exclude);
    /// <summary>
    /// These two calls take no callback and return nothing.
    /// </summary>
    void ShowAchievementsUI();
    void ShowLeaderBoardUI();
}
