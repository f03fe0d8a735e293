/*
 * Plays level 1 from the map with timed taps and checks that all enemies die and the final score,
 * read from the HUD on the last screen dump.
 */
using Xunit;

public class CombatTests
{
  [Fact]
  public void LevelOnePlayedFromTheMapKillsEveryEnemyAndScores()
  {
    using (var start = new StartRunner())
    {
      start.SaveAfterTutorial();
      var output = start.Run("frames 12", "click Level1", "click Play", "wait 3", "tap left",
        "wait 5.33", "tap right", "wait 2.6", "tap left", "wait 0.3", "tap right", "wait 3",
        "tap right", "wait 0.6", "tap right", "wait 0.6", "tap right", "wait 0.1", "tap left",
        "wait 2.5", "tap right", "wait 2.2", "tap left", "wait 0.6", "tap left", "wait 0.6", "tap left", "screen");

      // An enemy counter of 0 on the HUD means every enemy of the level was killed.
      Assert.Contains("HUD/NearRoot/EnemyCounter/Label: 0", output);
      Assert.Contains("HUD/NearRoot/PlayerStatsContainer/Score/Label: 570", output);
      Assert.DoesNotContain("Exception", output);
    }
  }
}
