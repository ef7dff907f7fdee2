/*
 * Controls a panel that starts hidden once the kernel is loaded and fades in when shown. Show
 * resolves nothing itself: it relies on KernelLoaded having cached the InputService. It pushes the
 * "ui-start-panel" input context, and Hide pops it. While the panel is up, a press of that same
 * input closes it from Update.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using uFrame.Kernel;


namespace GartaLin.Components
{
	public class UILosePanel : BaseWindow
    {
        private InputService inputService;


        public UILosePanel()
        {
            
        }

        public override void Awake()
        {
            base.Awake();
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            
            // The service is resolved here rather than in Awake, so it is null until the kernel
            // finishes loading; Update's guard covers that window.
            inputService = uFrameKernel.Container.Resolve<InputService>();
            gameObject.SetActive(false);
        }

        public override void Show()
        {
            // Show does not call base.Show, so it activates the object and sets the group state
            // itself.
            gameObject.SetActive(true);

            // Alpha starts at zero so the 0.2 second tween from 0 to 1 runs from fully
            // transparent; each tween step goes to the OnAlphaUpdate message on this object.
            group.alpha = 0f;
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "onupdate", "OnAlphaUpdate", "time", 0.2f));
            group.interactable = true;
            group.blocksRaycasts = true;

            // Each Show pushes one context, and the Pop in Hide removes one, so the two calls stay
            // paired.
            inputService.Push("ui-start-panel");
        }

        public override void Hide()
        {
            base.Hide();
            inputService.Pop();
        }

        public void Update()
        {
            // The kernel check and the null check keep Update from using the service before
            // KernelLoaded has assigned it.
            if (uFrameKernel.IsKernelLoaded && inputService != null && inputService.GetInputDown("ui-start-panel", eInputType.NORMAL))
            {
                Hide();
            }
        }
    }

}
