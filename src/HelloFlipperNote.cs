/*
 * Tutorial step that teaches flipping an enemy. It waits for the character's first chaining target
 * that is an Enemy, locks enemies, and unlocks touch only on the side that faces it. A bubble and
 * a finger point at the enemy. Once the enemy enters the Flip state, both sides lock again and the
 * bubble goes away. The step then waits for the enemy's OnFlipComplete event, resets the enemy to
 * Idle, and advances.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class HelloFlipperNote : TutorialNoteBase
{
    private Enemy _enemy;
    private MainCharacter _character;

    /// <summary>
    /// Both touch sides start locked, so the player cannot hit until an enemy is found. Enemies
    /// start unlocked so that one can approach.
    /// </summary>
    private bool _lockEnemy, _lockRightHit = true, _lockLeftHit = true;
    /// <summary>
    /// Cleared only by OnFlipCompete. It is read by the final wait loop in Enumerator.
    /// </summary>
    private bool _waitForFlip = true;

    public HelloFlipperNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
    { }

    public override bool IsLeftTouchLocked { get { return _lockLeftHit; } }
    public override bool IsRightTouchLocked { get { return _lockRightHit; } }
    public override bool IsEnemiesLocked { get { return _lockEnemy; } }
    /// <summary>
    /// Always true while this note runs, whatever the config says.
    /// </summary>
    public override bool DisableFlipperHitPrediction { get { return true;} }

    public override IEnumerator Enumerator
    {
        get
        {
            // The wait comes before the lookup, so the first check happens about 0.1s in. The left
            // targets are tried first, then the right.
            while (_enemy == null)
            {
                if (Break) yield break;
                yield return new WaitForSeconds(0.1f);
                _enemy = _character.LeftChainingTargets.FirstOrDefault() as Enemy ??
                         _character.RightChainingTargets.FirstOrDefault() as Enemy;
            }
            // Subscribed only after an enemy is found. Every exit path below, and Stop, removes
            // this handler again.
            _enemy.OnFlipComplete += OnFlipCompete;

            _lockEnemy = true;

            var orientation = _character.GetOrientationTo(_enemy);
            // Example: if the enemy is on the Left, _lockLeftHit becomes false and _lockRightHit
            // stays true, so only the left touch works.
            _lockLeftHit = orientation != UnitBase.Side.Left;
            _lockRightHit = orientation != UnitBase.Side.Right;

            CreateTutorialBubble(_enemy.AssTransform);
            CreateFinger(orientation);

            while (_enemy.CurrentState != Unit.UnitState.Flip)
            {
                if (Break)
                {
                    _enemy.OnFlipComplete -= OnFlipCompete;
                    yield break;
                }
                yield return new WaitForSeconds(0.1f);
            }

            // Locks both sides while the flip plays out, so no extra hit lands during the
            // animation. The finger stays until Stop.
            _lockLeftHit = true;
            _lockRightHit = true;

            DestroyTutorialBubble();

            while (_waitForFlip)
            {
                if (Break)
                {
                    _enemy.OnFlipComplete -= OnFlipCompete;
                    yield break;
                }
                yield return new WaitForSeconds(0.1f);
            }

            // Puts the enemy back to Idle after the flip so the game can continue with it.
            _enemy.CurrentState = Unit.UnitState.Idle;
            IterateNextNote();
        }
    }

    public override void Execute()
    {
        // Must run before Enumerator starts, because the search loop reads _character.
        _character = Global.Instance.Character;
    }

    public override void Stop()
    {
        // _enemy may still be null if the note stops before any target is found.
        if (_enemy != null)
            _enemy.OnFlipComplete -= OnFlipCompete;
        DestroyTutorialBubble();
        DestroyFinger();
    }

    private void OnFlipCompete()
    {
        _waitForFlip = false;
    }
}
