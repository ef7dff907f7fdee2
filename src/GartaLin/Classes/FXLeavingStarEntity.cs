/*
 * A leaving-star effect whose IsPlaying is a timed flag rather than a particle count. On fetch it
 * waits one second, moves along a three-point path for one second, and clears the flag three
 * seconds after the move starts, four seconds after the fetch.
 */
using System.Collections;
using UnityEngine;

namespace GartaLin.Classes 
{
    public class FXLeavingStarEntity : FXEntity
    {
        private bool isPlaying = false;

        public FXLeavingStarEntity()
        {
        }

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
            StartCoroutine(_Play());
        }

        public override bool IsPlaying()
        {
            return isPlaying;
        }

        private IEnumerator _Play()
        {
            isPlaying = true;
            yield return new WaitForSeconds(1f);
            // The path goes 1 unit right, then to 5 left of the start. From x=0 it visits 1, then
            // -5.
            iTween.MoveTo(gameObject, iTween.Hash(
                "path", new Vector3[] { transform.position, transform.position + Vector3.right * 1f, transform.position + Vector3.left * 5f},
                "time", 1f, "easetype", "easeInCirc"));
            yield return new WaitForSeconds(3f);
            isPlaying = false;
        }
    }
}
