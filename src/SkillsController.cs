/*
 * Builds the player's selected skills at Awake and relays kills to them during combat. LoadSkills
 * reads skill names from the current player's profile and loads a SkillProfile asset for each. The
 * controller registers as an interactive object listener, so kills reach OnEnemyKilled, which
 * forwards each one to every skill. StartDefaultSkills binds the skills to the combat GUI, zeroes
 * their counters and, after any warming sequence, checks whether each skill can start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SkillsController : MonoBehaviour, IInteractiveObjectListener
{
    public static SkillsController Instance
    {
        get;
        private set;
    }

    private readonly List<Skill> _activeSkills = new List<Skill>();

    public List<Skill> CurrentSkills
    {
        get
        {
            return _activeSkills;
        }
    }

    private void Awake()
    {
        Instance = this;
        LoadSkills();
    }

    private void Start()
    {
        InteractiveObjectListener.AddInteractiveObjectListener(this);

        IMode currentMode = Global.Instance.CurrentGameMode;
        if (currentMode is BossMode || currentMode is DefenderMode)
            return;
    }

    private void OnDestroy()
    {
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);

        // Clears the static Instance only when it still points here, so a newer controller is left
        // in place.
        if (Instance == this)
            Instance = null;
    }

    public void OnEnemyKilled()
    {
        Global global = Global.Instance;

        if (global.CurrentGameMode != null && !global.CurrentGameMode.BaseProfile.IsSkillsAllowed)
            return;

        // Kills are forwarded only while the buff system's global CalculateKilledUnitsAll flag is
        // set.
        if (!AbstractBuff.CalculateKilledUnitsAll)
            return;

        foreach (Skill activeSkill in _activeSkills)
        {
            activeSkill.OnKillEvent();
        }
    }

    private void LoadSkills()
    {
        _activeSkills.Clear();

        // Without InGameData, a throwaway profile with a new id is created and filled from stored
        // data, so the skills still load.
        InternalPlayerProfile currentPlayer = InGameData.Instance != null ? SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer as InternalPlayerProfile :
            new InternalPlayerProfile(SocialNetworkManager.InternalSocialNetworkController, Guid.NewGuid(), "Player", 0, 5, 0);

        if (InGameData.Instance == null)
            currentPlayer.LoadData();

        if (currentPlayer == null)
            return;

        string[] skills = currentPlayer.SelectedSkills;
        if (skills == null || !skills.Any())
            return;
        
        foreach (string skill in skills)
        {
            // Names with no matching asset under DesignData/Skills are skipped.
            SkillProfile skillProfile = Resources.Load<SkillProfile>("DesignData/Skills/" + skill);
            if (skillProfile == null)
                continue;

            Skill currentSkill = new Skill(skillProfile);
            _activeSkills.Add(currentSkill);
        }
    }

    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
        OnEnemyKilled();
    }

    public void StartDefaultSkills()
    {
        CombatSceneGuiMap.Instance.InitSkills(_activeSkills);

        foreach (Skill activeSkill in _activeSkills)
        {
            activeSkill.ResetKillCount();
        }

        StartCoroutine(CheckSkillsAfterWarming());
    }

    private IEnumerator CheckSkillsAfterWarming()
    {
        // Waits one frame, then every frame while warming plays, then half a second more, so the
        // first check runs after warming ends.
        yield return null;

        while (WarmingController.Instance != null && WarmingController.Instance.IsWarmingPlaying)
            yield return null;

        yield return new WaitForSeconds(0.5f);

        foreach (Skill activeSkill in _activeSkills)
        {
            activeSkill.CheckSkill();
        }
    }

    public void OnInteractiveObjectDestoyed(IInteractiveObject interactiveObject) { }
    public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject) { }
    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject) { }
}
