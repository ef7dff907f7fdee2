/*
 * End-of-level result window. ShowAdvanced publishes the score, unlocks the next level in the
 * saved profile and reports completion to analytics, Facebook and Adjust. It then fills in the
 * time text and shows the window. Two coroutines run side by side: one reveals stars and counts up
 * the point totals, the other fades in a black backdrop. Puzzle pieces are shown according to the
 * profile. The exit and restart buttons load the next map scene or reload the current level
 * through PreloaderService.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Services;
using uFrame.IOC;
using uFrame.Kernel;
using UnityEngine;
using UnityEngine.UI;
using uFrame.Pooling;

namespace GartaLin.Components
{
	public class UIWinPanel : BaseWindow
	{
        private InputService inputService;

		public Text currentTimeText;
        public Text bestTimeText;
        public Text bestResourcesText;
        public Text allPointsText;
        public Image[] stars;
        
        public GameObject[] puzzleObjects;

        /// <summary>
        /// All stars start hidden; WinPanelShow reveals as many as were earned.
        /// </summary>
        public override void Awake()
		{
            base.Awake();
            for( int i = 0 ; i < this.stars.Length ; i++ )
            {
                this.stars[i].gameObject.SetActive( false );
            }
		}

		public override void KernelLoaded()
		{
		    base.KernelLoaded();
			inputService = uFrameKernel.Container.Resolve<InputService>();
		    gameObject.SetActive( false );
        }

		public override void Show()
		{
			gameObject.SetActive( true );
            group.alpha = 0f;
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "onupdate", "OnAlphaUpdate", "time", 0.2f));
            group.interactable = true;
            group.blocksRaycasts = true;
            this.inputService.Push("ui-win-panel");
        }

        /// <summary>
        /// E.g. 125 gives "02:05"; minutes are not capped, so 6000 gives "100:00".
        /// </summary>
        public string FormatTime( int time )
        {
            var mins    = (time / 60).ToString();
            var sec     = (time % 60).ToString();
            while( mins.Length < 2 )
                mins    = "0" + mins;
            while( sec.Length < 2 )
                sec     = "0" + sec;

            return string.Format( "{0}:{1}", mins, sec );
        }

        /// <summary>
        /// time goes to the score and analytics; realTime is what is shown on screen.
        /// </summary>
        public void ShowAdvanced( int starCount, int time, int points, int realTime )
        {
            int currentLevel = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;

            Publish(new ScoreData() {starsCount = starCount, time = time, pointsCount = points});
            // save level complete
            var profile = UserProfileManager.GetInstance().GetCurrentProfile(true);
            // The profile is saved before any reporting, so the unlock persists even if later
            // steps fail.
            int nextLevelId = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel + 1;
            // Completing level 39 unlocks level 44, not 40.
            if (nextLevelId == 40) nextLevelId = 44;
            profile.storage[profile.MODE_PREFIX(Assets.Game.Components.UILevelMapAdvancedButton.GetLevelKey(nextLevelId))] = true;
            UserProfileManager.GetInstance().Save();

            Publish(new SendAnalyticsEvent() { 
                                                        name = "LevelCompleted", 
                                                        parameters = new Dictionary<string, object> {
                                                            {"level", currentLevel.ToString()},
                                                            {"stars", starCount},
                                                            {"time", time},
                                                        }
                                                });
            FB.LogAppEvent(
                "LevelCompleted",
                parameters: new Dictionary<string, object>() {{"level", currentLevel}}
            );

            // Milestone levels get an extra event named after the level, e.g. "LevelCompleted_19".
            if (currentLevel == 0 || currentLevel == 9 || currentLevel == 19 || currentLevel == 29 
                || currentLevel == 39 || currentLevel == 53)
            {
                Publish(new SendAnalyticsEvent()
                {
                    name = "LevelCompleted_" + currentLevel
                });

                // Only levels 0 and 9 reach this branch, so those are the only indexes used into
                // the array.
                if (currentLevel < 10) {
                    string[] adjustEventTokens = {"ADJUST_EVENT_TOKEN_0", "ADJUST_EVENT_TOKEN_1", "ADJUST_EVENT_TOKEN_2", "ADJUST_EVENT_TOKEN_3", "ADJUST_EVENT_TOKEN_4", "ADJUST_EVENT_TOKEN_5", "ADJUST_EVENT_TOKEN_6", "ADJUST_EVENT_TOKEN_7", "ADJUST_EVENT_TOKEN_8", "ADJUST_EVENT_TOKEN_9" };
                
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent(adjustEventTokens[currentLevel]));
                    
                }
                else
                {
                    if (currentLevel == 53)
                    {
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_TOKEN_53"));
                    }
                }
            }

            string currentTime = this.FormatTime( realTime );
            this.currentTimeText.text = Utils.Template._( TR._("ui.winpanel.currenttimetext"), new Dictionary<string, string>() { { "time", currentTime } } );

            Show();
            // Both coroutines start together, so the count-up runs while the backdrop is still
            // fading in.
            this.StartCoroutine(this.WinPanelShow( starCount, uFrameKernel.Container.Resolve<LevelTimeService>().GetTimePoints(), uFrameKernel.Container.Resolve<LevelTimeService>().GetResourcesPoints() ) );
            this.StartCoroutine(this._BlackFade());

            for (int i = 0; i < puzzleObjects.Length; i++)
            {
                // && binds tighter than ||, so this means levels 40 to 44, or level 54; those
                // levels show no puzzle pieces.
                if (currentLevel >= 40 && currentLevel <= 44 || currentLevel == 54)
                {
                    puzzleObjects[i].SetActive(false);
                }
                else {
                    // Every puzzle object shows the same state: whether this level's piece is
                    // collected.
                    var puzzleId = PuzzlePartEntity.GetPartId(currentLevel);
                    puzzleObjects[i].SetActive(profile.IsPuzzleCollected(puzzleId));
                }
            }
        }

        private IEnumerator _BlackFade()
        {
            // Needs a child named "black-panel"; at half a unit per second the fade takes about
            // two seconds.
            var blackPanel = transform.Find("black-panel").GetComponent<CanvasGroup>();
            blackPanel.alpha = 0;

            while (blackPanel.alpha < 1)
            {
                blackPanel.alpha += Time.deltaTime * 0.5f;
                yield return null;
            }
        }

        public void Leaderboard ()
        {
            UISimpleLeaderboardWindow.instance.Show();
        }

        /// <summary>
        /// Stars appear 0.3 seconds apart, so starCount must not exceed the stars array. Each total
        /// then counts up by 10 per frame and is clamped to its target, e.g. 25 shows 10, 20, 25.
        /// </summary>
        private IEnumerator WinPanelShow( int starCount, int timePoints, int resourcePoints )
        {
            int tSpeed = 10;

            for( int i = 0 ; i < starCount ; i++ )
            {
                SoundManager.GetInstance().PlaySound("star_show");
                this.stars[i].gameObject.SetActive( true );
                yield return new WaitForSeconds(0.3f);
            }
            int timePointsLocal = 0;
            while( timePointsLocal != timePoints )
            {
                timePointsLocal += tSpeed;
                timePointsLocal = Mathf.Clamp( timePointsLocal, 0, timePoints );
                this.bestTimeText.text = timePointsLocal.ToString();
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSeconds(1.0f);
            int resourcePointsLocal = 0;
            while( resourcePointsLocal != resourcePoints )
            {
                resourcePointsLocal += tSpeed;
                resourcePointsLocal = Mathf.Clamp( resourcePointsLocal, 0, resourcePoints );
                this.bestResourcesText.text = resourcePointsLocal.ToString();
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSeconds(1.0f);
            int allPointsLocal = 0;
            while( allPointsLocal != ( resourcePoints + timePoints ) )
            {
                allPointsLocal += tSpeed;
                allPointsLocal = Mathf.Clamp( allPointsLocal, 0, ( resourcePoints + timePoints ) );
                this.allPointsText.text = allPointsLocal.ToString();
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Pops the input context pushed in Show.
        /// </summary>
        public override void Hide()
		{
            base.Hide();
            this.inputService.Pop();
		}

        public void ExitMap()
        {
            if (PreloaderService.instance != null)
            {
                int currentLevel = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;
                // The map is flagged to move forward before the next scene loads.
                UserProfileManager.GetInstance().GetCurrentProfile(true).SetMoveMapForward(true);

                PreloaderService.instance.LoadScene(UIGlobalMapWindow.GetNextSceneAfterLevel(currentLevel), true);
            }
        }

        public void Restart()
        {
            if (PreloaderService.instance != null)
            {
                // Reloads the current level by its scene name, e.g. level 7 loads "level7".
                PreloaderService.instance.LoadScene(string.Format("level{0}", uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel), true);
            }
        }

		public void Update ()
		{
		}
	}
}
