/*
 * Slides two letterbox bars in or out when ShowCutsceneCmd or HideCutsceneCmd is published. Each
 * command starts an iTween value tween between 0 and 1, and every tween step repositions the top
 * and bottom bars.
 */
using System;
using UnityEngine;
using static GartaLin.Extensions;
using GartaLin.Interfaces;
using GartaLin.Utils;
using GartaLin.GameEvents;
using UniRx;

namespace GartaLin.Services
{
    public class ShowCutsceneCmd
    {
    }

    public class HideCutsceneCmd
    {
    }
    
    public class CutsceneService : uFrame.Kernel.SystemServiceMonoBehavior
    {
        public GameObject top;
        public GameObject bottom;

        public override void Setup()
        {
            base.Setup();
            
            OnEvent<ShowCutsceneCmd>().Subscribe(x => 
            {
                ShowCutscene();
            });
            
            OnEvent<HideCutsceneCmd>().Subscribe(x => 
            {
                HideCutscene();
            });
        }
        
        public void ShowCutscene()
        {
            // iTween invokes OnPositionUpdate by name on this GameObject, so renaming that method
            // breaks the animation.
            iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "onupdate", "OnPositionUpdate"));
        }

        public void HideCutscene()
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "onupdate", "OnPositionUpdate"));
        }

        public void OnPositionUpdate(float value)
        {
            // At value 0 the top bar sits at y 100 and the bottom at -100, which is hidden. At 1
            // both sit at 0, and 0.5 puts them at 50 and -50.
            top.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 100 - (100 * value), 0);
            bottom.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -100 + (100 * value), 0);
        }
    }
}
