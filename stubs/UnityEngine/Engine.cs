// Stand-in for the Unity engine: the player loop and the host-facing part that the start drives
// (scenes by name, the data and save folders, one frame's input, the screen, where the log goes).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  /// <summary>
  /// Runs the player loop for a host. Scenes are registered as builder actions and loaded by name;
  /// a load first destroys every root object that is not kept on load. RunFrame advances time, then
  /// runs Start for awoken components not yet started, Update newest first, coroutines and due
  /// invokes, animators, LateUpdate, end-of-frame coroutines and due destroys. It then clears the
  /// frame's input and finally activates a pending async load or a level queued for the end of the
  /// frame. While a scene builds, BeginBatch and EndBatch hold back Awake and OnEnable until the
  /// build is done, and the object and behaviour lists drop destroyed entries whenever they are
  /// read.
  /// </summary>
  public static class Engine
  {
    internal class Invocation
    {
      public string methodName;
      public float at;
    }

    private class PendingDestroy
    {
      public Object target;
      public float at;
    }

    private static readonly List<GameObject> Objects = new List<GameObject>();
    private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
    private static readonly List<PendingDestroy> Destroys = new List<PendingDestroy>();
    private static readonly List<MonoBehaviour> Batched = new List<MonoBehaviour>();
    private static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
    private static readonly List<string> SceneOrder = new List<string>();
    private static int _batch;
    private static string _pendingLevel;
    internal static AsyncOperation pendingLoad;

    /// <summary>The folder that Resources reads (src/Resources in the output).</summary>
    public static string DataFolder { get; set; } = "Resources";

    /// <summary>Where the log goes; the console unless the host says otherwise.</summary>
    public static Action<string> Output { get; set; } = Console.WriteLine;

    /// <summary>Application.Quit, reported to the host.</summary>
    public static Action QuitRequested { get; set; }

    /// <summary>Registers the builder of a scene; the order of registration is the build order.</summary>
    public static void RegisterScene(string name, Action build)
    {
      if (!Scenes.ContainsKey(name)) SceneOrder.Add(name);
      Scenes[name] = build;
    }

    /// <summary>Loads a scene at once, as the player does for the first one.</summary>
    public static void LoadScene(string name)
    {
      LoadSceneNow(name);
    }

    /// <summary>Runs one frame: Start of new components, Update, coroutines, invokes, animators, LateUpdate, the end of the frame.</summary>
    public static void RunFrame()
    {
      Time.Advance();
      RunStarts();
      // Update and LateUpdate run the newest behaviour first (Unity promises no order; the game expects this one: a
      // projectile thrown at the hero moves before the hero's own Update strikes it).
      foreach (var mb in Live().AsEnumerable().Reverse()) if (mb.started && mb.isActiveAndEnabled) Messages.Send(mb, "Update", null);
      foreach (var mb in Live())
      {
        foreach (var co in mb.coroutines.ToArray()) if (!co.atEndOfFrame) co.Resume();
        foreach (var inv in mb.invocations.ToArray())
        {
          if (inv.at > Time.time || mb.destroyed) continue;
          mb.invocations.Remove(inv);
          Messages.Send(mb, inv.methodName, null);
        }
      }
      foreach (var go in SceneObjects())
        foreach (var animator in go.GetComponents<Animator>())
          if (animator.isActiveAndEnabled) animator.Evaluate(Time.deltaTime);
      foreach (var mb in Live().AsEnumerable().Reverse()) if (mb.started && mb.isActiveAndEnabled) Messages.Send(mb, "LateUpdate", null);
      foreach (var mb in Live())
        foreach (var co in mb.coroutines.ToArray()) if (co.atEndOfFrame) co.Resume();
      foreach (var d in Destroys.ToArray())
      {
        if (d.at > Time.time) continue;
        Destroys.Remove(d);
        if (d.target) DestroyNow(d.target);
      }
      Input.EndFrame();
      if (pendingLoad != null && pendingLoad.allowSceneActivation) pendingLoad.Activate();
      if (_pendingLevel != null)
      {
        var level = _pendingLevel;
        _pendingLevel = null;
        LoadSceneNow(level);
      }
    }

    /// <summary>Sends a message (OnApplicationQuit, OnApplicationPause, ...) to every live behaviour.</summary>
    public static void Broadcast(string message, object value = null)
    {
      foreach (var mb in Live()) Messages.Send(mb, message, value);
    }

    private static void RunStarts()
    {
      bool any;
      do
      {
        any = false;
        foreach (var mb in Live())
        {
          if (mb.started || !mb.awoken || !mb.isActiveAndEnabled) continue;
          mb.started = true;
          any = true;
          var routine = Messages.Call(mb, "Start", null) as System.Collections.IEnumerator;
          if (routine != null) mb.StartCoroutine(routine);
        }
      } while (any);
    }

    private static MonoBehaviour[] Live()
    {
      Behaviours.RemoveAll(b => b.destroyed);
      return Behaviours.ToArray();
    }

    internal static IEnumerable<GameObject> SceneObjects()
    {
      Objects.RemoveAll(o => o.destroyed);
      return Objects.ToArray();
    }

    internal static void Register(GameObject go)
    {
      Objects.Add(go);
    }

    internal static int SceneIndex(string name)
    {
      return SceneOrder.IndexOf(name);
    }

    internal static void LoadLevelAtEndOfFrame(string name)
    {
      _pendingLevel = name;
    }

    internal static void LoadSceneNow(string name)
    {
      Action build;
      if (!Scenes.TryGetValue(name, out build))
      {
        Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
        return;
      }
      foreach (var go in SceneObjects())
        if (go.transform.parent == null && !go.keptOnLoad && !go.destroyed) DestroyNow(go);
      Application.loadedLevelName = name;
      Application.loadedLevel = SceneIndex(name);
      BeginBatch();
      try
      {
        build();
      }
      finally
      {
        EndBatch();
      }
      Broadcast("OnLevelWasLoaded", Application.loadedLevel);
    }

    /// <summary>While a scene or a clone is built, Awake and OnEnable wait until every object and field is in place.</summary>
    internal static void BeginBatch()
    {
      _batch++;
    }

    internal static void EndBatch()
    {
      if (--_batch > 0) return;
      var batch = Batched.ToArray();
      Batched.Clear();
      foreach (var mb in batch)
        if (!mb.destroyed && mb.go.activeInHierarchy) Wake(mb);
    }

    internal static void Added(Component c)
    {
      var mb = c as MonoBehaviour;
      if (mb == null) return;
      Behaviours.Add(mb);
      if (_batch > 0) Batched.Add(mb);
      else if (mb.go.activeInHierarchy) Wake(mb);
    }

    private static void Wake(MonoBehaviour mb)
    {
      if (!mb.awoken)
      {
        mb.awoken = true;
        Messages.Send(mb, "Awake", null);
      }
      if (mb.enabled && !mb.enabledCalled && !mb.destroyed && mb.go.activeInHierarchy)
      {
        mb.enabledCalled = true;
        Messages.Send(mb, "OnEnable", null);
      }
    }

    private static void Sleep(MonoBehaviour mb)
    {
      mb.StopAllCoroutines();
      if (!mb.enabledCalled) return;
      mb.enabledCalled = false;
      Messages.Send(mb, "OnDisable", null);
    }

    internal static void ActivationChanged(GameObject go, bool active)
    {
      if (_batch > 0) return;
      foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
      {
        if (active) Wake(mb);
        else Sleep(mb);
      }
      foreach (var child in go.transform.children.ToArray())
        if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, active);
    }

    internal static void EnabledChanged(Behaviour b, bool active)
    {
      var mb = b as MonoBehaviour;
      if (mb == null || _batch > 0) return;
      if (active) Wake(mb);
      else if (mb.enabledCalled)
      {
        mb.enabledCalled = false;
        Messages.Send(mb, "OnDisable", null);
      }
    }

    internal static void ScheduleDestroy(Object obj, float t)
    {
      Destroys.Add(new PendingDestroy { target = obj, at = Time.time + t });
    }

    internal static void DestroyNow(Object obj)
    {
      var go = obj as GameObject;
      if (go != null)
      {
        foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
        foreach (var c in go.components.ToArray()) DestroyComponent(c);
        go.destroyed = true;
        var parent = go.transform.parent;
        if (parent != null) parent.children.Remove(go.transform);
        return;
      }
      var comp = obj as Component;
      if (comp is Transform)
      {
        Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
        return;
      }
      if (comp != null)
      {
        DestroyComponent(comp);
        comp.go.components.Remove(comp);
        return;
      }
      obj.destroyed = true;
    }

    private static void DestroyComponent(Component c)
    {
      if (c.destroyed) return;
      var mb = c as MonoBehaviour;
      if (mb != null)
      {
        Sleep(mb);
        mb.invocations.Clear();
        if (mb.awoken) Messages.Send(mb, "OnDestroy", null);
      }
      c.destroyed = true;
    }
  }
}
