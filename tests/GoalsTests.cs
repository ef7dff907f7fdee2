using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Game.Components;
using GartaLin;
using GartaLin.Classes;
using GartaLin.Classes.Goals;
using GartaLin.Components;
using GartaLin.Services;
using IniParser.Model;
using uFrame.Kernel;
using UnityEngine;
using Xunit;

/// <summary>Goals, the level clock, bonus stars, winning, losing and the leaderboard on level1 (J22, J27-J30, J46),
/// then the rules they rest on: each goal kind's completion, stars by time per mode, the clock, best results, the board's order.</summary>
public class GoalsTests : GameTest
{
    const string Open = "click Canvas/level1; wait 4; ";
    const string Begin = "click Kernel/UICanvas/Core/ui-briefing-panel/main_container/close; wait 1; "
        + "click Kernel/UICanvas/ui-spell-panel/spell-tutorial-window/close; wait 1; tap 0 0; ";
    /// <summary>From the map into level1, briefing and spell tutorial closed, the level started.</summary>
    const string Start = Open + Begin;
    /// <summary>Closes the achievement panels a first win brings (up to three); the win panel comes 0.4 s after the last.</summary>
    const string Achievements = "click Kernel/UICanvas/Meta/ui-achievements-panel/window/Ok; wait 1; "
        + "click Kernel/UICanvas/Meta/ui-achievements-panel/window/Ok; wait 1; click Kernel/UICanvas/Meta/ui-achievements-panel/window/Ok; wait 0.5; ";
    const string Goals = "Kernel/UICanvas/Goals/goals-panel";
    const string Clock = "Kernel/UICanvas/Goals/level-time-panel";
    const string Win = "Kernel/UICanvas/WinLose/ui-win-panel";
    /// <summary>A paid player's log of a run from the map, cut at each "show" ("; " parts the commands).</summary>
    static string[] Play(Player player, string commands)
    {
        Paid(player);
        return Shows(Run(player, ToMap + commands));
    }

    static int Stars(string show) { return Regex.Matches(show, @"\bstar-\d").Count; }

    [Fact]
    public void J27_GoalsShowTickAndFollowEachOther_AllDoneWinsTheLevel()
    {
        using var player = new Player();
        string[] shows = Play(player, Open + "show Kernel/UICanvas/Core/ui-briefing-panel; " + Begin + "wait 1; show " + Goals + "; "
            + "tap Level/tree; wait 12; show " + Goals + "; tap Level/bush; wait 8; tap Level/rubble; wait 8; tap Level/rubble; wait 8; show " + Goals + "; "
            + "tap Level/bush; wait 13; show " + Goals + "; wait 10; " + Achievements + "show " + Win);
        // The briefing and the panel list the goals shown from the start; the rubble waits for the oak.
        foreach (string show in shows.Skip(1).Take(2))
        {
            Assert.Contains("\"Chop down the old oak\"", show);
            Assert.Contains("\"Gather food: 0/4\"", show);
        }
        Assert.DoesNotContain("rubble", shows[1] + shows[2]);
        Assert.Contains("\"Clear the rubble from the road\"", shows[3]);
        Assert.DoesNotContain("oak", shows[3]);
        // The rubble cleared, one bush picked: only the food is left, ticked to 2.
        Assert.Single(Regex.Matches(shows[4], "goal\\(Clone\\)"));
        Assert.Contains("\"Gather food: 2/4\"", shows[4]);
        // The second bush: nothing left, the level is won.
        Assert.DoesNotContain("goal(Clone)", shows[5]);
        Assert.Contains("\"Level complete!\"", shows[6]);
        Assert.Contains("LevelCompleted {level=1, stars=3", string.Concat(shows));
    }

    [Fact]
    public void J28_TheClockRunsAndStarsFallAtTheLevelsTimes()
    {
        using var player = new Player();
        string[] shows = Play(player, Start + "wait 1; show " + Clock + "; wait 90; show " + Clock + "; wait 30; show " + Clock);
        Assert.Contains("time (120, 680) \"00:01\"", shows[1]);
        Assert.Equal(3, Stars(shows[1]));
        Assert.Contains("time (120, 680) \"01:31\"", shows[2]); // past 90 s (challenge, the unknown mode's stars)
        Assert.Equal(2, Stars(shows[2]));
        Assert.Contains("time (120, 680) \"02:01\"", shows[3]); // past 120 s
        Assert.Equal(1, Stars(shows[3]));
    }

