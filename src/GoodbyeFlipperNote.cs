/// <summary>
/// Pair of HelloFlipperNote: the flipped enemy now stands on the other side, and the player kills
/// it from there, prompted as in HitEnemyNote. Hit prediction stays off, as in HelloFlipperNote.
/// </summary>
public class GoodbyeFlipperNote : HitEnemyNote
{
    public GoodbyeFlipperNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
    { }

    public override bool DisableFlipperHitPrediction { get { return true; } }
}
