// Stand-in for NGUI: the button, the toggle and the drag-and-drop item, which answer UICamera's messages.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIButton : MonoBehaviour
{
  public List<EventDelegate> onClick = new List<EventDelegate>();

  /// <summary>A disabled button takes no clicks: its collider is off (or, without one, the button itself).</summary>
  public bool isEnabled
  {
    get { return enabled && (collider == null || collider.enabled); }
    set
    {
      if (collider != null) collider.enabled = value;
      else enabled = value;
    }
  }

  /// <summary>The sprite the button shows: the name of the UISprite on its object.</summary>
  public string normalSprite
  {
    get { return GetComponent<UISprite>().spriteName; }
    set { GetComponent<UISprite>().spriteName = value; }
  }

  private void OnClick()
  {
    if (isEnabled) EventDelegate.Execute(onClick);
  }
}

public class UIToggle : MonoBehaviour
{
  /// <summary>Toggles with the same group number above 0 are exclusive: one of them is on.</summary>
  public int group;
  public List<EventDelegate> onChange = new List<EventDelegate>();

  /// <summary>The state; data sets it here, as setting `value` would report a change.</summary>
  [SerializeField]
  private bool _value;

  /// <summary>A change runs onChange, whose callbacks may take the new value.</summary>
  public bool value
  {
    get { return _value; }
    set
    {
      if (_value == value) return;
      _value = value;
      if (value && group > 0)
        foreach (var other in FindObjectsOfType<UIToggle>().Where(t => t != this && t.group == group))
          other.value = false;
      EventDelegate.Execute(onChange, value);
    }
  }

  private void OnClick()
  {
    if (enabled && !(group > 0 && _value)) value = !_value;
  }
}

/// <summary>Marks an object that takes dropped items.</summary>
public class UIDragDropContainer : MonoBehaviour
{
}

/// <summary>An item dropped on a UIDragDropContainer, or on an object under one, is put under the container;
/// dropped elsewhere, it goes back under the parent it had when the drag began.</summary>
public class UIDragDropItem : MonoBehaviour
{
  private Transform _parent;

  private void OnDragStart()
  {
    _parent = transform.parent;
  }

  private void OnDragEnd()
  {
    if (!enabled) return;
    var container = NGUITools.FindInParents<UIDragDropContainer>(UICamera.hoveredObject);
    transform.parent = container != null ? container.transform : _parent;
  }
}
