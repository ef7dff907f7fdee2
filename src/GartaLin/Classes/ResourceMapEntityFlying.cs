/*
 * A resource that, once its task finishes, flies toward the first worker assigned to it and fades
 * out, rather than disappearing at once. Awake turns off deactivateOnFinished so the base finish
 * leaves the object active. OnTaskFinished plays gold FX. If WorkerManager lists workers for this
 * target, it starts the lerp state with a one-second shrink to 0.3 scale; otherwise it deactivates
 * immediately. OnUpdate then drifts the object toward that worker and uses lerpTimeout as the
 * sprite alpha until it runs out. Completion blocks further clicks and work.
 */
using GartaLin;
using GartaLin.Classes;
using GartaLin.Classes.Repos;
using GartaLin.GameServices;
using UnityEngine;
using uFrame.Kernel;
using GartaLin.Services;

namespace GartaLin.Classes
{
    public class ResourceMapEntityFlying : ResourceMapEntity
    {
        [HideInInspector]
        public bool isLerpState = false;
        [HideInInspector]
        public SpriteRenderer sprite;
        [HideInInspector]
        public Transform lerpTransform;
        [HideInInspector]
        public float lerpTimeout = 1f;

        public override void Awake()
        {
            base.Awake();
            deactivateOnFinished = false;
            // The first SpriteRenderer in the children is the one OnUpdate fades.
            sprite = GetComponentInChildren<SpriteRenderer>();
        }

        public override void OnInputDown()
        {
            // isTaskCompleted is set by the base OnTaskFinished, so clicks after completion are
            // ignored.
            if (isTaskCompleted) return;
            base.OnInputDown();
        }

        public override void OnTaskFinished()
        {
            base.OnTaskFinished();

            Publish(new PlayFXCmd()
            {
                position = transform.position,
                fxName = "fx-resources-gold"
            });
            var workerManager = uFrameKernel.Container.Resolve<GartaLin.Services.WorkerManager>();
            var workers = workerManager.GetWorkersForTaskTarget(this);
            if (workers.Length > 0)
            {
                isLerpState = true;
                // Only the first worker is followed.
                lerpTransform = workers[0].transform;
                iTween.ScaleTo(gameObject, iTween.Hash(
                    "scale", Vector3.one * 0.3f,
                    "time", 1f));
            }
            else
            {
                gameObject.SetActive(false);
            }
            Publish(new HideOutlineHintCmd()
            {
                target = this
            });
            // Disabling afterwards also stops hover hints unless eventOnDisabled is set.
            isEnabled = false;
        }

        public override bool IsWorkAvailable()
        {
            return base.IsWorkAvailable() && !isTaskCompleted;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (isLerpState)
            {
                // Counts down at double speed: starting from 1, it passes zero after about 0.5 s
                // and then deactivates the object.
                lerpTimeout -= Time.deltaTime * 2f;
                if (lerpTimeout < 0f)
                {
                    gameObject.SetActive(false);
                }
                else
                {
                    // Each frame covers 2·deltaTime of the remaining distance, so the motion slows
                    // as the object nears the worker.
                    transform.position = Vector3.Lerp(
                        transform.position,
                        lerpTransform.position,
                        Time.deltaTime * 2f);
                    // Alpha follows the timeout from 1 toward 0, and the sprite colour is also
                    // forced to white.
                    sprite.color = new Color(1f, 1f, 1f, lerpTimeout);
                }
            }
        }
    }
}
