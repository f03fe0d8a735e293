/*
 * Each late update turns the object the shortest way, so its local X axis, or its reverse, points
 * along world -Z.
 */
using UnityEngine;

public class CameraParallelRotator : MonoBehaviour {
    private Camera _camera;

    private void Start() {
        _camera = Camera.main;
    }

    void LateUpdate() {
        var oldrot = this.transform.TransformDirection(new Vector3(1, 0, 0));
        var dest = new Vector3(0, 0, -1);
        if (Vector3.Dot(oldrot, dest) < 0) {
            oldrot = -oldrot;
        }
        transform.rotation = Quaternion.FromToRotation(oldrot, dest) * transform.rotation;
    }
}
