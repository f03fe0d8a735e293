// Stand-in for NGUI: EventDelegate, a callback by target and method name (from data) or by delegate (from code).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
  public delegate void Callback();

  /// <summary>The behaviour whose method is called; if it lacks the method, the other behaviours on its object are tried.</summary>
  public MonoBehaviour target;
  public string methodName;

  [NonSerialized]
  private Callback _callback;

  public EventDelegate()
  {
  }

  public EventDelegate(Callback call)
  {
    _callback = call;
    target = call.Target as MonoBehaviour;
    if (target != null) methodName = call.Method.Name;
  }

  /// <summary>Runs the callback; a method that takes one parameter gets arg (a toggle's new value).</summary>
  public void Execute(object arg = null)
  {
    if (_callback != null)
    {
      _callback();
      return;
    }
    if (target == null || string.IsNullOrEmpty(methodName)) return;
    foreach (var mb in new[] { target }.Concat(target.GetComponents<MonoBehaviour>()))
    {
      var method = Find(mb.GetType());
      if (method == null) continue;
      try
      {
        method.Invoke(mb, method.GetParameters().Length == 0 ? new object[0] : new[] { arg });
      }
      catch (TargetInvocationException e)
      {
        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
      }
      return;
    }
    Debug.LogError("EventDelegate: " + target.gameObject.name + " has no method " + methodName);
  }

  private MethodInfo Find(Type type)
  {
    for (var t = type; t != typeof(MonoBehaviour); t = t.BaseType)
    {
      var method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
        .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= 1);
      if (method != null) return method;
    }
    return null;
  }

  public static void Execute(List<EventDelegate> list, object arg = null)
  {
    if (list == null) return;
    foreach (var d in list.ToArray()) d.Execute(arg);
  }
}
