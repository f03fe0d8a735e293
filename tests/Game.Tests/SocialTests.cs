/*
 * Each test gets its own GameServer, because xUnit builds a new instance of the class per test and
 * Dispose stops that server. Game processes reach the server through GAME_SERVER_URL. Call queries
 * the server directly over XML-RPC to see what the runs stored.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using Xunit;

public class SocialTests : IDisposable
{
  private readonly GameServer _server = GameServer.Start();

  public void Dispose()
  {
    _server.Stop();
  }

  [Fact]
  public void LogInsLinkTheNetworkIdsToThePlayersServerId()
  {
    using (var start = new StartRunner())
    {
      start.Environment["GAME_SERVER_URL"] = _server.Url;
      start.Run("frames 12", "wait 1", "click Facebook", "wait 1", "click Google", "wait 1");

      // User 1 is the one the start's own player got from this fresh server.
      Assert.Contains("<string>fb-2001</string>", Call("FindUserFB", 1));
      Assert.Contains("<string>g-1001</string>", Call("FindUserGP", 1));
    }
  }

  [Fact]
  public void ANewStartWithAnEmptySaveGetsTheProgressBackAtLogIn()
  {
    using (var device = new StartRunner())
    using (var newDevice = new StartRunner())
    {
      // Both runners talk to the same server but keep separate save folders.
      device.Environment["GAME_SERVER_URL"] = newDevice.Environment["GAME_SERVER_URL"] = _server.Url;
      // Only the first device gets a save; the new device's folder holds nothing before its run.
      device.SaveAfterTutorial();
      device.Run("frames 12", "wait 1", "click Facebook", "wait 1", "click Level1", "click Play", "wait 3", "tap left",
        "wait 5.33", "tap right", "wait 2.6", "tap left", "wait 0.3", "tap right", "wait 3",
        "tap right", "wait 0.6", "tap right", "wait 0.6", "tap right", "wait 0.1", "tap left",
        "wait 2.5", "tap right", "wait 2.2", "tap left", "wait 0.6", "tap left", "wait 0.6", "tap left", "wait 6");
      // The new device only logs in with Facebook and waits. Any level result in its save must
      // therefore have come from the server.
      var output = newDevice.Run("frames 12", "wait 1", "click Facebook", "wait 2");
      var save = AESEncryptor.Decrypt(File.ReadAllText(Path.Combine(newDevice.SaveFolder, "SavedGame.dat")), "GameProgress");

      // SaveAfterTutorial writes every level with Score 0 and Stars 0. So 570 and 2 can only come
      // from the first device's won run passing through the server.
      Assert.Contains("LevelName=\"ep1_level_1\" Score=\"570\" Stars=\"2\"", save);
      Assert.DoesNotContain("Exception", output);
    }
  }

  private string Call(string method, int userId)
  {
    // The body is an XML-RPC methodCall with a single i4 parameter, and the method name is
    // prefixed with "server.".
    var body = "<methodCall><methodName>server." + method + "</methodName><params><param><value><i4>" + userId +
      "</i4></value></param></params></methodCall>";
    using (var client = new HttpClient())
      return client.PostAsync(_server.Url, new ByteArrayContent(Encoding.Unicode.GetBytes(body))).Result.Content.ReadAsStringAsync().Result;
  }
}
