/// <summary>
/// Враг по дурости или из последних сил бьет игрока.
/// </summary>
public class EnemyActionHit : EnemyActionBase {

	/// <summary>
	/// The enemy and the player strike each other in that order; returns true, which ends the
	/// exchange.
	/// </summary>
	public override bool DoAction(MainCharacter character, Unit enemy) {
	    enemy.Hit(character);
	    character.Hit(enemy);
	    return true;
	}
}
