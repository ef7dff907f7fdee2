/*
 * Pooled floating label that shows one resource's count and icon just above a target object. It is
 * repositioned in every LateUpdate, so it follows the target after that frame's movement. Setup
 * fills the text and icon and places the label. Release clears the target and resource references.
 */
using UnityEngine;

namespace GartaLin.Classes
{
    public class ResourceUnderHeadEntity : Entity
    {
        public GameObject target;
        public float heightOffset = 0.1f;

        public Resource resource;

        TextMesh textMesh;
        SpriteRenderer sprite;

        public override void Awake()
        {
            base.Awake();
            textMesh = GetComponentInChildren<TextMesh>();
            sprite = GetComponentInChildren<SpriteRenderer>();
        }

        public void Setup(GameObject target, Resource resource)
        {
            this.target = target;
            this.resource = resource;

            textMesh.text = resource.Count.ToString();
            // The icon path is built from the lowercased type name, so each type needs a sprite
            // under Icons/SimpleResources/.
            sprite.sprite = Utils.SpriteDatabase.GetSprite("Icons/SimpleResources/" + resource.Type.ToString().ToLower());

            UpdatePosition();
        }

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
        }

        public override void OnPoolRelease()
        {
            base.OnPoolRelease();

            target = null;
            resource = null;
        }

        public void UpdatePosition()
        {
            if (target != null)
            {
                transform.position = target.transform.position + (Vector3.up * heightOffset);
            }
        }

        public void LateUpdate()
        {
            UpdatePosition();
        }
    }
}
