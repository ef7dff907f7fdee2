/*
 * Drives "_HighlightVisibility" on the object's sprite materials from two sources: a punch that
 * falls from 1 to 0 over half a second, and a steady extra value. The larger of the two is shown.
 * DisableHighlighting zeroes both, holds the value at 0 from then on, and turns off highlighting
 * on the ResourceMapEntity.
 */
using GartaLin.Classes;
using UnityEngine;

namespace GartaLin.Components
{
    /// <summary>
    /// Makes an object's sprites glow through their highlight material (_HighlightVisibility): a short
    /// punch, a steady extra value while something points at the object, or off for good.
    /// </summary>
    public class Highlighter : MonoBehaviour
    {
        private const float punchTime = 0.5f;

        private Material[] materials = new Material[0];
        private float additionalValue;
        private float punch;
        private bool isDisabled;

        private void Awake()
        {
            SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>(true);
            materials = new Material[renderers.Length];
            for (int i = 0; i < renderers.Length; i++)
            {
                // renderer.material gives each renderer its own material instance, so the glow
                // stays on this object.
                materials[i] = renderers[i].material;
            }
        }

        private void Update()
        {
            if (punch > 0f)
            {
                // At 0.5 s per unit, punch reaches 0 after half a second. The last Apply sees a
                // negative punch, clamped to 0.
                punch -= Time.deltaTime / punchTime;
                Apply();
            }
        }

        public void PunchHighlight()
        {
            // Once disabled, GetValue always returns 0, even if a new extra value is later stored.
            if (isDisabled) return;
            punch = 1f;
            Apply();
        }

        public void SetHighlightAdditionalValue(float value)
        {
            additionalValue = value;
            Apply();
        }

        public void DisableHighlighting()
        {
            isDisabled = true;
            punch = 0f;
            additionalValue = 0f;
            ResourceMapEntity entity = GetComponent<ResourceMapEntity>();
            if (entity != null)
            {
                entity.isHighlightingAvailable = false;
            }
            Apply();
        }

        public float GetValue()
        {
            return isDisabled ? 0f : Mathf.Max(additionalValue, Mathf.Clamp01(punch));
        }

        private void Apply()
        {
            float value = GetValue();
            for (int i = 0; i < materials.Length; i++)
            {
                // Only materials that have a highlight texture receive the value.
                if (materials[i] != null && materials[i].HasProperty("_HighlightTexture"))
                {
                    materials[i].SetFloat("_HighlightVisibility", value);
                }
            }
        }
    }
}
