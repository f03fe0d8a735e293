/*
 * Shows a flawless-streak multiplier and a progress fill, and drives an Animator by triggers. The
 * Counter setter writes "x" plus the value to every label and removes the increase effect once the
 * value drops below 2. PlayCounterIncreaseAnimation adds a comment label that is destroyed after 5
 * seconds, and spawns the effect only if none exists. Awake caches the Animator and the trigger
 * hashes, so it must run before any Play method.
 */
using UnityEngine;

public class UIFlawlessCounterController : MonoBehaviour
{
	#region Data members
	[SerializeField]
	private UILabel[] _counterLabels = new UILabel[0];

	[SerializeField]
	private UISprite _percentSprite;

	[SerializeField]
	private GameObject _commentContainer;

	[SerializeField]
	private GameObject _commentPrefab;

	[SerializeField]
	private GameObject _increaseEffectPrefab;

	/// <summary>
	/// Starts at 1, so setting 1 returns early and the labels keep their authored text.
	/// </summary>
	private int _counter = 1;
	private int _flawlessPercentIncHash;
	private int _flawlessPointIncHash;
	private int _flawlessDropHash;

	private Animator _animator;

	private GameObject _effectObj;
	#endregion

	#region Properties

	public int Counter
	{
		get {return _counter;}
		set
		{
			if(_counter == value) return;
			// For example, moving from 3 to 1 destroys the effect. Moving from 3 to 2 keeps it.
			if(value < 2 && _effectObj != null)
			{
				Destroy(_effectObj);
				_effectObj = null;
			}
			var countersString = "x" + value;
			foreach(var label in _counterLabels)
			{
				label.text = countersString;
			}
			_counter = value;
		}
	}

	public float Percent
	{
		get {return _percentSprite.fillAmount;}
		set {_percentSprite.fillAmount = value;}
	}

	#endregion


	#region Unity methods

	void Awake()
	{
		_animator = GetComponent<Animator>();
		_flawlessPercentIncHash = Animator.StringToHash("percent_inc");
		_flawlessPointIncHash = Animator.StringToHash("point_inc");
		_flawlessDropHash = Animator.StringToHash("drop");
	}

	#endregion

	#region Public methods

	public void PlayCounterIncreaseAnimation(string messageKey)
	{
		_animator.SetTrigger(_flawlessPointIncHash);

		var commentGo = NGUITools.AddChild(_commentContainer, _commentPrefab);
		// The given string is shown as-is, with no lookup.
		commentGo.GetComponent<UILabel>().text = messageKey;
		Destroy(commentGo, 5);

		if(_effectObj == null)
		{
			_effectObj = NGUITools.AddChild(_commentContainer, _increaseEffectPrefab);
		}
	}

	public void PlayPercentIncreaseAnimation()
	{
		_animator.SetTrigger(_flawlessPercentIncHash);
	}

	public void PlayDropAnimation()
	{
		_animator.SetTrigger(_flawlessDropHash);
	}

	#endregion
}
