/*
 * Makes a material's "_Blink" value drift between random targets in 0–1. Start gets the renderer's
 * material instance and removes this component if the shader has no such property. Each frame
 * Update moves the value at a random speed of 2–4 units per second toward the current target, then
 * picks a new target once it gets there.
 */
using UnityEngine;

public class Blinker : MonoBehaviour {
    private Material _blinkMaterial;
    private float _value;
    private float _targetValue;
    private float _changeVelocity;

    private static readonly int BlinkPropertyId = Shader.PropertyToID("_Blink");

	void Start()
	{
        if (renderer == null || renderer.material == null || !renderer.material.HasProperty(BlinkPropertyId))
        {
            Destroy(this);
            return;
        }
        _blinkMaterial = renderer.material;
        _value = 0;
        RecalcBlink();
	}

    private void RecalcBlink()
    {
        _targetValue = Random.Range(0f, 1f);
        // The sign of the speed is chosen so the value always moves toward the new target.
        _changeVelocity = _targetValue > _value ? Random.Range(2f, 4f) : Random.Range(-4f, -2f);
    }

	void Update()
    {
        if (_blinkMaterial == null)
            return;
        var prev = _value;
        _value += TimeWarpContoller.Instance.CharacterDeltaTime * _changeVelocity;
        // The product is zero or negative only when the value reached or passed the target during
        // this step.
        if ((_targetValue - _value)*(_targetValue - prev) <= 0)
            RecalcBlink();
        _value = Mathf.Clamp01(_value);
        _blinkMaterial.SetFloat(BlinkPropertyId, _value);
	}
}
