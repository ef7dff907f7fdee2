/*
 * Runs one tutorial step at a time. A TutorialTarget subclass says what to point at: a fixed world
 * position or a map entity. ShowTutorial starts the target, which sets the input filter, shows an
 * arrow and publishes ShowHoleCmd, then places the window. Input events end the step according to
 * its eTutorialType. StopTutorial undoes the target's setup, hides the window and broadcasts the
 * PlayMaker event ON_TUTORIAL_COMPLETE. The two command classes at the end each carry an
 * IOutlineHintable.
 */
#pragma warning disable 1591

namespace GartaLin.Services
{
    using System;
    using GartaLin;
    using GartaLin.Classes;
    using GartaLin.Classes.Abstract;
    using GartaLin.Classes.Controller;
    using GartaLin.Classes.FlyingEffect;
    using GartaLin.Classes.Items;
    using GartaLin.Classes.MinigameEffects;
    using GartaLin.Components;
    using UniRx;
    using uFrame.Attributes;
    using uFrame.IOC;
    using uFrame.Kernel;
    using UnityEngine;
    using UnityEngine.UI;
    
    
    /// <summary>
    /// Base step: the message is translated once, on construction. With no target object, IsInput
    /// matches only a null hit object.
    /// </summary>
    public class TutorialTarget
    {
        
        protected string message;
        
        public TutorialTarget(string message)
        {
			this.message = TR._(message);
        }
        
        public virtual GameObject GetTargetGameObject()
        {
            return null;
        }
        
        public virtual void Start()
        {
        }
        
        public virtual void Stop()
        {
        }
        
        /// <summary>
        /// Subclasses change what counts as a hit only by overriding GetTargetGameObject.
        /// </summary>
        public virtual bool IsInput(GameObject hitObject)
        {
            return (hitObject == this.GetTargetGameObject());
        }
        
        public virtual void SetupWindow(RectTransform tutorialWindow)
        {
        }
    }
    
    /// <summary>
    /// Points at a world position given with an arrow rotation; there is no target object.
    /// </summary>
    public class TutorialTargetPosition : TutorialTarget
    {
        
        private Vector3 position;
        
        private Vector3 rotation;
        
        public TutorialTargetPosition(Vector3 position, Vector3 rotation, string message) : 
                base(message)
        {
            this.position = position;
            this.rotation = rotation;
        }
        
        public override void Start()
        {
            base.Start();
            // The filter is set to the kernel's own game object; Stop sets it back to null.
            uFrameKernel.Container.Resolve<InputService>().filter = uFrameKernel.Instance.gameObject;
            uFrameKernel.Container.Resolve<HelperService>().ShowArrow("tutorial", position, rotation);
			uFrameKernel.Instance.Publish(new ShowHoleCmd{position = position});
        }
        
        public override void Stop()
        {
            base.Stop();
            uFrameKernel.Container.Resolve<HelperService>().HideArrow("tutorial");
            uFrameKernel.Instance.Publish(new HideHoleCmd());
            uFrameKernel.Container.Resolve<InputService>().filter = null;
        }
        
        public override void SetupWindow(RectTransform tutorialWindow)
        {
            base.SetupWindow(tutorialWindow);
            // Places the window at the world origin; this step does no screen fitting.
            tutorialWindow.position = Vector3.zero;
            tutorialWindow.GetComponentInChildren<Text>().text = message;
        }
    }
    
    /// <summary>
    /// Points at a map entity. The arrow is keyed by the entity's guid, so Stop hides that same
    /// arrow.
    /// </summary>
    public class TutorialTargetResourceMapEntity : TutorialTarget
    {
        
        /// <summary>
        /// Screen margins in pixels, used by FitToScreen for the top, right and left edges.
        /// </summary>
        public const float top_offset_c = 40F;
        
        public const float right_offset_c = 40F;
        
        public const float left_offset_c = 40F;
        
        public ResourceMapEntity target;
        
