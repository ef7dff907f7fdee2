using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using GartaLin;
using GartaLin.Classes;
using GartaLin.Services;
using uFrame.Kernel;
using UniRx;
using UnityEngine;
using Xunit;
using Path = GartaLin.Classes.Path.Path;

/// <summary>Orders, workers, resources and paths on level1 (J13-J16, J25), then the rules they rest on:
/// path search and blocking, the order queue, the required resources, the cap, workers by type, regrowing,
/// the work's looped sound, a mover without an animator.</summary>
public class OrdersTests : GameTest
{
    /// <summary>From the map into level1, briefing and spell tutorial closed, the level started.</summary>
    const string Start = "wait 4; click Kernel/UICanvas/Core/ui-briefing-panel/main_container/close; wait 1; "
        + "click Kernel/UICanvas/ui-spell-panel/spell-tutorial-window/close; wait 1; tap 0 0; wait 1; ";
    const string Hud = "Kernel/UICanvas/Orders/resource-manager";
    /// <summary>The player's log of level1 from the map, cut at each "show" ("; " parts the commands).</summary>
    static string[] Play(string commands)
    {
        using var player = new Player();
        return Shows(Play(player, 1, Start + commands));
    }

    /// <summary>The worker's position in a "show Level/root".</summary>
    static Vector2 Worker(string show)
    {
        Match m = Regex.Match(show, @"worker\(Clone\) \((-?[\d.]+), (-?[\d.]+)\)");
        Assert.True(m.Success, show);
        return new Vector2(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture));
    }

    [Fact]
    public void J13_ATapOrdersASecondCancels_ABlockedOrUnaffordableObjectTakesNothing()
    {
        string[] shows = Play("tap Level/bush; wait 0.3; show Kernel/Orders; show Kernel/Life/prototypes; show Kernel/UICanvas/Life/ui-hint; "
            + "tap Level/rubble; wait 0.3; show Kernel/Orders; show " + Hud + "/materials; "
            + "tap Level/tree; wait 1; show Kernel/Orders; show Level/root; tap Level/tree/crown; wait 2; show Kernel/Orders; show Level/root");
        // The bush behind the oak: the "no path" hint, footsteps up to the oak, an arrow on it, the "no" marker.
        Assert.Contains("task-marker-no(Clone) (16, 1)", shows[1]);
        Assert.DoesNotContain("task-marker(Clone)", shows[1]);
        Assert.Contains("footstep(Clone)", shows[2]);
        Assert.Contains("arrow(Clone) (12, 1)", shows[2]);
        Assert.Contains("\"There is no way there\"", shows[3]);
        // The rubble wants 2 materials: refused, nothing taken.
        Assert.Contains("task-marker-no(Clone) (12, -3)", shows[4]);
        Assert.DoesNotContain("task-marker(Clone)", shows[4]);
        Assert.Contains("\"0\"", shows[5]);
        // The oak: a marker, the worker sets out; tapped again (its crown) the marker goes and the worker turns back.
        Assert.Contains("task-marker(Clone) (12, 1)", shows[6]);
        Assert.DoesNotContain("task-marker(Clone)", shows[8]);
        Assert.True(Worker(shows[7]).x > 4.5f && Worker(shows[9]).x < Worker(shows[7]).x, shows[7] + shows[9]);
    }

    [Fact]
    public void J14_OneWorkerTakesTwoOrdersInTurnAndCarriesEachHome()
    {
        string[] shows = Play("tap Level/tree; tap Level/mine; wait 0.3; show Kernel/Orders; "
            + "wait 3; show Kernel/UICanvas/Orders; show Kernel/Orders; show Level; wait 3; show Level/root; "
            + "wait 3; show " + Hud + "; wait 18; show " + Hud + "; show Level");
        // Numbered markers: the oak first, the mine queued second.
        Assert.Matches("task-marker\\(Clone\\) \\(12, 9\\)\\s+index \\(12, 9\\) \"2\"", shows[1]);
        Assert.Matches("task-marker\\(Clone\\) \\(12, 1\\)\\s+index \\(12, 1\\) \"1\"", shows[1]);
        // At the oak: a progress bar over it, the mine still waits with its marker.
        Assert.Contains("simplebar(Clone) (12, 1)", shows[2]);
        Assert.Contains("task-marker(Clone) (12, 9)", shows[3]);
        Assert.Equal(new Vector2(8, 0), Worker(shows[4]));
        Assert.Matches("clip-0 .*\\s+disabled", shows[4]); // the hut's slot: its worker is out
        // The logs go down to the storage, then the HUD shows them and the worker climbs to the mine.
        Assert.True(Worker(shows[5]).y < -3, shows[5]);
        Assert.Matches("materials \\(80, 690\\)\\s+Image \\(80, 690\\)\\s+Text \\(80, 690\\) \"3\"", shows[6]);
        Assert.Matches("gold \\(140, 690\\)\\s+Image \\(140, 690\\)\\s+Text \\(140, 690\\) \"0\"", shows[6]);
        Assert.Matches("gold \\(140, 690\\)\\s+Image \\(140, 690\\)\\s+Text \\(140, 690\\) \"3\"", shows[7]);
        Assert.Equal(new Vector2(3, 0), Worker(shows[8])); // home
        Assert.Matches("clip-0 .*\\s+enabled", shows[8]);
    }

    [Fact]
    public void J15_TheOakGoesAndOpensTheBushWhichRegrows_TheMineEmpties_TheCapStopsTheGold()
    {
        string[] shows = Play("tap Level/tree; wait 12; show Level; tap Level/bush; wait 0.3; show Kernel/Orders; wait 7; show Level/bush; "
            + "tap Level/bush; wait 0.3; show Kernel/Orders; wait 5; show Level/bush; "
            + "tap Level/mine; wait 14; show " + Hud + "/gold; tap Level/mine; wait 14; show " + Hud + "/gold; "
            + "tap Level/mine; wait 14; show " + Hud + "/gold; show Level/mine; tap Level/mine; wait 0.3; show Kernel/Orders");
        Assert.DoesNotContain("  tree (", shows[1]);
        Assert.Contains("task-marker(Clone) (16, 1)", shows[2]);
        // Picked, the bush regrows through its stages and cannot be ordered meanwhile; then it is ready again.
        Assert.Contains("stage-0 (16, 1)", shows[3]);
        Assert.DoesNotContain("task-marker", shows[4]);
        Assert.Contains("ready (16, 1)", shows[5]);
        // Three loads of 3 gold; the level allows 5 and the barn 2 more.
        Assert.Contains("\"3\"", shows[6]);
        Assert.Contains("\"6\"", shows[7]);
        Assert.Contains("\"7\"", shows[8]);
        Assert.Contains("empty (12, 9)", shows[9]);
        Assert.DoesNotContain("task-marker", shows[10]);
    }

    [Fact]
    public void J16_TheRubbleIsClearedInTwoStages_TheFireWaitsForTheWell()
    {
        string[] shows = Play("tap Level/fire; wait 0.3; show Kernel/UICanvas/Life/ui-hint; show Kernel/Orders; tap Level/tree; wait 12; "
            + "tap Level/rubble; wait 8; show Level/rubble; tap Level/rubble; wait 8; show Level/rubble; show " + Hud + "/materials; "
            + "tap Level/well; wait 10; show Level/well; tap Level/fire; wait 10; show Level/fire");
        Assert.Contains("\"Repair the well first\"", shows[1]);
        Assert.DoesNotContain("task-marker", shows[2]);
        Assert.Contains("half (12, -3)", shows[3]);
        Assert.Contains("cleared (12, -3)", shows[4]);
        Assert.Contains("\"1\"", shows[5]); // the 2 the rubble took are spent
        Assert.Contains("fixed (16, -3)", shows[6]);
        Assert.Contains("out (8, -9)", shows[7]);
    }

    [Fact]
    public void J25_TheWorkerClimbsTheLadderInsteadOfWalkingUpIt()
    {
        string[] shows = Play("tap Level/mine; wait 4; " + string.Concat(Enumerable.Repeat("wait 0.1; show Level/root; ", 20)));
        Vector2[] steps = shows.Skip(1).Select(Worker).ToArray();
        Assert.Contains(new Vector2(8, 4), steps); // waits at the foot...
        Assert.Equal(new Vector2(8, 8), steps.Last()); // ...and is up...
        Assert.DoesNotContain(steps, p => p.y > 4.05f && p.y < 7.95f); // ...without a step in between
    }

    // ---- the rules, in this process on the real level

    [Fact]
    public void PathsStopAtBlockersUntilTheirLinkGoes_LaddersHoldTheirTwoPoints()
    {
        Boot(1, Start);
        GameObject main = GameObject.Find("Level/main"), tree = GameObject.Find("Level/tree"), bush = GameObject.Find("Level/bush");
        Path Search(GameObject from, GameObject to) { var r = new PathRequestEvent { from = from, to = to }; Publish(r); return r.result; }
        bool Clear(GameObject from, GameObject to) { var r = new PathRequestValidAndUnblocked { from = from, to = to }; Publish(r); return r.result; }
        var tasks = Service<TaskService>();

        // The way ends before the target's own point, and the first point (home) does not block it.
        Assert.Equal(new[] { "h0", "p1", "p2" }, Search(main, tree).points.Select(p => p.name));
        Assert.Same(tree, Search(main, bush).GetBlockerObject());
        Assert.False(Clear(main, bush));
        Assert.Equal(eAvailableStatus.UNAVAILABLE, tasks.GetPathAvailableStatus(main, bush));
        Assert.Equal(new[] { "h0", "p1", "p2", "p5", "p6" }, Search(main, GameObject.Find("Level/mine")).points.Select(p => p.name));
        var announced = new RequestAnnouncedPointsCmd { target = GameObject.Find("Level/ladder") };
        Publish(announced);
        Assert.Equal(new[] { "p5", "p6" }, announced.result.Select(p => p.name).OrderBy(n => n));

        int changes = 0;
        using (uFrameKernel.EventAggregator.GetEvent<EventPathChanged>().Subscribe(e => changes++))
            Publish(new PathRemoveObjectLinkCmd { target = tree });
        Assert.Equal(1, changes);
        Assert.Null(Search(main, bush).GetBlockerObject());
        Assert.True(Clear(main, bush));
        Assert.Equal(eAvailableStatus.PENDING, tasks.GetPathAvailableStatus(main, bush));

        // A walk home from afar ends at the house's entry point, also when the entry is left to choose (-1): it has only the one.
        foreach (int slot in new[] { 0, -1 })
        {
            var walk = new PathAdvancedRequestEvent { from = GameObject.Find("Level/storage"), to = main, slot = slot };
            Publish(walk);
            Assert.Equal(new Vector2(3, 0), (Vector2)walk.result.walkPoints.Last());
        }
    }

    [Fact]
    public void ASearchTakesAFreeDetourOverABlockedShortcutAndFindsNoWayToAnIsland()
    {
        // a-b-d straight with a rock on b; a-e-f-d around it; g alone.
        var root = new GameObject("graph");
        var points = new Dictionary<string, PathPoint>();
        foreach (var (name, x, y) in new[] { ("a", 0, 0), ("b", 4, 0), ("d", 8, 0), ("e", 0, 6), ("f", 8, 6), ("g", 20, 20) })
        {
            var go = new GameObject(name);
            go.transform.SetParent(root.transform);
            go.transform.position = new Vector3(x, y, 0);
            points[name] = go.AddComponent<PathPoint>();
        }
        void Link(string p, string q) { points[p].CreateLink(points[q]); points[q].CreateLink(points[p]); }
        Link("a", "b"); Link("b", "d"); Link("a", "e"); Link("e", "f"); Link("f", "d");
        var rock = new GameObject("rock");
        points["b"].CreateObjectLink(rock);
        PathData data = root.AddComponent<PathData>();

        Path around = data.SearchPathRaw(points["a"], points["d"]);
        Assert.Equal(new[] { "a", "e", "f" }, around.points.Select(p => p.name));
        Assert.False(around.IsBlocked());

        Link("a", "d"); // a direct way beats both
        Assert.Equal(new[] { "a" }, data.SearchPathRaw(points["a"], points["d"]).points.Select(p => p.name));
        Assert.False(data.SearchPathRaw(points["a"], points["g"]).IsValid());
        Assert.False(data.CheckPathValidAndUnblocked(points["a"], points["g"]));

        // Only the rock's way left: the path is there but blocked, by the rock.
        foreach (var (p, q) in new[] { ("a", "d"), ("f", "d") }) { points[p].RemoveLink(points[q]); points[q].RemoveLink(points[p]); }
        Path blocked = data.SearchPathRaw(points["a"], points["d"]);
        Assert.Same(rock, blocked.GetBlockerObject());
        Assert.False(data.CheckPathValidAndUnblocked(points["a"], points["d"]));
    }

    [Fact]
    public void OrdersQueueForTheWorker_ARequestOnlyReads_ACancelHandsTheWorkerToTheNext()
    {
        Boot(1, Start);
        var tasks = Service<TaskService>();
        var tree = Find<ResourceMapEntity>("Level/tree");
        var mine = Find<ResourceMapEntity>("Level/mine");
        WorkerEntity worker = Service<WorkerManager>().GetAllWorkers().Single();

        var request = new RequestTaskCmd { taskTarget = tree };
        Publish(request);
        Assert.Null(request.result); // asking makes no order
        Assert.Null(tasks.GetTaskForTarget(tree));

        var cancelled = new List<ITaskTarget>();
        using var listening = uFrameKernel.EventAggregator.GetEvent<EventTaskCancelled>().Subscribe(e => cancelled.Add(e.target));
        Assert.True(tasks.TryPushTask(tree));
        Assert.False(tasks.TryPushTask(tree)); // one order a target
        Assert.True(tasks.TryPushTask(mine));
        Engine.Frame();
        Assert.Same(tree, worker.GetCurrentTask().target);
        Assert.Equal(Task.eTaskStatus.WAITING, tasks.GetTaskForTarget(mine).status);
        Assert.True(tasks.IsHaveOrderedTask(WorkerEntity.eWorkerType.WORKER));
        request = new RequestTaskCmd { taskTarget = mine };
        Publish(request);
        Assert.Same(tasks.GetTaskForTarget(mine), request.result);

        Publish(new CancelTaskCmd { taskTarget = tree });
        Assert.Equal(new ITaskTarget[] { tree }, cancelled);
        Assert.Null(tasks.GetTaskForTarget(tree));
        Engine.Frame();
        Assert.Same(mine, worker.GetCurrentTask().target);
        Assert.False(tasks.IsHaveOrderedTask(WorkerEntity.eWorkerType.WORKER));
    }

    [Fact]
    public void RequiredResourcesAreTakenOnOrderAndGivenBackOnCancel_AShortOrderTakesNothing()
    {
        Boot(1, Start);
        var tasks = Service<TaskService>();
        var stock = Service<ResourceManager>();
        var rubble = Find<ResourceMapEntity>("Level/rubble");
        var well = Find<ResourceMapEntity>("Level/well");
        // The rubble is in the way to the well: clear that link so both can be ordered.
        Publish(new PathRemoveObjectLinkCmd { target = rubble.gameObject });

        Assert.False(tasks.TryPushTask(rubble)); // wants 2, has 0
        Assert.Null(tasks.GetTaskForTarget(rubble));
        Publish(new PushResourcesCmd { resources = Res(Resource.eType.MATERIALS, 3) });
        Assert.True(tasks.TryPushTask(rubble));
        Assert.Equal(1, stock.GetCount(Resource.eType.MATERIALS));
        Assert.Equal((Resource.eType.MATERIALS, 2), (tasks.GetTaskForTarget(rubble).lockedResources.Single().Type, tasks.GetTaskForTarget(rubble).lockedResources.Single().Count));
        Assert.True(tasks.TryPushTask(well)); // wants 1: the last one
        Assert.Equal(0, stock.GetCount(Resource.eType.MATERIALS));

        Engine.Frame(); // the worker sets out for the rubble; the well waits
        Publish(new CancelTaskCmd { taskTarget = rubble });
        Assert.Equal(2, stock.GetCount(Resource.eType.MATERIALS));
        Publish(new CancelTaskCmd { taskTarget = well });
        Assert.Equal(3, stock.GetCount(Resource.eType.MATERIALS));
        Publish(new CancelTaskCmd { taskTarget = well }); // nothing left to give back
        Assert.Equal(3, stock.GetCount(Resource.eType.MATERIALS));
    }

    [Fact]
    public void TheCapCutsPushesAtTheLevelMaximumPlusTheBarn_PopsStopAtZero()
    {
        Boot(1, Start);
        var stock = Service<ResourceManager>();
        var reached = new List<Resource.eType>();
        using var listening = uFrameKernel.EventAggregator.GetEvent<EventMaxResourcesReached>().Subscribe(e => reached.Add(e.type));

        Publish(new PushResourcesCmd { resources = Res(Resource.eType.GOLD, 4) });
        Assert.Empty(reached);
        Publish(new PushResourcesCmd { resources = Res(Resource.eType.GOLD, 4) });
        Assert.Equal(7, stock.GetCount(Resource.eType.GOLD));
        Assert.Contains("\"7\"", Show(Hud + "/gold")); // levels.ini maxresources 5, the barn's restoretime 2
        Assert.Equal(new[] { Resource.eType.GOLD }, reached);
        Assert.False(stock.HasResources(new[] { new Resource(Resource.eType.GOLD, 4), new Resource(Resource.eType.GOLD, 4) }));
        Assert.True(stock.HasResources(new[] { new Resource(Resource.eType.GOLD, 4), new Resource(Resource.eType.GOLD, 3) }));

        Publish(new PopResourcesCmd { resources = Res(Resource.eType.GOLD, 9) });
        Assert.Equal(0, stock.GetCount(Resource.eType.GOLD));
        Publish(new AddMaxResourcesCmd { maxResources = 3 });
        Publish(new PushResourcesCmd { resources = Res(Resource.eType.FOOD, 12) });
        Assert.Equal(10, stock.GetCount(Resource.eType.FOOD));
        Assert.Contains("\"10\"", Show(Hud + "/food"));
    }

    /// <summary>What "show PATH" prints, in this process.</summary>
    static string Show(string path)
    {
        return Log(() => Program.Run("show " + path));
    }

    [Fact]
    public void AnOrderGoesOnlyToAWorkerOfItsTargetsType()
    {
        Boot(1, Start);
        var tasks = Service<TaskService>();
        var workers = Service<WorkerManager>();
        var tree = Find<ResourceMapEntity>("Level/tree");
        WorkerEntity worker = workers.GetAllWorkers().Single();
        tree.workerType = WorkerEntity.eWorkerType.MAINHERO;

        Assert.False(tasks.IsAvailable(tree)); // nobody of that type in the level
        Assert.False(tasks.TryPushTask(tree));

        var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Orders/worker", typeof(GameObject)), new Vector3(3, 0, 0), Quaternion.identity);
        WorkerEntity hero = go.GetComponent<WorkerEntity>();
        hero.workerType = WorkerEntity.eWorkerType.MAINHERO;
        Engine.RunSeconds(1); // it registers once it has a way home
        Assert.Same(hero, workers.GetFreeWorker(WorkerEntity.eWorkerType.MAINHERO));
        Assert.Same(worker, workers.GetFreeWorker(WorkerEntity.eWorkerType.WORKER));

        Assert.True(tasks.TryPushTask(tree));
        Engine.Frame();
        Assert.Same(tree, hero.GetCurrentTask().target);
        Assert.Null(worker.GetCurrentTask());
        Assert.Equal(new[] { hero }, workers.GetWorkersForTaskTarget(tree));
    }

    [Fact]
    public void APickedBushIsReadyAgainAfterItsRestoreTime_EvenWithNone_OneRegrowingAtLoadShowsItsStage()
    {
        Boot(1, Start);
        var tasks = Service<TaskService>();
        var bush = Find<ResourceRestoreable>("Level/bush");
        Publish(new PathRemoveObjectLinkCmd { target = GameObject.Find("Level/tree") });
        bush.restoreTime = 0;
        Assert.True(tasks.TryPushTask(bush));
        RunUntil(() => tasks.GetTaskForTarget(bush) == null, 50);
        Engine.RunSeconds(0.1f);
        Assert.Equal(ResourceRestoreable.eState.READY, bush.state);

        var copy = ((GameObject)UnityEngine.Object.Instantiate(bush.gameObject)).GetComponent<ResourceRestoreable>();
        copy.state = ResourceRestoreable.eState.RESTORE;
        copy.simplebarService = null; // unset, as on an object the scene loads
        Engine.RunSeconds(0.1f);
        Assert.True(copy.transform.Find("stage-1").gameObject.activeSelf); // the stage before ready
    }

    [Fact]
    public void ALoopedWorkSoundStopsWhenTheWorkIsDone()
    {
        Boot(1, Start);
        var tasks = Service<TaskService>();
        var tree = Find<ResourceMapEntity>("Level/tree");
        IniDataAcessor table = ConfigDatabase.instance.GetTable("mapobjects");
        table.SetParam(tree.GetConfigKey(), "soundkey", "put_resource");
        table.SetParam(tree.GetConfigKey(), "soundmode", "1");
        try
        {
            bool Looping() { return SoundManager.GetInstance().playingSounds.Any(a => a.GetSource().loop && a.GetSource().isPlaying); }
            Assert.True(tasks.TryPushTask(tree));
            RunUntil(Looping, 50); // while the oak is felled
            RunUntil(() => tasks.GetTaskForTarget(tree) == null, 50);
            Assert.False(Looping());
        }
        finally { ConfigDatabase.instance = null; } // the next boot reads the tables afresh
    }

    [Fact]
    public void AMoverWithoutAnAnimatorStillWalksItsTargets()
    {
        Boot(1, Start);
        var mover = new GameObject("cart").AddComponent<Mover>();
        mover.Push(new MoverTargetPosition(new Vector3(2, 0, 0)));
        mover.LookAt(new Vector3(2, 0, 0));
        Engine.RunSeconds(2);
        Assert.True(Vector2.Distance(new Vector2(2, 0), mover.transform.position) < 0.01f, mover.transform.position.ToString());
    }
}
