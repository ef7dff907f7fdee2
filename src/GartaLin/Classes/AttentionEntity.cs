/*
 * A pooled marker that shows itself when fetched from the pool and hides when released. SetTarget
 * stores the hintable target and moves the marker to that target's progress bar position.
 */
using GartaLin.Interfaces;
using UnityEngine;

namespace GartaLin.Classes
{
    public class AttentionEntity : Entity
    {
        public IHintable target;

        public override void Awake()
        {
            base.Awake();
        }

        public override void OnPoolRelease()
        {
            base.OnPoolRelease();
            this.gameObject.SetActive(false);
        }

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
            this.gameObject.SetActive(true);
        }

        public void SetTarget(IHintable target)
        {
            this.target = target;
            transform.position = target.GetProgressBarPosition();
        }
    }
}
