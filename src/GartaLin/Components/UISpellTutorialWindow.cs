/*
 * Modal window that shows a spell's image with a localized header and description. It hides itself
 * once the kernel loads. Show fades it in, makes it clickable and pushes the "ui-spell-tutorial"
 * input context. Hide reverses this, so every Show should be matched by exactly one Hide.
 */
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Services;
using UnityEngine;
using uFrame.IOC;
using uFrame.Kernel;
using UnityEngine.UI;

namespace GartaLin.Components
{
    public class UISpellTutorialWindow : BaseWindow
    {
        private InputService inputService;

        public Text header;
        public Text description;
        public Image image;

        public override void Awake()
        {
            base.Awake();
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            inputService = uFrameKernel.Container.Resolve<InputService>();
            // Starts hidden; the window appears only through Show or ShowAdvanced.
            gameObject.SetActive( false );
        }

        public override void Show()
        {
            gameObject.SetActive( true );
            group.alpha = 0f;
            // Tweens 0 to 1 over 0.2 seconds, handing each value to OnAlphaUpdate.
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "onupdate", "OnAlphaUpdate", "time", 0.2f));
            group.interactable = true;
            group.blocksRaycasts = true;
            this.inputService.Push("ui-spell-tutorial");
        }

        public void ShowAdvanced( Sprite spellSprite, string header, string description )
        {
            this.image.sprite = spellSprite;
            this.header.text = TR._(header);
            this.description.text = TR._(description);
            this.Show();
        }

        public override void Hide()
        {
            // Stops the fade-in so a late tween step cannot raise the alpha after hiding.
            iTween.Stop(gameObject);
            group.alpha = 0f;
            group.interactable = false;
            group.blocksRaycasts = false;
            // Unlike Show, Hide leaves the GameObject active; only the group is made invisible and
            // non-interactive.
            this.inputService.Pop();
        }

        public void Close()
        {
            SoundManager.GetInstance().PlaySound( "assign");
            this.Hide();
        }
    }
}
