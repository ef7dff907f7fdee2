/*
 * Drives a character that, while idle, walks to a resource target that has work, cancels that
 * target's task if it has not yet started, and runs back to its spawn point with a bag. While FREE
 * and activated, Update counts down a randomized timer and, when it expires, scans the targets for
 * one with work and an open path. Each route is pushed onto the brain as tasks that end by setting
 * state back to FREE. A click, a disabling EnableThiefCmd or a LevelGameWin clears the brain and
 * mover and sends it home.
 */
using System;
using Common;
using Invert.Attributes;
using GartaLin.Services;
using UniRx;
using UnityEngine;
using GartaLin.Classes.CharacterActions;

namespace GartaLin.Classes
{
    public class Thief : CharacterEntity
    {
        public enum eState
        {
            WORKING,
            FREE,
        }

        public ResourceMapEntity[] targets;
        /// <summary>
        /// Update scans for targets only while FREE. StartTarget sets WORKING, and the last task of
        /// every route sets FREE again.
        /// </summary>
        public eState state = eState.FREE;
        private Vector3 homePosition;
        private GameObject homeObject;

        private Timer checkTimer;
        public float minCheckTimeout = 15f;
        public float maxCheckTimeout = 30f;

        private Animator animator;
        private bool isHaveBag;

        /// <summary>
        /// Stays false on the way to a target. It becomes true after the steal attempt or a click,
        /// and while true further clicks are ignored.
        /// </summary>
        private bool isRunning;

        private float walkSpeed = 1f;
        private float runSpeed = 2f;

        /// <summary>
        /// When false, Update stops looking for new targets but still updates the animator and
        /// calls base.Update.
        /// </summary>
        private bool isThiefActivated = true;

        public override void Awake()
        {
            base.Awake();
            this.OnEvent<EnableThiefCmd>().Subscribe(x =>
            {
                isThiefActivated = x.state;
                if (!x.state)
                {
                    // Disabling the thief sends it home by the same path as a click, including the
                    // achievement event if it is not already running.
                    OnInputDown();
                }
            });
            homePosition = transform.position;
            // The spawn position is wrapped in its own GameObject because CharacterTaskMoveTo
            // takes a GameObject as its destination.
            homeObject = new GameObject("home_for_thief");
            homeObject.transform.position = homePosition;
            animator = GetComponent<Animator>();
            
            this.OnEvent<LevelGameWin>().Subscribe(x =>
            {
                // On a win the thief is sent home without the achievement event and without
                // changing isRunning, unlike OnInputDown.
                brain.Reset();
                mover.Clear();
                brain.PushTask(new CharacterTaskMoveTo(homeObject));
                brain.PushTask(new CharacterFunctionTask((c) =>
                {
                    state = eState.FREE;
                }));
            });
        }

        public override void OnInputDown()
        {
            base.OnInputDown();

            // Once isRunning is set, clicks do nothing until StartTarget clears it on the next
            // outing.
            if (!isRunning)
            {
                Publish(new AchievementCounterEvent() { ev = "THIEF_CLICK" });
                brain.Reset();
                mover.Clear();

                isRunning = true;
                brain.PushTask(new CharacterTaskMoveTo(homeObject));
                brain.PushTask(new CharacterFunctionTask((c) =>
                {
                    state = eState.FREE;
                }));
            }
        }

        public override void Update()
        {
            if (state == eState.FREE && isThiefActivated)
            {
                if (checkTimer == null)
                {
                    // Created lazily on the first free frame, with a random timeout between the
                    // min and max (15 to 30 seconds by default).
                    checkTimer = new Timer(UnityEngine.Random.Range(minCheckTimeout, maxCheckTimeout));
                }

                if (checkTimer.Tick(-1f))
                {
                    // The timer restarts with a new random timeout whether or not a target is
                    // found, so a failed scan waits a full interval.
                    checkTimer.Restart(UnityEngine.Random.Range(minCheckTimeout, maxCheckTimeout));

                    // Targets are tried in array order and null entries are skipped. The first
                    // target with available work and a reachable path wins.
                    for (int i = 0; i < targets.Length; i++)
                    {
                        if (targets[i] != null)
                        {
                            if (targets[i].IsWorkAvailable())
                            {
                                if (CheckPathForTarget(targets[i]))
                                {
                                    StartTarget(targets[i]);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            ProcessAnimatorParameters();

            base.Update();
        }

        public bool CheckPathForTarget(ResourceMapEntity target)
        {
            PathRequestEvent pathRequestEvent = new PathRequestEvent()
            {
                from = this.gameObject,
                to = target.GetGameObject()
            };

            Publish(pathRequestEvent);

            // The result is read right after Publish, so a handler must fill it during that call.
            // A missing, invalid or blocked path counts as unreachable.
            return pathRequestEvent.result != null && pathRequestEvent.result.IsValid() &&
                   !pathRequestEvent.result.IsBlocked();
        }

        protected virtual void ProcessAnimatorParameters()
        {
            animator.SetBool("free_mode", !isRunning);
            animator.SetFloat("have_bag", isHaveBag ? 1 : 0);
        }

        public void StartTarget(ResourceMapEntity target)
        {
            // Clearing the bag and isRunning resets the animator to walking mode for the trip out.
            state = eState.WORKING;
            isHaveBag = false;
            isRunning = false;

            brain.PushTask(new CharacterTaskMoveTo(target.gameObject));

            brain.PushTask(new CharacterFunctionTask((c) =>
            {
                // Work availability is checked again on arrival because it may have changed during
                // the walk.
                if (target.IsWorkAvailable())
                {
                    RequestTaskCmd requestTaskEvent = new RequestTaskCmd() { taskTarget = target };
                    Publish(requestTaskEvent);

                    // Only a task that is missing or has not started running is cancelled and
                    // finished. That counts as a successful theft and gives the bag, so the thief
                    // returns at run speed.
                    if (requestTaskEvent.result == null || requestTaskEvent.result.status == Task.eTaskStatus.NONE ||
                        requestTaskEvent.result.status == Task.eTaskStatus.PENDING ||
                        requestTaskEvent.result.status == Task.eTaskStatus.PREPARING ||
                        requestTaskEvent.result.status == Task.eTaskStatus.WAITING_OTHERS)
                    {
                        Publish(new CancelTaskCmd() { taskTarget = target });
                        target.OnTaskFinished();

                        isHaveBag = true;
                    }
                }

                // Set whether or not anything was stolen, so the return trip always plays in
                // non-free mode.
                isRunning = true;
            }));

            brain.PushTask(new CharacterTaskMoveTo(homeObject));
            brain.PushTask(new CharacterFunctionTask((c) =>
            {
                state = eState.FREE;
            }));
        }

        public override void LoadConfig()
        {
            base.LoadConfig();
            // The config keys fall back to the same defaults as the field initialisers.
            walkSpeed = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("thief.walkspeed", 1f);
            runSpeed = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("thief.runspeed", 2f);
        }

        public override float GetCurrentSpeed()
        {
            // Speed depends only on the bag. For example, with the defaults the thief walks at 1
            // out and runs at 2 back after a successful theft.
            return isHaveBag ? GetRunSpeed() : GetWalkSpeed();
        }

        public virtual float GetWalkSpeed()
        {
            return walkSpeed;
        }

        public virtual float GetRunSpeed()
        {
            return runSpeed;
        }
    }
}
