/*
 * Counts enemies with IsBoss set that die to a projectile and marks the achievement reached once
 * the count meets SubBossCount. The count is kept in a KilledSubbosses XML attribute and synced
 * with the server as a plain number.
 */
using System.Xml;

public class SubBossKilledByProjectileAchievementHandler : AchievementHandlerBase<SubBossKilledByProjectileAchievement>
{
    override public string ServerProgress
    {
        get { return _killedSubBossCount.ToString(); }
    }//Property

    override public bool HasContent
    {
        get { return true; }
    }//Property

    override public void MergeServerProgress (string progress)
    {
        MergeCounter (progress, ref _killedSubBossCount);
    }//Method

    override public void CheckArrive ()
    {
        IsArrived = _killedSubBossCount >= Profile.SubBossCount;
    }//Method

    override public void OnEnemyKilled (Unit killer, Unit victim, Projectile projectile)
    {
        base.OnEnemyKilled (killer, victim, projectile);
        // Any projectile counts here because its team is not checked; kills without a projectile
        // or without a victim are ignored.
        if (projectile == null || victim == null || !victim.IsBoss)
            return;

        _killedSubBossCount++;
        IsDirty = true;
        CheckArrive ();
    }//Method

    public override XmlNode CreateNode (XmlDocument document)
    {
        var node = base.CreateNode (document);

        var attribute = document.CreateAttribute ("KilledSubbosses");
        attribute.Value = _killedSubBossCount.ToString ();
        node.Attributes.Append (attribute);

        return node;
    }//Method

    public override void ReadNode (XmlNode node)
    {
        _killedSubBossCount = 0;
        base.ReadNode (node);
        
        string progressValue = node.Attributes ["KilledSubbosses"].Value;
        // An attribute value that does not parse leaves the count at 0.
        int.TryParse (progressValue, out _killedSubBossCount);
    }//Method

    private int _killedSubBossCount;
}//Class
