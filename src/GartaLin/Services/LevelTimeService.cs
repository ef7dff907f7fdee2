using GartaLin.Classes;
using GartaLin.Components;
using UniRx;
using uFrame.Kernel;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Services
{
    /// <summary>
    /// The level clock. It runs from LevelGameStart to LevelGameWin while no window holds the input
    /// (FREEZE_TIME stops it but not the real time). The level's section gives, per game mode, the
    /// times up to which 3, 2 and 1 stars are kept (startime_<mode>_0..2; none in RELAX); past the
    /// last one the level is lost: LevelGameLose and the lose panel, and play goes on without stars.
    /// A level may also have a day ("daytime" seconds) that runs down; when it is over, DayLeftEvent
    /// and the level is lost the same way. Time stars take seconds off the clock, day-time stars
    /// lengthen the day.
    /// </summary>
    public class LevelTimeService : SystemServiceMonoBehavior
    {
        public const int c_points_per_second = 10;

        public GameObject panel;
        public Text timeText;
        public Text scoreText;
        public GameObject dayPanel;
        public Text dayTimeText;
        public GameObject[] stars = new GameObject[0];

        [Inject] public InputService inputService;
        [Inject] public ScoreService scoreService;

        private int[] starTimes = new int[0];
        private float dayLength;
        private float dayLeft;

        private float levelTime;
        private float realTime;
        private float fullTime;

        private bool isStarted;
        private bool isFinished;
        private bool isFrozen;
        private bool isLost;

        public override void Setup()
        {
            base.Setup();

            this.OnEvent<LevelGameStart>().Subscribe(x => isStarted = true);
            this.OnEvent<LevelGameWin>().Subscribe(x => isFinished = true);
            this.OnEvent<PushLevelTimeCmd>().Subscribe(x => levelTime = Mathf.Max(0f, levelTime - x.time));
            this.OnEvent<PushDayTimeCmd>().Subscribe(x => dayLeft += x.time);
            this.OnEvent<OnSpellStartedEvent>().Where(x => x.spellType == eSpellType.FREEZE_TIME).Subscribe(x => isFrozen = true);
            this.OnEvent<OnSpellStoppedEvent>().Where(x => x.spellType == eSpellType.FREEZE_TIME).Subscribe(x => isFrozen = false);
            this.OnEvent<GetUIPositionCmd>().Subscribe(x =>
            {
                Transform element = null;
                switch (x.elementType)
                {
                    case GetUIPositionCmd.eElementType.LEVELTIME:
                        element = timeText != null ? timeText.transform : null;
                        break;
                    case GetUIPositionCmd.eElementType.DAYTIME:
                        element = dayTimeText != null ? dayTimeText.transform : null;
                        break;
                    case GetUIPositionCmd.eElementType.SCORE:
                        element = scoreText != null ? scoreText.transform : null;
                        break;
                }
                if (element != null)
                {
                    x.result = element.position;
                }
            });
        }

        public override void Loaded()
        {
            base.Loaded();

            IniSectionAccessor levelConfig = uFrameKernel.Container.Resolve<LevelSettingsService>().levelConfig;
            eGameMode gameMode = uFrameKernel.Container.Resolve<LevelRuleController>().GetGameMode();
            if (gameMode == eGameMode.UNKNOWN)
            {
                gameMode = eGameMode.CHALLENGE;
            }
            if (levelConfig != null)
            {
                if (gameMode != eGameMode.RELAX)
                {
                    starTimes = levelConfig.GetIntArray("startime_" + gameMode.ToString().ToLower()) ?? new int[0];
                }
                dayLength = levelConfig.GetFloat("daytime", 0f);
            }
            dayLeft = dayLength;
            if (dayPanel != null)
            {
                dayPanel.SetActive(HasDayTime());
            }
            Refresh();
        }

        /// <summary>True while the level is played: started, not over, no window on top.</summary>
        public bool IsRunning()
        {
            return isStarted && !isFinished && inputService != null && inputService.GetCurrentFrame() == null;
        }

        /// <summary>The level keeps stars by time (not in RELAX).</summary>
        public bool HasStarTime()
        {
            return starTimes.Length > 0;
        }

        /// <summary>The level has a day that runs down.</summary>
        public bool HasDayTime()
        {
            return dayLength > 0f;
        }

        /// <summary>The stars the clock still gives; none once the level is lost.</summary>
        public int GetStarsCount()
        {
            if (isLost)
            {
                return 0;
            }
            int count = 0;
            for (int i = 0; i < starTimes.Length && count < 3; i++)
            {
                if (GetLevelTime() <= starTimes[i])
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>The level clock in seconds: the played time less the bonus time.</summary>
        public int GetLevelTime()
        {
            return (int)levelTime;
        }

        /// <summary>The played time in seconds, without bonuses or freezes.</summary>
        public int GetLevelRealTime()
        {
            return (int)realTime;
        }

        /// <summary>The time since the start, pauses included (debug status line).</summary>
        public string GetFullTimePlay()
        {
            return UILeaderboardWindow.FormatTime((int)fullTime);
        }

        /// <summary>Points for the seconds left before the last star is lost.</summary>
        public int GetTimePoints()
        {
            if (starTimes.Length == 0 || isLost)
            {
                return 0;
            }
            return Mathf.Max(0, starTimes[starTimes.Length - 1] - GetLevelTime()) * c_points_per_second;
        }

        public int GetResourcesPoints()
        {
            return scoreService != null ? scoreService.GetScore() : 0;
        }

        public int GetAllPoints()
        {
            return GetTimePoints() + GetResourcesPoints();
        }

        public void ShowPanel()
        {
            if (panel != null)
            {
                panel.SetActive(true);
            }
        }

        public void HidePanel()
        {
            if (panel != null)
            {
                panel.SetActive(false);
            }
        }

        public void Update()
        {
            if (!uFrameKernel.IsKernelLoaded)
            {
                return;
            }
            if (isStarted && !isFinished)
            {
                fullTime += Time.deltaTime;
            }
            if (IsRunning())
            {
                realTime += Time.deltaTime;
                if (!isFrozen)
                {
                    levelTime += Time.deltaTime;
                    if (HasDayTime())
                    {
                        dayLeft -= Time.deltaTime;
                    }
                }
                if (!isLost && HasDayTime() && dayLeft <= 0f)
                {
                    dayLeft = 0f;
                    Publish(new DayLeftEvent());
                    Lose();
                }
                if (!isLost && HasStarTime() && GetStarsCount() == 0)
                {
                    Lose();
                }
            }
            Refresh();
        }

        private void Lose()
        {
            isLost = true;
            Publish(new LevelGameLose());
            var rules = uFrameKernel.Container.Resolve<LevelRuleController>();
            if (rules != null && rules.uiLosePanel != null)
            {
                rules.uiLosePanel.Show();
            }
        }

        private void Refresh()
        {
            SetText(timeText, UILeaderboardWindow.FormatTime(GetLevelTime()));
            SetText(scoreText, GetResourcesPoints().ToString());
            SetText(dayTimeText, UILeaderboardWindow.FormatTime(Mathf.CeilToInt(Mathf.Max(0f, dayLeft))));
            int count = GetStarsCount();
            for (int i = 0; i < stars.Length; i++)
            {
                if (stars[i] != null && stars[i].activeSelf != (i < count))
                {
                    stars[i].SetActive(i < count);
                }
            }
        }

        private static void SetText(Text text, string value)
        {
            if (text != null && text.text != value)
            {
                text.text = value;
            }
        }
    }
}
