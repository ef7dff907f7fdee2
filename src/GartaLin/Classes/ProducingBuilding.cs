/*
 * Runs a production cycle for a building. A timer counts down while the building is PRODUCING and
 * no task targets it. At zero a resource is spawned on the linked foundation, and the building
 * WAITs until that resource is destroyed or inactive, after which the timer restarts. Production
 * starts on scene load only for a building above level 0 with a path to its target; otherwise a
 * block icon shows until a path change passes the check, or it starts when its level increases. A
 * fast-resources spell speeds the countdown by a configured multiplier and shows an effect while
 * it runs.
 */
using UnityEngine;
using System.Linq;
using UniRx;


namespace GartaLin.Classes
{
    public class ProducingBuilding : BaseBuilding
    {
        public GameObject iceGameObject;
        public string specialSound;

        public Vector3 fxSpellPosition;

        public Foundation foundation;

        public GartaLin.Services.SpellService spellService;

        [HideInInspector]
        public Vector3 producePoint;

        private GameObject producedResource;


        private enum eState
        {
            BROKEN,
            PRODUCING,
            WAITING
        }

        private TaskService taskService;
        private Transform blockIcon;

        /// <summary>
        /// Defaults to BROKEN, the enum's first value, until StartProducing runs.
        /// </summary>
        eState state;

        /// <summary>
        /// Starts at 0, and StartProducing does not set it, so the first countdown step ends at or
        /// below zero and produces at once.
        /// </summary>
        private float currentTime;

        private float sendEventTimeout;

        private bool _lockByPath = false;

        private float fastResourcesOutputMultiplier = 1;

        public override void Awake()
        {
            base.Awake();

            blockIcon = transform.Find("block-icon");

            if (blockIcon != null)
            {
                blockIcon.gameObject.SetActive(false);
            }

            if (foundation == null)
            {
                // Without an assigned foundation, takes the closest object tagged Foundation; if
                // none exists the field stays null and Produce only resets the timer.
                var nearestFoundation = GameObject.FindGameObjectsWithTag("Foundation").OrderBy(x => Vector3.Distance(x.transform.position, transform.position)).FirstOrDefault();

                if (nearestFoundation != null)
                {

                    foundation = nearestFoundation.GetComponent<Foundation>();
                }


            }


        }
        protected override void OnPathChanged(EventPathChanged ev)
        {
            base.OnPathChanged(ev);
            // Only a building locked during scene load is unlocked here, once CheckPathForTarget
            // passes.
            if (_lockByPath && CheckPathForTarget())
            {
                _lockByPath = false;
                if (blockIcon != null)
                {
                    blockIcon.gameObject.SetActive(false);
                }
                StartProducing();
            }
        }

        public override void OnSceneLoaded()
        {
            base.OnSceneLoaded();

            if (level > 0)
            {

                if (CheckPathForTarget())
                {
                    this.StartProducing();
                }
                else
                {
                    _lockByPath = true;
                    if (blockIcon != null)
                    {
                        blockIcon.gameObject.SetActive(true);
                    }
                }
            }

            // OnUpdate relies on this service while the building is PRODUCING.
            this.taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();
        }
        public override void KernelLoaded()
        {
            base.KernelLoaded();
            this.spellService = uFrame.Kernel.uFrameKernel.Container.Resolve<GartaLin.Services.SpellService>();

            fastResourcesOutputMultiplier = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("spell.fast_resources_output.multiplier", 1.0f);

            this.OnEvent<GartaLin.Services.OnSpellStartedEvent>().Subscribe(startedEvent =>
            {
                if (startedEvent.spellType == GartaLin.Services.eSpellType.FAST_RESOURCES_OUTPUT)
                {
                    // An fxSpellPosition with squared length under 0.01 counts as unset, and the
                    // effect is placed half a unit above the building.
                    Publish(new GartaLin.Services.PlayFXCmd()
                    {
                        fxName = "fx-resources-fast",
                        position = transform.position + (fxSpellPosition.sqrMagnitude < 0.01f ? Vector3.up / 2.0f : fxSpellPosition),
                        owner = this,//Owner (who send/own this fx event)
                        timeout = 0
                    });
                }
            });

            this.OnEvent<GartaLin.Services.OnSpellStoppedEvent>().Subscribe(stoppedEvent =>
            {
                if (stoppedEvent.spellType == GartaLin.Services.eSpellType.FAST_RESOURCES_OUTPUT)
                {
                    Publish(new GartaLin.Services.StopFxCmd()
                    {
                        owner = this//Owner (who send/own this fx event)
                    });
                }
            });

        }


