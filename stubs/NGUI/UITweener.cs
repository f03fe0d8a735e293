// Stand-in for NGUI: UITweener and its tweens, which tween a value over game time and run onFinished at the end.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
  public enum Style { Once, Loop, PingPong }

  public Style style;
  public float delay;
  public float duration = 1f;
  public int tweenGroup;
  public List<EventDelegate> onFinished = new List<EventDelegate>();

  private float _factor;
  private float _direction = 1f;
  private bool _started;
  private float _startTime;

  public void PlayForward()
  {
    Play(true);
  }

  public void PlayReverse()
  {
    Play(false);
  }

  /// <summary>Plays on from where the tween stands, toward `to` (forward) or `from`.</summary>
  public void Play(bool forward)
  {
    _direction = forward ? 1f : -1f;
    if (enabled) return;
    _started = false;
    enabled = true;
  }

  /// <summary>Puts the value back at the start of the current direction; the delay counts again.</summary>
  public void ResetToBeginning()
  {
    _started = false;
    _factor = _direction < 0f ? 1f : 0f;
    OnUpdate(_factor, false);
  }

  /// <summary>Makes the value as it stands now the start of the tween.</summary>
  public virtual void SetStartToCurrentValue()
  {
  }

  protected abstract void OnUpdate(float factor, bool isFinished);

  private void Update()
  {
    if (!_started)
    {
      _started = true;
      _startTime = Time.time + delay;
    }
    if (Time.time < _startTime) return;
    _factor += (duration > 0f ? Time.deltaTime / duration : 1f) * _direction;
    if (style == Style.Loop && (_factor > 1f || _factor < 0f))
      _factor = Mathf.Repeat(_factor, 1f);
    else if (style == Style.PingPong && (_factor > 1f || _factor < 0f))
    {
      _factor = _factor > 1f ? 2f - _factor : -_factor;
      _direction = -_direction;
    }
    else if (style == Style.Once && (_factor >= 1f || _factor <= 0f))
    {
      _factor = Mathf.Clamp01(_factor);
      OnUpdate(_factor, true);
      enabled = false;
      EventDelegate.Execute(onFinished);
      return;
    }
    OnUpdate(_factor, false);
  }
}

public class TweenPosition : UITweener
{
  public Vector3 from;
  public Vector3 to;

  protected override void OnUpdate(float factor, bool isFinished)
  {
    transform.localPosition = from + (to - from) * factor;
  }

  public override void SetStartToCurrentValue()
  {
    from = transform.localPosition;
  }
}

public class TweenScale : UITweener
{
  public Vector3 from = Vector3.one;
  public Vector3 to = Vector3.one;

  protected override void OnUpdate(float factor, bool isFinished)
  {
    transform.localScale = from + (to - from) * factor;
  }

  public override void SetStartToCurrentValue()
  {
    from = transform.localScale;
  }
}

/// <summary>Turns by Euler angles; its current rotation is not read back as a start.</summary>
public class TweenRotation : UITweener
{
  public Vector3 from;
  public Vector3 to;

  protected override void OnUpdate(float factor, bool isFinished)
  {
    transform.localRotation = Quaternion.Euler(from + (to - from) * factor);
  }
}

public class TweenAlpha : UITweener
{
  public float from = 1f;
  public float to = 1f;

  protected override void OnUpdate(float factor, bool isFinished)
  {
    var widget = GetComponent<UIWidget>();
    if (widget != null) widget.alpha = from + (to - from) * factor;
  }

  public override void SetStartToCurrentValue()
  {
    var widget = GetComponent<UIWidget>();
    if (widget != null) from = widget.alpha;
  }
}

public class TweenColor : UITweener
{
  public Color from = Color.white;
  public Color to = Color.white;

  protected override void OnUpdate(float factor, bool isFinished)
  {
    var widget = GetComponent<UIWidget>();
    if (widget != null) widget.color = from + (to - from) * factor;
  }

  public override void SetStartToCurrentValue()
  {
    var widget = GetComponent<UIWidget>();
    if (widget != null) from = widget.color;
  }
}
