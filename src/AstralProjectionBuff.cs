/*
 * Runs a skill that, once Execute registers it for input, waits for the first left or right touch.
 * It then snapshots the live targets in the character's full hit range and removes them one at a
 * time; each removal spawns a mirrored clone at the target and kills the target after a delay.
 * When the list is empty and every clone is gone, it spawns an astral weapon for the character.
 * When that weapon is gone, the buff stops and destroys itself. Input stays locked until the
 * weapon spawns.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AstralProjectionBuff : BuffBase<AstralProjectionBuffProfile>, IInputListener
{
    /// <summary>
    /// Starts at 0, so the first target is taken on the first started Update; after that, one
    /// target per InRangeKillInterval.
    /// </summary>
    private float _killTimer;
    private List<IInteractiveObject> _nearTargets;
    private Weapon _astralWeapon;
    private bool _weaponSpawned;
    private bool _isStarted;
    private readonly List<GameObject> clones = new List<GameObject>();

    public override bool LockInput { get { return !_weaponSpawned; } }
    public override bool LockEnemies { get { return !_weaponSpawned && _isStarted; } }
    public override bool CanStartBossFight { get { return false; } }

    public override bool IsStarted
    {
        get { return _isStarted; }
    }

    public override void Execute()
    {
        base.Execute();
        Global.Instance.AddInputListener(this);
    }

    private void StartSkill()
    {
        if (_isStarted)
        {
            return;
        }

        // Taken once, so enemies that enter range later are never added. An empty snapshot leads
        // straight to the weapon phase.
        _nearTargets = Character.AllInteractiveObjectsInHitFullRange.Where(e => !e.IsDead).ToList();
        Character.IsWeaponHidden = true;
        MaterialController2.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.AstralProjection, this, null);
        _isStarted = true;
    }

    public override void Update()
    {
        base.Update();
        if (!_isStarted)
        {
            return;
        }

        if (_nearTargets.Count == 0)
        {
            // Destroyed clones compare equal to null under Unity's object equality, and All over
            // an empty list is true.
            if (clones.All(c => c == null))
            {
                if (!_weaponSpawned)
                {
                    _weaponSpawned = true;
                    // Guarded by _weaponSpawned so the weapon spawns only once, although this
                    // branch runs every frame until the weapon disappears.
                    _astralWeapon = Weapon.SpawnWeapon(Profile.AstralThrower, Character, Character.Pos, Character.transform.rotation);
                    foreach (var io in Global.Instance.AllInteractiveObjects)
                    {
                        var enemy = io as Enemy;
                        if (enemy != null)
                        {
                            enemy.StartInstantHitLocker();
                        }
                    }
                }
                if (_astralWeapon == null)
                {
                    Stop();
                    CallDestoy();
                }
                return;
            }
        }
        UpdateKilling();
    }

    private void UpdateKilling()
    {

        _killTimer -= Character.DeltaTime;
        if (_killTimer <= 0 && _nearTargets.Count != 0)
        {
            // Adding the interval instead of resetting keeps the overshoot. With a 0.3 interval
            // and the timer at -0.05, the next kill comes 0.25 later.
            _killTimer += Profile.InRangeKillInterval;
            // Takes targets from the end of the list, so removal is cheap. Targets that died
            // meanwhile are dropped without a clone.
            var target = _nearTargets.Last();
            _nearTargets.RemoveAt(_nearTargets.Count - 1);
            if (target != null && !target.IsDead)
            {
                CreateClone(target);
                StartCoroutine(KillDelayed(target));
            }
        }
    }

    private IEnumerator KillDelayed(IInteractiveObject target)
    {
        var timer = Profile.KillDelay;
        // Counts down with the character's DeltaTime each frame rather than waiting fixed seconds.
        // The coroutine runs on this component, so it ends if the buff is destroyed first.
        while (timer > 0)
        {
            timer -= Character.DeltaTime;
            yield return null;
        }
        var enemy = target as Enemy;
        var proj = target as Projectile;
        if (enemy != null)
        {
            enemy.InstantKill(Scoring.HitType.SkillCast);
        }
        if (proj != null)
        {
            proj.InstantKill(Scoring.HitType.SkillCast);
        }
    }

    private void CreateClone(IInteractiveObject target)
    {
        var clone = (GameObject)Instantiate(Profile.AstralProjectionPrefab, target.Pos, Quaternion.identity);
        // Mirrors the clone on x: orientation value 0 keeps scale 1, and any other value gives -1.
        clone.transform.localScale = new Vector3((int) Character.Orientation == 0 ? 1 : -1, 1, 1);
        var cloneScript = clone.GetComponent<AstralClone>();
        cloneScript.SetAnimation(Unit.MainAnimationState.Buff, 5);
        cloneScript.Lifetime = Profile.CloneLifetime;
        clones.Add(clone);
    }

    public override void Stop()
    {
        base.Stop();
        MaterialController2.Instance.StopEvent(this);
        Character.IsWeaponHidden = false;
        // Unregisters the listener so touches after stopping no longer reach StartSkill.
        Global.Instance.RemoveInputListener(this);
    }

    public void OnLeftTouch()
    {
        StartSkill();
    }

    public void OnRightTouch()
    {
        StartSkill();
    }
}
