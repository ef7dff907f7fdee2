/*
 * Drives one hint panel found by name in the scene. OnShowHint fills its header, description and
 * four resource sections from a ShowHintCmd and its target, and OnHideHint only lowers the target
 * opacity. Update eases the panel's CanvasGroup alpha toward that target, while LateUpdate keeps a
 * visible panel over its target and pushes it back inside the screen margins through FitToScreen.
 * The last show command is kept so that a resource change can rebuild the panel's contents while
 * it is meant to be shown.
 */
using System;
using UnityEngine;
using uFrame.Kernel;
using uFrame.MVVM.ViewModels;
using uFrame.MVVM.Views;
using uFrame.MVVM.Services;
using RSG;
using UniRx;
using uFrame.MVVM;
using uFrame.Serialization;
using UnityEngine.UI;
using GartaLin.Components;
using GartaLin.ECS.Components;
using GartaLin.Classes;
using GartaLin.Interfaces;

namespace GartaLin.Services
{
    public class HintService : SystemServiceMonoBehavior
    {
        /// <summary>
        /// Screen margins in pixels used by FitToScreen; the bottom edge has none.
        /// </summary>
        public const float top_offset_c = 40.0f;
        public const float right_offset_c = 40.0f;
        public const float left_offset_c = 40.0f;
        /// <summary>
        /// Alpha change per unscaled second, so a full fade in or out takes about 0.33 s.
        /// </summary>
        const float show_speed_c = 3.0f;

        private Transform hintTransform;
        private RectTransform hintRectTransform;
        private CanvasGroup canvasGroup;
        /// <summary>
        /// Only 0 or 1: the value the panel fades toward, and the sign of whether a hint is meant
        /// to be shown.
        /// </summary>
        private float targetAlpha;

        private Transform headerTransform;
        private Transform descriptionTransform;
        private Transform requireTransform;
        private Transform produceTransform;
        private Transform willProduceTransform;
        private Transform stackTransform;

        ShowHintCmd lastShowCmd;
        IHintable target;

        private bool isNeedToFit = true;

        public override void Setup()
        {
            base.Setup();

            this.OnEvent<ShowHintCmd>().Subscribe(OnShowHint);
            this.OnEvent<HideHintCmd>().Subscribe(OnHideHint);

            // Setup needs a scene object named ui-hint with a CanvasGroup and the children header,
            // description and container/require, produce, willproduce and stack; the panel starts
            // fully transparent.
            hintTransform = GameObject.Find("ui-hint").transform;
            hintRectTransform = hintTransform.gameObject.GetComponent<RectTransform>();
            canvasGroup = hintTransform.GetComponent<CanvasGroup>();

            canvasGroup.alpha = 0.0f;

            headerTransform = hintTransform.Find("header");
            descriptionTransform = hintTransform.Find("description");
            requireTransform = hintTransform.Find("container/require");
            produceTransform = hintTransform.Find("container/produce");
            willProduceTransform = hintTransform.Find("container/willproduce");
            stackTransform = hintTransform.Find("container/stack");

            this.OnEvent<EventResourcesChanged>().Subscribe(x =>
            {

                // Rebuilds the open hint so its resource amounts follow the change; a hidden or
                // fading-out hint is left alone.
                if (targetAlpha > 0.0f)
                {
                    if (lastShowCmd != null)
                    {
                        OnShowHint(lastShowCmd);
                    }
                }
            });
        }

