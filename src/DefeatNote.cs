/*
 * Waits AppearTime of unpaused play, shows the GUI note, then polls until the listener registered
 * in Execute reports an Enemy killed, and moves to the next note. Execute must run before the
 * coroutine starts, because only that listener clears the flag; Stop undoes both the note and the
 * registration.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Step that leaves the player to defeat an enemy alone: no finger and no side lock, only the GUI
/// note. Any Enemy kill after Execute ends it.
/// </summary>
public class DefeatNote : TutorialNoteBase, IInteractiveObjectListener
{
    /// <summary>
    /// Cleared by the first Enemy kill and never set again, so a kill during the appear delay ends
    /// the later wait at once.
    /// </summary>
    private bool _waitForKill = true;

    public DefeatNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
    { }

    public override IEnumerator Enumerator
    {
        get
        {
            // Only unpaused ticks count, 0.05 s each: AppearTime 1 needs 20 of them.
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

            CreateNote();

            while (_waitForKill)
            {
                // Break lets a reset end the coroutine without moving on.
                if (Break) yield break;
                yield return new WaitForSeconds(0.1f);
            }

            IterateNextNote();
        }
    }

    public override void Execute()
    {
        base.Execute();
        InteractiveObjectListener.AddInteractiveObjectListener(this);
    }

    public override void Stop()
    {
        DestroyNote();
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
        base.Stop();
    }

    #region IInteractiveObjectListener implementation

    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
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
