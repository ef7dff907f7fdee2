/*
 * Gives the animal a random-walk task in place of the idle one, with config wait defaults of 10
 * and 20 s.
 */
using GartaLin.Classes.Animals;
using GartaLin.Classes.AnimalActions;

namespace GartaLin.Classes.Animals
{
    public class MoveableAnimal : BaseAnimal
    {
        public override void Awake()
        {
            base.Awake();
        }

        public override void OnSceneLoaded()
        {
            base.OnSceneLoaded();
        }

        public override void SetupBrain()
        {
            float idleMin = config.GetFloat(id + ".idlemin", 10);
            float idleMax = config.GetFloat(id + ".idlemax", 20);
            // The walk area is fixed at setup, centred on where the animal stood then.
            brain.PushTask(new AnimalRandomWalkTask(GetRect(), idleMin, idleMax));
        }
    }
}
