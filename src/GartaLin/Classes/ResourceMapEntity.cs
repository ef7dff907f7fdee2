/*
 * A clickable map object that workers perform tasks on. A click asks TaskService to push a task,
 * or cancels the existing one. OnTaskStatus answers each task status by publishing marker, hint,
 * FX, progress-bar and FSM signals. LoadConfig fills in worker type, worker count, timing,
 * resource lists, header keys and score. OnTaskFinished publishes achievement counters, score,
 * stars and a goal event, and can then remove the object from the path and deactivate it. Update
 * flashes a shader highlight at random 7–15 second intervals while IsNeedHighlight holds.
 */
using System;
using GartaLin;
using GartaLin.Classes;
using GartaLin.Classes.Repos;
using GartaLin.Components;
using GartaLin.GameServices;
using GartaLin.Interfaces;
using UniRx;
using UnityEngine;
using uFrame.Kernel;
using HutongGames.PlayMaker;
using GartaLin.Services;

using Random = UnityEngine.Random;

namespace GartaLin.Classes
{
    public class ResourceMapEntity : MapEntity, IHintable, ITaskTarget, IOutlineHintable
    {
        /// <summary>
        /// Bounds, in seconds, for the random interval between idle highlight flashes.
        /// </summary>
        private const float min_ah_timeout_c = 7f;
        private const float max_ah_timeout_c = 15f;

        private SpellService spellService;

        /// <summary>
        /// Countdown to the next highlight flash. Awake randomizes it, and Update resets it after
        /// each expiry.
        /// </summary>
        [UnityEngine.HideInInspector] public float ah_timeout = 0f;

        protected bool usedByWorker = false;
        /// <summary>
        /// Set when a task reaches RUNNING. OnTaskFinished shows the repair FX and text only when
        /// this is true, so SimulateTaskComplete on an entity that never ran a task skips them.
        /// </summary>
        private bool isNeedShowRepairText;

        [HideInInspector] public WorkerEntity.eWorkerType workerType;
        [HideInInspector] public string repairText = string.Empty;
        [HideInInspector] public int workerCount = 1;
        /// <summary>
        /// Filled from the integer config key actionidx, although the field is a float.
        /// </summary>
        [HideInInspector] public float interactAction = 0f;
        /// <summary>
        /// Filled from the config key actiontime. It is also the FX timeout during RUNNING, and a
        /// value above 1 turns on the progress-bar commands.
        /// </summary>
        [HideInInspector] public float interactCount = 1f;
        [HideInInspector] public Resource[] require = new Resource[0];
        [HideInInspector] public Resource[] produce = new Resource[0];
        [HideInInspector] public Resource[] willProduce = new Resource[0];
        [HideInInspector] public float restoreTime;
        [HideInInspector] public Vector3 taskMarkerOffset;
        [HideInInspector] public Vector3 hintPointOffset;
        [HideInInspector] public Vector3 outlineHintPointOffset;
        [HideInInspector] public Vector3 progressBarPointOffset;
        [HideInInspector] public Vector3 fxPointOffset;

        protected PlayMakerFSM fsm;
        protected int score;

        /// <summary>
        /// When true, OnTaskFinished deactivates the GameObject. The flying and repairable
        /// subclasses turn this off in Awake.
        /// </summary>
        public bool deactivateOnFinished = true;
        protected bool removeFromPathOnFinished = true;
        /// <summary>
        /// Allows a punch-scale shake when a click fails to push a task.
        /// </summary>
        protected bool punchScaleOnClick = true;

        public string fxProgress;
        public string fxProgressSpell;
        public string fxFinished;
        public string fxHit;
        public string hitSound;
        public string finalSound;
        public bool enableSound = true;

