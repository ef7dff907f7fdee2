/*
 * Resource that, once its gathering task finishes, throws stars and pushes its score, then spends
 * restoreTime seconds in RESTORE before it can be worked again. OnTaskFinished starts the
 * countdown. OnUpdate runs it down each frame and feeds progress to the simple bar. SetState maps
 * the remaining time onto which child object is visible. An INSTANT_RESTORE spell cuts a running
 * countdown to 0.01 seconds. Input and work availability depend on READY and on the stealing flag
 * set from outside through SetStealing.
 */
using System.Collections.Generic;
using GartaLin.Interfaces;
using GartaLin.Services;
using uFrame.Kernel;
using UniRx;
using UnityEngine;

namespace GartaLin.Classes
{
    public class ResourceRestoreable : ResourceMapEntity {
        public SimplebarService simplebarService;

        public string fxRestore;

        public string onRestoreFXEffect;

        public bool fxRestorePunch;

        public bool isStealable;

        public string readyClip;

        public GameObject ravenPosition;

        public eState state = eState.READY;

        /// <summary>
        /// Direct children in hierarchy order: the last one is shown in READY, and the others are
        /// restore stages from first to next-to-last.
        /// </summary>
        Transform[] stateTransforms;

        /// <summary>
        /// Seconds left in RESTORE; any positive value means OnUpdate is running a countdown.
        /// </summary>
        private float timeout;
        private bool isStealingNow;
        /// <summary>
        /// True while onRestoreFXEffect has been started and not yet stopped by SetState in READY.
        /// </summary>
        private bool started;
        /// <summary>
        /// Counts SetState calls made while stage 1 is showing; it delays the restore effect and is
        /// reset in READY and when the effect starts.
        /// </summary>
        private int index;

        public enum eState
        {
            READY,
            RESTORE,
        }



        public void SetStealing(bool isStealingNow)
        {
            this.isStealingNow = isStealingNow;
        }

        public bool IsStealable()
        {
            return isStealable;
        }

        public Vector3 GetRavenPosition()
        {
            // Falls back to the object's own position when no ravenPosition is assigned.
            return ravenPosition != null ? ravenPosition.transform.position : transform.position;
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            this.OnEvent<OnSpellStartedEvent>().Subscribe(startedEvent =>
            {
                if (startedEvent.spellType == eSpellType.INSTANT_RESTORE)
                {
                    Publish(new PlayFXCmd
                    {
                        fxName = "fx-spell-restore",
                        position = GetFXPosition()
                    });

                    if (state == eState.RESTORE)
                    {
                        // A near-zero timeout makes OnUpdate take its finishing path almost at
                        // once, with its effects and sound, instead of skipping them.
                        timeout = 0.01f;
                    }
                }
            });
            // InitializeStates must run before SetState, which indexes stateTransforms.
            simplebarService = uFrameKernel.Container.Resolve<SimplebarService>();
            InitializeStates();
            SetState();
        }

        public virtual void InitializeStates()
        {
            List<Transform> list = new List<Transform>();
            for (var i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                list.Add(child);
                // Every child starts hidden; SetState then turns on the one that matches the
                // state.
                list[i].gameObject.SetActive(false);
            }
            stateTransforms = list.ToArray();
        }