    [Fact]
    public void J22_TheOaksStarFliesToItsCounterWhenTouchedAndTakesEffect()
    {
        using var player = new Player();
        string[] shows = Play(player, Start + "tap Level/tree; wait 6; show Kernel/Goals/prototypes; show " + Clock + "; "
            + "tap Kernel/Goals/prototypes/star(Clone); wait 0.6; show Kernel/Goals/prototypes; wait 2; show " + Clock + "; show Kernel/Goals/prototypes");
        // Thrown by the chopped oak (12, 1), it waits there; the oak's task gave 10 points.
        Match star = Regex.Match(shows[1], @"star\(Clone\) \((-?[\d.]+), (-?[\d.]+)\)");
        Assert.True(star.Success, shows[1]);
        Assert.True(Math.Abs(double.Parse(star.Groups[1].Value, CultureInfo.InvariantCulture) - 12) < 2
            && Math.Abs(double.Parse(star.Groups[2].Value, CultureInfo.InvariantCulture) - 1) < 2, star.Value);
        Assert.Contains("time (120, 680) \"00:06\"", shows[2]);
        Assert.Contains("score (120, 640) \"10\"", shows[2]);
        // Its kind is random: it flies to that kind's counter, which alone moves (a time star takes a second off).
        Match flown = Regex.Match(shows[3], @"star\(Clone\) \((-?[\d.]+), (-?[\d.]+)\)");
        Assert.True(flown.Success, shows[3]);
        string at = string.Format("({0}, {1})", (int)Math.Round(double.Parse(flown.Groups[1].Value, CultureInfo.InvariantCulture)),
            (int)Math.Round(double.Parse(flown.Groups[2].Value, CultureInfo.InvariantCulture))); // "-0" as 0
        var effects = new Dictionary<string, (string time, string score)>
        {
            ["(120, 640)"] = ("00:08", "11"), // score
            ["(120, 680)"] = ("00:07", "10"), // level time
            ["(0, 400)"] = ("00:08", "10"),   // spell points (the spell bar)
        };
        Assert.True(effects.ContainsKey(at), shows[3]);
        Assert.Contains("time (120, 680) \"" + effects[at].time + "\"", shows[4]);
        Assert.Contains("score (120, 640) \"" + effects[at].score + "\"", shows[4]);
        Assert.DoesNotContain("star(Clone)", shows[5]); // back in the pool
    }

    [Fact]
    public void J29_AWinShowsStarsAndCountsPointsUp_UnlocksTheNextLevel_KeepsTheBest_NextAndRestart()
    {
        using var player = new Player();
        string[] shows = Play(player, Start + "wait 2; console win; wait 12; " + Achievements + "show " + Win + "; wait 10; show " + Win + "; "
            + "click " + Win + "/next; wait 6; click Canvas/level2; wait 3");
        Assert.Contains("Sound track_win", shows[0]);
        // The stars come one by one and the points count up from 0.
        Assert.Equal(1, Stars(shows[1]));
        Assert.Contains("all-points (640, 360) \"0\"", shows[1]);
        Assert.Equal(3, Stars(shows[2]));
        Assert.Contains("\"Your time: 00:02\"", shows[2]);
        Assert.Contains("time-points (640, 360) \"1780\"", shows[2]); // (180 - 2) s at 10 points
        Assert.Contains("resource-points (640, 360) \"0\"", shows[2]);
        Assert.Contains("all-points (640, 360) \"1780\"", shows[2]);
        Assert.Contains("Load scene globalmap", shows[2]);
        Assert.Contains("Load scene level2", shows[2]); // Next: the map, where level 2 is now open

        // A slower second win: its own result on the panel, the best kept; Restart reloads the level.
        shows = Play(player, Start + "wait 95; console win; wait 12; " + Achievements + "wait 10; show " + Win + "; click " + Win + "/restart; wait 5");
        Assert.Equal(2, Stars(shows[1]));
        Assert.Contains("all-points (640, 360) \"850\"", shows[1]);
        Assert.Equal(2, Regex.Matches(string.Concat(shows), "Load scene level1").Count);
        UserProfile profile = Saved(player).GetCurrentProfile(false);
        Assert.Equal((3, 1780, 2), (profile.GetStars(1), profile.GetScore(1), profile.GetTime(1)));
        Assert.True(profile.GetStorageBool(profile.MODE_PREFIX(UILevelMapAdvancedButton.GetLevelKey(2))));
    }

