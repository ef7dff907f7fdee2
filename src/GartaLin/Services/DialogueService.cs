/*
 * Shows dialogues read from the "dialogues" config section as a queue of tooltip windows.
 * ShowDialogue parses each node into icon, text and window index, queues them, and shows the first
 * one at once only if the panel is hidden. While the panel is visible, Update waits for "dialogue"
 * input over one of the panel's windows, then hides the current entry and shows the next queued
 * one. When the queue is empty it broadcasts DIALOGUE_CLOSED to PlayMaker. Showing pushes a
 * "dialogue" input frame and hides the level time panel; hiding reverses both.
 */
using System.Collections.Generic;
using GartaLin.Classes;
using GartaLin.Components;
using UnityEngine;
using GartaLin.Model;
using uFrame.IOC;
using uFrame.Kernel;
using UnityEngine.EventSystems;
using UniRx;

namespace GartaLin.Services
{
    public class ShowDialogueCmd
    {
        public string name;
        /// <summary>
        /// When false, the first tooltip is shown without pushing the "dialogue" input frame.
        /// </summary>
        public bool addInputLayer = true;
    }

    public class HideDialogueCmd
    {
    }

    public class DialogueService : SystemServiceMonoBehavior
    {
        [Inject]
        public InputService inputService;

        Transform panelTransform;
        UIDialogueTooltip[] windows;

        /// <summary>
        /// One queued dialogue line: icon name, text, and which window in the panel shows it.
        /// </summary>
        struct sDialogue
        {
            public string icon;
            public string text;
            public int windowIndex;
        }

        List<sDialogue> showQueue = new List<sDialogue>();

        public override void Setup()
        {
            base.Setup();

            // Setup collects the windows under "dialogues-panel" and then hides the panel; Update
            // reads panelTransform, so it needs Setup to have run.
            panelTransform = GameObject.Find("dialogues-panel").transform;

            windows = panelTransform.gameObject.GetComponentsInChildren<UIDialogueTooltip>();

            panelTransform.gameObject.SetActive(false);

            OnEvent<ShowDialogueCmd>().Subscribe(x =>
            {
                ShowDialogue(x.name, x.addInputLayer);
            });

            OnEvent<HideDialogueCmd>().Subscribe(x =>
            {
                HideTooltip();
            });
        }

        public void ShowDialogue(string name, bool addInputLayer = true)
        {
            // Each node has the form icon:text:windowIndex, for example "hero:Hello:1" shows
            // "Hello" in window 1.
            string[] nodes = ConfigDatabase.instance.GetSection("dialogues", name).GetStringArray("node");

            foreach (string node in nodes)
            {
                string[] data = node.Split(new char[] { ':' });
                // Only nodes that split into exactly three parts are queued, so text containing
                // ':' drops that node; a non-numeric index makes int.Parse throw.
                if (data.Length == 3)
                {
                    showQueue.Add(new sDialogue { icon = data[0], text = data[1], windowIndex = int.Parse(data[2]) });
                }
            }

            // When a dialogue is already visible, new nodes are only appended and wait their turn.
            if (showQueue.Count > 0 && !panelTransform.gameObject.activeSelf)
            {
                ShowTooltip(showQueue[0].icon, showQueue[0].text, showQueue[0].windowIndex, addInputLayer);
                showQueue.RemoveAt(0);
            }
        }

        public void ShowTooltip(string icon, string text, int windowIndex, bool addInputLayer = true)
        {
            panelTransform.gameObject.SetActive(true);

            for (int i = 0; i < windows.Length; i++)
            {
                // Only the window at windowIndex is active, but every window gets the same icon
                // and text; an index outside the array leaves all windows hidden.
                windows[i].gameObject.SetActive(i == windowIndex);
                windows[i].Setup("Icons/Dialogues/" + icon, text);
            }

            if (addInputLayer)
            {
                inputService.Push("dialogue");
            }

            uFrameKernel.Container.Resolve<LevelTimeService>().HidePanel();
        }

        public void HideTooltip()
        {
            panelTransform.gameObject.SetActive(false);

            // Pops only when "dialogue" is the top frame, so a tooltip shown without its own layer
            // does not remove another frame.
            if (inputService.GetCurrentFrame() == "dialogue")
            {
                inputService.Pop();
            }

            uFrameKernel.Container.Resolve<LevelTimeService>().ShowPanel();
        }

        public void Update()
        {
            if (uFrameKernel.IsKernelLoaded)
            {
                // Clicks count only while the panel is visible.
                if (panelTransform.gameObject.activeSelf)
                {
                    if (inputService.GetInputDown("dialogue"))
                    {
                        PointerEventData pointerEvent = new PointerEventData(EventSystem.current);
                        pointerEvent.position = Input.mousePosition;

                        List<RaycastResult> results = new List<RaycastResult>();
                        EventSystem.current.RaycastAll(pointerEvent, results);

                        bool isHit = false;

                        for (int i = 0; i < results.Count; i++)
                        {
                            // A hit counts only for an object whose direct parent is the panel,
                            // that is one of the windows itself, not their deeper children.
                            if (results[i].gameObject.transform.parent == panelTransform)
                            {
                                isHit = true;
                                break;
                            }
                        }

                        if (isHit)
                        {
                            HideTooltip();

                            if (showQueue.Count > 0)
                            {
                                // Queued entries after the first are always shown with the default
                                // addInputLayer, which pushes the "dialogue" frame again after
                                // HideTooltip popped it.
                                ShowTooltip(showQueue[0].icon, showQueue[0].text, showQueue[0].windowIndex);
                                showQueue.RemoveAt(0);
                            }
                            else
                            {
                                //for tutorial
                                PlayMakerFSM.BroadcastEvent("DIALOGUE_CLOSED");
                            }
                        }
                    }
                }
            }
        }

        public bool IsDialogShow()
        {
            return panelTransform.gameObject.activeSelf;
        }
    }
}
