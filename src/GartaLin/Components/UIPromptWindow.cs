/*
 * Shows a yes/no prompt that holds one ok callback and one cancel callback at a time. ShowPrompt
 * sets the text and callbacks. The shop and in-game variants also push the "prompt" input context,
 * and the shop variant writes a price label too. Ok and Cancel play a sound, run their stored
 * callback, then Hide, which pops one input context.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Classes;
using uFrame.Kernel;

namespace GartaLin.Components
{
	public class UIPromptWindow : BaseWindow
	{
		public static UIPromptWindow instance;
        /// <summary>
        /// These are replaced on every ShowPrompt, so only the most recent prompt's actions are
        /// kept.
        /// </summary>
        System.Action okCallback;
        System.Action cancelCallback;

        public UIPromptWindow()
		{

		}

		public override void Awake()
		{
            UIPromptWindow.instance = this;

			base.Awake();
			gameObject.SetActive(false);
		}

        public void ShowPrompt(string text, System.Action okCallback, System.Action cancelCallback)
        {
            // Show runs before the text and callbacks are set, so the window is open before its
            // content is filled.
            Show();

            Text textView = transform.Find("window/list/Text").GetComponent<Text>();
            textView.text = text;
            this.okCallback = okCallback;
            this.cancelCallback = cancelCallback;
        }

        public void ShowPromptInShop(string text, string price, System.Action okCallback, System.Action cancelCallback)
        {
            // If no InputService resolves, nothing is shown and no callback is stored.
            if (uFrameKernel.Container.Resolve<InputService>() != null)
            {
                uFrameKernel.Container.Resolve<InputService>().Push("prompt");
                ShowPrompt(text, okCallback, cancelCallback);
                // The price label is found by its own child path; only the shop variant touches
                // it, so it keeps whatever value it had before in other prompts.
                Text textViewPrice = transform.Find("window/StarsRest/Text").GetComponent<Text>();
                textViewPrice.text = price;
            }
        }

        public void ShowPromptInGame(string text, System.Action okCallback, System.Action cancelCallback)
        {
            if (uFrameKernel.Container.Resolve<InputService>() != null)
            {
                // ShowPrompt alone pushes no context, but Hide always pops one; these wrappers
                // supply the push that Hide removes.
                uFrameKernel.Container.Resolve<InputService>().Push("prompt");
                ShowPrompt(text, okCallback, cancelCallback);
            }
        }

        public override void Hide()
		{
			base.Hide();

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
            // The callback is called without a null check, so a null action passed to the Show
            // call throws here. The callback runs while the prompt is still open, and Hide follows
            // it.
            okCallback();
            Hide();
		}

        public void Cancel()
        {
			GartaLin.Services.SoundManager.GetInstance().PlaySound("assign");
            // The same rule applies here: cancelCallback must not be null when Cancel can be
            // pressed.
            cancelCallback();
			Hide();
        }
    }
}
