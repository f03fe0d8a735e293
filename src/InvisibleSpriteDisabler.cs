/*
 * Each frame, stops drawing the sibling sprite while its alpha is 0.005 or lower.
 */
using UnityEngine;

public class InvisibleSpriteDisabler : MonoBehaviour
{
    private UIBasicSprite _sprite;
    private void OnEnable()
    {
        _sprite = GetComponent<UIBasicSprite>();
    }

    void Update()
    {
        _sprite.enabled = _sprite.color.a > 0.005f;
    }
}
