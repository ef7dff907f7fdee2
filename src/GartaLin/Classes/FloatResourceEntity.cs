/*
 * A pooled floating label that shows a resource amount and its icon. Awake caches the text, icon
 * image and canvas group and hides the label with zero alpha. Setup fills the text and icon, and
 * pool fetch and release show and hide it.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Utils;
using GartaLin.Services;

namespace GartaLin.Classes 
{
    public class FloatResourceEntity : Entity
    {
        private Text textMesh;
        private Image sprite;
        private CanvasGroup canvasGroup;

        public FloatResourceEntity()
        {
        }

        public override void Awake()
        {
            base.Awake();
            textMesh = GetComponentInChildren<Text>();
            // Expects a child named "Image", and the icon comes from that child's hierarchy.
            sprite = transform.Find("Image").GetComponentInChildren<Image>();
            canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0;
        }

        public void Setup(Resource resource, Color color, string prefix)
        {
            // The prefix goes before the count, so a "+" prefix and a count of 5 show "+5".
            textMesh.text = prefix + resource.Count.ToString();
            textMesh.color = color;
            // The icon path uses the type's name in lower case: a type X loads
            // Icons/SimpleResources/x.
            sprite.sprite = SpriteDatabase.GetSprite("Icons/SimpleResources/" + resource.Type.ToString().ToLower());
        }

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
            canvasGroup.alpha = 1;
        }

        public override void OnPoolRelease()
        {
            base.OnPoolRelease();
            canvasGroup.alpha = 0;
        }
    }
}
