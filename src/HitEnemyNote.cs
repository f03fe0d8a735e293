/*
 * Tutorial step that teaches hitting an enemy. It finds the first Enemy among the character's
 * chaining targets, locks enemies, and opens touch only on the side facing it. The step shows a
 * bubble and a finger. It advances when the listener reports any Enemy killed. Execute and Stop
 * also run the base behaviour, which includes the optional critical next hit.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class HitEnemyNote : TutorialNoteBase, IInteractiveObjectListener
{
    private Enemy _enemy;
    private MainCharacter _character;

    private bool _lockEnemy;
    /// <summary>
    /// Both sides start locked, so no hit is possible before the target is picked.
    /// </summary>
    private bool _lockRightHit = true, _lockLeftHit = true;
    /// <summary>
    /// Set false by OnInteractiveObjectKilled once it is registered as a listener.
    /// </summary>
    private bool _waitForKill = true;

    public HitEnemyNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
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
                // The first lookup happens after the first 0.1s wait. Left targets win over right
                // ones.
                _enemy = _character.LeftChainingTargets.FirstOrDefault() as Enemy ??
                         _character.RightChainingTargets.FirstOrDefault() as Enemy;
            }

            _lockEnemy = true;
            var side = _character.GetOrientationTo(_enemy);
            // Example: side Right gives _lockLeftHit true and _lockRightHit false.
            _lockLeftHit = side != UnitBase.Side.Left;
            _lockRightHit = side != UnitBase.Side.Right;

            CreateTutorialBubble(_enemy.AssTransform);
            CreateFinger(side);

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
        // The base call sets CriticalDeathController's NextHitCritical when the config asks for
        // it.
        base.Execute();
        InteractiveObjectListener.AddInteractiveObjectListener(this);
        _character = Global.Instance.Character;
    }

    public override void Stop()
    {
        DestroyTutorialBubble();
        DestroyFinger();
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
        // Visuals and the listener are removed before the base Stop, which does nothing by itself.
        base.Stop();
    }

    #region IInteractiveObjectListener implementation

    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
        // The type check ignores kills of non-Enemy objects such as projectiles.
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
