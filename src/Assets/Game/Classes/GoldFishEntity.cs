/*
 * Runs a clickable gold fish that alternates between hidden and visible phases on its own timer,
 * and turns a click while visible into points. Update advances the timer: a visible fish hides
 * after visibletime seconds, and a hidden fish reappears after a random interval picked by
 * HideGoldFish. LoadConfig reads all timings and points from config, then calls HideGoldFish to
 * pick the first hidden interval, so the cycle only starts after it runs. A click while visible
 * hides the fish and starts a coroutine that flies the trail effect to the spell bar's current
 * fill edge, then publishes the points.
 */
using UnityEngine;
using System.Collections;
using GartaLin.Services;
using GartaLin.Utils;
using uFrame.Kernel;
using UniRx;
using GartaLin;
using GartaLin.Classes;
using UnityEngine.UI;

namespace Assets.Game.Classes {
    public class GoldFishEntity : ResourceMapEntity {

        public GameObject openState;
        public GameObject closeState;

        private bool isActive = false;
        private float timer;

        /// <summary>
        /// Starts at float.MaxValue so Update cannot show the fish before HideGoldFish has picked a
        /// real hidden interval.
        /// </summary>
        float inactiveTimeout = float.MaxValue;

        float minHiddentime;
        float maxHiddentime;
        float visibletime;
        float points;

        public FXEntity trail;

        public override void Awake() {
            base.Awake();
            isActive = false;
            timer = 0;
            openState.SetActive(false);
            closeState.SetActive(false);
        }

        public override void LoadConfig() {
            base.LoadConfig();
            minHiddentime = config.GetFloat("minhiddentime", 0);
            maxHiddentime = config.GetFloat("maxhiddentime", 0);
            visibletime = config.GetFloat("visibletime", 0);
            points = config.GetFloat("points", 0);

            // Besides the effect and sound, this sets the first hidden interval and resets the
            // timer.
            HideGoldFish();
        }

        public override string GetTableKey() {
            return "clickobjects";
        }


        /// <summary>
        /// Clicks on a hidden fish are ignored, so each visible phase can score at most once.
        /// </summary>
        public override void OnInputDown() {
            if (isActive) {
                HideGoldFish();
                if (trail != null) {
                    StartCoroutine(Moving());
                }
            }
        }
        IEnumerator Moving() {
            trail.StartEmission();
            var fillBar = GameObject.Find("Kernel/UICanvas/ui-spell-panel/spell-bar/fill-bar").GetComponent<Image>();
            var corners = new Vector3[4];
            fillBar.rectTransform.GetWorldCorners(corners);


            for (int i = 0; i < corners.Length; i++) {
                corners[i].z = 1;
            }


            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so corners 0
            // to 3 span the bar's bottom edge and this is its full width.
            var distance = Vector2.Distance(corners[0], corners[3]);

            // For example, a width of 4 with fillAmount 0.25 gives 1, so the target sits 1 unit
            // right of the left edge, at the bar's vertical middle.
            var fillWidth = Mathf.Lerp(0, distance, fillBar.fillAmount);

            var position = new Vector3(corners[0].x + fillWidth, (corners[0].y + corners[1].y) / 2f, 0);

            var beginPosition = trail.transform.position;

            bool moving = true;

            var elapsed = 0f;

            while (moving) {
                elapsed += Time.deltaTime;
                // Lerp clamps its factor to 0..1, so elapsed seconds act as the fraction and the
                // flight takes about one second whatever the distance.
                trail.transform.position = Vector3.Lerp(beginPosition, position, elapsed);
                yield return null;

                // The threshold is a squared distance, so this fires within roughly 0.22 units of
                // the target.
                if ((trail.transform.position - position).sqrMagnitude < 0.05f) {
                    Publish(new PushPointsEvent {
                        points = points
                    });
                    moving = false;
                    trail.StopEmission();
                    Publish(new PlayFXCmd {
                        fxName = "fx-gold-fish-ui",
                        owner = this,
                        timeout = 0,
                        position = trail.transform.position
                    });


                    // The trail stays at the bar for one second before it snaps back to the fish,
                    // ready for the next click.
                    yield return new WaitForSeconds(1f);

                    trail.transform.position = this.transform.position;
                }
            }
        }









        public override void Update() {
            base.Update();

            // Nothing is timed until the kernel has loaded, so the timer does not run during
            // startup.
            if (!uFrameKernel.IsKernelLoaded)
                return;

            timer += Time.deltaTime;

            if (isActive) {
                if (visibletime <= timer) {
                    HideGoldFish();
                }
            } else {
                // inactiveTimeout is fixed for each hidden phase when HideGoldFish runs, not
                // re-rolled each frame.
                if (inactiveTimeout <= timer) {
                    ShowGoldFish();
                    if (fsm != null) {
                        fsm.SendEvent("GOLDFISH_SHOW");
                    }
                }
            }

        }

        /// <summary>
        /// Hiding resets the timer and picks the next hidden duration. With the config defaults of
        /// 0 and 0, the fish reappears on the next frame.
        /// </summary>
        private void HideGoldFish() {
            timer = 0f;
            inactiveTimeout = Random.Range(minHiddentime, maxHiddentime);
            openState.SetActive(false);
            closeState.SetActive(true);
            isActive = false;
            Publish(new PlayFXCmd {
                fxName = "fx-gold-fish",
                owner = this,
                position = transform.position,
                timeout = 0f
            });
            SoundManager.GetInstance().PlaySound(transform.position, "fish_splash");
        }

        /// <summary>
        /// Showing plays the same effect as hiding but no splash sound.
        /// </summary>
        private void ShowGoldFish() {
            timer = 0f;
            openState.SetActive(true);
            closeState.SetActive(false);
            isActive = true;
            Publish(new PlayFXCmd {
                fxName = "fx-gold-fish",
                owner = this,
                position = transform.position,
                timeout = 0
            });
        }
    }
}
