/*
 * Ice block that keeps its linked entity disabled until a BigFireStartEvent arrives, then hides
 * itself, enables the entity and plays an ice effect.
 */
using System;
using GartaLin.Services;
using UniRx;
using UnityEngine;

namespace GartaLin.Classes {
    /// <summary>
    /// An empty class used only as an event signal.
    /// </summary>
    public class BigFireStartEvent {

    }
    public class IceItem : MapEntity {
        public ResourceMapEntity lockTarget;

        public override void Awake() {
            base.Awake();
            lockTarget.isEnabled = false;
        }

        public override void KernelLoaded() {
            base.KernelLoaded();
            this.OnEvent<BigFireStartEvent>().Subscribe(x => {
                Hide();
            });
        }

        public void Hide() {
            gameObject.SetActive(false);
            lockTarget.isEnabled = true;
            Publish(new PlayFXCmd {
                position = transform.position,
                fxName = "fx-ice_block"
            });
        }
    }

}
