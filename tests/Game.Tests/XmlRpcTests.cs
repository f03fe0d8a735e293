using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using Xunit;

public class XmlRpcTests : IDisposable
{
  private readonly GameServer _server = GameServer.Start();

  public XmlRpcTests()
  {
    Environment.SetEnvironmentVariable("GAME_SERVER_URL", _server.Url);
  }

  public void Dispose()
  {
    _server.Stop();
  }

  [Fact]
  public void TheServerSelfCheckRunsWithoutAnException()
  {
    var log = new List<string>();
    Engine.Output = log.Add;
    new GameObject("SelfCheck").AddComponent<XmlRpcUnitTests>();
    for (var i = 0; i < 10; i++) Engine.RunFrame();
    Engine.Output = Console.WriteLine;

    Assert.Contains("Unit tests complete!", log);
    Assert.DoesNotContain(log, line => line.Contains("Exception"));
  }

  [Fact]
  public void SendGiftsReachesTheUsersTheServerKnows()
  {
    var sender = Send<GetUserIdIGResponse>(new GetUserIdIGRequest { InternalUserId = "sender" }).UserId;
    var receiver = Send<GetUserIdIGResponse>(new GetUserIdIGRequest { InternalUserId = "receiver" }).UserId;

    var sent = Send<SendGiftsResponse>(new SendGiftsRequest
    {
      SenderId = sender, GiftType = Gift.GiftType.Key, ReceiverIds = new object[] { receiver, receiver + 1 }
    });

    Assert.True(sent.SendResults[receiver]);
    Assert.False(sent.SendResults[receiver + 1]);
  }

  /// <summary>Sends through the game's XmlRpcHandler and runs frames until its callback comes.</summary>
  internal static T Send<T>(IXmlRpcRequest request)
  {
    RequestResponseInfo info = null;
    XmlRpcHandler.SendRequest(request, i => info = i);
    for (var clock = Stopwatch.StartNew(); info == null && clock.Elapsed.TotalSeconds < 10; Thread.Sleep(1)) Engine.RunFrame();
    Assert.True(info.NoErrors);
    return (T)info.Response;
  }
}
