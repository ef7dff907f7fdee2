/*
 * A resource step whose level falls back to 0 after a restore countdown when nobody is working it.
 * Each finished task plays the throw animation. If a further state exists, it also starts the
 * countdown and shows it on a simple bar. OnUpdate counts down only while the level is above 0, a
 * next state exists and no unfinished task targets this entity. At expiry it resets the level and
 * reloads config.
 */
using giving_tree_the_king;
using UnityEngine;
using GartaLin.Services;
using UnityEngine.UI;
using UniRx;

namespace GartaLin.Classes {
	public class TimerEntity : ResourceStepEntity
    {
        public float timeout = -1f;
        public float maxTimeout = -1f;

        public override void Awake()
        {
            base.Awake();

            // Staying active after finishing lets OnUpdate keep running the countdown.
            deactivateOnFinished = false;
        }

        public override void OnTaskFinished()
        {
            base.OnTaskFinished();

            if (IsHaveNextState())
            {
                GetComponent<Animator>().SetTrigger("throw");
                timeout = config.GetFloat("restoretime");
                maxTimeout = config.GetFloat("restoretime");
                Publish(new ShowSimplebarCmd() { target = this });
                // For example, with restoretime 10, progress starts at 10/10 = 1 and reaches 0.5
                // with 5 seconds left.
                Publish(new ProgressSimplebarCmd()
                    {target = this, progress = timeout / this.maxTimeout});
            }
            else
            {
                GetComponent<Animator>().SetTrigger("throw");
                Publish(new HideSimplebarCmd() { target = this });
            }
        }

        protected override bool IsHaveNextState()
        {
            // The last index of stateTransforms is the final state, and no countdown runs there.
            return level < stateTransforms.Length - 1;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (IsHaveNextState() && !IsHaveTaskForTarget() && level > 0)
            {
                timeout -= Time.deltaTime;

                if (timeout < 0f)
                {
                    level = 0;
                    SetState(level);
                    // Config is reset and reloaded after SetState so restoretime is read for level
                    // 0.
                    ResetConfig();
                    LoadConfig();

                    timeout = config.GetFloat("restoretime");
                    maxTimeout = config.GetFloat("restoretime");
                    Publish(new HideSimplebarCmd() { target = this });
                }
                else
                {
                    Publish(new ProgressSimplebarCmd()
                        {target = this, progress = timeout / this.maxTimeout});
                }
            }
        }

        public bool IsHaveTaskForTarget()
        {
            RequestTaskCmd cmd = new RequestTaskCmd()
            {
                taskTarget = this,
            };

            Publish(cmd);

            // Returns true only when a task exists and has not finished. A null result means there
            // is no task.
            return !(cmd.result == null || cmd.result.status == Task.eTaskStatus.FINISHED);
        }
	}
}
