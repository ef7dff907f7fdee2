/*
 * Repairable that, when its task finishes, spawns a spell star at its own position carrying points
 * and launches it before the base finish handling runs.
 */
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Classes
{
    public class SpellRestoreEntity : ResourceRepairable
    {
        public SpellStarEntity spellStarPrefab;

        public int points = 50;

        public override void OnTaskFinished()
        {
            SpellStarEntity star = GameObject.Instantiate(spellStarPrefab.gameObject).GetComponent<SpellStarEntity>();
            star.transform.position = transform.position;
            star.points = points;

            star.Run();

            base.OnTaskFinished();
        }
    }
}
