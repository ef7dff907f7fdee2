/*
 * Drives the main menu. Awake returns to the "init" scene when no PreloaderService exists,
 * otherwise it selects the language. Start records an analytics event, opens profile creation when
 * there is no current profile, loads options once, and refreshes the profile display. Button
 * handlers play the "assign" sound and open windows or request scenes through
 * PreloaderService.instance. LoadLevel branches on a "played" flag in the profile storage and the
 * "full_version" player preference.
 */
using UnityEngine;
using System.Collections;
using GartaLin.Services;
using GartaLin.Components;
using UnityEngine.Analytics;
using uFrame.Kernel;
using System;

namespace GartaLin.Classes
{
    public class MainMenuController : uFrameComponent
    {
        public void Awake()
        {
            // Without a PreloaderService the menu loads "init" and skips language selection.
            if (PreloaderService.instance == null)
            {
                Application.LoadLevel("init");
                return;
            }
            else
            {
                TranslationsDataBase.SelectLanguage();
            }
        }

        protected override IEnumerator Start()
        {
            Analytics.CustomEvent("MainMenuEnter");
            SoundManager.GetInstance().PlaySound("assign", false, -1f);
            UserProfileManager profileManager = UserProfileManager.GetInstance();
            // A null current profile opens the profile creation window before the rest of Start
            // runs.
            if (profileManager.GetCurrentProfile(false) == null)
            {
                UIProfileCreateWindow.instance.Show();
            }

            if (!OptionsManager.isLoaded)
                OptionsManager.LoadOptions();

            GameObject.FindObjectOfType<UIProfileDisplay>().Refresh();
            // Returning the base coroutine lets the component's own start sequence continue.
            return base.Start();
        }
        public void ChangeDifficulty()
        {
            UIModeSelectWindow.instance.Show();
        }

        public void LoadLevel()
        {
            SoundManager.GetInstance().PlaySound("assign", false, -1f);
            UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile(true);

            // Returning players reach the map only when "full_version" is above 0; otherwise
            // "appsell" is loaded.
            if (profile.storage.ContainsKey("played"))
            {
                if (PlayerPrefs.GetInt("full_version", 0) > 0)
                    PreloaderService.instance.LoadScene(UIGlobalMapWindow.GetMapScene(), true);
                else
                    PreloaderService.instance.LoadScene("appsell", true);
            }
            else
            {
                PreloaderService.instance.LoadScene(UIGlobalMapWindow.GetMapScene(), true);
                // "played" is stored and saved before "comics1" is requested, so later calls take
                // the branch above.
                profile.storage.Add("played", true);
                UserProfileManager.GetInstance().Save();
                PreloaderService.instance.LoadScene("comics1", true);
            }
        }

        public void Options()
        {
            SoundManager.GetInstance().PlaySound("assign", false, -1f);
            UIOptionsWindow.instance.Show();
        }

        public void Credits()
        {
            SoundManager.GetInstance().PlaySound("assign", false, -1f);
            PreloaderService.instance.LoadScene("titles", true);
        }

        public void Wallpapers()
        {
            UIWallpapersWindow.instance.Show();
        }

        public void Exit()
        {
            SoundManager.GetInstance().PlaySound("assign", false, -1f);
            // Confirming quits the application; the cancel callback does nothing.
            UIPromptWindow.instance.ShowPrompt(TR._("ui.mainmenu.prompt.sureexit"), () =>
            {
                Application.Quit();

            }, () => { });
        }
    }
}
