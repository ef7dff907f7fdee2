/*
 * A pooled floating text label: Setup sets its text, and the canvas group alpha hides it until a
 * pool fetch and again on release.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Classes 
{
    public class FloatTextEntity : Entity
    {
        private Text textMesh;
        private CanvasGroup canvasGroup;
        public FloatTextEntity()
        {
        }

        public override void Awake()
        {
            base.Awake();
            textMesh = GetComponentInChildren<Text>();
            canvasGroup = GetComponent<CanvasGroup>();
            // Starts hidden, so a new instance shows nothing until it is fetched from the pool.
            canvasGroup.alpha = 0f;
        }

        public void Setup(string text)
        {
            textMesh.text = text;
        }

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
            canvasGroup.alpha = 1;
        }

        public override void OnPoolRelease()
        {
            base.OnPoolRelease();
            canvasGroup.alpha = 0;
        }
    }
}
