/*
 * A build spot with staged visuals that can produce resource objects. Start shows state 0 and
 * turns off readyFX before running the base Start. SetState turns on at most one child of states,
 * chosen by a 0–1 progress value. Spawn loads a resource prefab sized by count, places it at the
 * foundation, plays a finishing effect and turns readyFX emission on.
 */
using System;
using System.Collections;
using UnityEngine;
using GartaLin.Services;

namespace GartaLin.Classes 
{
    public class Foundation : MapEntity
    {
        public Transform[] states;
        public FXEntity readyFX;
        public Foundation()
        {
        }

        public override void Awake()
        {
            base.Awake();
        }

        override protected IEnumerator Start()
        {
            SetState(0);
            toggleFx(false);
            return base.Start();
        }

        public void toggleFx(bool isOn) {
            if (readyFX != null) {
                if (isOn)
                    readyFX.StartEmission();
                else
                    readyFX.StopEmission();
            }
        }

        public virtual bool isEmpty()
        {
            // The base class always reports empty. Subclasses may override this.
            return true;
        }

        public virtual GameObject Spawn(Resource.eType type, int count)
        {
            string path = type.ToString().ToLower();
            // A count of 1 keeps the bare name and 2 adds "_middle". Any other value, 0 and
            // negatives included, adds "_big". A type X with count 3 loads SimpleResources/x_big.
            if (count == 1) {
                // smol
            } else if (count == 2) {
                path += "_middle";
            } else {
                path += "_big";
            }

            var go = (Instantiate(Resources.Load("SimpleResources/" + path)) as GameObject);
            go.SendMessage("OnSceneLoaded");
            // The object is parented to the foundation's parent, so it is a sibling at the
            // foundation's position, not a child.
            go.transform.parent = transform.parent;
            go.transform.position = transform.position;
            iTween.PunchScale(go, iTween.Hash("amount", Vector3.one * .3f));
            go.gameObject.SendMessage("PunchHighlight", SendMessageOptions.DontRequireReceiver);

            Publish(new PlayFXCmd {
                fxName = "fx-barrier-small-fin",
                position = transform.position
            });
            // Turns on readyFX emission once something has been spawned.
            toggleFx(true);

            return go;
        }

        public void SetState(float progress)
        {
            if (states.Length > 0)
            {
                // The index is the floor of progress times the count. With 4 states, a progress of
                // 0.6 gives 2.4, so state 2 is shown. A progress below 0, or of 1 and above,
                // matches no index, so every state is hidden.
                int activeState = (int) Mathf.Floor(progress * states.Length);
                for (int i = 0; i < states.Length; i++)
                {
                    states[i].gameObject.SetActive(i == activeState);
                }
            }
        }
    }
}
