/*
 * Blood decal that keeps a fixed tilt under the shared blood container. Once its unit is gone, it
 * plays its group-1 tweens and destroys itself after the longest of them finishes.
 */
using System.Linq;
using UnityEngine;

public class BloodPool : MonoBehaviour, IAutoDestroyedObject {
    
    private Unit _unit;
    private bool _played;
    private Quaternion _rotation;

    void OnEnable() {
        _rotation = Quaternion.Euler(85, 0, 0);
    }

    public void Init(Unit unit) {
        _unit = unit;
        transform.parent = Global.Instance.BloodContainer;
    }

    void Update() {
        transform.rotation = _rotation;
	    
        // _played makes the fade run once. With no group-1 tweens the destroy delay is 0.
        if (_unit == null && !_played) {
	        _played = true;

            var tweens = GetComponents<UITweener>().Where(t => t.tweenGroup == 1).ToList();
            float maxduration = tweens.Count == 0 ? 0 : tweens.Max(t => t.delay + t.duration);

            foreach (var tween in tweens) {
                tween.PlayForward();
            }

            Invoke("CallDestroy", maxduration);
	    }
    }

    private void CallDestroy() {
        Destroy(this.gameObject);
	}
}
