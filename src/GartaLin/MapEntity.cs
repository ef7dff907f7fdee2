/*
 * Base for objects placed on the map. It keeps their depth updated by deriving z from y and a
 * virtual sorting layer every LateUpdate while autoalign is on. It also resolves entry points
 * stored as offsets from the object's position, and provides empty input and animator hooks for
 * subclasses. Awake works only in play mode, where it removes a child named "hint" and caches the
 * child renderers.
 */
using System.Collections;

using UnityEngine;

using uFrame.Kernel;

namespace GartaLin
{
    public class MapEntity : Entity
    {
        public enum eVirtualSortingLayer
        {
            DEFAULT_MINUS_3,
            DEFAULT_MINUS_2,
            DEFAULT_MINUS_1,
            DEFAULT,
            DEFAULT_PLUS_1,
            DEFAULT_PLUS_2,
            DEFAULT_PLUS_3
        }

        protected SpriteRenderer[] spriteRenderers;
        protected ParticleSystemRenderer[] particleSystemRenderers;

        [SerializeField]
        [HideInInspector]
        public Vector3[] enterPoints = new Vector3[3];

        protected bool isNeedAutoalign = true;
        public eVirtualSortingLayer sortingLayer = eVirtualSortingLayer.DEFAULT;
        private IEnumerator hintEnumerator;
        private const float c_layer_size = 20f;

        public override void Awake()
        {
            // Outside play mode nothing runs, base Awake included.
            if (Application.isPlaying)
            {
                if (transform.Find("hint") != null)
                    Destroy(transform.Find("hint").gameObject);

                base.Awake();
                this.spriteRenderers = this.GetComponentsInChildren<SpriteRenderer>();
                this.particleSystemRenderers = this.GetComponentsInChildren<ParticleSystemRenderer>();
            }
        }

        public void ToggleAutoalign(bool autoalign)
        {
            this.isNeedAutoalign = autoalign;
        }


        public void LateUpdate()
        {
            if (isNeedAutoalign && Application.isPlaying)
            {
                SetupZ();
            }
        }

        public void SetMapLayer(int layer)
        {
            // The integer is cast straight to the enum without a range check.
            this.sortingLayer = (eVirtualSortingLayer)layer;
        }

        public void SetupZ()
        {
            Vector3 position = transform.position;
            // Each layer step shifts z by 20. Example: y 5 on DEFAULT (3) gives -100 + 5 - 60 =
            // -155, and DEFAULT_PLUS_1 gives -175.
            position.z = -100f + position.y - (int)this.sortingLayer * c_layer_size;
            transform.position = position;
        }

        public virtual void OnInputEnter()
        {

        }

        public virtual void OnInputExit()
        {

        }

        public virtual void OnInputDown()
        {

        }

        public virtual void OnInputDownAlternate()
        {

        }

        public virtual Vector3 GetPosition()
        {
            return transform.position;
        }

        public virtual GameObject GetGameObject()
        {
            return gameObject;
        }

        public virtual void OnAnimatorEvent(string ev)
        {

        }

        public Vector3 GetEntryPoint(int idx)
        {
            // An index past the end falls back to point 0, and with no points to the object's
            // position.
            if (idx < enterPoints.Length)
            {
                return enterPoints[idx] + transform.position;
            }
            else if (enterPoints.Length > 0)
            {
                return enterPoints[0] + transform.position;
            }
            else
            {
                return transform.position;
            }
        }

        public bool HaveEntryPoint(int idx)
        {
            if (idx > -1 && idx < enterPoints.Length)
            {
                return enterPoints[idx] != Vector3.zero;
            }
            return false;
        }
    }
}
