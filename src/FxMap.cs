using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Ставится на префаб, связывает трансформы эффектов с событиями событиями
/// </summary>
public class FxMap : MonoBehaviour
{
    /// <summary>
    /// Словарик, в котором лежат все FxPoint'ы и сопоставленные им трансформы
    /// </summary>
    public Dictionary<FxEventMapProfile.FxPoint, List<Transform>> FxPointMap
        = new Dictionary<FxEventMapProfile.FxPoint, List<Transform>>(Enum.GetValues(typeof(FxEventMapProfile.FxPoint)).Length);


    private ISceneObject _parent;

    /// <summary>
    /// кеширует таблицу сопоставления типа FxPoint с компонентом PointTag
    /// </summary>
    private readonly Dictionary<string, List<FxEventMapProfile.FxPoint>> _pointNameCache =
        new Dictionary<string, List<FxEventMapProfile.FxPoint>>(32);

    /// <summary>
    /// Кеширует таблуцу соответствия типа FxEvent с парамами FxPoint-эффекты типа FxPointEffectPair
    /// </summary>
    private readonly Dictionary<FxEventMapProfile.FxEvent, List<PointEffectLink>> _eventFxMap =
        new Dictionary<FxEventMapProfile.FxEvent, List<PointEffectLink>>(Enum.GetValues(typeof(FxEventMapProfile.FxEvent)).Length);
    
    /// <summary>
    /// Кеширует возможные пары эффект-трансформ для фиксированного события. 
    /// Возможные - потому что 1 событие может иметь 2 привязки FxPoint-эффекты
    /// </summary>
    private readonly Dictionary<FxEventMapProfile.FxEvent, List<EffectAndTransformInfo>> _effectAndTransformInfoCache =
        new Dictionary<FxEventMapProfile.FxEvent, List<EffectAndTransformInfo>>(Enum.GetValues(typeof(FxEventMapProfile.FxEvent)).Length);


    private void Start()
    {
        MonoBehaviour[] tmpComponents = gameObject.GetComponents<MonoBehaviour>();
        // The first component that is an ISceneObject becomes the parent for started effects;
        // until Start runs it stays null.
        foreach (ISceneObject attachedIScene in tmpComponents.OfType<ISceneObject>())
        {
            _parent = attachedIScene;
            break;
        }
    }

    /// <summary>
    /// Выполнить привязку эффектов
    /// </summary>
    public void SetProfile(FxEventMapProfile eventMapProfile)
    {
        //удаление старых назначений
        FxPointMap.Clear();
        _pointNameCache.Clear();
        _eventFxMap.Clear();

        if (eventMapProfile == null)
            return;

        //создание карты FxPoint(enume)-transform
        foreach (var pointNamePair in eventMapProfile.PointMap)
        {
            // One transform name can map to several FxPoints, and one FxPoint can gather several
            // transforms.
            List<FxEventMapProfile.FxPoint> list = _pointNameCache.GetOrCreate(pointNamePair.PointName, 16);
            list.Add(pointNamePair.PointType);
        }
        ApplyProfileToTransform(transform);

        //создание карты FxEvent(enume)-FxPoint-Effect1&&FxPoint-Effect2- InheritancePreferences
        foreach (FxEventMapProfile.FxReaction reaction in eventMapProfile.Reactions)
        {
            List<PointEffectLink> pointEffectList = _eventFxMap.GetOrCreate(reaction.EventType, 16);

            var pointEffectTmp = new PointEffectLink
            {
                PointType = reaction.PointType, Effects = reaction.Effects, InheritPosition = reaction.InheritPosition,
                InheritRotation =  reaction.InheritRotation, KeepPrefabRotation = reaction.KeepPrefabRotation,
                OnlyMirrorRotation = reaction.OnlyMirrorRotation, InheritionDuration = reaction.InheritionDuration,
                ExcalationType = reaction.ExcalationType, SoftRemoveTimer = reaction.SoftRemoveTimer
            };
            pointEffectList.Add(pointEffectTmp);
        }

        // The effect choice, including random picks, is fixed here when the profile is set;
        // events with escalating links are rebuilt each time they fire.
        InitCache();
    }

