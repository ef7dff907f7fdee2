/*
 * Checks level2's buildings, production, traders, special objects and spells in two ways. The J
 * tests run a fresh Player through Start plus their own commands and cut the log with Shows:
 * shows[0] is whatever comes before the first "show", and shows[n] is the n-th show's listing,
 * with each object's position and quoted text. The rule tests boot the level in this process
 * through GameTest. They push commands and events, reach services by type, advance time with
 * RunSeconds or RunUntil, and assert on game state directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GartaLin;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Services;
using uFrame.Kernel;
using UnityEngine;
using Xunit;

/// <summary>Buildings, production, the radio tower, traders, special objects and spells on level2 (J17-J21, J32),
/// then the rules they rest on: build cost and level cap, a house's workers at load, the production cycle, spell thresholds and timing,
/// each spell's effect, the bomb's countdown.</summary>
public class BuildingsTests : GameTest
{
    /// <summary>level2 from the map, briefing and both spell tutorials closed, the level started.</summary>
    const string Start = "wait 4; click Kernel/UICanvas/Core/ui-briefing-panel/main_container/close; wait 1; "
        + "click Kernel/UICanvas/ui-spell-panel/spell-tutorial-window/close; wait 1; "
        + "click Kernel/UICanvas/ui-spell-panel/spell-tutorial-window/close; wait 1; tap 0 0; wait 1; ";
    const string Hud = "Kernel/UICanvas/Orders/resource-manager";
    /// <summary>
    /// Slot needs a slot index appended, as in slot0.
    /// </summary>
    const string Slot = "Kernel/UICanvas/ui-spell-panel/slots/slot";
    /// <summary>The player's log of level2, cut at each "show" ("; " parts the commands).</summary>
    static string[] Play(string commands)
    {
        using var player = new Player();
        return Shows(Play(player, 2, Start + commands));
    }

    /// <summary>How many objects called NAME a "show" lists.</summary>
    static int Count(string show, string name) { return Regex.Matches(show, Regex.Escape(name) + " \\(").Count; }

    [Fact]
    public void J17_MaterialsLightTheCottagesMarker_BuildingSpendsThemAndAddsAWorker_TheGranaryRaisesTheCap()
    {
        // The woodpile's 6 s bring materials, so the cottage can be ordered; 8 s later it is
        // built. console maxresources prints the cap before and after the granary is built.
        string[] shows = Play("show Level/cottage; tap Level/woodpile; wait 6; show Level/cottage; tap Level/cottage; wait 0.3; show " + Hud + "/materials; "
            + "wait 8; show Level/cottage; show Level/root; console maxresources; tap Level/granary; wait 8; console maxresources; wait 0.2; show " + Hud);
        Assert.Contains("upgrade-marker-disabled", shows[1]);
        Assert.Contains("upgrade-marker-enabled", shows[2]); // 8 materials, the cottage wants 5
        Assert.Contains("\"3\"", shows[3]); // spent on the order
        Assert.Contains("state-1 (4, 5)", shows[4]);
        Assert.Contains("upgrade-marker-disabled", shows[4]); // the next level wants 8
        // The lodge's worker and the one added by the cottage's first level.
        Assert.Equal(2, Count(shows[5], "worker(Clone)"));
        Assert.Equal(3, Regex.Matches(shows[6], "\"70\"").Count); // 50 and the granary's 20
    }

    [Fact]
    public void Level2IsWonByBuildingTheCottageAndBringingInTheHay_ItsStarTimesGiveStarsAndBonus_Level3Opens()
    {
        // Used three times in a row, clicking Ok on the achievements panel each time.
        const string Ok = "click Kernel/UICanvas/Meta/ui-achievements-panel/window/Ok; wait 1; ";
        string[] shows = Play("show Kernel/UICanvas/Goals/goals-panel; tap Level/woodpile; wait 6; tap Level/cottage; tap Level/haystack; wait 24; "
            + Ok + Ok + Ok + "wait 12; show Kernel/UICanvas/WinLose/ui-win-panel; click Kernel/UICanvas/WinLose/ui-win-panel/next; wait 6; click Canvas/level3; wait 3");
        Assert.Contains("\"Bring in the haystack\"", shows[1]);
        Assert.Contains("\"Your time: 00:12\"", shows[2]);
        Assert.Contains("star-2 (", shows[2]); // three stars
        Assert.Contains("time-points (640, 360) \"780\"", shows[2]); // (90 - 12) s at 10 points: the last star time is 90 s
        // shows[2] is the last segment and runs to the end of the log, so the level3 load after
        // the clicks on the map is found there.
        Assert.Contains("Load scene level3", shows[2]);
    }

    [Fact]
    public void J18_TheFarmsCropWaitsOnItsFieldUntilGathered_ThenAnotherGrows_TheSawmillWaitsForTheBoulder()
    {
        string[] shows = Play("show Level; wait 12; show Level; tap Level/food_middle(Clone); wait 11; show Level; wait 10; show " + Hud + "/food; show Level; "
            + "tap Level/boulder; wait 14; show Level/sawmill; show Level");
        // The block icon sits on the sawmill while the boulder blocks it; the last listing shows
        // it gone.
        Assert.Contains("block-icon (28, 6.5)", shows[1]);
        Assert.Contains("food_middle(Clone) (10, 8)", shows[1]); // the first crop comes at once
        Assert.Equal(1, Count(shows[2], "food_middle(Clone)")); // no second crop while the first lies there
        // The tapped crop has been taken within 11 s, and none lies on the field.
        Assert.Equal(0, Count(shows[3], "food_middle(Clone)"));
        Assert.Contains("\"2\"", shows[4]);
        Assert.Contains("food_middle(Clone) (10, 8)", shows[5]);
        Assert.DoesNotContain("block-icon", shows[6]);
        // With the boulder gone, the sawmill's first materials appear.
        Assert.Contains("materials_middle(Clone) (32, 0)", shows[7]);
    }

    [Fact]
    public void J19_TheReadyTowerOffersThreeDrops_TheChosenGoldFallsIsGatheredAndTheTowerReadiesAgain()
    {
        string[] shows = Play("show Kernel/Spells; show Level/radio-tower; click Kernel/Spells/prototypes/radio(Clone)/gold; wait 1.5; show Level; show Kernel/Spells; "
            + "tap Level/gold_big(Clone); wait 20; show " + Hud + "/gold; wait 5; show Kernel/Spells; show Level/radio-tower");
        // The tower's prototype offers three drops in a fixed order: food, wood, gold.
        Assert.Matches("radio\\(Clone\\) \\(6, -7\\)\\s+food \\(5, -7\\)\\s+wood \\(6, -7\\)\\s+gold \\(7, -7\\)", shows[1]);
        Assert.Contains("ready (6, -9)", shows[2]);
        Assert.Contains("working (6, -9)", shows[3]);
        Assert.Contains("gold_big(Clone) (10, -8)", shows[3]);
        // Once the gold is gathered, the drop menu is gone; shows 6 and 7 have it back with the
        // tower ready.
        Assert.DoesNotContain("radio(Clone)", shows[4]);
        Assert.Contains("\"3\"", shows[5]);
        Assert.Contains("radio(Clone) (6, -7)", shows[6]);
        Assert.Contains("ready (6, -9)", shows[7]);
    }

    [Fact]
    public void J20_TheHermitTradesFoodForGoldOnce_TheTraderTakesFoodAndMaterialsForGoldAgainAndAgain()
    {
        string[] shows = Play("show Level/trader; tap Level/hermit; wait 0.3; show Kernel/Orders; tap Level/haystack; tap Level/woodpile; wait 14; "
            + "tap Level/hermit; tap Level/trader; wait 0.3; show " + Hud + "; wait 34; show " + Hud + "; "
            + "tap Level/hermit; wait 0.3; show Kernel/Orders; tap Level/raspberry; wait 10; tap Level/trader; wait 0.3; show Kernel/Orders");
        Assert.Matches("big \\(12, -3.5\\)\\s+requare_0 \\(12, -3.5\\)\\s+requare_1 \\(12, -3.5\\)\\s+produce_0", shows[1]); // two wanted, one given
        Assert.Contains("task-marker-no(Clone) (12, 5)", shows[2]); // no food yet
        // Both prices are taken on the orders: 8 food - 5 - 2, 8 materials - 2.
        Assert.Matches("food \\(20, 690\\)\\s+Image \\(20, 690\\)\\s+Text \\(20, 690\\) \"1\"", shows[3]);
        Assert.Matches("materials \\(80, 690\\)\\s+Image \\(80, 690\\)\\s+Text \\(80, 690\\) \"6\"", shows[3]);
        Assert.Matches("gold \\(140, 690\\)\\s+Image \\(140, 690\\)\\s+Text \\(140, 690\\) \"6\"", shows[4]);
        Assert.DoesNotContain("task-marker", shows[5]); // the hermit is done
        // Unlike the hermit, the trader takes a new order once the raspberry's food is in.
        Assert.Contains("task-marker(Clone) (12, -5)", shows[6]);
    }

    [Fact]
    public void J21_ThePandaGoesHomeOnceTheBoulderIsGone_TheTotemFallsBack_TheBombLeftAloneExplodes()
    {
        // The panda is tapped before the boulder is gone, so the hint and the no-way marker
        // appear. The totem is tapped once: 12 s later it is at step-1, and after 10 s more
        // without a tap it is back at step-0.
        string[] shows = Play("tap Level/panda; wait 0.3; show Kernel/UICanvas/Life/ui-hint; show Kernel/Orders; show Kernel/Spells; tap Level/boulder; wait 30; "
            + "tap Level/panda; wait 30; show Level; tap Level/totem; wait 12; show Level/totem; wait 10; show Level/totem; show Level/bomb; show Kernel/Spells");
        Assert.Contains("\"There is no way there\"", shows[1]);
        Assert.Contains("task-marker-no(Clone) (20, -5)", shows[2]);
        Assert.Contains("timebar(Clone) (16, 6.5)", shows[3]); // the bomb's countdown
        Assert.Contains("panda-0 (28, -5)", shows[4]); // one panda at home
        // Two leading spaces and " (" match only an object named exactly panda, never panda-0.
        Assert.DoesNotContain("  panda (", shows[4]);
        Assert.Contains("step-1", shows[5]);
        Assert.Contains("step-0", shows[6]); // not continued within 8 s
        // Left alone the whole time, the bomb has gone off, and its countdown bar has left
        // Kernel/Spells.
        Assert.Contains("exploded (16, 5)", shows[7]);
        Assert.DoesNotContain("timebar(Clone)", shows[8]);
    }

    [Fact]
    public void J32_TheGoldFishFillsTheBarAndTheFirstSlotMakesTheWorkerRun()
    {
        // Fourteen taps on the goldfish, half a second apart, fill the spell bar.
        string fishing = string.Concat(Enumerable.Repeat("tap Level/goldfish; wait 0.5; ", 14));
        string[] shows = Play(fishing + "wait 1.5; tap " + Slot + "0; tap Level/boulder; wait 2; show Level/root");
        // Caught at least once: 40 points, the run-fast slot wants 20. Walking the worker is at (4, 0) by now.
        Assert.Contains("worker(Clone) (6, 0)", shows[1]);
    }

    // ---- the rules, in this process on the real level

    [Fact]
    public void EachLevelCostsItsPriceOnTheOrderUpToTheCap_ThenNothingMoreIsOffered()
    {
        Boot(2, Start);
        var tasks = Service<TaskService>();
        var stock = Service<ResourceManager>();
        var cottage = Find<LivingBuilding>("Level/cottage");
        Assert.False(tasks.TryPushTask(cottage)); // 5 materials wanted, none there
        // 30 materials pay for all three levels: 5 + 8 + 12 = 25, leaving 5.
        Publish(new PushResourcesCmd { resources = Res(Resource.eType.MATERIALS, 30) });

        foreach (int left in new[] { 25, 17, 5 }) // 5, 8, 12
        {
            // The price is taken when the order is pushed: 30 - 5 = 25, then 25 - 8 = 17, then 17
            // - 12 = 5.
            Assert.True(tasks.TryPushTask(cottage));
            Assert.Equal(left, stock.GetCount(Resource.eType.MATERIALS));
            // Each order is waited out before the next level is pushed.
            RunUntil(() => tasks.GetTaskForTarget(cottage) == null);
        }
        Assert.Equal(3, cottage.level);
        Assert.Equal(4, Service<WorkerManager>().GetAllWorkers().Count); // the lodge's and one a cottage level
        // At the cap (3 when maxlevels.ini has no entry): no price, no order, no marker.
        Assert.Empty(cottage.GetRequire());
        Assert.False(tasks.TryPushTask(cottage));
        Assert.Equal(5, stock.GetCount(Resource.eType.MATERIALS));
        Assert.Null(GameObject.Find("Level/cottage/upgrade-marker-enabled"));
        Assert.Null(GameObject.Find("Level/cottage/upgrade-marker-disabled"));
        // The radio tower's cap is 1 in maxlevels.ini: it is never offered for an upgrade.
        Publish(new PushResourcesCmd { resources = Res(Resource.eType.MATERIALS, 40) });
        Assert.False(tasks.TryPushTask(Find<RadioTower>("Level/radio-tower")));
    }

    [Fact]
    public void ABuiltHouseOnLoadCountsOnlyItsOwnWorkers_AHouseWithoutAWorkerPrefabLoadsToo()
    {
        // The level's cottage is cloned twice; the second of running after each clone lets it
        // load.
        Boot(2, Start);
        var cottage = Find<LivingBuilding>("Level/cottage");
        var workers = Service<WorkerManager>();
        // A second house, built, on the level: the lodge's worker is not its own, so it brings one.
        ((GameObject)UnityEngine.Object.Instantiate(cottage.gameObject)).GetComponent<LivingBuilding>().level = 1;
        // The clone is at level 1 and counts no worker as its own, so it makes one: 1 + 1 = 2.
        Engine.RunSeconds(1);
        Assert.Equal(2, workers.GetAllWorkers().Count);

        var bare = ((GameObject)UnityEngine.Object.Instantiate(cottage.gameObject)).GetComponent<LivingBuilding>();
        // Without a worker prefab, the house must still finish loading, and the worker count stays
        // at 2.
        bare.workerPrefab = null;
        Engine.RunSeconds(1);
        Assert.True(bare.transform.Find("upgrade-marker-disabled").gameObject.activeSelf); // loaded to the end
        Assert.Equal(2, workers.GetAllWorkers().Count);
    }

    [Fact]
    public void AGatheredCropGrowsBackThroughTheFieldsStagesInTheRestoreTime_FastOutputHalvesIt()
    {
        Boot(2, Start);
        // A gathered crop stays behind inactive, under the same name.
        GameObject Crop() { return GameObject.Find("Level").transform.Cast<Transform>().Select(t => t.gameObject).SingleOrDefault(g => g.name == "food_middle(Clone)" && g.activeSelf); }
        // Stage is the name of the one active child of the field; Single throws if none or several
        // are active. Crop's SingleOrDefault fails the test if two active crops lie on the level
        // at once.
        string Stage() { return GameObject.Find("Level/farm-field").transform.Cast<Transform>().Single(t => t.gameObject.activeSelf).name; }

        // A deactivated crop counts as gathered, and the field starts again at growth_0.
        Crop().SetActive(false);
        Assert.Equal("growth_0", Stage());
        Engine.RunSeconds(4); // of farm__1's 10 s
        Assert.Equal("growth_1", Stage());
        Engine.RunSeconds(3);
        Assert.Equal("growth_2", Stage());
        // The stages come at 4 s and 7 s and the crop at about 10 s: 4 + 3 + 3.
        Assert.InRange(RunUntil(() => Crop() != null), 2.9f, 3.1f);
        Assert.Equal("growth_0", Stage());

        Crop().SetActive(false);
        Publish(new PushPointsEvent { points = 100 });
        // 100 points reach the fast-output slot's threshold. While it runs, the same cycle takes
        // about 5 s, half of 10.
        Publish(new StartSpellCmd { spellType = eSpellType.FAST_RESOURCES_OUTPUT, index = 4 });
        Assert.InRange(RunUntil(() => Crop() != null), 4.9f, 5.1f);
    }

    [Fact]
    public void AProducingBuildingWithNoFoundationRunsItsCycleWithoutFailing()
    {
        Boot(2, Start);
        var farm = Find<ProducingBuilding>("Level/farm");
        farm.foundation = null; // none assigned, none found tagged
        // Restarted with no foundation, the farm must run more than a full cycle with no exception
        // in the captured log.
        farm.StartProducing();
        Assert.DoesNotContain("Exception", Log(() => Engine.RunSeconds(12))); // farm__1's 10 s and more
    }

    [Fact]
    public void ASlotIsReadyFromItsThreshold_CastingSpendsItsPointsForTheSpellsTime_APauseHoldsTheTime()
    {
        Boot(2, Start);
        var spells = Service<SpellService>();
        UISpellPanel panel = UISpellPanel.instance;
        var started = new List<eSpellType>();
        var stopped = new List<eSpellType>();
        // A subscription made without an owner lasts until it is disposed or the kernel is reset,
        // so these using declarations end them with the test.
        using var a = uFrameKernel.EventAggregator.GetEvent<OnSpellStartedEvent>().Subscribe(e => started.Add(e.spellType));
        using var b = uFrameKernel.EventAggregator.GetEvent<OnSpellStoppedEvent>().Subscribe(e => stopped.Add(e.spellType));
        UISpellSlot.eState[] States() { return panel.slots.Select(s => s.state).ToArray(); }
        var available = UISpellSlot.eState.AVAILABLE;
        var unavailable = UISpellSlot.eState.UNAVAILABLE;

        // Thresholds 20, 40 ... 150 (spells.ini level_2) on a bar of 150.
        Publish(new PushPointsEvent { points = 30 });
        // 30 of 150 gives 0.2, and only the first threshold, 20, is reached.
        Assert.Equal(0.2f, panel.fillImage.fillAmount, 3);
        Assert.Equal(new[] { available, unavailable, unavailable, unavailable, unavailable, unavailable, unavailable }, States());
        Publish(new StartSpellCmd { spellType = eSpellType.WORK_FAST, index = 1 }); // not reached
        Program.Run("tap " + Slot + "1");
        Assert.Empty(started);

        // RUN_FAST spends its 20 points: 30 - 20 = 10 are left, a fill of 10/150.
        Program.Run("tap " + Slot + "0");
        Assert.Equal(new[] { eSpellType.RUN_FAST }, started);
        Assert.Equal(10f / 150, panel.fillImage.fillAmount, 3);
        Assert.Equal(UISpellSlot.eState.RUNNING, panel.slots[0].state);
        Assert.False(spells.IsAvalible(eSpellType.RUN_FAST));
        Engine.RunSeconds(10); // of run_fast's 20
        Assert.Equal(0.5f, spells.GetRunningSpellPercent(eSpellType.RUN_FAST), 1);
        // With pause pushed, 30 s go by and the spell stays at half.
        Service<InputService>().Push("pause");
        Engine.RunSeconds(30);
        Assert.Equal(0.5f, spells.GetRunningSpellPercent(eSpellType.RUN_FAST), 1);
        Service<InputService>().Pop();
        // At 9.9 s more the spell still runs, and at 10.1 s it has stopped, so the 30 paused
        // seconds did not count.
        Engine.RunSeconds(9.9f);
        Assert.Empty(stopped);
        Engine.RunSeconds(0.2f);
        Assert.Equal(new[] { eSpellType.RUN_FAST }, stopped);
        // -1 is what a spell that is not running reports.
        Assert.Equal(-1f, spells.GetRunningSpellPercent(eSpellType.RUN_FAST));
        Assert.Equal(unavailable, panel.slots[0].state); // 10 left

        Publish(new PushPointsEvent { points = 500 });
        // 500 points overfill the bar, but the fill stays at 1 and every threshold is reached.
        Assert.Equal(1f, panel.fillImage.fillAmount);
        Assert.All(States(), s => Assert.Equal(available, s));
    }

    [Fact]
    public void EachSpellActsUntilItRunsOut()
    {
        Boot(2, Start);
        var spells = Service<SpellService>();
        var tasks = Service<TaskService>();
        var stock = Service<ResourceManager>();
        var workers = Service<WorkerManager>();
        // 150 points fill the bar to the top threshold, so any slot can be tapped.
        void Cast(int slot) { Publish(new PushPointsEvent { points = 150 }); Program.Run("tap " + Slot + slot); }

        // Work fast and bag bonus: the woodpile's 2 s job in 1, 8 materials and one more.
        Cast(1);
        // Slot 1 is work fast and slot 2 is bag bonus; both run before the woodpile order is
        // pushed.
        Cast(2);
        Assert.True(tasks.TryPushTask(Find<ResourceMapEntity>("Level/woodpile")));
        // The materials must arrive within 3.5 s, and the bag bonus turns the woodpile's 8 into 9.
        RunUntil(() => stock.GetCount(Resource.eType.MATERIALS) > 0, 3.5f);
        Assert.Equal(9, stock.GetCount(Resource.eType.MATERIALS));

        // Instant restore: the picked raspberry is ready at once instead of in 30 s.
        var raspberry = Find<ResourceRestoreable>("Level/raspberry");
        Assert.True(tasks.TryPushTask(raspberry));
        RunUntil(() => raspberry.state == ResourceRestoreable.eState.RESTORE);
        // The raspberry is already restoring when slot 5 is tapped; 0.1 s later it is ready.
        Cast(5);
        Engine.RunSeconds(0.1f);
        Assert.Equal(ResourceRestoreable.eState.READY, raspberry.state);

        // Bonus worker: more workers for its 30 s, then the one of the lodge again.
        RunUntil(() => workers.GetAllWorkers().All(w => w.IsFree()));
        Cast(3);
        Engine.RunSeconds(1);
        Assert.True(workers.GetAllWorkers().Count > 1);
        Engine.RunSeconds(30);
        Assert.Single(workers.GetAllWorkers());

        // Freeze time: the level clock stands for 15 s.
        var clock = Service<LevelTimeService>();
        int time = clock.GetLevelTime();
        // Slot 6 freezes the clock. At 14.5 s the clock still reads the same. At 17.5 s, 2.5 s
        // have run since the 15 s ended, which the integer clock reads as 2.
        Cast(6);
        Engine.RunSeconds(14.5f);
        Assert.Equal(time, clock.GetLevelTime());
        Engine.RunSeconds(3);
        Assert.Equal(time + 2, clock.GetLevelTime());
        Assert.False(spells.IsSpellRunning(eSpellType.FREEZE_TIME));

        // Run fast: 1.5 times the run speed of 2, read alike where the decimal mark is a comma.
        WorkerEntity worker = workers.GetAllWorkers().Single();
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, so loading the config under it shows that the run
        // speed is read the same in any culture. The finally block puts the caller's culture back.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try { worker.LoadConfig(); }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        // Slot 0 is run fast: 2 x 1.5 = 3.
        Cast(0);
        Assert.Equal(3f, worker.GetRunSpeed());
    }

    [Fact]
    public void ThePauseMenuHoldsTheWorkerTheResourcesAndTheBombStill_ContinueLetsThemGoOn()
    {
        // The woodpile order is one second old, so the worker is on its way when the game is
        // paused.
        Boot(2, Start + "tap Level/woodpile; wait 1");
        Transform worker = GameObject.Find("Level/root/worker(Clone)").transform;
        var stock = Service<ResourceManager>();
        var bomb = Find<BombEntity>("Level/bomb");
        float Left() { return UnityEngine.Object.FindObjectsOfType<TimebarEntity>().Single(b => b.target == (ITaskTarget)bomb).fill.fillAmount; }
        (Vector3, int, float) World() { return (worker.position, stock.GetCount(Resource.eType.MATERIALS), Left()); }

        // The menu button pauses the game. For 10 s the worker's position, the materials and the
        // bomb's bar must stay exactly as they were.
        Program.Run("click Kernel/UICanvas/Core/ui-menu-button");
        var held = World();
        Engine.RunSeconds(10);
        Assert.Equal(held, World());
        Program.Run("click Kernel/UICanvas/Core/ui-pause-panel/continue");
        Engine.RunSeconds(8);
        Assert.NotEqual(held.Item1, worker.position);
        Assert.Equal(8, stock.GetCount(Resource.eType.MATERIALS)); // the woodpile's load came home
        Assert.True(Left() < held.Item3);
    }

    [Fact]
    public void TheBombCountsDownFromLoad_AnOrderHoldsItAndHidesTheBar_ADefusedBombNeverGoesOff()
    {
        Boot(2, Start);
        var tasks = Service<TaskService>();
        var bomb = Find<BombEntity>("Level/bomb");
        // Null when no countdown bar targets the bomb.
        TimebarEntity Bar() { return UnityEngine.Object.FindObjectsOfType<TimebarEntity>().SingleOrDefault(b => b.target == (ITaskTarget)bomb); }
        var removed = new List<string>();
        using var listening = uFrameKernel.EventAggregator.GetEvent<AchievementCounterEvent>().Subscribe(e => removed.Add(e.ev));

        Assert.Equal(new Vector2(16, 6.5f), (Vector2)Bar().transform.position);
        float left = Bar().fill.fillAmount * 40; // bomb__0 restoretime
        Assert.InRange(left, 25, 35); // it started with the level, before the briefing
        Engine.RunSeconds(5);
        // 5 s later the bar shows 5 s less, to one decimal.
        Assert.Equal(left - 5, Bar().fill.fillAmount * 40, 1);

        Assert.True(tasks.TryPushTask(bomb));
        // One frame after the order is pushed, the bar is hidden.
        Engine.Frame();
        Assert.Null(Bar());
        Engine.RunSeconds(2);
        // The order is cancelled after 2 s.
        Publish(new CancelTaskCmd { taskTarget = bomb });
        Assert.Equal(left - 5, Bar().fill.fillAmount * 40, 1); // held while ordered

        Assert.True(tasks.TryPushTask(bomb));
        // A second order is carried out to the end: the bomb is deactivated, and its removal is
        // counted as BOMB_REMOVED.
        RunUntil(() => !bomb.gameObject.activeSelf);
        Assert.Contains("BOMB_REMOVED", removed);
        // 40 s, the whole countdown, pass with no explosion: the level stays 0 and no bar returns.
        Engine.RunSeconds(40);
        Assert.Equal(0, bomb.level);
        Assert.Null(Bar());
    }
}
