/*
 * Keeps one pooled time bar per target, driven by show, hide and progress commands. Each frame it
 * moves every bar to its target's progress bar point, or hides the bar once the target has gone.
 * The bars list is both the record of active bars and the lookup for a target's bar.
 */
using System.Collections.Generic;
using GartaLin.Classes;
using uFrame.Kernel;
using UniRx;
using UnityEngine;

namespace GartaLin.Services
{
    public class ShowTimeBarCmd
    {
        public ITaskTarget target;
    }

    public class HideTimeBarCmd
    {
        public ITaskTarget target;
    }

    public class UpdateTimebarProgressCmd
    {
        public ITaskTarget target;
        public float progress;
    }

    /// <summary>
    /// Time bars over map objects (a bomb's countdown). ShowTimeBarCmd takes a TimebarEntity from the
    /// pool for the target, UpdateTimebarProgressCmd fills it, HideTimeBarCmd gives it back. A bar
    /// stays on its target's progress bar point and goes when the target is gone.
    /// </summary>
    public class TimebarService : SystemServiceMonoBehavior
    {
        [Inject]
        public PoolService poolService;

        public TimebarEntity original;

        private List<TimebarEntity> bars = new List<TimebarEntity>();

        public override void Setup()
        {
            base.Setup();
            poolService.Register(original, 1);

            this.OnEvent<ShowTimeBarCmd>().Subscribe(x => Show(x.target));
            this.OnEvent<HideTimeBarCmd>().Subscribe(x => Hide(x.target));
            // Progress for a target that has no bar is ignored.
            this.OnEvent<UpdateTimebarProgressCmd>().Subscribe(x => {
                TimebarEntity bar = GetBar(x.target);
                if (bar != null)
                {
                    bar.UpdateProgress(x.progress);
                }
            });
        }

        public void Show(ITaskTarget target)
        {
            // At most one bar per target, so a repeated show changes nothing.
            if (target == null || GetBar(target) != null)
            {
                return;
            }
            TimebarEntity bar = poolService.Fetch(original.GetPoolName()) as TimebarEntity;
            bar.target = target;
            bar.transform.position = target.GetProgressBarPosition();
            bars.Add(bar);
        }

        public void Hide(ITaskTarget target)
        {
            TimebarEntity bar = GetBar(target);
            if (bar != null)
            {
                bars.Remove(bar);
                poolService.Release(bar);
            }
        }

        private TimebarEntity GetBar(ITaskTarget target)
        {
            return bars.Find(x => x.target == target);
        }

        public void Update()
        {
            // Iterates backwards because Hide removes the current bar from the list.
            for (int i = bars.Count - 1; i >= 0; i--)
            {
                // A target that is not a MonoBehaviour casts to null, and a destroyed one compares
                // equal to null, so either case hides the bar. A target whose object is inactive
                // in the hierarchy also loses its bar.
                MonoBehaviour owner = bars[i].target as MonoBehaviour;
                if (owner == null || !owner.gameObject.activeInHierarchy)
                {
                    Hide(bars[i].target);
                }
                else
                {
                    // Follows the target each frame, so a moving target keeps its bar.
                    bars[i].transform.position = bars[i].target.GetProgressBarPosition();
                }
            }
        }
    }
}
