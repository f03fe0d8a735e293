/*
 * Turns this object once to face the same direction as the main camera, in edit mode and in play
 * mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OrientToCamera : MonoBehaviour
{
    private void Start()
    {
        // Camera.main is null when no enabled camera is tagged MainCamera, and the object then
        // keeps its rotation.
        if (transform == null || Camera.main == null)
        {
            return;
        }
        transform.forward = Camera.main.transform.forward;
    }
}
