/*
 * Fades a sprite in over RiseTime and out over FallTime after Play, then deactivates its object.
 */
using UnityEngine;

public class UISplash : MonoBehaviour
{
    public float RiseTime;
    public float FallTime;

    private bool _isRising;
    private float _playStartTime;
    private GameObject _thisGameObject;
    private UIBasicSprite _thisSprite;

    private void Awake()
    {
        _thisGameObject = gameObject;
        _thisSprite = GetComponent<UIBasicSprite>();
    }

    public void Play()
    {
        // Play can run before Awake has, for example on an inactive object, so references are
        // fetched on demand.
        if (_thisGameObject == null || _thisSprite == null)
        {
            Awake();
        }
        NGUITools.SetActive(_thisGameObject, true);
        _isRising = true;
        Color col = _thisSprite.color;
        col.a = 0;
        _thisSprite.color = col;
        _playStartTime = Time.time;
    }

    void LateUpdate()
    {
        if (_isRising && Time.time - _playStartTime > RiseTime)
            _isRising = false;

        if (!_isRising && Time.time - (_playStartTime + RiseTime) > FallTime)
        {
            NGUITools.SetActive(_thisGameObject, false);
            return;
        }

        float colorFactor = 0;

        if (_isRising)
        {
            colorFactor = (Time.time - _playStartTime) / RiseTime;
        }
        else
        {
            colorFactor = (Time.time - (_playStartTime + RiseTime)) / FallTime;
        }

        colorFactor = Mathf.Clamp01(colorFactor);

        Color col = _thisSprite.color;
        // Rising alpha is 1-(1-t)², which eases out; falling alpha is 1-t². At t = 0.5 both give
        // 0.75.
        col.a = _isRising ?
                -(colorFactor - 1)*(colorFactor - 1) + 1
            :
                -colorFactor*colorFactor + 1;
        _thisSprite.color = col;
    }
}
