/*
 * Drives the on-screen resource counters. Each child of this object becomes a UIResourceSlot bound
 * to a resource type, and events from the uFrame kernel update or flash the matching slot. The
 * last slot stays hidden until the level configuration names an additional resource. That switch
 * swaps the small panel for the large one and rebinds the slot. Push and pop commands flash slots
 * in their default colour or in red, and ShowFx runs slot emission for three seconds in a
 * coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GartaLin.Services;
using GartaLin.Utils;
using UnityEngine.SceneManagement;
using System;
using UniRx;
using uFrame.Kernel;

namespace GartaLin
{
    public class UIResourceManager : UIEntity
    {
        public GameObject minPanel;
        public GameObject maxPanel;

        private UIResourceSlot[] uiSlots;

        public override void Awake()
        {
            maxPanel.gameObject.SetActive(false);
            uiSlots = new UIResourceSlot[transform.childCount];
            for (int i = 0; i < uiSlots.Length; i++)
            {
                uiSlots[i] = transform.GetChild(i).gameObject.AddComponent<UIResourceSlot>();
                // The slot type comes from the child's index, so child order must follow
                // Resource.eType order; e.g. the third child shows (Resource.eType)2.
                uiSlots[i].rType = (Resource.eType)i;
            }
            // The last child is reserved for the level's additional resource.
            uiSlots[uiSlots.Length - 1].gameObject.SetActive(false);
            this.OnEvent<LevelSettingsServiceLoadedEvent>().Subscribe(OnLevelSettingsLoaded);
            this.OnEvent<EventResourcesChanged>().Subscribe(OnResourceChanged);
            this.OnEvent<EventMaxResourcesReached>().Subscribe(OnResourcesMaxReached);
            this.OnEvent<UIResourceManagerShowFXEvent>().Subscribe(x =>
            {
                ShowFx();
            });

            this.OnEvent<PushResourcesCmd>().Subscribe(x =>
            {
                foreach (var r in x.resources)
                {
                    // FindIndex picks the first slot of that type, and only positive counts flash.
                    var idx = Array.FindIndex(uiSlots, slot => slot.rType == r.Type);
                    if (idx > -1 && idx < uiSlots.Length)
                    {
                        if (r.Count > 0)
                        {
                            uiSlots[idx].PunchColor(uiSlots[idx].defaultColor);
                        }
                    }
                }
            });

            this.OnEvent<PopResourcesCmd>().Subscribe(x =>
            {
                foreach (var r in x.resources)
                {
                    var idx = Array.FindIndex(uiSlots, slot => slot.rType == r.Type);
                    if (idx > -1 && idx < uiSlots.Length)
                    {
                        if (r.Count > 0)
                        {
                            // Removed resources flash red instead of the slot's default colour.
                            uiSlots[idx].PunchColor(Color.red);
                        }
                    }
                }
            });
        }

        public void OnLevelSettingsLoaded(LevelSettingsServiceLoadedEvent e)
        {                       
            var settings = uFrameKernel.Container.Resolve<LevelSettingsService>();
            // An empty or missing additionalresource setting leaves the layout unchanged.
            string value = settings.levelConfig.GetString("additionalresource", string.Empty);
            if (!string.IsNullOrEmpty(value))
            {
                minPanel.gameObject.SetActive(false);
                maxPanel.gameObject.SetActive(true);
                // Parsing ignores case but throws if the text names no Resource.eType member. The
                // same text also forms the icon sprite path.
                uiSlots[uiSlots.Length - 1].rType = (Resource.eType)Enum.Parse(typeof(Resource.eType), value, true);
                var icon = uiSlots[uiSlots.Length - 1].transform.Find("Image").GetComponent<Image>();
                icon.sprite = SpriteDatabase.GetSprite("Icons/SimpleResources/" + value);
                uiSlots[uiSlots.Length - 1].gameObject.SetActive(true);
            }
        }

        public void OnResourcesMaxReached(EventMaxResourcesReached e)
        {
            for (int i = 0; i < uiSlots.Length; i++)
            {
                // Only the first slot of that type flashes. If the rebound last slot shares a type
                // with an earlier slot, the earlier one wins.
                if (uiSlots[i].rType == e.type)
                {
                    uiSlots[i].PunchColor(Color.red);
                    break;
                }
            }


        }

        public void OnResourceChanged(EventResourcesChanged e)
        {
            for (int i = 0; i < uiSlots.Length; i++)
            {
                // The text goes to the first slot of that type only, by the same first-match rule.
                if (uiSlots[i].rType == e.Type)
                {
                    uiSlots[i].SetText(e.Count.ToString());
                    break;
                }
            }
        }

        public void ShowFx()
        {
            StartCoroutine(FXPlaying());
        }

        IEnumerator FXPlaying()
        {
            for(int i = 0; i < uiSlots.Length; i++)
            {
                uiSlots[i].StartEmission();
            }
            // WaitForSeconds follows scaled game time. Each ShowFx call runs its own coroutine,
            // which stops emission on all slots three seconds after it began.
            yield return new WaitForSeconds(3);
            for (int i = 0; i < uiSlots.Length; i++)
            {
                uiSlots[i].StopEmission();
            }
        }

    }
}
