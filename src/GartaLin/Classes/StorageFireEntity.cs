/*
 * Resource entity that, once its task finishes, turns off its 2D collider and stops emission on
 * every listed effect, then deactivates itself three seconds later.
 */
using System.Collections;
using UnityEngine;

namespace GartaLin.Classes
{
    public class StorageFireEntity : ResourceMapEntity
    {
        public FXEntity[] fxArray;

        public override void OnTaskFinished()
        {
            base.OnTaskFinished();
            // Prevents further pointer hits during the delay.
            GetComponent<Collider2D>().enabled = false;
            StartCoroutine(Deactivate());
        }

        public IEnumerator Deactivate()
        {
            for (int i = 0; i < fxArray.Length; i++)
            {
                fxArray[i].StopEmission();
            }

            yield return new WaitForSeconds(3);

            gameObject.SetActive(false);
        }
    }
}
