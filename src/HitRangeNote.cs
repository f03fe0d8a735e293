/*
 * Plain timed note that also shows the hit-range tutorial widget. The widget lives from Execute
 * until Stop.
 */
using UnityEngine;

public class HitRangeNote : Note
{
    private GameObject _note;

    public HitRangeNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
    { }

    public override void Execute()
    {
        base.Execute();
        // Created in Execute, separately from the timed text that the inherited Enumerator shows.
        _note = CombatSceneGuiMap.Instance.CreateTutorialHitRangeNote();
    }

    public override void Stop()
    {
        // Destroyed before the base Stop removes the text note.
        Object.Destroy(_note);
        base.Stop();
    }
}
