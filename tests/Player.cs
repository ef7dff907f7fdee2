using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Assets.Game.Components;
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

    public string Run(string commands)
    {
        var info = new ProcessStartInfo("dotnet", "exec \"" + Path.Combine(AppContext.BaseDirectory, "player.dll") + "\"")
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

    /// <summary>From the splash through the main menu to the map, for a player who has played and bought the game.</summary>
    protected const string ToMap = "wait 10; click Canvas/Menu/Play; wait 5; ";

    /// <summary>Test code alone buys the game: the saved data in PREFS get full_version, and the current profile (a new one
    /// if there is none) has played, with levels 2 to LEVEL open as wins would have saved them.</summary>
    protected static void Paid(string prefs, int level = 1)
    {
        UserProfileManager manager = Saved(prefs);
        UserProfile profile = manager.GetCurrentProfile();
        profile.storage["played"] = true;
        for (int i = 2; i <= level; i++) profile.storage[profile.MODE_PREFIX(UILevelMapAdvancedButton.GetLevelKey(i))] = true;
        manager.Save();
        PlayerPrefs.SetInt("full_version", 1);
    }

    protected static void Paid(Player player, int level = 1) { Paid(Path.Combine(player.Home, "prefs"), level); }

    /// <summary>A run of the player from the splash; "; " parts the commands.</summary>
    protected static string Run(Player player, string commands) { return player.Run(commands.Replace("; ", "\n")); }

    /// <summary>A paid player's run (see Paid) from the splash through the map into LEVEL; "; " parts the commands.</summary>
    protected static string Play(Player player, int level, string commands)
    {
        Paid(player, level);
        return Run(player, ToMap + "click Canvas/level" + level + "; " + commands);
    }

    /// <summary>The screens printed by each "show" of a log, in order (index 0 is what came before the first).</summary>
    protected static string[] Shows(string log) { return log.Split("> show"); }

    /// <summary>Boots the game in this process from the splash as the player does and plays COMMANDS ("; " parts them).</summary>
    protected static void Boot(string commands)
    {
        ResetStatics();
        Program.Start();
        foreach (string command in commands.Split("; ", StringSplitOptions.RemoveEmptyEntries)) Program.Run(command.Trim());
    }

    /// <summary>Boots a paid player (see Paid) in this process through the map into LEVEL and plays COMMANDS.</summary>
    protected void Boot(int level, string commands)
    {
        Paid(prefs, level);
        Boot(ToMap + "click Canvas/level" + level + "; " + commands);
    }

    /// <summary>Where the object NAME stands in a "show".</summary>
    protected static Vector2 At(string show, string name)
    {
        Match m = Regex.Match(show, "^ *" + Regex.Escape(name) + @" \((-?[\d.]+), (-?[\d.]+)\)", RegexOptions.Multiline);
        Assert.True(m.Success, name + " in " + show);
        return new Vector2(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture));
    }

    /// <summary>Runs frames until DONE holds, at most SECONDS; the seconds it took.</summary>
    protected static float RunUntil(Func<bool> done, float seconds = 30)
    {
        float t = 0;
        for (; !done() && t < seconds; t += Engine.FrameTime) Engine.Frame();
        Assert.True(done(), "not within " + seconds + " s");
        return t;
    }

    /// <summary>What RUN prints to the log, in this process.</summary>
    protected static string Log(Action run)
    {
        var log = new StringWriter();
        TextWriter old = Console.Out;
        Console.SetOut(log);
        try { run(); }
        finally { Console.SetOut(old); }
        return log.ToString();
    }

    protected static T Service<T>() where T : class { return uFrameKernel.Container.Resolve<T>(); }

    protected static T Find<T>(string path) where T : Component { return GameObject.Find(path).GetComponent<T>(); }

    protected static void Publish(object message) { uFrameKernel.EventAggregator.Publish(message); }

    protected static Resource[] Res(Resource.eType type, int count) { return new[] { new Resource(type, count) }; }
}
