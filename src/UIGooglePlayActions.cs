/*
 * Buttons for the Google Play leaderboard, achievements and logout. The open/close button swaps
 * its sprite between ActivatedSpriteName and the sprite captured in Start.
 */
using UnityEngine;

public class UIGooglePlayActions : MonoBehaviour {

    
public string ActivatedSpriteName;
public UISprite HideShowButtonSprite;
private string _normalSpriteName;
    // Use this for initialization
    void Start()
    {
        _normalSpriteName = HideShowButtonSprite.spriteName;
    }

    public void HighScoresClick()
    {
        SocialNetworkManager.GooglePlayController.ShowLeaderBoardUI();
    }

    public void AchievementsClick()
    {
        SocialNetworkManager.GooglePlayController.ShowAchievementsUI();
    }

    public void OpenCloseClick()
    {
        // For example, a button starting on sprite "a" shows the activated sprite after one click
        // and "a" again after the next.
        HideShowButtonSprite.spriteName = HideShowButtonSprite.spriteName == ActivatedSpriteName ? _normalSpriteName : ActivatedSpriteName;
    }

	public void LogoutClick()
	{
		// The login state is stored in the callback, whatever the result.
		SocialNetworkManager.GooglePlayController.Logout((res)=>{
			SocialNetworkManager.StoreGooglePlayLoginState();
		});
	}

}
