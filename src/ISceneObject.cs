/*
 * Declares what a scene object exposes. It offers position, velocity, timing factors, collider
 * radius, effect map, and visibility and life flags. It also has calls for setup from a profile,
 * pausing, hit hints, effects, instant kills and material changes.
 */
using UnityEngine;

public interface ISceneObject
{
	UnityEngine.Vector3 Pos { get; set; }
	UnityEngine.Vector3 Velocity { get; }
	float TimeFactor { get; }
	float DeltaTime { get; }
	float ColliderRadius { get; }
	FxMap FxEventMap { get; }
	bool IsBeenVisibleOnTheScene { get; }
	bool IsDestroyed { get; }
	bool IsDead { get; }

	/// <summary>
	/// Returns a bool, so the caller learns whether setup from the profile succeeded.
	/// </summary>
	bool InitProfile(IObjectProfile profile);
	bool IsBetweenOf(ISceneObject obj1, ISceneObject obj2);
	float DistanceBetweenColliders(ISceneObject sceneObject);
	void SetPause(bool pause);
	void SetEnemyHitHints(EnemyHitHint enemyHitHint);
	void DestroyEnemyHitHints();
    /// <summary>
    /// Returns the particle system containers for the event; allowFxExchange is true when the
    /// caller omits it.
    /// </summary>
    System.Collections.Generic.List<FxController.ParticleSystemContainer> OnFxEvent(FxEventMapProfile.FxEvent fxEvent, bool allowFxExchange = true);
	void InstantKill(ISceneObject killer);
	void SetMaterial(UnitMaterialUtility.MaterialType materialType);
}
