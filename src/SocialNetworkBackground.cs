/*
 * Shows one social network button's login state. The State setter and Update both call
 * UpdateSprite. It maps LoggedOut, LoggedIn and LoggingIn to whether the spinner counter shows and
 * whether the activated look is used. While logging in, Update also spins the counter by
 * CounterRotationSpeed degrees per second.
 */
using UnityEngine;

public class SocialNetworkBackground : MonoBehaviour
{
    public bool HideWhenActivated;
    public float CounterRotationSpeed = 360;
    public string ActivatedSpriteName;
    public GameObject ActivatedClickObject;
    public GameObject Counter;
    public GameObject IconObject;
    public UISprite BackgroundSprite;
    private SocialNetworkManager.NetworkState _state;
    private string _normalSpriteName;

    // Use this for initialization
    void Start()
    {
        // Captures the sprite set in the scene as the normal look that SetActivated restores; this
        // must happen before UpdateSprite can swap sprites.
        _normalSpriteName = BackgroundSprite.spriteName;
        UpdateSprite();
    }

    public SocialNetworkManager.NetworkState State
    {
        get { return _state; }
        set
        {
            if (value == _state)
            {
                return;
            }
            _state = value;
            UpdateSprite();
        }
    }

    private void UpdateSprite()
    {
        switch (_state)
        {
            case SocialNetworkManager.NetworkState.LoggedOut:
                SetCounter(false);
                SetActivated(false);
                break;
            case SocialNetworkManager.NetworkState.LoggedIn:
                SetCounter(false);
                SetActivated(true);
                break;
            case SocialNetworkManager.NetworkState.LoggingIn:
                SetCounter(true);
                SetActivated(false);
                break;
        }
    }

    void SetCounter(bool on)
    {
        // Acts only on a real change, so the counter's rotation is reset once each time it appears
        // or hides, and the icon is shown exactly when the counter is not.
        if (Counter != null && NGUITools.GetActive(Counter) != on)
        {
            NGUITools.SetActive(Counter, on);
            Counter.transform.localRotation = Quaternion.identity;
            NGUITools.SetActive(IconObject, !on);
        }            
    }

    void SetActivated(bool on)
    {
        // With HideWhenActivated set, a logged-in state deactivates this whole object.
        NGUITools.SetActive(gameObject, !(on && HideWhenActivated));

        BackgroundSprite.spriteName = (on) ? ActivatedSpriteName : _normalSpriteName;

        if (ActivatedClickObject != null)
        {
            NGUITools.SetActive(ActivatedClickObject, on);
        }
    }
	// Update is called once per frame
	void Update () {
        UpdateSprite();

        if (State == SocialNetworkManager.NetworkState.LoggingIn && Counter != null && NGUITools.GetActive(Counter))
        {
            Counter.transform.localRotation *= Quaternion.Euler(0, 0, CounterRotationSpeed * Time.deltaTime);
        }
	}
}
