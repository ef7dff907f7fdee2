/*
 * A foundation that delivers its spawned resource by parachute and fades the parachute once the
 * resource is taken. Spawn sets the DROPPING state, creates the resource through the base class,
 * hides it and starts Drop. Drop shows and animates the parachute, then after one second reveals
 * the resource and sets FULL. Update watches for the resource becoming inactive, switches to EMPTY
 * and fades the parachute out. isEmpty reports true only in that EMPTY state.
 */
using System.Collections;
using System.Collections.Generic;
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Classes
{
    public class RadioTowerFoundation : Foundation
    {
        public GameObject parachute;
        private SpriteRenderer parachuteRenderer;
        private Animator parachuteAnimator;

        /// <summary>
        /// FULL is the zero value, so a new tower starts FULL with no resource. Update then does
        /// nothing until Spawn has run.
        /// </summary>
        enum eState
        {
            FULL,
            EMPTY,
            DROPPING
        }

        private eState state;
        private GameObject producedResource;

        public override void Awake()
        {
            base.Awake();
            parachuteAnimator = parachute.GetComponent<Animator>();
            parachuteRenderer = parachute.GetComponent<SpriteRenderer>();
            // The parachute starts fully transparent and is only shown by Drop.
            parachuteRenderer.color = new Color(1f, 1f, 1f, 0f);
        }

        public override bool isEmpty()
        {
            return state == eState.EMPTY;
        }

        /// <summary>
        /// The returned object stays inactive until Drop activates it about a second later.
        /// </summary>
        public override GameObject Spawn(Resource.eType type, int count)
        {
            state = eState.DROPPING;
            producedResource = base.Spawn(type, count);
            producedResource.SetActive(false);
            StartCoroutine(Drop());
            return producedResource;
        }

        IEnumerator Drop()
        {
            // Waits one frame before showing the parachute.
            yield return null;
            SoundManager.GetInstance().PlaySound("parachute", false, -1f);
            // The parachute is drawn on a higher sorting layer while it falls, then returned to
            // Default once the resource appears.
            parachuteRenderer.sortingLayerName = "Default+1";
            parachuteRenderer.color = Color.white;
            parachuteAnimator.SetTrigger("drop");
            yield return new WaitForSeconds(1f);
            parachuteRenderer.sortingLayerName = "Default";
            producedResource.SetActive(true);
            state = eState.FULL;
        }

        public void Update()
        {
            // A resource that turns inactive after FULL counts as collected: the tower becomes
            // EMPTY and the parachute fades.
            if (state != eState.FULL || producedResource == null || producedResource.activeSelf) return;
            state = eState.EMPTY;
            StartCoroutine(FadeParachute(0f));
        }

        IEnumerator FadeParachute(float alpha)
        {
            float start = parachuteRenderer.color.a;
            float t = 0f;
            // t advances by frame time, so the fade takes about one second. The assignment after
            // the loop makes the alpha land exactly on the target.
            while (t < 1f)
            {
                parachuteRenderer.color = new Color(1f, 1f, 1f, Mathf.Lerp(start, alpha, t));
                t += Time.deltaTime;
                yield return null;
            }
            parachuteRenderer.color = new Color(1f, 1f, 1f, alpha);
        }


    }
}
