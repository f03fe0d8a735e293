/*
 * On destroy, reports itself to FxController.Instance when that controller still exists.
 */
using UnityEngine;

public class FxComponent : MonoBehaviour {
    private void OnDestroy() {
        FxController fxController = FxController.Instance;
        if (fxController != null) {
            FxController.Instance.OnFxComponentDestroyed(this);
        }
    }
}
