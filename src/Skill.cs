/*
 * Tracks kills toward one skill and starts its buff once enough kills are counted. Kills arrive
 * through OnKillEvent. CheckSkill refreshes the GUI fill and, when allowed, hands the buff to the
 * character with this object as its starter. The buff's completion comes back through
 * OnBuffComplete, which clears the started flag and checks again.
 */
using UnityEngine;

public class Skill : IBuffStarter
{
    private readonly SkillProfile _skillProfile;
    private int _killCount;
    private bool _blockSkillCheck;
    private SkillGUI _skillGUI;

    public Skill(SkillProfile skillProfile)
    {
        _skillProfile = skillProfile;
    }

    public bool IsSkillStarted
    {
        get;
        private set;
    }

    public string IconName
    {
        get
        {
            return _skillProfile == null || _skillProfile.IconName == null || _skillProfile.IconName == string.Empty
                ? "Skill_icon"
                : _skillProfile.IconName;
        }
    }

    public string SkillName
    {
        get
        {
            return _skillProfile == null ? "empty_skill" : _skillProfile.name;
        }
    }

    public void OnKillEvent()
    {
        if (_skillProfile == null || _skillProfile.Buff == null)
            return;

        // Skills with no buff never count kills.
        ++_killCount;
        CheckSkill();
    }

    public void ResetKillCount()
    {
        _killCount = 0;
        UpdateSkillGUI();
    }

    public void CheckSkill()
    {
        UpdateSkillGUI();

        if (Global.Instance != null && Global.Instance.CurrentGameMode != null && !Global.Instance.CurrentGameMode.BaseProfile.IsSkillsAllowed)
        {
            // Once a mode forbids skills, the block stays set, because nothing in this class
            // clears it. Later checks therefore never start the skill.
            _blockSkillCheck = true;
            return;
        }

        if (IsSkillStarted
            || _killCount < _skillProfile.KillCount
            || IsSkillStarted
            || Global.Instance == null
            || Global.Instance.Character == null
            || _blockSkillCheck
            )
            return;

        IsSkillStarted = true;
        // Kills made while the buff runs still count toward the next activation, since the counter
        // restarts here.
        _killCount = 0;

        MainCharacter character = Global.Instance.Character;
        character.AddReadyBuff(_skillProfile.Buff, this);
        character.CurrentScoring.OnSkillCompete(_skillProfile);
    }

    private void UpdateSkillGUI()
    {
        if (_skillGUI == null)
            return;

        // A KillCount of 0 shows a full bar. Otherwise, for example, 3 kills of 4 give 0.75,
        // capped at 1 when kills exceed the goal.
        float percent = _skillProfile.KillCount > 0 ? ((float)_killCount / (float)_skillProfile.KillCount) : 1.0f;
        percent = Mathf.Min(1.0f, percent);
        _skillGUI.Percent = percent;
    }

    public void SetSkillGui(SkillGUI skillGUI)
    {
        _skillGUI = skillGUI;
    }

    public void OnBuffComplete()
    {
        IsSkillStarted = false;
        CheckSkill();
    }

    public void MakeSplash()
    {
        if (_skillGUI != null)
        {
            _skillGUI.MakeSplash();
        }
    }
}