    [Fact]
    public void J30_PastTheLastStarTimeTheLevelIsLost_ATapClosesThePanelAndPlayGoesOnWithoutStars()
    {
        using var player = new Player();
        string[] shows = Play(player, Start + "wait 182; show Kernel/UICanvas/WinLose; show " + Clock + "; tap 0 0; wait 2; show Kernel/UICanvas/WinLose; "
            + "show " + Clock + "; console win; wait 12; " + Achievements);
        Assert.Contains("\"Time is up! You can still finish the level, but without stars.\"", shows[1]);
        Assert.Contains("time (120, 680) \"03:01\"", shows[2]); // lost past 180 s; the panel holds the clock
        Assert.Equal(0, Stars(shows[2]));
        Assert.DoesNotContain("ui-lose-panel", shows[3]);
        Assert.Contains("time (120, 680) \"03:03\"", shows[4]); // closed, the clock goes on
        Assert.Contains("stars count: 0", shows[4]); // finished later, without stars
    }

    [Fact]
    public void J46_TheLeaderboardListsTheProfilesKeptResultsBestFirst()
    {
        using var player = new Player();
        UserProfileManager manager = Saved(player);
        foreach (string name in new[] { "Anna", "test", "Bob", "Zoe" }) manager.CreateProfile(name);
        ScoreService.KeepBest(manager.GetProfile("Anna"), 1, new ScoreData { starsCount = 3, time = 60, pointsCount = 2000 });
        ScoreService.KeepBest(manager.GetProfile("Bob"), 1, new ScoreData { starsCount = 1, time = 30, pointsCount = 500 });
        ScoreService.KeepBest(manager.GetProfile("Zoe"), 2, new ScoreData { starsCount = 3, time = 30, pointsCount = 900 });
        manager.SelectProfile(manager.GetProfile("test"));
        manager.Save();

        string[] shows = Play(player, Start + "wait 2; console win; wait 12; " + Achievements + "click " + Win + "/leaderboard; wait 1; "
            + "show Kernel/UICanvas/WinLose/ui-simple-leaderboard");
        string[] lines = shows[1].Split('\n');
        string[] Column(string name) => lines.SkipWhile(l => !l.StartsWith("  " + name + " (")).Skip(1).Take(5)
            .Select(l => Regex.Match(l, "\"(.*)\"").Groups[1].Value).ToArray();
        Assert.Equal(new[] { "Anna", "test", "Bob", "", "" }, Column("profiles"));
        Assert.Equal(new[] { "01:00", "00:02", "00:30", "00:00", "00:00" }, Column("times"));
        Assert.Equal(new[] { "2,000", "1,780", "500", "0", "0" }, Column("scores"));
    }

    // ---- the rules, in this process through the game's classes

    /// <summary>A kernel with the given services on one child "Services", loaded by a frame.</summary>
    static GameObject Kernel(Action<GameObject> addServices)
    {
        ConfigDatabase.GetProjectInstance();
        var kernel = new GameObject("Kernel");
        kernel.AddComponent<uFrameKernel>();
        var services = new GameObject("Services");
        services.transform.SetParent(kernel.transform);
        addServices(services);
        Engine.Frame();
        return services;
    }

    static IniSectionAccessor Section(params (string key, string value)[] keys)
    {
        var table = new IniDataAcessor(new IniData());
        table.AddNewSection("goal");
        foreach (var (key, value) in keys) table.SetParam("goal", key, value);
        return new IniSectionAccessor(table, "goal");
    }

