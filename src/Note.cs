/*
 * Generic timed text note. It waits AppearTime of unpaused time, shows a GUI note with the
 * config's message, holds it for HoldDuration, then advances.
 */
using System.Collections;
using UnityEngine;

public class Note : TutorialNoteBase
{
    public Note(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
    { }

    public override IEnumerator Enumerator
    {
        get
        {
            // Pause does not reduce the timer, so a paused game keeps the note waiting.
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

            // Uses the base helper, which keeps the created note so that Stop can destroy it.
            CreateNote();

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
        // Destroying first lets subclasses such as HitRangeNote add their own cleanup around it.
        DestroyNote();
        base.Stop();
    }
}
