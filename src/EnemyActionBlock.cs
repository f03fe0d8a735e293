/// <summary>
/// Враг блокирует удар и сам ударяет в ответ.
/// </summary>
public class EnemyActionBlock : EnemyActionBase {
    public override bool IterateAfterHurt {
        get {
            return true;
        }
    }

    /// <summary>
    /// The block is set up before the attack so that this attack is the one it catches; returns
    /// false because the enemy survives.
    /// </summary>
    public override bool DoAction(MainCharacter character, Unit enemy) {
        enemy.BlockNextHit(character);
        character.Attack(enemy, true);
        return false;
    }
}