    /// <summary>
    /// Выполняет поиск трасформов в иерархии по именам из профиля и заносит их в FxPointMap
    /// </summary>
    private void ApplyProfileToTransform(Transform parentTransform)
    {
        // Children are visited first, and every transform in the hierarchy whose name matches is
        // added, the root included.
        for (int i = 0; i < parentTransform.childCount; i++)
        {
            ApplyProfileToTransform(parentTransform.GetChild(i));
        }

        List<FxEventMapProfile.FxPoint> types;
        if (!_pointNameCache.TryGetValue(parentTransform.name, out types))
            return;

        if (types == null || !types.Any())
            return; // в кэше есть ключ с пустой коллекцией типов

        foreach (var type in types)
        {
            var transforms = FxPointMap.GetOrCreate(type, 8);
            transforms.Add(parentTransform);
        }
    }

    /// <summary>
    /// кэширование всех возможных пар Transfrom-Effect для всех событий
    /// </summary>
    private void InitCache()
    {
        _effectAndTransformInfoCache.Clear();

        // получаем все события в енуме
        Array allFxEvents = Enum.GetValues(typeof (FxEventMapProfile.FxEvent));

        // их кешируем их все в словарь. 
        foreach (var fxEvent in allFxEvents)
        {
            var tmp = (FxEventMapProfile.FxEvent)fxEvent;
            // Every enum value gets an entry, possibly empty, so GetAllEffectAndTransformPairs
            // never misses a key once a profile is set.
            _effectAndTransformInfoCache[tmp] = CollectAllEffectAndTransformPairs(tmp);
        }
    }

    /// <summary>
    /// Получить все возможные пары эффект-трансформ для события
    /// </summary>
    public List<EffectAndTransformInfo> GetAllEffectAndTransformPairs(FxEventMapProfile.FxEvent fxEvent)
    {
        return _effectAndTransformInfoCache[fxEvent];
    }

    /// <summary>
    /// Собрать все возможные Пары эффект-трансформ для события 
    /// </summary>
    private List<EffectAndTransformInfo> CollectAllEffectAndTransformPairs(FxEventMapProfile.FxEvent fxEvent)
    {
        var effectAndTransformInfos = new List<EffectAndTransformInfo>();

        // если карта событий в эффекты не содержит требуемое событие, удираем
        if (!_eventFxMap.ContainsKey(fxEvent))
            return effectAndTransformInfos;

        // в карте событий в эффекты ищем список связок FxPoint с эффектом
        List<PointEffectLink> point2Effects = _eventFxMap[fxEvent];
        if (point2Effects == null || !point2Effects.Any())
            return effectAndTransformInfos;

        foreach (var point2Effect in point2Effects)
        { 
            // в словаре Тагов ищем список трансформов, соответствующих этому тагу
            List<Transform> transforms;
            if(!FxPointMap.TryGetValue(point2Effect.PointType, out transforms))
                continue;
            if (transforms == null || !transforms.Any())
                continue;

            // в списке каждой комбинации давешней есть список возможных эффектов - отсюда берем какой-то один
            List<GameObject> effects = point2Effect.Effects;
            if (effects == null || !effects.Any())
                continue;
            // The random pick is made once per link while the cache is built, and that transform
            // and effect set is reused until the cache entry is rebuilt.
            int effectIndex = UnityEngine.Random.Range(0, 1000) % effects.Count; //1000 for remove warning

            //Если эффект "эксалируемый" - заменяем индекс указывающий на " какой эффект взять"
            if(point2Effect.ExcalationType != FxExcalateComponent.ExcalationType.None)
            {
                // The escalation state always comes from the main character, whichever object owns
                // this map.
                var child = Global.Instance.Character.FxExcalate;
                if(child != null)
                {
                    // The escalation index replaces the random pick and is capped at the last
                    // effect, so many hits keep choosing the strongest one.
                    effectIndex = Mathf.Min(child.GetExclalationIndex(point2Effect.ExcalationType), effects.Count - 1);
                }
            }

            GameObject effect = effects[effectIndex];

            if (effect == null)
                continue;

            // у трансформов создаем EffectAndTransformInfo, а его сохраняем в кэшированный список возможных
            foreach (var transform in transforms)
            {
                var transformEffectInfo = new EffectAndTransformInfo
                {
                    EffectTransform = transform,
                    EffectPrefab = effect,
                    InheritPosition = point2Effect.InheritPosition,
                    InheritRotation = point2Effect.InheritRotation,
                    KeepPrefabRotation = point2Effect.KeepPrefabRotation,
                    OnlyMirrorRotation = point2Effect.OnlyMirrorRotation,
                    InheritionDuration = point2Effect.InheritionDuration,
                    SoftRemoveTimer = point2Effect.SoftRemoveTimer
                };

                effectAndTransformInfos.Add(transformEffectInfo);
            }
        }

        return effectAndTransformInfos;
    }

