/*
 * A worker variant that, after the normal worker setup, switches to animator skin layer 1 once the
 * current level number is above 10.
 */
using Shop.Service;
using GartaLin.Classes.CharacterActions;
using GartaLin.Services;
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin.Classes
{
    public class WorkerSmallBrotherEntity : WorkerEntity
    {        

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            int currentLevel = uFrame.Kernel.uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;

            if (currentLevel > 10)
            {
                SetSkinIndex(1);
            }
        }
    }

}
