/*
 * Unity helper extensions. A one-second highlight sweep runs over every child sprite's material.
 * RemoveFromArray deletes one item, entry-point lookups go through MapEntity with fallbacks when
 * there is none, and ToggleComponents switches renderers of a given type.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using GartaLin.Utils;
using GartaLin.Services;
using GartaLin.Classes;

namespace GartaLin 
{
    public static class Extensions
    {  
        public static void AnimateShaderHighlight(this MonoBehaviour self)
        {
            var spriteRenderers = self.gameObject.GetComponentsInChildren<SpriteRenderer>();
            Material[] materials = new Material[spriteRenderers.Length];
            for (int i = 0; i < materials.Length; i++)
            {
                // Reading .material gives each renderer its own material instance, so the sweep
                // affects only this object's sprites.
                materials[i] = spriteRenderers[i].material;
            }
            self.StartCoroutine(_AnimateShaderHighlight(materials));
        }

        public static IEnumerator _AnimateShaderHighlight(Material[] materials)
        {
            // The sweep starts one frame after the call.
            yield return null;
            float timeout = 1;
            float maxTimeout = 1;

            while (timeout > 0)
            {
                // Progress runs from 0 to 1 over one second. Visibility peaks at 1 at the midpoint
                // and is 0 at both ends. At progress 0.25, visibility is 0.5, U is -0.05 and V is
                // -0.25.
                float progress = 1 - timeout / maxTimeout;
                for (int i = 0; i < materials.Length; i++)
                {
                    // Materials without a _HighlightTexture property are left alone.
                    if (materials[i].HasProperty("_HighlightTexture"))
                    {
                        materials[i].SetFloat("_HighlightVisibility", 1 - Mathf.Abs(progress - 0.5f) * 2);
                        materials[i].SetFloat("_HighlightU", -progress * 0.2f);
                        materials[i].SetFloat("_HighlightV", progress - 0.5f);
                    }
                }
                timeout -= Time.deltaTime;
                yield return null;
            }
        }

        public static T[] RemoveFromArray<T>(this T[] original, T itemToRemove)
        {
            // Only the first match is removed. If there is none, the same array instance comes
            // back; otherwise a new array does. Removing a from [a, b, a] gives [b, a].
            int index = System.Array.IndexOf(original, itemToRemove);
            if (index == -1)
            {
                return original;
            }
            var source = new List<T>(original);
            source.RemoveAt(index);
            return source.ToArray();
        }

        public static Vector3 GetEntryPoint(this GameObject gameObject, int idx)
        {
            var mapEntity = gameObject.GetComponent<MapEntity>();
            if (mapEntity != null)
            {
                return mapEntity.GetEntryPoint(idx);
            }
            // Without a MapEntity, any index resolves to the object's own position.
            return gameObject.transform.position;
        }

        public static bool HaveEntryPoint(this GameObject gameObject, int idx)
        {
            var mapEntity = gameObject.GetComponent<MapEntity>();
            if (mapEntity != null)
            {
                return mapEntity.HaveEntryPoint(idx);
            }
            // Without a MapEntity, no entry point exists for any index.
            return false;
        }

        public static void ToggleComponents<T> (this GameObject gameObject, bool enabled) where T : Renderer
        {
            // Includes renderers on this object and its children. By default, inactive children
            // are not returned, so they are left unchanged.
            var renderers = gameObject.GetComponentsInChildren<T>();
            for (int i = 0; i < renderers.Length; i++)
                renderers[i].enabled = enabled;
        }
    }
}
