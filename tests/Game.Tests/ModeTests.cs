using System.IO;
using System.Linq;
using Xunit;

public class ModeTests
{
  // Level 3's five enemies killed with the katana that the first one drops; level 5 won.
  internal const string LevelThree = "146 R 56 L 56 R 2 R 2 R 2 R 94 L 56 R 57 L 2 L 2 L 60";
  private const string LevelFive = "157 R 83 L 69 R 4 R 4 R 69 L 74 R 65 L 4 L 4 L 4 L 4 L 60";

  [Fact]
  public void TimedLevelIsLostWhenTheClockRunsOut()
  {
    var output = Play("Level2", "2 screen 450 screen 300");

    Assert.Contains("WarmingGUI(Clone)/ModeName: Against the clock", output);
    Assert.Contains("TimeModeWidget/TimeLeft: 0", output);
    Assert.Contains("Lost level / ep1_level_2", output);
    Assert.Contains("Fail(Clone)/Title: You were defeated", output);
  }

  [Theory]
  [InlineData("Level3", LevelThree, "Won level / ep1_level_3", "Score/Label: 2400")]
  // Never hurt in level 4: its flawless bonus, 300, is in the saved score.
  [InlineData("Level4", "150 R 58 L 58 R 56 L 59 R 56 L 200", "Won level / ep1_level_4", "LevelName=\"ep1_level_4\" Score=\"770\"")]
  [InlineData("Level5", LevelFive, "Won level / ep1_level_5", "EnemyCounter/Label: 0")]
  [InlineData("Level6", "227 R 4 R 4 R 44 R 4 R 4 R 44 R 4 R 4 R 60", "Won level / ep1_level_6", "Score/Label: 1500")]
  public void WeaponDefenderThunderstormAndBossLevelsAreWonAtTheirEnd(string level, string script, string won, string shown)
  {
    var output = Play(level, script);

    Assert.Contains(won, output);
    Assert.Contains(shown, output);
  }

  /// <summary>Starts the level from the map, then runs the script: L and R are taps, a number is that many frames;
  /// the saved progress follows the output.</summary>
  private static string Play(string level, string script)
  {
    using (var start = new StartRunner())
    {
      start.SaveAfterTutorial(null, Enumerable.Range(1, level[5] - '1').Select(i => "ep1_level_" + i).ToArray());
      var commands = StartRunner.Script(script);
      var output = start.Run(new[] { "frames 12", "click " + level, "click Play", "wait 3", "tap left" }.Concat(commands).Concat(new[] { "screen" }).ToArray());
      Assert.DoesNotContain("Exception", output);
      return output + AESEncryptor.Decrypt(File.ReadAllText(Path.Combine(start.SaveFolder, "SavedGame.dat")), "GameProgress");
    }
  }
}
