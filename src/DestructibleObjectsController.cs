/*
 * Keeps the number of breakable props up during a level. After a delay it spawns the scenario's
 * starting count of props, and every crash it is told about queues a timer that spawns a
 * replacement when it expires. Each spawn picks a random prefab and a horizontal spot near the
 * character that is free of other colliders. It also holds the registry of live breakables and
 * tears them down when it is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class DestructibleObjectsController : MonoBehaviour
{
    private LevelScenario LevelScenario
    {
        get { return EnemySpawner.Instance.CurrentLevelScenario; }
    }

    public static DestructibleObjectsController Instance;

    public List<GameObject> Remaints = new List<GameObject>();
    public List<DestructibleObjectBase> AllDestructibleObjects = new List<DestructibleObjectBase>();

    private List<float> _crashTimers = new List<float>();
    private Collider2D[] _colliders = new Collider2D[16];

    private void Awake()
    {
        Instance = this;
    }

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(Global.Instance.CommonCombatSceneProfile.ProspFirstSpawnDelay);
        
        // Spawns are spaced by the profile interval rather than all appearing in one frame.
        for (int i = 0; i < LevelScenario.StartDestructibleObjects; i++)
        {
            SpawnRandom();
            yield return new WaitForSeconds(Global.Instance.CommonCombatSceneProfile.PropsFirstSpawnInterval);
        }
    }

    private void Update()
    {
        if (Global.Instance.GamePause)
        {
            return;
        }
        
        // Iterates backwards so RemoveAt does not skip the next timer.
        for (int i = _crashTimers.Count - 1; i >= 0; i--)
        {
            _crashTimers[i] -= TimeWarpContoller.Instance.EnemyDeltaTime;
            if (_crashTimers[i] <= 0)
            {
                SpawnRandom();
                _crashTimers.RemoveAt(i);
            }
        }
    }

    public void DestructibleObjectCrashed()
    {
        _crashTimers.Add(LevelScenario.DestrObjNextObjectTimer);
    }

    private void SpawnRandom()
    {
        if (LevelScenario.DestructibleObjectsPrefabs.Count == 0)
        {
            return;
        }
        var prefab = LevelScenario.DestructibleObjectsPrefabs[Random.Range(0, LevelScenario.DestructibleObjectsPrefabs.Count)];
        // Created at x 0 so that its collider exists; the loop below moves it to the chosen spot.
        var destr = DestructibleObject.Create(prefab, 0);
        var collider = destr.GetComponentInChildren<Collider2D>();

        for (int attempt = 0; attempt < 20; attempt++)
        {
            // Random distance within the scenario range, placed on a random side of the character
            // (Random.value above 0.5 means the right).
            var dist = Random.Range(LevelScenario.DestrObjMinCharacterDistance, LevelScenario.DestrObjMaxCharacterDistance);
            var charX = Global.Instance.Character == null ? 0 : Global.Instance.Character.Pos.x;
            var spawnX = charX + dist * (Random.value > 0.5 ? 1 : -1);

            var pos = destr.transform.position;
            pos.x = spawnX;
            destr.transform.position = pos;

            var bounds = collider.bounds;
            var colliderMax = bounds.max;
            var colliderMin = bounds.min;
            // Checks the vertical strip from y 0 to 10 across the prop's width, and the count
            // includes the prop's own collider; the buffer caps the count at 16.
            var overlapCount = Physics2D.OverlapAreaNonAlloc(new Vector2(colliderMax.x, 10), new Vector2(colliderMin.x, 0), _colliders);
            // A count of 1 or less means only the prop itself is in the strip; if all 20 tries
            // fail, the prop stays at the last position tried.
            if (overlapCount <= 1)
            {
                break;
            }
        }
    }

    void OnDestroy()
    {
        // During shutdown, when the global object is already gone, nothing is cleaned up.
        if (Global.Instance == null)
        {
            return;
        }
        // Works on an array copy because CallDestroy removes entries from AllDestructibleObjects.
        var allDestructibleObjects = FindObjectsOfType<DestructibleObjectBase>().ToArray();
        foreach (var destructibleObject in allDestructibleObjects)
        {
            if (destructibleObject != null)
            {
                destructibleObject.CallDestroy();
            }
        }
        AllDestructibleObjects.Clear();
        foreach (var remaint in Remaints)
        {
            if (remaint != null)
            {
                Destroy(remaint);
            }
        }
    }
}
