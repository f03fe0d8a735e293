/*
 * Checks that achievements are unlocked through play, kept in the encrypted achievement save, and
 * reported to the social service or the game server. Each test first writes a save with chosen
 * levels already won, then drives one or more starts of the game with StartRunner command scripts.
 * Each Run is a separate start over the same save folder, so later runs see what earlier ones
 * saved. Assertions search either a run's text output or the decrypted achievement file read by
 * Achievements.
 */
using System.IO;
using System.Linq;
using Xunit;

public class AchievementTests
{
  /// <summary>
  /// The same level-3 script that ModeTests plays, turned into runner commands by
  /// StartRunner.Script and shared as internal so other tests can reuse it.
  /// </summary>
  internal static readonly string[] LevelThree = StartRunner.Script(ModeTests.LevelThree);

  // Level 3 on the maps that four and five levels won open (the map draws from Random per level).
  private static readonly string[] LevelThreeAfterFour = StartRunner.Script("146 R 2 R 73 L 56 R 2 R 2 R 77 L 56 R 57 L 2 L 2 L 2 L 60");
  private static readonly string[] LevelThreeAfterFive = StartRunner.Script("146 R 2 R 73 L 2 L 73 R 2 R 2 R 2 R 96 L 56 R 2 R 74 L 2 L 2 L 2 L 60");
  // Level 5 with six misses (taps on a side where nothing stands), as ThunderstormWithMisses asks (its MissCount is 5).
  private static readonly string[] LevelFiveWithMisses = StartRunner.Script("117 L 8 L 8 L 8 L 46 R 8 R 37 L 8 L 52 R 4 R 4 R 82 L 63 R 58 L 4 L 4 L 4 L 4 L 60");

  [Fact]
  public void WeaponKillsInLevelThreeUnlockAnAchievementThatIsSavedAndANewStartReportsAtLogIn()
  {
    using (var start = new StartRunner())
    {
      // null is passed where GateTests passes a player id; levels 1 and 2 are won so that Level3
      // is open on the map.
      start.SaveAfterTutorial(null, "ep1_level_1", "ep1_level_2");
      var played = start.Run(new[] { "frames 12", "click Level3", "click Play", "wait 3", "tap left" }.Concat(LevelThree).ToArray());
      var saved = Achievements(start);
      // A second start: the achievement is unlocked and saved before the Google login, so the
      // report appears only here, and the sync flag turns from False to True.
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
      // Logging in with Google first, in the same start, lets the combo achievement be reported
      // while the level ends instead of at a later login.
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
    // One server is shared by both devices through their GAME_SERVER_URL entries, so whatever the
    // first device uploads is what the second downloads.
    var server = GameServer.Start();
    using (var device = new StartRunner())
    using (var newDevice = new StartRunner())
    {
      device.Environment["GAME_SERVER_URL"] = newDevice.Environment["GAME_SERVER_URL"] = server.Url;
      device.SaveAfterTutorial(null, "ep1_level_1", "ep1_level_2", "ep1_level_3", "ep1_level_4");
      device.Run(new[] { "frames 12", "wait 1", "click Facebook", "wait 1", "click Level3", "click Play", "wait 3", "tap left" }
        .Concat(LevelThreeAfterFour).Concat(new[] { "wait 6" }).ToArray());
      // Level 5 opens a skill and is won with misses: OpenSkill and ThunderstormWithMisses are reached where the server holds
      // them not reached.
      device.Run(new[] { "frames 12", "wait 1", "click Level5", "click Play", "wait 3", "tap left" }.Concat(LevelFiveWithMisses).Concat(new[] { "wait 6" }).ToArray());
      // A second win of level 3 adds five critical deaths to the two that the server already holds.
      device.Run(new[] { "frames 12", "wait 1", "click Level3", "click Play", "wait 3", "tap left" }.Concat(LevelThreeAfterFive).Concat(new[] { "wait 6" }).ToArray());
      // The new device has no save written for it; after the Facebook login, its six seconds of
      // waiting are when the achievements arrive from the server.
      newDevice.Run("frames 12", "wait 1", "click Facebook", "wait 6");
      // Stopped before the assertions, which read only the save files of the two runners.
      server.Stop();

      Assert.Contains("Name=\"KilledByWeapon\" IsArrived=\"True\" IsGoogleSynchronized=\"False\" IsServerSynchronized=\"True\"", Achievements(device));
      Assert.Contains("Name=\"OpenSkill\" IsArrived=\"True\" IsGoogleSynchronized=\"False\" IsServerSynchronized=\"True\"", Achievements(device));
      Assert.Contains("Name=\"KilledByWeapon\" IsArrived=\"True\"", Achievements(newDevice));
      Assert.Contains("CriticalDeathsCount=\"7\"", Achievements(newDevice));
      Assert.Contains("Name=\"OpenSkill\" IsArrived=\"True\"", Achievements(newDevice));
      Assert.Contains("Name=\"ThunderstormWithMisses\" IsArrived=\"True\"", Achievements(newDevice));
    }
  }

  /// <summary>
  /// Reads the current ADF.dat on each call and decrypts it, so a call made after a Run sees what
  /// that run saved.
  /// </summary>
  private static string Achievements(StartRunner start)
  {
    return AESEncryptor.Decrypt(File.ReadAllText(Path.Combine(start.SaveFolder, "ADF.dat")), "AchievementData");
  }
}
