/*
 * Shows one goal as a UI entry and passes pointer hover and press to the goal. Awake caches child
 * text and image components by fixed paths. UpdateState refreshes the description. When the goal
 * is complete, it sets the animator's completion flag and publishes a one-time effect command at
 * the checkbox image. While the pointer is over the entry, Update calls the goal's highlight tick
 * each time the timer fires, and a press adds an immediate tick.
 */
using UnityEngine;
using GartaLin.Commands;
using GartaLin.Events;
using GartaLin.Properties;
using uFrame.Attributes;
using uFrame.IOC;
using uFrame.Kernel;
using uFrame.ECS;
using uFrame.MVVM;
using uFrame.MVVM.Services;
using uFrame.Serialization;
using UnityEngine.EventSystems;
using GartaLin.Services;
using UnityEngine.UI;
using GartaLin.Classes.Goals;

namespace GartaLin.Components
{    
    public class UIGoalEntity : Entity, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
    {
        /// <summary>
        /// Must be assigned before UpdateState, before Update runs while highlighted, and before
        /// any pointer event, because all of them dereference it.
        /// </summary>
        public BaseGoal goal;
        
        private Timer highlightTimer = new Timer(1, -1);
        private Text header;
        private Image normal;
        private Image check;
        private Image mark;
        private bool isHighlight;
        private RectTransform rectTransform;
        /// <summary>
        /// Stays true once set, so the effect is published only on the first UpdateState that finds
        /// the goal complete. The animator flag is still set on every such call.
        /// </summary>
        private bool isAlreadyCompleted;

        public override void Awake()
        {
            base.Awake();
            // The children "Text", "Text/mark-image", "Image/normal" and "Image/checked" must
            // exist under this transform, otherwise Awake throws.
            header = transform.Find("Text").GetComponent<Text>();
            normal = transform.Find("Image/normal").GetComponent<Image>();
            check = transform.Find("Image/checked").GetComponent<Image>();
            mark = transform.Find("Text/mark-image").GetComponent<Image>();
            rectTransform = GetComponent<RectTransform>();
        }

        public void UpdateState()
        {
            header.text = goal.GetDescription();
            if (goal.IsComplete())
            {
                var anim = GetComponent<Animator>();
                anim.SetBool("isComplete", true);

                if(!isAlreadyCompleted)
                    Publish(new PlayFXCmd
                        {
                            fxName = "fx-level-target",
                            position = normal.transform.position
                        }
                    );

                isAlreadyCompleted = true;
            }
        }

        public void Update()
        {
            // Forces unit scale every frame, which overrides any scale set elsewhere on this
            // transform.
            rectTransform.localScale = Vector3.one;
            if (isHighlight && highlightTimer.Tick())
            {
                goal.OnHighlightTick();
            }

          
        }


        public new void OnPointerEnter(PointerEventData eventData)
        {
            isHighlight = true;
            goal.OnHighlightStart();
        }

        public new void OnPointerExit(PointerEventData eventData)
        {
            isHighlight = false;
            goal.OnHighlightStop();
        }

        public new void OnPointerDown(PointerEventData eventData)
        {
            // The press counts only while the pointer is inside, so it adds a tick on top of the
            // timer-driven ones.
            if(isHighlight)
                goal.OnHighlightTick();
        }
    }
}
