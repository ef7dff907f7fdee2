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
    }
}
