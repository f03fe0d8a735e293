// Stand-in for the Unity engine: messages by method name (private methods too), and types by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
  internal static class Messages
  {
    private static readonly Dictionary<(Type, string), MethodInfo> Cache = new Dictionary<(Type, string), MethodInfo>();

    private static MethodInfo Find(Type type, string name)
    {
      MethodInfo method;
      if (Cache.TryGetValue((type, name), out method)) return method;
      for (var t = type; t != null && method == null; t = t.BaseType)
        method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
          .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
          .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
      Cache[(type, name)] = method;
      return method;
    }

    /// <summary>Calls the method if the behaviour has one; an exception in it is logged, as Unity does.</summary>
    public static bool Send(MonoBehaviour target, string name, object value)
    {
      var method = Find(target.GetType(), name);
      if (method == null) return false;
      Invoke(target, method, value);
      return true;
    }

    public static object Call(MonoBehaviour target, string name, object value)
    {
      var method = Find(target.GetType(), name);
      return method == null ? null : Invoke(target, method, value);
    }

    private static object Invoke(MonoBehaviour target, MethodInfo method, object value)
    {
      var parameters = method.GetParameters();
      var args = parameters.Length == 0 ? new object[0] : new[] { value };
      try
      {
        return method.Invoke(target, args);
      }
      catch (TargetInvocationException e)
      {
        Debug.LogException(e.InnerException);
      }
      catch (ArgumentException e)
      {
        Debug.LogException(e);
      }
      return null;
    }
  }

  internal static class TypeIndex
  {
    private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();

    public static Type Find(string name)
    {
      Type type;
      if (Types.TryGetValue(name, out type)) return type;
      type = AppDomain.CurrentDomain.GetAssemblies()
        .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
        .Where(t => typeof(Object).IsAssignableFrom(t) && (t.FullName == name || t.Name == name))
        .OrderBy(t => t.FullName == name ? 0 : 1).FirstOrDefault();
      if (type == null) throw new ArgumentException("No engine object type named " + name);
      Types[name] = type;
      return type;
    }
  }
}
