/*
 * Runs level3 scripts, each on a fresh player, and reads positions, texts and FSM states out of
 * the log and its "show" snapshots, then boots level3 in this process to steer single characters,
 * FSMs, the dialogue and tutorial services, the sound pool and the hold hint directly. Start and
 * Intro are the prefixes most scripts share, so later commands meet a level with free input. The
 * in-process tests reset a character's brain and mover before steering it, so its own running
 * behaviour does not get in the way.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using GartaLin;
using GartaLin.Classes;
using GartaLin.Classes.Animals;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Thieves, ravens, walkers, ambient life, sound, hints, tutorial, dialogues, cutscenes and FSM actions on level3
/// (J24, J26, J34-J40), then the rules they rest on: the thief's target, the raven's hits against time, the animals' timing,
/// the guard's bell, the cleaner's animation events, FSM transitions on game events, dialogue nodes, the tutorial's input filter, the hint's shortfalls.</summary>
public class LifeTests : GameTest
{
    /// <summary>Briefing closed and the level started; the intro dialogue is up.</summary>
    const string Start = "wait 4; click Kernel/UICanvas/Core/ui-briefing-panel/main_container/close; wait 1; tap 0 0; wait 1; ";
    /// <summary>The three dialogue nodes tapped through, the tutorial's logs step (a worker goes) and its any-tap step.</summary>
    const string Intro = "tap 640 360; tap 640 360; tap 640 360; wait 1; tap Level/logs; wait 1; tap 0 0; ";
    /// <summary>
    /// The panel shown while an object is held; the hold tests read its header, texts and required
    /// counts from it.
    /// </summary>
    const string Hint = "Kernel/UICanvas/Life/ui-hint";
    /// <summary>The player's log of level3 ("; " parts the commands).</summary>
    static string Run(string commands)
    {
        // A new player per run keeps progress made in one script out of the next; it is disposed
        // once the log has been returned.
        using var player = new Player();
        return Play(player, 3, commands);
    }

    [Fact]
    public void J24_ATappedThiefTurnsHomeThenStealsTheFirewood_HitsDriveTheRavenOffTheBerries()
    {
        // The thief gets 8 s to set out before it is tapped, the three raven taps come in one go
        // while the raid is still running, and the closing 37 s give the thief time to set out
        // again and carry the firewood home.
        string[] shows = Shows(Run(Start + Intro + "wait 8; show Level/thief; tap Level/thief; wait 2; show Level/raven; "
            + "tap Level/raven; tap Level/raven; tap Level/raven; wait 2; show Level/thief; wait 3; show Level/raven; show Level/berries; "
            + "wait 37; show Level/firewood; show Level/thief; show Kernel/UICanvas/Orders/resource-manager/materials"));
        Assert.True(At(shows[1], "thief").x > 0.5f, shows[1]); // on its way to the firewood...
        Assert.Contains("steal (40, 30)", shows[2]); // the raven raids the ripe berries
        Assert.InRange(At(shows[3], "thief").x, 0, 1); // ...tapped, it ran home (where it soon sets out again)
        Vector2 raven = At(shows[4], "raven");
        Assert.True(raven.x < 0 || raven.x > 1280, shows[4]); // three hits and it flew off...
        Assert.Contains("ready (40, 22)", shows[5]); // ...empty-handed
        Assert.Contains("no active object Level/firewood", shows[6]); // the thief came back for the firewood...
        Assert.Equal(new Vector2(0, 10), At(shows[7], "thief")); // ...and ran home with it
        Assert.Contains("Text (80, 690) \"3\"", shows[8]); // only the logs' 3 got home
    }

    [Fact]
    public void J26_WalkersReachTheirMarks_TheCleanerClearsTheStone_TheGuardGoesOnAtTheBell_TheBruteBreaksTheFence()
    {
        // The bell is rung as soon as it can be ordered: the guard already waits at the fallen tree.
        string log = Run("wait 1; show Level/fence; " + Start + Intro + "show Level/guard; tap Level/bell; wait 12; show Level/fence; wait 26; "
            + "show Level/guard; show Level/fallen-tree; show Level/cleaner; show Level/stone; show Level/traveller; show Level/brute; "
            + "show Kernel/UICanvas/Goals/goals-panel");
        // Shows cuts the log at each "show", so shows[0] is everything before the first snapshot
        // and shows[n] the nth; here shows[1] is the fence taken before the level started.
        string[] shows = Shows(log);
        Assert.Contains("whole", shows[1]);
        Assert.Equal(new Vector2(20, 60), At(shows[2], "guard")); // waits at the fallen tree for the bell
        Assert.Contains("broken", shows[3]);
        Assert.Equal(new Vector2(50, 60), At(shows[4], "guard")); // the bell's order came: it cleared the tree and went on
        Assert.Contains("no active object Level/fallen-tree", shows[5]);
        Assert.Equal(new Vector2(50, 40), At(shows[6], "cleaner"));
        Assert.Contains("no active object Level/stone", shows[7]);
        Assert.Equal(new Vector2(70, 40), At(shows[8], "traveller"));
        Assert.Contains("FSM traveller: state arrived", log); // PATH_REACHED...
        Assert.Contains("no active object Level/brute", shows[9]); // broke the fence and left
        Assert.DoesNotContain("See the traveller to the well", shows[10]); // ...and the traveller's goal event came
    }

    [Fact]
    public void J34_HoldingShowsTheHint_ArrowsAndMarkersPoint_TheWorkFxStopsWithTheWork()
    {
        // Each "hold ... 1" keeps a touch on the object for a second to bring up its hint; the
        // 15.5 s wait lands while a worker is at the logs and the further 4 s after he is done.
        string[] shows = Shows(Run(Start + Intro + "hold Level/firewood 1; show " + Hint + "; hold Level/fence 1; show " + Hint + "; "
            + "show Kernel/Life/prototypes; wait 15.5; show Kernel/Life/fx; wait 4; show Kernel/Life/fx"));
        Assert.Contains("header (190, 7) \"Firewood\"", shows[1]); // kept 40 px inside the screen
        Assert.Contains("\"Dry firewood. Thieves go for it first.\"", shows[1]);
        Assert.Contains("produce-text (190, 7) \"Gives:\"", shows[1]);
        Assert.DoesNotContain("require", shows[1]);
        Assert.Contains("header (190, 82) \"Fence\"", shows[2]);
        Assert.Contains("require-text (190, 82) \"Needs:\"", shows[2]);
        Assert.Contains("count (190, 82) \"1\"", shows[2]);
        Assert.Contains("arrow(Clone) (5, 65)", shows[3]); // the bell is highlighted
        // The three attention markers are checked one by one, so their order in the snapshot does
        // not matter.
        foreach (string goal in new[] { "(20, 28)", "(-3, 38)", "(-10, 23)" }) Assert.Contains("attention(Clone) " + goal, shows[3]);
        Assert.Contains("fx-progress(Clone) (30, 12)", shows[4]); // a worker at the logs
        Assert.DoesNotContain("fx-progress", shows[5]); // done
    }

    [Fact]
    public void J35_ATutorialStepHolesItsTargetAndTakesOnlyItsTap_WithTheOptionOffItDoesNotShow()
    {
        const string Window = "Kernel/UICanvas/Life/tutorial-window";
        // Taps through the intro dialogue only, leaving out Intro's tutorial steps, so the logs'
        // step is still up when the script goes on.
        const string Dialogue = "tap 640 360; tap 640 360; tap 640 360; wait 1; ";
        // The firewood is tapped before the logs to check the step's filter; the last tap, at
        // (300, 300), hits no object, which is enough to end the second, any-tap step.
        string[] shows = Shows(Run(Start + Dialogue + "show " + Window + "; show Kernel/Life/prototypes; tap Level/firewood; wait 1; "
            + "show Kernel/Orders/prototypes; tap Level/logs; wait 1; show Kernel/Orders/prototypes; show " + Window + "; tap 300 300; wait 1"));
        // shows[0] holds the log up to the first snapshot, where the first tutorial step logged
        // its hole.
        Assert.Contains("Show hole!", shows[0]);
        Assert.Contains("Text (240, 12) \"Tap the logs to send a worker.\"", shows[1]);
        Assert.Contains("arrow(Clone) (30, 12)", shows[2]);
        Assert.DoesNotContain("(20, 7)", shows[3]); // the firewood's tap did not get through
        Assert.Contains("FSM story: state pause", shows[3]); // the logs' tap ended the step...
        Assert.Contains("task-marker(Clone) (30, 12)", shows[4]); // ...and ordered them
        Assert.Contains("\"Ravens steal ripe berries. Tap anywhere to go on.\"", shows[5]);
        Assert.Contains("FSM story: state done", shows[5]); // any tap ended the second

        // The second run switches the Tutorial option off through the pause menu before the
        // dialogue ends; "set" turns the toggle off and Apply keeps it, so the story's tutorial
        // steps later find the option off.
        string[] off = Shows(Run(Start + "click Kernel/UICanvas/Core/ui-menu-button; wait 1; click Kernel/UICanvas/Core/ui-pause-panel/options; "
            + "set Kernel/UICanvas/OptionsWindow/window/Tutorial false; click Kernel/UICanvas/OptionsWindow/window/Apply; "
            + "click Kernel/UICanvas/Core/ui-pause-panel/continue; wait 1; " + Dialogue + "show Kernel/UICanvas/Life; tap Level/firewood; wait 1; "
            + "show Kernel/Orders/prototypes"));
        // The story FSM still enters its tutorial-logs state with the option off; only the hole
        // and the tutorial window are left out.
        Assert.Contains("FSM story: state tutorial-logs", off[0]);
        Assert.DoesNotContain("Show hole!", off[0]);
        Assert.DoesNotContain("tutorial-window", off[1]);
        Assert.Contains("task-marker(Clone) (20, 7)", off[2]); // nothing filters the taps
    }

    [Fact]
    public void J36_TheDialogueShowsItsNodesInTurnWhileTheClockHides_TheLastTapClosesIt()
    {
        const string Panel = "Kernel/UICanvas/Life/dialogues-panel";
        const string Clock = "Kernel/UICanvas/Goals/level-time-panel";
        // Taps at the screen's centre move the dialogue on; the snapshots follow its three nodes,
        // then the panel and the clock after the last tap.
        string[] shows = Shows(Run(Start + "show " + Panel + "; show " + Clock + "; tap 640 360; show " + Panel + "; tap 640 360; show " + Panel
            + "; tap 640 360; show " + Panel + "; show " + Clock));
        Assert.Contains("dialogue-0 (640, 360)", shows[1]);
        Assert.Contains("\"Someone has been taking our berries at night.\"", shows[1]);
        Assert.Contains("no active object " + Clock, shows[2]);
        Assert.Contains("dialogue-1 (640, 360)", shows[3]); // the elder speaks from the other side
        Assert.Contains("\"Thieves from the woods, and the ravens help themselves too. Chase them off!\"", shows[3]);
        // The third node is back on the dialogue-0 side, and the other side's panel is off.
        Assert.Contains("dialogue-0 (640, 360)", shows[4]);
        Assert.DoesNotContain("dialogue-1", shows[4]);
        Assert.Contains("FSM story: state tutorial-logs", shows[4]); // DIALOGUE_CLOSED
        Assert.Contains("no active object " + Panel, shows[5]);
        Assert.Contains("time (120, 680)", shows[6]);
    }

    [Fact]
    public void J37_CutscenesGatherTheHeroesBehindTheBars_TheShamansWorkersAct_TheFinalOneDrivesTheSledgeAway()
    {
        // The shaman is tapped twice: the first tap lands inside the night cutscene, where taps
        // wait, and must put no order into shows[1]; the second comes after the bars have gone and
        // sends the two workers. The 28 s after "console win" leave time for the final cutscene.
        string[] shows = Shows(Run(Start + Intro + "wait 28; tap Level/shaman; wait 1; show Kernel/Orders/prototypes; show Kernel/UICanvas/Life; wait 8; "
            + "show Kernel/UICanvas/Life; show Level/hero; show Level/tmeric; tap Level/shaman; wait 16; show Level/root; show Level/shaman-gold; "
            + "show Level/cup-left-thrown; show Level/cup-left; show Kernel/UICanvas/Goals/goals-panel; console win; wait 28; show Level/deer-sledge"));
        // Night falls: the heroes gather at the bonfire between the bars, and taps wait.
        Assert.DoesNotContain("(-10, 23)", shows[1]);
        Assert.Contains("cutscene-top (640, 670)", shows[2]);
        Assert.Contains("cutscene-bottom (640, 50)", shows[2]);
        Assert.Contains("FSM bonfire: state lit", shows[2]);
        Assert.Contains("cutscene-top (640, 770)", shows[3]);
        Assert.Equal(new Vector2(-2, 35), At(shows[4], "hero"));
        Assert.Equal(new Vector2(2, 35), At(shows[5], "tmeric"));
        // Taps are back: two workers take the shaman's cups and work them.
        Assert.Contains("worker(Clone) (-14, 20)", shows[6]);
        Assert.Contains("worker(Clone) (-6, 20)", shows[6]);
        Assert.Contains("shaman-gold (-10, 18)", shows[7]);
        Assert.Contains("cup-left-thrown (-16, 16)", shows[8]);
        Assert.Contains("no active object Level/cup-left", shows[9]);
        Assert.DoesNotContain("Light the bonfire at night", shows[10]); // its goal event came
        Assert.True(At(shows[11], "deer-sledge").x > 0, shows[11]); // the heroes boarded and it drives off
    }

    [Fact]
    public void J38_TheCouriersFsmEnablesDisablesWalksUnroofsRepairsAndReports()
    {
        // The signpost is tapped while still locked and the shed held for its hint; from 24.5 s on
        // the fx is sampled every half second, since the frame its stars appear on is not fixed.
        string[] shows = Shows(Run(Start + Intro + "tap Level/signpost; wait 1; show Kernel/Orders/prototypes; hold Level/shed 1; show " + Hint
            + "; wait 24.5; show Kernel/Life/fx; wait 0.5; show Kernel/Life/fx; wait 0.5; show Kernel/Life/fx; wait 0.5; show Kernel/Life/fx; wait 1; "
            + "show Level/courier; show Level/roof; show Level/roof-2; show Level/fence; show Kernel/UICanvas/Orders/float-resources; show Kernel/Life/fx; "
            + "wait 3; show Kernel/UICanvas/Goals/goals-panel"));
        Assert.DoesNotContain("(75, 30)", shows[1]); // the signpost is locked
        Assert.Contains("header (190, 30) \"Shed\"", shows[2]); // the shed is on
        // Any one of the four half-second samples may hold the stars at the courier's spot, (100,
        // 10).
        Assert.Contains(shows.Skip(3).Take(4), s => s.Contains("fx-stars(Clone) (100, 10)"));
        Assert.Equal(new Vector2(100, 10), At(shows[7], "courier"));
        Assert.Contains("no active object Level/roof", shows[8]);
        Assert.Contains("no active object Level/roof-2", shows[9]);
        Assert.Contains("whole", shows[10]);
        Assert.Contains("\"The courier has arrived!\"", shows[11]);
        Assert.DoesNotContain("fx-stars", shows[12]);
        Assert.DoesNotContain("Meet the courier", shows[13]); // the quest event came
        Assert.Contains("Ring the bell", shows[13]);
    }

    [Fact]
    public void J39_SoundsPlayByName_AmbientLoopsStartWithTheLevel_BackgroundSoundsNowAndThen_MusicAtTheWin()
    {
        string log = Run(Start + Intro + "wait 24; console win; wait 3");
        // The log is split at the echo of the first "tap 0 0", Start's starting tap, so the
        // ambient loops can be checked to start with the level and not before.
        string before = log.Substring(0, log.IndexOf("> tap 0 0")), after = log.Substring(log.IndexOf("> tap 0 0"));
        Assert.DoesNotContain("Sound ambient_river", before);
        Assert.Contains("Sound ambient_river (loop)", after);
        Assert.Contains("Sound ambient_fire (loop)", after);
        // These sounds need only be logged somewhere in the run with a position; before or after
        // the start is not checked.
        foreach (string name in new[] { "explosion_3", "tutorial_step", "tutorial_done", "footsteps", "put_resource" })
            Assert.Contains("Sound " + name + " at", log);
        // One of the background sounds, rooster or dog, must have played after the start.
        Assert.Matches("Sound bg_(rooster|dog) at", after);
        Assert.True(Regex.Matches(log, "Sound track_win at").Count >= 2, log); // the win's playlist goes round
    }

    [Fact]
    public void J40_TheGoatWandersItsPatch_TheCowStays_TheGullCrosses_TheNightFsmSteps()
    {
        string commands = Start;
        // Twelve one-second snapshots of the goat, the cow and the gull, then 20 s more so the
        // night FSM passes its later states.
        for (int i = 0; i < 12; i++) commands += "wait 1; show Level/goat; show Level/cow; show Level/seagull; ";
        string log = Run(commands + "wait 20");
        string[] shows = Shows(log);
        // Snapshots are picked by the object they start with; every goat position must lie inside
        // its patch, x 15 to 25 and y 98 to 102, and the goat must be seen in more than one place.
        var goat = shows.Where(s => s.StartsWith(" Level/goat")).Select(s => At(s, "goat")).ToArray();
        Assert.All(goat, p => Assert.True(p.x >= 15 && p.x <= 25 && p.y >= 98 && p.y <= 102, p.ToString()));
        Assert.True(goat.Distinct().Count() > 1);
        Assert.All(shows.Where(s => s.StartsWith(" Level/cow")), s => Assert.Equal(new Vector2(40, 100), At(s, "cow")));
        var gull = shows.Where(s => s.StartsWith(" Level/seagull")).Select(s => At(s, "seagull")).ToArray();
        Assert.Contains(gull, p => p.x > -200 && p.x < 1500); // flying over...
        Assert.Contains(gull, p => p.x == -10000); // ...and waiting off screen
        Assert.True(log.IndexOf("FSM night: state evening") < log.IndexOf("FSM night: state night"), log);
        Assert.Contains("FSM night: state bonfire", log);
    }

    [Fact]
    public void TheShamansRiteFreesItsWorkers_TheBellIsOrderedAfterIt_AndTheLevelIsWon()
    {
        const string Goals = "Kernel/UICanvas/Goals";
        string log = Run(Start + Intro + "tap Level/shaman; wait 40; show " + Goals + "; tap Level/bell; wait 60; show " + Goals);
        string[] shows = Shows(log);
        Assert.Contains("Help the shaman", shows[1]);
        // Only the log after the bell's tap is searched, so the gather state must come from this
        // order and not from anything earlier.
        Assert.Contains("FSM bell: state gather", log.Substring(log.IndexOf("> tap Level/bell")));
        Assert.DoesNotContain("goal(Clone)", shows[2]); // every goal done: the level is won and its clock stopped
        Assert.Contains("time (120, 680) \"01:36\"", shows[2]);
    }

    [Fact]
    public void TheDayRunsDown_WhenItIsOverTheLevelIsLost()
    {
        const string Panel = "Kernel/UICanvas/Goals/level-time-panel";
        // The first snapshot comes right after the intro; 116 s later the day has not run out and
        // 4 s after that it has, so the lose panel appears between the second and third WinLose
        // snapshots.
        string[] shows = Shows(Run(Start + Intro + "show " + Panel + "; wait 116; show Kernel/UICanvas/WinLose; wait 4; show Kernel/UICanvas/WinLose; show " + Panel));
        Assert.Contains("time (120, 600) \"01:58\"", shows[1]); // the day: 120 s
        Assert.DoesNotContain("ui-lose-panel", shows[2]);
        Assert.Contains("\"Time is up! You can still finish the level, but without stars.\"", shows[3]);
        Assert.Contains("time (120, 600) \"00:00\"", shows[4]);
        Assert.Contains("time (120, 680) \"02:00\"", shows[4]); // before the last star time, 180 s
    }

    // ---- the rules, in this process on the real level

    [Fact]
    public void TheGuardGoesOnAtTheBellEvenWhenItRingsBeforeHeReachesTheTree()
    {
        // Boots level3 in this process and runs Start on it.
        Boot(3, Start);
        var guard = Find<CharacterPathCleanerByMessage>("Level/guard");
        // Dropping his queued tasks and path first means only the OnPathLoaded call below sets him
        // walking.
        guard.brain.Reset();
        guard.mover.Clear();
        guard.OnPathLoaded(); // he sets out for the fallen tree once more...
        // The bell is ordered before he reaches the tree; TryPushTask must accept it, and the
        // order must still move him on once he gets there.
        Assert.True(Service<TaskService>().TryPushTask(Find<ResourceMapEntity>("Level/bell"))); // ...and the bell is ordered first
        Engine.RunSeconds(40);
        // After 40 s he stands within 0.01 of (50, 60), his mark past the tree, and the tree
        // itself is gone.
        Assert.True(Vector2.Distance(new Vector2(50, 60), guard.transform.position) < 0.01f, guard.transform.position.ToString());
        Assert.Null(GameObject.Find("Level/fallen-tree"));
    }

    [Fact]
    public void TheCleanerTakesAnAnimationEventBeforeHisFirstStone_AndStillClearsIt()
    {
        Boot(3, "wait 1");
        // The "hit" event comes before he has any stone; 40 s later the stone must still be
        // cleared, so the early event must not stop his work.
        Find<CharacterPathCleaner>("Level/cleaner").OnAnimatorEvent("hit"); // no stone to pass it to yet
        Engine.RunSeconds(40);
        Assert.Null(GameObject.Find("Level/stone"));
    }

    [Fact]
    public void TheThiefGoesForTheFirstTargetThatIsOnWithAClearWay_AndStealsItUnlessAWorkerWorksIt()
    {
        Boot(3, Start);
        var thief = Find<Thief>("Level/thief");
        var shed = Find<ResourceMapEntity>("Level/shed");
        var firewood = Find<ResourceMapEntity>("Level/firewood");
        var logs = Find<ResourceMapEntity>("Level/logs");
        // The thief's own plans are dropped and it is set free at (-10, 10) with three targets in
        // this order; with the firewood off and the stone blocking the shed's way, the first
        // target that is on with a clear way is the logs.
        thief.brain.Reset();
        thief.mover.Clear();
        thief.transform.position = new Vector3(-10, 10, 0);
        thief.state = Thief.eState.FREE;
        thief.targets = new[] { shed, firewood, logs };
        firewood.ToggleEnabled(false);
        Assert.False(thief.CheckPathForTarget(shed)); // the stone still blocks the way
        Assert.True(thief.CheckPathForTarget(logs));

        Engine.RunSeconds(48); // it looks within 5 s and walks 40
        Assert.False(logs.gameObject.activeSelf);
        Assert.True(shed.gameObject.activeSelf && firewood.gameObject.activeSelf);
        // The logs were taken, not worked, so no materials reached the stock.
        Assert.Equal(0, Service<ResourceManager>().GetCount(Resource.eType.MATERIALS));

        // With a worker at work on the firewood the thief gets there and leaves it.
        firewood.ToggleEnabled(true);
        // Back on, the firewood is ordered and the test waits until the worker's task on it is
        // running.
        var tasks = Service<TaskService>();
        Assert.True(tasks.TryPushTask(firewood));
        RunUntil(() => tasks.GetTaskForTarget(firewood).status == Task.eTaskStatus.RUNNING, 50);
        thief.brain.Reset();
        thief.mover.Clear();
        // The thief is placed at the firewood's first entry point and sent at it directly, so it
        // arrives while the worker is at work.
        thief.transform.position = firewood.GetEntryPoint(0);
        thief.StartTarget(firewood);
        Engine.RunSeconds(0.5f);
        // Half a second after it arrives the worker's task is still running; 30 s later 2
        // materials are in the stock, so the firewood was worked rather than stolen.
        Assert.Equal(Task.eTaskStatus.RUNNING, tasks.GetTaskForTarget(firewood).status);
        Engine.RunSeconds(30);
        Assert.Equal(2, Service<ResourceManager>().GetCount(Resource.eType.MATERIALS));
    }

    [Fact]
    public void TheRavenTakesItsTargetWhenTheTimeRunsOutBeforeEnoughHits_EnoughHitsDriveItOff()
    {
        Boot(3, Start);
        var raven = Find<RavenBird>("Level/raven");
        var berries = Find<ResourceRestoreable>("Level/berries");
        // A raid of 2 s against 3 hits, a hit every 1.2 s; each hit's animation holds the clock.
        bool Raid(int hits)
        {
            // Each raid starts from the same setup: the raven aimed at the berries, the berries
            // marked as being stolen, the raven at their raven spot, and a RavenStealing task for
            // 2 s and 3 hits.
            raven.currentTarget = berries;
            berries.SetStealing(true);
            raven.transform.position = berries.GetRavenPosition();
            raven.brain.PushTask(new GartaLin.Classes.AnimalActions.RavenStealing(2f, 3));
            for (int i = 0; i < hits; i++)
            {
                Engine.RunSeconds(1.2f);
                raven.OnInputDown();
            }
            // Frames run until the raven's brain is empty, at most 1000, and the raid must leave
            // it without a target; the result is true when the berries have no work left, that is,
            // when they were stolen.
            for (int i = 0; i < 1000 && raven.brain.GetTaskCount() > 0; i++) Engine.Frame();
            Assert.Null(raven.currentTarget);
            return !berries.IsWorkAvailable();
        }

        // Three hits reach the count before the 2 s are up, so the berries keep their work.
        Assert.False(Raid(3));
        Assert.False(Raid(4)); // a fourth hit changes nothing
        Assert.True(Raid(2)); // 0.9 s of its 2 s stolen between hits, the rest after
    }

    [Fact]
    public void TheCowIdlesEveryTwoToFourSecondsAndAtATap_TheGoatRestsAsLongBeforeEachWalkInItsPatch()
    {
        Boot(3, Start);
        var cow = Find<Animator>("Level/cow");
        Transform goat = GameObject.Find("Level/goat").transform;
        // Idles are recorded as the times the cow's idle flag is seen set, rests as the lengths of
        // the goat's still spells.
        var idles = new System.Collections.Generic.List<float>();
        var rests = new System.Collections.Generic.List<float>();
        Vector2 last = goat.position;
        float still = -100; // the first rest started before we looked
        // Clearing the flag before the loop and after each read makes every idle show up as a
        // freshly set flag.
        cow.SetBool("idle", false);
        // 1800 frames, each checking the cow's flag and the goat's position against its patch.
        for (int frame = 0; frame < 30 * 60; frame++)
        {
            Engine.Frame();
            if (cow.GetBool("idle"))
            {
                idles.Add(Time.time);
                Assert.InRange(cow.GetFloat("idle_idx"), 0, 1);
                cow.SetBool("idle", false);
            }
            Vector2 p = goat.position;
            Assert.True(p.x >= 15 && p.x <= 25 && p.y >= 98 && p.y <= 102, p.ToString());
            // A rest is recorded only when the goat moves after a positive still time; the first
            // one, starting at -100, stays below zero unless the goat stands still for 100 s, so
            // that partial rest is dropped.
            if (p == last) still += Engine.FrameTime;
            else if (still > 0) { rests.Add(still); still = 0; }
            else still = 0;
            last = p;
        }
        Assert.True(idles.Count >= 6, string.Join(", ", idles));
        // Each gap between two idles must lie between 2 and 4 s, with 0.02 s of slack for frame
        // steps.
        Assert.All(idles.Zip(idles.Skip(1), (a, b) => b - a), gap => Assert.InRange(gap, 2f - 0.02f, 4f + 0.02f));
        Assert.NotEmpty(rests);
        Assert.All(rests, rest => Assert.InRange(rest, 2f - 0.02f, 4f + 0.02f));

        // A tap on the cow sets the idle flag within one frame, outside its timer.
        Find<GartaLin.Classes.Animals.BaseAnimal>("Level/cow").OnInputDown();
        Engine.Frame();
        Assert.True(cow.GetBool("idle"));
    }

    [Fact]
    public void GameEventsMoveTheFsmsAlongTheirTransitionsOnly_TheNightsWaitsDarkenTheCameraInTwoSteps()
    {
        Boot(3, Start);
        // Reads the active state of the FSM on the object at the given path.
        string State(string path) { return Find<PlayMakerFSM>(path).ActiveStateName; }
        Assert.Equal("dialogue", State("Level/story")); // ON_GAME_STARTED
        Assert.Equal("lock", State("Level/signpost"));
        PlayMakerFSM.BroadcastEvent("ON_TUTORIAL_COMPLETE"); // not a way out of the dialogue
        Assert.Equal("dialogue", State("Level/story"));
        Assert.Equal("idle", State("Level/bell"));

        // Completing the bell's task in place sends ON_RESOURCE_TASK_FINISHED, which moves the
        // bell from idle to gather.
        Find<ResourceMapEntity>("Level/bell").SimulateTaskComplete(); // ON_RESOURCE_TASK_FINISHED
        Assert.Equal("gather", State("Level/bell"));
        Assert.False(Service<InputService>().enabled); // its message started the altar's cutscene

        Assert.Equal("dusk", State("Level/night"));
        // The night FSM is checked every 15 s, from dusk to late and then to bonfire, while the
        // camera's NightEffect brightness drops to 0.8 and then 0.6, compared to three decimals.
        Engine.RunSeconds(15);
        Assert.Equal("late", State("Level/night")); // a Wait's FINISHED, the message, FINISHED again
        Assert.Equal(0.8f, Camera.main.GetComponent<NightEffect>().brightness, 3);
        Engine.RunSeconds(15);
        Assert.Equal("bonfire", State("Level/night"));
        Assert.Equal(0.6f, Camera.main.GetComponent<NightEffect>().brightness, 3);
    }

    [Fact]
    public void TheCouriersTimedActionsWaitTheirTimeAtEachEntry_ARoofWithoutARendererDoesNotHoldItsState()
    {
        Boot(3, Start);
        // The object is kept inactive while its FSM is built, so the FSM starts only once all four
        // states are set.
        var timed = new GameObject("timed");
        timed.SetActive(false);
        var fsm = timed.AddComponent<PlayMakerFSM>();
        // Builds a state with one transition on the given event to the given state, running the
        // given actions.
        HutongGames.PlayMaker.FsmState State(string name, string ev, string to, params HutongGames.PlayMaker.FsmStateAction[] actions)
        {
            var state = new HutongGames.PlayMaker.FsmState { name = name, transitions = { new HutongGames.PlayMaker.FsmTransition { eventName = ev, toState = to } } };
            state.actions.AddRange(actions);
            return state;
        }
        var roof = new HutongGames.PlayMaker.Actions.FSM_RemoveRoofByTime();
        roof.fsmGameObject.Value = timed; // no SpriteRenderer
        var fx = new FSM_PlayFXByTime();
        (fx.go.Value, fx.time.Value, fx.fxName.Value) = (GameObject.Find("Level/courier"), 1, "fx-stars");
        var repair = new Fsm_ChangeStateByTime();
        (repair.go.Value, repair.time.Value) = (timed, 1);
        // The states run roof, fx, repair and idle in turn on FINISHED; AGAIN sends idle back to
        // fx.
        fsm.states = new System.Collections.Generic.List<HutongGames.PlayMaker.FsmState>
            { State("roof", "FINISHED", "fx", roof), State("fx", "FINISHED", "repair", fx), State("repair", "FINISHED", "idle", repair), State("idle", "AGAIN", "fx") };
        timed.SetActive(true);
        // Without a renderer the roof step finishes at once, so at 0.1 s the FSM is already in fx;
        // fx and repair take a second each, so by 2.3 s it is idle.
        Engine.RunSeconds(0.1f);
        Assert.Equal("fx", fsm.ActiveStateName);
        Engine.RunSeconds(2.2f);
        Assert.Equal("idle", fsm.ActiveStateName);

        fsm.SendEvent("AGAIN"); // entered again: each waits its whole second once more
        // Entered again, fx still runs at 0.5 s and repair at 1.5 s, and idle comes only after 2.5
        // s, so neither step counts its earlier run.
        Engine.RunSeconds(0.5f);
        Assert.Equal("fx", fsm.ActiveStateName);
        Engine.RunSeconds(1);
        Assert.Equal("repair", fsm.ActiveStateName);
        Engine.RunSeconds(1);
        Assert.Equal("idle", fsm.ActiveStateName);
    }

    [Fact]
    public void ASoundBackInThePoolLeavesTheOnesStillPlayingInIt()
    {
        Boot("wait 8");
        SoundManager sounds = SoundManager.GetInstance();
        // One sound and one looped sound are taken from the pool; the first is stopped and given a
        // frame to go back.
        var first = sounds.PlaySound("put_resource");
        var second = sounds.PlaySound("ambient_river", true);
        first.Stop();
        Engine.Frame(); // the first goes back to the pool
        sounds.poolManager.Clear();
        Engine.Frame();
        // Clearing the pool destroys both, and Unity's overloaded == reports a destroyed object as
        // null.
        Assert.True(first == null && second == null); // the pool held both, and cleared both
    }

    [Fact]
    public void ADialogueNodeIsIconTextAndPanel_NodesOfAnotherShapeAreSkipped()
    {
        // Boots with the intro dialogue tapped through, so the dialogue frame is free for the
        // test's own dialogue.
        Boot(3, Start + "tap 640 360; tap 640 360; tap 640 360");
        IniDataAcessor table = ConfigDatabase.instance.GetTable("dialogues");
        table.AddNewSection("life_test");
        // A node is written as icon, text key and panel index parted by colons; node_1 has two
        // parts and node_3 four, so only node_0 and node_2 are shown.
        table.SetParam("life_test", "node_0", "elder:dialogue.level3_intro.1:1");
        table.SetParam("life_test", "node_1", "hero:no panel");
        table.SetParam("life_test", "node_2", "hero:tutorial.level3.logs:0");
        table.SetParam("life_test", "node_3", "hero:a:b:0");
        try
        {
            Service<DialogueService>().ShowDialogue("life_test");
            var panel = GameObject.Find("Kernel/UICanvas/Life/dialogues-panel");
            Assert.Equal("dialogue", Service<InputService>().GetCurrentFrame());
            // node_0's panel index 1 puts it on dialogue-1, with dialogue-0 off.
            Assert.False(panel.transform.Find("dialogue-0").gameObject.activeSelf);
            Assert.Equal("Thieves from the woods, and the ravens help themselves too. Chase them off!", panel.transform.Find("dialogue-1/back/Text").GetComponent<Text>().text);
            Assert.Equal("elder", panel.transform.Find("dialogue-1/icon/Image").GetComponent<Image>().sprite.name);

            // Program.Run feeds one command in this process; the tap moves on to node_2 on
            // dialogue-0.
            Program.Run("tap 640 360");
            Assert.True(panel.transform.Find("dialogue-0").gameObject.activeSelf);
            Assert.Equal("Tap the logs to send a worker.", panel.transform.Find("dialogue-0/back/Text").GetComponent<Text>().text);
            Assert.Equal("hero", panel.transform.Find("dialogue-0/icon/Image").GetComponent<Image>().sprite.name);

            Program.Run("tap 640 360");
            Assert.False(panel.activeSelf); // two nodes in all
            // After the last node the dialogue frame is gone and the input stack is empty again.
            Assert.Null(Service<InputService>().GetCurrentFrame());
        }
        finally
        {
            // The section is removed even when an assert fails, so the shared dialogues table
            // keeps no test nodes afterwards.
            table.RemoveSection("life_test");
        }
    }

    [Fact]
    public void ATutorialStepLetsOnlyItsTargetsTapThrough_AnAnyKeyStepEndsOnAnyTap_NoneShowsOnAnOrderedTargetOrWithTheOptionOff()
    {
        Boot(3, Start + Intro);
        var tutorial = Service<NewTutorialService>();
        var input = Service<InputService>();
        var tasks = Service<TaskService>();
        var firewood = Find<ResourceMapEntity>("Level/firewood");
        var shed = Find<ResourceMapEntity>("Level/shed");
        // A listener FSM goes from a to b on ON_TUTORIAL_COMPLETE, showing when a step's
        // completion is broadcast; it is built inactive, then activated and given a frame to
        // start.
        var listening = new GameObject("listener");
        listening.SetActive(false);
        var listener = listening.AddComponent<PlayMakerFSM>();
        listener.states = new System.Collections.Generic.List<HutongGames.PlayMaker.FsmState>
        {
            new HutongGames.PlayMaker.FsmState { name = "a", transitions = { new HutongGames.PlayMaker.FsmTransition { eventName = "ON_TUTORIAL_COMPLETE", toState = "b" } } },
            new HutongGames.PlayMaker.FsmState { name = "b" },
        };
        listening.SetActive(true);
        Engine.Frame();

        tutorial.ShowTutorial(new TutorialTargetResourceMapEntity(firewood, "tutorial.level3.logs"), NewTutorialService.eTutorialType.OBJECT);
        // An object step sets the input filter to its target's object.
        Assert.Same(firewood.gameObject, input.filter);
        Program.Run("tap Level/shed");
        Assert.Null(tasks.GetTaskForTarget(shed)); // filtered out
        Assert.NotNull(tutorial.currentTarget);
        Program.Run("tap 300 300");
        Assert.NotNull(tutorial.currentTarget); // an empty tap does not end an object's step
        Assert.Equal("a", listener.ActiveStateName);
        // Tapping the target ends the step, clears the filter, lets the tap order the firewood and
        // broadcasts the completion.
        Program.Run("tap Level/firewood");
        Assert.Null(tutorial.currentTarget);
        Assert.Null(input.filter);
        Assert.NotNull(tasks.GetTaskForTarget(firewood)); // the target's tap went through
        Assert.Equal("b", listener.ActiveStateName);

        tutorial.ShowTutorial(new TutorialTargetResourceMapEntity(shed, "tutorial.level3.anykey"), NewTutorialService.eTutorialType.ANYKEY);
        Program.Run("tap Level/fence"); // another object: an empty tap to the filter
        Assert.Null(tutorial.currentTarget);
        Assert.Null(tasks.GetTaskForTarget(Find<ResourceMapEntity>("Level/fence")));

        tutorial.ShowTutorial(new TutorialTargetResourceMapEntity(firewood, "tutorial.level3.logs"), NewTutorialService.eTutorialType.OBJECT);
        Assert.Null(tutorial.currentTarget); // it has an order already
        OptionsManager.Tutorial = false;
        // With the Tutorial option off an any-key step does not show either, and no filter is set.
        tutorial.ShowTutorial(new TutorialTargetResourceMapEntity(shed, "tutorial.level3.anykey"), NewTutorialService.eTutorialType.ANYKEY);
        Assert.Null(tutorial.currentTarget);
        Assert.Null(input.filter);
    }

    [Fact]
    public void AHeldObjectHasTheHintAndAnOutlineTillLetGo_TheHintMarksWhatIsShortInRedAndRedrawsWhenTheStockChanges()
    {
        Boot(3, Start + Intro);
        var fence = Find<ResourceMapEntity>("Level/fence");
        Vector2 at = fence.transform.position;
        // A Began touch, 40 Stationary frames and a last frame make a hold long enough to bring up
        // the hint and the outline.
        Input.Feed(new Touch { position = at, phase = TouchPhase.Began }, null);
        for (int i = 0; i < 40; i++)
        {
            Engine.Frame();
            Input.Feed(new Touch { position = at, phase = TouchPhase.Stationary }, null);
        }
        Engine.Frame();
        var outline = GameObject.Find("Kernel/Life/prototypes/outline-hint(Clone)");
        Assert.Equal(fence.GetOutlineHintPosition(), outline.transform.position);
        Assert.Equal("outline-medium-unavailable", outline.GetComponent<SpriteRenderer>().sprite.name); // no materials for it
        // The slot for the fence's one required material is read by its path; its count is red
        // while the stock lacks it.
        Text count = GameObject.Find("Kernel/UICanvas/Life/ui-hint/container/require/slot-0/count").GetComponent<Text>();
        Assert.Equal("1", count.text);
        Assert.Equal(Color.red, count.color);
        // Pushing one material clears the red and popping it brings it back, so the hint redraws
        // on each stock change.
        Publish(new PushResourcesCmd { resources = new[] { new Resource(Resource.eType.MATERIALS, 1) } });
        Assert.NotEqual(Color.red, count.color);
        Publish(new PopResourcesCmd { resources = new[] { new Resource(Resource.eType.MATERIALS, 1) } });
        Assert.Equal(Color.red, count.color);

        // Ending the touch and then feeding no touch lets go, and the outline is gone.
        Input.Feed(new Touch { position = at, phase = TouchPhase.Ended }, null);
        Engine.Frame();
        Input.Feed(null, null);
        Assert.Null(GameObject.Find("Kernel/Life/prototypes/outline-hint(Clone)"));
    }
}
