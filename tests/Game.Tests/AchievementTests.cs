using System.IO;
using System.Linq;
using Xunit;

public class AchievementTests
{
  [Fact]
  public void WeaponKillsInLevelThreeUnlockAnAchievementThatIsSavedAndANewStartReportsAtLogIn()
  {
    using (var start = new StartRunner())
    {
      start.SaveAfterTutorial(null, "ep1_level_1", "ep1_level_2");
      var level = "146 R 56 L 56 R 4 R 4 R 73 L 55 R 56 L 4 L 4 L 60".Split(' ').Select(c => c == "L" ? "tap left" : c == "R" ? "tap right" : "frames " + c);
      var played = start.Run(new[] { "frames 12", "click Level3", "click Play", "wait 3", "tap left" }.Concat(level).ToArray());
      var saved = Achievements(start);
      var loggedIn = start.Run("frames 12", "wait 1", "click Google", "wait 1");

      Assert.Contains("Name=\"KilledByWeapon\" IsArrived=\"True\" IsGoogleSynchronized=\"False\" IsServerSynchronized=\"False\" KilledByWeaponCount=\"5\"", saved);
      Assert.Contains("[Social] report progress 100 of achievement_killed_by_weapon", loggedIn);
      Assert.Contains("Name=\"KilledByWeapon\" IsArrived=\"True\" IsGoogleSynchronized=\"True\"", Achievements(start));
      Assert.DoesNotContain("Exception", played + loggedIn);
    }
  }

  private static string Achievements(StartRunner start)
  {
    return AESEncryptor.Decrypt(File.ReadAllText(Path.Combine(start.SaveFolder, "ADF.dat")), "AchievementData");
  }
}
