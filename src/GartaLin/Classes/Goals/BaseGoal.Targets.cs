using UnityEngine;

namespace GartaLin.Classes.Goals {
    public partial class BaseGoal {

        /// <summary>The map objects the goal still waits on; highlighted and marked for attention.</summary>
        public virtual GameObject[] GetTargets() {
            return new GameObject[0];
        }
    }
}
