/*
 * Roof sprite that is pushed to z -1000 at startup and can be faded out and deactivated on
 * request.
 */
using System.Collections;
using UnityEngine;

namespace GartaLin.Classes
{
    public class RoofEntity : MapEntity
    {
        SpriteRenderer sprite;
        public bool enableAutoAlign;

        public override void Awake()
        {
            base.Awake();
            sprite = GetComponentInChildren<SpriteRenderer>();
            isNeedAutoalign = enableAutoAlign;
            Vector3 position = transform.position;
            position.z = -1000;
            transform.position = position;
        }

        public void Remove()
        {
            StartCoroutine(_Remove());
        }

        /// <summary>
        /// Fades alpha from 1 to 0 over about one second, one step per frame, then deactivates the
        /// object; without a sprite it deactivates at once. The color is forced to white, so any
        /// tint is lost during the fade.
        /// </summary>
        IEnumerator _Remove()
        {
            if (sprite == null)
            {
                gameObject.SetActive(false);
                yield break;
            }

            float timeout = 1;
            while (timeout > 0)
            {
                timeout -= Time.deltaTime;
                sprite.color = new Color(1, 1, 1, timeout);
                yield return null;
            }
            gameObject.SetActive(false);
        }
    }
}
