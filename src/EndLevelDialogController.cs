/*
 * Runs the end-of-level dialog. It shows earned stars and the level's high score list, then waits
 * for the score count to finish, then shows an unlocked-skill popup if there is one. The action
 * buttons appear only after that popup closes, or straight away when no skill was unlocked. While
 * the score counts up, a star effect is spawned on each star indicator as it is reached. The win
 * sound plays while the dialog is enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;

public class EndLevelDialogController : MonoBehaviour
{
    [HideInInspector]
    public List<UISprite> LevelProgressIndicators = new List<UISprite>();
    public UIGrid HiScoreGrid;
    public GameObject PlayerInfoPrefab;
    public GameObject SkillPopupPrefab;
    public bool IsScoreComplete;
    public float AnimatorEnableDelay;
    public Animator Animator;
    public GameObject ButtonContainer;
    public GameObject StarEffectPrefab;
    private EventInstance _sound;
    private int _startedStarEffectsCount;
    private List<GameObject> _starEffects = new List<GameObject>();
    private bool _skillPopupActive;

    public static EndLevelDialogController Instance;

    void Awake()
    {
        Instance = this;
        // Buttons stay hidden until SkillPopupClosed shows them.
        NGUITools.SetActive(ButtonContainer, false);
    }

    IEnumerator Start () {
        SoundController.Instance.StopMusic();
        InitLevelProgress();
        InitHiScore();
        StartCoroutine(AnimatorEnableCoroutine());
        // Another component sets IsScoreComplete when the score animation ends.
        while (!IsScoreComplete)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
        InitSkillPopup();
    }

    void OnEnable()
    {
        // Plays once per enable; OnDisable clears the handle, so the next enable plays the sound
        // again.
        if (_sound == null)
        {
            _sound = SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Gui, (int) SoundControllerProfile.GuiSounds.WonLevel);
        }
    }

    void OnDisable()
    {
        if (_sound != null)
        {
            _sound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            _sound = null;
        }
    }

    void Update()
    {
        // The 0.05 margin lets a near-whole value count as reached, for example 1.96 floors to 2;
        // at most one effect is spawned per frame, and LevelProgressIndicators needs an entry for
        // each star reached.
        if (StarEffectPrefab != null && Mathf.FloorToInt(UIIncreasingNumber.Instance.CurrentStar + 0.05f) > _startedStarEffectsCount)
        {
            var star = LevelProgressIndicators[_startedStarEffectsCount];
            var effect = (GameObject)Instantiate(StarEffectPrefab, star.transform.position, star.transform.rotation);
            effect.transform.parent = star.transform;
            effect.transform.localPosition = Vector3.zero;
            effect.transform.localRotation = Quaternion.identity;
            effect.transform.localScale = Vector3.one;
            // Moved to the NGUI layer with a render queue of 4500 so the particles draw over the
            // dialog.
            var uiLayer = LayerMask.NameToLayer("NGUI");
            foreach (var r in effect.GetComponentsInChildren<Renderer>(true))
            {
                r.gameObject.layer = uiLayer;
                r.material.renderQueue = 4500;
            }
            if (_skillPopupActive)
            {
                // Effects spawned while the skill popup is open start hidden and are shown again
                // by SkillPopupClosed.
                effect.SetActive(false);
            }
            _starEffects.Add(effect);
            _startedStarEffectsCount++;
        }
    }

    private IEnumerator AnimatorEnableCoroutine()
    {
        Animator.enabled = false;
        yield return new WaitForSeconds(AnimatorEnableDelay);
        Animator.enabled = true;
    }

    private void InitSkillPopup()
    {
        if (Global.Instance.UnlockedSkills == null || Global.Instance.UnlockedSkills.Count == 0)
        {
            // With no unlocked skills, this goes straight to the closed handler, which shows the
            // buttons.
            SkillPopupClosed();
            return;
        }
        _skillPopupActive = true;
        
        foreach (var starEffect in _starEffects)
        {
            if (starEffect != null)
            {
                starEffect.SetActive(false);
            }
        }

        // The popup is parented to the first UIRoot, and its close callback restores the star
        // effects and buttons.
        var popup = NGUITools.AddChild(UIRoot.list.First().gameObject, SkillPopupPrefab);
        var cd = popup.GetComponent<CongratulationsDialog>();
        cd.OnClosed = SkillPopupClosed;
    }

    private void SkillPopupClosed()
    {
        _skillPopupActive = false;
        foreach (var starEffect in _starEffects)
        {
            if (starEffect != null)
            {
                starEffect.SetActive(true);
            }
        }

        NGUITools.SetActive(ButtonContainer, true);
    }

    private void InitLevelProgress()
    {
        if (Global.Instance == null)
        {
            return;
        }

        var starsCount = Global.Instance.CurrentStarsCount;

        for (int i = 0; i < LevelProgressIndicators.Count; i++)
        {
            // Shows the first starsCount indicators; for example, 2 stars out of 3 indicators
            // activates indices 0 and 1.
            LevelProgressIndicators[i].gameObject.SetActive(i < starsCount);
        }
    }

    private void InitHiScore()
    {
        if (HiScoreGrid == null || PlayerInfoPrefab == null)
        {
            return;
        }

        var gridList = HiScoreGrid.GetChildList();
        for (int i = 0; i < gridList.Count; i++)
        {
            // Clears the old rows before rebuilding the list.
            NGUITools.Destroy(gridList[i].gameObject);
        }
        var levelProgress = InGameData.Instance.GetCurrentLeverAllProgress();
        for (int i = 0; i < levelProgress.Count; i++)
        {
            var item = NGUITools.AddChild(HiScoreGrid.gameObject, PlayerInfoPrefab);
            var comp = item.GetComponent<PlayerInfoGui>();
            if (comp == null)
            {
                NGUITools.Destroy(item);
                // A prefab without PlayerInfoGui stops the build early, and the grid is not
                // repositioned.
                return;
            }
            // Rank is 1-based and follows the order of the progress list.
            comp.Place = i + 1;
            comp.Score = levelProgress[i].Score;
            comp.Name = levelProgress[i].Player != null ? levelProgress[i].Player.Name : "#Not logged in#";
        }
        HiScoreGrid.Reposition();
    }
    
    public void OnNextLevelClicked()
    {
        if (InGameData.Instance == null)
        {
            return;
        }
        // Only sets a flag; the level change itself is left to whatever reads it.
        InGameData.Instance.IsLastLevelHasBeenComplete = true;
    }
}
