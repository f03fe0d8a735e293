/*
 * Timed tutorial step that points a bubble at the main character while enemies stay locked. It
 * waits AppearTime, shows the bubble, holds it for HoldDuration, then advances. Both timers count
 * only unpaused time.
 */
using System.Collections;
using UnityEngine;

public class MainCharacterNote : TutorialNoteBase
{
    public MainCharacterNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
    { }

    /// <summary>
    /// Enemies stay locked for the whole step, even during the appear delay.
    /// </summary>
    public override bool IsEnemiesLocked { get{ return true;} }

    public override IEnumerator Enumerator
    {
        get
        {
            var timer = NoteConfig.AppearTime;
            // Each 0.05s step takes 0.05 off only while the game is unpaused. An AppearTime of 1
            // therefore needs roughly 20 unpaused steps.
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

            CreateTutorialBubble(Global.Instance.Character.AssTransform);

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

    /// <summary>
    /// Empty, so the base critical-hit setting is not applied for this note type.
    /// </summary>
    public override void Execute()
    { }

    public override void Stop()
    {
        DestroyTutorialBubble();
    }
}
