// Stand-in for the game's XML-RPC server: answers each "server." call on 127.0.0.1 from what earlier calls stored in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

public class GameServer
{
  /// <summary>Gift.GiftType.Key in the game: each key gift received is one key.</summary>
  private const int KeyGift = 2;

  private class User
  {
    /// <summary>By network: IG (the game's own id), FB, GP, GC.</summary>
    public readonly Dictionary<string, string> NetworkIds = new Dictionary<string, string>();
    public int LastLevelId, Keys;
    public readonly Dictionary<int, int> Levels = new Dictionary<int, int>();
    public readonly HashSet<string> Skills = new HashSet<string>();
    public readonly Dictionary<int, Dictionary<string, object>> Achievements = new Dictionary<int, Dictionary<string, object>>();
  }

  private class Gift
  {
    public int Id, Type, SenderId, ReceiverId;
    public bool IsWarned;
    public DateTime SentDate;
  }

  private readonly HttpListener _listener = new HttpListener();
  private readonly Dictionary<int, User> _users = new Dictionary<int, User>();
  private readonly List<Gift> _gifts = new List<Gift>();

  public string Url { get; private set; }

  /// <summary>Listens on http://127.0.0.1:port/ (0: a free port) until Stop.</summary>
  public static GameServer Start(int port = 0)
  {
    if (port == 0)
    {
      var probe = new TcpListener(IPAddress.Loopback, 0);
      probe.Start();
      port = ((IPEndPoint)probe.LocalEndpoint).Port;
      probe.Stop();
    }
    var server = new GameServer { Url = "http://127.0.0.1:" + port + "/" };
    server._listener.Prefixes.Add(server.Url);
    server._listener.Start();
    new Thread(server.Serve) { IsBackground = true }.Start();
    return server;
  }

  public void Stop()
  {
    _listener.Close();
  }

  /// <summary>dotnet run --project stubs/GameServer -- --port N</summary>
  public static void Main(string[] args)
  {
    var index = Array.IndexOf(args, "--port");
    var server = Start(index < 0 ? 0 : int.Parse(args[index + 1]));
    Console.WriteLine("Game server stand-in at " + server.Url);
    Thread.Sleep(Timeout.Infinite);
  }

  private void Serve()
  {
    while (true)
    {
      HttpListenerContext context;
      try
      {
        context = _listener.GetContext();
      }
      catch (Exception)
      {
        return;
      }
      string body;
      // The game posts its calls as UTF-16.
      using (var reader = new StreamReader(context.Request.InputStream, Encoding.Unicode)) body = reader.ReadToEnd();
      var bytes = Encoding.UTF8.GetBytes(Answer(body));
      context.Response.ContentType = "text/xml; charset=utf-8";
      context.Response.OutputStream.Write(bytes, 0, bytes.Length);
      context.Response.Close();
    }
  }

  private string Answer(string body)
  {
    XElement reply;
    try
    {
      var call = XDocument.Parse(body).Root;
      var method = call.Element("methodName").Value.Substring("server.".Length);
      var args = call.Element("params").Elements("param").Select(p => Read(p.Element("value"))).ToArray();
      reply = new XElement("params", new XElement("param", Value(Call(method, args))));
    }
    catch (Exception e)
    {
      var fault = new Dictionary<string, object> { { "faultCode", 1 }, { "faultString", e.Message } };
      reply = new XElement("fault", Value(fault));
    }
    return new XElement("methodResponse", reply).ToString(SaveOptions.DisableFormatting);
  }

