using Xunit;

/// <summary>The map HUD is reached on a first run through the start screen's Play, which leaves it under the preloader.</summary>
public class SettingsTests
{
  [Fact]
  public void MusicTurnedOffInTheSettingsDialogStaysOffAfterANewStart()
  {
    using (var start = new StartRunner())
    {
      start.Run("frames 12", "click Play", "frames 2", "click Settings", "click Music");
      var output = start.Run("frames 12", "click Play", "frames 2", "click Settings", "screen");

      Assert.Contains("Settings(Clone)/Music/Label: Music off", output);
      Assert.Contains("Settings(Clone)/Sound/Label: Sound on", output);
    }
  }

  [Fact]
  public void TheDebugPanelsLanguageButtonSwitchesTheLabelsToRussianAndBack()
  {
    using (var start = new StartRunner())
    {
      var output = start.Run("frames 12", "click Play", "frames 2", "key Asterisk", "click SwitchLanguage", "screen",
        "click SwitchLanguage", "screen").Split("> click SwitchLanguage");

      Assert.Contains("MapGui(Clone)/Settings/Label: Настройки", output[1]);
      Assert.Contains("MapGui(Clone)/Settings/Label: Settings", output[2]);
    }
  }
}
