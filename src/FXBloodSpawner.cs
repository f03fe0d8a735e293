/*
 * Leaves a trail of pooled blood emitters behind a moving object. Each frame it spaces emitters
 * along the path travelled since the previous spawn, at a random density per unit that is rerolled
 * over time and by count. All spawners share one static ring of 32 particles, which Init must fill
 * before any spawner updates; ClearAll drops it. A spawner stays off when its random roll fails or
 * a CriticalDeathBuff is active, and it stops after MaxTimeFromLastSpawn without emitting;
 * re-enabling arms it again. Time comes from TimeWarpContoller's particle clock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FXBloodSpawner : MonoBehaviour {
    /// <summary>
    /// As a struct the entry is copied into and out of the queue, so Timer must be set before the
    /// copy is enqueued again.
    /// </summary>
    struct ParticleContainer {
        public GameObject Particle;
        public float Timer;
        public float StartLifetime;
    }

    /// <summary>
    /// Caps emitters per frame, so a large jump cannot request more than 1000 at once.
    /// </summary>
    private const int EmitMax = 1000;
    private const float MaxTimeFromLastSpawn = 0.3f;
    [Tooltip("минимальное количество созданных эмитеров за каждый юнити-метр, который пролетел труп")]
    public float MinEmittersPerUnitTraveled = 1;
    [Tooltip("максимальное количество созданных эмитеров за каждый юнити-метр, который пролетел труп")]
    public float MaxEmittersPerUnitTraveled = 5;
    [Tooltip("скорость сдвигания оставших партиклов, чтобы небыло лесинки")]
    public float EmittersMoveSpeed = 1;
    [Tooltip("вероятность того, что система будет создавать партиклы")]
    public float SpawnProbability = 0.5f;

    [Tooltip(" время через которое пересчитывается количество испускаемых партиклов на метр")]
    public float RandomRecomputionInterval = 0.15f;
    [Tooltip("количество партиклов, при испускании которого пересчитывается количество испускаемых партиклов на метр")]
    public int EmittedParticlesToRecomputeRandom = 15;

    private Vector3 _lastSpawnPos;
    private Quaternion _lastSpawnRotation;
    private float _randomRecomputionTimer;
    private float _emittersPerUnitTraveled;
    private int _currentEmittedParticles;
    private float _timeFromLastSpawn;
    private bool _stop;
    private bool _isAwaitingReset;
    /// <summary>
    /// One ring shared by every spawner. It is null until Init runs and again after ClearAll.
    /// </summary>
    private static Queue<ParticleContainer> _particles;

    private void Start() {
        // Random.value lies in [0, 1], so with SpawnProbability 0.5 about half the spawners never
        // emit.
        if (SpawnProbability < UnityEngine.Random.value || AbstractBuff.AllBuffs.Any(b => b is CriticalDeathBuff)) {
            _stop = true;
            _isAwaitingReset = false;
        } else {
            _isAwaitingReset = true;
        }
    }

    private void Update() {
        // A pending reset restarts tracking from the current pose and clears _stop, so an enabled
        // spawner resumes even after it had stopped.
        if (_isAwaitingReset) {
            Reset();
            _isAwaitingReset = false;
            _stop = false;
        }

        if (_stop) {
            return;
        }

        CheckForFinishedParticles();
        SpawnParticles();
    }

    /// <summary>
    /// OnEnable runs before Start, so Start can still cancel this when the roll fails.
    /// </summary>
    private void OnEnable() {
        _isAwaitingReset = true;
    }

    public static void Init() {
        ClearAll();

        // Must run before any spawner updates, since Update reads the queue.
        _particles = new Queue<ParticleContainer>(32);
        for (int i = 0; i < 32; i++) {
            // Pooled particles start inactive at y = -10.
            var prt = AllocParticle(new Vector3(0f, -10f, 0f), Quaternion.identity);
            _particles.Enqueue(prt);
            prt.Particle.SetActive(false);
        }
    }

    public static void ClearAll() {
        _particles = null;
    }

    public static void ResetParticles() {
        foreach (var particle in _particles) {
            particle.Particle.SetActive(false);
        }
    }

    private void Reset() {
        _lastSpawnRotation = transform.rotation;
        _lastSpawnPos = transform.position;

        _emittersPerUnitTraveled = UnityEngine.Random.Range(MinEmittersPerUnitTraveled, MaxEmittersPerUnitTraveled);
    }

    private void SpawnParticles() {
        var myPos = transform.position;
        var myRot = transform.rotation;

        // Measured from the last spawn point, which stays behind on frames that spawn nothing.
        var distance = (_lastSpawnPos - myPos).magnitude;

        _randomRecomputionTimer -= TimeWarpContoller.Instance.ParticleEffectDeltaTime;
        // An interval of 0 turns off the time-based reroll.
        if (_randomRecomputionTimer <= 0 && !Mathf.Approximately(RandomRecomputionInterval, 0)) {
            _emittersPerUnitTraveled = UnityEngine.Random.Range(MinEmittersPerUnitTraveled, MaxEmittersPerUnitTraveled);
            _randomRecomputionTimer = RandomRecomputionInterval;
        }
        // Keeps the overflow: 18 emitted with a threshold of 15 leaves 3. A threshold of 0 turns
        // this off.
        if (_currentEmittedParticles >= EmittedParticlesToRecomputeRandom && EmittedParticlesToRecomputeRandom != 0) {
            _emittersPerUnitTraveled = UnityEngine.Random.Range(MinEmittersPerUnitTraveled, MaxEmittersPerUnitTraveled);
            _currentEmittedParticles -= EmittedParticlesToRecomputeRandom;
        }

        // For example, 0.6 units at 5 per unit rounds to 3 emitters, while 0.05 units rounds to 0.
        var toSpawn = Mathf.Min(EmitMax, Mathf.RoundToInt(distance * _emittersPerUnitTraveled));

        _currentEmittedParticles += toSpawn;

        Vector3 dir = transform.TransformDirection(new Vector3(0, 0, 1));
        // The segment is split into toSpawn + 1 steps, so 3 emitters sit at 1/4, 2/4 and 3/4 of
        // the way and never on the current position.
        Vector3 diff = (myPos - _lastSpawnPos) / (toSpawn + 1);
        var tick = TimeWarpContoller.Instance.ParticleEffectDeltaTime / (toSpawn + 1);
        for (int i = 1; i <= toSpawn; i++) {
            // Earlier emitters are pushed further along local forward, by toSpawn - i + 1 time
            // slices: 3, 2 and 1 slices for three emitters.
            Vector3 pos = diff * i + _lastSpawnPos + dir * EmittersMoveSpeed * tick * (toSpawn - i + 1);
            Quaternion rot = Quaternion.Lerp(_lastSpawnRotation, myRot, i / ((float)toSpawn + 1));

            GetParticle(pos, rot);

            _timeFromLastSpawn = 0;
        }

        // Spawning zeroed the idle time, so only frames that emit nothing let it reach the limit.
        _timeFromLastSpawn += TimeWarpContoller.Instance.ParticleEffectDeltaTime;
        if (_timeFromLastSpawn >= MaxTimeFromLastSpawn) {
            _stop = true;
        }

        // The next segment starts one step behind the current position. With no emitters, diff
        // spans the whole segment, so the start stays put and distance keeps accumulating.
        _lastSpawnPos = myPos - diff;
        // With toSpawn 0 the lerp factor is 0, so the start rotation is unchanged as well.
        _lastSpawnRotation = Quaternion.Lerp(_lastSpawnRotation, myRot, toSpawn / ((float)toSpawn + 1));
    }

    private void CheckForFinishedParticles() {
        // Walks the ring from its oldest entry and stops at the first inactive one.
        foreach (var particle in _particles) {
            if (!particle.Particle.activeSelf) {
                break;
            }
            // Timer holds an expiry time on the particle clock; once the clock passes it, the
            // emitter is hidden.
            if (particle.Timer < TimeWarpContoller.Instance.ParticleEffectTime) {
                particle.Particle.SetActive(false);
            }
        }
    }

    private static ParticleContainer GetParticle(Vector3 position, Quaternion rotation) {
        // Reuses the oldest entry and moves it to the back, so the 33rd request takes over the
        // first entry even if it is still showing.
        var part = _particles.Dequeue();
        part.Timer = part.StartLifetime + TimeWarpContoller.Instance.ParticleEffectTime;
        _particles.Enqueue(part);


        var trans = part.Particle.transform;
        trans.position = position;
        trans.rotation = rotation;

        // An already active object is switched off and back on a frame later, through a coroutine
        // on Global because this method is static.
        if (part.Particle.activeSelf) {
            Global.Instance.StartCoroutine(DelayedEnable(part.Particle));
        } else {
            part.Particle.SetActive(true);
        }

        return part;
    }

    private static IEnumerator DelayedEnable(GameObject obj) {
        obj.SetActive(false);
        yield return null;
        obj.SetActive(true);
    }

    private static ParticleContainer AllocParticle(Vector3 position, Quaternion rotation) {
        var obj = (GameObject)Instantiate(Global.Instance.CommonCombatSceneProfile.BloodParticle, position, rotation);
        obj.transform.parent = Global.Instance.BloodContainer;

        ParticleSystem system = obj.transform.GetComponent<ParticleSystem>();

        // When a WeaponMode is present, the root system and every child system take the profile's
        // blood color.
        bool hasWeaponMode = WeaponMode.Instance != null;
        if (hasWeaponMode) {
            if (system != null) {
                system.startColor = WeaponMode.Instance.Profile.BloodColor;
            }
            ParticleSystem[] objs = obj.transform.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem s in objs) {
                s.startColor = WeaponMode.Instance.Profile.BloodColor;
            }
        }            
        // Lifetime is the root system's duration, or 2 when the root has no ParticleSystem.
        return new ParticleContainer {
            Particle = obj,
            StartLifetime = system != null ? system.duration : 2
        };
    }
}