        public override void OnLevelIncrease()
        {
            base.OnLevelIncrease();

            // Only a BROKEN building starts on level increase; one already producing or waiting
            // keeps its current cycle.
            if (state == eState.BROKEN)
            {
                this.StartProducing();
            }
        }

        public virtual void StartProducing()
        {
            this.state = eState.PRODUCING;
        }

        public override void LevelUp()
        {
            base.LevelUp();

            // An existing resource that no task targets is removed with its hints, and Produce
            // runs again right after the level change.
            if (producedResource != null && taskService.GetTaskForTarget(producedResource.GetComponent<ITaskTarget>()) == null)
            {
                Publish(new GartaLin.Services.HideHintCmd() { target = producedResource.GetComponent<GartaLin.Interfaces.IHintable>() });
                Publish(new GartaLin.Services.HideOutlineHintCmd() { target = producedResource.GetComponent<GartaLin.Services.IOutlineHintable>() });
                Destroy(producedResource);
                this.Produce();
            }
        }

        public override void OnInputDown()
        {
            base.OnInputDown();
        }

        public virtual void Produce()
        {

            if (foundation != null && produce != null && produce.Length > 0)
            {
                if (!string.IsNullOrEmpty(specialSound))
                {
                    GartaLin.Services.SoundManager.GetInstance().PlaySound(transform.position, specialSound);
                }

                state = eState.WAITING;
                // Only the first entry of GetProduce is spawned, using its type and count.
                producedResource = foundation.Spawn(GetProduce()[0].Type, GetProduce()[0].Count);

                foundation.SetState(0.0f);

            }
            else
            {
                // Without a foundation or any produce entry, state stays PRODUCING and the
                // countdown restarts from restoreTime.
                currentTime = restoreTime;
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            sendEventTimeout += Time.deltaTime;

            // About once per second, the FSM receives CAN_PRODUCE while the building is PRODUCING.
            if (sendEventTimeout > 1.0f)
            {
                sendEventTimeout = 0.0f;

                if (fsm != null)
                {
                    if (state == eState.PRODUCING)
                    {
                        fsm.SendEvent("CAN_PRODUCE");
                    }
                }
            }

            if (state == eState.PRODUCING)
            {
                // The countdown freezes while any task targets this building.
                if (taskService.GetTaskForTarget(this) == null)
                {
                    if (spellService != null && spellService.IsSpellRunning(GartaLin.Services.eSpellType.FAST_RESOURCES_OUTPUT))
                    {
                        // Example: with restoreTime 10 and multiplier 2, the timer empties in 5
                        // seconds instead of 10.
                        currentTime -= Time.deltaTime * fastResourcesOutputMultiplier;

                    }
                    else
                    {
                        currentTime -= Time.deltaTime;
                    }

                    //Update state. Process line
                    if (foundation != null)
                    {
                        // Progress rises from 0 to 1 as the timer runs down; currentTime 4 of 10
                        // gives the foundation 0.6.
                        foundation.SetState(1.0f - (currentTime / restoreTime));
                    }

                    if (currentTime <= 0.0f)
                    {
                        this.Produce();
                    }
                }
            }

            if (state == eState.WAITING)
            {
                // A destroyed resource compares equal to null in Unity, so either destruction or
                // deactivation ends the wait.
                if (producedResource == null || producedResource.activeSelf == false)
                {
                    currentTime = restoreTime;
                    state = eState.PRODUCING;
                    foundation.toggleFx(false);
                }
            }

        }

    }
}
