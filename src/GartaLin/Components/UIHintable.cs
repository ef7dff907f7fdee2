/*
 * Hovering shows a translated hint panel and exiting hides it. On enter, the panel activates,
 * waits delay seconds, then fades its alpha up at showSpeed per second. Awake and exit hide it
 * immediately.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GartaLin.Components
{
    public class UIHintable : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public CanvasGroup hintGroup;
        public Text hintText;
        public string text;
        public float delay;
        public float showSpeed = 3;

        public void Awake()
        {
            HideHint();
        }

        public void HideHint()
        {
            // Cancels a pending or running fade, so leaving during the delay keeps the panel from
            // appearing later.
            StopAllCoroutines();
            hintGroup.alpha = 0;
            hintGroup.gameObject.SetActive(false);
        }

        public new void OnPointerEnter(PointerEventData eventData)
        {
            StartCoroutine(_ShowHint());
        }

        public IEnumerator _ShowHint()
        {
            hintGroup.gameObject.SetActive(true);
            hintText.text = TR._(text);
            yield return new WaitForSeconds(delay);
            var t = 0f;
            while (t<1)
            {
                // With showSpeed 3, the fade takes about a third of a second.
                t += Time.deltaTime * showSpeed;
                hintGroup.alpha = t;
                yield return null;
            }
            // Pins alpha to exactly 1, since the last step can overshoot.
            hintGroup.alpha = 1;
        }

        public new void OnPointerExit(PointerEventData eventData)
        {
            HideHint();
        }
    }
}