        public void OnShowHint(ShowHintCmd cmd)
        {

            lastShowCmd = cmd;
            targetAlpha = 1.0f;
            target = cmd.target;
            hintRectTransform.position = cmd.target.GetHintPosition();

            // Text overrides apply only when non-empty and resource overrides only when non-null,
            // so an empty override array still replaces the target's list.
            string header = string.IsNullOrEmpty(cmd.overrideHeader) ? cmd.target.GetHeader() : cmd.overrideHeader;
            string description = string.IsNullOrEmpty(cmd.overrideDescription) ? cmd.target.GetDescription() : cmd.overrideDescription;

            string requireString = string.IsNullOrEmpty(cmd.overrideRequireString) ? cmd.target.GetRequireString() : cmd.overrideRequireString;
            Resource[] require = cmd.overrideRequire == null ? cmd.target.GetRequire() : cmd.overrideRequire;

            // The worker type follows overrideRequire rather than a flag of its own:
            // cmd.workerType is used only when overrideRequire is set.
            WorkerEntity.eWorkerType workerType = cmd.overrideRequire == null ? cmd.target.GetWorkerType() : cmd.workerType;

            string produceString = string.IsNullOrEmpty(cmd.overrideProduceString) ? cmd.target.GetProduceString() : cmd.overrideProduceString;
            Resource[] produce = cmd.overrideProduce == null ? cmd.target.GetProduce() : cmd.overrideProduce;

            string willproduceString = string.IsNullOrEmpty(cmd.overrideWillProduceString) ? cmd.target.GetWillProduceString() : cmd.overrideWillProduceString;
            Resource[] willproduce = cmd.overrideWillProduce == null ? cmd.target.GetWillProduce() : cmd.overrideWillProduce;

            string stackString = string.IsNullOrEmpty(cmd.overrideStackString) ? cmd.target.GetStackString() : cmd.overrideStackString;
            Resource[] stack = cmd.overrideStack == null ? cmd.target.GetStack() : cmd.overrideStack;


            // Each section is hidden when its flag is off or it has nothing to show.
            if (string.IsNullOrEmpty(header) || !cmd.showHeader)
            {
                headerTransform.gameObject.SetActive(false);
            }
            else
            {
                headerTransform.gameObject.SetActive(true);
                headerTransform.gameObject.GetComponent<Text>().text = header;
                headerTransform.gameObject.GetComponent<Text>().color = cmd.headerColor;
            }

            if (string.IsNullOrEmpty(description) || !cmd.showDescription)
            {
                descriptionTransform.gameObject.SetActive(false);
            }
            else
            {
                descriptionTransform.gameObject.SetActive(true);
                descriptionTransform.gameObject.GetComponent<Text>().text = description;
            }

            // The require section also shows with no resources when the worker type is anything
            // but WORKER, so a hint can list a worker requirement alone.
            if (require.Length > 0 && cmd.showRequire)
            {
                requireTransform.gameObject.SetActive(true);
                requireTransform.Find("require-text").GetComponent<Text>().text = requireString;
                requireTransform.GetComponent<UIHintResources>().Setup(require, true, workerType, cmd.click);
            }
            else if (require.Length == 0 && cmd.showRequire && workerType != WorkerEntity.eWorkerType.WORKER)
            {
                requireTransform.gameObject.SetActive(true);
                requireTransform.Find("require-text").GetComponent<Text>().text = requireString;
                requireTransform.GetComponent<UIHintResources>().Setup(require, true, workerType, cmd.click);
            }
            else
            {
                requireTransform.gameObject.SetActive(false);
            }


            if (produce.Length > 0 && cmd.showProduce)
            {
                produceTransform.gameObject.SetActive(true);
                produceTransform.Find("produce-text").GetComponent<Text>().text = produceString;
                // The produce, will-produce and stack lists always pass WORKER and leave click at
                // its default.
                produceTransform.GetComponent<UIHintResources>().Setup(produce, false, WorkerEntity.eWorkerType.WORKER);
            }
            else
            {
                produceTransform.gameObject.SetActive(false);
            }

            if (willproduce.Length > 0 && cmd.showWillProduce)
            {
                willProduceTransform.gameObject.SetActive(true);
                willProduceTransform.Find("will-produce-text").GetComponent<Text>().text = willproduceString;
                willProduceTransform.GetComponent<UIHintResources>().Setup(willproduce, false, WorkerEntity.eWorkerType.WORKER);
            }
            else
            {
                willProduceTransform.gameObject.SetActive(false);
            }

            if (stack.Length > 0 && cmd.showStack)
            {
                stackTransform.gameObject.SetActive(true);
                stackTransform.Find("stack-text").GetComponent<Text>().text = stackString;
                stackTransform.GetComponent<UIHintResources>().Setup(stack, false, WorkerEntity.eWorkerType.WORKER);
            }
            else
            {
                stackTransform.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Only the target alpha changes: Update does the fade, and the target and last command are
        /// kept.
        /// </summary>
        public void OnHideHint(HideHintCmd cmd)
        {
            targetAlpha = 0.0f;
        }

        public void LateUpdate()
        {
            // Runs after every Update, so the panel follows the target's hint position for this
            // frame; it does so only once the fade-in has begun and while the hint should still be
            // shown.
            if (uFrameKernel.IsKernelLoaded && hintTransform.gameObject.activeSelf && targetAlpha > 0.0f)
            {
                if (canvasGroup.alpha > 0.0f)
                {
                    if (target != null)
                    {
                        hintRectTransform.position = target.GetHintPosition();
                        FitToScreen();
                        isNeedToFit = false;
                    }
                }
            }
        }

        public void Update()
        {
            if (uFrameKernel.IsKernelLoaded)
            {
                // Steps alpha toward targetAlpha and clamps it; because the target is 0 or 1, the
                // clamp lands exactly on it and ends the fade. Example: at 60 frames per second
                // each step is 0.05, so 0 to 1 takes about 20 frames.
                if (canvasGroup.alpha != targetAlpha)
                {
                    if (canvasGroup.alpha > targetAlpha)
                    {
                        canvasGroup.alpha -= Time.unscaledDeltaTime * show_speed_c;
                    }
                    else
                    {
                        canvasGroup.alpha += Time.unscaledDeltaTime * show_speed_c;
                    }

                    canvasGroup.alpha = Mathf.Clamp01(canvasGroup.alpha);
                }
            }
        }

        public void FitToScreen()
        {
            // Corners are read once before any shift, so each pass measures the original
            // rectangle, and the left and right shifts add up when both sides overshoot.
            Vector3[] worldCorners = new Vector3[4];
            hintRectTransform.GetWorldCorners(worldCorners);

            // Limits in world units from screen pixels: x runs from left_offset_c to the screen
            // width minus right_offset_c, and y runs up to the height minus top_offset_c.
            Vector3 lowerLeftLimit = Camera.main.ScreenToWorldPoint(new Vector3(left_offset_c, 0.0f));
            Vector3 upperRightLimit = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width - right_offset_c, Screen.height - top_offset_c));

            float offset = 0.0f;

            //fit top
            for (int i = 0; i < worldCorners.Length; i++)
            {
                // Moves the panel down by the corner that sits furthest above the limit. Example:
                // a top limit of y 5 and a highest corner at 5.8 give a shift of 0.8 down.
                float topLimit = upperRightLimit.y;
                if (worldCorners[i].y > topLimit)
                {
                    var newOffset = worldCorners[i].y - topLimit;
                    if (newOffset > offset)
                    {
                        offset = newOffset;
                    }
                }
            }

            if (offset > 0.0f)
            {
                hintTransform.transform.position += Vector3.down * offset;
            }

            //fit left

            offset = 0.0f;

            for (int i = 0; i < worldCorners.Length; i++)
            {
                // Moves the panel right by its furthest overshoot past the left limit.
                float leftLimit = lowerLeftLimit.x;
                if (worldCorners[i].x < leftLimit)
                {
                    var newOffset = -worldCorners[i].x + leftLimit;
                    if (newOffset > offset)
                    {
                        offset = newOffset;
                    }
                }
            }

            if (offset > 0.0f)
            {
                hintTransform.transform.position += Vector3.right * offset;
            }

            //fit right

            offset = 0.0f;

            for (int i = 0; i < worldCorners.Length; i++)
            {
                // Mirrors the left pass and is applied last, moving the panel left by its largest
                // overshoot past the right limit.
                float rightLimit = upperRightLimit.x;
                if (worldCorners[i].x > rightLimit)
                {
                    var newOffset = worldCorners[i].x - rightLimit;
                    if (newOffset > offset)
                    {
                        offset = newOffset;
                    }
                }
            }

            if (offset > 0.0f)
            {
                hintTransform.transform.position += Vector3.left * offset;
            }
        }
    }
}