        /// <summary>
        /// Translation keys set in LoadConfig, each defaulting to id plus a suffix. The Get…String
        /// methods and GetHeader pass them through TR._.
        /// </summary>
        private string requireHeader;
        private string produceHeader;
        private string willProduceHeader;
        private string stackHeader;
        private string header;
        private string mGuid;
        private iTween cachedTween;
        /// <summary>
        /// Fetches the iTween component lazily. PunchUp checks it so that a new bounce is not
        /// started while a tween is running.
        /// </summary>
        private iTween currentTween
        {
            get
            {
                if (cachedTween == null)
                {
                    cachedTween = GetComponent<iTween>();
                }
                return cachedTween;
            }
        }

        /// <summary>
        /// Lets a disabled entity still show hints on hover and forward clicks as
        /// OnInputDownDisabled.
        /// </summary>
        public bool eventOnDisabled;
        /// <summary>
        /// When set, every worker "hit" event hides this entity's sprite renderers.
        /// </summary>
        public bool hideOnHit;
        public bool isEnabled = true;
        public float hintScale = 1f;
        protected bool isTaskCompleted;
        public bool isHighlightingAvailable = true;

        /// <summary>
        /// Real time of the last click that tried to push a task. A cancel click must come more
        /// than 0.4 s after it.
        /// </summary>
        private float latestClickTime;

        private HelperService _helperService = null;
        /// <summary>
        /// Resolved from the uFrame container on first access and cached afterwards.
        /// </summary>
        public HelperService HelperService
        {
            get
            {
                if (_helperService == null)
                {
                    _helperService = uFrameKernel.Container.Resolve<HelperService>();
                }
                return _helperService;
            }
        }

        public eHintType hintType;

        /// <summary>
        /// When set, Awake subscribes to path changes to show a helper arrow, and the PENDING
        /// status hides that arrow again.
        /// </summary>
        public bool arrowHighlight;

        public override void Awake()
        {
            base.Awake();
            iTween.Init(gameObject);
            // Each instance gets its own random first delay, so flashes of different entities are
            // staggered.
            this.ah_timeout = Random.Range(min_ah_timeout_c, max_ah_timeout_c);
            fsm = GetComponent<PlayMakerFSM>();
            gameObject.AddComponent<Highlighter>();
            // Subscribe to requirements
            this.OnEvent<EventResourcesChanged>().Subscribe(x => OnResourcesChanged());
            this.OnEvent<EventPathLoaded>().Subscribe(x => OnPathLoaded());

            if (arrowHighlight)
            {
                // On every path change, the arrow is shown for this entity only if TaskService
                // reports it available and no task targets it yet.
                this.OnEvent<EventPathChanged>().Subscribe(x =>
                {
                    TaskService taskService = uFrameKernel.Container.Resolve<TaskService>();
                    if (taskService.IsAvailable(this) && taskService.GetTaskForTarget(this) == null)
                    {
                        uFrameKernel.Container.Resolve<HelperService>().ShowArrow(this.guid, this);
                    }
                });
            }

            this.OnEvent<SetEnableEvent>().Subscribe(x =>
            {
                // The entity whose guid matches the event is skipped. Every other entity sets all
                // child 2D colliders, inactive ones included, to x.enabled.
                if (guid == x.guid) return;
                var colliders = GetComponentsInChildren<Collider2D>(true);
                for (int i = 0; i < colliders.Length; i++)
                {
                    colliders[i].enabled = x.enabled;
                }
            });
        }

        /// <summary>
        /// Moves the object 0.05 units up and back along a 0.2 s linear path. The call is skipped
        /// while an iTween component reports that it is running, so repeated calls don't stack.
        /// </summary>
        public void PunchUp()
        {
            if (currentTween == null || !currentTween.isRunning)
            {
                iTween.MoveTo(gameObject, iTween.Hash(
                    "time", 0.2f,
                    "movetopath", true,
                    "easetype", "linear",
                    "path", new[]
                    {
                        transform.position + Vector3.up * 0.05f,
                        transform.position
                    }));
            }
        }

        public void Enable()
        {
            isEnabled = true;
        }

        public void Disable()
        {
            isEnabled = false;
        }

