/*
 * Counts enemies the character kills directly with a held weapon that does not fire projectiles,
 * and marks the achievement reached once the count meets KilledEnemiesCount. The counter is saved
 * as a KilledByWeaponCount XML attribute and synced with the server as a plain number.
 */
using System.Xml;

public class EnemyKilledByWeaponAchievementHandler : AchievementHandlerBase<EnemyKilledByWeaponAchievement>
{
    override public void OnEnemyKilled (Unit killer, Unit victim, Projectile projectile)
    {
        base.OnEnemyKilled (killer, victim, projectile);
        // Any kill that arrives with a projectile is skipped here, before the weapon is looked at.
        if (projectile != null)
            return;

        var weapon = Global.Instance.Character.CurrentWeapon;
        // The kill is ignored with no weapon equipped or with a weapon whose IsShotsProjectiles is
        // set. The weapon is read at the moment the kill is reported.
        if (weapon == null || weapon.IsShotsProjectiles)
            return;

        _killedCount++;
        IsDirty = true;
        CheckArrive ();
    }//Method

    override public void CheckArrive ()
    {
        IsArrived = _killedCount >= Profile.KilledEnemiesCount;
    }//Method

    override public void MergeServerProgress (string progress)
    {
        MergeCounter (progress, ref _killedCount);
    }//Method

    override public string ServerProgress
    {
        get { return _killedCount.ToString(); }
    }//Property

    override public bool HasContent
    {
        get { return true; }
    }//Property

    public override XmlNode CreateNode (XmlDocument document)
    {
        var node = base.CreateNode (document);
        var attribute = document.CreateAttribute ("KilledByWeaponCount");
        attribute.Value = _killedCount.ToString ();
        node.Attributes.Append (attribute);

        return node;
    }//Method

    public override void ReadNode (XmlNode node)
    {
        _killedCount = 0;
        base.ReadNode (node);

        string progressValue = node.Attributes ["KilledByWeaponCount"].Value;
        int.TryParse (progressValue, out _killedCount);
    }//Method

    private int _killedCount;
}//Class
