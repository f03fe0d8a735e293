/*
 * Tutorial step that teaches hitting a projectile. It waits for a Projectile to exist, then leaves
 * touch open while the projectile flies in. Once the projectile is within the character's full hit
 * range, it locks enemies and opens only the side facing the projectile, with a note and a finger.
 * The step advances when the listener reports a Projectile killed.
 */
using System.Collections;
using UnityEngine;

public class ProjectileNote : TutorialNoteBase, IInteractiveObjectListener
{
    private MainCharacter _character;
    private Projectile _projectile;

    private bool _lockEnemy;
    /// <summary>
    /// Both sides start unlocked, unlike the enemy notes.
    /// </summary>
    private bool _lockRightHit, _lockLeftHit;

    /// <summary>
    /// Cleared only when OnInteractiveObjectKilled sees a Projectile.
    /// </summary>
    private bool _waitForKill = true;

    public ProjectileNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
    { }

    public override bool IsLeftTouchLocked { get { return _lockLeftHit; } }
    public override bool IsRightTouchLocked { get { return _lockRightHit; } }
    public override bool IsEnemiesLocked { get { return _lockEnemy; } }

    public override IEnumerator Enumerator
    {
        get
        {
            while (_projectile == null)
            {
                if (Break) yield break;
                yield return new WaitForSeconds(0.03f);
                // Polls every 0.03s for any Projectile in the scene.
                _projectile = Object.FindObjectOfType<Projectile>();
            }

            _lockLeftHit = false;
            _lockRightHit = false;

            // The gap is the horizontal distance minus the projectile's radius. Example:
            // projectile x 10, character x 4, radius 1 gives 5; with a full hit range of 3 the
            // loop waits. At projectile x 8 the gap is 3, no longer greater than 3, so the loop
            // ends.
            while (Mathf.Abs(_projectile.Pos.x - _character.Pos.x) - _projectile.ColliderRadius >
                   _character.GetFullHitRange(_character.GetOrientationTo(_projectile)))
            {
                if (Break)
                {
                    yield break;
                }
                yield return new WaitForSeconds(0.03f);
            }

            // Enemies are frozen only once the projectile is within reach, so the player can
            // react.
            _lockEnemy = true;

            var orientation = _character.GetOrientationTo(_projectile);
            // Only the touch on the projectile's side stays usable.
            _lockLeftHit = orientation != UnitBase.Side.Left;
            _lockRightHit = orientation != UnitBase.Side.Right;

            CreateNote();
            CreateFinger(orientation);

            while (_waitForKill)
            {
                if (Break) yield break;
                yield return new WaitForSeconds(0.05f);
            }

            IterateNextNote();
        }
    }

    public override void Execute()
    {
        // The listener is registered before the coroutine, so the kill callback is in place.
        InteractiveObjectListener.AddInteractiveObjectListener(this);
        _character = Global.Instance.Character;
    }

    public override void Stop()
    {
        DestroyNote();
        DestroyFinger();
        // Mirrors Execute by removing the listener, so no later kill reaches this note.
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
    }

    #region IInteractiveObjectListener implementation

    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
        // Enemy kills are ignored. Only a Projectile kill ends the step.
        if (interactiveObject is Projectile)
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
