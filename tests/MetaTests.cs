/*
 * Tests for the game's meta features: achievements, the debug console, jigsaw puzzles, promo
 * banners, the purchase screen, and the rate and message windows. Some tests drive a separate
 * player process through command scripts and read its printed log or saved profile. Others boot
 * the game inside this process and call its services directly. The promo tests start a local
 * PromoHost and point the player at it through WWW_HOST_OVERRIDE. They then check what the game
 * fetched and what it left in its image cache. The rule tests build a bare AchievementService by
 * reflection and feed it events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Services;
using uFrame.Kernel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Achievements, the console, puzzles, promo banners, the purchase screen, message windows and guides (J23, J33, J41-J45),
/// then the rules they rest on.</summary>
public class MetaTests : GameTest
{
    /// <summary>Closes the briefing and the spell tutorial of level1 and taps to start it.</summary>
    const string Start = "wait 4; click Kernel/UICanvas/Core/ui-briefing-panel/main_container/close; "
        + "click Kernel/UICanvas/ui-spell-panel/spell-tutorial-window/close; wait 1; tap 0 0; wait 1; ";
    const string Panel = "Kernel/UICanvas/Meta/ui-achievements-panel";
    /// <summary>
    /// Waits at the main menu, then fills in and confirms the profile-creation window so that the
    /// menu can be used.
    /// </summary>
    const string Menu = "wait 10; set Canvas/ProfileCreateWindow/window/Name Anna; click Canvas/ProfileCreateWindow/window/Ok; ";
    /// <summary>
    /// Walks up from the test binaries' folder to the first folder that holds data/promo.xml, and
    /// returns NAME's path in that data folder. Only promo.xml has to exist there, so callers that
    /// may ask for a missing file check for it themselves.
    /// </summary>
    static string Data(string name)
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (File.Exists(Path.Combine(dir.FullName, "data", "promo.xml"))) return Path.Combine(dir.FullName, "data", name);
        // Reached only when no ancestor folder holds data/promo.xml.
        throw new FileNotFoundException(name);
    }

    /// <summary>Boots the game in this process over what the player saved and plays COMMANDS from the splash.</summary>
    static void Boot(Player player, string commands)
    {
        Saved(player);
        Boot(commands);
    }

    [Fact]
    public void J33_AWinCountsTowardsAchievementsThatUnlockOnceAndShowOnTheWinPanel()
    {
        using var player = new Player();
        // Each unlocked achievement is shown in turn before the win panel (how many depends on the stars).
        string log = Play(player, 1, Start + "console win; wait 12; " + string.Concat(Enumerable.Repeat("show " + Panel + "; click " + Panel + "/window/Ok; wait 1; ", 4))
            + "wait 1; show Kernel/UICanvas/WinLose/ui-win-panel");
        Assert.Matches("title .*\"Off we go\"\n +description .*\"Complete the first level.\"", log);
        // Only the text after the last "> show" is searched, so the title must come from the final
        // win-panel show, not from an achievement panel.
        Assert.Contains("\"Level complete!\"", log.Substring(log.LastIndexOf("> show")));
        Assert.True(Saved(player).GetCurrentProfile(false).IsAchievementUnlocked("achievement.first_level"));
        // Counted again, they are not unlocked again: the win panel comes without them.
        string again = Play(player, 1, Start + "console win; wait 12; show Kernel/UICanvas");
        Assert.DoesNotContain("ui-achievements-panel", again);
        Assert.Contains("\"Level complete!\"", again);
    }

    [Fact]
    public void J42_ConsoleCommandsDoTheirWork()
    {
        const string Time = "show Kernel/UICanvas/Goals/level-time-panel/time; ";
        using var player = new Player();
        // Each step's result is read from the show that follows it: shows[1] and shows[2] hold the
        // timer, shows[3] the level after the bot is switched off, shows[4] the HUD, and so on to
        // shows[8], the test achievement's panel.
        string[] shows = Shows(Play(player, 1, Start + "console setspeed 2; " + Time + "wait 5; " + Time
            + "console ai true; console ai false; wait 5; show Level; console maxresources; show Kernel/UICanvas/Orders/resource-manager; "
            + "tap Level/well; wait 5; show Level/well; console cheat; tap Level/well; wait 10; show Level/well; console ai true; wait 10; show Level; "
            + "console opencomics; console collectpuzzles; console achievetest; console win; wait 12; show " + Panel));
        // The timer is read before and after a 5 s wait at speed 2, so it should move about 10 s;
        // the range allows a second either way.
        Assert.InRange(Seconds(shows[2]) - Seconds(shows[1]), 9, 11); // 5 s at double speed
        Assert.Contains("  tree (", shows[3]); // the bot ordered nothing once switched off
        // Collects the number in every Text line of the resource-manager show, one for each
        // resource counter.
        string[] counts = Regex.Matches(shows[4], "Text .* \"(\\d+)\"").Select(m => m.Groups[1].Value).ToArray();
        Assert.True(counts.Length == 3 && counts.Distinct().Count() == 1 && counts[0] != "0", string.Join(",", counts)); // each at the storage's most
        Assert.Contains("broken", shows[5]); // the rubble blocks the way to the well...
        Assert.Contains("fixed", shows[6]); // ...until the cheat ignores blocked paths
        Assert.DoesNotContain("  tree (", shows[7]); // the bot had the oak chopped
        Assert.Contains("\"Test achievement\"", shows[8]);
        // Read from the player's saved profile after it has quit, so these flags were written to
        // disk.
        UserProfile profile = Saved(player).GetCurrentProfile(false);
        Assert.True(profile.GetStorageBool("comics9_open") && profile.IsPuzzleCollected("4_9"));
    }

    /// <summary>
    /// Turns the first quoted "m:ss" in a show into seconds, for example "1:05" into 65. If no time
    /// is found, the groups are empty and int.Parse throws.
    /// </summary>
    static int Seconds(string show)
    {
        Match m = Regex.Match(show, "\"(\\d+):(\\d+)\"");
        return int.Parse(m.Groups[1].Value) * 60 + int.Parse(m.Groups[2].Value);
    }

    [Fact]
    public void J23_APieceIsCollectedOnceAndCompletesTheJigsawPicture()
    {
        using var player = new Player();
        // The first run both sees the piece and taps it; the tap is what saves it as collected.
        Assert.Contains("PuzzlePiece (6, -3)", Play(player, 1, Start + "show Meta/PuzzlePiece; tap Meta/PuzzlePiece; wait 2"));
        Assert.True(Saved(player).GetCurrentProfile(false).IsPuzzleCollected("0_1"));
        // A second run of level1 shows the piece is gone once it has been collected.
        Assert.Contains("no active object Meta/PuzzlePiece", Play(player, 1, "wait 4; show Meta/PuzzlePiece; console collectpuzzles"));

        Boot(player, ToMap + "click Canvas/puzzle; wait 4");
        var image = GameObject.Find("full-image").GetComponent<SpriteRenderer>();
        // Before any piece is placed, the full picture is fully transparent.
        Assert.Equal((0f, "The old village"), (image.color.a, GameObject.Find("PuzzleCanvas/title").GetComponent<TextMesh>().text));
        // Piece i goes into slot i, which fills all ten slots.
        for (int i = 0; i < 10; i++)
        {
            Program.Run("tap pieces/piece" + i);
            Program.Run("tap slots/slot" + i);
        }
        Engine.RunSeconds(2);
        Assert.Equal(1f, image.color.a);
        // This reads the profile of the game running in this process, not the player's saved file.
        Assert.True(UserProfileManager.GetInstance().GetCurrentProfile(false).IsPuzzleCompleted(0));
        Program.Run("click PuzzleCanvas/Back");
        Engine.RunSeconds(4);
        Assert.Equal("globalmap", Engine.ActiveSceneName);
    }

    [Fact]
    public void J43_ThePromoListGivesTheBannersTheirImagesAndLinks()
    {
        using var host = new PromoHost(File.ReadAllText(Data("promo.xml")));
        using var player = new Player();
        // Points the player's web requests at the local host instead of the real one.
        player.Environment["WWW_HOST_OVERRIDE"] = host.Url;
        // The profile is created first because the menu shows no banners until it exists.
        string[] shows = Shows(Run(player, Menu + "show Canvas/MoreGames; click Canvas/MoreGames/banner2"));
        // Two games of the list are shown: not this game, not one without a link, not another language's or publisher's.
        Assert.Matches("MoreGames .*\n  banner1 .*\n  banner2 .*\n> click", shows[1]);
        Assert.Contains("Application.OpenURL https://games.host/harbor", shows[1]);
        // The images came from the host's PNGs (the JPEG is asked first) and are kept in the cache, re-encoded.
        Assert.Equal(new[] { "3x2", "5x4" }, CachedImages(player).Select(Size).OrderBy(s => s));
    }

    [Fact]
    public void APromoBannerServedAsJpegKeepsItsSize()
    {
        // The list now names lake.png. The host also has a lake JPEG, which should be fetched
        // instead.
        using var host = new PromoHost(File.ReadAllText(Data("promo.xml")).Replace("images/harbor.png", "images/lake.png"));
        using var player = new Player();
        player.Environment["WWW_HOST_OVERRIDE"] = host.Url;
        Run(player, "wait 10");
        Assert.DoesNotContain("/images/lake.png", host.Asked()); // the JPEG, asked first, was taken
        // Size reads a PNG header, so the JPEG was stored as a PNG of the same width and height.
        Assert.Equal(new[] { "3x2", "6x5" }, CachedImages(player).Select(Size).OrderBy(s => s));
    }

    [Fact]
    public void APromoListWithAnotherDateReplacesTheImageCache()
    {
        string xml = File.ReadAllText(Data("promo.xml"));
        using var host = new PromoHost(xml);
        using var player = new Player();
        player.Environment["WWW_HOST_OVERRIDE"] = host.Url;
        Run(player, "wait 10");
        // A marker file placed in the cache: it survives a run that reuses the cache and goes when
        // the cache is replaced.
        string stale = Path.Combine(player.Home, "prefs", "cache", "promo", "stale");
        File.WriteAllText(stale, "");
        // Empties the host's record of requests so the next run's requests can be checked on their
        // own.
        host.Clear();
        Run(player, "wait 10");
        Assert.Equal(new[] { "/promo_mobile.xml" }, host.Asked()); // the same date: the images come from the cache
        Assert.True(File.Exists(stale));
        // Only the list's date attribute changes, and that alone should make the game fetch every
        // image again.
        host.Xml = xml.Replace("date=\"2026-01-01\"", "date=\"2026-02-01\"");
        host.Clear();
        Run(player, "wait 10");
        Assert.False(File.Exists(stale));
        Assert.Contains("/images/forest.png", host.Asked());
        Assert.Equal(2, CachedImages(player).Length);
    }

    /// <summary>
    /// Every file in the player's promo cache, including any marker a test placed there.
    /// </summary>
    static string[] CachedImages(Player player) { return Directory.GetFiles(Path.Combine(player.Home, "prefs", "cache", "promo")); }

    /// <summary>Width x height from a PNG's header.</summary>
    static string Size(string file)
    {
        // In a PNG, the 8-byte signature is followed by the IHDR chunk's length and type. Width is
        // the big-endian int at bytes 16–19 and height the one at bytes 20–23.
        byte[] b = File.ReadAllBytes(file);
        return (b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19]) + "x" + (b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
    }

    [Fact]
    public void J44_AfterTheFirstPlayPlayShowsTheTranslatedPurchaseScreen()
    {
        using var player = new Player();
        // The first run picks a language and plays once. That first play is what makes the next
        // Play open the purchase screen.
        Run(player, Menu + "click Canvas/LanguageButton; click Canvas/SelectLanguageWindow/window/ru; click Canvas/Menu/Play; wait 5");
        // A separate run, so the purchase screen appears after a restart too.
        string log = Run(player, "wait 10; click Canvas/Menu/Play; wait 5; show Canvas");
        Assert.Contains("scene appsell", log);
        Assert.Matches("feature1 .*\n +Text .*\"Более пятидесяти новых уровней\"", log);
        Assert.Contains("\"Спокойный режим без ограничения времени\"", log);
        Assert.DoesNotContain("feature5", log); // four lines, four features
    }

    [Fact]
    public void J45_RateAndMessageWindowsRunTheirCallbacksAndClose()
    {
        const string W = "Kernel/UICanvas/Meta/";
        Boot(1, "wait 4");
        var calls = new List<string>();
        // Each window is shown, then closed by its button. The list must record ok first and then
        // cancel, each exactly once.
        UIRateWindow.instance.ShowRate(() => calls.Add("ok"), () => calls.Add("cancel"));
        Program.Run("click " + W + "ui-rate-window/window/Ok");
        UIRateWindow.instance.ShowRate(() => calls.Add("ok"), () => calls.Add("cancel"));
        Program.Run("click " + W + "ui-rate-window/window/Cancel");
        Assert.Equal(new[] { "ok", "cancel" }, calls);
        UIMessageWindow.instance.ShowDialog("Saved!");
        Assert.Equal("Saved!", GameObject.Find(W + "ui-message-window/window/list/Text").GetComponent<Text>().text);
        Program.Run("click " + W + "ui-message-window/window/Ok");
        // All three buttons closed their windows.
        Assert.False(UIRateWindow.instance.gameObject.activeSelf || UIMessageWindow.instance.gameObject.activeSelf);
    }

    [Fact]
    public void J41_WithoutTheGuideBundleTheGameRunsAndHasNoGuides()
    {
        // Booted with no level, straight from the splash, which reaches the main menu even though
        // no guide bundle is present.
        Boot("wait 10");
        Assert.Equal("mainmenu", Engine.ActiveSceneName);
        Assert.Null(PreloaderService.instance.GetGuide(1));
    }

    [Fact]
    public void ConsoleArgumentsAreCheckedBeforeAnythingIsDone()
    {
        Assert.Contains("Usage: setspeed [multiplier]", Console("setspeed"));
        Assert.Contains("Error to parse [multiplier]: fast", Console("setspeed fast"));
        // A rejected setspeed leaves the game's speed unchanged.
        Assert.Equal(1f, UnityEngine.Time.timeScale);
        Assert.Contains("Require argument [flag]", Console("ai"));
        Assert.Contains("Error to parse [flag]: yes", Console("ai yes")); // checked before the bot is looked for
        Assert.Contains("Unknown command: nosuch", Console("nosuch"));
    }

    static string Console(string line)
    {
        // Runs one console line in this process and returns what it printed.
        return Log(() => WBConsole.ExecuteLine(line));
    }

    /// <summary>The rules of data/StreamingAssets/data/achievements.xml in the level's AchievementService (internal: reached by name).</summary>
    static (Action<string, object[]> process, Func<string, int> count) AchievementRules()
    {
        // The service is looked up as a child of a "Kernel" object that holds a uFrameKernel, so
        // both are built first.
        var kernel = new GameObject("Kernel");
        kernel.AddComponent<uFrameKernel>();
        var meta = new GameObject("Meta");
        meta.transform.SetParent(kernel.transform);
        // The service is internal, so its type is found by name in the assembly that holds
        // AchievementCounterService.
        Component service = meta.AddComponent(typeof(AchievementCounterService).Assembly.GetType("GartaLin.Services.AchievementService"));
        // One frame lets the new components start before any event is sent.
        Engine.Frame();
        var type = service.GetType();
        // Both delegates call the service through reflection, so an exception inside it reaches
        // the test wrapped in a TargetInvocationException.
        return ((scheme, data) => type.GetMethod("ProcessEvent").Invoke(service, new object[] { scheme, data }),
            name => (int)type.GetMethod("GetCount").Invoke(service, new object[] { name }));
    }

    [Fact]
    public void AchievementRulesCompareNumbersAtTheirBoundsInvertAndReset()
    {
        var (process, count) = AchievementRules();
        // level, stars, time, spells, relax
        process("level_complete", new object[] { 1, 3, 300, new string[0], false });
        process("level_complete", new object[] { 2, 2, 301, new[] { "RUN_FAST" }, false });
        process("level_complete", new object[] { 3, 3, 100, new string[0], true });
        // Three stars count (at least 3, equality too) unless relaxed; 300 s counts (at most 300, equality too), 301 not;
        // a level with a spell resets the no-spell count.
        Assert.Equal((1, 2, 1, 1), (count("level_gold"), count("level_fast"), count("level_spell_used"), count("level_no_spell")));
    }

    [Fact]
    public void AchievementTagRulesMatchTheirTagSetsAndTimersCountBursts()
    {
        var (process, count) = AchievementRules();
        // tags, worker, level
        for (int i = 0; i < 5; i++) process("task_completed", new object[] { new[] { "wood" }, "worker", 1 });
        // Tagged food alone: counts for food_only_tasks.
        process("task_completed", new object[] { new[] { "food" }, "worker", 1 });
        // Tagged food and stone, so its tag set is not food alone.
        process("task_completed", new object[] { new[] { "food", "stone" }, "worker", 1 });
        Assert.Equal((5, 1, 1, 6), (count("wood_tasks"), count("wood_rush"), count("food_only_tasks"), count("resource_tasks")));
    }

    /// <summary>A promo host on this machine: a free loopback port serves the list (/promo_mobile.xml) and the images of
    /// tests/data (/images/NAME.png or .jpg), anything else is not found. It keeps the paths asked and stops itself after a minute.</summary>
    sealed class PromoHost : IDisposable
    {
        /// <summary>
        /// Once this listener closes, Serve's wait for a request throws and the serving loop ends.
        /// </summary>
        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Fires once, a minute after start, so a host that is never disposed still stops.
        /// </summary>
        readonly Timer timeout;
        /// <summary>
        /// Filled by the serving task and read by the test thread, so every access takes a lock on
        /// the list.
        /// </summary>
        readonly List<string> asked = new List<string>();
        public readonly string Url;
        /// <summary>
        /// Volatile, so that a list replaced by the test is the one served to the next request.
        /// </summary>
        public volatile string Xml;

        public PromoHost(string xml)
        {
            Xml = xml;
            // Binding to port 0 lets the system pick a free loopback port. The probe is stopped so
            // that the HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            // A period of Timeout.Infinite makes the timer fire only once.
            timeout = new Timer(_ => listener.Close(), null, 60000, Timeout.Infinite);
            // Runs in the background for the host's whole life; the constructor does not wait for
            // it.
            Task.Run(Serve);
        }

        /// <summary>
        /// Returns a copy taken under the lock, so the caller can read it while requests keep
        /// arriving.
        /// </summary>
        public string[] Asked() { lock (asked) return asked.ToArray(); }
        public void Clear() { lock (asked) asked.Clear(); }

        async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                string path = context.Request.Url.AbsolutePath;
                lock (asked) asked.Add(path);
                // "/images/" is 8 characters long, so "/images/lake.png" maps to Data("lake.png").
                // Any other path gets no file.
                string file = path.StartsWith("/images/") && (path.EndsWith(".png") || path.EndsWith(".jpg")) ? Data(path.Substring(8)) : null;
                // A missing image file, like any unknown path, leaves the body null and the
                // response is a 404 with no content.
                byte[] body = path == "/promo_mobile.xml" ? Encoding.UTF8.GetBytes(Xml) : file != null && File.Exists(file) ? File.ReadAllBytes(file) : null;
                try
                {
                    context.Response.StatusCode = body != null ? 200 : 404;
                    context.Response.ContentLength64 = body?.Length ?? 0;
                    if (body != null) context.Response.OutputStream.Write(body);
                    context.Response.Close();
                }
                catch (Exception) { } // the player went away
            }
        }

        public void Dispose()
        {
            // Disposing the timer first stops it from closing the listener later.
            timeout.Dispose();
            listener.Close();
        }
    }
}