    [Fact]
    public void EachGoalKindCompletesOnItsOwnCondition()
    {
        Kernel(s => s.AddComponent<ResourceManager>());

        // Resource: the stock reaches the amount; the text counts up to the target and no further.
        var food = new ResourceGoal(Section(("type", "resource"), ("header", "goals.level_1.food"), ("param_0", "4f")));
        Publish(new PushResourcesCmd { resources = new[] { new Resource(Resource.eType.FOOD, 3), new Resource(Resource.eType.GOLD, 5) } });
        Assert.False(food.Update());
        Assert.Equal("Gather food: 3/4", food.GetDescription());
        Publish(new PushResourcesCmd { resources = new[] { new Resource(Resource.eType.FOOD, 3) } });
        Assert.True(food.Update());
        Assert.Equal("Gather food: 4/4", food.GetDescription());

        // Event: its quest event (sent in capitals) completes it, any other does not.
        var bell = new TaskEventGoal(Section(("type", "event"), ("event", "bell_rung"), ("guid", "bell")));
        bell.OnEvent("TASK_FINISHED", new object[] { "bell" });
        Assert.False(bell.Update());
        bell.OnEvent("BELL_RUNG", new object[0]);
        Assert.True(bell.Update());

        // Finished: each listed object's task event counts once; other objects and events do not count.
        var clear = new TaskFinishedGoal(Section(("type", "finished"), ("event", "task_finished"), ("param_0", "tree"), ("param_1", "rubble")));
        clear.OnEvent("TASK_FINISHED", new object[] { "tree" });
        clear.OnEvent("TASK_FINISHED", new object[] { "tree" });
        clear.OnEvent("TASK_FINISHED", new object[] { "well" });
        clear.OnEvent("TASK_FINISHED_1", new object[] { "rubble" });
        clear.OnEvent("TASK_FINISHED", new object[0]);
        Assert.False(clear.Update());
        clear.OnEvent("TASK_FINISHED", new object[] { "rubble" });
        Assert.True(clear.Update());
    }

    /// <summary>A bare level-1 clock in MODE, started; the lose events it sends go to LOSSES.</summary>
    static LevelTimeService StartClock(eGameMode mode, List<int> losses)
    {
        UserProfileManager.instance = null;
        UserProfileManager.storage = new Hashtable();
        UserProfileManager.GetInstance().GetCurrentProfile(true).SetGameMode(mode);
        LevelTimeService clock = null;
        Kernel(s =>
        {
            s.AddComponent<LevelSettingsService>().currentLevel = 1;
            s.AddComponent<LevelRuleController>();
            s.AddComponent<InputService>();
            s.AddComponent<ScoreService>();
            clock = s.AddComponent<LevelTimeService>();
        });
        uFrameKernel.EventAggregator.GetEvent<LevelGameLose>().Subscribe(e => losses.Add(clock.GetLevelTime()));
        Publish(new LevelGameStart());
        return clock;
    }

    [Theory]
    [InlineData(eGameMode.UNKNOWN, new[] { 3, 3, 2, 2, 1, 0 }, 181)]
    [InlineData(eGameMode.CHALLENGE, new[] { 3, 3, 2, 2, 1, 0 }, 181)]
    [InlineData(eGameMode.SUPERHARD, new[] { 3, 2, 1, 0, 0, 0 }, 101)]
    [InlineData(eGameMode.RELAX, new[] { 0, 0, 0, 0, 0, 0 }, -1)]
    public void StarsFallAtTheModesTimesAndPastTheLastTheLevelIsLostOnce(eGameMode mode, int[] stars, int lostAt)
    {
        var losses = new List<int>();
        LevelTimeService clock = StartClock(mode, losses);
        var counts = new List<int>();
        float now = 0;
        foreach (float t in new[] { 50.5f, 70.5f, 95.5f, 110.5f, 150.5f, 185.5f })
        {
            Engine.RunSeconds(t - now);
            now = t;
            counts.Add(clock.GetStarsCount());
        }
        Assert.Equal(stars, counts);
        Assert.Equal(lostAt < 0 ? new int[0] : new[] { lostAt }, losses);
        Assert.Equal(0, clock.GetTimePoints()); // lost, or no star times at all
    }

