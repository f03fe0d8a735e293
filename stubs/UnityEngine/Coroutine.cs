// Stand-in for the Unity engine: coroutines and what they may yield.
using System;
using System.Collections;

namespace UnityEngine
{
  public class YieldInstruction
  {
  }

  public sealed class WaitForSeconds : YieldInstruction
  {
    internal readonly float seconds;

    public WaitForSeconds(float seconds)
    {
      this.seconds = seconds;
    }
  }

  public sealed class WaitForEndOfFrame : YieldInstruction
  {
  }

  public sealed class Coroutine : YieldInstruction
  {
    private readonly MonoBehaviour _owner;
    internal readonly IEnumerator routine;
    internal string methodName;
    private object _waitOn;
    private float _until;
    private int _resumeFrame;
    internal bool atEndOfFrame;
    internal bool done;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine)
    {
      _owner = owner;
      this.routine = routine;
    }

    internal void Stop()
    {
      done = true;
      _owner.coroutines.Remove(this);
    }

    /// <summary>Runs the routine if what it waits for is over.</summary>
    internal void Resume()
    {
      if (done || Time.frameCount < _resumeFrame) return;
      if (_waitOn is WaitForSeconds && Time.time < _until) return;
      if (_waitOn is Coroutine && !((Coroutine)_waitOn).done) return;
      if (_waitOn is WWW && !((WWW)_waitOn).WaitFor(Time.FrameStep)) return;
      if (_waitOn is AsyncOperation && !((AsyncOperation)_waitOn).isDone) return;
      Step();
    }

    internal void Step()
    {
      bool more;
      try
      {
        more = routine.MoveNext();
      }
      catch (Exception e)
      {
        Debug.LogException(e);
        more = false;
      }
      if (!more || done)
      {
        if (!done) Stop();
        return;
      }
      _waitOn = routine.Current;
      atEndOfFrame = _waitOn is WaitForEndOfFrame;
      _resumeFrame = atEndOfFrame ? Time.frameCount : Time.frameCount + 1;
      var wait = _waitOn as WaitForSeconds;
      if (wait != null) _until = Time.time + wait.seconds;
      var nested = _waitOn as IEnumerator;
      if (nested != null) _waitOn = _owner.StartCoroutine(nested);
    }
  }

  public class AsyncOperation : YieldInstruction
  {
    private readonly string _level;
    private bool _allow = true;

    internal AsyncOperation(string level)
    {
      _level = level;
    }

    public bool isDone { get; private set; }

    public float progress
    {
      // Fixed at 0.9 until Activate runs, then 1, where Unity reports the real loading progress,
      // which stops at 0.9 only while activation is held back.
      get { return isDone ? 1f : 0.9f; }
    }

    public bool allowSceneActivation
    {
      get { return _allow; }
      set { _allow = value; }
    }

    internal void Activate()
    {
      Engine.pendingLoad = null;
      Engine.LoadSceneNow(_level);
      isDone = true;
    }
  }
}
