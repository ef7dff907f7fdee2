/*
 * Puts one pooled radio panel on a tower for each show command and returns it to the pool on hide.
 * The panel is placed at the tower's progress bar point once, when shown, and is not moved
 * afterwards.
 */
using System.Collections.Generic;
using GartaLin.Classes;
using uFrame.Kernel;
using UniRx;
using UnityEngine;

namespace GartaLin.Services
{
    public class ShowUIRadioCmd
    {
        public RadioTower target;
    }

    public class HideUIRadioCmd
    {
        public RadioTower target;
    }

    /// <summary>
    /// The radio tower's choice of drop: ShowUIRadioCmd puts a pooled UIRadioEntity (food, wood and
    /// gold buttons) on the ready tower, HideUIRadioCmd takes it away once a resource is chosen.
    /// </summary>
    public class UIRadioService : SystemServiceMonoBehavior
    {
        [Inject]
        public PoolService poolService;

        public UIRadioEntity original;

        /// <summary>
        /// Active panels. Show adds a panel right after it is fetched, and Hide removes it just
        /// before it is released.
        /// </summary>
        private List<UIRadioEntity> radios = new List<UIRadioEntity>();

        public override void Setup()
        {
            base.Setup();
            poolService.Register(original, 1);

            this.OnEvent<ShowUIRadioCmd>().Subscribe(x => Show(x.target));
            this.OnEvent<HideUIRadioCmd>().Subscribe(x => Hide(x.target));
        }

        public void Show(RadioTower target)
        {
            // A tower that already has a panel keeps it, and a null tower is ignored.
            if (target == null || radios.Exists(x => x.target == target))
            {
                return;
            }
            UIRadioEntity radio = poolService.Fetch(original.GetPoolName()) as UIRadioEntity;
            radio.target = target;
            radio.transform.position = target.GetProgressBarPosition();
            radios.Add(radio);
        }

        public void Hide(RadioTower target)
        {
            // Hiding a tower that has no panel does nothing.
            UIRadioEntity radio = radios.Find(x => x.target == target);
            if (radio != null)
            {
                radios.Remove(radio);
                poolService.Release(radio);
            }
        }
    }
}
