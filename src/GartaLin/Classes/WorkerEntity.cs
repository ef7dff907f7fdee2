/*
 * A worker character that takes tasks, walks between its home building and task targets, carries
 * resources back and reacts to pause, spells and a level win. StartTask clears the brain and
 * pushes a chain of character tasks: a delay, exit home, move to the target, wait for others, the
 * target's own work, completion, then a resource return or a walk home. Callbacks inside that
 * chain call back into GetCurrentTask, CompleteTask and workerStatus. Speeds come from LoadConfig
 * and are scaled by spell state, level-win mode and slowDownFactor, with mover.UpdateSpeed called
 * when the slowdown or the RUN_FAST spell changes. Every frame OnUpdate cancels work on a depleted
 * target, plays random idle animations and syncs animator parameters and effects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GartaLin.Classes.CharacterActions;
using UniRx;
using uFrame.Kernel;
using Object = UnityEngine.Object;

using GartaLin.Services;
using GartaLin.Classes;
using GartaLin.Components;

namespace GartaLin.Classes
{
public class WorkerEntity : CharacterEntity
{
    /// <summary>
    /// Resolved in KernelLoaded; the speed getters check it for null.
    /// </summary>
    public GartaLin.Services.SpellService spellService;

    /// <summary>
    /// Defaults only: LoadConfig overwrites both speeds from the "&lt;id&gt;.walkspeed" and
    /// "&lt;id&gt;.runspeed" keys.
    /// </summary>
    public float walkSpeed = 1f;

    public float runSpeed = 2f;

    /// <summary>
    /// Found in Awake as the child "Misc_Shadow"; Hide turns it off together with the main sprite.
    /// </summary>
    public SpriteRenderer miscShadow;

    /// <summary>
    /// If this is still null when KernelLoaded runs, the MainBuilding is adopted as home and the
    /// worker registers itself.
    /// </summary>
    public LivingBuilding home;
    /// <summary>
    /// Slot passed to CharacterTaskMoveTo when walking home; it is reset to 0 when the MainBuilding
    /// is adopted.
    /// </summary>
    public int homeSlot = 0;
    /// <summary>
    /// Read by GetAnimatorSpeed, so a busy worker on a ladder also animates faster under RUN_FAST
    /// while its mover is not moving.
    /// </summary>
    public bool isOnLadder;
    public Animator animator;
    /// <summary>
    /// Picks the hero-only paths in CanMove and OnLevelWin, and is the key passed to
    /// TaskService.IsHaveOrderedTask.
    /// </summary>
    public eWorkerType workerType = eWorkerType.WORKER;
    /// <summary>
    /// FREE selects walk speed, the free_mode animator flag and idle animations; BUSY selects run
    /// speed.
    /// </summary>
    public eWorkerStatus workerStatus = eWorkerStatus.FREE;
    /// <summary>
    /// Set by StartTask and cleared by CompleteTask, _WaitForCancel, or OnUpdate when the target
    /// runs out of work.
    /// </summary>
    private Task currentTask;
    /// <summary>
    /// Null or empty means nothing is carried; DropBag publishes the contents and then clears it.
    /// </summary>
    private Resource[] resourceBag;
    public SpriteRenderer spriteRenderer;
    public FXEntity fx_Walk;
    public FXEntity fx_Run;
    public FXEntity fx_Aura;
    /// <summary>
    /// Switched on during the level-win walk; doubles run speed and the base animator speed.
    /// </summary>
    public bool isLevelWinMode = false;
    /// <summary>
    /// When false the worker stays visible, greets on level start and plays idle animations; when
    /// true the first sequence ends inside home.
    /// </summary>
    public bool isNeedHideHome = true;
    /// <summary>
    /// A negative value lets GetMovingState derive the state from workerStatus; otherwise it is
    /// cast, so 2 gives PANDA.
    /// </summary>
    public int overrideMovingState = -1;
    private Timer idleTimer;

    private TaskService taskService;

    /// <summary>
    /// Number of idle animation variants; 0 turns idle triggers off, and with 3 the idle_type is
    /// drawn from 0, 1 or 2.
    /// </summary>
    public int idleCount ;

    //max footstep sound can play only once at itme
    private const float footstepSoundTimeoutMax = 8f;
    /// <summary>
    /// Static, so every worker shares one footstep window measured in real time since startup.
    /// </summary>
    static float lastFootstepSoundTime = 0;
    private float spellRunFastMultiplier = 1.5f;
    private float spellWorkFastMultiplier = 2;
    /// <summary>
    /// 1 normally, 0.5 while a slowdown effect runs.
    /// </summary>
    private float slowDownFactor = 1;
    /// <summary>
    /// Bounds in seconds for the random gap between idle animations.
    /// </summary>
    private float idleTimerMin = 5;
    private float idleTimerMax = 15;

    /// <summary>
    /// Halves walk, run and animator speeds; mover.UpdateSpeed applies the change at once instead
    /// of waiting for the next move.
    /// </summary>
    void OnSlowdownEffectStart()
    {
        this.slowDownFactor = 0.5f;
        if (mover != null)
            mover.UpdateSpeed();
    }

    void OnSlowdownEffectStop()
    {
        this.slowDownFactor = 1f;
        if (mover != null)
            mover.UpdateSpeed();
    }

    /// <summary>
    /// The idle timer starts at a random 5 to 15 seconds so that workers do not idle in step.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        idleTimer = new Timer(UnityEngine.Random.Range(idleTimerMin, idleTimerMax), 1);

        var shadow = transform.Find("Misc_Shadow");

        if (shadow != null)
        {
            miscShadow = shadow.GetComponent<SpriteRenderer>();
        }
        
        spriteRenderer = GetComponent<SpriteRenderer>();

        // Pausing freezes the animation by setting animator speed to 0; unpausing sets it back to
        // 1.
        this.OnEvent<PauseEvent>().Subscribe(x => {
            if (animator != null)
            {
                if (x.isPaused)
                {
                    animator.speed = 0f;
                }
                else
                {
                    animator.speed = 1f;
                }
            }
        });
    }

    /// <summary>
    /// Hides only this renderer and the shadow, unlike EnterHome, which toggles every
    /// SpriteRenderer on the object.
    /// </summary>
    public void Hide()
    {
        spriteRenderer.enabled = false;

        if (miscShadow != null)
        {
            miscShadow.enabled = false;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Keeps each renderer's RGB and replaces only alpha, across the spriteRenderers array from the
    /// base class.
    /// </summary>
    public void SetAlpha(float alpha)
    {
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            var color = spriteRenderers[i].color;
            color.a = alpha;

            spriteRenderers[i].color = color;
        }
    }

    public override void KernelLoaded()
    {
        base.KernelLoaded();

        animator = GetComponent<Animator>();

        spellService = uFrameKernel.Container.Resolve<GartaLin.Services.SpellService>();
        // Only visible workers greet; the exception is swallowed so a missing animator does not
        // break the event handler.
        this.OnEvent<LevelGameStart>().Subscribe(x => {
            try
            {
                if (!isNeedHideHome)
                {
                    animator.SetTrigger("hello");
                }
            }
            catch (Exception)
            {

            }
        });

        // RUN_FAST changes GetRunSpeed, so the mover is refreshed when the spell starts and when
        // it stops.
        this.OnEvent<OnSpellStartedEvent>().Subscribe(x => {
            if (x.spellType == eSpellType.RUN_FAST)
            {
                mover.UpdateSpeed();
            }
        });

        this.OnEvent<OnSpellStoppedEvent>().Subscribe(x => {
            if (x.spellType == eSpellType.RUN_FAST)
            {
                mover.UpdateSpeed();
            }
        });

        this.OnEvent<LevelGameWin>().Subscribe(x =>
        {
            // StartCoroutine cannot run on an inactive GameObject, so hidden workers skip the win
            // sequence.
            if (gameObject.activeSelf)
                StartCoroutine(OnLevelWin());
        });

        // A worker placed without a home stays BUSY while it waits for a path to the MainBuilding,
        // registers, turns FREE, walks to slot 0 and enters home if required.
        if (home == null)
        {
            workerStatus = eWorkerStatus.BUSY;
            home = FindObjectOfType<MainBuilding>();
            homeSlot = 0;
            brain.PushTask(new CharacterTaskWaitForPath(home.gameObject));
            brain.PushTask(new CharacterFunctionTask(character =>
            {
                Publish(new RegisterWorkerCmd
                {
                    worker = character.GetComponent<WorkerEntity>()
                });
            }));
            brain.PushTask(new CharacterFunctionTask(character =>
            {
                (character as WorkerEntity).workerStatus = eWorkerStatus.FREE;
            }));

            brain.PushTask(new CharacterTaskMoveTo(home.GetGameObject(), homeSlot));
            if (isNeedHideHome)
            {
                brain.PushTask(new CharacterTaskEnterHome());
            }
        }

        // Cached here; IsHaveOrderedTaskForMe resolves the service itself if it is called before
        // this point.
        taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();
    }

    /// <summary>
    /// Waits one frame, then acts only when no Cutscene exists: it drops the bag without delivering
    /// it, clears brain and mover, and dances for 1 to 2.5 seconds.
    /// </summary>
    public virtual IEnumerator OnLevelWin()
    {
        yield return null;
        var cutscene = FindObjectOfType<Cutscene>();
        if (cutscene == null)
        {
            SetCarrying(null);

            brain.Reset();
            mover.Clear();

            // Only non-WORKER types exit home before dancing.
            if (workerType != eWorkerType.WORKER)
                brain.PushTask(new CharacterTaskExitHome());

            brain.PushTask(new CharacterFunctionTask(character =>
            {
                (character as WorkerEntity).workerStatus = eWorkerStatus.BUSY;
                var characterAnimator = character.GetComponent<Animator>();
                characterAnimator.SetBool("action", false);               
                characterAnimator.SetBool("dancing", true);
            }));

            brain.PushTask(new CharacterTaskTimeout(UnityEngine.Random.Range(1, 2.5f)));

            // The exit is the MapEntity whose guid is "exitmarker".
            var exitObject = FindObjectsOfType<MapEntity>().Where(x => x.guid == "exitmarker").FirstOrDefault();

            // With no exit the hero finishes right after dancing and other workers keep dancing.
            if (exitObject == null)
            {
                if (workerType == eWorkerType.MAINHERO)
                {
                    brain.PushTask(new CharacterFunctionTask(x => Publish(new HeroAnimationWinFinish())));
                }
            }
            else
            {
                // The path is checked from the MainBuilding, and result is read right after
                // Publish returns.
                var pathRequest = new PathRequestEvent() { from = FindObjectOfType<MainBuilding>().gameObject, to = exitObject.gameObject };
                Publish(pathRequest);
                if (pathRequest.result != null && pathRequest.result.IsValid() && !pathRequest.result.IsBlocked())
                {
                    brain.PushTask(new CharacterFunctionTask(character =>
                    {
                        (character.GetComponent<Animator>()).SetBool("dancing", false);
                    }));

                    
                    brain.PushTask(new CharacterTaskExitHome());

                    brain.PushTask(new CharacterFunctionTask(c =>
                    {
                        isLevelWinMode = true;
                    }));

                    // A hero whose home can move walks into it, sends the home to the exit, and
                    // waits until the home mover has no target before finishing.
                    if (workerType == eWorkerType.MAINHERO && home != null && home.gameObject.GetComponent<Mover>() != null)
                    {
                        brain.PushTask(new CharacterTaskMoveTo(home.gameObject, 0));
                        brain.PushTask(new CharacterTaskEnterHome());
                        brain.PushTask(new CharacterFunctionTask(x =>
                        {
                            var homeMover = home.GetComponent<Mover>();
                            if (homeMover != null)
                            {
                                homeMover.MoveTo(exitObject.gameObject);
                            }
                        }));
                        brain.PushTask(new CharacterTaskWaitCondition(x =>
                        {
                            var homeMover = home.GetComponent<Mover>();
                            if (homeMover == null || !homeMover.IsHaveTarget())
                            {
                                return true;
                            }

                            return false;
                        }));
                        brain.PushTask(new CharacterFunctionTask(x => Publish(new HeroAnimationWinFinish())));
                    }
                    else
                    {
                        // Otherwise the worker walks to the exit itself, and only the hero
                        // publishes the finish event after arriving.
                        brain.PushTask(new CharacterTaskMoveTo(exitObject.gameObject, 0));


                        if (workerType == eWorkerType.MAINHERO)
                        {
                            brain.PushTask(new CharacterFunctionTask(x => Publish(new HeroAnimationWinFinish())));
                        }
                    }
                }
                else
                {
                    if (workerType == eWorkerType.MAINHERO)
                    {
                        brain.PushTask(new CharacterFunctionTask(x => Publish(new HeroAnimationWinFinish())));
                    }
                }
            }        
        }
    }

    /// <summary>
    /// Per-worker keys use the id: for id "worker" the walk speed key is "worker.walkspeed", with a
    /// default of 1.
    /// </summary>
    public override void LoadConfig()
    {
        base.LoadConfig();
        walkSpeed = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat(string.Format("{0}.walkspeed", id), 1f);
        runSpeed = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat(string.Format("{0}.runspeed", id), 2);

        spellRunFastMultiplier = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("spell.run_fast.multiplier", 1.5f);
        spellWorkFastMultiplier = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("spell.work_fast.multiplier", 2f);

    }


    /// <summary>
    /// Replaces whatever the worker was doing; slot 3 waits 3 × 0.5 = 1.5 s before leaving, which
    /// staggers a group.
    /// </summary>
    public void StartTask(Task task)
    {
        ResetBrain();

        workerStatus = eWorkerStatus.BUSY;
        currentTask = task;
        task.Preparing();

        brain.PushTask(new CharacterTaskTimeout(task.slotIndex * 0.5f));
        brain.PushTask(new CharacterTaskExitHome());
        // A lone worker passes slot -1; in a group each worker goes to its own slotIndex.
        brain.PushTask(new CharacterTaskMoveTo(task.target.GetGameObject(), task.target.GetWorkerCount() == 1 ? -1 : task.slotIndex));

        brain.PushTask(new CharacterFunctionTask(character =>
        {
            (character as WorkerEntity).GetCurrentTask().WaitingOthers();
        }));
        brain.PushTask(new CharacterWaitOthersTask());

        brain.PushTask(new CharacterFunctionTask(character =>
        {
            (character as WorkerEntity).GetCurrentTask().Running();
        }));
        // The target inserts its own work tasks between Running and CompleteTask.
        task.target.SetupTask(brain);

        brain.PushTask(new CharacterFunctionTask(character =>
        {
            (character as WorkerEntity).CompleteTask();
        }));

        // Only the slot-0 worker on a non-building target with produce carries resources back; on
        // a tree with three workers, slots 1 and 2 go through FreeWorker instead.
        if (!(task.target is BaseBuilding) && task.target.GetProduce() != null && task.target.GetProduce().Length > 0 && task.slotIndex == 0)
        {
            brain.PushTask(new CharacterReturnResourcesTask());
            brain.PushTask(new CharacterFunctionTask(character =>
            {
                (character as WorkerEntity).workerStatus = eWorkerStatus.FREE;
            }));
            brain.PushTask(new CharacterTaskReturnHome());
        }
        else
        {
            FreeWorker();
        }
    }

    /// <summary>
    /// A free hero is held in place while an ordered task waits for its type.
    /// </summary>
    public bool CanMove()
    {
        if(workerType == eWorkerType.MAINHERO && workerStatus == eWorkerStatus.FREE && IsHaveOrderedTaskForMe())
        {
            return false;
        }

        return true;
    }

    public bool IsHaveOrderedTaskForMe()
    {
        if(taskService != null)
        {
            return taskService.IsHaveOrderedTask(workerType);
        }
        return uFrameKernel.Container.Resolve<TaskService>().IsHaveOrderedTask(workerType);
    }

    /// <summary>
    /// Appends to the current queue without a reset, so it runs after the steps already queued:
    /// FREE, a 2-second pause, then home.
    /// </summary>
    public void FreeWorker()
    {
        brain.PushTask(new CharacterFunctionTask(character =>
        {
            (character as WorkerEntity).workerStatus = eWorkerStatus.FREE;
        }));

        brain.PushTask(new CharacterTaskTimeout(2f));

        brain.PushTask(new CharacterTaskReturnHome());
    }

    public void ResetBrain()
    {
        brain.Reset();
        mover.Clear();
    }


    public override void OnUpdate()
    {
        base.OnUpdate();
        // Idle animations play only for visible, free workers that have variants; each firing
        // re-rolls a 5 to 15 second gap.
        if (!isNeedHideHome && workerStatus == eWorkerStatus.FREE && idleCount > 0 && idleTimer.Tick())
        {
            idleTimer.Restart(UnityEngine.Random.Range(idleTimerMin, idleTimerMax));

            try
            {
                this.animator.SetFloat("idle_type", UnityEngine.Random.Range(0, idleCount));
                this.animator.SetTrigger("idle");
            }
            catch(Exception)
            {

            }

        }

        if (currentTask != null)
        {
            // A restoreable target that no longer has work cancels the task for everyone and sends
            // this worker home.
            if (currentTask.target is ResourceRestoreable && !(currentTask.target as ResourceRestoreable).IsWorkAvailable())
            {
                Publish(new CancelTaskCmd { taskTarget = currentTask.target });
                ResetBrain();
                FreeWorker();
                currentTask = null;
            }
        }

        ProcessAnimatorParameters();
        ProcessMovingFX();
    }

    /// <summary>
    /// Trails show only while RUN_FAST is active and the worker moves, walk trails for free workers
    /// and run trails for busy ones; the aura needs BAG_BONUS, a busy worker and a non-empty bag.
    /// </summary>
    public void ProcessMovingFX()
    {           
        var canWalk = false;
        var canRun = false;
        var canBagBonus = false;


        if (fx_Walk != null && fx_Run != null && spellService.IsSpellRunning(eSpellType.RUN_FAST) && mover.IsMoving())
        {
            if (workerStatus == eWorkerStatus.FREE)
            {
                canWalk = true;
            }
            else
            {
                canRun = true;
            }
        }

        if (fx_Aura != null && spellService.IsSpellRunning(eSpellType.BAG_BONUS) && !IsFree() && resourceBag != null && resourceBag.Length > 0)
        {
            canBagBonus = true;
        }

        if (canBagBonus)
        {
            // Emission is started or stopped only on a change, so it is not restarted every frame.
            if (!fx_Aura.IsEmissionEnabled())
            {
                fx_Aura.StartEmission();
            }
        }      
        else if (fx_Aura != null && fx_Aura.IsEmissionEnabled())
        {
            fx_Aura.StopEmission();
        }

        if (canWalk)
        {
            if (!fx_Walk.IsEmissionEnabled())
            {
                fx_Walk.StartEmission();
            }
        }
        else if (fx_Walk != null && fx_Walk.IsEmissionEnabled())
        {
            fx_Walk.StopEmission();
        }

        if (canRun)
        {
            if (!fx_Run.IsEmissionEnabled())
            {
                fx_Run.StartEmission();
            }
        }
        else if (fx_Run != null && fx_Run.IsEmissionEnabled())
        {
            fx_Run.StopEmission();
        }
    }

    protected virtual void ProcessAnimatorParameters()
    {
        animator.SetBool("free_mode", workerStatus == eWorkerStatus.FREE);
        // Passed as a float, 1 or 0.
        animator.SetFloat("have_bag", (IsCarryingAnything() ? 1f : 0f));
    }

    public override Task GetCurrentTask()
    {
        return currentTask;
    }

    /// <summary>
    /// Deferred through a coroutine so the reset waits until the mover is no longer paused.
    /// </summary>
    public virtual void CancelTask()
    {
        StartCoroutine(_WaitForCancel());
    }

    /// <summary>
    /// A paused mover counts as not free even when the status is FREE.
    /// </summary>
    public bool IsFree()
    {
        return workerStatus == eWorkerStatus.FREE && !mover.IsPaused();
    }

    /// <summary>
    /// Unlike the depleted-target path in OnUpdate, this sets FREE at once and returns home with no
    /// 2-second pause.
    /// </summary>
    public IEnumerator _WaitForCancel()
    {
        while (mover.IsPaused())
        {
            yield return null;
        }

        ResetBrain();
        currentTask = null;
        workerStatus = eWorkerStatus.FREE;
        brain.PushTask(new CharacterTaskReturnHome());
    }

    /// <summary>
    /// Expects a current task; it is reached through the step queued by StartTask.
    /// </summary>
    public virtual void CompleteTask()
    {
        currentTask.Complete();
        currentTask = null;
    }

    public void SetCarrying(Resource[] resources)
    {
        resourceBag = resources;
    }

    public bool IsCarryingAnything()
    {
        return resourceBag != null && resourceBag.Length > 0;
    }

    /// <summary>
    /// Needs a home while carrying, for the hint position; the bag is cleared whether or not
    /// anything was delivered.
    /// </summary>
    public void DropBag()
    {
        if (IsCarryingAnything())
        {
            Publish(new ShowFloatResources { resources = resourceBag, position = home.GetHintPosition() });
            Publish(new PushResourcesCmd { resources = resourceBag, isPlayerAchievement = true });
            SoundManager.GetInstance().PlaySound(transform.position, "put_resource");
        }
        resourceBag = null;
    }

    public bool HaveTask()
    {
        return currentTask != null;
    }

    public virtual eMovingState GetMovingState()
    {
        if(overrideMovingState < 0)
            return workerStatus == eWorkerStatus.FREE ? eMovingState.WALK : eMovingState.RUN;

        return (eMovingState)this.overrideMovingState;

    }

    /// <summary>
    /// PANDA and any unknown state fall back to walk speed.
    /// </summary>
    public override float GetCurrentSpeed()
    {
        switch (GetMovingState())
        {
            case eMovingState.WALK:
                return GetWalkSpeed();               
            case eMovingState.RUN:
                return GetRunSpeed();

            default:
                return GetWalkSpeed();            
        }
    }

    public virtual float GetWalkSpeed()
    {
        return walkSpeed * slowDownFactor;
    }

    /// <summary>
    /// With runSpeed 2, RUN_FAST at 1.5 and a 0.5 slowdown: 2 × 1.5 × 0.5 = 1.5; without the spell
    /// but in win mode: 2 × 2 × 0.5 = 2.
    /// </summary>
    public virtual float GetRunSpeed()
    {
        if (spellService != null && spellService.IsSpellRunning(eSpellType.RUN_FAST))
        {
            return runSpeed
                 * spellRunFastMultiplier
                 * slowDownFactor;
        }
        else
            return runSpeed
                  * (this.isLevelWinMode ? 2f : 1f)
                  * slowDownFactor;
    }

    /// <summary>
    /// Checked in order: a busy worker that is moving, or on a ladder, under RUN_FAST gets the
    /// multiplier; a busy worker in an interaction gets the interaction speed; all others get base
    /// × win mode × slowdown.
    /// </summary>
    public override float GetAnimatorSpeed()
    {
        if(workerStatus != eWorkerStatus.FREE)
        {
            if(mover.IsMoving())
            {
                if(spellService !=null)
                {
                    if (spellService.IsSpellRunning(eSpellType.RUN_FAST))
                    {
                        return spellRunFastMultiplier * slowDownFactor;
                    }
                }
            }
            else if(isOnLadder)
            {
                if (spellService != null)
                {
                    if (spellService.IsSpellRunning(eSpellType.RUN_FAST))
                    {
                        return spellRunFastMultiplier * slowDownFactor;
                    }
                }
            }

            if(brain.GetCurrentTask() is CharacterInteractionTask)
            {
                return GetInteractionSpeed();
            }
        }

        return  base.GetAnimatorSpeed() 
            * (this.isLevelWinMode ? 2f : 1f)
            * slowDownFactor;
    }

    /// <summary>
    /// Under WORK_FAST the multiplier (2 by default) replaces the base speed and is not scaled by
    /// the slowdown.
    /// </summary>
    public override float GetInteractionSpeed()
    {
        if (spellService != null)
        {
            if (spellService.IsSpellRunning(eSpellType.WORK_FAST))
            {
                return spellWorkFastMultiplier;
            }
        }

        return base.GetInteractionSpeed();
    }

    public enum eMovingState
    {
        WALK,RUN,PANDA
    }

    /// <summary>
    /// Does nothing without a home; otherwise the building takes the worker and all sprites are
    /// hidden.
    /// </summary>
    public void EnterHome()
    {
        if (home != null)
        {
            home.EnterWorker(this);
            gameObject.ToggleComponents<SpriteRenderer>(false);
        }
    }

    /// <summary>
    /// Footsteps play only when ExitWorker returns true and at least 8 s have passed since any
    /// worker's last footsteps; sprites come back either way.
    /// </summary>
    public void ExitHome()
    {
        if (home != null)
        {

            if (home.ExitWorker(this))
            {
                //no footstep sound yet or timeout footstep sound pass
                var now = Time.realtimeSinceStartup;
                if (now - lastFootstepSoundTime > footstepSoundTimeoutMax)
                {
                    lastFootstepSoundTime = Time.realtimeSinceStartup;
                    SoundManager.GetInstance().PlaySound("footsteps", false);
                }
            }

            gameObject.ToggleComponents<SpriteRenderer>(true);
        }
    }

    /// <summary>
    /// Raises layer idx to full weight without lowering the others, and fetches the Animator if
    /// KernelLoaded has not run yet.
    /// </summary>
    public virtual void SetSkinIndex(int idx)
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
        animator.SetLayerWeight(idx, 1f);
    }

    /// <summary>
    /// Because of &lt;=, ties go to the higher index: weights [1, 0, 1] give 2. Starting at
    /// float.MinValue means layer 0 is at least chosen.
    /// </summary>
    public virtual int GetSkinIndex()
    {
        float maxWeight = float.MinValue;
        int idx = 0;
        for (int i = 0; i < animator.layerCount; i++)
        {
            if(maxWeight <= animator.GetLayerWeight(i))
            {
                idx = i;
                maxWeight = animator.GetLayerWeight(i);
            }
        }

        return idx;
    }   

    public enum eWorkerStatus
    {
        FREE, BUSY
    }


    public enum eWorkerType
    { 
        WORKER, MAINHERO,CUSTOM1,CUSTOM2,CUSTOM3,CUSTOM4,CUSTOM5,CUSTOM6,CUSTOM7,CUSTOM8,CUSTOM9,TMERIC,
    }

}
}
