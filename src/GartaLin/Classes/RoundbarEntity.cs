/*
 * UI progress bar tied to an ITaskTarget. Awake finds the child Image named fill, which must
 * exist. UpdateProgress clamps the value to 0..1. SetTarget restores unit scale and moves the bar
 * to the target's progress bar position.
 */
using UnityEngine;
using Invert.IOC;
using GartaLin.Services;
using UnityEngine.UI;
using GartaLin.Interfaces;

namespace GartaLin.Classes
{
    public class RoundbarEntity : Entity
    {
        public ITaskTarget target;

        Image fill;
        public override void Awake()
        {
            base.Awake();
            fill = transform.Find("fill").GetComponent<Image>();
        }

        public void UpdateProgress(float progress)
        {
            fill.fillAmount = Mathf.Clamp01(progress);
        }

        public void SetTarget(ITaskTarget target)
        {
            this.target = target;
            GetComponent<RectTransform>().localScale = Vector3.one;
            transform.GetComponent<RectTransform>().position = target.GetProgressBarPosition();
        }
    }
}
