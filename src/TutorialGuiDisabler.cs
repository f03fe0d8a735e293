using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks a part of the combat GUI that the tutorial hides when it starts (see
/// GameTuturialController.StartTutorial); a note may show it again.
/// </summary>
public class TutorialGuiDisabler : MonoBehaviour
{
    public enum GuiType
    {
        Health,
        Score,
        Skills,
    }

    private static readonly List<TutorialGuiDisabler> Disablers = new List<TutorialGuiDisabler>();

    public GuiType Type;

    public static IEnumerable<TutorialGuiDisabler> TutorialGuiDisablers
    {
        get { return Disablers; }
    }

    /// <summary>
    /// Registered for the object's whole life, so a hidden part can still be found.
    /// </summary>
    private void Awake()
    {
        Disablers.Add(this);
    }

    private void OnDestroy()
    {
        Disablers.Remove(this);
    }
}
