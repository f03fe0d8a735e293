/*
 * Runs the engine inside the test process, pointed at a fresh GameServer: the constructor sets
 * GAME_SERVER_URL to it and Dispose puts the previous value back. Send lets other tests issue a
 * request and pump frames until the reply arrives.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using Xunit;

public class XmlRpcTests : IDisposable
{
  private readonly GameServer _server = GameServer.Start();
  /// <summary>
  /// Field initializers run before the constructor body, so this captures the value from before the
  /// override, which may be null.
  /// </summary>
  private readonly string _url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");

  public XmlRpcTests()
  {
    Environment.SetEnvironmentVariable("GAME_SERVER_URL", _server.Url);
  }

  public void Dispose()
  {
    Environment.SetEnvironmentVariable("GAME_SERVER_URL", _url);
    _server.Stop();
  }

  [Fact]
  public void TheServerSelfCheckRunsWithoutAnException()
  {
    var log = new List<string>();
    // Engine output goes into the list only for these 10 frames, then back to the console.
    Engine.Output = log.Add;
    new GameObject("SelfCheck").AddComponent<XmlRpcUnitTests>();
    for (var i = 0; i < 10; i++) Engine.RunFrame();
    Engine.Output = Console.WriteLine;

    Assert.Contains("Unit tests complete!", log);
    Assert.DoesNotContain(log, line => line.Contains("Exception"));
  }

  /// <summary>Sends through the game's XmlRpcHandler and runs frames until its callback comes.</summary>
  internal static T Send<T>(IXmlRpcRequest request)
  {
    RequestResponseInfo info = null;
    XmlRpcHandler.SendRequest(request, i => info = i);
    // One frame runs per loop, with a 1 ms sleep between frames, until the callback sets info or
    // 10 seconds pass.
    for (var clock = Stopwatch.StartNew(); info == null && clock.Elapsed.TotalSeconds < 10; Thread.Sleep(1)) Engine.RunFrame();
    Assert.True(info.NoErrors);
    return (T)info.Response;
  }
}
