/*
 * Cycles its sprite through Sprites every ChangeInterval seconds. While the game is paused it
 * hides the sprite and freezes the timer.
 */
using UnityEngine;

public class FlawlessIncreaseEffect : MonoBehaviour
{
    public float ChangeInterval = 0.1f;
    public Sprite[] Sprites;
    private int _currentIndex;
    private float _timer;
    private SpriteRenderer _sprite;

    private void Start()
    {
        _sprite = GetComponent<SpriteRenderer>();
    }

    public void Update()
    {
        if (Global.Instance.GamePause)
        {
            _sprite.enabled = false;
            return;
        }

        _sprite.enabled = true;

        _timer -= Time.deltaTime;

        if (_timer <= 0f)
        {
            _currentIndex++;
            if (_currentIndex >= Sprites.Length)
            {
                _currentIndex = 0;
            }

            _sprite.sprite = Sprites[_currentIndex];
            // Adding instead of resetting keeps the overshoot: with 0.1 and a frame ending at
            // -0.03, the next change comes 0.07 s later. Because the timer starts at 0, the first
            // unpaused frame already moves to index 1, or to 0 with a single sprite.
            _timer += ChangeInterval;
        }
    }
}
