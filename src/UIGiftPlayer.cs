/*
 * A row showing a gift's sender, whether the gift is a key or a life, and the amount as "x" plus
 * the number.
 */
using UnityEngine;

public class UIGiftPlayer: MonoBehaviour
{
	public UILabel Name;
	public UITexture Avatar;
	public string KeySpriteName;
	public string LifeSpriteName;

	[SerializeField]
	private UISprite _giftSprite;
	/// <summary>
	/// Read back from the sprite name, so it is true only while KeySpriteName is shown.
	/// </summary>
	public bool IsKeyGift
	{
		get
		{
			return _giftSprite.spriteName == KeySpriteName;
		}
		set
		{
			_giftSprite.spriteName = value? KeySpriteName: LifeSpriteName;
		}
	}

	[SerializeField]
	private UILabel _giftAmountLabel;

	private int _giftAmount;

	public int GiftAmount
	{
		set
		{
			_giftAmountLabel.text = "x" + value;
		}
	}
	
	/// <summary>
	/// A null friend gets a placeholder name and keeps the old avatar. Otherwise a cached image is
	/// used, or one is downloaded and applied only if it is non-null.
	/// </summary>
	public void SetGiftSenderInfo(IFriendProfile friend)
	{
		if(friend == null)
		{
			Name.text = "#Unknown friend";
			return;
		}

		Name.text = friend.Name;
		
		if(friend.ProfileImage != null)
		{
			Avatar.mainTexture = friend.ProfileImage;
		}
		else
		{
			friend.DownloadProfileImage((avatar)=>
			                            {
				if(avatar != null)
				{
					Avatar.mainTexture = avatar;
				}
			});
		}
	}
}