    /// <summary>
    /// Событие вызывается извне, во внешних данных указан тип FxEvent. По нему вызывается создание эффектов.
    /// </summary>
    /// <returns>Список с ParticleSystemContainer'ами для вызванных эффектов</returns>
    public List<FxController.ParticleSystemContainer> OnEvent(FxEventMapProfile.FxEvent fxEvent)
    {
        var result = new List<FxController.ParticleSystemContainer>(4);
        FxController fxController = FxController.Instance;
        if (fxController == null) return result;
        if (HasExcalation(fxEvent))
            _effectAndTransformInfoCache[fxEvent] = CollectAllEffectAndTransformPairs(fxEvent);
        var effectAndTransformInfosByEvent = GetAllEffectAndTransformPairs(fxEvent);

        // Entries can be null when the prefab is missing or the pool has no container.
        result.AddRange(effectAndTransformInfosByEvent.Select(effectAndTransformInfo => 
                fxController.StartEffect(effectAndTransformInfo, _parent)));
        return result;
    }

    private bool HasExcalation(FxEventMapProfile.FxEvent fxEvent)
    {
        List<PointEffectLink> links;
        return _eventFxMap.TryGetValue(fxEvent, out links) && links != null
            && links.Any(l => l.ExcalationType != FxExcalateComponent.ExcalationType.None);
    }

    /// <summary>
    /// Для внешних тригеров. Трансформ, который назначен для данного FxPoint
    /// Тут какбэ отхард геймдизейн. Трансформ точек оружия все разные, а в енаме просят одну точку
    /// Так что хардкод
    /// </summary>
    public Transform GetTransformByType(FxEventMapProfile.FxPoint fxPoint)
    {
        if (fxPoint == FxEventMapProfile.FxPoint.WeaponGeometry)
        {
            Unit unit = GetComponent<Unit>();
            Transform weaponCenter = unit == null || unit.CurrentWeapon == null ? null : unit.CurrentWeapon.transform.FindChild("center");
            if (weaponCenter != null)
                return weaponCenter;
            // With no weapon centre found, the lookup falls back to the plain Weapon point.
            fxPoint = FxEventMapProfile.FxPoint.Weapon;
        }
        if (!FxPointMap.ContainsKey(fxPoint))
            return null;
        List<Transform> transforms = FxPointMap[fxPoint];
        if(transforms == null || !transforms.Any())
            return null;

        // When several transforms share a point, one is chosen at random on each call.
        int index = UnityEngine.Random.Range(0, 1000) % transforms.Count;// 1000 for remove warning
        return transforms[index];
    }

    #region SubClasses

    [Serializable]
    public class PointEffectLink
    {
        public FxEventMapProfile.FxPoint PointType;
        public List<GameObject> Effects = new List<GameObject>();
        public bool InheritPosition;
        public bool InheritRotation;
        public bool KeepPrefabRotation;
        public bool OnlyMirrorRotation;
        public float InheritionDuration;
        public float SoftRemoveTimer;//Enabled only if more than 0
        public FxExcalateComponent.ExcalationType ExcalationType;
    }

    [Serializable]
    public class EffectAndTransformInfo
    {
        public GameObject EffectPrefab;
        public Transform EffectTransform;
        public bool InheritPosition;
        public bool InheritRotation;
        public bool OnlyMirrorRotation;
        public bool KeepPrefabRotation;
        public float InheritionDuration;
        public float SoftRemoveTimer;//Enabled only if more than 0
        public Action<FxController.ParticleSystemContainer> CustomInheritAction;//Действие при вызове эффкта

        public TimeWarp.WarpTarget WarpTarget;
    }

    #endregion SubClasses
}