        /// <summary>
        /// Example: with a 9 s timer, the flash check fires after 9 s of frames, then the timer
        /// restarts at a new 7–15 s value. The timer is reset whether or not a flash happened.
        /// </summary>
        public override void Update()
        {
            base.Update();
            ah_timeout -= Time.deltaTime;
            if (ah_timeout < 0.0f)
            {
                if (IsNeedHighlight())
                {
                    this.AnimateShaderHighlight();
                }
                ah_timeout = Random.Range(min_ah_timeout_c, max_ah_timeout_c);
            }
        }

        public virtual void SetupTask(Brain brain)
        {
            // Every entity of this base class gives the worker brain the same generic interaction
            // task.
            brain.PushTask(new CharacterActions.CharacterInteractionTask());
        }

        /// <summary>
        /// Only the "hit" animator event is handled. It plays the hit FX at GetFXPosition and the
        /// optional hit sound, publishes an OnResourceHitEvent, bounces the object and, with
        /// hideOnHit, disables every non-null sprite renderer.
        /// </summary>
        public virtual void OnWorkerAnimatorEvent(string ev)
        {
            if (ev == "hit")
            {
                if (!string.IsNullOrEmpty(fxHit))
                {
                    Publish(new PlayFXCmd()
                    {
                        fxName = fxHit,
                        position = GetFXPosition()
                    });
                }

                if (!string.IsNullOrEmpty(hitSound) && enableSound)
                {
                    SoundManager.GetInstance().PlaySound(hitSound, false, -1f);
                }

                this.Publish(new OnResourceHitEvent()
                {
                    target = this
                });

                PunchUp();

                if (hideOnHit)
                {
                    for (int i = 0; i < spriteRenderers.Length; i++)
                    {
                        if (spriteRenderers[i] == null) continue;
                        spriteRenderers[i].enabled = false;
                    }
                }
            }
        }

        public virtual bool IsWorkAvailableForBot()
        {
            return true;
        }

        /// <summary>
        /// True only for an entity that has a guid, has work available and allows highlighting.
        /// Producing buildings, mine buildings, living buildings and enemies are always excluded.
        /// </summary>
        public virtual bool IsNeedHighlight()
        {
            return !string.IsNullOrEmpty(guid) &&
                IsWorkAvailable() &&
                !(this is ProducingBuilding) &&
                !(this is MineBuilding) &&
                !(this is LivingBuilding) &&
                !(this is BaseEnemy) &&
                isHighlightingAvailable;
        }


        public void OnResourcesChanged()
        {
        }

        public virtual void OnPathLoaded()
        {
        }

        /// <summary>
        /// Creates a new GUID string on the first call and returns that same string afterwards. It
        /// is independent of the guid member used elsewhere in this class.
        /// </summary>
        public string GetGuid()
        {
            if (string.IsNullOrEmpty(mGuid)) mGuid = Guid.NewGuid().ToString();
            return mGuid;
        }

        public virtual bool IsWorkAvailable()
        {
            // Work is unavailable when the entity is disabled by flag or its GameObject is
            // inactive. Subclasses add further conditions on top of this.
            return isEnabled && gameObject.activeSelf;
        }

        public override void LoadConfig()
        {
            base.LoadConfig();
            // The worker type is parsed case-insensitively and defaults to WORKER. A name that is
            // not a member of the enum makes Enum.Parse throw.
            workerType = (WorkerEntity.eWorkerType)Enum.Parse(typeof(WorkerEntity.eWorkerType), config.GetString("workertype", "WORKER"), true);
            var configRepairText = config.GetString("repairtext", string.Empty);
            // An empty config value keeps the repairText that was set in the inspector.
            if (!string.IsNullOrEmpty(configRepairText))
            {
                repairText = configRepairText;
            }
            finalSound = config.GetString("soundfinal", string.Empty);
            hitSound = config.GetString("soundhit", string.Empty);

            workerCount = config.GetInt("workercount", 1);
            interactAction = config.GetInt("actionidx", 0);
            interactCount = config.GetFloat("actiontime", 0f);
            require = config.GetResources("require");
            produce = config.GetResources("produce");
            willProduce = config.GetResources("willproduce");
            restoreTime = config.GetFloat("restoretime", 1f);
            // Each header key defaults to id plus a suffix. For example, id "tree" gives
            // "tree.header" and "tree.require".
            header = config.GetString("header", id + ".header");
            requireHeader = config.GetString("requireheader", id + ".require");
            produceHeader = config.GetString("produceheader", id + ".produce");
            willProduceHeader = config.GetString("willproduceheader", id + ".willproduce");
            stackHeader = config.GetString("stackheader", id + ".stack");
            // Defaults to 10. OnTaskFinished publishes this value as score.
            score = config.GetInt("score", 10);
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            // OnTaskStatus reads spellService during RUNNING, so this must run before any task
            // reaches that status.
            spellService = uFrameKernel.Container.Resolve<SpellService>();
        }

