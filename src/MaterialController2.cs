/*
 * Keeps one MaterialEventNode2 for each pair of scene mode and target object type, and routes
 * material events, handler registration and per-frame updates to those nodes. Start builds the
 * nodes from the current level's default back type, so it must run before any call that reads
 * _eventNodes. Every node advances each frame, but only the nodes of CurrentSceneMode write their
 * parameters out. Each scene mode also keeps a list of SceneModeHolder2 entries keyed by the
 * object that started an event. The newest entry is applied, and StopEvent removes a holder's
 * entries so the earlier one applies again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MaterialController2 : MonoBehaviour
{
    /// <summary>
    /// Enum values are cast straight to list indices, so the counts come from the enum sizes and
    /// the values must run from 0 to Count-1.
    /// </summary>
    public static readonly int SceneModesCount = Enum.GetValues(typeof(CommonMaterialPropertiesMap.SceneTypeMap.SceneMode)).Length;
    public static readonly int ObjectTypesCount = Enum.GetValues(typeof(CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType)).Length;

    public static MaterialController2 Instance { get; private set; }

    public CommonMaterialPropertiesMap CommonMaterialProperties { get; private set; }

    private CommonMaterialPropertiesMap.SceneTypeMap.SceneMode _currentSceneMode;

    /// <summary>
    /// Indexed as [sceneMode][objectType] and filled in Start.
    /// </summary>
    private readonly List<List<MaterialEventNode2>> _eventNodes = new List<List<MaterialEventNode2>>(SceneModesCount);
    /// <summary>
    /// Holds one list per scene mode; only its Last entry is applied.
    /// </summary>
    private readonly List<LinkedList<SceneModeHolder2>> _sceneModeHolders = new List<LinkedList<SceneModeHolder2>>(SceneModesCount);

    public CommonMaterialPropertiesMap.SceneTypeMap.SceneMode CurrentSceneMode
    {
        get { return _currentSceneMode; }
        // Setting the mode also switches the level background and reapplies the parameters at
        // once.
        set
        {
            _currentSceneMode = value;
            CombatCamera.Instance.LevelBackground.SceneMode = value;
            ApplyMaterialParams();
        }
    }

    private void Awake()
    {
        Instance = this;
        CommonMaterialProperties = Resources.Load<CommonMaterialPropertiesMap>("DesignData/MaterialProfiles/CommonMaterialPropertiesMap");
    }

    private void Start()
    {
        var backType = Global.Instance.CurrentLevel.Layer.DefaultBackType;
        for (int sceneInd = 0; sceneInd < SceneModesCount; sceneInd++)
        {
            _sceneModeHolders.Add(new LinkedList<SceneModeHolder2>());
        }
        for (int sceneInd = 0; sceneInd < SceneModesCount; sceneInd++)
        {
            CommonMaterialPropertiesMap.SceneTypeMap.SceneMode sceneMode = (CommonMaterialPropertiesMap.SceneTypeMap.SceneMode)sceneInd;
            // The base profile for each mode comes from the level's default back type.
            CommonMaterialPropertiesMap.TargetTypeMap targetTypeMap = CommonMaterialProperties.FindOrAddTargetTypeMap(backType, sceneMode, false);

            // The base entry has a null holder and is added first, so it sits beneath any event
            // entries in that mode's list.
            AddSceneMode(sceneMode, null, targetTypeMap);

            var eventNodes = new List<MaterialEventNode2>(ObjectTypesCount);
            for (int otInd = 0; otInd < ObjectTypesCount; otInd++)
            {
                MaterialEventNode2 newNode = new MaterialEventNode2();
                // The profile list here must hold an entry for every object type.
                MaterialProfile profile = targetTypeMap.MaterialProfiles[otInd];
                newNode.MaterialProfile = profile;
                eventNodes.Add(newNode);
            }
            _eventNodes.Add(eventNodes);
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void Update()
    {
        UpdateMaterialParams(Time.deltaTime);
    }

    public void StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType eventType, object holder,
        IEnumerable<MaterialHandler2> exclusiveObjects = null)
    {
        for (int sceneInd = 0; sceneInd < SceneModesCount; sceneInd++)
        {
            var eventNodes = _eventNodes[sceneInd];
            for (int otInd = 0; otInd < ObjectTypesCount; otInd++)
            {
                CommonMaterialPropertiesMap.SceneTypeMap.SceneMode sceneMode = (CommonMaterialPropertiesMap.SceneTypeMap.SceneMode)sceneInd;
                CommonMaterialPropertiesMap.TargetTypeMap targetTypeMap = CommonMaterialProperties.FindOrAddTargetTypeMap(eventType, sceneMode, false);

                AddSceneMode(sceneMode, holder, targetTypeMap);

                MaterialEventNode2 eventNode = eventNodes[otInd];
                // If an event map has fewer profiles than object types, the remaining types keep
                // their current event; the scene-mode entry is still pushed.
                if (targetTypeMap.MaterialProfiles.Count() <= otInd)
                {
                    continue;
                }
                var profile = targetTypeMap.MaterialProfiles[otInd];
                // holder is the key that StopEvent later uses to end this event on every node.
                eventNode.StartEvent(holder, profile, 0f, exclusiveObjects);
            }
        }
        ApplyMaterialParams();
    }

    public void StopEvent(object holder)
    {
        for (int sceneInd = 0; sceneInd < SceneModesCount; sceneInd++)
        {
            var eventNodes = _eventNodes[sceneInd];
            for (int otInd = 0; otInd < ObjectTypesCount; otInd++)
            {
                MaterialEventNode2 eventNode = eventNodes[otInd];
                eventNode.StopEvent(holder);
            }
        }
        // Removes the holder's entries from every mode list, so the entry below becomes Last
        // again.
        RemoveSceneMode(holder);
        ApplyMaterialParams();
    }

    public void RemoveHandlersFromParentNodes(IEnumerable<MaterialHandler2> handlers)
    {
        for (int sceneInd = 0; sceneInd < SceneModesCount; sceneInd++)
        {
            var eventNodes = _eventNodes[sceneInd];
            for (int otInd = 0; otInd < ObjectTypesCount; otInd++)
            {
                eventNodes[otInd].RemoveHandlersFromParentNodes(handlers);
            }
        }
    }

    public void ApplyMaterialParams()
    {
        int sceneType = (int)CurrentSceneMode;
        var eventNodes = _eventNodes[sceneType];
        foreach (MaterialEventNode2 eventNode in eventNodes)
        {
            eventNode.ApplyMaterialParams();
        }

        var sceneModeList = _sceneModeHolders[sceneType];
        var lastNode = sceneModeList.Last;
        // Last is null on an empty list, and then no scene mode is applied.
        lastNode?.Value.ApplySceneMode();
    }

    public void UpdateMaterialParams(float dt)
    {
        for (int sceneInd = 0; sceneInd < SceneModesCount; sceneInd++)
        {
            var eventNodes = _eventNodes[sceneInd];
            // Every node advances by dt, but only the current mode's nodes apply their values.
            bool needApply = (int)CurrentSceneMode == sceneInd;
            for (int otInd = 0; otInd < ObjectTypesCount; otInd++)
            {
                MaterialEventNode2 eventNode = eventNodes[otInd];
                eventNode.Update(dt);
                if (needApply)
                {
                    eventNode.ApplyMaterialParams();
                }
            }
        }
    }

    public void Reset()
    {
        for (int sceneInd = 0; sceneInd < SceneModesCount; sceneInd++)
        {
            var eventNodes = _eventNodes[sceneInd];
            for (int otInd = 0; otInd < ObjectTypesCount; otInd++)
            {
                MaterialEventNode2 eventNode = eventNodes[otInd];
                eventNode.Reset();
            }
        }
    }

    public void OnMaterialHandlerStarted(MaterialHandler2 materialHandler)
    {
        CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType objectType = materialHandler.ObjectType;
        
        for (int sceneInd = 0; sceneInd < SceneModesCount; sceneInd++)
        {
            MaterialEventNode2 sceneNode = _eventNodes[sceneInd][(int)objectType];
            // The handler joins the node for its object type in every scene mode; the flag is true
            // only for the current mode.
            sceneNode.AddMaterialHandler(materialHandler, (CurrentSceneMode == (CommonMaterialPropertiesMap.SceneTypeMap.SceneMode)sceneInd));
        }
    }

    public void OnMaterialhandlerDestroyed(MaterialHandler2 materialHandler)
    {
        CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType objectType = materialHandler.ObjectType;

        for (int sceneInd = 0; sceneInd < SceneModesCount; sceneInd++)
        {
            MaterialEventNode2 sceneNode = _eventNodes[sceneInd][(int)objectType];
            sceneNode.RemovematerialHandler(materialHandler);
        }
    }

    private void AddSceneMode(CommonMaterialPropertiesMap.SceneTypeMap.SceneMode sceneMode, object holder, CommonMaterialPropertiesMap.TargetTypeMap targetTypeMap)
    {
        SceneModeHolder2 sceneModeholder = new SceneModeHolder2(holder, targetTypeMap);
        _sceneModeHolders[(int) sceneMode].AddLast(sceneModeholder);
    }

    private void RemoveSceneMode(object holder)
    {
        foreach (var list in _sceneModeHolders)
        {
            // Matches by reference equality on holder, since both sides are typed as object.
            LinkedListUtil.RemoveAll(list, x => x.Holder == holder);
        }
    }
}
