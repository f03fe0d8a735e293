/*
 * Waits AppearTime of unpaused play, shows the health GUI, points a bubble at it and waits
 * HoldDuration before moving to the next note. Both waits count down in 0.05 s ticks and skip
 * paused time.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Timed step that shows the health GUI, hidden since the tutorial started, and points a bubble at
/// it. The health GUI stays shown afterwards.
/// </summary>
public class HealthNote : TutorialNoteBase
{
    public HealthNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
    { }

    public override IEnumerator Enumerator
    {
        get
        {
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

            // Only disablers of the Health type are turned back on; the others stay hidden, and
            // Stop does not hide these again.
            foreach (var disabler in TutorialGuiDisabler.TutorialGuiDisablers.Where(x => x.Type == TutorialGuiDisabler.GuiType.Health))
            {
                NGUITools.SetActive(disabler.gameObject, true);
            }

            CreateHealthBubble();

            timer = NoteConfig.HoldDuration;
            while (timer > 0)
            {
                // A Break here leaves the health GUI shown and the bubble for Stop to remove.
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
