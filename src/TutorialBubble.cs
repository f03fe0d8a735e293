using UnityEngine;

/// <summary>
/// Speech bubble of the tutorial. Given a scene object, it follows that object on screen, on the
/// side its arrow points from.
/// </summary>
public class TutorialBubble : MonoBehaviour
{
    public enum ArrowOrientation
    {
        Bottom,
        Top,
    }

    public UILabel Message;
    /// <summary>
    /// Vertical distance in GUI units between the followed object and the bubble.
    /// </summary>
    public float Offset = 150f;

    private Transform _sceneObject;

    /// <summary>
    /// Bottom puts the bubble above the object, Top below it.
    /// </summary>
    public ArrowOrientation CurrentArrowOrientation { get; set; }

    public void SetMessage(string key)
    {
        Message.text = Localization.Get(key);
    }

    public void SetParent(Transform sceneObject)
    {
        _sceneObject = sceneObject;
        UpdatePosition();
    }

    void LateUpdate()
    {
        UpdatePosition();
    }

    /// <summary>
    /// Same projection as the enemy hit hints: screen point, centred and scaled to GUI units. A
    /// bubble without a scene object, or whose object is gone, stays where it is.
    /// </summary>
    private void UpdatePosition()
    {
        if (_sceneObject == null) return;

        var gui = CombatSceneGuiMap.Instance;
        var screenPos = gui.WorldCamera.WorldToScreenPoint(_sceneObject.position);
        var offset = CurrentArrowOrientation == ArrowOrientation.Bottom ? Offset : -Offset;
        transform.localPosition = new Vector3(gui.Scale * (screenPos.x - Screen.width / 2f),
            gui.Scale * (screenPos.y - Screen.height / 2f) + offset, 0);
    }
}
