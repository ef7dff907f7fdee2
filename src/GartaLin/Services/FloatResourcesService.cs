/*
 * Floats resource icons with counts, or short texts, upward from a point and then returns them to
 * the pool. ShowFloatResources and ShowFloatText are driven by the two event types and fetch
 * pooled entities, each moved by its own Float coroutine. Float tracks the entity in current while
 * it moves, so HideAll can stop every float and release what is still on screen.
 */
using GartaLin.Classes;
using UnityEngine;
using UniRx;
using uFrame.Kernel;
using Cheddar.Dot;

namespace GartaLin.Services
{
    public class ShowFloatResources
    {
        public Resource[] resources;
        public Vector3 position;
        public string prefix = string.Empty;
        public Color color = new Color(1.0f, 1.0f, 0.4862745f, 1.0f);
    }

    public class ShowFloatText
    {
        public Vector3 position;
        public string text;
    }

    /// <summary>
    /// Floats the resources a worker brings home (and short texts) up from a point for a moment,
    /// one pooled icon with its count per resource.
    /// </summary>
    public class FloatResourceVisualizer : SystemServiceMonoBehavior
    {
        public FloatResourceEntity originalResource;
        public FloatTextEntity originalText;
        public float floatTime = 1.5f;
        public float floatHeight = 1f;
        public float spacing = 0.5f;

        [Inject] public PoolService poolService;

        /// <summary>
        /// Entities currently floating; HideAll releases these after stopping their coroutines.
        /// </summary>
        private System.Collections.Generic.List<Entity> current = new System.Collections.Generic.List<Entity>();

        public override void Setup()
        {
            base.Setup();

            poolService.Register(originalResource, 3);
            poolService.Register(originalText, 1);

            this.OnEvent<ShowFloatResources>().Subscribe(x => ShowFloatResources(x.resources, x.position, x.color, x.prefix));
            this.OnEvent<ShowFloatText>().Subscribe(x => ShowFloatText(x.position, x.text));
        }

        public void ShowFloatResources(Resource[] resources, Vector3 position, Color color, string prefix)
        {
            // A null array shows nothing; entries with a count of zero or less are skipped without
            // taking a slot.
            if (resources == null) return;
            int shown = 0;
            for (int i = 0; i < resources.Length; i++)
            {
                if (resources[i].Count <= 0) continue;
                FloatResourceEntity entity = poolService.Fetch(originalResource.GetPoolName()) as FloatResourceEntity;
                entity.Setup(resources[i], color, prefix);
                // Shown icons stack upward by spacing per shown entry: counts [3, 0, 5] with
                // spacing 0.5 put the first at position and the third at position + 0.5 up.
                StartCoroutine(Float(entity, position + Vector3.up * spacing * shown));
                shown++;
            }
        }

        public void ShowFloatText(Vector3 position, string text)
        {
            FloatTextEntity entity = poolService.Fetch(originalText.GetPoolName()) as FloatTextEntity;
            entity.Setup(text);
            StartCoroutine(Float(entity, position));
        }

        public void HideAll()
        {
            // Stops every coroutine on this component, then releases the tracked entities, since
            // stopped Float calls never reach their own release.
            StopAllCoroutines();
            foreach (Entity entity in current)
            {
                poolService.Release(entity);
            }
            current.Clear();
        }

        private System.Collections.IEnumerator Float(Entity entity, Vector3 position)
        {
            current.Add(entity);
            float time = 0f;
            while (time < floatTime)
            {
                // Rises linearly from position to position + floatHeight; at time 0.75 of 1.5 it
                // is halfway up.
                entity.transform.position = position + Vector3.up * floatHeight * (time / floatTime);
                time += Time.deltaTime;
                yield return null;
            }
            current.Remove(entity);
            poolService.Release(entity);
        }
    }
}
