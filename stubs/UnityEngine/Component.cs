// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour, with coroutines and invokes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
  public class Component : Object
  {
    internal GameObject go;

    public GameObject gameObject
    {
      get { return go; }
      internal set { go = value; }
    }

    public Transform transform
    {
      get { return go.transform; }
    }

    public string tag
    {
      get { return go.tag; }
      set { go.tag = value; }
    }

    public Renderer renderer { get { return go.renderer; } }
    public Camera camera { get { return go.camera; } }
    public Collider collider { get { return go.collider; } }
    public Collider2D collider2D { get { return go.collider2D; } }
    public Rigidbody2D rigidbody2D { get { return go.rigidbody2D; } }

    public T GetComponent<T>() { return go.GetComponent<T>(); }
    public Component GetComponent(Type type) { return go.GetComponent(type); }
    public T[] GetComponents<T>() { return go.GetComponents<T>(); }
    public void GetComponents<T>(List<T> results) { go.GetComponents(results); }
    public Component[] GetComponents(Type type) { return go.GetComponents(type); }
    public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
    public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
    public Component GetComponentInChildren(Type type) { return go.GetComponentInChildren(type); }
    public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
    public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
    public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { go.GetComponentsInChildren(includeInactive, results); }
    public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return go.GetComponentsInChildren(type, includeInactive); }
    public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
    public void SendMessage(string methodName) { go.SendMessage(methodName); }
    public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
    public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
    public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
  }

  public class Behaviour : Component
  {
    private bool _enabled = true;

    public bool enabled
    {
      get { return _enabled; }
      set
      {
        if (_enabled == value) return;
        var before = isActiveAndEnabled;
        _enabled = value;
        if (go != null && !go.isTemplate && before != isActiveAndEnabled) Engine.EnabledChanged(this, isActiveAndEnabled);
      }
    }

    internal bool isActiveAndEnabled
    {
      get { return _enabled && go != null && go.activeInHierarchy && !destroyed; }
    }
  }

  public class MonoBehaviour : Behaviour
  {
    internal readonly List<Coroutine> coroutines = new List<Coroutine>();
    internal readonly List<Engine.Invocation> invocations = new List<Engine.Invocation>();
    internal bool awoken, started, enabledCalled;

    public Coroutine StartCoroutine(IEnumerator routine)
    {
      if (routine == null) return null;
      if (!go.activeInHierarchy)
      {
        Debug.LogError("Coroutine couldn't be started because the the game object '" + go.name + "' is inactive!");
        return null;
      }
      var co = new Coroutine(this, routine);
      coroutines.Add(co);
      co.Step();
      return co;
    }

    /// <summary>Starts the coroutine method of that name, with value as its one argument if it takes one.</summary>
    public Coroutine StartCoroutine(string methodName, object value = null)
    {
      // A name with no matching method leaves method null and the next line throws, where Unity
      // logs an error that the coroutine couldn't be started.
      var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      var co = StartCoroutine((IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value }));
      if (co != null) co.methodName = methodName;
      return co;
    }

    public void StopCoroutine(string methodName)
    {
      // Unity stops only the coroutines started by this name.
      foreach (var co in coroutines.ToArray())
        if (co.methodName == methodName) co.Stop();
    }

    public void StopCoroutine(IEnumerator routine)
    {
      foreach (var co in coroutines.ToArray())
        if (co.routine == routine) co.Stop();
    }

    public void StopCoroutine(Coroutine routine)
    {
      if (routine != null) routine.Stop();
    }

    public void StopAllCoroutines()
    {
      foreach (var co in coroutines.ToArray()) co.Stop();
    }

    public void Invoke(string methodName, float time)
    {
      invocations.Add(new Engine.Invocation { methodName = methodName, at = Time.time + time });
    }

    public void CancelInvoke()
    {
      invocations.Clear();
    }

    public void CancelInvoke(string methodName)
    {
      invocations.RemoveAll(i => i.methodName == methodName);
    }

  }
}
