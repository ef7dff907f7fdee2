/*
 * A raven that waits offscreen for a random idle time, counted from the level start, then raids a
 * stealable regrowing object that is ready and has no order on it: it flies in to the object's
 * raven position, steals (RavenStealing) and flies away. Its child animators fire the animation
 * events that drive the theft through RavenAnimationHandler; each tap on the raven while it steals
 * is a hit. Config keys on its own section: id + ".idlemin"/".idlemax" (wait between raids,
 * defaults 20 and 40 s), ".walkspeed" (flight speed, default 3.5), ".stealingtime" (default 5 s)
 * and ".awaycount" (hits that drive it off, default 3).
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using uFrame.Kernel;
using GartaLin.Classes.AnimalActions;
using GartaLin.Services;

namespace GartaLin.Classes.Animals
{
    public class RavenBird : CharacterEntity
    {
        public Animator flyAnimator;
        public Animator flyToMainAnimator;
        public Animator mainToAnimator;
        public Animator hitAnimator;
        public Animator stealAnimator;

        [HideInInspector]
        public ResourceRestoreable currentTarget;

        private float idleTimeout;
        private bool isLevelStarted;

        public override void Awake()
        {
            base.Awake();
            this.OnEvent<LevelGameStart>().Subscribe(x => isLevelStarted = true);
        }

        public override void OnSceneLoaded()
        {
            base.OnSceneLoaded();
            mover.speed = GetCurrentSpeed();
            transform.position = Vector3.left * 10000;
            ResetIdleTimeout();
        }

        public void ResetIdleTimeout()
        {
            idleTimeout = Random.Range(config.GetFloat(id + ".idlemin", 20), config.GetFloat(id + ".idlemax", 40));
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (isLevelStarted && brain.GetTaskCount() == 0)
            {
                idleTimeout -= Time.deltaTime;
                if (idleTimeout < 0)
                {
                    ResetIdleTimeout();
                    ResourceRestoreable target = FindTarget();
                    if (target != null)
                    {
                        StartRaid(target);
                    }
                }
            }
        }

        public ResourceRestoreable FindTarget()
        {
            List<ResourceRestoreable> candidates = new List<ResourceRestoreable>();
            foreach (ResourceRestoreable target in FindObjectsOfType<ResourceRestoreable>())
            {
                if (target.IsStealable() && target.IsWorkAvailable() &&
                    uFrameKernel.Container.Resolve<TaskService>().GetTaskForTarget(target) == null)
                {
                    candidates.Add(target);
                }
            }
            return candidates.Count > 0 ? candidates[Random.Range(0, candidates.Count)] : null;
        }

        public void StartRaid(ResourceRestoreable target)
        {
            currentTarget = target;
            currentTarget.SetStealing(true);

            // The point is taken now, because RavenStealing drops currentTarget when it stops.
            Vector3 point = target.GetRavenPosition();
            brain.PushTask(new RavenBirdFlyTask(Vector3.zero, point));
            brain.PushTask(new RavenStealing(config.GetFloat(id + ".stealingtime", 5), config.GetInt(id + ".awaycount", 3)));
            brain.PushTask(new RavenBirdFlyTask(point, Vector3.zero));
        }

        public override float GetCurrentSpeed()
        {
            return config.GetFloat(id + ".walkspeed", 3.5f);
        }

        public void SendAnimationEvent(string name)
        {
            brain.SendEvent(name);
        }

        public override void OnInputDown()
        {
            base.OnInputDown();
            brain.SendEvent("hit_begin");
        }
    }
}