        /// <summary>
        /// Returns true as soon as any given resource type matches any produce entry; counts are
        /// ignored. A null produce gives false, and resources must be non-null.
        /// </summary>
        public bool CanProduce(Resource[] resources)
        {
            if (produce != null)
            {
                for (int i = 0; i < resources.Length; i++)
                {
                    for (int j = 0; j < produce.Length; j++)
                    {
                        if (resources[i].Type == produce[j].Type)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public void ToggleEnabled(bool flag)
        {
            isEnabled = flag;
        }

        public override void OnInputEnter()
        {
            // A disabled entity reacts to hover only when eventOnDisabled is set.
            if (!isEnabled && !eventOnDisabled) return;
            base.OnInputEnter();
            var task = uFrameKernel.Container.Resolve<TaskService>().GetTaskForTarget(this);
            // Hints appear only when there is no task for this target or its task has FINISHED.
            if (task == null || task.status == Task.eTaskStatus.FINISHED)
            {
                Publish(new ShowHintCmd()
                {
                    target = this
                });
                Publish(new ShowOutlineHintCmd() 
                {
                    target = this 
                });
            }
        }

        public override void OnInputExit()
        {
            base.OnInputExit();
            Publish(new HideHintCmd() { target = this });
            Publish(new HideOutlineHintCmd() { target = this });
        }

        /// <summary>
        /// Any task other than a CANCELLED one counts as pending, including a FINISHED one.
        /// </summary>
        public virtual bool IsTaskPending()
        {
            var task = uFrameKernel.Container.Resolve<TaskService>().GetTaskForTarget(this);
            return task != null && task.status != Task.eTaskStatus.CANCELLED;
        }

        /// <summary>
        /// When enabled with no task, a click tries to push one. Success bounces the object;
        /// failure punch-scales it (if allowed) and shows an error marker. When a task exists, a
        /// late click cancels it. When disabled, the click is forwarded only with eventOnDisabled.
        /// </summary>
        public override void OnInputDown()
        {
            if (isEnabled)
            {
                // Measured from the last push attempt, not the last click. Example: a push at 10.0
                // s and a click at 10.3 s give 0.3, so the click is ignored; a click at 10.5 s
                // cancels.
                float timeOffset = Time.realtimeSinceStartup - latestClickTime;
                TaskService taskService = uFrameKernel.Container.Resolve<TaskService>();
                Task currentTask = taskService.GetTaskForTarget(this);

                if (currentTask == null)
                {
                    latestClickTime = Time.realtimeSinceStartup;

                    bool success = taskService.TryPushTask(this);
                    if (success)
                    {
                        PunchUp();
                    }
                    else if (punchScaleOnClick)
                    {
                        iTween.PunchScale(this.gameObject, iTween.Hash("amount", Vector3.one * 0.1f));
                    }

                    if (!success && currentTask == null)
                    {
                        Publish(new ShowTaskMarkerErrorCmd()
                        {
                            target = this
                        });
                    }
                }
                else
                {
                    if (timeOffset > 0.4f)
                    {
                        OnInputDownAlternate();
                    }
                }
            }
            else
            {
                if (eventOnDisabled)
                {
                    // DontRequireReceiver means nothing goes wrong if no component handles the
                    // message.
                    gameObject.SendMessage("OnInputDownDisabled", SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        public virtual bool CanTransiteToPending()
        {
            return true;
        }

        /// <summary>
        /// The base class reports PENDING. Subclasses may return another status.
        /// </summary>
        public virtual eAvailableStatus OnTryPushTask()
        {
            return eAvailableStatus.PENDING;
        }

        public void OnInputDownDisabled()
        {
        }

        /// <summary>
        /// Publishes a cancel command for whatever task targets this entity.
        /// </summary>
        public override void OnInputDownAlternate()
        {
            this.Publish(new CancelTaskCmd()
            {
                taskTarget = this
            });
        }

        public virtual string GetHeader()
        {
            return TR._(header);
        }

        /// <summary>
        /// The description key is always id plus ".description". It goes through TR.emptydefault
        /// rather than TR._.
        /// </summary>
        public virtual string GetDescription()
        {
            return TR.emptydefault(id + ".description");
        }

        public virtual Resource[] GetRequire()
        {
            return require;
        }

        public virtual Resource[] GetProduce()
        {
            return produce;
        }

        public virtual Resource[] GetWillProduce()
        {
            return willProduce;
        }

        /// <summary>
        /// The base entity has no stack; it returns a new empty array on each call.
        /// </summary>
        public virtual Resource[] GetStack()
        {
            return new Resource[0];
        }

        public virtual string GetRequireString()
        {
            return TR._(requireHeader);
        }

        public virtual string GetProduceString()
        {
            return TR._(produceHeader);
        }

        public virtual string GetWillProduceString()
        {
            return TR._(willProduceHeader);
        }

        public virtual string GetStackString()
        {
            return TR._(stackHeader);
        }

        public virtual Vector3 GetHintPosition()
        {
            return transform.TransformPoint(hintPointOffset);
        }

        public virtual Vector3 GetProgressBarPosition()
        {
            return transform.TransformPoint(progressBarPointOffset);
        }

        /// <summary>
        /// The configured offset is applied in local space, then the point is moved 5 units along
        /// -z.
        /// </summary>
        public virtual Vector3 GetFXPosition()
        {
            return transform.TransformPoint(fxPointOffset) + Vector3.back * 5.0f;
        }

        public WorkerEntity.eWorkerType GetWorkerType()
        {
            return workerType;
        }

        public int GetWorkerCount()
        {
            return workerCount;
        }

        /// <summary>
        /// WAITING and PENDING show a marker and clear hints. RUNNING starts FX and the progress
        /// bar and signals the FSM. CANCELLED hides the marker. FINISHED stops the FX, plays the
        /// final effects and calls OnTaskFinished. PREPARING and WAITING_OTHERS do nothing.
        /// </summary>
        public virtual void OnTaskStatus(Task.eTaskStatus taskStatus)
        {
            switch (taskStatus)
            {
                case Task.eTaskStatus.WAITING:
                    PunchUp();
                    Publish(new ShowTaskMarkerCmd()
                    {
                        target = this,
                        isNormal = false
                    });
                    Publish(new HideHintCmd()
                    {
                        target = this
                    });
                    Publish(new HideOutlineHintCmd()
                    {
                        target = this
                    });
                    Publish(new HideAttentionCmd()
                    {
                        target = this
                    });
                    break;
                case Task.eTaskStatus.PENDING:
                    PunchUp();
                    // Hiding first, then showing again, replaces the WAITING marker with one
                    // published without isNormal set.
                    Publish(new HideTaskMarkerCmd()
                    {
                        target = this
                    });
                    Publish(new ShowTaskMarkerCmd()
                    {
                        target = this
                    });
                    Publish(new HideHintCmd()
                    {
                        target = this
                    });
                    Publish(new HideOutlineHintCmd()
                    {
                        target = this
                    });
                    Publish(new HideAttentionCmd()
                    {
                        target = this
                    });
                    if (arrowHighlight) uFrameKernel.Container.Resolve<HelperService>().HideArrow(this.guid);
                    break;
                case Task.eTaskStatus.PREPARING:
                case Task.eTaskStatus.WAITING_OTHERS:
                    break;
                case Task.eTaskStatus.RUNNING:
                    Publish(new HideAttentionCmd()
                    {
                        target = this
                    });
                    // Records that work actually ran, which enables the repair text when the task
                    // finishes.
                    isNeedShowRepairText = true;
                    if (!string.IsNullOrEmpty(fxProgress))
                    {
                        Publish(new PlayFXCmd()
                        {
                            fxName = fxProgress,
                            position = GetFXPosition(),
                            timeout = GetInteractCount(),
                            owner = this
                        });
                    }
                    // The extra FX plays only if the WORK_FAST spell is running at the moment
                    // RUNNING arrives.
                    if (!string.IsNullOrEmpty(fxProgressSpell) && spellService.IsSpellRunning(eSpellType.WORK_FAST))
                    {
                        Publish(new PlayFXCmd()
                        {
                            fxName = fxProgressSpell,
                            position = GetFXPosition(),
                            timeout = GetInteractCount(),
                            owner = this
                        });
                    }


                    Publish(new HideTaskMarkerCmd()
                    {
                        target = this
                    });
                    // The progress bar is used only when actiontime is above 1. For example, 0.5
                    // gets no bar and 3 gets one; FINISHED and OnTaskProgress use the same test.
                    if (GetInteractCount() > 1f)
                    {
                        Publish(new ShowSimplebarCmd()
                        {
                            target = this
                        });
                    }
                    if (fsm != null)
                    {
                        fsm.SendEvent("TASK_RUNNING");
                    }
                    break;
                case Task.eTaskStatus.CANCELLED:
                    Publish(new HideTaskMarkerCmd()
                    {
                        target = this
                    });
                    break;
                case Task.eTaskStatus.FINISHED:
                    // The stop command is published only when a progress FX name is configured.
                    if (!string.IsNullOrEmpty(fxProgress))
                    {
                        Publish(new StopFxCmd()
                        {
                            owner = this
                        });
                    }
                    if (!string.IsNullOrEmpty(finalSound))
                    {
                        SoundManager.GetInstance().PlaySound(finalSound, false, -1f);
                    }
                    if (!string.IsNullOrEmpty(fxFinished))
                    {
                        Publish(new PlayFXCmd()
                        {
                            fxName = fxFinished,
                            position = GetFXPosition(),
                            owner = this
                        });
                    }
                    if (GetInteractCount() > 1f)
                    {
                        Publish(new HideSimplebarCmd()
                        {
                            target = this
                        });
                    }
                    OnTaskFinished();
                    break;
            }
        }

        /// <summary>
        /// OnTaskFinished calls this last. If the object under the mouse is this GameObject,
        /// OnInputEnter runs again without the pointer moving.
        /// </summary>
        public virtual void CheckInputEnter()
        {
            if (uFrameKernel.Container.Resolve<InputService>().GetObjectUnderMouse() == gameObject)
            {
                OnInputEnter();
                Debug.Log("Simulate input entering!");
            }
        }

        public virtual void RemoveFromPath()
        {
            Publish(new PathRemoveObjectLinkCmd()
            {
                target = gameObject
            });
        }

        /// <summary>
        /// Completes the task without a task status. It hides the hints, plays the finished FX and
        /// sound, then runs OnTaskFinished. Unlike FINISHED, it stops no progress FX and hides no
        /// bar.
        /// </summary>
        public virtual void SimulateTaskComplete()
        {
            Publish(new HideHintCmd()
            {
                target = this
            });
            Publish(new HideOutlineHintCmd()
            {
                target = this
            });
            if (!string.IsNullOrEmpty(fxFinished))
            {
                Publish(new PlayFXCmd()
                {
                    fxName = fxFinished,
                    position = GetFXPosition(),
                    owner = this
                });
            }
            if (!string.IsNullOrEmpty(finalSound))
            {
                SoundManager.GetInstance().PlaySound(finalSound, false, -1f);
            }
            OnTaskFinished();
        }

        /// <summary>
        /// Steps run in this order: achievement counters, score, stars, completed flag, FSM event,
        /// goal event, optional path removal, optional deactivation, repair text, hover recheck.
        /// </summary>
        public virtual void OnTaskFinished()
        {
            if (config != null)
            {
                string tag = config.GetString("tag", string.Empty);
                if (!string.IsNullOrEmpty(tag))
                {
                    // Each comma-separated tag publishes its own counter, upper-cased. For
                    // example, "wood,tree" gives TASK_COMPLETED_WOOD and TASK_COMPLETED_TREE.
                    // Spaces are kept, so "a, b" yields "TASK_COMPLETED_ B".
                    if (tag.IndexOf(',') > -1)
                    {
                        var statTags = tag.Split(',');
                        foreach (var statTag in statTags)
                        {
                            Publish(new AchievementCounterEvent()
                            {
                                ev = string.Format("TASK_COMPLETED_{0}", statTag).ToUpper(),
                                count = 1
                            });
                        }
                    }
                    else
                    {
                        Publish(new AchievementCounterEvent()
                        {
                            ev = string.Format("TASK_COMPLETED_{0}", tag).ToUpper(),
                            count = 1
                        });
                    }
                }
            }
            Publish(new PushScoreCmd()
            {
                score = score
            });
            Publish(new ThrowStarsCmd()
            {
                position = GetFXPosition()
            });
            // Subclasses read this flag to refuse further clicks or work.
            isTaskCompleted = true;
            if (fsm != null)
            {
                fsm.SendEvent("ON_RESOURCE_TASK_FINISHED");
            }
            Publish(new GoalEventCmd()
            {
                ev = "TASK_FINISHED",
                data = new object[] { guid },
            });
            if (removeFromPathOnFinished)
            {
                RemoveFromPath();
            }
            if (deactivateOnFinished)
            {
                // The attention update is published only when the object is deactivated here.
                gameObject.SetActive(false);
                Publish(new GoalUpdateAttentionCmd());
            }

            // Needs both a repair text and a task that reached RUNNING.
            if (!String.IsNullOrEmpty(repairText) && isNeedShowRepairText)
            {
                Publish(new PlayFXCmd()
                {
                    position = GetFXPosition(),
                    fxName = "fx-repairs"
                });
                Publish(new ShowFloatText()
                {
                    position = GetFXPosition(),
                    text = TR._(repairText)
                });
            }
            CheckInputEnter();
        }

        public float GetInteractCount()
        {
            return interactCount;
        }

        public float GetInteractAction()
        {
            return interactAction;
        }

        public Vector3 GetTaskMarkerPosition()
        {
            return transform.TransformPoint(taskMarkerOffset);
        }

        public eSoundMode GetInteractSoundMode()
        {
            // A soundmode above 0 selects LOOP; otherwise SINGLE. This requires config to be
            // non-null.
            return config.GetInt("soundmode", 0) > 0 ? eSoundMode.LOOP : eSoundMode.SINGLE;
        }

        public string GetInteractSoundKey()
        {
            return config.GetString("soundkey", string.Empty);
        }


        public void OnTaskProgress(float progress)
        {
            // Uses the same actiontime-above-1 test that decided whether a bar was shown.
            if (GetInteractCount() > 1f)
            {
                Publish(new ProgressSimplebarCmd()
                {
                    target = this,
                    progress = progress
                });
            }
        }

        public virtual eHintType GetHintType()
        {
            return hintType;
        }

        public virtual float GetHintScale()
        {
            return hintScale;
        }

        #region IOutlineHintable

        public virtual Vector3 GetOutlineHintPosition()
        {
            return transform.TransformPoint(outlineHintPointOffset);
        }

        public virtual eAvailableStatus IsOutlineAvailable()
        {
            // Outline availability is whatever TaskService reports for this target.
            return uFrameKernel.Container.Resolve<TaskService>().GetAvailableStatus(this);
        }

        #endregion
    }
}
