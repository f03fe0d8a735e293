/// <summary>
/// Enemy action whose DoAction does nothing and returns false.
/// </summary>
public class EnemyActionHealth : EnemyActionBase {

    public override bool DoAction(MainCharacter character, Unit enemy) {
        return false;
    }

}
