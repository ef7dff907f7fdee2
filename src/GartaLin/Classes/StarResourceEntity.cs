/*
 * Collectible star of one of four kinds: it pops out from a point, waits to be swept by the
 * pointer, then flies to a UI element and pays out its value. DropFrom sets the sprite, animates
 * an arc and a scale-in, and gives the star 5 seconds. OnUpdate counts that time down and collects
 * the star when the pointer comes within rangeCollect. Collection publishes GetUIPositionCmd to
 * get a destination, flies there and pays out through PunchValue mid-flight. CollectComplete and
 * OnHideComplete then shrink the star and hand it back to StarGeneratorService. An uncollected
 * star shrinks and is handed back when its time runs out.
 */
using System.Collections;
using GartaLin.Services;
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin.Classes
{
    public class StarResourceEntity : MapEntity
    {
        public enum eStarType
        {
            SCORE,
            SPELL,
            TIME,
            DAYTIME,
        }

        public eStarType starType = eStarType.TIME;

        /// <summary>
        /// Indexed by the eStarType value, so it needs at least four entries in SCORE, SPELL, TIME,
        /// DAYTIME order.
        /// </summary>
        public Sprite[] spriteByType;

        public float rangeCollect = 1f;

        /// <summary>
        /// Seconds left before the star shrinks away; only positive values count down.
        /// </summary>
        private float timeout;


        /// <summary>
        /// Drives a periodic rotation wobble in OnUpdate.
        /// </summary>
        Timer punchTimer = new Timer(2f);

        InputService inputService;

        /// <summary>
        /// Set on collection so the pointer check stops; cleared on pool fetch.
        /// </summary>
        bool isCollected;

        int score;

        float levelTime;
        float dayTime;
        float spell;
        SpriteRenderer spriteRenderer;

        public override void Awake()
        {
            base.Awake();
            spriteRenderer = GetComponent<SpriteRenderer>();

            // Payout amounts are read once from the global settings section, with 1 passed as the
            // fallback for each key.
            dayTime = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("star.daytime", 1);
            score = ConfigDatabase.instance.GetSection("globalsettings", "global").GetInt("star.score", 1);
            spell = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("star.spell", 1);
            levelTime = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("star.leveltime", 1);
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            // OnUpdate skips the pointer check until this is resolved.
            inputService = uFrameKernel.Container.Resolve<InputService>();
        }

        public void DropFrom(Vector3 position)
        {
            spriteRenderer.sprite = spriteByType[(int)starType];

            int direction = Random.Range(0f, 1f) > 0.5f ? 1 : -1;
            float x_pos = Random.Range(0.2f, 0.5f);
            float y_pos = Random.Range(0.5f, 1);
            // For direction -1, x_pos 0.3, y_pos 0.8 and delta_y_pos -0.5, the path runs from the
            // start through (-0.3, 0.8) to (-0.6, -0.5) relative to it.
            float delta_y_pos = Random.Range(-1f, 0.1f);

            transform.position = position;
            // The star starts almost invisible and grows to full size over 0.7 s during the move.
            transform.localScale = Vector3.one * 0.01f;
            iTween.MoveTo(gameObject, iTween.Hash(
               "easetype", "easeOutBack",
               "path", new Vector3[] {
                        transform.position,
                        transform.position + ( direction * x_pos ) * Vector3.right + Vector3.up * y_pos,
                        transform.position + ( direction * x_pos ) * Vector3.right * 2f + delta_y_pos * Vector3.up
               }));

            iTween.ScaleTo(gameObject, iTween.Hash(
                "scale", Vector3.one,
                "time", 0.7f,
                "easetype", "easeOutBack"
                ));

            timeout = 5f;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            // Punches the rotation 20 degrees about z for one second whenever the timer fires.
            if (punchTimer.Tick(-1f))
            {
                iTween.PunchRotation(gameObject, new Vector3(0, 0, 20), 1f);
            }
            if (timeout > 0)
            {
                timeout -= Time.deltaTime;
                if (timeout <= 0f)
                {
                    // Timed out: the star shrinks over 0.3 s, then OnHideComplete hands it back to
                    // the generator.
                    iTween.ScaleTo(gameObject, iTween.Hash(
                        "scale", Vector3.one * 0.001f,
                        "time", 0.3f,
                        "oncomplete", "OnHideComplete"));
                }
                else if (!isCollected && inputService != null)
                {
                    Vector3 pointer = inputService.GetPointerPosition();
                    // Compared in 2D, so the z of the pointer and of the star is ignored.
                    if (((Vector2)pointer - (Vector2)transform.position).magnitude < rangeCollect)
                    {
                        // Pushes the countdown out of reach, so the timeout branch cannot shrink
                        // the star while it flies to the UI.
                        timeout = float.MaxValue;
                        Collect();
                    }
                }
            }
        }

        public void Collect()
        {
            isCollected = true;
            StartCoroutine(_Collect());
        }

        IEnumerator _Collect()
        {
            GetUIPositionCmd cmd = new GetUIPositionCmd();

            // Each star type maps to one UI element; TIME targets LEVELTIME.
            switch (starType)
            {
                case eStarType.DAYTIME:
                    cmd.elementType = GetUIPositionCmd.eElementType.DAYTIME;
                    break;
                case eStarType.SCORE:
                    cmd.elementType = GetUIPositionCmd.eElementType.SCORE;
                    break;
                case eStarType.SPELL:
                    cmd.elementType = GetUIPositionCmd.eElementType.SPELL;
                    break;
                case eStarType.TIME:
                    cmd.elementType = GetUIPositionCmd.eElementType.LEVELTIME;
                    break;
            }

            // cmd.result is read right after Publish, so a handler must fill it during the publish
            // for the path to end at the UI element.
            Publish(cmd);
            // The path runs from the star through the current pointer position to the UI element
            // over 1.3 s; at the end iTween calls CollectComplete by name.
            iTween.MoveTo(gameObject, iTween.Hash(
                "easetype", "easeOutBack",
                "path", new Vector3[]
                {
                        transform.position,
                        inputService.GetPointerPosition(),
                        cmd.result
                },
                "oncomplete", "CollectComplete",
                "time", 1.3f));

            iTween.ScaleTo(gameObject, iTween.Hash(
                "scale", Vector3.one * 0.1f,
                "delay", 0.3f
                ));

            // The payout happens 0.7 s into the 1.3 s flight, before the star arrives.
            yield return new WaitForSeconds(0.7f);

            PunchValue();

            yield return null;
        }

        public void PunchValue()
        {
            switch (starType)
            {
                case eStarType.DAYTIME:
                    Publish(new PushDayTimeCmd()
                    {
                        time = dayTime
                    });
                    break;
                case eStarType.SCORE:
                    Publish(new PushScoreCmd()
                    {
                        score = score
                    });
                    break;
                case eStarType.SPELL:
                    Publish(new PushPointsEvent()
                    {
                        points = spell
                    });
                    break;
                case eStarType.TIME:
                    Publish(new PushLevelTimeCmd()
                    {
                        time = levelTime
                    });
                    break;
            }
        }

        public void CollectComplete()
        {
            iTween.ScaleTo(gameObject, iTween.Hash(
                "scale", Vector3.one * 0.001f,
                "time", 0.3f,
                "oncomplete", "OnHideComplete"));
        }


        public void OnHideComplete()
        {
            // Last step of both the timeout and the collection paths.
            uFrameKernel.Container.Resolve<StarGeneratorService>().ReturnStar(this);
        }

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
            // Reactivates the star and restores full scale, so a reused star starts fresh.
            isCollected = false;
            gameObject.SetActive(true);
            transform.localScale = Vector3.one;
        }

        public override void OnPoolRelease()
        {
            base.OnPoolRelease();
            gameObject.SetActive(false);
            // DropFrom sets its own 5 s timeout when the star is dropped again.
            timeout = 10f;
        }
    }
}
