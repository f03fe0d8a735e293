/*
 * Checks the first screens after the tutorial save: the start screen, the quit popup and level 1's
 * dialog.
 */
using Xunit;

public class MapTests
{
  [Fact]
  public void FirstRunShowsTheStartScreenAndLevelOnesDialog()
  {
    using (var start = new StartRunner())
    {
      start.SaveAfterTutorial();
      // Escape opens the quit popup; No closes it before Level1 is clicked.
      var output = start.Run("frames 12", "key Escape", "screen", "click No", "click Level1", "screen");

      Assert.Contains("StartScreen(Clone)/Play/Label: Play", output);
      Assert.Contains("Popup(Clone)/Text: Quit the game?", output);
      Assert.Contains("LevelDialog(Clone)/Name: Level 1", output);
      Assert.Contains("LevelDialog(Clone)/Mode: Mob", output);
      Assert.Contains("LevelDialog(Clone)/Last/Enemies: 6", output);
      Assert.DoesNotContain("Exception", output);
    }
  }
}