        public TutorialTargetResourceMapEntity(ResourceMapEntity entity, string message) : 
                base(message)
        {
            target = entity;
        }
        
        public override GameObject GetTargetGameObject()
        {
            return target.gameObject;
        }
        
        public override void Start()
        {
            base.Start();
            uFrameKernel.Container.Resolve<InputService>().filter = target.gameObject;
            uFrameKernel.Container.Resolve<HelperService>().ShowArrow(target.GetGuid(), target);
            uFrameKernel.Instance.Publish(new ShowHoleCmd{target = target.gameObject});
        }
        
        public override void Stop()
        {
            base.Stop();
            uFrameKernel.Container.Resolve<HelperService>().HideArrow(target.GetGuid());
            uFrameKernel.Instance.Publish(new HideHoleCmd());
            uFrameKernel.Container.Resolve<InputService>().filter = null;
        }
        
        public override void SetupWindow(RectTransform tutorialWindow)
        {
            base.SetupWindow(tutorialWindow);
            tutorialWindow.position = target.transform.position;
            tutorialWindow.GetComponentInChildren<Text>().text = message;
            // Forces the layout to update so the new text's size shows in the corners FitToScreen
            // reads.
            Canvas.ForceUpdateCanvases();
            this.FitToScreen(tutorialWindow);
        }
        
        /// <summary>
        /// Converts the pixel margins to world space and measures the largest overshoot of any
        /// corner. It moves the window down past the top margin, then right past the left margin,
        /// then left past the right margin. For example, a corner at y 12 with a top limit of 10
        /// moves the window down 2. Corners are read once before any move, so a window wider than
        /// the space is shifted both ways: a left overshoot of 0.5 and a right overshoot of 0.2
        /// give a net move of 0.3 to the right.
        /// </summary>
        public void FitToScreen(RectTransform window)
        {
            Vector3[] corners = new Vector3[4];
            window.GetWorldCorners(corners);
            Vector3 leftOffsetWorld = Camera.main.ScreenToWorldPoint(new Vector3(left_offset_c, 0));
            // This one point gives both the right limit (x) and the top limit (y).
            Vector3 rightOffsetWorld = Camera.main.ScreenToWorldPoint(new Vector3((Screen.width - right_offset_c), (Screen.height - top_offset_c)));
            float distance = 0;
            for (int i = 0; (i < corners.Length); i++)
            {
                float topOffsetWorld = rightOffsetWorld.y;
                if ((corners[i].y > topOffsetWorld))
                {
                    float d = (corners[i].y - topOffsetWorld);
                    if ((d > distance))
                    {
                        distance = d;
                    }
                }
            }
            if ((distance > 0))
            {
                window.transform.position = (window.transform.position + (Vector3.down * distance));
            }
            distance = 0;
            for (int i = 0; (i < corners.Length); i++)
            {
                if ((corners[i].x < leftOffsetWorld.x))
                {
                    float d = (-1 * (corners[i].x - leftOffsetWorld.x));
                    if ((d > distance))
                    {
                        distance = d;
                    }
                }
            }
            if ((distance > 0))
            {
                window.transform.position = (window.transform.position + (Vector3.right * distance));
            }
            distance = 0;
            for (int i = 0; (i < corners.Length); i++)
            {
                if ((corners[i].x > rightOffsetWorld.x))
                {
                    float d = (corners[i].x - rightOffsetWorld.x);
                    if ((d > distance))
                    {
                        distance = d;
                    }
                }
            }
            if ((distance > 0))
            {
                window.transform.position = (window.transform.position + (Vector3.left * distance));
            }
        }
    }
    
    public class NewTutorialService : SystemServiceMonoBehavior
    {
        
        public RectTransform tutorialWindow;
        
        public TutorialTarget currentTarget;
        
        /// <summary>
        /// ANYKEY ends the step on any click. OBJECT ends it only when the target is hit. NONE is
        /// set after a stop; being the first member, ANYKEY is the value before any tutorial.
        /// </summary>
        private eTutorialType currentType;
        
