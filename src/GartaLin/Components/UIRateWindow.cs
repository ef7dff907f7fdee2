/*
 * Shows a two-button rating window, reachable through a static instance, with the same flow as the
 * prompt window but no text. ShowRate opens the window and stores the ok and cancel callbacks. Ok
 * and Cancel play a sound, run their callback, then Hide. Hide pops one input context whenever the
 * kernel container and the InputService are available.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Classes;
using uFrame.Kernel;

namespace GartaLin.Components
{
	public class UIRateWindow : BaseWindow
	{
		public static UIRateWindow instance;
        System.Action okCallback;
        System.Action cancelCallback;

        public UIRateWindow()
		{

		}

		public override void Awake()
		{
            UIRateWindow.instance = this;

			base.Awake();
			gameObject.SetActive(false);
		}

        public void ShowRate(System.Action okCallback, System.Action cancelCallback)
        {
            // Show runs before the callbacks are stored, and ShowRate pushes no input context of
            // its own, unlike the Pop in Hide.
            Show();

            this.okCallback = okCallback;
            this.cancelCallback = cancelCallback;
        }

        public override void Hide()
		{
			base.Hide();

            // The container check lets Hide run safely during setup or teardown, when the kernel
            // container may be null.
            if  (uFrameKernel.Container != null)
            {
                InputService inputService = uFrameKernel.Container.Resolve<InputService>();
                if (inputService != null)
                    inputService.Pop();
            }			
		}
		
		public void Ok()
		{
			GartaLin.Services.SoundManager.GetInstance().PlaySound("assign");
            // The callbacks have no null check, so each must be a real action when its button can
            // be pressed.
            okCallback();
            Hide();
		}

        public void Cancel()
        {
			GartaLin.Services.SoundManager.GetInstance().PlaySound("assign");
            cancelCallback();
			Hide();
        }
    }
}
