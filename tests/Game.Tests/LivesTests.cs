using System;
using Xunit;

public class LivesTests
{
  [Fact]
  public void ALostLifeComesBackAfterTenMinutesOfGameTimeAndAFightLeftOpenAtAFullStockCostsOneThatDoesNotComeBackAtOnce()
  {
    using (var start = new StartRunner())
    {
      start.SaveAfterTutorial();
      // The hero dies in level 1 (one life), and the fight left open at the quit costs one more at the next start.
      start.Run("frames 12", "click Level1", "click Play", "wait 3", "tap left", "wait 60");
      // Full again ten minutes later, the stock stays full for more than ten minutes before level 1's fight is left open.
      var output = start.Run("frames 12", "click Play", "frames 2", "screen", "wait 600", "screen",
        "wait 1300", "click Level1", "click Play", "wait 3", "tap left", "wait 3");

      var lost = output.IndexOf("Medal/Lives: 3/5", StringComparison.Ordinal);
      Assert.True(lost >= 0, output);
      Assert.True(output.IndexOf("Medal/Lives: 4/5", lost, StringComparison.Ordinal) > lost, output);
      Assert.Contains("Medal/Lives: 4/5", start.Run("frames 12", "click Play", "frames 2", "screen"));
    }
  }

  [Fact]
  public void TheDayBetweenTwoAsksForALifeGoesOnFromWhereTheLastStartQuit()
  {
    using (var start = new StartRunner())
    {
      start.Run("frames 12", "wait 1", "click Facebook", "wait 1", "click Play", "frames 2", "click Medal", "frames 2", "click AskFriends", "wait 600");
      var output = start.Run("frames 12", "click Play", "frames 2", "click Medal", "frames 2", "screen");

      Assert.Contains("HealthShop(Clone)/AskFriends/Time/Label: 23:49", output);
    }
  }

  [Fact]
  public void APaidPackAddsItsLivesAndTheyAreKept()
  {
    using (var start = new StartRunner())
    {
      GoogleIABManager.PayNextPurchaseForTest();
      var output = start.RunInProcess("frames 12", "click Play", "click Medal", "frames 2", "click Pack2", "frames 2", "screen");
      Assert.Contains("live_pack_2_managed: paid", output);
      Assert.Contains("ItemReceived(Clone)/Count/Label: 6", output);

      Assert.Contains("Medal/Extra/Label: 6", start.Run("frames 12", "click Play", "frames 2", "screen"));
    }
  }
}
