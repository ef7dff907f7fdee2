using UnityEngine;
using uFrame.Kernel;

namespace GartaLin.Components
{
    /// <summary>
    /// A window on a CanvasGroup: Show activates it and fades the group in, Hide stops the fade and
    /// switches the window off.
    /// </summary>
    public class BaseWindow : uFrameComponent
    {
        protected CanvasGroup group;

        public virtual void Awake()
        {
            group = GetComponent<CanvasGroup>();
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
            group.alpha = 0;
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.2f, "onupdate", "OnAlphaUpdate"));
            group.interactable = true;
            group.blocksRaycasts = true;
        }

        public virtual void Hide()
        {
            iTween.Stop(gameObject);
            group.alpha = 0;
            group.interactable = false;
            group.blocksRaycasts = false;
            gameObject.SetActive(false);
        }

        public void OnAlphaUpdate(float value)
        {
            group.alpha = value;
        }
    }
}
