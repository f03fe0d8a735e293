// The start: what the Unity player does for this game, and no more. It sets the data folder, the save
// folder and the screen, starts the game server stand-in (unless GAME_SERVER_URL points at one already
// running), registers a builder per scene, loads the first scene and runs frames, reading the commands
// that the README lists from standard input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
  private static bool _quit;

  public static int Main(string[] args)
  {
    var save = Path.Combine(Path.GetTempPath(), "game-save");
    for (var i = 0; i + 1 < args.Length; i++)
      if (args[i] == "--data") save = args[i + 1];
    Directory.CreateDirectory(save);
    Application.persistentDataPath = save;
    Engine.DataFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
    Screen.width = 1280;
    Screen.height = 720;
    // The device's language, as the player reads it: "Russian (Russia)" is Russian; a name that no SystemLanguage has is English.
    Application.systemLanguage = Enum.TryParse(CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0], out SystemLanguage language) ? language : SystemLanguage.English;
    Engine.QuitRequested = () => _quit = true;
    GameServer server = null;
    if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
    {
      server = GameServer.Start();
      Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
    }

    Scenes.Register();
    Engine.LoadScene(Scenes.First);

    string line;
    while (!_quit && (line = Console.ReadLine()) != null)
    {
      line = line.Trim();
      if (line.Length == 0 || line.StartsWith("#")) continue;
      Console.WriteLine("> " + line);
      if (!Run(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))) break;
    }
    Engine.Broadcast("OnApplicationQuit");
    if (server != null) server.Stop();
    return 0;
  }

  /// <summary>Runs one command; false stops the start.</summary>
  private static bool Run(string[] words)
  {
    switch (words[0])
    {
      case "wait":
        Frames((int)Math.Ceiling(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture) / Time.FrameStep));
        break;
      case "frames":
        Frames(int.Parse(words[1]));
        break;
      case "key":
        Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
        Frames(1);
        break;
      case "tap":
        var x = words[1] == "left" ? Screen.width / 4f : Screen.width * 3f / 4f;
        Input.PressMouse(0, new Vector3(x, Screen.height / 2f, 0f));
        Frames(1);
        Input.ReleaseMouse(0);
        Frames(1);
        break;
      case "click":
        var target = Find(words[1]);
        if (target == null || !UICamera.Click(target)) Console.WriteLine("click: no active, enabled " + words[1]);
        Frames(1);
        break;
      case "drag":
        var source = Find(words[1]);
        var onto = Find(words[2]);
        if (source == null || onto == null || !UICamera.Drag(source, onto)) Console.WriteLine("drag: can't drag " + words[1] + " onto " + words[2]);
        Frames(1);
        break;
      case "screen":
        Screenshot.Print();
        break;
      case "quit":
        return false;
      default:
        Console.WriteLine("unknown command: " + words[0]);
        break;
    }
    return !_quit;
  }

  private static void Frames(int count)
  {
    for (var i = 0; i < count && !_quit; i++) Engine.RunFrame();
  }

  /// <summary>The active object named NAME, or at the end of the path A/B/C; the newest one wins, or,
  /// with a suffix #k, the k-th one, oldest first (the clones of one prefab share a name).</summary>
  private static GameObject Find(string path)
  {
    var hash = path.LastIndexOf('#');
    var nth = hash > 0 ? int.Parse(path.Substring(hash + 1)) : 0;
    var parts = (hash > 0 ? path.Substring(0, hash) : path).Split('/');
    var found = Object.FindObjectsOfType<Transform>()
      .Where(t => Matches(t, parts))
      .OrderBy(t => t.gameObject.GetHashCode())
      .Select(t => t.gameObject).ToList();
    return nth > 0 ? found.ElementAtOrDefault(nth - 1) : found.LastOrDefault();
  }

  private static bool Matches(Transform t, string[] parts)
  {
    for (var i = parts.Length - 1; i >= 0; i--, t = t.parent)
      if (t == null || t.name != parts[i]) return false;
    return true;
  }
}
