/*
 * Shows one pooled progress bar per target, driven by show, hide and progress commands. A target's
 * bar is found by a linear search of the active bars.
 */
using System.Collections.Generic;
using GartaLin.Classes;
using GartaLin.Interfaces;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Services
{
    /// <summary>The progress bars shown over targets while they are worked or regrow.</summary>
    public class SimplebarService : SystemServiceMonoBehavior
    {
        public SimplebarEntity original;

        [Inject] public PoolService poolService;

        private List<SimplebarEntity> bars = new List<SimplebarEntity>();

        public override void Setup()
        {
            base.Setup();

            poolService.Register(original, 1);

            this.OnEvent<ShowSimplebarCmd>().Subscribe(x => Show(x.target));
            this.OnEvent<HideSimplebarCmd>().Subscribe(x => Hide(x.target));
            this.OnEvent<ProgressSimplebarCmd>().Subscribe(x => UpdateProgress(x.target, x.progress));
        }

        public void Show(IHintable target)
        {
            // A target that already has a bar keeps it, along with its current progress.
            if (target == null || GetBar(target) != null) return;
            SimplebarEntity bar = poolService.Fetch(original.GetPoolName()) as SimplebarEntity;
            bar.SetTarget(target);
            // A reused bar starts empty instead of keeping its last fill.
            bar.UpdateProgress(0f);
            bars.Add(bar);
        }

        public void Hide(IHintable target)
        {
            SimplebarEntity bar = GetBar(target);
            if (bar == null) return;
            bars.Remove(bar);
            // Clearing the target before release keeps GetBar from matching a pooled bar.
            bar.target = null;
            poolService.Release(bar);
        }

        public void UpdateProgress(IHintable target, float progress)
        {
            SimplebarEntity bar = GetBar(target);
            // Progress for a target without a bar is dropped.
            if (bar != null)
            {
                bar.UpdateProgress(progress);
            }
        }

        private SimplebarEntity GetBar(IHintable target)
        {
            // Compares targets by reference, and the first match wins.
            return bars.Find(x => x.target == target);
        }
    }
}
