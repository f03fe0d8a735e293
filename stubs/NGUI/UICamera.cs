// Stand-in for NGUI: UICamera, which turns the host's clicks and drags into NGUI's messages and static delegates.
using UnityEngine;

public class UICamera : MonoBehaviour
{
  public delegate void BoolDelegate(GameObject go, bool state);
  public delegate void VectorDelegate(GameObject go, Vector2 delta);

  public class MouseOrTouch
  {
    public GameObject current;
    public Vector2 delta;
  }

  public static BoolDelegate onPress;
  public static VectorDelegate onDrag;

  /// <summary>While a click or drag is delivered: the camera, the touch and the object under it.</summary>
  public static UICamera current;
  public static MouseOrTouch currentTouch;
  public static GameObject hoveredObject;

  /// <summary>Whether the pointer is over a widget: only while the host delivers a click or a drag.</summary>
  public static bool Raycast(Vector3 inPos)
  {
    return currentTouch != null;
  }

  /// <summary>The host's click on target, as NGUI delivers a tap; false if target can't take it.</summary>
  public static bool Click(GameObject target)
  {
    if (!Takes(target)) return false;
    Begin(target);
    try
    {
      Press(target, true);
      Press(target, false);
      Notify(target, "OnClick", null);
    }
    finally
    {
      End();
    }
    return true;
  }

  /// <summary>The host's drag of source onto target; false if source can't take it.</summary>
  public static bool Drag(GameObject source, GameObject target)
  {
    if (!Takes(source)) return false;
    Begin(source);
    try
    {
      Press(source, true);
      Notify(source, "OnDragStart", null);
      currentTouch.delta = target.transform.position - source.transform.position;
      Notify(source, "OnDrag", currentTouch.delta);
      if (onDrag != null) onDrag(source, currentTouch.delta);
      var surface = Hit(target) ? target : null;
      hoveredObject = currentTouch.current = surface;
      Notify(surface, "OnDragOver", source);
      Notify(surface, "OnDragOut", source);
      Notify(surface, "OnDrop", source);
      Notify(source, "OnDragEnd", null);
      Press(source, false);
    }
    finally
    {
      End();
    }
    return true;
  }

  private static bool Takes(GameObject go)
  {
    if (!Hit(go)) return false;
    var button = go.GetComponent<UIButton>();
    return button == null || button.isEnabled;
  }

  /// <summary>NGUI's raycast skips an object whose collider is switched off.</summary>
  private static bool Hit(GameObject go)
  {
    return go != null && go.activeInHierarchy && (go.collider == null || go.collider.enabled);
  }

  private static void Begin(GameObject go)
  {
    current = FindObjectOfType<UICamera>();
    currentTouch = new MouseOrTouch { current = go };
    hoveredObject = go;
  }

  private static void End()
  {
    current = null;
    currentTouch = null;
    hoveredObject = null;
  }

  private static void Press(GameObject go, bool pressed)
  {
    Notify(go, "OnPress", pressed);
    if (onPress != null) onPress(go, pressed);
  }

  private static void Notify(GameObject go, string message, object arg)
  {
    if (go != null && go.activeInHierarchy) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
  }
}
