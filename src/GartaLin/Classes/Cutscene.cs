using System.Collections;
using UnityEngine;

namespace GartaLin.Classes
{
    /// <summary>
    /// A level's final cutscene: LevelRuleController runs RunSceneFinal at the win before the win
    /// panel, and while one is in the scene the workers skip their own win walk.
    /// </summary>
    public class Cutscene : MonoBehaviour
    {
        public virtual IEnumerator RunSceneFinal()
        {
            yield break;
        }
    }
}
