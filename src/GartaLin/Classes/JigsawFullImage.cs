/*
 * Shows the puzzle's full image only when the current puzzle is completed, and otherwise makes it
 * invisible until Complete fades it in.
 */
using System;
using System.Collections;
using GartaLin.Classes.Inventarization;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GartaLin.Classes {
    class JigsawFullImage : MonoBehaviour {
        public void Awake() {
            // Takes the puzzle number from the part after the first underscore of the scene name;
            // "Puzzle_3" gives 3.
            var puzzleNumber = int.Parse(Application.loadedLevelName.Split('_')[1]);

            var isCompleted = UserProfileManager.GetInstance().GetCurrentProfile().IsPuzzleCompleted(puzzleNumber);

            if (!isCompleted) {
                var renderer = GetComponent<SpriteRenderer>();

                renderer.color = new Color(1, 1, 1, 0);
            }

        }
        public void Complete() {
            StartCoroutine(_Complete());
        }

        public IEnumerator _Complete() {
            SpriteRenderer renderer = GetComponent<SpriteRenderer>();

            float t = 0f;
            renderer.color = new Color(1, 1, 1, t);
            while (t < 1f) {
                t += Time.deltaTime;
                // Clamps so the fade lasts about one second and ends at exactly full opacity.
                t = 1f < t ? 1f : t;
                renderer.color = new Color(1, 1, 1, t);
                yield return null;
            }

        }
    }
}
