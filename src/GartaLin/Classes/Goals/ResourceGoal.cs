/*
 * Goal that completes once the ResourceManager holds at least the configured count of one resource
 * type, read from the first entry of param_0. Its description fills the header's current and
 * target placeholders, and it has no highlight targets.
 */
using System.Collections.Generic;
using System.Linq;
using GartaLin.Utils;
using UnityEngine;
using uFrame.Kernel;

namespace GartaLin.Classes.Goals {
    public class ResourceGoal : BaseGoal {

        protected Resource resource;



        public ResourceGoal(IniSectionAccessor accessor) : base(accessor) {
            resource = accessor.GetResources("param_0")[0];
        }

        public override bool IsComplete() {

            var count = uFrameKernel.Container.Resolve<ResourceManager>().GetCount(resource.Type);
            // Checked live on each call, so spending the resource below the target makes the goal
            // incomplete again.
            return count >= resource.Count;
        }

        public override string GetDescription() {
            var current = uFrameKernel.Container.Resolve<ResourceManager>().GetCount(resource.Type);
            // Progress is capped at the target, so holding 12 of a target of 10 shows 10 of 10.
            if (current > resource.Count)
                current = resource.Count;
            if (IsComplete())
                current = resource.Count;
            return header._(new Dictionary<string, string>() {
                { "current", current.ToString() },
                { "target", resource.Count.ToString() }
            });
        }

        public override GameObject[] GetTargets() {
            return new GameObject[0];
        }
    }
}
