/*
 * Builds the list of friends who can be sent a gift and sends one gift type to the chosen friends.
 * Start hides the template entry and fills the grid. The rows come from the logged-in social
 * network player's friends, or are placeholders when no one is logged in. Each real row reports
 * its toggles to OnFriendToggled, which keeps _selectedFriends up to date. Every change to the
 * selection, the gift type or the sending state runs UpdateSendbutton, which decides whether the
 * send button is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class GiftsDialog : MonoBehaviour
{
    private const int COUNT_OF_FAKE_FRIENDS = 30;

    public UILabel Text;
    public UIToggle LivesToggle;
    public UIToggle KeysToggle;

    public UIGrid FriendsGrid;

    public UIButton SendButton;

    public GameObject FriendPrefab;

    /// <summary>
    /// True from a send request until its callback runs, which keeps the send button disabled in
    /// between.
    /// </summary>
    private bool _onGiftsSending;

    private Gift.GiftType _currentGiftType = Gift.GiftType.Live;
    /// <summary>
    /// Ids of the friends currently ticked; because it is a set, toggling the same id on twice
    /// leaves one entry.
    /// </summary>
    private readonly HashSet<int> _selectedFriends = new HashSet<int>();

    private void Start()
    {        
        // The template stays inactive, and the loaders skip inactive grid children when clearing,
        // so it survives while its clones are destroyed.
        NGUITools.SetActive(FriendPrefab, false);

        InitFriends();
    }

    private void InitFriends()
    {
        ISocialNetwork network = SocialNetworkManager.FacebookController;

        if (!network.IsLoggedIn)
        {
            StartCoroutine(LoadFriends(COUNT_OF_FAKE_FRIENDS));
            return;
        }

        StartCoroutine(LoadFriends(network.CurrentPlayer.Friends));
    }

    public void ToggleChanged()
    {
        // The keys toggle alone decides the type: on means key gifts, off means life gifts.
        bool lives = KeysToggle.value;

        _currentGiftType = lives ? Gift.GiftType.Key : Gift.GiftType.Live;
        Text.text = Localization.Get(lives ? "gifts_keys_text" : "gifts_lives_text");

        UpdateSendbutton();
    }

    private IEnumerator LoadFriends(IEnumerable<IFriendProfile> friends)
    {
        foreach (Transform child in FriendsGrid.transform)
        {
            if (!child.gameObject.activeSelf)
                continue;

            Destroy(child.gameObject);
        }

        // Destroy takes effect at the end of the frame, so waiting one frame removes the old rows
        // from the grid before new ones are added.
        yield return null;

        foreach (var friendProfile in friends)
        {
            GameObject go = FriendsGrid.gameObject.AddChild(FriendPrefab);
            UIGiftFriend friend = go.GetComponent<UIGiftFriend>();
            friend.Name.text = friendProfile.Name;
            friend.Selector.value = false;
            friend.OnFriendPressed += OnFriendToggled;
            friend.FriendProfile = friendProfile;
            NGUITools.SetActive(go, true);
            var avatar = friendProfile.ProfileImage;
            // A cached image is used directly; otherwise it is downloaded and applied when it
            // arrives, and a null result leaves the avatar unchanged.
            if (avatar == null)
            {
                friendProfile.DownloadProfileImage(
                res =>
                {
                    if (res == null)
                        return;
                    friend.Avatar.mainTexture = res;
                });
            }
            else
                friend.Avatar.mainTexture = friendProfile.ProfileImage;
        }

        yield return null;

        FriendsGrid.Reposition();
    }

    private IEnumerator LoadFriends(int count)
    {
        foreach (Transform child in FriendsGrid.transform)
        {
            if (!child.gameObject.activeSelf)
                continue;

            Destroy(child.gameObject);
        }

        yield return null;

        // Placeholder rows get only a name and no toggle handler, so they never enter the
        // selection.
        for (int i = 0; i < count; ++i)
        {
            var go = FriendsGrid.gameObject.AddChild(FriendPrefab);
            UIGiftFriend friend = go.GetComponent<UIGiftFriend>();
            friend.Name.text = "Friend " + i;
            friend.Selector.value = false;
            NGUITools.SetActive(go, true);
        }

        yield return null;

        FriendsGrid.Reposition();
    }

    public void Close()
    {
        MainMenuController.Instance.HideDialog();
    }

    public void OnSendGifts()
    {
        // Nothing is sent when the selection is empty or contains the id 0.
        if (!_selectedFriends.Any() || _selectedFriends.Any(x => x == 0))
            return;

        _onGiftsSending = true;
        UpdateSendbutton();

        GiftController.Instance.SendGifts(
            _selectedFriends,
            _currentGiftType,
            res =>
            {
                _onGiftsSending = false;
                UpdateSendbutton();
            }
            );
    }

    private void OnFriendToggled(int friendId, bool isToggled)
    {
        if (isToggled)
            _selectedFriends.Add(friendId);
        else
            _selectedFriends.Remove(friendId);

        UpdateSendbutton();
    }

    private void UpdateSendbutton()
    {
        if (GiftController.Instance == null || SendButton == null)
            return;

        if (!_selectedFriends.Any())
        {
            SendButton.isEnabled = false;
            return;
        }

        if (_onGiftsSending)
        {
            SendButton.isEnabled = false;
            return;
        }

        // With a selection and no send in progress, the button is enabled only if CheckSentGifts
        // returns true for every selected id with the current gift type.
        bool isButtonEnabled = _selectedFriends.All(x => GiftController.Instance.CheckSentGifts(x, _currentGiftType));
        SendButton.isEnabled = isButtonEnabled;
    }
}
