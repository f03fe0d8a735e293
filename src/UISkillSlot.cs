/*
 * Tracks whether a skill slot is open and shows its highlights while an opened skill icon is
 * dragged over it.
 */
using UnityEngine;

public class UISkillSlot : MonoBehaviour
{
    public GameObject SmallHighlight;
    public GameObject BigHighlight;
    public GameObject OpenButton;

    [SerializeField]
    private bool _IsOpened;

    public bool IsOpened
    {
        get { return _IsOpened; }
        set
        {
            _IsOpened = value;

            if (OpenButton != null)
                NGUITools.SetActive(OpenButton, !value);
            // A closed slot disables its collider, so it stops receiving drag events; the open
            // button is shown only while the slot is closed.
            collider.enabled = value;
        }
    }

    public bool IsHighlighted
    {
        // The small highlight appears only on opened slots.
        set { NGUITools.SetActive(SmallHighlight, value && IsOpened); }
    }

    void OnEnable()
    {
        // Re-applies the serialized state so the button and collider match it whenever the object
        // is enabled.
        IsOpened = _IsOpened;
    }

    void OnDragOver()
    {
        if (UIDraggedSkillIcon.DraggedSkillIcon == null || UIDraggedSkillIcon.DraggedSkillIcon.IsOpened == false)
            return;

        NGUITools.SetActive(SmallHighlight, false);
        NGUITools.SetActive(BigHighlight, true);
    }

    private void OnDragOut()
    {
        if (UIDraggedSkillIcon.DraggedSkillIcon == null || UIDraggedSkillIcon.DraggedSkillIcon.IsOpened == false)
            return;

        NGUITools.SetActive(SmallHighlight, true);
        NGUITools.SetActive(BigHighlight, false);
    }
}
