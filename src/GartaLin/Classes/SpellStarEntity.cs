/*
 * Flying spell star: Run starts a coroutine that moves the trail effect from where it is to the
 * current fill edge of the UISpellPanel mana bar. On arrival it publishes the star's points and
 * plays an effect there. After a one-second pause the trail returns to the star's own position.
 */
using System.Collections;
using GartaLin.Components;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Classes
{
    public class SpellStarEntity : MapEntity
    {
        public int points;
        public FXEntity trail;
        public void Run()
        {
            StartCoroutine(_Move());
        }

        IEnumerator _Move()
        {
            trail.StartEmission();

            Image manaBarImage = GameObject.FindObjectOfType<UISpellPanel>().fillImage;

            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so corners 0
            // and 3 span the bar's width and corners 0 and 1 its height.
            Vector3[] corners = new Vector3[4];
            manaBarImage.rectTransform.GetWorldCorners(corners);

            for (int i = 0; i < corners.Length; i++)
            {
                corners[i].z = 1;
            }

            float distance = Vector2.Distance(corners[0], corners[3]);

            // On a bar 4 units wide at fillAmount 0.25, the target sits 1 unit right of the left
            // edge, at mid height.
            float fillWidth = Mathf.Lerp(0, distance, manaBarImage.fillAmount);

            Vector3 position = new Vector3(corners[0].x + fillWidth, (corners[0].y + corners[1].y) / 2f, 0f);


            Vector3 beginPosition = trail.transform.position;

            bool moving = true;

            float progress = 0;

            while (moving)
            {
                // Progress grows by elapsed seconds, so the Lerp reaches the target in about one
                // second.
                progress += Time.deltaTime;
                trail.transform.position = Vector3.Lerp(beginPosition, position, progress);
                yield return null;

                // Arrival counts once the trail is within a squared distance of 0.05, about 0.22
                // units.
                if ((trail.transform.position - position).sqrMagnitude < 0.05f)
                {
                    Publish(new PushPointsEvent()
                    {
                        points = points
                    });

                    moving = false;

                    trail.StopEmission();

                    Publish(new PlayFXCmd
                    {
                        fxName = "fx-gold-fish-ui",
                        owner = this,
                        timeout = 0f,
                        position = trail.transform.position
                    });

                    yield return new WaitForSeconds(1);

                    trail.transform.position = transform.position;
                }
            }
        }

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
            trail.StopEmission();
        }

        public override void OnPoolRelease()
        {
            base.OnPoolRelease();
        }
    }
}