        public virtual void SetState()
        {
            if (state == eState.READY)
            {
                Publish(new HideSimplebarCmd
                {
                    target = this
                });

                for (int i = 0; i < stateTransforms.Length; i++)
                {
                    // Only the last child is active in READY.
                    stateTransforms[i].gameObject.SetActive(i == stateTransforms.Length - 1);
                }

                if (!string.IsNullOrEmpty(onRestoreFXEffect) && started)
                {
                    Publish(new StopFxCmd
                   {
                       owner = this
                   });

                    started = false;
                }

                index = 0;
            }
            else
            {
                simplebarService.Show(this);
                if (stateTransforms == null)
                {
                    UnityEngine.Debug.LogError("Transforms is null for: " + name);
                }
                // Fraction of restore time elapsed, clamped to 0..1; a non-positive restoreTime
                // divides by 0.01 instead.
                float clipFactor = Mathf.Clamp01(1 - timeout / (restoreTime > 0f ? restoreTime : 0.01f));
                // With 5 children, restoreTime 10 and 7.5 s left, clipFactor is 0.25, and
                // (5-2)*0.25=0.75 rounds to stage 1; stages run 0..3 and never reach the last,
                // ready child.
                int stateIndex = Mathf.RoundToInt((stateTransforms.Length - 2) * clipFactor);

                for (int i = 0; i < stateTransforms.Length; i++)
                {
                    bool isActive = i == stateIndex;
                    // Checking activeSelf first means this per-frame call only toggles objects
                    // whose state changes.
                    if (stateTransforms[i].gameObject.activeSelf != isActive)
                        stateTransforms[i].gameObject.SetActive(isActive);
                }

                if (stateIndex == 1)
                {
                    index++;
                }

                // SetState runs every frame during restore, so the effect starts on about the
                // eleventh frame spent on stage 1, and only once until READY stops it.
                if (!string.IsNullOrEmpty(onRestoreFXEffect) && !started && stateIndex == 1 && (index > 10))
                {
                    Publish(new PlayFXCmd
                    {
                        fxName = onRestoreFXEffect,
                        timeout = 0f,
                        owner = this,
                        position = transform.position
                    });

                    started = true;
                    index = 0;
                }
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // OnUpdate only acts while a countdown runs; in READY timeout stays at or below zero.
            if (timeout > 0)
            {
                timeout -= Time.deltaTime;
                if (timeout <= 0)
                {
                    Publish(new HideSimplebarCmd
                    {
                        target = this
                    });

                    if (!string.IsNullOrEmpty(fxRestore))
                    {
                        Publish(new PlayFXCmd
                        {
                            fxName = fxRestore,
                            position = GetFXPosition(),
                            owner = this
                        });
                    }

                    if (fxRestorePunch)
                    {
                        iTween.PunchScale(gameObject, iTween.Hash("amount", Vector3.one * 0.1f));
                        gameObject.SendMessage("PunchHighlight");
                    }

                    // Setting READY before SetState makes it hide the bar, show the ready child
                    // and stop the restore effect.
                    state = eState.READY;
                    SetState();

                    if (!string.IsNullOrEmpty(readyClip))
                    {
                        SoundManager.GetInstance().PlaySound(transform.position, readyClip);
                    }

                    // Input is checked again after the switch, now that IsWorkAvailable may return
                    // true.
                    CheckInputEnter();
                }
                else
                {
                    // The bar shows the elapsed fraction: 4 s left of 10 gives 0.6.
                    simplebarService.UpdateProgress(this, 1f - timeout / restoreTime);

                    SetState();
                }
            }
        }

        public override bool IsWorkAvailable()
        {
            // Work is offered only in READY, when the base allows it and no theft is running.
            return state == eState.READY && base.IsWorkAvailable() && !isStealingNow;
        }

        public override void OnInputEnter()
        {
            // Forwards to base when work is available, or when the entity is disabled but
            // eventOnDisabled still wants the event; otherwise entry is ignored.
            if (IsWorkAvailable() || (!isEnabled && eventOnDisabled))
            {
                base.OnInputEnter();
                return;
            }
        }

        public override void OnInputExit()
        {
            base.OnInputExit();
        }

        public override void OnInputDown()
        {
            // Presses during RESTORE are dropped.
            if (state == eState.READY)
            {
                base.OnInputDown();
            }
        }

        public override void OnTaskFinished()
        {
            Publish(new ThrowStarsCmd
            {
                position = GetFXPosition()
            });

            Publish(new PushScoreCmd()
            {
                score = score
            });

            state = eState.RESTORE;
            // A non-positive restoreTime still gives a 0.01 s countdown, so the finishing path in
            // OnUpdate runs.
            timeout = restoreTime > 0f ? restoreTime : 0.01f;
            SetState();

            if (fsm != null)
            {
                fsm.SendEvent("ON_RESOURCE_TAKE");
            }


            // Called after the switch to RESTORE, when IsWorkAvailable has just become false.
            CheckInputEnter();



        }
    }
}
