/*
 * A collectible puzzle piece on a level map. When level settings load, it derives its part id from
 * the current level number and hides itself if the current profile already has that part. Tapping
 * it records the part in the profile and saves. It then publishes an achievement counter and a
 * star effect, disables its collider and fades its sprite out.
 */
using System.Collections;
using GartaLin.Services;
using UniRx;
using UnityEngine;

namespace GartaLin.Classes
{
    public class PuzzlePartEntity : MapEntity
    {
        public string partId = string.Empty;
        private SpriteRenderer renderer;

        public override void Awake()
        {
            base.Awake();
            renderer = GetComponent<SpriteRenderer>();

            this.OnEvent<LevelSettingsServiceLoadedEvent>().Subscribe(x =>
            {
                var currLevelNum = uFrame.Kernel.uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;

                partId = GetPartId(currLevelNum);

                if (IsPuzzleCollected())
                {
                    gameObject.SetActive(false);
                }
            });

        }

        public static string GetPartId(int levelNum)
        {
            if (levelNum < 44)
            {
                // Example: level 23 gives "2_3".
                return $"{levelNum / 10}_{levelNum % 10}";
            }
            else
            {
                // Levels from 44 on are shifted down by four before splitting, so level 47 gives
                // "4_3".
                levelNum -= 4;
                return $"{levelNum / 10}_{levelNum % 10}";
            }
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
        }

        public override void OnInputDown()
        {
            base.OnInputDown();


            CollectPuzzle();

        }

        public void CollectPuzzle() {


            Publish(new AchievementCounterEvent() { ev = "PUZZLE_FOUND", count = 1 });
            UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile();

            profile.SetPuzzleCollected(partId);
            UserProfileManager.GetInstance().Save();

            Publish(new PlayFXCmd() { fxName = "fx-stars", position = transform.position });

            this.GetComponent<Collider2D>().enabled = false;

            SoundManager.GetInstance().PlaySound("take_puzzle");

            StartCoroutine(FadeOut());
        }

        public IEnumerator FadeOut()
        {
            float percent = 1.0f;

            while (percent > 0.0f)
            {
                // Alpha drops by one per second, so the fade takes about a second; the colour is
                // reset to white on each frame.
                percent -= Time.deltaTime;
                renderer.color = new Color(1.0f, 1.0f, 1.0f, percent);

                yield return null;
            }
        }

        public bool IsPuzzleCollected()
        {
            UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile();
            return profile.IsPuzzleCollected(this.partId);
        }



    }
}
