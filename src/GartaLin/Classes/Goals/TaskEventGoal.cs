/*
 * Goal that completes when an event named in its config arrives, and highlights the scene entity
 * whose guid is configured.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GartaLin.Classes.Goals {

    public class TaskEventGoal : BaseGoal {

        string ev;
        string guid;
        bool isComplete;


        public TaskEventGoal(IniSectionAccessor accessor) : base(accessor) {
            ev = accessor.GetString("event", string.Empty);
            guid = accessor.GetString("guid", string.Empty);
        }

        public override bool IsComplete() {
            return isComplete;
        }

        public override string GetDescription() {
            return header;
        }

        public override void OnEvent(string ev, object[] data) {
            base.OnEvent(ev, data);
            // Only the incoming name is lowercased, so the configured event must be written in
            // lowercase to match. Once set, completion stays true.
            if (this.ev == ev.ToLower()) {
                isComplete = true;
            }
        }

        /// <summary>
        /// Scans every ResourceMapEntity on each call; an empty guid yields no targets.
        /// </summary>
        public override UnityEngine.GameObject[] GetTargets() {
            var all = GameObject.FindObjectsOfType<ResourceMapEntity>();
            var returns = new List<GameObject>();
            if (!string.IsNullOrEmpty(guid)) {
                for (int i = 0; i < all.Length; i++) {
                    if (all[i].guid == guid)
                        returns.Add(all[i].gameObject);
                }
            }
            return returns.ToArray();
        }
    }
}
