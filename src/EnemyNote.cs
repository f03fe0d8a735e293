/*
 * Polls every 0.1 s for an enemy among the hero's chaining targets, then locks enemies, waits
 * AppearTime of unpaused play, points a bubble at that enemy and keeps it for HoldDuration before
 * moving to the next note. Break ends the coroutine at any poll, and Stop removes the bubble.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Timed step that points a bubble at the first enemy to come within the hero's chaining range.
/// Enemies lock once it is found, so the spawner keeps running until then.
/// </summary>
public class EnemyNote : TutorialNoteBase
{
    private Enemy _enemy;
    private bool _lockEnemy;

    public EnemyNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
    { }

    public override bool IsEnemiesLocked { get { return _lockEnemy; } }

    public override IEnumerator Enumerator
    {
        get
        {
            var character = Global.Instance.Character;
            while (_enemy == null)
            {
                if (Break) yield break;
                yield return new WaitForSeconds(0.1f);
                // Only the first target on each side is checked; if the left one is missing or not
                // an Enemy, the right one is tried, and the search repeats until one is found.
                _enemy = character.LeftChainingTargets.FirstOrDefault() as Enemy ??
                         character.RightChainingTargets.FirstOrDefault() as Enemy;
            }

            // Stays true until the note ends, and the controller reads it through IsEnemiesLocked.
            _lockEnemy = true;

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

            CreateTutorialBubble(_enemy.AssTransform);

            timer = NoteConfig.HoldDuration;
            while (timer > 0)
            {
                if (Break) yield break;

                if (!Global.Instance.GamePause)
                {
                    timer -= 0.05f;
                }

                yield return new WaitForSeconds(0.05f);
            }

            IterateNextNote();
        }
    }

    public override void Stop()
    {
        DestroyTutorialBubble();
        base.Stop();
    }
}
