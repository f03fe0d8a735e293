// Stand-in for NGUI: the root, panels, scroll views and grids, which place their children and draw nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
  public static List<UIRoot> list = new List<UIRoot>();

  /// <summary>The root's width in UI units: the screen is fitted to it.</summary>
  public int manualWidth = 1280;

  /// <summary>UI units per screen pixel.</summary>
  public float pixelSizeAdjustment
  {
    get { return (float)manualWidth / Screen.width; }
  }

  private void OnEnable()
  {
    list.Add(this);
  }

  private void OnDisable()
  {
    list.Remove(this);
  }
}

public class UIPanel : UIRect
{
  /// <summary>The height of the panel's clip region, in UI units.</summary>
  public float height;

  /// <summary>A panel here has no draw calls to rebuild.</summary>
  public void Refresh()
  {
  }
}

public class UIScrollView : MonoBehaviour
{
  public delegate void OnDragNotification();

  public OnDragNotification onDragStarted;

  /// <summary>Moves the content as the mouse wheel does: a negative delta scrolls down.</summary>
  public void Scroll(float delta)
  {
    transform.localPosition -= new Vector3(0f, delta, 0f);
  }

  /// <summary>No content bounds are measured here, so there is nothing to pull back.</summary>
  public void RestrictWithinBounds(bool instant)
  {
  }

  private void OnDragStart()
  {
    if (onDragStarted != null) onDragStarted();
  }
}

public class UIGrid : MonoBehaviour
{
  public enum Arrangement { Horizontal, Vertical }

  public Arrangement arrangement;
  public float cellWidth = 200f;
  public float cellHeight = 200f;
  public bool repositionNow;

  /// <summary>The active children, in their order under the grid.</summary>
  public List<Transform> GetChildList()
  {
    var list = new List<Transform>();
    foreach (Transform child in transform)
      if (child.gameObject.activeSelf) list.Add(child);
    return list;
  }

  /// <summary>Lays the active children out in a row or a column, one cell apart, the first at the grid's origin.</summary>
  public void Reposition()
  {
    var children = GetChildList();
    for (var i = 0; i < children.Count; i++)
    {
      var z = children[i].localPosition.z;
      children[i].localPosition = arrangement == Arrangement.Horizontal
        ? new Vector3(i * cellWidth, 0f, z)
        : new Vector3(0f, -i * cellHeight, z);
    }
  }

  private void Start()
  {
    Reposition();
  }

  private void Update()
  {
    if (!repositionNow) return;
    repositionNow = false;
    Reposition();
  }
}
