using System.IO;
using System.Linq;
using Xunit;

public class AchievementTests
{
  // Level 3's five enemies killed with the katana that the first one drops.
  internal static readonly string[] LevelThree = "146 R 56 L 56 R 2 R 2 R 2 R 94 L 56 R 57 L 2 L 2 L 60".Split(' ')
    .Select(c => c == "L" ? "tap left" : c == "R" ? "tap right" : "frames " + c).ToArray();

  [Fact]
  public void WeaponKillsInLevelThreeUnlockAnAchievementThatIsSavedAndANewStartReportsAtLogIn()
  {
    using (var start = new StartRunner())
    {
      start.SaveAfterTutorial(null, "ep1_level_1", "ep1_level_2");
      var played = start.Run(new[] { "frames 12", "click Level3", "click Play", "wait 3", "tap left" }.Concat(LevelThree).ToArray());
      var saved = Achievements(start);
      var loggedIn = start.Run("frames 12", "wait 1", "click Google", "wait 1");

      Assert.Contains("Name=\"KilledByWeapon\" IsArrived=\"True\" IsGoogleSynchronized=\"False\"", saved);
      Assert.Contains("[Social] report progress 100 of achievement_killed_by_weapon", loggedIn);
      Assert.Contains("Name=\"KilledByWeapon\" IsArrived=\"True\" IsGoogleSynchronized=\"True\"", Achievements(start));
      Assert.DoesNotContain("Exception", played + loggedIn);
    }
  }

  [Fact]
  public void AComboWhoseLethalBlowKillsTheLevelsLastTwoEnemiesUnlocksAnAchievementReportedAsTheLevelEnds()
  {
    using (var start = new StartRunner())
    {
      start.SaveAfterTutorial();
      var output = start.Run("frames 12", "wait 1", "click Google", "wait 1", "click Level1", "click Play", "wait 3", "tap left",
        "wait 5.33", "tap right", "wait 2.6", "tap left", "wait 0.3", "tap right", "wait 3", "tap right", "wait 0.6",
        // Right, left, right within a second.
        "tap right", "wait 0.7", "tap left", "wait 0.1", "tap right", "wait 2", "tap right", "wait 3", "tap left", "wait 1");

      Assert.Contains("[Social] report progress 100 of achievement_killed_by_combo", output);
    }
  }

  [Fact]
  public void AnAchievementReachedOnOneDeviceIsOnTheServerAndReachesANewDeviceOfTheSamePlayer()
  {
    var server = GameServer.Start();
    using (var device = new StartRunner())
    using (var newDevice = new StartRunner())
    {
      device.Environment["GAME_SERVER_URL"] = newDevice.Environment["GAME_SERVER_URL"] = server.Url;
      device.SaveAfterTutorial(null, "ep1_level_1", "ep1_level_2");
      device.Run(new[] { "frames 12", "wait 1", "click Facebook", "wait 1", "click Level3", "click Play", "wait 3", "tap left" }
        .Concat(LevelThree).Concat(new[] { "wait 6" }).ToArray());
      // A second win adds a second critical death to the counter that the server already holds.
      device.Run(new[] { "frames 12", "wait 1", "click Level3", "click Play", "wait 3", "tap left" }.Concat(LevelThree).Concat(new[] { "wait 6" }).ToArray());
      newDevice.Run("frames 12", "wait 1", "click Facebook", "wait 6");
      server.Stop();

      Assert.Contains("Name=\"KilledByWeapon\" IsArrived=\"True\" IsGoogleSynchronized=\"False\" IsServerSynchronized=\"True\"", Achievements(device));
      Assert.Contains("Name=\"KilledByWeapon\" IsArrived=\"True\"", Achievements(newDevice));
      Assert.Contains("CriticalDeathsCount=\"2\"", Achievements(newDevice));
    }
  }

  private static string Achievements(StartRunner start)
  {
    return AESEncryptor.Decrypt(File.ReadAllText(Path.Combine(start.SaveFolder, "ADF.dat")), "AchievementData");
  }
}
