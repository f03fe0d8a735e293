/*
 * Lets a skill icon be dragged from a skills table into selection slots, and keeps the chosen
 * icons in the static SelectedSkills list. Start records the icon's home parent and takes the
 * home's parent as the table. On each enable, OnEnableCo sends the icon home after one frame. If
 * the player's saved selection names the skill, it then moves the icon into the first empty active
 * slot. OnDragStart lifts and tints the sprite, marks slots and raises DragStartEvent. DragEnd
 * uses the new parent to send the icon home or push out a rival icon, then updates the list,
 * depth, background icon and highlights.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class UIDraggedSkillIcon : MonoBehaviour
{

	public Color NormalColor = Color.white;
	public Color DraggedColor = Color.white;
	public Color DisabledColor = Color.white;
	public Color SelectedColor = Color.white;
	public float DraggedScale = 1.2f;
	public static List<UIDraggedSkillIcon> SelectedSkills = new List<UIDraggedSkillIcon>();
	[System.NonSerialized]
	public Transform SkillsTableTransform;
	public UI2DSprite SkillSprite;
	
	public UISprite HighlightSprite;
	public Material GrayscaleMaterial;
	public Material NormalSpriteMaterial;
	public UISprite LockSprite;
	[System.NonSerialized]
	public UIDraggedSkillIcon BackgroundSkillIcon;
	
	public event Action DragStartEvent;
	public UITweener[] Tweeners;
	[HideInInspector]
	public SkillProfile Skill;
	
	bool _isOpened = true;
	public bool IsOpened
	{
		get {return _isOpened;}
		set
		{
			_isOpened = value;
			_dragDropItem.enabled = value;
			// Nested choice: a locked icon gets DisabledColor, an opened draggable icon gets
			// NormalColor, and an opened icon that can't be dragged gets SelectedColor.
			SkillSprite.color = value ? IsDragDropEnabled ? NormalColor : SelectedColor : DisabledColor;
			SkillSprite.material = value ? NormalSpriteMaterial : GrayscaleMaterial;
			NGUITools.SetActive(LockSprite.gameObject, !value);
		}
	}

	[SerializeField]
	bool _isDragDropEnabled = false;
	public bool IsDragDropEnabled
	{
		get
		{
			return _isDragDropEnabled;
		}
		set
		{
			// The field and the UIDragDropItem component are set together, so dragging is possible
			// only while this flag is true.
			_dragDropItem.enabled = _isDragDropEnabled = value;
			SkillSprite.color = IsOpened? IsDragDropEnabled ? NormalColor : SelectedColor : DisabledColor;
		}
	}

	public bool IsVisible
	{
		set
		{
			NGUITools.SetActive(SkillSprite.gameObject, value);
			collider.enabled = value;
		}
	}

	/// <summary>
	/// Whatever the value, the setter turns off the highlight of the icon tracked in _selectedSkill
	/// and makes this icon the tracked one; the value only decides this icon's own highlight.
	/// </summary>
	bool IsHighlighted
	{
		set
		{
			if(_selectedSkill != null) _selectedSkill.HighlightSprite.enabled = false;
			_selectedSkill = this;
			HighlightSprite.enabled = value;
		}
	}

	Transform _startParent;
	UIDragDropItem _dragDropItem;
	int _startDepth;
	/// <summary>
	/// Shared by all instances: the last icon whose highlight was set.
	/// </summary>
	static UIDraggedSkillIcon _selectedSkill;
	
	public static UIDraggedSkillIcon DraggedSkillIcon;
	
	void Awake ()
	{
		_dragDropItem = GetComponent<UIDragDropItem>();
	}

	void Start ()
	{
		_startParent = transform.parent;
		SkillsTableTransform = transform.parent.parent;

		// Baseline depth: a drag raises it by 3 and DragEnd sets it 3 below. For example, 10
		// becomes 13 while dragging and 7 after the drop.
		_startDepth = SkillSprite.depth;

		// Passes the serialized value through the setter so the component state and the color
		// match it from the start.
		IsDragDropEnabled = _isDragDropEnabled;

		// Switches to the background icon's highlight. Tweeners that point at the old highlight
		// are redirected before it is destroyed, so PlayTween never touches a destroyed object.
		if(BackgroundSkillIcon != null)
		{
			for(int index = 0; index < Tweeners.Length; index++)
					{
						if(Tweeners[index] == HighlightSprite.GetComponent<UITweener>())
						{
							Tweeners[index] = BackgroundSkillIcon.HighlightSprite.GetComponent<UITweener>();
						}
					}
			Destroy(HighlightSprite.gameObject);
			HighlightSprite = BackgroundSkillIcon.HighlightSprite;
		}
	}

	void OnEnable()
	{
		// Each icon clears the shared list here and re-adds itself only after a one-frame wait, so
		// icons enabled in the same frame clear before any of them rebuild it.
		SelectedSkills.Clear();
		StartCoroutine (OnEnableCo());
	}
	
	IEnumerator OnEnableCo()
	{
		yield return null;
		

		if(_startParent != null)
		{
			transform.parent = _startParent;
		}
		SelectedSkills.Remove(this);
		if(IsDragDropEnabled && this.Skill != null)
		{
			string[] selectedSkills = MainMenuController.Instance.InternalPlayer.SelectedSkills;
			// A listed skill goes into the first active slot with no icon child. DragEnd(false)
			// then files it quietly. With no free slot it stays home but is still added to
			// SelectedSkills.
			if(selectedSkills.Contains(Skill.name))
			{
				//find free slot to set
				foreach(var skillSlot in SkillSelectorDialogController.Instance.ActiveSlotList)
				{
					var existingSkill = skillSlot.GetComponentInChildren<UIDraggedSkillIcon> ();
					if(existingSkill == null)
					{
						transform.parent = skillSlot.transform;
						DragEnd(false);
						break;
					}
				}
				if(!SelectedSkills.Contains(this))
				{
					SelectedSkills.Add(this);
				}
			}
		}
	}

	void OnDragStart()
	{
		if(!IsOpened) return;
		SkillSprite.depth = _startDepth + 3;
		if(BackgroundSkillIcon != null)
		{
			BackgroundSkillIcon.IsVisible = true;
		}
		if(IsDragDropEnabled)
		{
			DraggedSkillIcon = this;

			foreach(var slot in SkillSelectorDialogController.Instance.ActiveSlotList)
			{
				slot.IsHighlighted = true;
			}

		    SkillSprite.color = DraggedColor;

		    PlayTween();
		    transform.localScale = Vector3.one * DraggedScale;

			if(DragStartEvent != null)
			{
				DragStartEvent();
			}
		}
	}

	void OnClick()
	{
		PlayTween();
	}

	void OnDragEnd()
	{
		if(!IsOpened) return;
		// Cleared before the drag-enabled check, and only if no other icon has taken the role.
		if(DraggedSkillIcon == this)
		{
			DraggedSkillIcon = null;
		}
		if(IsDragDropEnabled)
		{
			DragEnd(true);
		}
	}

	void DragEnd(bool playTween)
	{
		// Dropped on the table: the icon goes home and leaves the selection. Dropped on a holder
		// that already has an icon: each other icon there is handed to the table and recursively
		// DragEnd'd, which sends it home.
		if(transform.parent == SkillsTableTransform)
		{
			transform.parent = _startParent;

			SelectedSkills.Remove(this);

		}
		else if(transform.parent != null && transform.parent.GetComponentsInChildren<UIDraggedSkillIcon>().Length > 1)
		{
			//return skill from selected slot
			var skillIcons = transform.parent.GetComponentsInChildren<UIDraggedSkillIcon>();
			foreach(var icon in skillIcons)
			{
				if(this == icon) continue;
				icon.transform.parent = SkillsTableTransform;
				icon.DragEnd(playTween);
			}
		}
		// Any parent other than home counts as selected; the Contains check blocks duplicates.
		if(transform.parent != _startParent && !SelectedSkills.Contains(this))
		{
			SelectedSkills.Add(this);
		}

		transform.localPosition = Vector3.zero;
		SkillSprite.depth = _startDepth - 3;

		if(BackgroundSkillIcon != null)
		{
			// The background icon shows only while this icon is away from home, for example
			// sitting in a slot.
			BackgroundSkillIcon.IsVisible = transform.parent != _startParent;
		}

		foreach(var slot in SkillSelectorDialogController.Instance.ActiveSlotList)
		{
			slot.IsHighlighted = false;
		}

		if(IsDragDropEnabled)
		{
			SkillSprite.color = NormalColor;

		    if(playTween)
		    {
		        PlayTween();
		    }
			
			// Setting false still makes this icon the tracked one through the setter.
			IsHighlighted = false;
		    transform.localScale = Vector3.one;
		}
	}
	
	public void OnPress( bool pressed )
	{
		if (pressed)
		{
			IsHighlighted = true;
		}
		
		// Runs on both press and release: the description updates and child particle objects are
		// deactivated both times.
		SkillSelectorDialogController.Instance.SetDescription(this.Skill);
		
		ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
		foreach(var particle in particles)
		{
			particle.gameObject.SetActive(false);
		}
	}

	void PlayTween()
	{
	    foreach (var tween in Tweeners)
	    {
			// Each tween restarts from its start, so repeated clicks replay it in full.
			tween.ResetToBeginning();
			tween.Play(true);
	    }
	}
}
