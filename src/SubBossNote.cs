/*
 * Tutorial step that introduces the sub-boss. It waits until a SubBoss and a BossGUI both exist,
 * then locks both touch sides and enemies. It shows a GUI note and, if a prefab is set, a
 * hit-range marker under the boss GUI. After HoldDuration of unpaused time it removes the marker
 * and advances.
 */
using System.Collections;
using UnityEngine;

public class SubbossNote : TutorialNoteBase, IInteractiveObjectListener
{
    private SubBoss _subboss;
    private BossGUI _bossGui;

    /// <summary>
    /// One flag locks both touch sides at once.
    /// </summary>
    private bool _lockInput;
    private bool _lockGame;

    public SubbossNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
    { }

    public override bool IsLeftTouchLocked { get { return _lockInput; } }
    public override bool IsRightTouchLocked { get { return _lockInput; } }
    public override bool IsEnemiesLocked { get { return _lockGame; } }

    public override IEnumerator Enumerator
    {
        get
        {
            // The lookup runs before the wait, unlike the other notes, so a boss already present
            // is found at once.
            while (_subboss == null || _bossGui == null)
            {
                if (Break) yield break;
                _subboss = Object.FindObjectOfType<SubBoss>();
                _bossGui = Object.FindObjectOfType<BossGUI>();
                yield return new WaitForSeconds(0.1f);
            }

            _lockInput = true;
            _lockGame = true;

            CreateNote();

            // A missing prefab just skips the marker, and the note still shows.
            var hitRangePrefab = CombatSceneGuiMap.Instance.TutorialBossHitRange;
            GameObject hitRangeObj = null;

            if (hitRangePrefab != null)
            {
                hitRangeObj = NGUITools.AddChild(_bossGui.gameObject, hitRangePrefab);
                // Copies the prefab's local position, which AddChild does not carry over under the
                // new parent.
                hitRangeObj.transform.localPosition = hitRangePrefab.transform.localPosition;
                // The delayed destroy, one second after HoldDuration, also removes the marker if
                // the loop exits through Break before the explicit destroy below.
                Object.Destroy(hitRangeObj, NoteConfig.HoldDuration + 1);
            }

            // The hold counts only unpaused time, while the delayed destroy above runs on its own
            // schedule.
            var timer = NoteConfig.HoldDuration;
            while (timer > 0)
            {
                if (Break)
                {
                    yield break;
                }

                if (!Global.Instance.GamePause)
                {
                    timer -= 0.05f;
                }

                yield return new WaitForSeconds(0.05f);
            }

            if (hitRangeObj != null)
            {
                Object.Destroy(hitRangeObj);
            }

            IterateNextNote();
        }
    }

    public override void Execute()
    { }

    public override void Stop()
    {
        DestroyNote();
    }

    #region IInteractiveObjectListener implementation

    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    { }

    public void OnInteractiveObjectDestoyed(IInteractiveObject interactiveObject)
    { }

    public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
    {
        // Keeps the first sub-boss found. If a hurt Enemy has no SubBoss component, _subboss stays
        // null and a later hurt event tries again.
        if (_subboss != null) return;
        var enemy = interactiveObject as Enemy;
        if (enemy == null) return;
        _subboss = enemy.GetComponent<SubBoss>();
    }

    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
    { }

    #endregion
}
