// Stand-in for the Unity engine: Transform, the hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
  /// <summary>
  /// Internal here, unlike Unity, where TransformPoint, InverseTransformPoint and lossyScale are
  /// public; in this stub they hold world values by walking the parent chain on every read,
  /// multiplying the local scales and rotations up to the root.
  /// </summary>
  public class Transform : Component, IEnumerable
  {
    internal readonly List<Transform> children = new List<Transform>();
    private Transform _parent;

    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;
    public Vector3 localScale { get; set; } = Vector3.one;

    public Transform parent
    {
      get { return _parent; }
      set { SetParent(value, true); }
    }

    public void SetParent(Transform p, bool worldPositionStays = true)
    {
      var pos = position;
      var rot = rotation;
      var scale = lossyScale;
      var wasActive = gameObject.activeInHierarchy;
      if (_parent != null) _parent.children.Remove(this);
      _parent = p;
      if (p != null) p.children.Add(this);
      if (worldPositionStays)
      {
        position = pos;
        rotation = rot;
        var ps = p == null ? Vector3.one : p.lossyScale;
        localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
      }
      if (!gameObject.isTemplate && wasActive != gameObject.activeInHierarchy)
        Engine.ActivationChanged(gameObject, gameObject.activeInHierarchy);
    }

    private static float Div(float a, float b)
    {
      return b == 0f ? a : a / b;
    }

    internal Vector3 lossyScale
    {
      get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
    }

    public Vector3 position
    {
      get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
      set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
    }

    public Quaternion rotation
    {
      get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
      set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
    }

    public Vector3 forward
    {
      get { return rotation * new Vector3(0, 0, 1); }
      set { rotation = Quaternion.LookRotation(value); }
    }

    internal Vector3 TransformPoint(Vector3 p)
    {
      return position + rotation * Vector3.Scale(lossyScale, p);
    }

    internal Vector3 InverseTransformPoint(Vector3 p)
    {
      var local = Quaternion.Inverse(rotation) * (p - position);
      var s = lossyScale;
      return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
    }

    public Vector3 TransformDirection(Vector3 direction)
    {
      return rotation * direction;
    }

    public void Rotate(float xAngle, float yAngle, float zAngle)
    {
      localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
    }

    public Transform root
    {
      get { return _parent == null ? this : _parent.root; }
    }

    public int childCount
    {
      get { return children.Count; }
    }

    public Transform GetChild(int index)
    {
      return children[index];
    }

    public Transform Find(string name)
    {
      var t = this;
      foreach (var part in name.Split('/'))
      {
        t = t.children.Find(c => c.gameObject.name == part);
        if (t == null) return null;
      }
      return t;
    }

    public Transform FindChild(string name)
    {
      return Find(name);
    }

    public IEnumerator GetEnumerator()
    {
      return children.ToArray().GetEnumerator();
    }
  }
}
