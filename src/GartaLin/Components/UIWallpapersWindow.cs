/*
 * Registers itself as the instance in Awake and starts hidden; everything else comes from
 * BaseWindow.
 */
namespace GartaLin.Components
{
    /// <summary>The main menu's wallpapers window.</summary>
    public class UIWallpapersWindow : BaseWindow
    {
        public static UIWallpapersWindow instance;

        public override void Awake()
        {
            instance = this;
            base.Awake();
            gameObject.SetActive(false);
        }
    }
}
