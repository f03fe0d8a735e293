// Stand-in for the Unity engine: GameObject, a node of the scene with its components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

  public sealed class GameObject : Object
  {
    internal readonly List<Component> components = new List<Component>();
    internal bool keptOnLoad;
    internal bool isTemplate;
    private bool _activeSelf = true;

    public GameObject() : this("New Game Object")
    {
    }

    public GameObject(string name) : this(name, false)
    {
    }

    internal GameObject(string name, bool template)
    {
      this.name = name;
      isTemplate = template;
      var t = new Transform();
      t.gameObject = this;
      components.Add(t);
      if (!template) Engine.Register(this);
    }

    public Transform transform
    {
      get { return (Transform)components[0]; }
    }

    public GameObject gameObject
    {
      get { return this; }
    }

    /// <summary>
    /// Any value is kept here, where Unity accepts only layers 0 to 31 and reports an error
    /// otherwise.
    /// </summary>
    public int layer { get; set; }

    /// <summary>
    /// Any string is accepted here, where Unity throws for a tag that is not defined in its tag
    /// manager.
    /// </summary>
    public string tag { get; set; } = "Untagged";

    public bool activeSelf
    {
      get { return _activeSelf; }
    }

    public bool activeInHierarchy
    {
      get
      {
        if (destroyed || !_activeSelf) return false;
        var p = transform.parent;
        return p == null || p.gameObject.activeInHierarchy;
      }
    }

    public void SetActive(bool value)
    {
      if (_activeSelf == value) return;
      var before = activeInHierarchy;
      _activeSelf = value;
      var after = activeInHierarchy;
      if (before != after && !isTemplate) Engine.ActivationChanged(this, after);
    }

    public Renderer renderer { get { return GetComponent<Renderer>(); } }
    public Camera camera { get { return GetComponent<Camera>(); } }
    public Collider collider { get { return GetComponent<Collider>(); } }
    public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
    public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }

    public T AddComponent<T>() where T : Component
    {
      return (T)AddComponent(typeof(T));
    }

    public Component AddComponent(Type type)
    {
      foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
        foreach (var needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
          if (needed != null && GetComponent(needed) == null) AddComponent(needed);
      var c = (Component)Activator.CreateInstance(type, true);
      c.gameObject = this;
      components.Add(c);
      if (!isTemplate) Engine.Added(c);
      return c;
    }

    internal Component AddComponentQuiet(Type type)
    {
      var c = (Component)Activator.CreateInstance(type, true);
      c.gameObject = this;
      components.Add(c);
      return c;
    }

    public T GetComponent<T>()
    {
      return (T)(object)GetComponent(typeof(T));
    }

    public Component GetComponent(Type type)
    {
      foreach (var c in components)
        if (!c.destroyed && type.IsInstanceOfType(c)) return c;
      return null;
    }

    public T[] GetComponents<T>()
    {
      return GetComponents(typeof(T)).Cast<T>().ToArray();
    }

    public void GetComponents<T>(List<T> results)
    {
      results.Clear();
      results.AddRange(GetComponents<T>());
    }

    public Component[] GetComponents(Type type)
    {
      return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
    }

    public T GetComponentInChildren<T>()
    {
      return GetComponentsInChildren<T>(false).FirstOrDefault();
    }

    public T GetComponentInChildren<T>(bool includeInactive)
    {
      return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
    }

    public Component GetComponentInChildren(Type type)
    {
      return GetComponentsInChildren(type, false).FirstOrDefault();
    }

    public T[] GetComponentsInChildren<T>()
    {
      return GetComponentsInChildren<T>(false);
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive)
    {
      return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
    }

    public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
    {
      results.Clear();
      results.AddRange(GetComponentsInChildren<T>(includeInactive));
    }

    public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
    {
      var list = new List<Component>();
      Collect(type, includeInactive, list);
      return list.ToArray();
    }

    private void Collect(Type type, bool includeInactive, List<Component> list)
    {
      if (!includeInactive && !activeInHierarchy) return;
      list.AddRange(GetComponents(type));
      foreach (var child in transform.children.ToArray()) child.gameObject.Collect(type, includeInactive, list);
    }

    public T GetComponentInParent<T>()
    {
      return (T)(object)GetComponentInParent(typeof(T));
    }

    public Component GetComponentInParent(Type type)
    {
      for (var t = transform; t != null; t = t.parent)
      {
        if (!t.gameObject.activeInHierarchy) continue;
        var c = t.gameObject.GetComponent(type);
        if (c != null) return c;
      }
      return null;
    }

    public void SendMessage(string methodName)
    {
      SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
    }

    public void SendMessage(string methodName, object value)
    {
      SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
    }

    public void SendMessage(string methodName, SendMessageOptions options)
    {
      SendMessage(methodName, null, options);
    }

    public void SendMessage(string methodName, object value, SendMessageOptions options)
    {
      var received = false;
      foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
        received |= Messages.Send(mb, methodName, value);
      if (!received && options == SendMessageOptions.RequireReceiver)
        Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }

    public static GameObject Find(string name)
    {
      if (name.Contains("/"))
      {
        var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
        var root = Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.transform.parent == null && g.name == parts[0]);
        if (root == null) return null;
        var t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
        return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
      }
      return Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
    }

  }
}
