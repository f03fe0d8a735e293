/*
 * Each late update checks its widget's color. When the color differs from the last one seen, it
 * writes a changed alpha and then the original color back, so the widget registers the change.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
[ExecuteInEditMode]
public class AutoAnimatedColor : MonoBehaviour
{
    private UIWidget _widget;
    private Color _oldColor;

    private void OnEnable()
    {
        _widget = GetComponent<UIWidget>();

        LateUpdate();
    }

    private void LateUpdate()
    {
        Color color = _widget.color;
        if (color == _oldColor)
            return;

        _widget.color = color.WithA(color.a > 0.5 ? 0.4f : 0.6f);
        _widget.color = color;

        _oldColor = color;
    }
}
