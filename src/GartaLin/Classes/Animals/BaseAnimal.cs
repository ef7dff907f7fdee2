/*
 * Sets up a standing animal when the scene loads: mover speed comes from config key id +
 * ".walkspeed" (default 0.5), then SetupBrain pushes an idle task with wait bounds from config
 * (defaults 5 and 20 s). Taps are passed to the brain as OnInputDown, and updates run only after
 * the kernel has loaded.
 */
using UnityEngine;
using uFrame.Kernel;
using GartaLin.Classes.AnimalActions;

namespace GartaLin.Classes.Animals
{
    public class BaseAnimal : CharacterEntity
    {
        public float width;
        public float height;

        public int idleCount = 1;

        public override void OnSceneLoaded()
        {
            base.OnSceneLoaded();
            this.mover.speed = GetCurrentSpeed();
            SetupBrain();
        }

        public virtual void SetupBrain()
        {
            float idleMin = config.GetFloat(id + ".idlemin", 5);
            float idleMax = config.GetFloat(id + ".idlemax", 20);
            brain.PushTask(new AnimalIdleTask(idleMin, idleMax, idleCount));
        }

        public Rect GetRect()
        {
            Vector3 pos = transform.position;
            // The rect is centred on the position, e.g. position (2, 1) with width 4 and height 2
            // covers x 0 to 4 and y 0 to 2.
            return new Rect((Vector2)pos - new Vector2(width, height) * 0.5f, new Vector2(width, height));
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
        }

        public override float GetCurrentSpeed()
        {
            return config.GetFloat(id + ".walkspeed", 0.5f);
        }

        public override bool IsNeedUpdate()
        {
            return uFrameKernel.IsKernelLoaded;
        }

        public override void OnInputDown()
        {
            base.OnInputDown();
            brain.SendEvent("OnInputDown");
        }
    }
}
