/*
 * Shows the icon of the current level's first completion skill. On OK it calls the optional close
 * callback and then destroys its own object.
 */
using UnityEngine;

public class CongratulationsDialog : MonoBehaviour
{
    public UISprite SkillSprite;

    public System.Action OnClosed;

    private void Start()
    {
        if (SkillSprite == null)
        {
            Debug.LogError("CongratulationsDialog is broken");
            return;
        }

        // Assumes the current level has at least one completion skill.
        SkillProfile skill = Global.Instance.CurrentLevel.CompleteLevelSkills[0];
        SkillSprite.spriteName = skill.IconName;
    }

    public void OkClick()
    {
        if (OnClosed != null)
            OnClosed();

        Destroy(gameObject);
    }
}
