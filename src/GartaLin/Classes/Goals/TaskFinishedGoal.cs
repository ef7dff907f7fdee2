/*
 * Goal that completes once a configured event has arrived for every guid listed under param. Each
 * matching event carries a guid as its first data item, which is crossed off the remaining list,
 * and only the entities still remaining are highlighted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GartaLin.Classes.Goals {
    public class TaskFinishedGoal : BaseGoal {

        string[] guids;

        List<string> remainingGuids;

        int count;

        string ev;

        public TaskFinishedGoal(IniSectionAccessor accessor) : base(accessor) {
            guids = accessor.GetStringArray("param");
            // count tracks remaining matches, so an empty param list makes the goal complete at
            // once.
            count = guids.Length;
            ev = accessor.GetString("event", string.Empty);
            remainingGuids = new List<string>(guids);
        }

        public override bool IsComplete() {
            return count == 0;
        }

        public override string GetDescription() {
            return header;
        }

        public override void OnEvent(string ev, object[] data) {
            base.OnEvent(ev, data);
            if (this.ev == ev.ToLower()) {
                // Each matching event removes one occurrence, so a guid listed twice needs two
                // events. Unknown or already removed guids are ignored.
                if (data.Length > 0 && data[0] is string && remainingGuids.Contains(data[0] as string)) {
                    count--;
                    remainingGuids.Remove(data[0] as string);
                }
            }
        }

        /// <summary>
        /// Only entities still awaiting their event are returned, so highlights shrink as progress
        /// is made.
        /// </summary>
        public override GameObject[] GetTargets() {
            var all = GameObject.FindObjectsOfType<ResourceMapEntity>();
            var returns = new List<GameObject>();

            for (int i = 0; i < all.Length; i++) {
                for (int j = 0; j < remainingGuids.Count; j++) {


                    if (all[i].guid == remainingGuids[j])
                        returns.Add(all[i].gameObject);
                }
            }

            return returns.ToArray();
        }
    }
}
