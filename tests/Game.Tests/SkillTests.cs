/*
 * Tests give StartRunner a list of OpenedSkills, which SaveAfterTutorial writes into the save.
 * They then drive the level dialog's skill selector and levels through scripted runs. A skill
 * chosen in one run is checked in the next run's screen and in PlayerPrefs.json, since both runs
 * share one save folder. Runs are split at each "> screen" so each printed screen can be checked
 * on its own.
 */
using System.IO;
using System.Linq;
using Xunit;

public class SkillTests
{
  // The level dialog's skill selector: the first skill, Internal Reserves, is dragged into the first slot.
  private static readonly string[] ChooseTheSkill =
  {
    "frames 12", "click Level1", "click SkillsButton", "frames 2", "drag SkillIcon(Clone)#1 Slot1", "click Close"
  };

  [Fact]
  public void TheSelectorsChoiceIsSavedAndShownAgainAfterANewStartAndNeitherTheUnboughtSlotItsOpenButtonNorCloseTakesOne()
  {
    // Two skills are opened so that a third icon exists to be dragged onto places that must not
    // take it.
    using (var start = new StartRunner { OpenedSkills = new[] { "internal_reserves", "ki_strikes" } })
    {
      start.SaveAfterTutorial();
      // Take(5) leaves out the final "click Close", so after Slot1 is filled, icon #3 is dragged
      // onto Slot4, Open4 and Close before the dialog is closed. The prefs must then hold only
      // Skill0.
      start.Run(ChooseTheSkill.Take(5).Concat(new[] { "drag SkillIcon(Clone)#3 Slot4", "drag SkillIcon(Clone)#3 Open4", "drag SkillIcon(Clone)#3 Close", "click Close" }).ToArray());
      // A fresh process reopens the selector and clicks the icon left in Slot1. This shows the
      // description of the saved choice.
      var output = start.Run("frames 12", "click Level1", "click SkillsButton", "frames 2", "click Slot1/SkillIcon(Clone)", "screen");

      var prefs = File.ReadAllText(Path.Combine(start.SaveFolder, "PlayerPrefs.json"));
      Assert.Contains("\"Skill0\": \"internal_reserves\"", prefs);
      Assert.DoesNotContain("ki_strikes", prefs);
      Assert.Contains("SkillSelector(Clone)/Description/Name: Internal Reserves", output);
      Assert.DoesNotContain("Exception", output);
    }
  }

  [Fact]
  public void AChosenSkillChargesWithKillsFiresItsBuffAndChargesAgainWhenItEnds()
  {
    using (var start = new StartRunner { OpenedSkills = new[] { "internal_reserves" } })
    {
      start.SaveAfterTutorial();
      var output = start.Run(ChooseTheSkill.Concat(new[]
      {
        "click Play", "wait 3", "tap left", "wait 5.33", "tap right", "screen", "wait 2.6", "tap left", "screen", "wait 0.3",
        "tap right", "wait 3", "tap right", "wait 0.6", "tap right", "wait 0.6", "tap right", "wait 0.3", "screen", "wait 2.1", "screen"
      }).ToArray());

      // Splitting on "> screen" leaves index 0 as the text before the first screen command, so
      // screens[n] holds the output after the n-th one.
      var screens = output.Split("> screen");
      // The charge rises by a third between the first two screens. At the third screen the buff is
      // active and announced. 2.1 seconds later the buff is gone and the charge is back at 0.00.
      Assert.Contains("Skills/_internal_reserves_container/Image: filled 0.33", screens[1]);
      Assert.Contains("Skills/_internal_reserves_container/Image: filled 0.67", screens[2]);
      Assert.Contains("buffs: InternalReservesBuff", screens[3]);
      Assert.Contains("Notifications/Notification(Clone)/Label: Internal Reserves", screens[3]);
      Assert.DoesNotContain("buffs:", screens[4]);
      Assert.Contains("Skills/_internal_reserves_container/Image: filled 0.00", screens[4]);
      Assert.DoesNotContain("Exception", output);
    }
  }

  [Fact]
  public void TheKatanasFinishingBlowOnTheLevelsLastEnemyIsACriticalDeath()
  {
    using (var start = new StartRunner())
    {
      // Winning levels 1 and 2 makes level 3 the next one open.
      start.SaveAfterTutorial(null, "ep1_level_1", "ep1_level_2");
      // Level 3 to its last blow, then a third of a second.
      var level = AchievementTests.LevelThree.Take(AchievementTests.LevelThree.Length - 1);
      // Only one screen is printed, so the buff is searched for in the whole output.
      var output = start.Run(new[] { "frames 12", "click Level3", "click Play", "wait 3", "tap left" }.Concat(level).Concat(new[] { "frames 10", "screen" }).ToArray());

      Assert.Contains("buffs: CriticalDeathBuff", output);
    }
  }

  [Fact]
  public void ThreeQuickStrikesToTheLeftAreAComboThatRestoresAHeart()
  {
    using (var start = new StartRunner())
    {
      start.SaveAfterTutorial();
      // This runs the level-1 opening, then prints a screen, then gives three left taps 0.4 and
      // 0.4 seconds apart, then prints another screen.
      var output = start.Run("frames 12", "click Level1", "click Play", "wait 3", "tap left", "wait 5.33", "tap right",
        "wait 2.6", "tap left", "wait 0.3", "tap right", "wait 3", "tap right", "wait 0.6", "tap right", "wait 0.6",
        "tap right", "wait 0.1", "tap left", "wait 2.5", "tap right", "wait 2.2", "tap left", "screen", "wait 0.4",
        "tap left", "wait 0.4", "tap left", "wait 0.2", "screen").Split("> screen");

      // Heart slot 4 is empty before the three strikes and filled after them, alongside the buff.
      Assert.DoesNotContain("Health/Grid/4/Heart", output[1]);
      Assert.Contains("buffs: InternalReservesBuff", output[2]);
      Assert.Contains("Health/Grid/4/Heart", output[2]);
      Assert.DoesNotContain("Exception", output[2]);
    }
  }
}
