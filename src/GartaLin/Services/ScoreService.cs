using GartaLin.Classes;
using UniRx;
using uFrame.Kernel;

namespace GartaLin.Services
{
    /// <summary>Points earned in the level (a finished task, a score star).</summary>
    public class PushScoreCmd
    {
        public int score;
    }

    /// <summary>A level's result: published when the level is won (or skipped with zeros).</summary>
    public class ScoreData
    {
        public int starsCount;
        public int time;
        public int pointsCount;
    }

    /// <summary>
    /// The level results: totals the points pushed during the level and keeps each level's best
    /// time, stars and points in the current profile under the keys below.
    /// </summary>
    public class ScoreService : SystemServiceMonoBehavior
    {
        private int score;

        public static string GetKeyBestTimeRecord(int level)
        {
            return "best_time_" + level;
        }

        public static string GetKeyBestStarsRecord(int level)
        {
            return "best_stars_" + level;
        }

        public static string GetKeyBestPointsRecord(int level)
        {
            return "best_points_" + level;
        }

        public override void Setup()
        {
            base.Setup();

            this.OnEvent<PushScoreCmd>().Subscribe(x => score += x.score);
            this.OnEvent<ScoreData>().Subscribe(x =>
            {
                var profile = UserProfileManager.GetInstance().GetCurrentProfile(true);
                KeepBest(profile, uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel, x);
            });
        }

        /// <summary>The points pushed since the level started.</summary>
        public int GetScore()
        {
            return score;
        }

        /// <summary>
        /// Stores the result where it beats the kept one: more stars, more points, a shorter time (a
        /// time of 0 is no time). The points key is always written, so the level counts as passed.
        /// </summary>
        public static void KeepBest(UserProfile profile, int level, ScoreData result)
        {
            string starsKey = profile.MODE_PREFIX(GetKeyBestStarsRecord(level));
            string pointsKey = profile.MODE_PREFIX(GetKeyBestPointsRecord(level));
            string timeKey = profile.MODE_PREFIX(GetKeyBestTimeRecord(level));

            if (!profile.storage.ContainsKey(starsKey) || profile.GetStars(level) < result.starsCount)
            {
                profile.storage[starsKey] = result.starsCount;
            }
            if (!profile.storage.ContainsKey(pointsKey) || profile.GetScore(level) < result.pointsCount)
            {
                profile.storage[pointsKey] = result.pointsCount;
            }
            if (result.time > 0 && (profile.GetTime(level) <= 0 || result.time < profile.GetTime(level)))
            {
                profile.storage[timeKey] = result.time;
            }
        }
    }
}
