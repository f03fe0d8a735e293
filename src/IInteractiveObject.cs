/// <summary>
/// Extends ISceneObject with an active flag, an action count, Interact returning bool, and
/// RecalcTimeToAttack.
/// </summary>
public interface IInteractiveObject : ISceneObject
{
	bool IsActive { get; }

	int AvaliableActionsCount { get; }

	bool Interact (MainCharacter character);

	float RecalcTimeToAttack ();
}
