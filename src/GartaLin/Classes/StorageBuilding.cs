/*
 * Storage building that raises the resource cap by its config's restoretime value, both when a
 * level above 0 is initialized and on every level-up. When its task finishes it sends
 * STORAGE_BUILDED to its state machine.
 */
using UnityEngine;

namespace GartaLin.Classes {
    public class StorageBuilding : BaseBuilding {
        public override void OnLevelInitialize() {
            base.OnLevelInitialize();
            if (level > 0) {
                Publish(new AddMaxResourcesCmd() { maxResources = config.GetInt("restoretime", 0) });
            }
        }

        public override void LevelUp() {
            base.LevelUp();
            Publish(new AddMaxResourcesCmd() { maxResources = config.GetInt("restoretime", 0) });
        }

        public override void OnTaskFinished()
        {
            base.OnTaskFinished();

            if (fsm != null)
            {
                fsm.SendEvent("STORAGE_BUILDED");
            }
        }

        public override void LoadConfig()
        {
            base.LoadConfig();
        }
    }
}
