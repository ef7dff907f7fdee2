/*
 * Tap-to-start overlay shown before a level. Show fades it in and pushes the "ui-start-panel"
 * input context. When the fade completes, Update pulses its alpha. The first tap in that context
 * hides the panel, publishes LevelGameStart and sends a "LevelStarted" analytics event with the
 * level and game mode.
 */
using System;
using System.Collections.Generic;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Services;
using UnityEngine;
using uFrame.IOC;
using uFrame.Kernel;
using UnityEngine.UI;

namespace GartaLin.Components
{
	public class UIStartPanel : BaseWindow
	{
        private InputService inputService;
		private bool isShowing = false;
		private float showTime = 0;

		public override void Awake()
		{
		    base.Awake();
		}

		public override void KernelLoaded()
		{
		    base.KernelLoaded();
			inputService = uFrameKernel.Container.Resolve<InputService>();
		    gameObject.SetActive( false );
        }

		public override void Show()
		{
		    // Blocks the pulse until the fade-in tween reports completion.
		    isShowing = false;
			gameObject.SetActive( true );
            group.alpha = 0f;
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "onupdate", "OnAlphaUpdate", "time", 0.2f, "oncomplete", "OnShowComplete"));
            group.interactable = true;
            group.blocksRaycasts = true;
            this.inputService.Push("ui-start-panel");
        }

        public void OnShowComplete()
		{
			isShowing = true;
			// Starting at PI/2 makes sin equal 1, so the pulse begins at the full alpha the fade
			// ended on. It then swings between 0 and 1 once every PI seconds.
			showTime = Mathf.PI / 2;
		}

		public override void Hide()
		{
			iTween.Stop(gameObject);
            group.alpha = 0f;
            group.interactable = false;
            group.blocksRaycasts = false;
            this.inputService.Pop();
            gameObject.SetActive( false );
        }

		public void Update ()
		{
            if (uFrameKernel.IsKernelLoaded)
			{
				// plays alpha animation
				if( this.isShowing && group.interactable )
				{
					this.showTime += Time.deltaTime;
					group.alpha = Math.Abs( Mathf.Sin(this.showTime) );
				}
				
				// hides panel when you tap
				if( group.interactable && inputService.GetInputDown("ui-start-panel", eInputType.NORMAL ) )
				{
					// Hide pops the input context before the level start is published.
					this.Hide();
					Publish(new LevelGameStart());
					
					int levelId = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;
					var gameMode = uFrameKernel.Container.Resolve<LevelRuleController>().GetGameMode();
					Publish(new SendAnalyticsEvent() { 
						name = "LevelStarted",
						parameters = new Dictionary<string, object> {
							{"level", levelId.ToString()},
							{"gamemode", gameMode.ToString()}
						}
					});
				}
			}
		}
	}
}
