/*
 * Keeps a count per resource type in a dictionary, where a type with no entry counts as zero.
 * Setup subscribes to the push, pop and max-raise commands. Loaded then takes the start stock and
 * the max from the level config. Every write goes through SetCount, which stores the count and
 * publishes EventResourcesChanged.
 */
using System;
using System.Collections.Generic;
using GartaLin.Services;
using uFrame.Kernel;
using UniRx;

namespace GartaLin
{
    /// <summary>
    /// The player's stock of each resource and the maximum each may hold. The level's section gives
    /// the start ("resources") and the maximum ("maxresources"); storages raise the maximum. Pushes
    /// are cut at the maximum, pops never go below zero; every change is published.
    /// </summary>
    public class ResourceManager : SystemServiceMonoBehavior
    {
        /// <summary>
        /// Max used when there is no level config or it has no "maxresources" key.
        /// </summary>
        private const int defaultMaxResources = 50;

        private Dictionary<Resource.eType, int> stock = new Dictionary<Resource.eType, int>();
        private int maxResources = defaultMaxResources;

        public override void Setup()
        {
            base.Setup();

            this.OnEvent<PushResourcesCmd>().Subscribe(x => Push(x.resources));
            this.OnEvent<PopResourcesCmd>().Subscribe(x => Pop(x.resources));
            // Raises the max by the command's amount; a later Loaded overwrites it with the config
            // value.
            this.OnEvent<AddMaxResourcesCmd>().Subscribe(x => maxResources += x.maxResources);
        }

        public override void Loaded()
        {
            base.Loaded();

            LevelSettingsService settings = uFrameKernel.Container.Resolve<LevelSettingsService>();
            if (settings != null && settings.levelConfig != null)
            {
                // Assigning here replaces any max raised before Loaded ran.
                maxResources = settings.levelConfig.GetInt("maxresources", defaultMaxResources);
                foreach (Resource r in settings.levelConfig.GetResources("resources"))
                {
                    // Start resources are added without the cap, so a start count may exceed the
                    // max; a type listed twice is summed.
                    SetCount(r.Type, GetCount(r.Type) + r.Count);
                }
            }
            // Publishes every type, so types absent from the config are reported as zero.
            foreach (Resource.eType type in Enum.GetValues(typeof(Resource.eType)))
            {
                Publish(new EventResourcesChanged { Type = type, Count = GetCount(type) });
            }
        }

        public int GetCount(Resource.eType type)
        {
            int count;
            return stock.TryGetValue(type, out count) ? count : 0;
        }

        public bool HasResources(Resource[] resources)
        {
            if (resources == null)
            {
                return true;
            }
            // Sums duplicate entries before comparing: [wood 3, wood 4] needs 7 wood, not 4. A
            // null or empty list always passes.
            Dictionary<Resource.eType, int> need = new Dictionary<Resource.eType, int>();
            foreach (Resource r in resources)
            {
                int count;
                need.TryGetValue(r.Type, out count);
                need[r.Type] = count + r.Count;
            }
            foreach (var pair in need)
            {
                if (GetCount(pair.Key) < pair.Value)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Fills every resource up to the maximum (debug console).</summary>
        public void SetMax()
        {
            // Sets each type exactly to the max, which also lowers any count above it.
            foreach (Resource.eType type in Enum.GetValues(typeof(Resource.eType)))
            {
                SetCount(type, maxResources);
            }
        }

        private void Push(Resource[] resources)
        {
            if (resources == null) return;
            foreach (Resource r in resources)
            {
                int count = GetCount(r.Type) + r.Count;
                // With max 50, holding 40 and pushing 10 gives 50, which reaches the max: the
                // count stays 50 and EventMaxResourcesReached is published. Pushing 15 also ends
                // at 50. A count of zero or less skips both the cap and the event.
                if (count >= maxResources && r.Count > 0)
                {
                    // Taking the larger value keeps a stock already above the max, such as one
                    // from start resources, from being lowered by a push.
                    count = Math.Max(maxResources, GetCount(r.Type));
                    Publish(new EventMaxResourcesReached { type = r.Type });
                }
                SetCount(r.Type, count);
            }
        }

        private void Pop(Resource[] resources)
        {
            if (resources == null) return;
            foreach (Resource r in resources)
            {
                // Clamps at zero: holding 2 and popping 5 leaves 0.
                SetCount(r.Type, Math.Max(0, GetCount(r.Type) - r.Count));
            }
        }

        private void SetCount(Resource.eType type, int count)
        {
            // The only write to the stock, so every change is published.
            stock[type] = count;
            Publish(new EventResourcesChanged { Type = type, Count = count });
        }
    }
}
