/*
 * Keeps pools of particle-effect instances, one pool per prefab name. The StartEffect overloads
 * hand instances out, and RemoveFx takes them back, either at once or after a soft fade run as a
 * coroutine. Each frame Update drives every in-use container's time-warp speed and transform
 * following, then counts its timer down. Expired containers are freed only after the loop ends. A
 * container moves between the used set and the available list under its prefab name, and a new
 * instance is made only when that list is empty. SetFxMap hands the profile loaded in Awake to
 * FxMap components.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// управляет частицами
/// </summary>
public class FxController : MonoBehaviour
{
    /// <summary>
    /// Loaded once in Awake. If the asset is missing it stays null, and SetFxMap then returns null.
    /// </summary>
    private FxEventMapProfile _profile;

    /// <summary>
    /// ParticleSystemContainer, сгруппированные по имени их эффект-префаба
    /// </summary>
    private readonly Dictionary<string, HashSet<ParticleSystemContainer>> _pscUsedPool =
        new Dictionary<string, HashSet<ParticleSystemContainer>>();

    /// <summary>
    /// Idle containers keyed by prefab name, so prefabs with the same name share one pool. While a
    /// soft-removal coroutine runs, a container sits in neither this list nor the used set.
    /// </summary>
    private readonly Dictionary<string, List<ParticleSystemContainer>> _pscAvailablePool =
        new Dictionary<string, List<ParticleSystemContainer>>();

    /// <summary>
    /// Set in Awake to the latest controller and cleared in OnDestroy only if it still refers to
    /// this one.
    /// </summary>
    public static FxController Instance { get; private set; }

    /// <summary>
    /// Ссылки на корневые object, под которыми генерятся частицы (например кровь)
    /// </summary>
    public readonly List<GameObject> NonStandartParticleObjects = new List<GameObject>();

    /// <summary>
    /// Недостижимые частицы
    /// </summary>
    private readonly List<ParticleSystemContainer> _particlesToFree = new List<ParticleSystemContainer>();

    #region life cycle

    private void Awake()
    {
        _profile = Resources.Load<FxEventMapProfile>("DesignData/FxConfig/FxEventMapProfile");
        Instance = this;
    }

    private void OnDestroy()
    {
        // Keeps the destruction of some other, older controller from nulling the active reference.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// The timer is reduced by the parent's DeltaTime while the parent exists and isn't destroyed,
    /// otherwise by Time.deltaTime. For example, a 3.5 s timer under a parent whose delta is 0
    /// during pause never runs out while paused.
    /// </summary>
    private void Update()
    {
        // Обновляем всё
        foreach (var pair in _pscUsedPool)
        {
            foreach (ParticleSystemContainer particleSystemContainer in pair.Value)
            {
                // Time warp and transform following run before the expiry check, so they also run
                // on the frame an effect expires.
                particleSystemContainer.Update();
                // Безлимит - не трогаем
                if (particleSystemContainer.Unlimited)
                {
                    // Unlimited containers never expire here; only an explicit RemoveFx or Reset
                    // returns them.
                    continue;
                }
                // По таймеру - уменьшаем
                particleSystemContainer.Timer -= particleSystemContainer.Parent == null || particleSystemContainer.Parent.IsDestroyed
                    ? Time.deltaTime //прогнозируем примерное время которое будет дальше
                    : particleSystemContainer.Parent.DeltaTime;//Игнорируем паузу

                // если часики пошли в минус - уничтожаем
                if (particleSystemContainer.Timer > 0)
                {
                    continue;
                }
                // Collected rather than removed now, because RemoveFx deletes from the HashSet
                // being enumerated, and changing a HashSet during foreach throws
                // InvalidOperationException.
                _particlesToFree.Add(particleSystemContainer);
            }
        }

        // Удаляем
        foreach (ParticleSystemContainer particleSystemContainer in _particlesToFree)
        {
            // Soft removal is allowed here, so containers with a SoftRemoveTimer fade out before
            // going back to the pool.
            RemoveFx(particleSystemContainer);
        }
        // Cleared so the same list can be reused next frame without allocating.
        _particlesToFree.Clear();
    }

    /// <summary>
    /// Stops emission and caps live particles so that everything is gone within SoftRemoveTimer.
    /// For example, with 0.5 a particle whose lifetime field is 2 is set to 0.5, while one at 0.3
    /// is left alone.
    /// </summary>
    private void SoftStopSystem(ParticleSystemContainer particleSystemContainer)
    {
        float softRemoveTimer = particleSystemContainer.SoftRemoveTimer;
        // Uses the same 0.001 threshold as RemoveFx, so only containers routed to the delayed path
        // are touched.
        if (softRemoveTimer > 0.001f)
        {
            // Includes inactive child systems (true), so hidden sub-emitters are stopped as well.
            foreach (ParticleSystem particleSystem in particleSystemContainer.Effect.GetComponentsInChildren<ParticleSystem>(true))
            {
                particleSystem.startLifetime = softRemoveTimer;
                particleSystem.enableEmission = false;

                // Sized to the current particle count so that GetParticles and SetParticles cover
                // every live particle.
                ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particleSystem.particleCount];
                particleSystem.GetParticles(particles);
                for (int i = 0; i < particles.Length; i++)
                    if (particles[i].lifetime > softRemoveTimer)
                    {
                        particles[i].lifetime = softRemoveTimer;
                    }
                particleSystem.SetParticles(particles, particles.Length);
            }
        }
    }

    #endregion

    public void Reset()
    {
        // The values and each set are copied with ToList because RemoveFx removes entries from the
        // live sets.
        foreach (var pair in _pscUsedPool.Values.ToList()) //Tolist to avoid _pscUsedPool changes
        {
            foreach (ParticleSystemContainer particleSystemContainer in pair.ToList())
            {
                // Soft removal is disabled, so every container returns to the available list at
                // once and no coroutine outlives the reset.
                RemoveFx(particleSystemContainer, false);
            }

            // After the inner loop each set should be empty; anything left is logged as an error.
            if (pair.Count > 0)
            {
                Debug.LogError("error in FxController.Reset");
            }
        }

        // Null entries are skipped, since these objects may already have been destroyed elsewhere.
        foreach (GameObject go in NonStandartParticleObjects)
        {
            if (go != null)
                Destroy(go);
        }
        NonStandartParticleObjects.Clear();
    }

    #region game object events

    public void OnFxComponentDestroyed(FxComponent fxComponent)
    {
        // Не будем отменять FX, ибо из-за этого кровь перестает капать когда персонаж умирает
    }

    #endregion

    #region fx operations

    /// <summary>
    /// Создает Fx
    /// </summary>
    public ParticleSystemContainer StartEffect(GameObject prefab, ISceneObject parentObject = null, EffectPriority priority = EffectPriority.Normal)
    {
        // Position and rotation are left null, so the effect appears at (0, 10, 0) with the
        // prefab's rotation.
        return StartEffect(prefab, parentObject, null, null, priority);
    }

    /// <summary>
    /// Создает Fx
    /// </summary>
    public ParticleSystemContainer StartEffect(GameObject prefab, ISceneObject parentObject, Vector3? position, Quaternion? rotation, EffectPriority priority = EffectPriority.Normal)
    {
        // A null prefab returns null, as does a failed pool fetch, so callers must check the
        // result.
        if (prefab == null) return null;
        ParticleSystemContainer particleSystemContainer = GetParticleSystemContainer(prefab, position, rotation);
        if (particleSystemContainer == null) return null;
        var particleSystem = particleSystemContainer.Effect.transform.FindFirstComponent<ParticleSystem>();
        // The lifetime is the first particle system's duration plus startLifetime. For example, 2
        // + 1.5 gives a 3.5 s timer; without a particle system it falls back to 5 s.
        particleSystemContainer.Timer = particleSystem != null ? particleSystem.duration + particleSystem.startLifetime : 5f;
        particleSystemContainer.Parent = parentObject;
        return particleSystemContainer;
    }

    /// <summary>
    /// Создает Fx и связывает с трансформом
    /// </summary>
    public ParticleSystemContainer StartEffect(GameObject prefab, Transform parentTransform, ISceneObject parentObject = null)
    {
        // Position and rotation are copied from the transform only once here. Continuous following
        // needs UseTransformInherition, which only the EffectAndTransformInfo overload sets.
        ParticleSystemContainer particleSystemContainer = StartEffect(prefab, parentObject);
        if (particleSystemContainer == null)
            return null;
        particleSystemContainer.ParentTransform = parentTransform;
        particleSystemContainer.Effect.transform.position = parentTransform.position;
        particleSystemContainer.Effect.transform.rotation = parentTransform.rotation;
        return particleSystemContainer;
    }

    /// <summary>
    /// Создает Fx и связывает с трансформом
    /// </summary>
    public ParticleSystemContainer StartEffect(FxMap.EffectAndTransformInfo effectInfo, ISceneObject parentObject = null)
    {
        ParticleSystemContainer particleSystemContainer = StartEffect(effectInfo.EffectPrefab, parentObject);
        if (particleSystemContainer == null)
            return null;
        particleSystemContainer.ParentTransform = effectInfo.EffectTransform;
        particleSystemContainer.InheritPosition = effectInfo.InheritPosition;
        particleSystemContainer.InheritRotation = effectInfo.InheritRotation;
        particleSystemContainer.OnlyMirrorRotation = effectInfo.OnlyMirrorRotation;
        particleSystemContainer.InheritionTimer = effectInfo.InheritionDuration;
        particleSystemContainer.KeepPrefabRotation = effectInfo.KeepPrefabRotation;
        particleSystemContainer.CustomInheritAction = effectInfo.CustomInheritAction;
        // Without this flag ApplyInherition returns early and no initial placement happens.
        particleSystemContainer.UseTransformInherition = true;

        particleSystemContainer.WarpTarget = effectInfo.WarpTarget;

        particleSystemContainer.SoftRemoveTimer = effectInfo.SoftRemoveTimer;
        // Runs after every inheritance field is assigned, so the first placement already honours
        // KeepPrefabRotation and mirroring.
        particleSystemContainer.ApplyInherition();
        return particleSystemContainer;
    }

    /// <summary>
    /// Взывается на добавление компоненты
    /// </summary>
    public FxMap SetFxMap(GameObject go)
    {
        // Returns null when no profile was loaded or no object was given.
        if (_profile == null || go == null) return null;
        var fxMap = go.GetComponent<FxMap>();
        // An existing FxMap is reused, so SetProfile rebuilds its maps instead of adding a second
        // component.
        if (fxMap == null) fxMap = go.AddComponent<FxMap>();
        fxMap.SetProfile(_profile);
        return fxMap;
    }

    /// <summary>
    /// удаляет Fx
    /// </summary>
    public void RemoveFx(ParticleSystemContainer particleSystemContainer, bool allowSoftRemove = true)
    {
        // The prefab-name key was created by GetParticleSystemContainer, so a container must come
        // from this controller. Removing an already removed container from the HashSet is a no-op.
        _pscUsedPool[particleSystemContainer.EffectPrefab.name].Remove(particleSystemContainer);

        if (allowSoftRemove && particleSystemContainer.SoftRemoveTimer > 0.001f)
        {
            // The coroutine runs on this MonoBehaviour, so it ends if the controller is disabled
            // or destroyed.
            StartCoroutine(DelayedFreeParticleSystemContainer(particleSystemContainer));
        }
        else
        {
            FreeParticleSystemContainer(particleSystemContainer);
        }
    }

    #endregion

    #region GetParticleSystemContainer

    /// <summary>
    /// Получить свободный ParticleSystemContainer
    /// </summary>
    private ParticleSystemContainer GetParticleSystemContainer(GameObject prefab, Vector3? position, Quaternion? rotation)
    {
        string prefabName = prefab.name;
        List<ParticleSystemContainer> avaliableContainers;
        // Both pool entries for a name are created together on first request.
        // FreeParticleSystemContainer relies on the available entry existing.
        if (!_pscAvailablePool.TryGetValue(prefabName, out avaliableContainers))
        {
            _pscAvailablePool[prefabName] = avaliableContainers = new List<ParticleSystemContainer>();
        }
        HashSet<ParticleSystemContainer> usedContainers;
        if (!_pscUsedPool.TryGetValue(prefabName, out usedContainers))
        {
            _pscUsedPool[prefabName] = usedContainers = new HashSet<ParticleSystemContainer>();
        }
        ParticleSystemContainer particleSystemContainer;
        //  если нету свободного - создать новый
        if (!avaliableContainers.Any())
        {
            // Создаём новый
            var go = (GameObject)Instantiate(prefab, position ?? new Vector3(0, 10, 0), rotation ?? prefab.transform.rotation);
            // New instances have their renderers moved to the "Dynamics" layer.
            go.SetRendererLayerRecursive(LayerMask.NameToLayer("Dynamics"));
            particleSystemContainer = new ParticleSystemContainer
            {
                EmiterController = go.AddComponent<FxComponent>(),
                Effect = go,
                EffectPrefab = prefab
            };

            // Every pooled instance lives under Global.Instance.BloodContainer until it is
            // returned.
            particleSystemContainer.Effect.transform.parent = Global.Instance.BloodContainer;
            particleSystemContainer.Effect.SetActive(true);
            // Init runs before StartEffect assigns Timer and the inheritance fields, so the cached
            // start values are the freshly constructed defaults.
            particleSystemContainer.Init();
        }
        else
        {
            // Берём последний свободный
            particleSystemContainer = avaliableContainers[avaliableContainers.Count - 1];
            // Taking the last element makes the removal O(1) with no shifting.
            avaliableContainers.RemoveAt(avaliableContainers.Count - 1);
            // Restores the emission and start lifetime that SoftStopSystem changed, and clears the
            // previous parent references.
            particleSystemContainer.Reset();
            particleSystemContainer.Effect.SetActive(true);

            particleSystemContainer.Effect.transform.position = position ?? new Vector3(0, 10, 0);
            // A reused instance must be moved explicitly; a new one gets its pose from
            // Instantiate.
            particleSystemContainer.Effect.transform.rotation = rotation ?? particleSystemContainer.EffectPrefab.transform.rotation;
        }
        usedContainers.Add(particleSystemContainer);
        return particleSystemContainer;
    }

    /// <summary>
    /// Вернуть ParticleSystemContainer в пул
    /// </summary>
    private void FreeParticleSystemContainer(ParticleSystemContainer psc)
    {
        // A container without a prefab can't be keyed, so it is logged and dropped from both
        // pools.
        if (psc.EffectPrefab == null)
        {
            Debug.LogError("error in FreeParticleSystemContainer");
            return;
        }
        // If the GameObject was destroyed, the container is simply not returned to the pool.
        if (psc.Effect == null) return;

        _pscAvailablePool[psc.EffectPrefab.name].Add(psc);
        psc.Unlimited = false;
        psc.Timer = 0f;
        psc.Effect.transform.parent = Global.Instance.BloodContainer;
        // Deactivated so it stays hidden and idle until GetParticleSystemContainer reactivates it.
        psc.Effect.SetActive(false);
    }

    private IEnumerator DelayedFreeParticleSystemContainer(ParticleSystemContainer psc)
    {
        SoftStopSystem(psc);

        float timer = psc.SoftRemoveTimer;
        while (timer > 0)
        {
            // Counts down with the warped particle delta. For example, 0.5 s at 0.1 per frame ends
            // after 5 frames; a delta of 0 holds the container here indefinitely.
            timer -= TimeWarpContoller.Instance.ParticleEffectDeltaTime;
            yield return null;
        }

        FreeParticleSystemContainer(psc);
    }

    #endregion

    #region ParticleSystemContainer

    /// <summary>
    /// Per-instance state for one pooled effect: timers, parent links and inheritance settings,
    /// plus the particle systems and animators cached by Init.
    /// </summary>
    public class ParticleSystemContainer
    {
        public GameObject Effect;

        /// <summary>
        /// Поля для тайминга
        /// </summary>
        public float Timer;

        public float SoftRemoveTimer;

        /// <summary>
        /// Родителем назначали Character и Enemy
        /// </summary>
        public ISceneObject Parent;

        /// <summary>
        /// Ссылка на EmiterController
        /// </summary>
        public FxComponent EmiterController;

        /// <summary>
        /// Префаб
        /// </summary>
        public GameObject EffectPrefab;

        /// <summary>
        /// трансформ, к которому привязываемся
        /// </summary>
        public Transform ParentTransform;

        /// <summary>
        /// Время существования эффекта не ограничено
        /// </summary>
        public bool Unlimited;

        /// <summary>
        /// Чей коэффициент замедления времени применяется к эффекту
        /// </summary>
        public TimeWarp.WarpTarget WarpTarget;

        /// <summary>
        /// Флаг для осуществления методов наследования
        /// </summary>
        public bool UseTransformInherition;

        /// <summary>
        /// Позиция - наследуемое
        /// </summary>
        public bool InheritPosition;

        /// <summary>
        /// Ротэйшн - наследуемое
        /// </summary>
        public bool InheritRotation;

        /// <summary>
        /// Если есть наследование, то ротэйшн только отзеркаливается по оси Y (не копируется полностью)
        /// </summary>
        public bool OnlyMirrorRotation;

        /// <summary>
        /// Сохранять вращение префаба относительно мировых координат
        /// </summary>
        public bool KeepPrefabRotation;

        /// <summary>
        /// Таймаут наследования (-1 - без ограничений)
        /// </summary>
        public float InheritionTimer;

        /// <summary>
        /// Делегат, дающий возможность реализовать кастомное наследование
        /// </summary>
        public Action<ParticleSystemContainer> CustomInheritAction;

        /// <summary>
        /// Start values captured by Init and restored by Reset each time the container is reused.
        /// </summary>
        private float _startInheritionTimer;
        private float _startTimer;
        private bool _startUnlimited;
        private List<ParticleSystem> _allPartileSystems = new List<ParticleSystem>();
        private List<Animator> _allAnimators = new List<Animator>();
        /// <summary>
        /// Parallel to _allPartileSystems, with index i matching the same system, so Reset can
        /// restore each one.
        /// </summary>
        private List<bool> _particleSystemsEnableEmission = new List<bool>();
        private List<float> _particleSystemsStartLifetime = new List<float>();
        /// <summary>
        /// A 180-degree turn about Y that mirrors effects whose parent root has a negative z scale.
        /// </summary>
        public static readonly Quaternion MirrorQuaternion = Quaternion.AngleAxis(180, new Vector3(0, 1, 0));

        /// <summary>
        /// Places the effect on ParentTransform once; per-frame following is done by
        /// UpdateInherition.
        /// </summary>
        public void ApplyInherition()
        {
            if (ParentTransform == null || !UseTransformInherition)
                return;

            Effect.transform.position = ParentTransform.transform.position;
            if (!KeepPrefabRotation)
                Effect.transform.rotation = ParentTransform.transform.rotation;

            // Mirroring also applies when only OnlyMirrorRotation is set. In that case the
            // prefab's own rotation is flipped rather than the parent's copied rotation.
            if (!KeepPrefabRotation || OnlyMirrorRotation)
            {
                if (ParentTransform.root.localScale.z < 0)
                    Effect.transform.rotation = MirrorQuaternion * Effect.transform.rotation;
            }

        }

        public void Reset()
        {
            Timer = _startTimer;

            Parent = null;
            ParentTransform = null;
            CustomInheritAction = null;
            InheritionTimer = _startInheritionTimer;
            Unlimited = _startUnlimited;
            // Assumes the parallel lists have the same length as _allPartileSystems, which Init
            // ensures by appending in the same order.
            for (int i = 0; i < _allPartileSystems.Count; i++)
            {
                _allPartileSystems[i].enableEmission = _particleSystemsEnableEmission[i];
                _allPartileSystems[i].startLifetime = _particleSystemsStartLifetime[i];
            }
        }

        public void Init()
        {
            if (Effect == null)
                return;

            // Includes inactive children, so hidden systems are also speed-controlled and
            // restored.
            _allPartileSystems = Effect.transform.GetComponentsInChildren<ParticleSystem>(true).ToList();
            _allAnimators = Effect.transform.GetComponentsInChildren<Animator>(true).ToList();

            //кешируем стартовые значения для эмиссии и лайффайм
            foreach (var ps in _allPartileSystems)
            {
                _particleSystemsEnableEmission.Add(ps.enableEmission);
                _particleSystemsStartLifetime.Add(ps.startLifetime);
            }

            _startInheritionTimer = InheritionTimer;
            _startTimer = Timer;
            _startUnlimited = Unlimited;
        }

        /// <summary>
        /// Time warp runs before inheritance, so speeds are current before the transform is moved.
        /// </summary>
        public void Update()
        {
            UpdateTimeWarp();
            UpdateInherition();
        }

        private void UpdateInherition()
        {
            // Following stops once InheritionTimer is below zero. A value of 0 still follows for
            // one frame, because 0 passes the check and only then is decremented. A value of 0.5
            // follows for about half a second of warped time.
            if (InheritionTimer < 0 || ParentTransform == null || Effect == null)
                return;

            var gl = Global.Instance;

            // While paused the factor is 0, so the inheritance countdown freezes.
            var inheritionDeltaTime = gl.GamePause ? 0 : TimeWarpContoller.Instance.ParticleSystemTimeWarpFactor;

            InheritionTimer -= Time.deltaTime * inheritionDeltaTime;
            if (CustomInheritAction != null)
            {
                // A custom action fully replaces the default position and rotation copy.
                CustomInheritAction(this);
            }
            else
            {
                if (InheritPosition == true)
                    Effect.transform.position = ParentTransform.position;
                if (InheritRotation == true)
                {
                    Effect.transform.rotation = ParentTransform.rotation;
                    // Mirroring is applied after the copy, so it acts on the parent's current
                    // rotation.
                    if (ParentTransform.root.localScale.z < 0)
                        Effect.transform.rotation = MirrorQuaternion * Effect.transform.rotation;
                }
            }
        }

        private void UpdateTimeWarp()
        {
            Global gl = Global.Instance;
            float factor = 1.0f;

            // A target other than these three keeps the factor at 1, which means real-time
            // playback.
            if (WarpTarget == TimeWarp.WarpTarget.Effects)
                factor = TimeWarpContoller.Instance.ParticleSystemTimeWarpFactor;
            if (WarpTarget == TimeWarp.WarpTarget.Character)
                factor = TimeWarpContoller.Instance.CharacterTimeWarpFactor;
            if (WarpTarget == TimeWarp.WarpTarget.Enemy)
                factor = TimeWarpContoller.Instance.EnemyTimeWarpFactor;

            // Pause overrides every target with speed 0, freezing both particles and animators.
            float timeWarpSpeed = gl.GamePause ? 0 : factor;

            foreach (var ps in _allPartileSystems)
            {
                ps.playbackSpeed = timeWarpSpeed;
            }

            foreach (var ps in _allAnimators)
            {
                ps.speed = timeWarpSpeed;
            }
        }
    }
    #endregion

    #region EffectPriority

    public enum EffectPriority
    {
        Normal = 0,
        DestructibleObjects = -50,
        Blood = -100
    }

    #endregion
}
