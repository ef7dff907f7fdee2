/*
 * Shows short-lived visual hints from pooled prefabs: arrows over hintable targets or at
 * positions, arrows kept by a string key until hidden, and a trail of footsteps along a path up to
 * its blocker. Setup registers both prefabs with the pool and subscribes to ShowErrorPathCmd and
 * ShowArrowCmd. Each timed effect runs as a coroutine on this behaviour that fetches objects,
 * waits or fades, and releases them back to the pool. currentArrowTargets and arrowDictionary keep
 * one timed arrow per target and one kept arrow per key.
 */
using System.Collections;
using System.Collections.Generic;
using GartaLin.Classes;
using GartaLin.Interfaces;
using UniRx;
using uFrame.IOC;
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin.Services
{
    public class ShowErrorPathCmd
    {
        public GartaLin.Classes.Path.Path path;
    }

    /// <summary>
    /// The target takes precedence over position, and timeout and scale apply only to target
    /// arrows.
    /// </summary>
    public class ShowArrowCmd
    {
        public IHintable target;
        public Vector3 position;
        public float timeout = 1f;
        public float scale = 1f;
    }

    public class HelperService : SystemServiceMonoBehavior
    {
        public FootstepEntity originalFootstep;
        public Entity originalArrow;
        [Inject] public PoolService poolService;
        public Dictionary<string, Entity> arrowDictionary = new Dictionary<string, Entity>();

        /// <summary>
        /// Targets whose timed arrow is still on screen; each is added when its coroutine starts
        /// and removed after release.
        /// </summary>
        private List<IHintable> currentArrowTargets = new List<IHintable>();

        public override void Setup()
        {
            base.Setup();

            poolService.Register(originalFootstep, 0);

            this
                .OnEvent<ShowErrorPathCmd>()
                .Subscribe(x =>
                {
                    this.ShowErrorPath(x.path);
                });

            poolService.Register(originalArrow, 0);

            this
                .OnEvent<ShowArrowCmd>()
                .Subscribe(x =>
                    {
                        // With no target, a position of exactly Vector3.zero is read as unset and
                        // nothing is shown.
                        if (x.target != null)
                        {
                            ShowArrow(x.target, x.timeout, x.scale);
                        }
                        else if (x.position != Vector3.zero)
                        {
                            ShowArrow(x.position);
                        }
                    });
        }

        public void ShowArrow(IHintable target, float timeout = 1f, float scale = 1f)
        {
            // A second request for a target with a live arrow is dropped instead of stacking a
            // second arrow; Unity runs the coroutine up to its first yield inside StartCoroutine,
            // so the target is already listed when this returns.
            if (currentArrowTargets.IndexOf(target) >= 0)
                return; 
            
            StartCoroutine(_ShowArrow(target, timeout, scale));
        }

        public void ShowArrow(Vector3 position)
        {
            StartCoroutine(_ShowArrow(position, Vector3.zero));
        }

        public void ShowArrow(Vector3 position, Vector3 rotation)
        {
            StartCoroutine(_ShowArrow(position, rotation));
        }

        /// <summary>
        /// Kept arrows stay until HideArrow with the same guid; a repeated guid is ignored, leaving
        /// the first arrow where it is.
        /// </summary>
        public void ShowArrow(string guid, IHintable target)
        {
            if (arrowDictionary.ContainsKey(guid))
            {
                return;
            }

            var arrow = poolService.Fetch(originalArrow.name);

            arrow.transform.position = target.GetHintPosition();
            arrow.transform.localRotation = Quaternion.identity;

            arrowDictionary.Add(guid, arrow);

            SpriteRenderer sr = arrow.GetComponentInChildren<SpriteRenderer>();

            sr.color = Color.white;
        }

        public void ShowArrow(string guid, Vector3 position, Vector3 rotation)
        {
            if (arrowDictionary.ContainsKey(guid))
            {
                return;
            }

            var arrow = poolService.Fetch(originalArrow.name);
            arrow.transform.position = position;
            arrow.transform.localRotation = Quaternion.Euler(rotation);

            arrowDictionary.Add(guid, arrow);

            SpriteRenderer sr = arrow.GetComponentInChildren<SpriteRenderer>();

            sr.color = Color.white;
        }

        /// <summary>
        /// The key is removed in the coroutine's first step, before any yield, so the same guid can
        /// be shown again while the old arrow still fades.
        /// </summary>
        public void HideArrow(string guid)
        {
            StartCoroutine(_HideArrow(guid));
        }

        public IEnumerator _ShowArrow(Vector3 position, Vector3 rotation)
        {
            var arrow = poolService.Fetch(originalArrow.name);

            arrow.transform.localRotation = Quaternion.Euler(rotation);
            arrow.transform.position = position;
            arrow.transform.localScale = Vector3.one;

            SpriteRenderer sr = arrow.GetComponentInChildren<SpriteRenderer>();

            sr.color = Color.white;

            // Waits one second of scaled time, then fades at 2 alpha per unscaled second, about
            // half a second, before release.
            yield return new WaitForSeconds(1.0f);

            float alpha = 1.0f;

            while (alpha > 0)
            {
                alpha -= Time.unscaledDeltaTime * 2f;

                // Clamping makes the last frame exactly transparent before the loop ends.
                if (alpha < 0)
                {
                    alpha = 0;
                }

                sr.color = new Color(1f, 1f, 1f, alpha);

                yield return null;
            }

            poolService.Release(arrow);
        }

        public IEnumerator _ShowArrow(IHintable target, float timeout = 1f, float scale = 1f)
        {
            currentArrowTargets.Add(target);
            
            var arrow = poolService.Fetch(originalArrow.name);

            arrow.transform.localScale = Vector3.one * scale;
            arrow.transform.position = target.GetHintPosition();
            arrow.transform.localRotation = Quaternion.identity;

            SpriteRenderer sr = arrow.GetComponentInChildren<SpriteRenderer>();

            sr.color = Color.white;

            // The hold uses timeScale, so it stalls while the game is paused, but the fade that
            // follows uses unscaled time.
            yield return new WaitForSeconds(timeout);

            float alpha = 1.0f;

            while (alpha > 0)
            {
                alpha -= Time.unscaledDeltaTime * 2f;

                if (alpha < 0)
                {
                    alpha = 0;
                }

                sr.color = new Color(1f, 1f, 1f, alpha);

                yield return null;
            }

            poolService.Release(arrow);
         
            currentArrowTargets.Remove(target);
        }


        public IEnumerator _HideArrow(string guid)
        {
            if (arrowDictionary.ContainsKey(guid))
            {
                var arrow = arrowDictionary[guid];
                arrowDictionary.Remove(guid);
                SpriteRenderer sr = arrow.GetComponentInChildren<SpriteRenderer>();

                sr.color = Color.white;

                float alpha = 1.0f;

                while (alpha > 0)
                {
                    // Fades faster than the timed arrows: 4 alpha per unscaled second, about a
                    // quarter second.
                    alpha -= Time.unscaledDeltaTime * 4;

                    if (alpha < 0)
                    {
                        alpha = 0;
                    }

                    sr.color = new Color(1f, 1f, 1f, alpha);

                    yield return null;
                }

                poolService.Release(arrow);
            }
        }

        public void ShowErrorPath(GartaLin.Classes.Path.Path path)
        {
            StartCoroutine(_ShowErrorPath(path));
        }

        private IEnumerator _ShowErrorPath(GartaLin.Classes.Path.Path path)
        {
            // Example with 4 points: footsteps go on points 0, 1 and 2 only, the last point gets
            // none, and fewer than 2 points give no footsteps.
            var points = path.GetPathToBlocker(1f);

            List<FootstepEntity> markers = new List<FootstepEntity>();

            for (int i = 0; i < points.Length - 1; i++)
            {
                var angle = 0f;

                if (i < points.Length - 1)
                {
                    // Inner steps face along the line from the previous point to the next one,
                    // smoothing turns, while the first step uses its own next point. Subtracting
                    // 90 makes a direction along +y give 0 degrees and one along +x give -90.
                    if (i > 0)
                    {
                        var direction = (Vector2)(points[i + 1] - points[i - 1]);
                        angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90;
                    }
                    else
                    {
                        var direction = (Vector2)(points[i + 1] - points[i]);
                        angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90;
                    }
                }

                var fstep = poolService.Fetch(originalFootstep.name) as FootstepEntity;

                // Even steps are mirrored on x and odd ones are not, so consecutive prints
                // alternate sides.
                if (i % 2 == 0)
                {
                    var scl = fstep.transform.localScale;
                    scl.x = -Mathf.Abs(scl.x);
                    fstep.transform.localScale = scl;
                }
                else
                {
                    var scl = fstep.transform.localScale;
                    scl.x = Mathf.Abs(scl.x);
                    fstep.transform.localScale = scl;
                }
          
                fstep.transform.position = points[i];
                fstep.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
                // Staggers each step's animation by 0.025 s, so the 10th step starts 0.25 s after
                // the first.
                fstep.Animate(i * 0.025f);

                markers.Add(fstep);
            }

            // All footsteps stay for 5 s of scaled time, then go back to the pool together.
            yield return new WaitForSeconds(5);

            for (int i = 0; i < markers.Count; i++)
            {
                poolService.Release(markers[i]);
            }

            yield return null;
        }
    }
}
