/// <summary>
/// Враг блокирует удар.
/// </summary>
public class EnemyActionFlip : EnemyActionBase {
    /// <summary>
    /// Static, so the last state is shared by every Flip action and every enemy.
    /// </summary>
    private static Unit.FlipState _lastFlipState;

	public override bool DoAction(MainCharacter character, Unit enemy) {
	    // With the buff flag set, the enemy only blocks and no flip state is rolled or recorded.
	    if (AbstractBuff.IsCanKillFlippersAny) {
	        enemy.Block(character);
	    } else {
	        Unit.FlipState state;
	        do {
	            // Range(1, 1000) yields 1–999, so % 3 gives 0–2. The loop rerolls until the state
	            // differs from the previous one.
	            state = (Unit.FlipState) (UnityEngine.Random.Range(1, 1000) % 3);
	        } while (_lastFlipState == state);
            enemy.Flip(character, state);
	        _lastFlipState = state;
	        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Block, (int) state == 0 ? 10 : 7);
	    }
		character.Attack(enemy, true);

	    MotionEffectController controller = MotionEffectController.Instance;
	    controller.StartMotionEffect(character.gameObject);
        controller.StartMotionEffect(enemy.gameObject);

        return false;
	}	
}
