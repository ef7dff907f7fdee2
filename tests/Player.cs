using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the player program as a person would: commands on standard input, the log read back.
/// Each Player keeps its own saved-data folder, so a second run sees what the first one kept.</summary>
public sealed class Player : IDisposable
{
    public readonly string Home = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));

    /// <summary>More variables for the player's environment (e.g. WWW_HOST_OVERRIDE).</summary>
    public Dictionary<string, string> Environment { get; } = new Dictionary<string, string>();

    public string Run(string commands, string scene = null)
    {
        var info = new ProcessStartInfo("dotnet", "exec \"" + Path.Combine(AppContext.BaseDirectory, "player.dll") + "\"" + (scene != null ? " " + scene : ""))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        info.Environment["GAME_PERSISTENT_PATH"] = Path.Combine(Home, "prefs");
        info.Environment["HOME"] = Home;
        info.Environment["XDG_DATA_HOME"] = Path.Combine(Home, "data");
        info.Environment["XDG_CACHE_HOME"] = Path.Combine(Home, "cache");
        foreach (var variable in Environment) info.Environment[variable.Key] = variable.Value;
        using var process = Process.Start(info);
        process.StandardInput.Write(commands + "\nquit\n");
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    public void Dispose() { try { Directory.Delete(Home, true); } catch (IOException) { } }
}
