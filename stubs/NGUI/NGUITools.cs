// Stand-in for NGUI: NGUITools and NGUIMath, the helpers the game calls.
using UnityEngine;

public static class NGUITools
{
  /// <summary>A copy of prefab under parent, at the parent's origin and on its layer.</summary>
  public static GameObject AddChild(this GameObject parent, GameObject prefab)
  {
    var go = Object.Instantiate(prefab);
    go.transform.parent = parent.transform;
    go.transform.localPosition = Vector3.zero;
    go.transform.localRotation = Quaternion.identity;
    go.transform.localScale = Vector3.one;
    go.layer = parent.layer;
    return go;
  }

  /// <summary>Takes a GameObject out of its parent at once, and destroys it at the end of the frame.</summary>
  public static void Destroy(Object obj)
  {
    if (obj == null) return;
    var go = obj as GameObject;
    if (go != null) go.transform.parent = null;
    Object.Destroy(obj);
  }

  public static void SetActive(GameObject go, bool state)
  {
    if (go != null) go.SetActive(state);
  }

  public static void SetActiveChildren(GameObject go, bool state)
  {
    foreach (Transform child in go.transform) child.gameObject.SetActive(state);
  }

  public static bool GetActive(GameObject go)
  {
    return go != null && go.activeInHierarchy;
  }

  public static T FindInParents<T>(GameObject go) where T : Component
  {
    for (var t = go == null ? null : go.transform; t != null; t = t.parent)
    {
      var c = t.GetComponent<T>();
      if (c != null) return c;
    }
    return null;
  }

  /// <summary>Widgets here have no panel to find again after a change of parent.</summary>
  public static void MarkParentAsChanged(GameObject go)
  {
  }
}

public static class NGUIMath
{
  public static void MoveRect(UIRect rect, float x, float y)
  {
    rect.transform.localPosition += new Vector3(x, y, 0f);
  }
}
