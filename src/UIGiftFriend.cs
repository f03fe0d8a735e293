/*
 * A friend row that reports each toggle change as the friend's network id plus the new state. It
 * is skipped without a profile, and the event's empty default means no null check is needed.
 */
using UnityEngine;

public class UIGiftFriend : MonoBehaviour
{
	public UILabel Name;
	public UIToggle Selector;
	public UITexture Avatar;
	public IFriendProfile FriendProfile;
	public event System.Action<int, bool> OnFriendPressed = (int friendId, bool isToggled)=>{};

	public void OnToggle(bool value)
	{
		if(FriendProfile != null)
		{
			OnFriendPressed(FriendProfile.InternalNetworkId, value);
		}
	}
}
