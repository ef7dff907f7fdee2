/*
 * Wraps a pooled particle effect. Awake gathers the child particle systems along with their
 * emission modules and renderers, in parallel arrays that share one index. A pool fetch restarts
 * every system and may shake the main camera. A release stops them and clears owner and stopFlag,
 * so a reused instance starts blank. IsPlaying and the emission methods read or change those
 * cached arrays.
 */
using UnityEngine;

namespace GartaLin.Classes 
{
    public class FXEntity : MapEntity
    {
        public bool shakeCamera;
        [HideInInspector]
        public ParticleSystem[] pSystems = new ParticleSystem[0];
        public string debug = string.Empty;
        [HideInInspector]
        public Entity owner;
        [HideInInspector]
        public bool stopFlag;
        /// <summary>
        /// These arrays are indexed in step with pSystems. Unity's module structs act on their
        /// particle system, so setting enabled on a stored copy takes effect.
        /// </summary>
        ParticleSystem.EmissionModule[] emissionModules;
        ParticleSystemRenderer[] renderers;

        public FXEntity()
        {
        }

        public override void Awake()
        {
            base.Awake();
            isNeedAutoalign = false;
            pSystems = GetComponentsInChildren<ParticleSystem>();
            emissionModules = new ParticleSystem.EmissionModule[pSystems.Length];
            renderers = new ParticleSystemRenderer[pSystems.Length];
            for (int i = 0; i < pSystems.Length; i++) {
                emissionModules[i] = pSystems[i].emission;
                renderers[i] = pSystems[i].GetComponent<ParticleSystemRenderer>();
            }
        }

        public virtual bool IsPlaying()
        {
            for (int i = 0; i < pSystems.Length; i++) {
                // Counts as playing only while a system has live particles and its renderer is
                // enabled. Particles behind a disabled renderer do not count.
                if (pSystems[i].particleCount > 0 && renderers[i].enabled) {
                    return true;
                }
            }
            return false;
        }

        public virtual bool IsEmissionEnabled()
        {
            if (emissionModules.Length > 0) {
                // Reads only the first module. StartEmission and StopEmission set all modules
                // together, so the first stands for the rest when only they change emission. With
                // no systems the result is false.
                return emissionModules[0].enabled;
            }
            return false;
        }

        public virtual void StartEmission() {
            for (int i = 0; i < emissionModules.Length; i++) {
                emissionModules[i].enabled = true;
            }
        }

        public virtual void StopEmission() {
            for (int i = 0; i < emissionModules.Length; i++) {
                emissionModules[i].enabled = false;
            }
        }

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
            for (int i = 0; i < pSystems.Length; i++)
            {
                // Stopping first makes Play start over from the beginning. The true argument also
                // covers the child systems.
                pSystems[i].Stop(true);
                pSystems[i].Play(true);
            }
            if (shakeCamera)
            {
                Camera.main.SendMessage("Shake", SendMessageOptions.DontRequireReceiver);
            }
        }

        public override void OnPoolRelease()
        {
            base.OnPoolRelease();
            for (int i = 0; i < pSystems.Length; i++)
            {
                pSystems[i].Stop(true);
            }

            // Clears per-use state so the next fetch does not inherit an owner from a previous
            // user.
            stopFlag = false;
            owner = null;
        }
    }
}
