/*
 * Offsets a widget from its starting position by device gravity scaled per axis by ParallaxFactor.
 * Without a gyroscope, the inspector Gyro value is used instead.
 */
using System.Collections;
using UnityEngine;

public class UIParallax : MonoBehaviour
{
    public Vector2 ParallaxFactor = new Vector2(20, 0);

    private UIWidget _widget;
    private Vector2 _startPos;

    private float _maxSpeed = 200;
    private bool _initialized;

    public Vector3 Gyro;
    private static Vector3 _staticGyro;

    IEnumerator Start()
    {
        // Waits two frames so layout settles before the start position is recorded and updates
        // begin.
        yield return null;
        yield return null;
        
        if (SystemInfo.supportsGyroscope)
        {
            Input.gyro.enabled = true;
        }
        _widget = GetComponent<UIWidget>();
        _startPos = transform.localPosition;
        Gyro = _staticGyro = Vector3.zero;
        _initialized = true;
    }

    void OnValidate()
    {
        // Copies inspector edits of Gyro into the static value that GetOffest reads when there is
        // no gyroscope.
        _staticGyro = Gyro;
    }
    
    void LateUpdate()
    {
        if (!_initialized)
            return;
        
        var parallaxOffest = GetOffest();
        var pos = transform.localPosition;
        
        Vector2 padd = new Vector2(parallaxOffest.x + _startPos.x - pos.x, parallaxOffest.y + _startPos.y - pos.y);
        // Caps movement at _maxSpeed per second; at 60 fps that is about 3.3 units per frame.
        padd = Vector3.ClampMagnitude(padd, Time.deltaTime * _maxSpeed);
        NGUIMath.MoveRect(_widget, padd.x, padd.y);
    }

    private Vector2 GetOffest()
    {
        if (SystemInfo.supportsGyroscope)
        {
            var gravity = Vector3.Scale(Input.gyro.gravity, ParallaxFactor);
            return gravity;
        }

        return Vector3.Scale(_staticGyro, ParallaxFactor);
    }

    void OnDestroy()
    {
        if (SystemInfo.supportsGyroscope)
        {
            Input.gyro.enabled = false;
        }
    }
}
