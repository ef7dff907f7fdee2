using System.Collections.Generic;
using GartaLin.Classes;

namespace GartaLin.Components
{
    /// <summary>
    /// The leaderboard of a level: the kept results of the profiles on this machine, best points
    /// first (then the shorter time), the current profile's row marked.
    /// </summary>
    public class UILeaderboardWindow : BaseWindow
    {
        public const int c_min_rows = 5;

        public struct sScoreRecord
        {
            public string profile;
            public int time;
            public int score;
            public bool current;
        }

        /// <summary>The rows for a level, padded with blank rows up to five.</summary>
        public static sScoreRecord[] GetScoreBoard(int level)
        {
            var manager = UserProfileManager.GetInstance();
            var currentProfile = manager.GetCurrentProfile(false);
            var records = new List<sScoreRecord>();

            foreach (var profile in manager.profiles)
            {
                if (profile != null && profile.IsLevelPassed(level))
                {
                    records.Add(new sScoreRecord
                    {
                        profile = profile.name,
                        time = profile.GetTime(level),
                        score = profile.GetScore(level),
                        current = profile == currentProfile
                    });
                }
            }

            records.Sort((a, b) => a.score != b.score ? b.score.CompareTo(a.score) : a.time.CompareTo(b.time));

            while (records.Count < c_min_rows)
            {
                records.Add(new sScoreRecord { profile = string.Empty });
            }

            return records.ToArray();
        }

        public static string FormatTime(int time)
        {
            return string.Format("{0:00}:{1:00}", time / 60, time % 60);
        }
    }
}
