/*
 * Sets up a crossing bird when the scene loads. Wait bounds come from config keys id + ".idlemin"
 * and ".idlemax" (defaults 10 and 30 s) and speed from ".walkspeed" (default 3.5), and they feed
 * one fly task. Updates wait until the kernel has loaded.
 */
using UnityEngine;
using uFrame.Kernel;
using GartaLin.Classes.AnimalActions;

namespace GartaLin.Classes.Animals
{
    public class BaseBird : CharacterEntity
    {
        public override void OnSceneLoaded()
        {
            base.OnSceneLoaded();
            float idleMin = config.GetFloat(id + ".idlemin", 10);
            float idleMax = config.GetFloat(id + ".idlemax", 30);
            mover.speed = GetCurrentSpeed();
            brain.PushTask(new AnimalBirdFlyTask(idleMin, idleMax));
        }

        public override float GetCurrentSpeed()
        {
            return config.GetFloat(id + ".walkspeed", 3.5f);
        }

        public override bool IsNeedUpdate()
        {
            return uFrameKernel.IsKernelLoaded;
        }
    }
}
