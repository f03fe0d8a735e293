/*
 * Timed-mode HUD widget reached through a static Instance that Awake sets and OnDestroy clears.
 * The static FullTime and TimeLeft setters store their values on the instance and redraw the bar
 * and the whole-second label. Both do nothing when there is no instance. Hurt starts a short color
 * flash that Update plays out.
 */
using System;
using UnityEngine;

public class TimeModeWidget : MonoBehaviour
{
    public UILabel TimeLeftLabel;
    public UISprite TimeBar;

    private int _barStartSize;
    private int _barStartMinSize;
    private float _fullTime;
    private Color _startColor;
    public Color HurtColor = Color.red;
    public float HurtDuration = 0.3f;

    private float _hurtTimer;
    private float _timeLeft;

    private int _labelValue = -1;

    public static TimeModeWidget Instance { get; private set; }

    public static float FullTime
    {
        get
        {
            return Instance == null ? 0 : Instance._fullTime;
        }

        set
        {
            if (Instance == null)
                return;

            Instance._fullTime = value;
            Instance.UpdateBar();
        }
    }

    public static float TimeLeft
    {
        get
        {
            return Instance == null ? 0 : Instance._timeLeft;
        }

        set
        {
            // Negative times are clamped to 0 before they are stored.
            var time = Mathf.Max(0, value);
            if (Instance == null)
                return;

            Instance._timeLeft = time;
            Instance.UpdateBar();
        }
    }

    private void UpdateBar()
    {
        // The label text is rewritten only when the whole-second value changes; _labelValue starts
        // at -1, so the first update always writes it.
        if (TimeLeftLabel != null && _labelValue != (int)_timeLeft)
        {
            _labelValue = (int)_timeLeft;
            TimeLeftLabel.text = _labelValue.ToString();
        }

        if (FullTime <= 0 || TimeBar == null)
        {
            return;
        }

        // Width scales linearly between minWidth and the starting width: with start 200, min 20
        // and 30 of 60 seconds left, k is 0.5 and the width is 90 + 20 = 110.
        var k = TimeLeft / FullTime;
        var s = _barStartSize - _barStartMinSize;
        int w = (int)(s * k) + _barStartMinSize;
        TimeBar.width = w;
    }

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        if (TimeBar != null)
        {
            _barStartSize = TimeBar.width;
            _barStartMinSize = TimeBar.minWidth;
            _startColor = TimeBar.color;
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;        
    }

    void Update()
    {
        UpdateHurtTimer();
    }

    public void Hurt()
    {
        if (HurtDuration <= 0 || TimeBar == null)
        {
            return;
        }

        _hurtTimer = HurtDuration;
    }

    private void UpdateHurtTimer()
    {
        if (_hurtTimer <= 0)
            return;
        _hurtTimer -= Time.deltaTime;

        if (_hurtTimer <= 0)
        {
            TimeBar.color = _startColor;
            _hurtTimer = 0;
            return;
        }

        var halfDuration = HurtDuration / 2;
        // The factor is 1 at both ends of the flash and 0 halfway, so the bar fades from its start
        // color to HurtColor and back. With a 0.3 s duration and 0.1 s left, the factor is
        // 0.05/0.15 ≈ 0.33.
        var colorTimeFactor = Math.Abs(_hurtTimer - halfDuration);
        colorTimeFactor /= halfDuration;

        var a = Mathf.Lerp(HurtColor.a, _startColor.a, colorTimeFactor);
        var r = Mathf.Lerp(HurtColor.r, _startColor.r, colorTimeFactor);
        var g = Mathf.Lerp(HurtColor.g, _startColor.g, colorTimeFactor);
        var b = Mathf.Lerp(HurtColor.b, _startColor.b, colorTimeFactor);
        TimeBar.color = new Color(r, g, b, a);
    }
}
