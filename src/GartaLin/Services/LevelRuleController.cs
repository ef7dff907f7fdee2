/*
 * Runs a level's flow through kernel events. When a GameScene finishes loading, it shows the
 * briefing, then the spell tutorial, then the start panel, and stores the level as the profile's
 * latest level. A LevelGameWin event starts WinCoroutine if the component is enabled. The
 * coroutine plays the cutscene, waits for dialogue to close, pushes the "pre-win" input frame and
 * waits for the hero's finish animation. It then publishes achievement counters, shows the
 * achievements collected through AchievementUnlockedEvent and opens the win panel. Roof removal is
 * a separate timed fade coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using uFrame.Kernel;
using uFrame.MVVM.ViewModels;
using uFrame.MVVM.Views;
using uFrame.MVVM.Services;
using RSG;
using UniRx;
using uFrame.MVVM;
using uFrame.Serialization;
using uFrame.IOC;
using Invert.Data;
using UnityEngine.UI;
using GartaLin.Components;
using GartaLin.ECS.Components;
using GartaLin.Classes;

namespace GartaLin.Services
{
    public class LevelGameWin3Stars
    {
    }

    public class HeroAnimationWinFinish
    {
    }

    public class LevelGameStart
    {
    }

    public class LevelGameWin
    {
    }

    public class LevelGameLose
    {
    }
    public class LevelRuleController : SystemServiceMonoBehavior
    {
        public UIBriefingPanel uiBriefingPanel;
        public UIStartPanel uiStartPanel;
        public UIWinPanel uiWinPanel;
        public UILosePanel uiLosePanel;

        /// <summary>
        /// Set by HeroAnimationWinFinish and reset when WinCoroutine starts, so the win sequence
        /// can stop waiting as soon as the animation ends.
        /// </summary>
        bool isFinishAnimationComplete;

        eGameMode gameMode;

        [Inject]
        public InputService inputService;

        /// <summary>
        /// Names gathered from AchievementUnlockedEvent during the level, shown one by one at the
        /// end of WinCoroutine and then cleared.
        /// </summary>
        List<string> unlockedAchievements = new List<string>();

        public override void Setup()
        {
            base.Setup();

            if (!OptionsManager.isLoaded)
            {
                OptionsManager.LoadOptions();
            }

            // Only a completed load of a GameScene starts the level flow; other scene loads are
            // ignored.
            this.OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Loaded && x.SceneRoot is GameScene)
                .Subscribe((x) =>
                {
                    gameMode = UserProfileManager.instance.GetCurrentProfile().GetGameMode();

                    if (uFrameKernel.IsKernelLoaded)
                    {
                        // The callbacks chain the panels in order: the briefing closes, then the
                        // tutorial runs, then the start panel appears.
                        ShowBriefing(() => {
                            uFrameKernel.Container.Resolve<SpellService>().ShowTutorial(() => {
                                ShowStartPanel();
                            });
                        }, (x.SceneRoot as GameScene).Settings.levelNumber);
                    }


                    UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile();
                    // The key passes through MODE_PREFIX, so each game mode keeps its own latest
                    // level, and Save writes it at once.
                    profile.storage[profile.MODE_PREFIX("latest_level")] = (x.SceneRoot as GameScene).Settings.levelNumber;
                    UserProfileManager.GetInstance().Save();
                });

            this.OnEvent<HeroAnimationWinFinish>().Subscribe(  (HeroAnimationWinFinish e) =>
            {
               isFinishAnimationComplete = true;
            });

            this.OnEvent<LevelGameLose>().Subscribe((LevelGameLose e) =>
            {
          
            });

            this.OnEvent<LevelGameWin>().Subscribe((LevelGameWin e) =>
            {
                if (enabled)
                {
                    SoundManager.GetInstance().PlayMusic("track_win");
                    StartCoroutine(WinCoroutine()); 
                }
            });

            this.OnEvent<AchievementUnlockedEvent>().Subscribe((AchievementUnlockedEvent e) =>
            {
                unlockedAchievements.Add(e.name);
            });
        }

        public eGameMode GetGameMode()
        {
            // Lazy lookup: if no profile exists yet, gameMode stays UNKNOWN and the lookup repeats
            // on the next call.
            if (gameMode == eGameMode.UNKNOWN)
            {
                var profile = UserProfileManager.GetInstance().GetCurrentProfile(false);

                if (profile != null)
                {
                    gameMode = profile.GetGameMode();
                }
            }

            return gameMode;
        }

        [WBCommand("win", "Win level", false)]
        public static void Win(object[] args)
        {
            // Publishes the same event a real win does, so the full win sequence runs if the
            // controller is enabled.
            uFrameKernel.Instance.Publish(new LevelGameWin());
        }

        internal void RemoveRoof(GameObject roof, SpriteRenderer renderer, float waitTimeout, float timeout)
        {
            StartCoroutine(_RemoveRoof(roof, renderer, waitTimeout, timeout));
        }

        IEnumerator _RemoveRoof(GameObject roof, SpriteRenderer renderer, float waitTimeout, float timeout)
        {
            var maxTimeout = timeout;

            // Delay phase: the roof stays fully visible for waitTimeout seconds.
            while (waitTimeout > 0.0f)
            {
                waitTimeout -= Time.deltaTime;
                yield return null;
            }

            while (timeout > 0.0f)
            {
                timeout -= Time.deltaTime;

                // Fades _CutOff from 1 down to 0; with timeout 2, progress is 0.75 after 0.5 s. A
                // timeout of 0 skips the loop, so the roof is hidden at once.
                var progress = Mathf.Clamp01(timeout / maxTimeout);

                renderer.material.SetFloat("_CutOff", progress);

                yield return null;
            }

            roof.SetActive(false);
        }

        public IEnumerator WinCoroutine()
        {
            // Clearing the flag here means a finish event from before this win cannot shorten the
            // wait below.
            isFinishAnimationComplete = false;

            var cutscene = GameObject.FindObjectOfType<Cutscene>();
            if (cutscene != null)
            {
                yield return StartCoroutine(cutscene.RunSceneFinal()); 
            }else
            {
                yield return new WaitForSeconds(1.0f);
            }

            // Holds the sequence while a dialogue frame is on top of the input stack, checking
            // every half second.
            while (inputService.GetCurrentFrame() == "dialogue")
            {
                yield return new WaitForSeconds(0.5f);
            }

           gameMode = UserProfileManager.instance.GetCurrentProfile().GetGameMode();

            var starsCount = uFrameKernel.Container.Resolve<LevelTimeService>().GetStarsCount();

            // Relax mode always gets the winning fireworks, whatever the star count.
            if (starsCount == 3 || gameMode == eGameMode.RELAX)
            {
                if (GameObject.Find("fx-fireworks-win") != null) GameObject.Find("fx-fireworks-win").GetComponent<ParticleSystem>().Play();
               
            }
            else
            {
                if (GameObject.Find("fx-fireworks-lose") != null) GameObject.Find("fx-fireworks-lose").GetComponent<ParticleSystem>().Play();
            }

            // Pushing this frame makes InputService publish a pause and stop dispatching scene
            // touches.
            inputService.Push("pre-win");

            yield return new WaitForSeconds(1.0f);

            var waitLeft = 8f;

            // Waits up to 8 seconds for HeroAnimationWinFinish; when the flag is seen, waitLeft is
            // forced negative to end the loop.
            while (waitLeft > 0.0f)
            {
                waitLeft -= Time.deltaTime;
                if (isFinishAnimationComplete)
                {
                    waitLeft = -1.0f;
                }
                yield return null;
            }

            var currentLevel = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;
            // Stars and times are read again after the waits, and these values are the ones
            // reported to the panel and achievements.
            starsCount = uFrameKernel.Container.Resolve<LevelTimeService>().GetStarsCount();
            var time = uFrameKernel.Container.Resolve<LevelTimeService>().GetLevelTime();
            var realTime = uFrameKernel.Container.Resolve<LevelTimeService>().GetLevelRealTime();
            var points = uFrameKernel.Container.Resolve<LevelTimeService>().GetAllPoints();

            // Relax mode reports zero stars, so it never counts toward three-star events or gold
            // achievements.
            if (gameMode == eGameMode.RELAX) starsCount = 0;

            if (starsCount == 3)
            {
                Publish(new LevelGameWin3Stars());
            }

            if (!uFrameKernel.Container.Resolve<SpellService>().isSpellUsed)
            {
                Publish(new AchievementCounterEvent() { ev = "LEVEL_COMPLETE_NO_SPELL", count = 1 });
                if (starsCount == 3 && gameMode != eGameMode.RELAX)
                {
                    Publish(new AchievementCounterEvent() { ev = "LEVEL_COMPLETE_NO_SPELL_GOLD", count = 1 });
                }
            }

            Publish(new AchievementCounterEvent() { ev = String.Format("LEVEL_{0}_COMPLETE", currentLevel), count = 1 });

            // Counts only a first gold result, because the profile's stored stars for this level
            // must still be below 3.
            if (starsCount == 3 && gameMode != eGameMode.RELAX && UserProfileManager.instance.GetCurrentProfile().GetStars(currentLevel) < 3)
            {
                Publish(new AchievementCounterEvent() { ev = "LEVEL_GOLD_COMPLETE", count = 1 });
            }

            // Counts when the level's time value is at most 300 on level 33.
            if (time <= 300 && currentLevel == 33)
            {
                Publish(new AchievementCounterEvent() { ev = "BEST_33", count = 1 });
            }

            // The list is cleared below even when nothing is shown here, such as in test mode or
            // without an achievements panel.
            if (unlockedAchievements.Count > 0 && UIAchievementsPanel.instance != null && !OptionsManager.isTestMode)
            {
                for (var i = 0; i < unlockedAchievements.Count; i++)
                {
                    UIAchievementsPanel.instance.ShowAdvanced(TR._(unlockedAchievements[i]));
                    // Each achievement waits until the panel hides itself, then a 0.4 s gap
                    // follows before the next one.
                    while (UIAchievementsPanel.instance.gameObject.activeSelf)
                    {
                        yield return null;
                    }
                    yield return new WaitForSeconds(0.4f);
                }
            }
            unlockedAchievements.Clear();

            Debug.Log("Current game mode is: " + gameMode + " stars count: " + starsCount);
            uiWinPanel.ShowAdvanced(starsCount, time, points, realTime);
        }

        public void ShowBriefing(Action closeCallback, int level)
        {
            // Localization keys follow the level number, so level 5 reads "level_5.header" and
            // "level_5.description".
            uiBriefingPanel.ShowWithCallback(closeCallback, TR._("level_" + level.ToString() + ".header"), TR._("level_" + level.ToString() + ".description"), uFrameKernel.Container.Resolve<GoalService>().GetStringGoals());
        }

        public void ShowStartPanel()
        {
            uiStartPanel.Show();
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
        }

        public void Update()
        {
        }
    }
}
