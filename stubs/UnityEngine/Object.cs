// Stand-in for the Unity engine: Object, the base of every engine object, with Unity's null rules.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  public class Object
  {
    private static int _nextId;
    private readonly int _id = ++_nextId;
    private string _name;
    internal bool destroyed;

    /// <summary>A component's name is its GameObject's.</summary>
    public string name
    {
      get
      {
        var c = this as Component;
        return c != null && c.gameObject != null ? c.gameObject.name : _name ?? string.Empty;
      }
      set
      {
        var c = this as Component;
        if (c != null && c.gameObject != null) c.gameObject.name = value;
        else _name = value;
      }
    }

    public override string ToString()
    {
      // Shows the short type name, as "Cube (GameObject)", where Unity shows "Cube
      // (UnityEngine.GameObject)".
      return name + " (" + GetType().Name + ")";
    }

    public override int GetHashCode()
    {
      return _id;
    }

    public override bool Equals(object other)
    {
      var o = other as Object;
      if (other != null && o == null) return false;
      return Same(this, o);
    }

    private static bool Alive(Object o)
    {
      return !ReferenceEquals(o, null) && !o.destroyed;
    }

    private static bool Same(Object a, Object b)
    {
      if (!Alive(a)) return !Alive(b);
      return ReferenceEquals(a, b);
    }

    public static bool operator ==(Object a, Object b)
    {
      return Same(a, b);
    }

    public static bool operator !=(Object a, Object b)
    {
      return !Same(a, b);
    }

    public static implicit operator bool(Object o)
    {
      return Alive(o);
    }

    public static void Destroy(Object obj)
    {
      Destroy(obj, 0f);
    }

    public static void Destroy(Object obj, float t)
    {
      if (!Alive(obj)) return;
      Engine.ScheduleDestroy(obj, t);
    }

    public static void DestroyImmediate(Object obj)
    {
      if (!Alive(obj)) return;
      Engine.DestroyNow(obj);
    }

    public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
    {
      // The flag is ignored: unlike Unity, which refuses to destroy an asset unless it is true,
      // any object is destroyed here.
      DestroyImmediate(obj);
    }

    public static void DontDestroyOnLoad(Object target)
    {
      var go = target as GameObject ?? (target as Component)?.gameObject;
      // A child's call keeps its whole root, where Unity only warns that this works for root
      // objects.
      if (go != null) go.transform.root.gameObject.keptOnLoad = true;
    }

    public static T FindObjectOfType<T>() where T : Object
    {
      return (T)FindObjectOfType(typeof(T));
    }

    public static Object FindObjectOfType(Type type)
    {
      return FindObjectsOfType(type).FirstOrDefault();
    }

    public static T[] FindObjectsOfType<T>() where T : Object
    {
      return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
    }

    public static Object[] FindObjectsOfType(Type type)
    {
      var found = new List<Object>();
      foreach (var go in Engine.SceneObjects())
      {
        if (!go.activeInHierarchy) continue;
        if (type.IsInstanceOfType(go)) found.Add(go);
        foreach (var c in go.components)
          if (type.IsInstanceOfType(c)) found.Add(c);
      }
      return found.ToArray();
    }

    public static T Instantiate<T>(T original) where T : Object
    {
      return (T)Cloner.Clone(original, null, null);
    }

    public static Object Instantiate(Object original)
    {
      return Cloner.Clone(original, null, null);
    }

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
    {
      return Cloner.Clone(original, position, rotation);
    }
  }
}
