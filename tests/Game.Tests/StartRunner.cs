using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>Runs the start (`dotnet start.dll`) as its own process on a command script, as a player would.</summary>
public sealed class StartRunner : IDisposable
{
  private static readonly string StartDll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory,
    "..", "..", "..", "..", "..", "start", "bin", new DirectoryInfo(Path.Combine(AppContext.BaseDirectory, "..")).Name, "net10.0", "start.dll"));

  /// <summary>The save folder, kept across the runs of one test.</summary>
  public string SaveFolder { get; } = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

  /// <summary>The seed of the engine's Random in every run, so that a run on the same commands ends alike.</summary>
  private const int Seed = 1;

  /// <summary>Environment variables for the runs (GAME_SERVER_URL, SIGNIN_PLAYER, ...).</summary>
  public Dictionary<string, string> Environment { get; } = new Dictionary<string, string> { ["RANDOM_SEED"] = Seed.ToString() };

  /// <summary>A level's script as commands: L and R are taps, screen is itself, a number is that many frames.</summary>
  public static string[] Script(string script)
  {
    return script.Split(' ').Select(c => c == "L" ? "tap left" : c == "R" ? "tap right" : c == "screen" ? c : "frames " + c).ToArray();
  }

  /// <summary>Runs the start on these commands and returns what it printed.</summary>
  public string Run(params string[] commands)
  {
    var info = new ProcessStartInfo("dotnet", "\"" + StartDll + "\" --data \"" + SaveFolder + "\"")
    {
      RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
    };
    foreach (var pair in Environment) info.Environment[pair.Key] = pair.Value;
    using (var process = Process.Start(info))
    {
      var error = process.StandardError.ReadToEndAsync();
      foreach (var command in commands) process.StandardInput.WriteLine(command);
      process.StandardInput.Close();
      var output = process.StandardOutput.ReadToEnd();
      process.WaitForExit();
      return output + error.Result;
    }
  }

  /// <summary>The skills that SaveAfterTutorial writes as opened.</summary>
  public string[] OpenedSkills { get; set; } = { };

  /// <summary>Writes the save of a player who has left or finished the tutorial (and won the levels named): its progress opens the next level.</summary>
  public void SaveAfterTutorial(string playerId = null, params string[] levelsWon)
  {
    Directory.CreateDirectory(SaveFolder);
    File.WriteAllText(Path.Combine(SaveFolder, "SavedGame.dat"), AESEncryptor.Encrypt("<GameProgress><PlayerProgress PlayerName=\"Player\" PlayerId=\""
      + (playerId ?? Guid.NewGuid().ToString()) + "\"><Progress>" + string.Concat(new[] { "Tutorial" }.Concat(levelsWon)
        .Select(level => "<LevelProgress LevelName=\"" + level + "\" Score=\"0\" Stars=\"0\" />")) + "</Progress><Skills>"
      + string.Concat(OpenedSkills.Select(skill => "<Skill SkillName=\"" + skill + "\" />")) + "</Skills></PlayerProgress></GameProgress>", "GameProgress"));
    File.WriteAllText(Path.Combine(SaveFolder, "PlayerPrefs.json"), "{ \"TutorialComplete\": 1 }");
  }

  /// <summary>Runs the start in this process (so that a test's own call, such as a paid purchase, reaches it), on its own game server.</summary>
  public string RunInProcess(params string[] commands)
  {
    var (input, output, url) = (Console.In, Console.Out, System.Environment.GetEnvironmentVariable("GAME_SERVER_URL"));
    var log = new StringWriter();
    System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
    Console.SetIn(new StringReader(string.Join("\n", commands)));
    Console.SetOut(log);
    UnityEngine.Random.InitState(Seed);
    try
    {
      Program.Main(new[] { "--data", SaveFolder });
    }
    finally
    {
      Console.SetIn(input);
      Console.SetOut(output);
      System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
      foreach (var t in Object.FindObjectsOfType<Transform>()) if (t && t.parent == null) Object.DestroyImmediate(t.gameObject);
    }
    return log.ToString();
  }

  public void Dispose()
  {
    if (Directory.Exists(SaveFolder)) Directory.Delete(SaveFolder, true);
  }
}
