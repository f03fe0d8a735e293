/*
 * Awake stores this component in the static Instance; Close deactivates every child object and
 * clears _activated, while Update has an empty body.
 */
using UnityEngine;

public class UIDebugControls : MonoBehaviour
{
    public static UIDebugControls Instance;

    public KeyCode Key = KeyCode.Asterisk;
    public int TapsToOpen = 3;
    public float MaxTapInterval = 0.4f;

    private int _currentTaps;
    private float _lastTapTime;
    private bool _activated = false;

    void Awake()
    {
        Instance = this;
    }

    public void Close()
    {
        NGUITools.SetActiveChildren(gameObject, false);
        _activated = false;
    }

    void Update()
    {
    }
}