        public override void Setup()
        {
            base.Setup();
            this.OnEvent<InputHitObjectEvent>().Subscribe(this.OnInputEvent);
            this.OnEvent<InputHitEmptyEvent>().Subscribe(this.OnInputEmptyEvent);
            tutorialWindow.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// A click on empty space ends only ANYKEY steps.
        /// </summary>
        public void OnInputEmptyEvent(InputHitEmptyEvent inputEvent)
        {
            if ((this.currentTarget == null))
            {
                return;
            }
            if (((inputEvent.inputType == eInputType.NORMAL) && (this.currentTarget != null)))
            {
				if (currentType == eTutorialType.ANYKEY)
				{
                   this.StopTutorial();
				}

            }
        }
        
        public void OnInputEvent(InputHitObjectEvent inputEvent)
        {
            if ((this.currentTarget == null))
            {
                return;
            }
            if (((inputEvent.inputType == eInputType.NORMAL) && (this.currentTarget != null)))
            {
                // An OBJECT step ends only when the hit object is the target's object.
                if ((this.currentTarget.IsInput(inputEvent.gameObject) && (this.currentType == eTutorialType.OBJECT)))
                {
                    this.StopTutorial();
                }
            }
            // This check sits outside the input-type test, so an ANYKEY step ends on an object hit
            // of any input type.
            if ((this.currentType == eTutorialType.ANYKEY))
            {
                this.StopTutorial();
            }
        }
        
        /// <summary>
        /// Does nothing when no step runs. The target's Stop first restores the filter, arrow and
        /// hole. currentTarget is null before the broadcast, so anything reacting to
        /// ON_TUTORIAL_COMPLETE finds no step running.
        /// </summary>
        public void StopTutorial()
        {
            if ((this.currentTarget != null))
            {
                this.currentTarget.Stop();
                this.currentTarget = null;
                this.currentType = eTutorialType.NONE;
                tutorialWindow.gameObject.SetActive(false);
                
                PlayMakerFSM.BroadcastEvent("ON_TUTORIAL_COMPLETE");
            }
        }
        
        public void ShowTutorial(TutorialTarget target, eTutorialType type)
        {
			// When the tutorial option is off, nothing is stopped or shown.
			if(GartaLin.Classes.OptionsManager.Tutorial)
			{
	            if ((this.currentTarget != null))
	            {
	                // Stopping the old step broadcasts ON_TUTORIAL_COMPLETE for it.
	                this.StopTutorial();
	            }
	            if (target is TutorialTargetResourceMapEntity)
	            {
	                // An entity that already has a task gets no tutorial. Because this return
	                // comes after the stop above, the old step ends and nothing new is shown.
	                if(uFrameKernel.Container.Resolve<TaskService>().GetTaskForTarget((target as TutorialTargetResourceMapEntity).target) != null)
	                {
	                    return;
	                }
	            }
	            uFrameKernel.Container.Resolve<FloatResourceVisualizer>().HideAll();
	            this.currentTarget = target;
	            target.Start();
	            // The window is activated before SetupWindow so its layout and corners can be
	            // measured; the type is set last, once the step is fully shown.
	            tutorialWindow.gameObject.SetActive(true);
	            target.SetupWindow(tutorialWindow);
	            this.currentType = type;
            }
        }
        
        public enum eTutorialType
        {
            
            ANYKEY,
            
            OBJECT,

            NONE,
        }
    }
    
    /// <summary>
    /// Command naming the IOutlineHintable to show an outline hint over.
    /// </summary>
    public class ShowOutlineHintCmd
    {
        
        public IOutlineHintable target;
        
        public ShowOutlineHintCmd()
        {
        }
    }
    
    /// <summary>
    /// Command naming the IOutlineHintable whose outline hint is removed.
    /// </summary>
    public class HideOutlineHintCmd
    {
        
        public IOutlineHintable target;
        
        public HideOutlineHintCmd()
        {
        }
    }
}
