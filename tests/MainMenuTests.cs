/*
 * Drives the main menu with scripted commands (wait, set, click, show, tap) and checks the scene
 * dumps, the log, the audio mixer and the stored values that profiles, difficulty modes, options
 * and language leave behind. Most tests run a script on a Player, then read the saved state back
 * through Saved. Several then run a second script on the same player to confirm the state was
 * kept. The last three tests call UserProfileManager and OptionsManager directly, without the
 * menu.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine;
using Xunit;

/// <summary>Profiles, difficulty, options, language and saving from the main menu (J07-J11), then the rules they rest on.</summary>
public class MainMenuTests : GameTest
{
    /// <summary>
    /// Shared opening for most scripts: after the wait it names a profile Anna and confirms it, so
    /// the menu has a current profile before any other step.
    /// </summary>
    const string Anna = "wait 10; set Canvas/ProfileCreateWindow/window/Name Anna; click Canvas/ProfileCreateWindow/window/Ok; ";
    /// <summary>
    /// Path prefix for the options window controls; each script appends a control name such as
    /// Music or Apply.
    /// </summary>
    const string W = "Canvas/OptionsWindow/window/";
    [Fact]
    public void J07_ProfilesAreCreatedSelectedRemovedAndKept()
    {
        using var player = new Player();
        // The steps, in order: confirm with an empty name, create Anna, create Bob from the select
        // window, pick list entry 0 (Anna), then remove entry 1 (Bob).
        string[] shows = Shows(Run(player, "wait 10; click Canvas/ProfileCreateWindow/window/Ok; show Canvas/ProfileCreateWindow; "
            + "set Canvas/ProfileCreateWindow/window/Name Anna; click Canvas/ProfileCreateWindow/window/Ok; click Canvas/ProfileDisplay/Change; "
            + "click Canvas/ProfileSelectWindow/New; set Canvas/ProfileCreateWindow/window/Name Bob; click Canvas/ProfileCreateWindow/window/Ok; show Canvas/ProfileDisplay; "
            + "click Canvas/ProfileDisplay/Change; click Canvas/ProfileSelectWindow/list/0; show Canvas/ProfileDisplay; "
            + "click Canvas/ProfileDisplay/Change; click Canvas/ProfileSelectWindow/list/1/Remove; show Canvas/ProfileSelectWindow/list"));
        Assert.Contains("ProfileCreateWindow (0, 0)", shows[1]); // an empty name makes no profile: the window stays
        Assert.Contains("\"Welcome, Bob!\"", shows[2]);
        Assert.Contains("\"Welcome, Anna!\"", shows[3]);
        // The "> " prefix marks the current entry in the profile list.
        Assert.Contains("\"> Anna\"", shows[4]);
        Assert.DoesNotContain("Bob", shows[4]);
        // A second run on the same player still greets Anna and opens no create window.
        string again = Run(player, "wait 10; show Canvas");
        Assert.Contains("\"Welcome, Anna!\"", again);
        Assert.DoesNotContain("ProfileCreateWindow", again);
    }

    [Fact]
    public void J08_TheProfileKeepsTheModeAndTheButtonShowsIt()
    {
        using var player = new Player();
        string[] shows = Shows(Run(player, Anna + "click Canvas/Menu/Difficulty; click Canvas/ModeSelectWindow/window/Relax; show Canvas/Menu/Difficulty; "
            + "click Canvas/Menu/Difficulty; click Canvas/ModeSelectWindow/window/SuperHard; show Canvas/Menu/Difficulty"));
        // The pattern needs the mode's enum name first and the button's label after it.
        Assert.Matches("RELAX .*\"Relax\"", shows[1]);
        Assert.Matches("SUPERHARD .*\"Super hard\"", shows[2]);
        Assert.Equal(eGameMode.SUPERHARD, Saved(player).GetCurrentProfile(false).GetGameMode());
        Assert.Matches("SUPERHARD .*\"Super hard\"", Run(player, "wait 10; show Canvas/Menu/Difficulty"));
    }

    [Fact]
    public void J09_ApplySavesTheOptionsAndDiscardRestoresThem()
    {
        // The Apply log line the test expects, with every option set by the script.
        const string Values = "OptionsApply {MusicVolume=30, SFXVolume=50, Fullscreen=False, Tutorial=False, SoundEnabled=False, SystemCursor=True}";
        using var player = new Player();
        string log = Run(player, Anna + "click Canvas/Menu/Options; set " + W + "Music 30; set " + W + "SFX 50; set " + W + "Sound false; "
            + "set " + W + "Tutorial false; set " + W + "SystemCursor true; set " + W + "Fullscreen false; click " + W + "Apply; "
            + "click Canvas/Menu/Options; set " + W + "Music 90; set " + W + "Tutorial true; click " + W + "Discard; click Canvas/Menu/Options; click " + W + "Apply");
        // Moving the music slider is logged at once, even though Discard later undoes that change.
        Assert.Contains("Change music volume: 90", log);
        // Exactly two matches: the first Apply, and the Apply after Discard. The second match
        // shows that Discard dropped Music 90 and Tutorial true.
        Assert.Equal(2, Regex.Matches(log, Regex.Escape(Values)).Count);
        Saved(player);
        Assert.Equal((50f, false), (UserProfileManager.GetStorageFloat("sfx_volume"), UserProfileManager.GetStorageBool("Fullscreen")));
        string again = Run(player, "wait 10; click Canvas/Menu/Options; click " + W + "Apply");
        Assert.Contains("Load saved options!", again);
        Assert.Contains(Values, again);
    }

    [Fact]
    public void J09_SlidersAndTheSoundToggleMoveTheMixerLive()
    {
        // Runs each command by itself on the splash scene without a Player, so the mixer can be
        // read between commands.
        Engine.LoadScene("splash");
        foreach (string line in (Anna + "click Canvas/Menu/Options; set " + W + "Music 60; set " + W + "SFX 20").Split("; "))
            Program.Run(line);
        // Slider 60 gives -20 dB and slider 20 gives -40 dB, the same points as 0.6 and 0.2 in the
        // PreprocessVolume table below.
        Assert.Equal((-20f, -40f), Mixer());
        Program.Run("tap " + W + "SFX"); // a released slider plays the test sound at its volume
        SoundManager.GetInstance().testMixer.audioMixer.GetFloat("TestVolume", out float test);
        Assert.Equal(-40f, (float)Math.Round(test, 3));
        // Counts the sources before sixteen taps. Each tap is followed by a wait of just over a
        // second, so every test sound has time to finish.
        int sources = UnityEngine.Object.FindObjectsOfType<AudioSource>().Length;
        for (int i = 0; i < 16; i++) { Program.Run("tap " + W + "SFX"); Program.Run("wait 1.1"); }
        Assert.Equal(sources, UnityEngine.Object.FindObjectsOfType<AudioSource>().Length); // each test sound went back to the pool
        Program.Run("set " + W + "Sound false");
        // With sound off, both channels sit at -80 dB, the value the mapping gives for 0. Turning
        // sound back on restores the slider levels.
        Assert.Equal((-80f, -80f), Mixer());
        Program.Run("set " + W + "Sound true");
        Assert.Equal((-20f, -40f), Mixer());
    }

    /// <summary>
    /// Reads both exposed mixer levels and rounds them to three decimals, so tiny float differences
    /// cannot fail the equality checks.
    /// </summary>
    static (float, float) Mixer()
    {
        var mixer = SoundManager.GetInstance().sfxMixer.audioMixer;
        mixer.GetFloat("MusicVolume", out float music);
        mixer.GetFloat("SFXVolume", out float sfx);
        return ((float)Math.Round(music, 3), (float)Math.Round(sfx, 3));
    }

    [Fact]
    public void J10_ALanguageTranslatesEveryLabelAndIsKept()
    {
        using var player = new Player();
        // Opening and discarding the options first means the options window is hidden when the
        // language changes to ru.
        string[] shows = Shows(Run(player, Anna + "click Canvas/Menu/Options; click " + W + "Discard; click Canvas/LanguageButton; "
            + "click Canvas/SelectLanguageWindow/window/ru; show Canvas; click Canvas/Menu/Options; wait 0.5; show Canvas/OptionsWindow"));
        Assert.Contains("\"Добро пожаловать, Anna!\"", shows[1]);
        Assert.Contains("\"Играть\"", shows[1]);
        Assert.Matches("LanguageButton .*\n.*\"Русский\"", shows[1]);
        Assert.Contains("\"Музыка\"", shows[2]); // a label of a window that was hidden at the change
        // The first dump of this second run is still in Russian. Only after en is picked does the
        // menu read "Options".
        string again = Run(player, "wait 10; show Canvas; click Canvas/LanguageButton; click Canvas/SelectLanguageWindow/window/en; show Canvas/Menu");
        Assert.Contains("\"Настройки\"", Shows(again)[1]);
        Assert.Contains("\"Options\"", Shows(again)[2]);
    }

    [Fact]
    public void J11_ANewManagerReadsBackProgressAndSettings()
    {
        using var player = new Player();
        Run(player, Anna + "click Canvas/ProfileDisplay/Change; click Canvas/ProfileSelectWindow/New; set Canvas/ProfileCreateWindow/window/Name Bob; "
            + "click Canvas/ProfileCreateWindow/window/Ok; click Canvas/Menu/Difficulty; click Canvas/ModeSelectWindow/window/Relax; "
            + "click Canvas/Menu/Options; set " + W + "Music 40; click " + W + "Apply; click Canvas/Menu/Play; wait 3");
        // Anna was created first and Bob second, so the list keeps creation order, and Bob stays
        // current.
        UserProfileManager saved = Saved(player);
        Assert.Equal(new[] { "Anna", "Bob" }, Array.ConvertAll(saved.profiles, p => p.name));
        UserProfile bob = saved.GetCurrentProfile(false);
        Assert.Equal(("Bob", eGameMode.RELAX, true), (bob.name, bob.GetGameMode(), bob.GetStorageBool("played")));
        Assert.Equal(40f, UserProfileManager.GetStorageFloat("music_volume"));

        // A saved profile or the settings cut short: that profile starts afresh, the settings from none.
        foreach (string key in new[] { "Bob/profile.dat", "settings.dat" }) PlayerPrefs.SetString(key, PlayerPrefs.GetString(key).Substring(0, 8));
        // A fresh manager parses the cut strings from PlayerPrefs.
        saved = new UserProfileManager();
        Assert.Equal(new[] { "Anna", "Bob" }, Array.ConvertAll(saved.profiles, p => p.name));
        // With Bob's data unreadable, Anna is current again. Bob stays in the list but no longer
        // has the played flag.
        Assert.Equal(("Anna", false), (saved.GetCurrentProfile(false).name, saved.GetProfile("Bob").GetStorageBool("played")));
        // The cut settings give 0, not the 76.1 default that a new profile writes.
        Assert.Equal(0f, UserProfileManager.GetStorageFloat("music_volume"));
    }

    [Fact]
    public void PreprocessVolumeMapsTheSliderToDecibels()
    {
        // Worked points of the slider-to-decibel mapping. It is not linear: 0.1 already gives -60,
        // while 0.6 gives -20.
        Assert.Equal(new[] { -80f, -60f, -40f, -20f, 0f },
            Array.ConvertAll(new[] { 0f, 0.1f, 0.2f, 0.6f, 1f }, v => (float)Math.Round(OptionsManager.PreprocessVolume(v), 3)));
    }

    [Fact]
    public void TheFirstProfileIsCurrentWhileNoneIsSelected()
    {
        var manager = UserProfileManager.GetInstance();
        // Before any profile exists, the false variant returns null.
        Assert.Null(manager.GetCurrentProfile(false));
        manager.CreateProfile("Anna");
        manager.CreateProfile("Bob");
        Assert.Equal(("Anna", 0), (manager.GetCurrentProfile(false).name, manager.GetCurrentProfileIndex()));
        // "BOB" finds Bob, so the lookup ignores case.
        manager.SelectProfile(manager.GetProfile("BOB"));
        Assert.Equal(("Bob", 1), (manager.GetCurrentProfile(false).name, manager.GetCurrentProfileIndex()));
        // Removing the selected profile makes the first remaining one current.
        manager.RemoveProfile(1);
        Assert.Equal("Anna", manager.GetCurrentProfile(false).name);
        manager.RemoveProfile(0);
        // With no profiles left, the true variant still returns a profile, named "test".
        Assert.Equal("test", manager.GetCurrentProfile(true).name);
    }

    [Fact]
    public void ANewProfileSetsTheDefaultSettings()
    {
        UserProfileManager.GetInstance().CreateProfile("Anna");
        // Creating a profile writes these defaults: both volumes at 76.1 and the three flags true.
        Assert.Equal((76.1f, 76.1f, true, true, true), (UserProfileManager.GetStorageFloat("music_volume"), UserProfileManager.GetStorageFloat("sfx_volume"),
            UserProfileManager.GetStorageBool("tutorial"), UserProfileManager.GetStorageBool("Fullscreen"), UserProfileManager.GetStorageBool("sound_enabled")));
    }
}
