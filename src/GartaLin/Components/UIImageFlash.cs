/*
 * An Image that animates a "_Flash" float on its own material. The value rises to 0.5 at 2 per
 * second (about 0.25 s), jumps to 1, then falls to 0 over about 0.5 s. IsFlashing reports whether
 * a flash is running.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

namespace GartaLin.Components
{
    public class UIImageFlash : Image
    {
        bool isFlashing;

        protected override void Awake()
        {
            base.Awake();
            if (Application.isPlaying)
            {
                // Gives this image its own material copy in play mode, so a flash does not affect
                // other images that share the asset.
                material = Instantiate(material);
            }
        }

        public void Flash()
        {
            StartCoroutine(_Flash());
        }

        public bool IsFlashing()
        {
            return isFlashing;
        }

        public IEnumerator _Flash()
        {
            isFlashing = true;
            float flash = 0;
            while(flash < 0.5f)
            {
                flash += Time.deltaTime*2;
                material.SetFloat("_Flash", flash);
                yield return null;
            }
            flash = 1;
            material.SetFloat("_Flash", flash);    
            while (flash > 0)
            {
                flash -= Time.deltaTime*2;
                material.SetFloat("_Flash", flash);
                yield return null;
            }
            material.SetFloat("_Flash", 0);   
            isFlashing = false;
        }
    }
}
