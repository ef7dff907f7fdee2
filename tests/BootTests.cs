/*
 * Drives a scripted Player through the splash, the preloader and the main menu, and checks the
 * text log that each Run returns: the scenes loaded, the objects a "show" lists with their
 * positions and text, and calls such as Application.Quit. A second Run on the same player
 * continues the same session, and the splash and first-play tests rely on that.
 */
using Xunit;

/// <summary>The start: splash, preloader, main menu, and the menu's navigation (J01-J05).</summary>
public class BootTests
{
    [Fact]
    public void SplashFadesThenLoadsInit()
    {
        using var player = new Player();
        string log = player.Run("wait 2\nshow Canvas/splash\nwait 2");
        Assert.Contains("Load Splash Texture: splash/blank.png", log);
        Assert.Contains("splash (0, 0)", log);
        // After only 4 s the init scene must not be loaded yet. The next Run's 6 s bring the total
        // to 10 s, and by then it must be.
        Assert.DoesNotContain("Load scene init", log);
        Assert.Contains("Load scene init", player.Run("wait 6"));
    }

    [Fact]
    public void PreloaderAppliesOptionsAndLoadsMainMenuWithAHint()
    {
        using var player = new Player();
        string log = player.Run("wait 5.5\nshow Preloader");
        Assert.Contains("Reset options", log);
        Assert.Contains("Load scene mainmenu", log);
        Assert.Matches("preloader-hint .* \"[^\"]+\"", log);
    }

    [Fact]
    public void SceneChangeFadesFillsTheBarAndEndsWithTheNewScene()
    {
        using var player = new Player();
        string log = player.Run("wait 11\nset Canvas/ProfileCreateWindow/window/Name Anna\nclick Canvas/ProfileCreateWindow/window/Ok\n"
            + "click Canvas/Menu/Credits\nwait 0.2\nshow Preloader\nwait 4\nshow");
        Assert.Contains("preloader-fade", log);
        Assert.Contains("Load scene titles", log);
        // Only the log after the last mention of the titles scene is searched, so the preloader
        // panel seen during the change is not counted. The assert above ensures that this text
        // exists.
        Assert.DoesNotContain("preloader-panel", log.Substring(log.LastIndexOf("scene titles")));
    }

    [Fact]
    public void FirstPlayGoesToTheComicThenPlayLeadsToThePurchaseScene()
    {
        using var player = new Player();
        string first = player.Run("wait 11\nshow Canvas/ProfileCreateWindow\nset Canvas/ProfileCreateWindow/window/Name Anna\n"
            + "click Canvas/ProfileCreateWindow/window/Ok\nclick Canvas/Menu/Play\nwait 5\nshow");
        Assert.Contains("ProfileCreateWindow (0, 0)", first);
        Assert.Contains("Load scene globalmap", first);
        Assert.Contains("scene comics1", first);
        // The profile already exists on this player, so Play now leads to the purchase scene
        // instead of the map.
        string later = player.Run("wait 11\nclick Canvas/Menu/Play\nwait 5");
        Assert.Contains("Load scene appsell", later);
        Assert.DoesNotContain("Load scene globalmap", later);
    }

    [Fact]
    public void ExitAsksFirstAndQuitsOnlyOnOk()
    {
        using var player = new Player();
        string log = player.Run("wait 11\nset Canvas/ProfileCreateWindow/window/Name Anna\nclick Canvas/ProfileCreateWindow/window/Ok\n"
            + "click Canvas/Menu/Exit\nwait 0.5\nshow Canvas/PromptWindow\nclick Canvas/PromptWindow/window/Cancel\nclick Canvas/Menu/Wallpapers\nwait 0.5\n"
            + "show Canvas/WallpapersWindow\nclick Canvas/WallpapersWindow/window/Close\nclick Canvas/Menu/Exit\nclick Canvas/PromptWindow/window/Ok\nshow");
        Assert.Contains("\"Do you really want to quit the game?\"", log);
        Assert.Contains("WallpapersWindow (0, 0)", log);
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "Application.Quit"));
        // After the quit, the last show lists no scene. Assert.Single above ensures that IndexOf
        // finds the quit.
        Assert.DoesNotContain("> show\nscene", log.Substring(log.IndexOf("Application.Quit")));
    }
}
