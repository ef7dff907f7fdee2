using uFrame.Kernel;

namespace GartaLin.Services
{
    /// <summary>The level results: the profile keys of the best time, stars and points of a level.</summary>
    public class ScoreService : SystemServiceMonoBehavior
    {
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
    }
}