    [Fact]
    public void TheClockRunsOnlyInPlay_FreezeStopsItButNotTheRealTime_BonusesMoveTimeAndPoints()
    {
        LevelTimeService clock = StartClock(eGameMode.CHALLENGE, new List<int>());
        var input = uFrameKernel.Container.Resolve<InputService>();
        uFrameKernel.Container.Resolve<LevelRuleController>().enabled = false; // no win sequence in this bare kernel

        Engine.RunSeconds(10.5f);
        Assert.Equal((10, 10), (clock.GetLevelTime(), clock.GetLevelRealTime()));
        input.Push("pause"); // a window on top
        Engine.RunSeconds(5);
        input.Pop();
        Assert.Equal((10, 10), (clock.GetLevelTime(), clock.GetLevelRealTime()));
        Publish(new OnSpellStartedEvent { spellType = eSpellType.FREEZE_TIME });
        Engine.RunSeconds(5);
        Publish(new OnSpellStoppedEvent { spellType = eSpellType.FREEZE_TIME });
        Assert.Equal((10, 15), (clock.GetLevelTime(), clock.GetLevelRealTime()));

        Publish(new PushLevelTimeCmd { time = 4 });
        Publish(new PushScoreCmd { score = 7 });
        Assert.Equal(6, clock.GetLevelTime());
        Assert.Equal((1740, 7, 1747), (clock.GetTimePoints(), clock.GetResourcesPoints(), clock.GetAllPoints()));

        Publish(new LevelGameWin());
        Engine.RunSeconds(5);
        Assert.Equal((6, 15), (clock.GetLevelTime(), clock.GetLevelRealTime()));
    }

    [Fact]
    public void EachPartOfTheBestResultIsKeptOnItsOwn_ASkipKeepsIt()
    {
        var profile = new UserProfile("Anna");
        void Keep(int stars, int time, int points) => ScoreService.KeepBest(profile, 1, new ScoreData { starsCount = stars, time = time, pointsCount = points });
        (int, int, int) Kept() => (profile.GetStars(1), profile.GetTime(1), profile.GetScore(1));

        Keep(0, 200, 0);
        Assert.True(profile.IsLevelPassed(1)); // won without stars or points: passed all the same
        Assert.False(profile.IsLevelPassed(2));
        Assert.Equal((0, 200, 0), Kept());
        Keep(2, 100, 800);
        Assert.Equal((2, 100, 800), Kept());
        Keep(1, 90, 900); // fewer stars, but faster and more points
        Assert.Equal((2, 90, 900), Kept());
        Keep(3, 120, 500);
        Assert.Equal((3, 90, 900), Kept());
        Keep(0, 0, 0); // a skipped level
        Assert.Equal((3, 90, 900), Kept());
    }

    [Fact]
    public void TheBoardListsPassedProfilesByPointsThenTime_MarksTheCurrent_PadsToFive()
    {
        UserProfileManager manager = Saved(prefs);
        foreach (var (name, level, time, points) in new[] { ("Anna", 1, 100, 1200), ("Bob", 1, 120, 1500), ("Cid", 1, 70, 1200), ("Dan", 2, 50, 3000) })
        {
            manager.CreateProfile(name);
            ScoreService.KeepBest(manager.GetProfile(name), level, new ScoreData { starsCount = 1, time = time, pointsCount = points });
        }
        manager.SelectProfile(manager.GetProfile("Cid"));

        UILeaderboardWindow.sScoreRecord[] board = UILeaderboardWindow.GetScoreBoard(1);
        Assert.Equal(new[] { "Bob", "Cid", "Anna", "", "" }, board.Select(r => r.profile));
        Assert.Equal(new[] { 120, 70, 100, 0, 0 }, board.Select(r => r.time));
        Assert.Equal(new[] { 1500, 1200, 1200, 0, 0 }, board.Select(r => r.score));
        Assert.Equal(new[] { false, true, false, false, false }, board.Select(r => r.current));
    }
}
