/// <summary>
/// Enemy action base; IterateAfterHurt is false unless a subclass overrides it.
/// </summary>
public abstract class EnemyActionBase : IEnemyAction {

    public virtual bool IterateAfterHurt {
        get {
            return false;
        }
    }

    public abstract bool DoAction(MainCharacter character, Unit enemy);
}
