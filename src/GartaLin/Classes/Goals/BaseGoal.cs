/*
 * Base class for level goals read from an ini section: it stores the section and reads showAfter,
 * id and a translated header. By default a goal never completes, and Update just reports
 * IsComplete, so subclasses override IsComplete and OnEvent. Highlighting follows a start, tick,
 * stop order: OnHighlightStart caches the targets and raises their highlight, OnHighlightTick
 * pulses them, and OnHighlightStop resets them and drops the cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GartaLin.Classes.Goals {
    public partial class BaseGoal {

        public IniSectionAccessor accessor;

        public string showAfter;
        public string id;
        public string header;

        /// <summary>
        /// Holds the targets set by OnHighlightStart; it stays null outside a highlight, which
        /// makes ticks do nothing.
        /// </summary>
        GameObject[] highlighted;
        public BaseGoal(IniSectionAccessor accessor) {
            this.accessor = accessor;

            showAfter = accessor.GetString("showAfter", null);
            id = accessor.GetString("id", string.Empty);
            header = TR._(accessor.GetString("header", string.Empty));
        }

        public virtual void OnEvent(string ev, params object[] data) {
        }

        public virtual bool Update() {
            return IsComplete();
        }

        public virtual string GetDescription() {
            return header;
        }

        public virtual bool IsComplete() {
            return false;
        }

        public virtual void Stop() {
        }

        public virtual void OnHighlightTick() {
            if (highlighted != null) {
                foreach (var item in highlighted) {
                    if (item != null) {
                        // DontRequireReceiver lets objects without a PunchHighlight handler be
                        // skipped without an error.
                        item.SendMessage("PunchHighlight", SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }

        GameObject[] attentionTargets;

        /// <summary>
        /// The result is cached on the first call, so later calls return the same array even after
        /// the scene or GetTargets changes. It combines entities whose guid is listed under
        /// "attention" with GetTargets.
        /// </summary>
        public virtual GameObject[] GetAttentionTargets() {
            if (attentionTargets != null)
                return attentionTargets;
            var guids = accessor.GetStringArray("attention");

            var all = GameObject.FindObjectsOfType<ResourceMapEntity>();

            var returns = new List<GameObject>();

            if (guids.Length > 0) {
                for (int i = 0; i < all.Length; i++) {
                    if (Array.IndexOf(guids, all[i].guid) > -1) {
                        returns.Add(all[i].gameObject);
                    }
                }
            }

            returns.AddRange(GetTargets());

            attentionTargets = returns.ToArray();
            return attentionTargets;
        }

        public virtual void OnHighlightStart() {
            highlighted = GetTargets();

            foreach (var item in highlighted) {
                // Raises the highlight by 0.2; OnHighlightStop sets it back to 0.
                item.SendMessage("SetHighlightAdditionalValue", 0.2f, SendMessageOptions.DontRequireReceiver);
                item.SendMessage("PunchHighlight", SendMessageOptions.DontRequireReceiver);
            }
        }

        public virtual void OnHighlightStop() {
            if (highlighted != null) {
                foreach (var item in highlighted) {
                    if (item != null) {
                        item.SendMessage("SetHighlightAdditionalValue", 0f, SendMessageOptions.DontRequireReceiver);
                    }
                }
                // Clearing the cache stops later ticks from pulsing objects that are no longer
                // highlighted.
                highlighted = null;
            }
        }
    }
}
