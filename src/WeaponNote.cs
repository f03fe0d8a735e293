/*
 * Tutorial step that teaches picking up a weapon. It locks both touch sides, waits for a Weapon to
 * exist, and then locks enemies. After AppearTime of unpaused time it points a bubble and a finger
 * at the weapon and opens only the side facing it. Once the character holds a weapon, it unlocks
 * enemies and advances.
 */
using System.Collections;
using UnityEngine;

public class WeaponNote : TutorialNoteBase
{
    private Weapon _weapon;
    private MainCharacter _character;
    /// <summary>
    /// All three flags start false. Enumerator sets them at the start, so this only matters before
    /// the coroutine runs.
    /// </summary>
    private bool _lockRightHit, _lockLeftHit, _lockGame;

    public WeaponNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
    { }

    public override bool IsLeftTouchLocked { get { return _lockLeftHit; } }
    public override bool IsRightTouchLocked { get { return _lockRightHit; } }
    public override bool IsEnemiesLocked { get { return _lockGame; } }

    public override IEnumerator Enumerator
    {
        get
        {
            // Blocks touch while the weapon has not appeared, so the player cannot act early.
            _lockRightHit = true;
            _lockLeftHit = true;

            while (_weapon == null)
            {
                if (Break) yield break;
                yield return new WaitForSeconds(0.1f);
                // Polls every 0.1s, after the wait, for any Weapon in the scene.
                _weapon = Object.FindObjectOfType<Weapon>();
            }

            // Enemies freeze from the moment the weapon appears, even during the appear delay.
            _lockGame = true;
            var timer = NoteConfig.AppearTime;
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

            CreateTutorialBubble(_weapon.transform);

            // Orientation is read after the delay, so it uses where the weapon is when the hint
            // appears.
            var weaponOrientation = _character.GetOrientationTo(_weapon);
            CreateFinger(weaponOrientation);
            // Example: weapon on the Right gives _lockLeftHit true and _lockRightHit false.
            _lockLeftHit = weaponOrientation != UnitBase.Side.Left;
            _lockRightHit = weaponOrientation != UnitBase.Side.Right;

            // Ends when the character holds any weapon, not only this one.
            while (_character.CurrentWeapon == null)
            {
                if (Break) yield break;
                yield return new WaitForSeconds(0.05f);
            }

            // Enemies are unlocked before Stop and the controller move on.
            _lockGame = false;
            IterateNextNote();
        }
    }

    public override void Execute()
    {
        // Must run before the coroutine reaches GetOrientationTo and CurrentWeapon.
        _character = Global.Instance.Character;
    }

    public override void Stop()
    {
        DestroyTutorialBubble();
        DestroyFinger();
    }
}
