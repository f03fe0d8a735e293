/*
 * Writes the score to every assigned label and fires the "inc" animator trigger on request.
 */
using UnityEngine;

public class UIScoreController : MonoBehaviour
{
    public UILabel[] ScoreLabels = new UILabel[0];

    /// <summary>
    /// Starting at -1 means an initial assignment of 0 still updates the labels, since the setter
    /// skips unchanged values.
    /// </summary>
    private int _score = -1;

    private Animator _animator;
    private int _scoreIncHash;

    public int Score
    {
        get { return _score; }
        set
        {
            if (_score == value)
                return;
            var strScore = value.ToString();
            foreach (var label in ScoreLabels)
                label.text = strScore;
            _score = value;
        }
    }

    void Awake()
    {
        _animator = GetComponent<Animator>();
        _scoreIncHash = Animator.StringToHash("inc");
    }

    public void PlayIncreaseAnimation()
    {
        _animator.SetTrigger(_scoreIncHash);
    }
}
