/*
 * Keeps one pooled marker per IHintable in a dictionary. The prefab is registered with the pool in
 * Setup and fetched by its name. Hide and Clear hand markers back to the pool.
 */
using System.Collections.Generic;
using GartaLin.Classes;
using GartaLin.Interfaces;
using UniRx;
using uFrame.IOC;
using uFrame.Kernel;

namespace GartaLin.Services
{
    /// <summary>
    /// Puts an attention marker (a pooled AttentionEntity) over an object on ShowAttentionCmd and
    /// takes it off on HideAttentionCmd; ClearAttentionCmd takes all of them off.
    /// </summary>
    public class AttentionService : SystemServiceMonoBehavior
    {
        public AttentionEntity original;
        [Inject] public PoolService poolService;

        private Dictionary<IHintable, AttentionEntity> markers = new Dictionary<IHintable, AttentionEntity>();

        public override void Setup()
        {
            base.Setup();

            poolService.Register(original, 1);

            this.OnEvent<ShowAttentionCmd>().Subscribe(x => Show(x.target));
            this.OnEvent<HideAttentionCmd>().Subscribe(x => Hide(x.target));
            this.OnEvent<ClearAttentionCmd>().Subscribe(x => Clear());
        }

        public void Show(IHintable target)
        {
            // A null target, or one that already has a marker, is ignored, so a repeated
            // ShowAttentionCmd adds no second marker.
            if (target == null || markers.ContainsKey(target))
                return;

            AttentionEntity marker = poolService.Fetch(original.name) as AttentionEntity;
            marker.SetTarget(target);
            markers.Add(target, marker);
        }

        public void Hide(IHintable target)
        {
            AttentionEntity marker;
            if (target != null && markers.TryGetValue(target, out marker))
            {
                // Removing the entry lets the same target be shown again later.
                markers.Remove(target);
                poolService.Release(marker);
            }
        }

        public void Clear()
        {
            // Releases markers while enumerating and clears the map only afterwards, because
            // removing entries inside the foreach would break the enumeration.
            foreach (AttentionEntity marker in markers.Values)
            {
                poolService.Release(marker);
            }
            markers.Clear();
        }
    }
}
