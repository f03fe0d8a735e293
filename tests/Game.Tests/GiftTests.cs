using System;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Two players on one game server: player 0 sends gifts from the map's gifts dialog to player 1, its Facebook friend.</summary>
public class GiftTests : IDisposable
{
  private readonly GameServer _server = GameServer.Start();
  private readonly StartRunner _sender = new StartRunner();
  private readonly StartRunner _receiver = new StartRunner();

  public GiftTests()
  {
    _sender.Environment["GAME_SERVER_URL"] = _receiver.Environment["GAME_SERVER_URL"] = _server.Url;
    _sender.Environment["SIGNIN_PLAYER"] = "0";
    _receiver.Environment["SIGNIN_PLAYER"] = "1";
    _sender.SaveAfterTutorial();
    _receiver.SaveAfterTutorial(null, "ep1_level_1", "ep1_level_2", "ep1_level_3", "ep1_level_4", "ep1_level_5", "ep1_level_6");
  }

  public void Dispose()
  {
    _sender.Dispose();
    _receiver.Dispose();
    _server.Stop();
  }

  [Fact]
  public void ALifeAndAKeySentArriveAtTheFriendsNextStartAndTheLifeIsCounted()
  {
    // The friend, at the first gate, is known to the server by its Facebook id and has lost two lives in level 1 (3/5 at its next start).
    _receiver.Run("frames 12", "wait 1", "click Facebook", "wait 1", "click Level1", "click Play", "wait 3", "tap left", "wait 60");
    _sender.Run("frames 12", "wait 1", "click Facebook", "wait 1", "click Play", "frames 2", "click Gifts", "frames 3",
      "click Friend(Clone)", "click Send", "wait 1", "click Keys", "click Send", "wait 1");
    var output = _receiver.Run("frames 12", "wait 1", "click Play", "frames 3", "screen", "click OK", "frames 2", "screen",
      "click Gate1", "frames 2", "screen");

    // One row a gift type from the sender: a life and a key; the key is in the gate shop's count.
    Assert.Equal(2, Regex.Matches(output, "GiftsReceived\\(Clone\\)/Players/Player\\(Clone\\)/Name: Facebook Player One").Count);
    Assert.Equal(2, Regex.Matches(output, "GiftsReceived\\(Clone\\)/Players/Player\\(Clone\\)/Amount: x1").Count);
    Assert.Contains("SendRequest SetWarnedGifts", output);
    Assert.Contains("Medal/Lives: 4/5", output);
    Assert.Contains("GateShop(Clone)/Keys/Count: 1", output);
  }

  [Fact]
  public void ALifeGoesToAFriendOnceADayAcrossStarts()
  {
    _receiver.Run("frames 12", "wait 1", "click Facebook", "wait 1");
    _sender.Run("frames 12", "wait 1", "click Facebook", "wait 1", "click Play", "frames 2", "click Gifts", "frames 3",
      "click Friend(Clone)", "click Send", "wait 1");
    var output = _sender.Run("frames 12", "wait 1", "click Play", "frames 2", "click Gifts", "frames 3",
      "click Friend(Clone)", "click Send", "wait 1", "click Keys", "click Send", "wait 1");

    // The life is refused on the same day; a key, never sent before, still goes.
    var refused = output.IndexOf("click: no active, enabled Send", StringComparison.Ordinal);
    Assert.True(refused >= 0 && output.IndexOf("SendRequest SendGifts", refused, StringComparison.Ordinal) > refused, output);
    Assert.Single(Regex.Matches(output, "SendRequest SendGifts"));
  }
}
