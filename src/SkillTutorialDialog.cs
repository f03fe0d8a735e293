/*
 * Walks the player through three tutorial stages: tap a skill, read its description, then drag it.
 * Each handler checks the current stage and ignores calls that come out of order. It then swaps
 * which stage container is visible and advances the stage.
 */
using System;
using UnityEngine;

public class SkillTutorialDialog : MonoBehaviour
{
    public int DescriptionTweenGroup;
    public float MaxDescriptionReadTime;

    public GameObject TapStageContainer;
    public GameObject ReadStageContainer;
    public GameObject DragStageContainer;

    [NonSerialized]
    public UIDraggedSkillIcon SkillIcon;

    /// <summary>
    /// Starts as SkillTap, the zero value, so the dialog begins at the first stage.
    /// </summary>
    private Stage _stage;

    private enum Stage
    {
        SkillTap = 0,
        DescriptionRead,
        SkillDrag
    }

    private void Start()
    {
        TapStageContainer.SetActive(true);
        ReadStageContainer.SetActive(false);
        DragStageContainer.SetActive(false);
    }

    public void OnFirstSkillTap()
    {
        if (_stage != Stage.SkillTap)
            return;

        TapStageContainer.SetActive(false);
        ReadStageContainer.SetActive(true);

        // Moves on to the drag stage automatically after MaxDescriptionReadTime seconds if no
        // click comes first; the stage check in OnClick makes whichever call comes second do
        // nothing.
        Invoke("OnClick", MaxDescriptionReadTime);
        if (SkillIcon != null)
            SkillIcon.OnPress(true);

        var tweeners = SkillSelectorDialogController.Instance.GetComponentsInChildren<UITweener>();
        foreach (var tweener in tweeners)
        {
            if (tweener.tweenGroup == DescriptionTweenGroup)
                tweener.PlayForward();
        }

        _stage = Stage.DescriptionRead;
    }

    private void OnClick()
    {
        if (_stage != Stage.DescriptionRead)
            return;

        foreach (var tweener in SkillSelectorDialogController.Instance.GetComponentsInChildren<UITweener>())
        {
            if (tweener.tweenGroup == DescriptionTweenGroup)
                tweener.ResetToBeginning();
        }

        ReadStageContainer.SetActive(false);
        DragStageContainer.SetActive(true);
        // Disables this object's collider so it stops receiving clicks once the drag stage begins.
        collider.enabled = false;
        _stage = Stage.SkillDrag;
    }

    public void OnDragSkillTap()
    {
        if (_stage != Stage.SkillDrag)
            return;

        gameObject.SetActive(false);
    }
}
