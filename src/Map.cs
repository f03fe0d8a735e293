/*
 * Builds the level map and its dotted paths. On start it sorts every LevelSelector in the scene by
 * level index and initialises them in several passes. It then lays a cubic Bezier path with evenly
 * spaced dots between each level and its next one, and moves the menu camera to the last opened
 * level. InitLevelSelectors runs as a coroutine. When InGameData asks for the next-level dialog,
 * it snaps the camera to the previous level, animates it to the new one, waits for it to settle
 * and may then select that level. Update tracks the mouse button each frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Map : MonoBehaviour
{
    /// <summary>
    /// Holds one map segment as a cubic Bezier between two levels, with the selectors at both ends.
    /// </summary>
    public class BezierCurve
    {
        public Vector3 StartPos, EndPos, StartTangent, EndTangent;
        public LevelSelector StartLevel, EndLevel;

        public BezierCurve(Vector3 startPos, Vector3 endPos, Vector3 startTangent, Vector3 endTangent)
        {
            StartPos = startPos;
            EndPos = endPos;
            StartTangent = startTangent;
            EndTangent = endTangent;
        }

        public Vector3 GetValue(float t)
        {
            return CubicBezier(StartPos, StartTangent, EndTangent, EndPos, t);
        }

        public static Vector3 CubicBezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            // This is the cubic Bernstein form. t=0 gives p0 and t=1 gives p3, while p1 and p2
            // bend the curve without lying on it. For example, at t=0.5 the four weights are 1/8,
            // 3/8, 3/8, 1/8.
            return ((p0 * (1 - t) * (1 - t) * (1 - t)) +
                    (3 * p1 * t * (1 - t) * (1 - t)) +
                    (3 * p2 * t * t * (1 - t)) +
                    (p3 * t * t * t));
        }
    }

    /// <summary>
    /// Bit mask that selects only layer 14.
    /// </summary>
    public const int PlaneLayerMask = 1 << 14;
    public static Map Instance;
    public GameObject DotPrefab;
    public Transform DotContainer;

    /// <summary>
    /// Sets how far each Bezier control point sits from its endpoint, as a fraction of the straight
    /// distance between the two levels.
    /// </summary>
    public float BezierForce = 0.5f;

    /// <summary>
    /// Gives the dot density per unit of straight-line distance between levels, not per unit of
    /// curve length.
    /// </summary>
    public float DotsPerUnit;

    /// <summary>
    /// Awake replaces this list with every LevelSelector in the scene, sorted by
    /// LevelInfo.LevelIndex.
    /// </summary>
    public List<LevelSelector> LevelSelectors = new List<LevelSelector>();
    public List<BezierCurve> Curves = new List<BezierCurve>();

    private Vector3 _fingerDownPoint;

    private bool _isFingerDown;

    private MainMenuCameraController _camera;

    private void Awake()
    {
        Instance = this;
        // FindObjectsOfType returns objects in no set order, so sorting by index fixes the order
        // of every later pass.
        LevelSelectors = FindObjectsOfType<LevelSelector>().OrderBy(ls => ls.LevelInfo.LevelIndex).ToList();
    }

    private void Start()
    {
        _camera = FindObjectOfType<MainMenuCameraController>();
        StartCoroutine(InitLevelSelectors(false));
    }

    public IEnumerable<string> GetAllMapLevelNames()
    {
        return LevelSelectors.Select(x => x.LevelName);
    }

    public IEnumerator InitLevelSelectors(bool showNextLevelDialog)
    {
        // Each pass runs over all selectors before the next pass starts, so a step sees every
        // selector done with the one before. UpdateProgress runs a second time after CreateDots,
        // once the new dot objects exist.
        foreach (LevelSelector item in LevelSelectors)
        {
            item.InitPrevSelector();
        }

        foreach (LevelSelector item in LevelSelectors)
        {
            item.UpdateProgress();
        }

        foreach (LevelSelector item in LevelSelectors)
        {
            item.CheckForCurrent();
        }

        // If several selectors report IsLastOpenedLevel, the one with the highest index wins.
        LevelSelector blinkingLevel = null;

        foreach (LevelSelector item in LevelSelectors)
        {
            if (item.IsLastOpenedLevel)
            {
                blinkingLevel = item;
            }
        }

        CreateDots();

        foreach (LevelSelector item in LevelSelectors)
        {
            item.UpdateProgress();
        }

        MainMenuCameraController menuCamera = FindObjectOfType<MainMenuCameraController>();
        // Nothing moves when there is no menu camera or no last opened level.
        if (menuCamera != null && blinkingLevel != null)
        {
            if (InGameData.Instance.OpenNextLevelDialog)
            {
                // The flag is cleared at once, so the animated move happens only once per request.
                InGameData.Instance.OpenNextLevelDialog = false;
                if (blinkingLevel.PrevSelector != null)
                {
                    menuCamera.InstantMoveToLevel(blinkingLevel.PrevSelector.transform.position);
                }

                menuCamera.OnLevelTouch(blinkingLevel.transform.position, true);

                // Waits a fixed 0.4 s, then polls each frame until the camera speed drops below
                // 0.001. It then pauses another 0.4 s before the level may be opened.
                yield return new WaitForSeconds(0.4f);
                while (Mathf.Abs(menuCamera.Velocity) > 0.001f)
                {
                    yield return null;
                }

                yield return new WaitForSeconds(0.4f);

                if (showNextLevelDialog)
                {
                    blinkingLevel.SelectLevel(true);
                }

            }
            else
            {
                menuCamera.InstantMoveToLevel(blinkingLevel.transform.position);
            }
        }
    }

    private void Update()
    {
        UpdateInput();
    }

    private void UpdateInput()
    {
        // Records the press point and a held flag; the flag clears on release.
        if (!_isFingerDown && Input.GetMouseButtonDown(0))
        {
            _isFingerDown = true;
            _fingerDownPoint = Input.mousePosition;
        }
        if (_isFingerDown && Input.GetMouseButtonUp(0))
        {
            _isFingerDown = false;
        }
    }

    public void CreateDots()
    {
        // The children are copied to an array first, so the loop does not walk the live hierarchy
        // while it destroys objects.
        foreach (Transform item in DotContainer.Cast<Transform>().ToArray())
        {
            Destroy(item.gameObject);
        }

        foreach (var item in LevelSelectors)
        {
            // No segment is built from the last level of a chain or from a level marked
            // IsNotRequiredLevel.
            if (item.NextLevel == null || item.IsNotRequiredLevel)
            {
                continue;
            }

            var curr = item;
            LevelSelector next = item.NextLevel;
            // prev is the first selector whose NextLevel is this level. It is null at the start of
            // a chain.
            var prev = LevelSelectors.FirstOrDefault(ls => ls.NextLevel == item);
            var nextNext = next.GetComponent<LevelSelector>().NextLevel;
            Vector3 curPos = curr.transform.position;
            Vector3 nextPos = next.transform.position;

            Vector3 prevPos = prev != null ? prev.transform.position : curPos;
            Vector3 nextNextPos = nextNext != null ? nextNext.transform.position : nextPos;

            float dist = (curPos - nextPos).magnitude;

            // With a level on each side, the start control point lies along the prev-to-next
            // direction, so the path passes smoothly through curPos. For example, curPos (0,0,0),
            // nextPos (4,0,0), prevPos (-4,0,0) and BezierForce 0.5 give dist 4 and startTangent
            // (2,0,0). With no neighbour, the control point falls at the midpoint.
            Vector3 startTangent = prev == null ? (curPos + nextPos) / 2 : curPos + (nextPos - prevPos).normalized * dist * BezierForce;
            Vector3 endTangent = nextNext == null ? (curPos + nextPos) / 2 : nextPos + (curPos - nextNextPos).normalized * dist * BezierForce;

            Vector3 diff = next.transform.position - curr.transform.position;

            // Dots are spread evenly in t, not in arc length, and t=0 and t=1 are skipped so no
            // dot covers a level. For example, a distance of 5 with DotsPerUnit 0.6 rounds to 3
            // dots, spacing 0.25, at t = 0.25, 0.5, 0.75.
            var dotCount = Mathf.RoundToInt(diff.magnitude * DotsPerUnit);
            var dotSpacing = 1 / ((float)dotCount + 1);

            var bestCurve = new BezierCurve(curPos, nextPos, startTangent, endTangent);
            bestCurve.StartLevel = curr;
            bestCurve.EndLevel = next;
            Curves.Add(bestCurve);

            for (int i = 0; i < dotCount; i++)
            {
                Vector3 pos = bestCurve.GetValue(dotSpacing * (i + 1));
                GameObject obj = (GameObject)Instantiate(DotPrefab, pos, Quaternion.identity);
                obj.transform.parent = DotContainer;
                // Each dot is also stored on the selector where its segment starts.
                curr.Dots.Add(obj);
            }
        }
    }
}
