/*
 * Fills a level start dialog from a LevelInfo and the current player's data. Once Start finds the
 * MainMenuController, InitLevelInfo sets the labels, the medal material, the progress sprites and
 * the active skill slots, and InitHiScoreGrid rebuilds the score table. The Scenario and
 * LevelProgress setters are only read there, so they must be set before Start runs. The play and
 * close buttons both hide the ad banner and close the dialog through the same MainMenuController.
 * Play also logs each selected skill and then starts level loading.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class LevelInfoController : MonoBehaviour
{
    /// <summary>
    /// The level shown by the dialog; when it is null, InitLevelInfo returns at once and leaves
    /// every label as it is.
    /// </summary>
    private LevelInfo _levelInfo;
    private MainMenuController _mainMenuController;
    /// <summary>
    /// Number of LevelProgressSprites to show, counted from the first; a value of 2 with three
    /// sprites shows sprites 0 and 1 and hides sprite 2.
    /// </summary>
    private int _levelProgress;

    public UILabel LevelNameLabel;
    public UIGrid HiScoreGrid;
    public GameObject PlayerInfoPrefab;

    public UIGrid ActiveSkillsGrid;
    public GameObject ActiveSkillPrefab;
    public UILabel NotUsedLabel;
    public GameObject EmptySlotHighlightPrefab;

    public UILabel EnemyCounterLabel;
    public UILabel TimeLabel;
    public UILabel RewardLabel;
    public UILabel CompleteScoreLabel;
    public UILabel CompleteEnemyCounterLabel;
    public UILabel CompleteTimeLabel;
    public List<UISprite> LevelProgressSprites = new List<UISprite>();
    public Color YesBonusColor = Color.green;
    public Color NoBonusColor = Color.red;

    public GameObject LastLevelInfoContainer;
    public GameObject CompletedLevelInfoContainer;

    public UILabel LevelModeLabel;
    public MeshRenderer MedalModel;

    public UIAtlas Atlas;
    
    /// <summary>
    /// Write-only; the value is read once during Start, so assigning it later does not refresh the
    /// dialog.
    /// </summary>
    public LevelInfo Scenario
    {
        set { _levelInfo = value; }
    }

    public int LevelProgress
    {
        set { _levelProgress = value; }
    }

    private void Start()
    {
        _mainMenuController = FindObjectOfType<MainMenuController>();
        // Without a MainMenuController the component removes itself before showing the banner or
        // filling any label, because InitLevelInfo reads that controller's SkillMap.
        if (_mainMenuController == null)
        {
            Destroy(this);
            return;
        }

        AdController.ShowBanner(AdController.AdBannerType.LevelInfo);

        InitLevelInfo();
        InitHiScoreGrid();
    }

    private void OnEnable() 
    {
        InGameData.Analytics.LogScreen("Level start dialog");
    }

    private void Update()
    {

    }

    public void OnPlayButtonPressed()
    {
        // The banner is hidden before the controller check, so it goes away even when the dialog
        // cannot be closed.
        AdController.HideBanner();

        if (_mainMenuController == null)
            return;

        var player = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer as InternalPlayerProfile;
        if (player != null && player.SelectedSkills != null)
        {
            // Logs one analytics event per selected skill found in SkillMap, tagged with the level
            // name; names missing from the map are skipped.
            foreach (var skill in player.SelectedSkills)
            {
                if (_mainMenuController.SkillMap.ContainsKey(skill))
                {
                    var skillName = _mainMenuController.SkillMap[skill].IconName;
                    InGameData.Analytics.LogEvent("Level start skills", _levelInfo.name, skillName, 0);
                }
            }
        }

        _mainMenuController.HideDialog(false, null);
        _mainMenuController.StartLevelLoading();
    }

    public void OnInternalScoresButtonPressed()
    {

    }

    public void OnFacebookScoreButtonPressed()
    {

    }

    public void OnGameServiceButtonPressed()
    {

    }

    public void OnCloseButtonPressed()
    {
        AdController.HideBanner();

        if (_mainMenuController == null)
            return;

        _mainMenuController.HideDialog(false, null);
    }

    private void InitLevelInfo()
    {
        if (_levelInfo == null)
            return;

        int levelScore, levelEnemiesKilled;
        // GetProgress tells whether the level was completed and fills the stored score and enemy
        // count; only the score is shown, while both enemy labels take the level's EnemiesCount.
        bool isCompletedLevel = InGameData.Instance.Progress.CurrentPlayerProgress.GetProgress(_levelInfo.name, out levelScore, out levelEnemiesKilled);

        // Only one of the two containers is active, and each has its own enemy and time labels,
        // chosen below by the same flag.
        NGUITools.SetActive(CompletedLevelInfoContainer, isCompletedLevel);
        NGUITools.SetActive(LastLevelInfoContainer, !isCompletedLevel);

        for (int i = 0; i < LevelProgressSprites.Count; i++ )
        {
            LevelProgressSprites[i].gameObject.SetActive(i < _levelProgress);
        }

        if (isCompletedLevel && CompleteScoreLabel != null)
        {
            CompleteScoreLabel.text = levelScore.ToString();
        }

        var enemyLabel = isCompletedLevel ? CompleteEnemyCounterLabel : EnemyCounterLabel;
        if (enemyLabel != null)
        {
            enemyLabel.text = _levelInfo.EnemiesCount.ToString();
        }

        var timeLabel = isCompletedLevel ? CompleteTimeLabel : TimeLabel;
        if (timeLabel != null)
        {
            // Levels whose mode is not a TimedModeProfile show a dash instead of a time.
            var timeModeProfile = _levelInfo.GameMode as TimedModeProfile;
            if (timeModeProfile == null)
            {
                timeLabel.text = "-";
            }
            else
            {
                // The limit is cut to whole seconds and shown as m:ss, so 150 gives "2:30" and 605
                // gives "10:05".
                var timeLimit = (int) timeModeProfile.TimeLimit;
                var min = timeLimit / 60;
                var sec = timeLimit % 60;
                var timeText = string.Format("{0:D1}:{1:D2}", min, sec);
                timeLabel.text = timeText;
            }
        }

        if (RewardLabel != null)
        {
            // The reward reads yes in YesBonusColor when the level opens a skill, and no in
            // NoBonusColor otherwise.
            if (!string.IsNullOrEmpty(_levelInfo.OpenedSkill))
            {
                RewardLabel.text = Localization.Get("yes");
                RewardLabel.color = YesBonusColor;
            }
            else
            {
                RewardLabel.text = Localization.Get("no");
                RewardLabel.color = NoBonusColor;
            }
        }

        if (MedalModel != null)
        {
            // This check only logs; the material is still assigned below, even when it is null.
            if (LevelSelector.Profile.UnknownMedalMaterial == null || LevelSelector.Profile.MobMedalMaterial == null)
            {
                Debug.LogError("Profile is broken", this);
            }

            // Since && binds tighter than ||, a mode without a medal material gets the unknown
            // medal, a level with no mode gets the mob medal, and any other level gets its mode's
            // own material.
            if (_levelInfo == null || _levelInfo.GameMode != null && _levelInfo.GameMode.MedalMaterial == null)
                MedalModel.renderer.sharedMaterial = LevelSelector.Profile.UnknownMedalMaterial;
            else if (_levelInfo.GameMode == null)
                MedalModel.renderer.sharedMaterial = LevelSelector.Profile.MobMedalMaterial;
            else
                MedalModel.renderer.sharedMaterial = _levelInfo.GameMode.MedalMaterial;
        }

        if (LevelModeLabel != null)
        {
            // A level with no mode counts as mob mode, as it does for the medal; a mode value not
            // listed below leaves the label text unchanged.
            if (_levelInfo.GameMode == null)
                LevelModeLabel.text = Localization.Get("mob");
            else
            {
                switch (_levelInfo.GameMode.ObjectivesType)
                {
                    case LevelObjectives.GameMode.MobMode:
                        LevelModeLabel.text = Localization.Get("mob");
                        break;
                    case LevelObjectives.GameMode.BossMode:
                        LevelModeLabel.text = Localization.Get("boss");
                        break;
                    case LevelObjectives.GameMode.DefenderMode:
                        LevelModeLabel.text = Localization.Get("defender");
                        break;
                    case LevelObjectives.GameMode.ThunderstormMode:
                        LevelModeLabel.text = Localization.Get("thunder");
                        break;
                    case LevelObjectives.GameMode.WeaponMode:
                        LevelModeLabel.text = Localization.Get("weapon");
                        break;
                    case LevelObjectives.GameMode.TimedMode:
                        LevelModeLabel.text = Localization.Get("timed");
                        break;
                    case LevelObjectives.GameMode.Tutorial:
                        LevelModeLabel.text = Localization.Get("tutorial_mode_name");
                        break;
                }
            }
        }

        if (LevelNameLabel != null)
        {
            LevelNameLabel.text = FormatLevelName(_levelInfo.name);
        }

        // Skills are allowed when the level has no mode at all.
        var isSkillsAllowed = _levelInfo.GameMode == null || _levelInfo.GameMode.IsSkillsAllowed;

        if (ActiveSkillsGrid != null && Atlas != null)
        {
            // The child list is taken before any change, so the indices used below always refer to
            // the original slots, even after some of them are destroyed.
            var emptySlots = ActiveSkillsGrid.GetChildList();
            var player = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer as InternalPlayerProfile;
            var selectedSkillsSprites = new List<Sprite>();
            // Icons follow the order of SelectedSkills, and names missing from SkillMap add no
            // icon.
            if (player != null && player.SelectedSkills != null)
            {
                foreach (var skillName in player.SelectedSkills)
                {
                    if (_mainMenuController.SkillMap.ContainsKey(skillName))
                    {
                        selectedSkillsSprites.Add(_mainMenuController.SkillMap[skillName].IconSprite);
                    }
                }
            }

            // Grid children from index (SkillSlots - selected icons) onward are destroyed, so only
            // that many empty slots stay. With 4 slots and 1 icon, children 3 and up go; if there
            // are more icons than slots, the start index is held at zero. Without a player none go.
            var firstRemovedSlot = player != null ? Math.Max(0, player.SkillSlots - selectedSkillsSprites.Count) : emptySlots.Count;
            for (int i = firstRemovedSlot; i < emptySlots.Count; i++) 
            {
                NGUITools.Destroy(emptySlots[i].gameObject);
            }

            var playerSkillsCount = player != null ? player.SelectedSkills.Count(x => !string.IsNullOrEmpty(x)) : 0;
            // True when at least one opened skill is not among the player's selected skills.
            var isAllOpenedSkillsUsed = player != null && InGameData.Instance.GetOpenedSkills().Any(x => !player.SelectedSkills.Contains(x));
            
            // Highlights go onto the first (SkillSlots minus icon count) original slots, which are
            // exactly the ones not destroyed above; when there is no free slot the loop does not
            // run.
            if (isSkillsAllowed && isAllOpenedSkillsUsed)
            {
                for (int i = 0; i < player.SkillSlots - selectedSkillsSprites.Count; i++)
                {
                    NGUITools.AddChild(emptySlots[i].gameObject, EmptySlotHighlightPrefab);
                }
            }

            // Each icon becomes a new grid child after the remaining empty slots, and Reposition
            // then lays out slots and icons together.
            foreach (var s in selectedSkillsSprites)
            {
                var newSprite = NGUITools.AddChild(ActiveSkillsGrid.gameObject, ActiveSkillPrefab);
                var sprite = newSprite.GetComponent<UI2DSprite>();
                sprite.sprite2D = s;
            }

            ActiveSkillsGrid.Reposition();
        }

        // The not-used label shows only when the mode forbids skills.
        NGUITools.SetActive(NotUsedLabel.gameObject, !isSkillsAllowed);

        // Every UI2DSprite child, empty slots and icons alike, gets _GrayscaleForce 1 when skills
        // are forbidden and 0 otherwise.
        foreach (var t in ActiveSkillsGrid.GetChildList())
        {
            UI2DSprite sprite = t.GetComponent<UI2DSprite>();
            if (sprite != null)
            {
                sprite.material.SetFloat("_GrayscaleForce", isSkillsAllowed ? 0 : 1);
            }
        }
    }

    /// <summary>
    /// Turns a raw level name into localized level text, numbering levels across worlds of ten:
    /// "ep2_level_3" splits into "2" and "3" and gives (2 - 1) * 10 + 3 = 13. Names that do not
    /// give two leading integers are returned unchanged, and any pieces after the second are
    /// ignored.
    /// </summary>
    private string FormatLevelName(string rawName)
    {
        var split = rawName.Split(new[] { "ep", "_level_", " ", "(", ")" }, StringSplitOptions.RemoveEmptyEntries);
        if (split.Length < 2)
        {
            return rawName;
        }

        int world, level;

        if (!int.TryParse(split[0], out world) || !int.TryParse(split[1], out level))
        {
            return rawName;
        }

        return Localization.Get("level_start_level") + " " + ((world - 1) * 10 + level);
    }

    private void InitHiScoreGrid()
    {
        if (PlayerInfoPrefab == null || HiScoreGrid == null)
        {
            return;
        }

        var levelProgress = InGameData.Instance.GetLevelAllProgress(_levelInfo.name);     

        // Clear grid
        var children = HiScoreGrid.GetChildList();
        // The grid is cleared even when there is no progress, so rows from an earlier level never
        // remain.
        for (int i = 0; i < children.Count; i++)
        {
            NGUITools.Destroy(children[i].gameObject);
        }

        if (levelProgress == null || !levelProgress.Any())
        {
            return;
        }

        // Places start at 1 and only go up for rows that have a PlayerInfoGui, so numbers stay
        // consecutive; rows follow the order that GetLevelAllProgress returns.
        var i2 = 1;
        // Creating scores table
        foreach (var progress in levelProgress)
        {
            var item = NGUITools.AddChild(HiScoreGrid.gameObject, PlayerInfoPrefab);
            var controller = item.GetComponent<PlayerInfoGui>();

            // A row without PlayerInfoGui stays in the grid but is left unfilled.
            if (controller == null)
            {
                continue;
            }

            controller.Place = i2;
            controller.Name = progress.Player.Name;
            controller.Score = progress.Score;
            i2++;
        }

        HiScoreGrid.Reposition();
    }

    /// <summary>
    /// Opens the skill selector through the shared MainMenuController.Instance, not through the
    /// controller cached in Start.
    /// </summary>
    public void OpenSkillsWindow()
    {
        MainMenuController.Instance.ShowSkillSelector();
    }
}
