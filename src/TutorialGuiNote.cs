using UnityEngine;

/// <summary>
/// Text panel of the tutorial GUI.
/// </summary>
public class TutorialGuiNote : MonoBehaviour
{
    public UILabel Note;

    public void SetTextKey(string key)
    {
        Note.text = Localization.Get(key);
    }
}
