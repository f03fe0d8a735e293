/*
 * Lists the gifts not yet acknowledged, one row per sender and gift type. Start hides the
 * template, then LoadGifts counts the gifts and destroys the old active rows. After a frame it
 * adds the rows, waits another frame and repositions the grid. OkClick closes the dialog and marks
 * the gifts as warned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIGiftRecievedPopupDialog : MonoBehaviour
{
	public GameObject PlayerPrefab;
	public UIGrid PlayerGrid;


	// Use this for initialization
	void Start ()
	{
		NGUITools.SetActive(PlayerPrefab, false);
        StartCoroutine(LoadGifts());
	}
	
	public void OkClick()
	{
		MainMenuController.Instance.HideDialog ();
		GiftController.Instance.MarkNonWarnedGifts();
	}

	IEnumerator LoadGifts()
	{
		var gifts = GiftController.Instance.NotWarnedGifts;
		// Counts per sender per type. For example, sender 7 sends two Key gifts and one Life gift,
		// giving {7: {Key: 2, Life: 1}}: one key row showing x2 and one life row showing x1.
		var giftsData = new Dictionary<int, Dictionary<Gift.GiftType, int>>();
		foreach(var gift in gifts)
		{
			if(!giftsData.ContainsKey(gift.SenderId))
			{
				giftsData[gift.SenderId] = new Dictionary<Gift.GiftType, int>();
			}
			if(!giftsData[gift.SenderId].ContainsKey(gift.Type))
			{
				giftsData[gift.SenderId][gift.Type] = 0;
			}
			giftsData[gift.SenderId][gift.Type]++;
		}

		//Clear table
		foreach(Transform child in PlayerGrid.transform)
		{
			// Inactive children are kept, so the template hidden in Start survives if it sits in
			// the grid.
			if(!child.gameObject.activeSelf) continue;
			Destroy (child.gameObject);
		}
		// Destroy takes effect at the end of the frame; waiting lets the old rows go before new
		// ones are added.
		yield return null;

		foreach(var giftData in giftsData)
		{
			var friend = SocialNetworkManager.Instance.FindFriendById(giftData.Key);
			foreach(var giftInfo in giftData.Value)
			{
				var go = NGUITools.AddChild(PlayerGrid.gameObject, PlayerPrefab);
				var uiFriend = go.GetComponent<UIGiftPlayer>();
				uiFriend.SetGiftSenderInfo(friend);
				uiFriend.IsKeyGift = giftInfo.Key == Gift.GiftType.Key;
				uiFriend.GiftAmount = giftInfo.Value;
				NGUITools.SetActive(go, true);
			}
		}

		yield return null;
		
		PlayerGrid.Reposition();
	}
}