  private object Call(string method, object[] args)
  {
    // Calls about a social network end in its code.
    var network = method.Substring(method.Length - 2);
    switch (method)
    {
      case "GetUserIdIG":
        // The game's own id is the only way in: an id the server doesn't know makes a new user.
        var userId = UserIdOf("IG", (string)args[0]);
        if (userId != 0) return userId;
        userId = _users.Count + 1;
        _users[userId] = new User();
        _users[userId].NetworkIds["IG"] = (string)args[0];
        return userId;
      case "GetUserIdFB":
      case "GetUserIdGP":
      case "GetUserIdGC":
        return UserIdOf(network, (string)args[0]);
      case "SetUserIdIG":
      case "SetUserIdFB":
      case "SetUserIdGP":
      case "SetUserIdGC":
        Find(args[0]).NetworkIds[network] = (string)args[1];
        return true;
      case "FindUserIG":
      case "FindUserFB":
      case "FindUserGP":
      case "FindUserGC":
        string networkId;
        return Find(args[0]).NetworkIds.TryGetValue(network, out networkId) ? networkId : "";
      case "SetProgress":
        var user = Find(args[0]);
        user.LastLevelId = (int)args[2];
        return true;
      case "GetProgress":
        user = Find(args[0]);
        return new Dictionary<string, object> { { "LastLevelId", user.LastLevelId }, { "Keys", user.Keys } };
      case "SetLevelProgress":
        Find(args[0]).Levels[(int)args[1]] = (int)args[2];
        return true;
      case "GetLevelProgress":
        int score;
        return Find(args[0]).Levels.TryGetValue((int)args[1], out score) ? score : 0;
      case "GetRangeLevelsProgress":
        return Find(args[0]).Levels.Where(l => l.Key >= (int)args[1] && l.Key <= (int)args[2])
          .Select(l => new Dictionary<string, object> { { "LevelId", l.Key }, { "LevelScore", l.Value } }).ToList<object>();
      case "SetSkills":
        Find(args[0]).Skills.UnionWith(((List<object>)args[1]).Cast<string>());
        return true;
      case "GetSkills":
        return Find(args[0]).Skills.ToList<object>();
      case "SetAchievement":
        Find(args[0]).Achievements[(int)args[1]] = new Dictionary<string, object> { { "IsArrived", args[2] }, { "Progress", args[3] } };
        return true;
      case "GetAchievement":
        Dictionary<string, object> achievement;
        if (!Find(args[0]).Achievements.TryGetValue((int)args[1], out achievement)) throw new InvalidOperationException("No achievement " + args[1]);
        return achievement;
      case "SendGifts":
        var sender = (int)args[0];
        Find(sender);
        var results = new Dictionary<string, object>();
        foreach (int receiver in (List<object>)args[2])
        {
          // The game's own rule (GiftController.CheckSentGifts): a key from one sender to one receiver once, a life once a day.
          var sent = _users.ContainsKey(receiver) && !_gifts.Any(g => g.SenderId == sender && g.ReceiverId == receiver
            && g.Type == (int)args[1] && (g.Type == KeyGift || (DateTime.UtcNow - g.SentDate).Days < 1));
          results[receiver.ToString()] = sent;
          if (!sent) continue;
          _gifts.Add(new Gift { Id = _gifts.Count + 1, Type = (int)args[1], SenderId = sender, ReceiverId = receiver, SentDate = DateTime.UtcNow });
          if ((int)args[1] == KeyGift) _users[receiver].Keys++;
        }
        return results;
      case "GetGifts":
        return _gifts.Where(g => g.ReceiverId == (int)args[0]).Select(g => new Dictionary<string, object>
        {
          { "GiftId", g.Id }, { "GiftType", g.Type }, { "IsWarned", g.IsWarned }, { "SenderId", g.SenderId }, { "SentDate", g.SentDate }
        }).ToList<object>();
      case "GetLastSentGifts":
        return _gifts.Where(g => g.SenderId == (int)args[0]).Select(g => new Dictionary<string, object>
        {
          { "ReceiverId", g.ReceiverId }, { "GiftType", g.Type }, { "SentDate", g.SentDate }
        }).ToList<object>();
      case "SetWarnedGifts":
        foreach (int giftId in (List<object>)args[0]) _gifts[giftId - 1].IsWarned = true;
        return true;
      case "GetKeysCount":
        return Find(args[0]).Keys;
      case "UseKeys":
        user = Find(args[0]);
        if (user.Keys < (int)args[1]) throw new InvalidOperationException("Not enough keys");
        user.Keys -= (int)args[1];
        return true;
      default:
        throw new InvalidOperationException("No method " + method);
    }
  }

  private int UserIdOf(string network, string networkId)
  {
    return _users.Where(u => u.Value.NetworkIds.ContainsKey(network) && u.Value.NetworkIds[network] == networkId)
      .Select(u => u.Key).FirstOrDefault();
  }

  private User Find(object userId)
  {
    User user;
    if (!_users.TryGetValue((int)userId, out user)) throw new InvalidOperationException("No user " + userId);
    return user;
  }

  private static object Read(XElement value)
  {
    // Only i4, int, boolean and array values are decoded; any other XML-RPC type, struct and
    // double among them, comes back as its raw text.
    var typed = value.Elements().First();
    switch (typed.Name.LocalName)
    {
      case "i4":
      case "int":
        return int.Parse(typed.Value);
      case "boolean":
        return typed.Value == "1";
      case "array":
        return typed.Element("data").Elements("value").Select(Read).ToList();
      default:
        return typed.Value;
    }
  }

  private static XElement Value(object o)
  {
    // A long or a double has no branch here and goes out as an XML-RPC string, not as a number.
    XElement typed;
    if (o is int) typed = new XElement("i4", o);
    else if (o is bool) typed = new XElement("boolean", (bool)o ? 1 : 0);
    else if (o is DateTime) typed = new XElement("dateTime.iso8601", ((DateTime)o).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
    else if (o is Dictionary<string, object>)
      typed = new XElement("struct", ((Dictionary<string, object>)o).Select(m => new XElement("member", new XElement("name", m.Key), Value(m.Value))));
    else if (o is List<object>) typed = new XElement("array", new XElement("data", ((List<object>)o).Select(Value)));
    else typed = new XElement("string", o);
    return new XElement("value", typed);
  }
}
