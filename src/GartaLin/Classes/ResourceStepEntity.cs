/*
 * Repairable resource that deactivates on finish and has a next state only while level is below
 * the state transform count.
 */
using GartaLin.Interfaces;
using UnityEngine;

namespace GartaLin.Classes
{
    public class ResourceStepEntity : ResourceRepairable
    {
        public override void Awake()
        {
            base.Awake();
            deactivateOnFinished = true;
        }

        protected override bool IsHaveNextState()
        {
            return level < stateTransforms.Length;
        }
    }


}
