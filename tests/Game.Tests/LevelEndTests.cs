/*
 * Wins level 1 with a fixed tap script, checks the end dialog's score, stars and high score, then
 * starts again to see that the stars and the opening of level 2 were saved.
 */
using System.IO;
using Xunit;

public class LevelEndTests
{
  [Fact]
  public void WinningLevelOneShowsTheEndDialogAndKeepsItsStarsAndLevelTwoOpenAfterANewStart()
  {
    using (var start = new StartRunner())
    {
      start.SaveAfterTutorial();
      var won = start.Run("frames 12", "click Level1", "click Play", "wait 3", "tap left",
        "wait 5.33", "tap right", "wait 2.6", "tap left", "wait 0.3", "tap right", "wait 3",
        "tap right", "wait 0.6", "tap right", "wait 0.6", "tap right", "wait 0.1", "tap left",
        "wait 2.5", "tap right", "wait 2.2", "tap left", "wait 0.6", "tap left", "wait 0.6", "tap left",
        "wait 6", "screen", "click Next", "wait 3", "screen");
      // New start: clicking Level3 first must open no dialog, since only level 2 was opened by the
      // win.
      var again = start.Run("frames 12", "click Level3", "click Level2", "screen");
      var save = AESEncryptor.Decrypt(File.ReadAllText(Path.Combine(start.SaveFolder, "SavedGame.dat")), "GameProgress");

      Assert.Contains("LevelComplete(Clone)/Score: 570", won);
      Assert.Contains("LevelComplete(Clone)/Stars/2/Star: ★", won);
      // Two stars at 570 points; the third star's line must not appear.
      Assert.DoesNotContain("LevelComplete(Clone)/Stars/3/Star", won);
      Assert.Contains("LevelComplete(Clone)/HiScores/PlayerInfo(Clone)/Score: 570", won);
      Assert.Contains("LevelComplete(Clone)/Buttons/Next/Label: Next", won);
      Assert.Contains("Level1 stars: 2", won);
      Assert.Contains("LevelName=\"ep1_level_1\" Score=\"570\" Stars=\"2\"", save);
      Assert.Contains("Level1 stars: 2", again);
      Assert.Contains("LevelDialog(Clone)/Name: Level 2", again);
      Assert.DoesNotContain("Level 3", again);
      Assert.DoesNotContain("Exception", won + again);
    }
  }
}
