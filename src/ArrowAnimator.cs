/*
 * Keeps a drawn-arrow model on the bow of the main character this object sits under. Each
 * LateUpdate looks up that character and destroys the arrow when the character is gone or changed.
 * When no arrow exists, it creates one from the current bow profile. It then places the arrow at
 * the bow string, pointing away from the bow root. CreateArrow caches the first root and string
 * points, which the per-frame placement reuses.
 */
using System.Linq;
using UnityEngine;

public class ArrowAnimator : MonoBehaviour
{
    private Unit _lastUnit;

    private GameObject _arrow;

    private Transform _rootPoint;

    private Transform _stringPoint;

	private void CreateArrow()
    {
        var unit = base.GetComponentInParent<Unit>();

        if (unit == null ||
            !unit.FxEventMap.FxPointMap.TryGetValue(FxEventMapProfile.FxPoint.BowRoot, out var bowRootPoints) ||
            !bowRootPoints.Any() ||
            !unit.FxEventMap.FxPointMap.TryGetValue(FxEventMapProfile.FxPoint.BowString, out var bowStringPoints) ||
            !bowStringPoints.Any() ||
            unit.CurrentWeapon == null || 
            !(unit.CurrentWeapon.Profile is BowProfile profile) || 
            profile.ArrowPullPrefab == null)
        {
            // On failure _arrow stays null, so LateUpdate tries again next frame while a character
            // is present.
            Debug.LogError("error in arrow creation", gameObject);
            return;
        }

        // Only the first point of each list is used; the checks above make sure both lists are
        // non-empty.
        _rootPoint = bowRootPoints[0];
        _stringPoint = bowStringPoints[0];

        var rootPos = _rootPoint.position;
        var stringPos = _stringPoint.position;

        _arrow = Instantiate(profile.ArrowPullPrefab, stringPos, Quaternion.LookRotation(stringPos - rootPos)) as GameObject;
    }

    private void DestroyArrow()
    {
        if (_arrow != null)
        {
            Destroy(_arrow);
        }
    }

	private void LateUpdate()
    {
        var character = GetComponentInParent<MainCharacter>();

        if (_arrow != null)
        {
            if (character == null || character != _lastUnit)
            {
                // Destroy is deferred to the end of the frame, so _arrow still compares non-null
                // below and a new arrow is created on a later frame.
                DestroyArrow();
            }
        }

        if (_arrow == null && character != null)
        {
            CreateArrow();
        }

        if (_arrow != null)
        {
            var rootPos = _rootPoint.position;
            var stringPos = _stringPoint.position;

            _arrow.transform.position = stringPos;
            _arrow.transform.rotation = Quaternion.LookRotation(stringPos - rootPos, new Vector3(0, 1, 0));
        }

        // Compared next frame to detect a switch to another character.
        _lastUnit = character;
	}

	private void OnDestroy()
	{
		DestroyArrow();
	}
}
