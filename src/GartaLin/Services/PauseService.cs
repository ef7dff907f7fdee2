/*
 * Drives the in-game pause menu. Show and Hide flip one flag, so a repeated call does nothing.
 * Each one toggles sound, pushes or pops the "pause" input frame, shows or hides the panel and the
 * camera blur, and hides or restores the HideOnPause objects. Setup must run before Show, Hide or
 * Update can work, because it finds the tagged objects and the panel and wires the buttons. Escape
 * and the menu button open the panel, and the confirmed buttons reload scenes through
 * PreloaderService. Skip level marks progress, publishes events and saves the profile before it
 * loads the next scene.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using uFrame.Kernel;
using UnityEngine;
using DG.Tweening;
using GartaLin.Services;
using GartaLin.Classes;
using GartaLin.Components;
using UnityEngine.SceneManagement;
using Assets.Game.Components;

namespace GartaLin.Services
{
	public class PauseService : SystemServiceMonoBehavior 
	{
        /// <summary>
        /// Show pushes the "pause" frame and Hide pops it, so the two calls must stay paired or the
        /// input stack gets out of step.
        /// </summary>
        [Inject]
        public InputService inputService;

		Transform panelTransform;
        /// <summary>
        /// True while the pause panel is shown. It makes the second of two Show or two Hide calls a
        /// no-op, so each side effect runs once per transition.
        /// </summary>
        bool isShown = false;

        public Button btnContinue;
        public Button btnOptions;
        public Button btnRestart;
        public Button btnMap;
        public Button btnMenu;
        public Button btnSkip;

        /// <summary>
        /// Filled once in Setup, so objects tagged later are not hidden. The parallel bool array
        /// has the same length and holds each object's activeSelf from the moment of pausing.
        /// </summary>
        GameObject[] hideOnPause;
        bool[] hideOnPausePreviousState;

        public void Hide()
        {
            // Undoes each step of Show. A second Hide, such as Continue after Escape already
            // closed the panel, does nothing.
            if(isShown)
            {
                SoundManager.GetInstance().Toggle(true);
                inputService.Pop();
                panelTransform.gameObject.SetActive(false);
                Camera.main.GetComponent<Blur>().enabled = false;
                RestoreObjects();
                isShown = false;
            }
        }

        public void Show()
        {
            if(!isShown)
            {
                SoundManager.GetInstance().Toggle(false);
                inputService.Push("pause");
                panelTransform.gameObject.SetActive(true);
                Camera.main.GetComponent<Blur>().enabled = true;
                HideObjects();
                isShown = true;
            }
        }

        /// <summary>
        /// Records activeSelf before switching each object off, so an object that was already
        /// inactive stays inactive after RestoreObjects.
        /// </summary>
        public void HideObjects()
        {
            for(int i = 0; i < hideOnPause.Length; i++)
            {
                hideOnPausePreviousState[i] = hideOnPause[i].activeSelf;
                hideOnPause[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Relies on the same index order as HideObjects; each object gets back the state recorded
        /// when the game was paused.
        /// </summary>
        public void RestoreObjects()
        {
            for(int i = 0; i < hideOnPause.Length; i++)
            {
                hideOnPause[i].SetActive(hideOnPausePreviousState[i]);
            }
        }

        public override void Setup () 
		{
            base.Setup();
            // FindGameObjectsWithTag returns only active objects, so a tagged object that is
            // inactive at setup is never managed.
            hideOnPause = GameObject.FindGameObjectsWithTag("HideOnPause");
            hideOnPausePreviousState = new bool[hideOnPause.Length];
            for(int i = 0; i < hideOnPausePreviousState.Length; i++)
            {
                hideOnPausePreviousState[i] = false;
            }

			// GameObject.Find also skips inactive objects, so the panel must be active when Setup
			// runs. It is switched off a few lines below.
			panelTransform = GameObject.Find ("ui-pause-panel").transform;

			btnContinue.onClick.AddListener (OnButtonContinue);
			btnOptions.onClick.AddListener(OnButtonOptions);
			btnRestart.onClick.AddListener (OnButtonRestart);
			btnMap.onClick.AddListener (OnButtonMap);
			// Only the menu and skip buttons may be left unassigned. The other four must be set,
			// or Setup throws before the panel is hidden.
			if(btnMenu != null)btnMenu.onClick.AddListener(OnButtonMenu);
            if (btnSkip != null) btnSkip.onClick.AddListener(OnSkipLevel);

			panelTransform.gameObject.SetActive (false);

			GameObject.Find ("ui-menu-button").GetComponent<Button>().onClick.AddListener(()=>{
				Show();
			});
		}

        public void Update()
        {
            // Escape is ignored until the kernel has loaded, since the injected input service is
            // not usable before then.
            if (uFrameKernel.IsKernelLoaded)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    // Escape closes the panel only when "pause" is the top input frame. If another
                    // frame sits above it, this Escape press does nothing here.
                    if (panelTransform.gameObject.activeSelf && inputService.GetCurrentFrame() == "pause")
                    {
                        Hide();
                    }
                    else
                    {
                        if (!panelTransform.gameObject.activeSelf)
                        {
                            Show();
                        }
                    }
                }
            }
        }

        public void OnButtonContinue()
        {
            Hide();
        }

        public void OnButtonOptions()
        {
            UIOptionsWindow.instance.ShowInGame();
        }

        public void OnButtonRestart()
        {
            // Asks for confirmation first. Confirming reloads the active scene through
            // PreloaderService, which also destroys the kernel; cancelling does nothing.
            UIPromptWindow.instance.ShowPromptInGame(TR._("ui.messages.surerestart"), delegate () {

                if(PreloaderService.instance != null)
                {
                    PreloaderService.instance.LoadScene(SceneManager.GetActiveScene().name);
                }
            }, delegate () {
                // No implementation
            });
        }

        public void OnButtonMap()
        {
            UIPromptWindow.instance.ShowPromptInGame(TR._("ui.messages.sureexitmap"), delegate () {

                if (PreloaderService.instance != null)
                {
                    PreloaderService.instance.LoadScene(UIGlobalMapWindow.GetMapScene());
                }
            }, delegate () {
                // No implementation
            });   
        }

        public void OnSkipLevel()
        {
            // Force complete level in profile
            UserProfileManager.GetInstance().GetCurrentProfile().SetMoveMapForward(true);

            // The current level number, used both as the analytics parameter and to pick the scene
            // that follows.
            int currentLevel = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;
            Publish(new SendAnalyticsEvent() { name = "LevelSkipped", parameters = new Dictionary<string, object>() { { "level", currentLevel.ToString() } } });
            // Publishes a zero score for the skipped level.
            Publish(new ScoreData() { starsCount = 0, time = 0, pointsCount = 0 });

            // Open levels
            UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile();
            // The level to unlock, for example 12 becomes 13. A result of 40 is replaced by 44, so
            // this path never sets the key for level 40.
            int nextLevel = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel + 1;
            if(nextLevel == 40)
            {
                nextLevel = 44;
            }
            profile.storage[profile.MODE_PREFIX(UILevelMapAdvancedButton.GetLevelKey(nextLevel))] = true;

            // Saved before the scene load starts, since that load tears down the kernel.
            UserProfileManager.GetInstance().Save();

            if (PreloaderService.instance != null)
            {
                PreloaderService.instance.LoadScene(UIGlobalMapWindow.GetNextSceneAfterLevel(currentLevel));
            }
        }

        public void OnButtonMenu()
        {
            UIPromptWindow.instance.ShowPromptInGame(TR._("ui.messages.sureexitmenu"), delegate () {

                if (PreloaderService.instance != null)
                {
                    PreloaderService.instance.LoadScene("mainmenu");
                }
            }, delegate () {
                // No implementation
            });
        }
	}
}
