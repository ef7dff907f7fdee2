using System.Collections.Generic;
using GartaLin.Classes;
using UniRx;
using uFrame.IOC;
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin.Services
{
    /// <summary>
    /// Puts a pulsing outline (a pooled OutlineHintEntity) on the object the player holds on, with
    /// the sprite for its size and whether it can be ordered, scaled by the object's hint scale, and
    /// takes it off on HideOutlineHintCmd.
    /// </summary>
    public class OutlineHintService : SystemServiceMonoBehavior
    {
        public OutlineHintEntity original;
        [Inject] public PoolService poolService;

        private Dictionary<IOutlineHintable, OutlineHintEntity> hints = new Dictionary<IOutlineHintable, OutlineHintEntity>();

        public override void Setup()
        {
            base.Setup();

            poolService.Register(original, 1);

            this.OnEvent<ShowOutlineHintCmd>().Subscribe(x => Show(x.target));
            this.OnEvent<HideOutlineHintCmd>().Subscribe(x => Hide(x.target));
        }

        public void Show(IOutlineHintable target)
        {
            if (target == null || target.GetHintType() == eHintType.NONE)
                return;

            OutlineHintEntity hint;
            if (!hints.TryGetValue(target, out hint))
            {
                hint = poolService.Fetch(original.name) as OutlineHintEntity;
                hints.Add(target, hint);
            }

            hint.transform.position = target.GetOutlineHintPosition();
            hint.transform.localScale = Vector3.one * target.GetHintScale();
            hint.SetTarget(target);
        }

        public void Hide(IOutlineHintable target)
        {
            OutlineHintEntity hint;
            if (target != null && hints.TryGetValue(target, out hint))
            {
                hints.Remove(target);
                poolService.Release(hint);
            }
        }
    }
}
