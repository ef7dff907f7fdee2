using GartaLin.Services;

namespace GartaLin.Components
{
    /// <summary>The world map: names the map scene and the scene that follows a won level.</summary>
    public class UIGlobalMapWindow : BaseWindow
    {
        public static string GetMapScene()
        {
            return "globalmap";
        }

        public static string GetNextSceneAfterLevel(int level)
        {
            return GetMapScene();
        }

        /// <summary>The map's jigsaw button: opens the first puzzle, which returns to the map.</summary>
        public void OpenPuzzle()
        {
            PreloaderService.instance.LoadScene("puzzle_0", true);
        }
    }
}
