/*
 * A run on an empty save folder plays the whole tutorial from the start screen's Play to the map,
 * printing the screen at each hint. A second run on the same folder must open the map straight
 * away instead of a combat scene.
 */
using Xunit;

public class TutorialTests
{
  [Fact]
  public void FirstRunPlaysTheTutorialToTheMapAndTheNextStartOpensTheMap()
  {
    using (var start = new StartRunner())
    {
      // No save is written first, so this is a first run. The screen commands are placed where
      // each hint or note is showing.
      var output = start.Run("frames 12", "click Play", "wait 3", "tap left", "wait 2", "screen", "wait 5", "screen",
        "wait 2", "screen", "tap right", "wait 2", "screen", "wait 10", "screen", "tap left", "wait 2", "screen",
        "tap right", "wait 4", "screen", "tap right", "wait 1", "tap right", "wait 1", "tap right", "wait 4", "screen",
        "tap left", "wait 2", "screen", "tap left", "wait 4", "tap left", "wait 1", "screen", "wait 5", "screen", "wait 2",
        "tap left", "wait 0.6", "tap left", "wait 0.6", "tap left", "wait 2", "screen", "wait 4", "screen",
        "click Ok", "frames 12", "screen", "wait 2", "screen");
      // This reuses the save folder the tutorial run finished with.
      var second = start.Run("frames 12", "click Play", "frames 12", "screen");

      foreach (var text in new[] { "Message: This is you.", "Message: This is an enemy.", "Message: Tap this side to hit it.",
        "Note(Clone)/Text: You hit only enemies inside your hit range.", "Message: This enemy jumps over you. Hit it!",
        "Message: Now it is on the other side. Hit it again!", "Message: This one blocks. Hit it until it falls!",
        "Note(Clone)/Text: Hit the shuriken back!", "Message: Pick up the weapon!",
        "Note(Clone)/Text: A sub-boss! Hit it on the side the hints show.", "Health/BubbleTop(Clone)/Message: This is your health.",
        "Notification(Clone)/Label: Well done!", "Popup(Clone)/Text: Tutorial complete!",
        "TutorialNote(Clone)/Text: This is the map of levels.", "TutorialNote(Clone)/Text: Tap a level, then Play." })
        Assert.Contains(text, output);
      Assert.Contains("Finger(Clone)/Finger", output);
      Assert.Contains("WeaponCharges(Clone)/TextBackground/Label", output);
      // Contains has already proved "A sub-boss!" is present, so its index is at least 0. A
      // missing heart gives IndexOf -1 and fails this check.
      Assert.True(output.IndexOf("Grid/0/Heart") > output.IndexOf("A sub-boss!"));
      Assert.DoesNotContain("Exception", output);
      Assert.Contains("[screen] dialogs: MapGui(Clone)", second);
      Assert.DoesNotContain("CombatScene", second);
    }
  }
}
