/*
 * Tutorial step that teaches hitting a blocking enemy. It registers as an interactive-object
 * listener in Execute. It then waits for the first Enemy among the character's chaining targets,
 * locks enemies, and unlocks touch only toward that enemy's side. A bubble and a finger show the
 * way. The step advances once a kill is reported, and Stop removes the visuals and the listener.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class HitBlockerNote : TutorialNoteBase, IInteractiveObjectListener
{
    private Enemy _enemy;
    private MainCharacter _character;

    /// <summary>
    /// Both touch sides start locked and unlock on one side only after an enemy is found.
    /// </summary>
    private bool _lockEnemy, _lockRightHit = true, _lockLeftHit = true;
    private bool _waitForKill = true;

    public HitBlockerNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
    { }

    public override bool IsLeftTouchLocked { get { return _lockLeftHit; } }
    public override bool IsRightTouchLocked { get { return _lockRightHit; } }
    public override bool IsEnemiesLocked { get { return _lockEnemy; } }

    public override IEnumerator Enumerator
    {
        get
        {
            while (_enemy == null)
            {
                if (Break) yield break;
                yield return new WaitForSeconds(0.1f);
                // The left chaining targets are tried before the right. A target that is not an
                // Enemy yields null and the loop keeps waiting.
                _enemy = _character.LeftChainingTargets.FirstOrDefault() as Enemy ??
                         _character.RightChainingTargets.FirstOrDefault() as Enemy;
            }

            _lockEnemy = true;
            var orientation = _character.GetOrientationTo(_enemy);
            // Only the side that matches the enemy's orientation is left unlocked.
            _lockLeftHit = orientation != UnitBase.Side.Left;
            _lockRightHit = orientation != UnitBase.Side.Right;

            CreateTutorialBubble(_enemy.AssTransform);
            CreateFinger(orientation);

            // Cleared by OnInteractiveObjectKilled. Because that happens through the listener,
            // Execute must have registered it.
            while (_waitForKill)
            {
                if (Break) yield break;
                yield return new WaitForSeconds(0.1f);
            }

            IterateNextNote();
        }
    }

    public override void Execute()
    {
        // Registers before the coroutine runs, so a kill is not missed.
        InteractiveObjectListener.AddInteractiveObjectListener(this);
        _character = Global.Instance.Character;
    }

    public override void Stop()
    {
        DestroyTutorialBubble();
        DestroyFinger();
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
    }

    #region IInteractiveObjectListener implementation

    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
        // Any killed Enemy ends the wait, not only the one held in _enemy.
        if (interactiveObject is Enemy)
        {
            _waitForKill = false;
        }
    }

    public void OnInteractiveObjectDestoyed(IInteractiveObject interactiveObject)
    { }

    public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
    { }

    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
    { }

    #endregion
}
