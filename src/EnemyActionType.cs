/*
 * Serializable holder of an enemy action type. Its factory maps the enum value to a new action
 * object on each call.
 */
using System;

[Serializable]
public class EnemyActionType {
    public ActionType CurrentAction;

    // типы действий врага
    public enum ActionType {
        Die,
        Flip,
        Block,
        Health,
        Hit,
        ThrowProjectile,
        RunAway
    }

    /// <summary>
    /// Фабричный метод для создания действия врага по его типу.
    /// </summary>
    /// <param name="enemyActionType">Тип действия.</param>
    /// <returns>Само действие.</returns>
    public static IEnemyAction CreateEnemyAction(EnemyActionType enemyActionType) {
        // A fresh instance is made per call, but Flip's last state is static, so it is shared
        // anyway.
        switch (enemyActionType.CurrentAction) {
            case ActionType.Die:
                return new EnemyActionDie();
            case ActionType.Flip:
                return new EnemyActionFlip();
            case ActionType.Block:
                return new EnemyActionBlock();
            case ActionType.Health:
                return new EnemyActionHealth();
            case ActionType.Hit:
                return new EnemyActionHit();
            // ThrowProjectile and RunAway have no case and reach default, so callers get null for
            // them.
            default:
                return null;
        }
    }
}
