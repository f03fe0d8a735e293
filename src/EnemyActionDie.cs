/// <summary>
/// Враг умирает.
/// </summary>
public class EnemyActionDie : EnemyActionBase {
    public override bool IterateAfterHurt {
        get {
            return true;
        }
    }

	/// <summary>
	/// Attacks with the flag true and returns true, while Block and Flip return false.
	/// </summary>
	public override bool DoAction(MainCharacter character, Unit enemy) {
        character.Attack(enemy, true);
        return true;
	}	
}
