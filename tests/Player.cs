using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using GartaLin;
using GartaLin.Classes;
using uFrame.Kernel;
using UnityEngine;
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
        info.Environment["XDG_DATA_HOME"] = Directory.CreateDirectory(Path.Combine(Home, "data")).FullName;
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

/// <summary>A test class whose in-process runs keep their saved data in a folder of their own, with the engine and game statics fresh.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string prefs = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    readonly string oldPrefs = Environment.GetEnvironmentVariable("GAME_PERSISTENT_PATH");
    readonly string oldData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_PATH", prefs);
        // The profile code may delete its folder under the local application data: this test's own.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(prefs, "data")).FullName);
        Engine.Reset();
        ResetStatics();
    }

    public void Dispose()
    {
        Engine.Reset();
        UserProfileManager.instance = null;
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_PATH", oldPrefs);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldData);
        try { Directory.Delete(prefs, true); } catch (IOException) { }
    }

    /// <summary>Forgets the profiles, the settings and the loaded options, as a new start of the game does.</summary>
    protected static void ResetStatics()
    {
        UserProfileManager.instance = null;
        UserProfileManager.storage = new Hashtable();
        OptionsManager.isLoaded = false;
    }

    /// <summary>A new UserProfileManager over the saved data in PREFS (the player's, or the test's own), the game statics fresh.</summary>
    protected static UserProfileManager Saved(string prefs)
    {
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_PATH", prefs);
        Engine.Reset();
        ResetStatics();
        return new UserProfileManager();
    }

    protected static UserProfileManager Saved(Player player) { return Saved(Path.Combine(player.Home, "prefs")); }

    /// <summary>A run of the player (at SCENE, if given); "; " parts the commands.</summary>
    protected static string Run(Player player, string commands, string scene = null) { return player.Run(commands.Replace("; ", "\n"), scene); }

    /// <summary>The screens printed by each "show" of a log, in order (index 0 is what came before the first).</summary>
    protected static string[] Shows(string log) { return log.Split("> show"); }

    /// <summary>Boots the game in this process as the player does, at SCENE, and plays COMMANDS ("; " parts them).</summary>
    protected static void Boot(string scene, string commands = "")
    {
        ResetStatics();
        Program.Start(scene);
        foreach (string command in commands.Split("; ", StringSplitOptions.RemoveEmptyEntries)) Program.Run(command.Trim());
    }

    protected static T Service<T>() where T : class { return uFrameKernel.Container.Resolve<T>(); }

    protected static T Find<T>(string path) where T : Component { return GameObject.Find(path).GetComponent<T>(); }

    protected static void Publish(object message) { uFrameKernel.EventAggregator.Publish(message); }

    protected static Resource[] Res(Resource.eType type, int count) { return new[] { new Resource(type, count) }; }
}
