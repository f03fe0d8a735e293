/*
 * Gates block the level map until they are opened, and each gate's open state is read from the
 * stored progress of its own level. Start waits for progress to load, snaps already opened gates
 * open at once, and then a single gate refreshes every gate in level-index order. Refresh marks
 * the first closed gate along the chain of previous levels, and LateUpdate moves the grayscale
 * boundary to that gate's screen position. Opening by keys first asks the server for the key count
 * and then spends the keys. After that, Open writes and saves progress and refreshes all gates.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class Gate : MonoBehaviour
{
    [NonSerialized]
    public bool IsFirstClosedGate = false;


    /// <summary>
    /// Counts as opened when InGameData or the LevelSelector is missing; otherwise the stored
    /// progress lookup decides, and both of its out values are discarded.
    /// </summary>
    public bool IsOpened
    {
        get
        {
            int _;
            return InGameData.Instance == null || LevelSelector == null ||
                   InGameData.Instance.GetCurrentPlayerProgress(LevelSelector.LevelName, out _, out _);
        }
    }

    public bool OpenByFriendsInviting;
    public bool IsComingSoon;
    public int KeysToOpen = 2;
    public int FriendsToInvite = 5;

    public BillingController.ProductType ProductType;


    private Animator _animator;
    private int _touchHash;
    private int _stateHash;

    private bool _isTryingToOpenByKeys = false;

    public Animator LockAnimator;

    [NonSerialized]
    public LevelSelector LevelSelector;

    private enum State : int
    {
        Close,
        Open,
    }

    /// <summary>
    /// Static, so it stays set for the lifetime of the app domain and only the first gate to reach
    /// it runs the shared refresh.
    /// </summary>
    private static bool _startRefreshDone = false;

    void Awake()
    {
        _stateHash = Animator.StringToHash("State");
        _touchHash = Animator.StringToHash("Touch");
        _animator = GetComponent<Animator>();
        LevelSelector = GetComponent<LevelSelector>();
    }

    IEnumerator Start()
    {
        // Progress must be loaded before IsOpened can be trusted.
        while (InGameData.Instance == null || !InGameData.Instance.ProgressLoaded)
        {
            yield return null;
        }

        if (IsOpened)
        {
            // The 9999 speed set by Open(false, true) makes the animators jump to the open state
            // in effect at once; passing false skips the refresh because the one-time refresh
            // below follows.
            _animator.playbackTime = 100f;
            Open(false, true);
        }

        // One frame passes before the shared refresh, so gates that started in the same frame can
        // run the opening block above first.
        yield return null;

        if (!_startRefreshDone)
        {
            var gates = FindObjectsOfType<Gate>().OrderBy(g => g.LevelSelector.LevelInfo.LevelIndex);
            foreach (var g in gates)
            {
                g.Refresh();
            }
            _startRefreshDone = true;
        }
    }

    void OnClick()
    {
        if (IsOpened)
        {
            return;
        }

        TouchAnimation();
    }

    public void Open()
    {
        Open(true);
    }

    /// <summary>
    /// The open animation plays even when the gate is already open, but progress is written only
    /// for a closed gate, and SaveProgress runs after all the selectors have been updated.
    /// </summary>
    private void Open(bool refresh, bool instantAnimation = false)
    {
        OpenAnimation(instantAnimation);

        if (!IsOpened)
        {
            InGameData.Instance.SetCurrentPlayerProgress(LevelSelector.LevelName, 1, 3);
            LevelSelector.ChangeDotsSequentally();
            LevelSelector.NextLevel.UpdateProgress();
            LevelSelector.UpdateProgress();
            InGameData.Instance.SaveProgress();

            SocialNetworkManager.Instance.ReportProgress((cb) =>
            {
            });
        }

        // Every gate is refreshed in ascending LevelIndex, because opening one gate can change
        // which gate is the first closed one.
        if (refresh)
        {
            var gates = FindObjectsOfType<Gate>().OrderBy(g => g.LevelSelector.LevelInfo.LevelIndex);
            foreach (var g in gates)
            {
                g.Refresh();
            }
        }
    }

    public void Close()
    {
        CloseAnimation();

        // Only a gate that is open has progress to reset, and the next level's display is updated
        // to match.
        if (IsOpened)
        {
            InGameData.Instance.ResetCurrentPlayerProgress(LevelSelector.LevelName);
            LevelSelector.NextLevel.UpdateProgress();
            InGameData.Instance.SaveProgress();
        }

        var gates = FindObjectsOfType<Gate>().OrderBy(g => g.LevelSelector.LevelInfo.LevelIndex);
        foreach (var g in gates)
        {
            g.Refresh();
        }
    }

    public void Refresh()
    {
        // This sets a default boundary; the LateUpdate of whichever gate ends up first closed
        // overwrites it every frame.
        GrayscaleEffect.Instance.GrayStart = 2f;

        if (LevelSelector.NumberLabel != null)
        {
            NGUITools.SetActive(LevelSelector.NumberLabel.gameObject, !IsOpened);
        }

        if (IsOpened)
        {
            IsFirstClosedGate = false;
            return;
        }

        // Walks back through earlier levels. Example: gates at indices 3, 7 and 12, with 3 open
        // and 7 closed, make 7 the first closed gate, while 12 finds 7 closed and stays false.
        LevelSelector prevSelector = LevelSelector.PrevSelector;
        while (prevSelector != null)
        {
            Gate gate = prevSelector.GetComponent<Gate>();
            if (gate != null && !gate.IsOpened)
            {
                IsFirstClosedGate = false;
                return;
            }

            prevSelector = prevSelector.PrevSelector;
        }

        IsFirstClosedGate = true;
    }

    void LateUpdate()
    {
        if (!IsFirstClosedGate || GrayscaleEffect.Instance == null || Camera.main == null)
        {
            return;
        }

        // The viewport x runs from 0 at the left edge to 1 at the right, so the grayscale start
        // follows the gate as the camera scrolls.
        GrayscaleEffect.Instance.GrayStart = (Camera.main.WorldToViewportPoint(transform.position).x);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void TouchAnimation()
    {
        // The speed is reset to 1 because an instant open may have left it at 9999.
        _animator.speed = LockAnimator.speed = 1f;
        _animator.SetTrigger(_touchHash);
        LockAnimator.SetTrigger(_touchHash);
    }

    private void OpenAnimation(bool instantAnimation = false)
    {
        _animator.speed = LockAnimator.speed = instantAnimation ? 9999 : 1f;
        _animator.SetInteger(_stateHash, (int)State.Open);
        LockAnimator.SetInteger(_stateHash, (int)State.Open);
    }

    private void CloseAnimation()
    {
        _animator.speed = LockAnimator.speed = 1f;
        _animator.SetInteger(_stateHash, (int)State.Close);
        LockAnimator.SetInteger(_stateHash, (int)State.Close);
    }

    /// <summary>
    /// Вызывается к которымы вершины для открытия заблокированной вершины с помощью ключей
    /// </summary>
    public void OpenWithKeys()
    {
        // The flag blocks overlapping key requests, and every exit path in the callbacks below
        // clears it again.
        if (_isTryingToOpenByKeys || IsComingSoon)
            return;

        var player = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer as InternalPlayerProfile;

        // Returns without a request when there is no internal profile or its id is 0.
        if (player == null || player.InternalNetworkId == 0)
            return;

        var levelSelector = gameObject.GetComponent<LevelSelector>();
        if (levelSelector == null)
            return;

        _isTryingToOpenByKeys = true;

        //вытащить актуальное значение количетсва ключей
        XmlRpcHandler.SendRequest(new GetKeysCountRequest {UserId = player.InternalNetworkId},
            getKeysCountInfo =>
            {
                var response = getKeysCountInfo.Response as GetKeysCountResponse;
                if (!getKeysCountInfo.NoErrors || response == null)
                {
                    _isTryingToOpenByKeys = false;
                    return;
                }

                // The server count replaces the local one before the check. Example: KeysToOpen 2
                // and a server count of 3 pass, the keys are spent, and 1 key is left locally.
                player.KeysCount = response.KeysCount;

                if (player.KeysCount < KeysToOpen)
                {
                    _isTryingToOpenByKeys = false;
                    return;
                }

                XmlRpcHandler.SendRequest(new UseKeysRequest
                {
                    KeysCount = KeysToOpen,
                    UserId = player.InternalNetworkId,
                    GateLevelId = levelSelector.LevelInfo.LevelIndex
                }, useKeysInfo =>
                    {
                        // The flag is cleared before the response is checked, so a failed spend
                        // still allows another try.
                        _isTryingToOpenByKeys = false;
                        var useKeysResponse = useKeysInfo.Response as UseKeysResponse;
                        if (useKeysResponse == null || !useKeysInfo.NoErrors)
                            return;

                        player.KeysCount -= KeysToOpen;

                        // This is the public Open, which saves progress and refreshes every gate.
                        Open();
                    });
            });
    }
}
