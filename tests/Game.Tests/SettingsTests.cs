/*
 * Each test starts the game as a separate process through StartRunner.Run. All runs of one test
 * share a single SaveFolder, so a later run sees what an earlier one saved. The tests check the
 * lines each run printed and, where needed, the PlayerPrefs.json file it left behind.
 */
using System.IO;
using Xunit;

/// <summary>The map HUD is reached on a first run through the start screen's Play, which leaves it under the preloader.</summary>
public class SettingsTests
{
  [Fact]
  public void MusicTurnedOffInTheSettingsDialogStaysOffAfterANewStart()
  {
    using (var start = new StartRunner())
    {
      // Music is clicked once and Sound is never clicked. The next run only opens the dialog, so
      // its "Music off" label must come from what this run stored.
      start.Run("frames 12", "click Play", "frames 2", "click Settings", "click Music");
      var output = start.Run("frames 12", "click Play", "frames 2", "click Settings", "screen");

      Assert.Contains("Settings(Clone)/Music/Label: Music off", output);
      Assert.Contains("Settings(Clone)/Sound/Label: Sound on", output);
    }
  }

  [Fact]
  public void TheLabelsAndTheFontFollowTheMachinesLanguage()
  {
    using (var start = new StartRunner())
    {
      // Run copies Environment into each process it starts, so changing the entries between runs
      // switches the language for the next start only.
      start.Environment["LANG"] = start.Environment["LC_ALL"] = "ru_RU.UTF-8";
      var russian = start.Run("frames 12", "click Play", "frames 2", "screen");
      start.Environment["LANG"] = start.Environment["LC_ALL"] = "en_US.UTF-8";
      var english = start.Run("frames 12", "click Play", "frames 2", "screen");

      Assert.Contains("MapGui(Clone)/Settings/Label: Настройки", russian);
      Assert.Contains("[screen] font: CyrillicFont", russian);
      Assert.Contains("MapGui(Clone)/Settings/Label: Settings", english);
      Assert.Contains("[screen] font: LatinFont", english);
    }
  }

  [Fact]
  public void NeverInTheRateDialogAfterAWonLevelIsKept()
  {
    using (var start = new StartRunner())
    {
      // A null playerId gets a fresh GUID. Levels 1 to 6 are written as won with score 0, and the
      // prefs mark the tutorial as complete.
      start.SaveAfterTutorial(null, "ep1_level_1", "ep1_level_2", "ep1_level_3", "ep1_level_4", "ep1_level_5", "ep1_level_6");
      // The timed taps win level 1; after Next the rate dialog is printed, then Never is clicked
      // and the screen is printed again.
      var output = start.Run("frames 12", "click Level1", "click Play", "wait 3", "tap left",
        "wait 5.33", "tap right", "wait 2.6", "tap left", "wait 0.3", "tap right", "wait 3",
        "tap right", "wait 0.6", "tap right", "wait 0.6", "tap right", "wait 0.1", "tap left",
        "wait 2.5", "tap right", "wait 2.2", "tap left", "wait 0.6", "tap left", "wait 0.6", "tap left",
        "wait 6", "click Next", "wait 3", "screen", "click Never", "screen");

      Assert.Contains("Rate(Clone)/Text: Enjoying the game? Please rate it!", output);
      Assert.Contains("[screen] dialogs: MapGui(Clone)", output);
      // The prefs file is read after the process has exited, so it holds the value the Never click
      // left there.
      Assert.Contains("\"RateState\": 1", File.ReadAllText(Path.Combine(start.SaveFolder, "PlayerPrefs.json")));
    }
  }
}
