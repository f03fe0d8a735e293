// Stand-in for the Unity engine: ScriptableObject, and the attributes that the game's scripts carry.
using System;

namespace UnityEngine
{
  public class ScriptableObject : Object
  {
    public static T CreateInstance<T>() where T : ScriptableObject
    {
      return (T)CreateInstance(typeof(T));
    }

    public static ScriptableObject CreateInstance(Type type)
    {
      return (ScriptableObject)Activator.CreateInstance(type, true);
    }
  }

  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class RequireComponent : Attribute
  {
    public Type m_Type0;
    public Type m_Type1;
    public Type m_Type2;

    public RequireComponent(Type requiredComponent)
    {
      m_Type0 = requiredComponent;
    }

    public RequireComponent(Type requiredComponent, Type requiredComponent2)
    {
      m_Type0 = requiredComponent;
      m_Type1 = requiredComponent2;
    }
  }

  [AttributeUsage(AttributeTargets.Field)]
  public sealed class HideInInspector : Attribute
  {
  }

  [AttributeUsage(AttributeTargets.Field)]
  public sealed class TooltipAttribute : Attribute
  {
    public TooltipAttribute(string tooltip)
    {
    }
  }

  [AttributeUsage(AttributeTargets.Method)]
  public sealed class ContextMenu : Attribute
  {
    public ContextMenu(string name)
    {
    }
  }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class ExecuteInEditMode : Attribute
  {
  }
}
