/*
 * Decorative UI tree image that gets a random tint, scale and optional mirror once per object
 * instance, and sways in play mode. The sway writes a sine wave into the material's "_Skew"
 * property.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Components
{
    /// <summary>
    /// Runs in the editor too, so the random look is chosen when the object is placed.
    /// </summary>
    [ExecuteInEditMode]
    public class UITree : MonoBehaviour
    {
        [HideInInspector]
        public int _instanceId;
        
        private Image renderer;
        private Material material;

        public float scaleAmount = 1;
        public float skewAmount = 2;
        public float rndScaleAmount = 0.0f;
        public float rndColorAmount = 0.0f;
        public bool isRndFlip = false;

        private float randomOffset = 0;

        public void Awake ()
        {
            randomOffset = UnityEngine.Random.Range(0, 10f);
            renderer = GetComponent<Image>();

            // _instanceId is serialized, so the look is kept across reloads. A duplicated object
            // has a new instance id, so it gets re-randomized.
            if (_instanceId == 0 || _instanceId != GetInstanceID())  
            {
                renderer.color = new Color( UnityEngine.Random.Range( 1 - rndColorAmount, 1 ), 
                                            UnityEngine.Random.Range( 1 - rndColorAmount, 1 ), 
                                            UnityEngine.Random.Range( 1 - rndColorAmount, 1 ) );
                // E.g. scaleAmount 1 and rndScaleAmount 0.2 give a uniform scale between 0.9 and
                // 1.1.
                Vector3 scale = Vector3.one * UnityEngine.Random.Range(scaleAmount - rndScaleAmount/2, scaleAmount + rndScaleAmount/2);
                if( isRndFlip )
                {
                    if( UnityEngine.Random.Range( 0.0f, 1.0f ) < 0.5f )
                        scale.x = -scale.x;
                }
                transform.localScale = scale;
                _instanceId = GetInstanceID();
            }
            // The material is fetched only in play mode; Update uses it only in play mode as well.
            if (UnityEngine.Application.isPlaying)
                material = renderer.material;

        }

        public void Update()
        {
            if ( UnityEngine.Application.isPlaying)
                material.SetFloat("_Skew", Mathf.Sin(Time.realtimeSinceStartup + randomOffset) * skewAmount);
        }
    }
}
