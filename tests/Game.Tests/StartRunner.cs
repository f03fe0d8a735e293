using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

/// <summary>Runs the start (`dotnet start.dll`) as its own process on a command script, as a player would.</summary>
public sealed class StartRunner : IDisposable
{
  private static readonly string StartDll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory,
    "..", "..", "..", "..", "..", "start", "bin", new DirectoryInfo(Path.Combine(AppContext.BaseDirectory, "..")).Name, "net10.0", "start.dll"));

  /// <summary>The save folder, kept across the runs of one test.</summary>
  public string SaveFolder { get; } = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

  /// <summary>Environment variables for the runs (GAME_SERVER_URL, SIGNIN_PLAYER, ...).</summary>
  public Dictionary<string, string> Environment { get; } = new Dictionary<string, string>();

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

  /// <summary>Writes the save of a player who has left or finished the tutorial: its progress opens level 1.</summary>
  public void SaveAfterTutorial()
  {
    Directory.CreateDirectory(SaveFolder);
    File.WriteAllText(Path.Combine(SaveFolder, "SavedGame.dat"), AESEncryptor.Encrypt("<PlayerProgress PlayerName=\"Player\" PlayerId=\""
      + Guid.NewGuid() + "\"><Progress><LevelProgress LevelName=\"Tutorial\" Score=\"0\" Stars=\"0\" /></Progress></PlayerProgress>", "GameProgress"));
  }

  public void Dispose()
  {
    if (Directory.Exists(SaveFolder)) Directory.Delete(SaveFolder, true);
  }
}
