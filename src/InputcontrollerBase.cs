/*
 * Base for input sources: Update stamps the time while a warming effect plays and calls the
 * subclass's OnUpdate only while active, meaning no warming is playing and over 0.9 seconds have
 * passed since one last did. The stamp starts at 0, so input stays off until Time.time passes 0.9.
 * OnLeftTouch and OnRightTouch forward taps to every registered listener under the same condition.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class InputcontrollerBase : MonoBehaviour, IInputController
{
	private const float _postWarmingDelay = 0.9f;

	private float _lastWarmingTime;

	public int ListenersCount
	{
		get { return InputListenersList.Count; }
	}

	public IEnumerable<IInputListener> InputListeners
	{
		get { return InputListenersList; }
	}

	public bool IsActive
	{
		get { return (WarmingController.Instance == null || !(WarmingController.Instance.IsWarmingPlaying)) &&
			Time.time - _lastWarmingTime > _postWarmingDelay; }
	}

	protected abstract void OnUpdate();

	protected List<IInputListener> InputListenersList = new List<IInputListener>();

	public void AddInputListener(IInputListener inputListener)
	{
		if (InputListenersList.Contains(inputListener)) return;
		InputListenersList.Add(inputListener);
	}

	public void RemoveInuputListener(IInputListener inputListener)
	{
		if (!InputListenersList.Contains(inputListener)) return;
		InputListenersList.Remove(inputListener);
	}

	protected void OnLeftTouch()
	{
		if (!IsActive)
			return;
		// The list is enumerated directly, so listeners must not add or remove listeners from
		// inside these callbacks.
		foreach (var inputListener in InputListenersList)
			inputListener.OnLeftTouch();
	}

	protected void OnRightTouch()
	{
		if (!IsActive)
			return;
		foreach (var inputListener in InputListenersList)
			inputListener.OnRightTouch();
	}

	protected virtual void Start()
	{

	}

	private void Update()
	{
		// HACK Fixed wrong character position after warming
		if (WarmingController.Instance != null && WarmingController.Instance.IsWarmingPlaying)
			_lastWarmingTime = Time.time;

		if (IsActive)
			OnUpdate();
	}
}
