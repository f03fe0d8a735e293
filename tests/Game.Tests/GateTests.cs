/*
 * Covers the first gate: opening it with keys that friends sent through the game server, and
 * buying it, which is logged in the billing save and stops the ad banners. Both tests first save
 * the six levels before the gate as won.
 */
using System;
using System.IO;
using Xunit;

public class GateTests
{
  private static readonly string[] LevelsBeforeTheGate = { "ep1_level_1", "ep1_level_2", "ep1_level_3", "ep1_level_4", "ep1_level_5", "ep1_level_6" };

  [Fact]
  public void TwoKeysFromFriendsOpenTheGate()
  {
    var server = GameServer.Start();
    try
    {
      // Set for the whole test process and cleared in finally, so that later tests do not inherit
      // this server's address.
      Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
      var playerId = Guid.NewGuid().ToString();
      // The server's user ids for the player and two friends are fetched first; each friend then
      // sends one key, giving the player two.
      var player = XmlRpcTests.Send<GetUserIdIGResponse>(new GetUserIdIGRequest { InternalUserId = playerId }).UserId;
      foreach (var friend in new[] { "friend-1", "friend-2" })
        XmlRpcTests.Send<SendGiftsResponse>(new SendGiftsRequest
        {
          SenderId = XmlRpcTests.Send<GetUserIdIGResponse>(new GetUserIdIGRequest { InternalUserId = friend }).UserId,
          GiftType = Gift.GiftType.Key, ReceiverIds = new object[] { player }
        });

      using (var start = new StartRunner())
      {
        // The game run gets its own copy of the address through the runner's Environment.
        start.Environment["GAME_SERVER_URL"] = server.Url;
        start.SaveAfterTutorial(playerId, LevelsBeforeTheGate);
        var output = start.Run("wait 1", "click Gate1", "frames 2", "screen", "click UseKeys", "wait 1",
          "click ComingSoon", "frames 2", "screen");

        Assert.Contains("GateShop(Clone)/Keys/Count: 2", output);
        Assert.Contains("Donate(Clone)/Title: Coming soon", output);
        // Using the keys empties the player's key count on the server.
        Assert.Equal(0, XmlRpcTests.Send<GetKeysCountResponse>(new GetKeysCountRequest { UserId = player }).KeysCount);
      }
    }
    finally
    {
      Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
      server.Stop();
    }
  }

  [Fact]
  public void APaidGateIsLoggedInBillingDataAndStopsTheBanners()
  {
    using (var start = new StartRunner())
    {
      start.SaveAfterTutorial(null, LevelsBeforeTheGate);
      // Makes the next purchase succeed; the in-process run then buys Gate1, which logs "gate1:
      // paid".
      GoogleIABManager.PayNextPurchaseForTest();
      var output = start.RunInProcess("frames 12", "click Level1", "click Close", "click Gate1", "frames 2",
        "click Purchase", "frames 2");
      Assert.Contains("gate1: paid", output);
      Assert.Matches(@"banner \d+ shown", output);

      // A later start after the purchase: the billing save holds Gate1 and no banner line appears.
      output = start.Run("frames 12", "click Level1", "frames 2", "screen", "click Close", "click ComingSoon", "frames 2", "screen");
      Assert.Contains("ProductType=\"Gate1\"", AESEncryptor.Decrypt(File.ReadAllText(Path.Combine(start.SaveFolder, "BL.dat")), "BillingData"));
      Assert.Contains("LevelDialog(Clone)/Name: Level 1", output);
      Assert.DoesNotMatch(@"banner \d+ shown", output);
      Assert.Contains("Donate(Clone)/Title: Coming soon", output);
    }
  }
}
