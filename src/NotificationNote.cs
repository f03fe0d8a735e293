/*
 * Shows a one-shot notification once no boss is active. It waits AppearTime of unpaused time,
 * shows the localized message in white, and advances at once without a hold.
 */
using System.Collections;
using UnityEngine;

public class NotificationNote : TutorialNoteBase
{
    public NotificationNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
    { }

    public override IEnumerator Enumerator
    {
        get
        {
            // Polls every frame until Global has no current boss.
            while(Global.Instance.CurrentBoss != null)
            {
                yield return null;
            }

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

            // The message key goes through Localization here, unlike the bubble and note helpers,
            // which receive the raw key.
            CombatSceneGuiMap.Instance.ShowNotification(Localization.Get(NoteConfig.MessageKey), Color.white);
            IterateNextNote();
        }
    }
}
