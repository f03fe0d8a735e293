/*
 * Runs the loading screen shown before the main menu. Start resets the progress display and picks
 * a text: tutorial lines for a tutorial level, or else the scenario's preloader text or a random
 * localized help tip. It also turns on one random Content object. Callers set Percent while
 * loading runs and call SetReady when it ends, which plays the tweens and reveals the tap-to-start
 * label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using JetBrains.Annotations;

public class MainMenuPreloaderController : MonoBehaviour
{
    public List<UILabel> Texts = new List<UILabel>();
    public UILabel LoadingLabel;
    public UILabel LoadingPercentLabel;
    public UIProgressBar PorogressBar;
    public UILabel TapToStartLabel;
    public UIWidget LoadingContainer;
    public List<GameObject> Content = new List<GameObject>();
    
    public UIWidget TutorialMessage;
    public List<UILabel> TutorialTexts = new List<UILabel>();
    
    /// <summary>
    /// Takes a fraction from 0 to 1: 0.456 moves the bar to 0.456 and sets the label to "45%",
    /// because the cast drops the decimals.
    /// </summary>
    public float Percent
    {
        set
        {
            // Progress bar
            if (PorogressBar != null)
            {
                PorogressBar.value = value;
            }

            // Percent label
            if (LoadingPercentLabel != null)
            {
                var percent = (int)(value * 100.0f);
                LoadingPercentLabel.text = string.Format("{0}%", percent);
            }
        }
    }

    private void Start()
    {
        // Hide "Tap to start" label
        if (TapToStartLabel != null)
        {
            TapToStartLabel.gameObject.SetActive(false);
        }

        Percent = 0.0f;

		// With no text labels or no content, the screen stays at 0% with the tap label hidden and
		// no text chosen.
		if (Texts.Count == 0 || Content.Count == 0) {
            Debug.LogError("Preloader is broken");
			return;
		}
        
        var isTutorial = false;        
        var mainText = String.Empty;
        // Every localization entry whose key starts with "help_" is a candidate for the random
        // tip.
        var texts = (from kv in Localization.dictionary where kv.Key.StartsWith("help_") select kv).ToList();

        if (InGameData.Instance != null)
        {
            var currentLevel = InGameData.Instance.CurrentLevelName;
            var dataFilePath = string.Format("DesignData/Levels/{0}", currentLevel);
            // The scenario is loaded from Resources by the current level name; its
            // PreloaderTextKey, when set, takes the place of a random tip.
            var scenario = Resources.Load<LevelScenario>(dataFilePath);

            // Main text key
            if (!string.IsNullOrEmpty(scenario.PreloaderTextKey))
            {
                mainText = Localization.Get(scenario.PreloaderTextKey);
            }

            isTutorial = scenario.Tutorial != null;
        }

        // Tutorial levels show the tutorial message instead of tips and content; mainText is still
        // empty here if the scenario has no text key.
        if (isTutorial)
        {
            EnableTutorialMessage(mainText);
            return;
        }

        // Main label
        if (string.IsNullOrEmpty(mainText) && texts.Any())
        {
            var pair = texts[Random.Range(0, texts.Count)];
            mainText = Localization.Get(pair.Key);
            // Literal backslash-n sequences in the localized text become real line breaks.
            mainText = mainText.Replace("\\n", Environment.NewLine);
        }

        foreach (var label in Texts)
        {
            label.text = mainText;
        }

        // Random.Range with ints excludes the upper bound, so exactly one Content object stays
        // active.
        var content = Random.Range(0, Content.Count);
        for (int i = 0; i < Content.Count; i++)
        {
            NGUITools.SetActive(Content[i], i == content);
        }
    }

    /// <summary>
    /// Runs the text through Localization.Get again, then splits it on the literal character
    /// sequences \r\n and \n. Each trimmed, non-empty line goes to the next TutorialTexts label,
    /// stopping at the first null label or when lines or labels run out.
    /// </summary>
    private void EnableTutorialMessage([NotNull]string text)
    {
        if (TutorialMessage == null)
        {
            return;
        }
        
        for (int i = 0; i < Content.Count; i++)
        {
            NGUITools.SetActive(Content[i], false);
        }
        NGUITools.SetActive(TutorialMessage.gameObject, true);
        
        string[] strings;
        var mainText = Localization.Get(text);
        strings = mainText
                .Split(new[] { @"\r\n", @"\n" }, StringSplitOptions.None)
                .Select(x => x.Trim())
                .Where(x => !string.IsNullOrEmpty(x))
                .ToArray();

        for (int i = 0; i < TutorialTexts.Count && i < strings.Count(); i++)
        {
            if (TutorialTexts[i] == null)
            {
                break;
            }

            if (i >= strings.Count())
            {
                break;
            }

            TutorialTexts[i].text = strings[i];
        }
    }

    private void OnEnable()
    {
        InGameData.Analytics.LogScreen("Main menu preloader");
    }

    public void SetReady()
    {
        // Called when loading finishes: it fills the bar to 100% and plays forward every tween on
        // the loading container and the tap label.
        Percent = 1.0f;

        if (LoadingContainer != null)
        {
            var tweens = LoadingContainer.GetComponents<UITweener>();
            foreach (var tween in tweens)
            {
                tween.PlayForward();
            }
        }

        if (TapToStartLabel != null)
        {
            TapToStartLabel.gameObject.SetActive(true);

            var tweens = TapToStartLabel.GetComponents<UITweener>();
            foreach (var tween in tweens)
            {
                tween.PlayForward();
            }
        }
    }
}
