/*
 * Runs the level's goal panel. Loaded reads the goal sections and queues cards for the goals shown
 * from the start. CheckGoals runs on goal events, resource changes and the game start; it
 * completes goals, unlocks the goals that follow them and publishes the win. Card changes go
 * through a CommandSequencer advanced from Update: CreateGoalCmd adds a card at once, while
 * CreateGoalAnimatedCmd and RemoveGoalCmd wait out a delay and then run a coroutine on the service
 * that grows and fades a card in or out. Cards come from a pool and are tracked in currentUIGoals,
 * and attention markers on map targets are published as show or hide commands.
 */
using System.Collections;
using System.Collections.Generic;
using GartaLin.Classes;
using GartaLin.Classes.Goals;
using GartaLin.Components;
using UniRx;
using uFrame.IOC;
using uFrame.Kernel;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Services
{
    /// <summary>
    /// Message with no data; publishing it makes GoalService recompute which attention markers are
    /// shown.
    /// </summary>
    public class GoalUpdateAttentionCmd
    {

    }

    /// <summary>
    /// Message forwarded to every goal not yet completed, active or waiting; ev names the event and
    /// data carries its arguments, and either may be null.
    /// </summary>
    public class GoalEventCmd
    {
        public string ev;
        public object[] data;
    }

    /// <summary>
    /// Adds a goal's card without animation and reports done in its first Update; used for the
    /// goals shown at level load.
    /// </summary>
    class CreateGoalCmd : CommandSequencerAction
    {
        BaseGoal goal;
        GoalService service;

        public CreateGoalCmd(GoalService service, BaseGoal goal)
        {
            this.service = service;
            this.goal = goal;
        }

        public override bool Update()
        {
            // z is zeroed and scale set to one so the fetched copy sits in the panel's plane at
            // unit size, whatever transform it came out of the pool with.
            UIGoalEntity uiGoal = service.poolService.Fetch(service.poolName) as UIGoalEntity;
            uiGoal.goal = goal;

            var localPosition = uiGoal.transform.localPosition;
            localPosition.z = 0;
            uiGoal.transform.localPosition = localPosition;
            uiGoal.transform.localScale = Vector3.one;

            // Registering the card before UpdateState lets GetUIGoalFor find it from CheckGoals.
            service.currentUIGoals.Add(uiGoal);
            uiGoal.UpdateState();

            return true;
        }
    }

    /// <summary>
    /// Adds the card of a goal unlocked mid-level: it waits 0.5 s, then grows the card's width from
    /// 0 and fades it in, about one second each, and is done only when the coroutine sets
    /// completeFlag.
    /// </summary>
    class CreateGoalAnimatedCmd : CommandSequencerAction
    {
        BaseGoal goal;
        GoalService service;

        private bool completeFlag = false;
        private bool isCoroutineStarted;

        /// <summary>
        /// Counted down with Time.deltaTime in Update; at 60 frames per second the coroutine starts
        /// on about the 30th call.
        /// </summary>
        private float timeout = 0.5f;

        public CreateGoalAnimatedCmd(GoalService service, BaseGoal goal)
        {
            this.service = service;
            this.goal = goal;
        }

        public IEnumerator _ShowCoroutine()
        {
            UIGoalEntity uiGoal = service.poolService.Fetch(service.poolName) as UIGoalEntity;
            uiGoal.goal = goal;

            var localPosition = uiGoal.transform.localPosition;
            localPosition.z = 0;
            uiGoal.transform.localPosition = localPosition;
            uiGoal.transform.localScale = Vector3.one;

            service.currentUIGoals.Add(uiGoal);
            uiGoal.UpdateState();

            if (uiGoal != null)
            {
                CanvasGroup cg = uiGoal.GetComponent<CanvasGroup>();
                LayoutElement layoutElement = uiGoal.GetComponent<LayoutElement>();
                cg.alpha = 0;

                float t = 0;

                // Forces a layout pass so sizeDelta.x already holds the card's full width for its
                // new goal before preferredWidth is squeezed to 0.
                Canvas.ForceUpdateCanvases();

                float startSize = uiGoal.GetComponent<RectTransform>().sizeDelta.x;

                layoutElement.preferredWidth = 0;

                // t grows by frame time, so each phase lasts about one second at any frame rate;
                // the last step can stop just short of startSize, which the -1 below makes moot.
                while (t < 1.0f)
                {
                    layoutElement.preferredWidth = Mathf.Lerp(0, startSize, t);
                    t += Time.deltaTime;
                    yield return null;
                }

                // -1 clears the preferred width, so the layout goes back to the card's own size
                // instead of a fixed value.
                layoutElement.preferredWidth = -1;
                t = 0;

                while (t < 1.0f)
                {
                    cg.alpha = Mathf.Lerp(0, 1, t);
                    t += Time.deltaTime;
                    yield return null;
                }

                cg.alpha = 1;

                // Only set here; Update keeps returning false until this point.
                completeFlag = true;
            }

            yield return null;
        }

        public override bool Update()
        {
            timeout -= Time.deltaTime;

            if (timeout > 0)
            {
                return false;
            }

            // The flag starts the coroutine once, although Update keeps being called while it
            // runs.
            if (!isCoroutineStarted)
            {
                isCoroutineStarted = true;
                service.StartCoroutine(_ShowCoroutine());
            }

            return completeFlag;
        }
    }

    /// <summary>
    /// Removes a completed goal's card: it waits 1.5 s, fades the card out, shrinks its width to 0,
    /// then returns it to the pool; it is done when completeFlag is set.
    /// </summary>
    class RemoveGoalCmd : CommandSequencerAction
    {
        BaseGoal goal;
        GoalService service;

        private bool completeFlag = false;
        private bool isCoroutineStarted;

        /// <summary>
        /// Longer than the show delay, so the completed card stays for 1.5 s of frame time before
        /// its fade starts.
        /// </summary>
        private float timeout = 1.5f;

        public RemoveGoalCmd(GoalService service, BaseGoal goal)
        {
            this.service = service;
            this.goal = goal;
        }

        public IEnumerator _HideCoroutine()
        {
            UIGoalEntity uiGoal = service.GetUIGoalFor(goal);

            if (uiGoal != null)
            {
                CanvasGroup cg = uiGoal.GetComponent<CanvasGroup>();
                LayoutElement layoutElement = uiGoal.GetComponent<LayoutElement>();
                float t = 0;

                while (t < 1.0f)
                {
                    cg.alpha = Mathf.Lerp(1, 0, t);
                    t += Time.deltaTime;
                    yield return null;
                }

                float startSize = uiGoal.GetComponent<RectTransform>().sizeDelta.x;
                t = 0;

                while (t < 1.0f)
                {
                    layoutElement.preferredWidth = Mathf.Lerp(startSize, 0, t);
                    t += Time.deltaTime;
                    yield return null;
                }

                // After Release the card is also dropped from currentUIGoals, so GetUIGoalFor no
                // longer returns it.
                service.poolService.Release(uiGoal);
                service.currentUIGoals.Remove(uiGoal);

                // Width and alpha are restored after release so the next goal fetched from the
                // pool starts from normal layout and full opacity.
                layoutElement.preferredWidth = -1;
                cg.alpha = 1;

                completeFlag = true;
            }

            yield return null;
        }

        public override bool Update()
        {
            timeout -= Time.deltaTime;

            if (timeout > 0)
            {
                return false;
            }

            if (!isCoroutineStarted)
            {
                isCoroutineStarted = true;
                service.StartCoroutine(_HideCoroutine());
            }

            return completeFlag;
        }
    }

    /// <summary>
    /// The level's goals, read from table "goals", sections "level_<N>_goal_<i>" (i = 0, 1, ...;
    /// key "type" is resource, event or finished). Goals without showAfter are shown from the start,
    /// the others once the goal named by their showAfter is done (events reach them before that, so
    /// work done early counts). Done goals leave the goals panel; when all are done the level is won.
    /// </summary>
    public class GoalService : SystemServiceMonoBehavior
    {
        [Inject] public PoolService poolService;

        /// <summary>
        /// Prefab of a goal card; its pool name is stored in poolName for the commands' Fetch
        /// calls.
        /// </summary>
        public UIGoalEntity original;
        public string poolName;
        public List<UIGoalEntity> currentUIGoals = new List<UIGoalEntity>();

        /// <summary>
        /// goals holds every loaded goal in section order, and each one is in exactly one of
        /// activeGoals, waitingGoals or completedGoals.
        /// </summary>
        private List<BaseGoal> goals = new List<BaseGoal>();
        private List<BaseGoal> activeGoals = new List<BaseGoal>();
        private List<BaseGoal> waitingGoals = new List<BaseGoal>();
        private List<BaseGoal> completedGoals = new List<BaseGoal>();
        private CommandSequencer sequencer = new CommandSequencer();
        /// <summary>
        /// isStarted blocks CheckGoals and UpdateAttention until LevelGameStart; isWin stops
        /// CheckGoals once LevelGameWin is published, so it is sent once.
        /// </summary>
        private bool isStarted;
        private bool isWin;

        public override void Setup()
        {
            base.Setup();

            // No copies ahead: each goal's copy is made as it is fetched, so the panel keeps the goals' order.
            poolName = original.GetPoolName();
            poolService.Register(original, 0);

            this.OnEvent<GoalEventCmd>().Subscribe(x =>
            {
                foreach (var goal in goals)
                {
                    if (!completedGoals.Contains(goal))
                    {
                        // Null ev and data are replaced with an empty string and an empty array,
                        // so goals never get null from here.
                        goal.OnEvent(x.ev ?? string.Empty, x.data ?? new object[0]);
                    }
                }
                CheckGoals();
            });
            this.OnEvent<GoalUpdateAttentionCmd>().Subscribe(x => UpdateAttention());
            this.OnEvent<EventResourcesChanged>().Subscribe(x => CheckGoals());
            this.OnEvent<LevelGameStart>().Subscribe(x =>
            {
                isStarted = true;
                // Events and resource changes before the start are not checked, so this first
                // check picks up goals already met.
                CheckGoals();
                UpdateAttention();
            });
        }

        public override void Loaded()
        {
            base.Loaded();

            int level = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;
            // Sections are read for i = 0, 1, 2 and so on until the first empty one, so numbering
            // must have no gaps: with level_3_goal_0, _1 and _3, goal 3 is never read.
            for (int i = 0; ; i++)
            {
                IniSectionAccessor section = ConfigDatabase.instance.GetSection("goals", string.Format("level_{0}_goal_{1}", level, i));
                if (section.IsEmpty())
                {
                    break;
                }
                BaseGoal goal = CreateGoal(section);
                // An unknown type is logged and skipped, but the loop goes on to the next index.
                if (goal == null)
                {
                    continue;
                }
                goals.Add(goal);
                if (string.IsNullOrEmpty(goal.showAfter))
                {
                    activeGoals.Add(goal);
                    // Start-up goals get their card without animation; waiting goals get none
                    // until CheckGoals unlocks them.
                    sequencer.PushCmd(new CreateGoalCmd(this, goal));
                }
                else
                {
                    waitingGoals.Add(goal);
                }
            }
        }

        private BaseGoal CreateGoal(IniSectionAccessor section)
        {
            // Type matching ignores case; a missing type reads as empty and falls through to the
            // error.
            switch (section.GetString("type", string.Empty).ToLower())
            {
                case "resource":
                    return new ResourceGoal(section);
                case "event":
                    return new TaskEventGoal(section);
                case "finished":
                    return new TaskFinishedGoal(section);
            }
            Debug.LogError("GoalService: unknown goal type in " + section.GetString("id", string.Empty));
            return null;
        }

        /// <summary>The texts of the goals shown from the start (the briefing).</summary>
        public string[] GetStringGoals()
        {
            var texts = new List<string>();
            foreach (var goal in goals)
            {
                if (string.IsNullOrEmpty(goal.showAfter))
                {
                    texts.Add(goal.GetDescription());
                }
            }
            return texts.ToArray();
        }

        public UIGoalEntity GetUIGoalFor(BaseGoal goal)
        {
            // Returns null when the goal has no card, for example while its create command has not
            // run yet.
            return currentUIGoals.Find(x => x.goal == goal);
        }

        /// <summary>Moves done goals out, brings in the goals that follow them, wins when none is left.</summary>
        private void CheckGoals()
        {
            if (!isStarted || isWin)
            {
                return;
            }

            // Repeats until a pass completes nothing, because goals unlocked in a pass are not in
            // that pass's snapshot. Example: A completes and unlocks B, whose target was reached
            // early; pass 1 completes A, pass 2 completes B and pass 3 finds nothing.
            bool changed = true;
            while (changed)
            {
                changed = false;
                // Iterates a copy because completed goals are removed from activeGoals inside the
                // loop.
                foreach (var goal in activeGoals.ToArray())
                {
                    UIGoalEntity uiGoal = GetUIGoalFor(goal);
                    if (uiGoal != null)
                    {
                        uiGoal.UpdateState();
                    }
                    // A goal's Update returning true is treated as its completion.
                    if (!goal.Update())
                    {
                        continue;
                    }
                    changed = true;
                    goal.Stop();
                    activeGoals.Remove(goal);
                    completedGoals.Add(goal);
                    // The finished goal's markers are hidden at once; the full UpdateAttention
                    // after the loop then shows the markers of newly active goals.
                    HideAttention(goal);
                    sequencer.PushCmd(new RemoveGoalCmd(this, goal));

                    // Every waiting goal whose showAfter equals this goal's id is unlocked, so one
                    // goal can unlock several; a showAfter that matches no goal id keeps its goal
                    // waiting, and then the win below is never reached.
                    foreach (var next in waitingGoals.ToArray())
                    {
                        if (next.showAfter == goal.id)
                        {
                            waitingGoals.Remove(next);
                            activeGoals.Add(next);
                            sequencer.PushCmd(new CreateGoalAnimatedCmd(this, next));
                        }
                    }
                }
            }

            UpdateAttention();

            // goals.Count > 0 keeps a level with no loaded goals from being won here.
            if (goals.Count > 0 && activeGoals.Count == 0 && waitingGoals.Count == 0)
            {
                isWin = true;
                Publish(new LevelGameWin());
            }
        }

        /// <summary>Marks the shown goals' targets that are in the level and not yet ordered.</summary>
        private void UpdateAttention()
        {
            if (!isStarted)
            {
                return;
            }
            var taskService = uFrameKernel.Container.Resolve<TaskService>();
            foreach (var goal in activeGoals)
            {
                var current = goal.GetTargets();
                var attention = goal.accessor.GetStringArray("attention");
                // Targets that are null or lack a ResourceMapEntity are skipped and get neither
                // message.
                foreach (var target in goal.GetAttentionTargets())
                {
                    var entity = target != null ? target.GetComponent<ResourceMapEntity>() : null;
                    if (entity == null)
                    {
                        continue;
                    }
                    // Example: an active target listed by GetTargets that has a task ordered for
                    // it gets HideAttentionCmd; once GetTaskForTarget returns null for it, the
                    // next UpdateAttention shows it again.
                    bool show = target.activeInHierarchy
                        && (System.Array.IndexOf(current, target) > -1 || System.Array.IndexOf(attention, entity.guid) > -1)
                        && (taskService == null || taskService.GetTaskForTarget(entity) == null);
                    if (show)
                    {
                        Publish(new ShowAttentionCmd { target = entity });
                    }
                    else
                    {
                        Publish(new HideAttentionCmd { target = entity });
                    }
                }
            }
        }

        private void HideAttention(BaseGoal goal)
        {
            // Hides every attention target of the goal, whatever UpdateAttention last published
            // for it.
            foreach (var target in goal.GetAttentionTargets())
            {
                var entity = target != null ? target.GetComponent<ResourceMapEntity>() : null;
                if (entity != null)
                {
                    Publish(new HideAttentionCmd { target = entity });
                }
            }
        }

        public void Update()
        {
            // Drives the card commands each frame; no card is added or removed without this call.
            sequencer.Update();
        }
    }
}
