/*
 * Declares one callback that reports a network type together with its new state.
 */
using UnityEngine;

public interface ILoginStateListener
{
	void OnNetworkStateChanged(SocialNetworkManager.NetworkType networkType, SocialNetworkManager.NetworkState networkState);
}
