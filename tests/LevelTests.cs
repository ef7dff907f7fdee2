/*
 * Drives level1 through the game's command scripts, from the map or a booted level, and checks the
 * text of the resulting log, then calls the briefing panel, the options window and the input
 * service directly. The last test builds a bare kernel whose only service is an InputService, and
 * resets the engine before and after it so nothing else publishes or hears its events.
 */
using System.Collections.Generic;
using GartaLin;
using GartaLin.Components;
using uFrame.Kernel;
using UnityEngine;
using Xunit;

/// <summary>A level from the map: the kernel starts it, briefing, start panel, pause menu (J06, J12, J31).</summary>
public class LevelTests : GameTest
{
    /// <summary>
    /// Closes only the two windows that come up before play; each test adds the "tap 0 0" that
    /// actually starts the level.
    /// </summary>
    const string Start = "wait 4; click Kernel/UICanvas/Core/ui-briefing-panel/main_container/close; wait 1; "
        + "click Kernel/UICanvas/ui-spell-panel/spell-tutorial-window/close; wait 1; ";

    [Fact]
    public void AnOpenLevelLoadsFromTheMapALockedOneDoesNot()
    {
        using var player = new Player();
        Paid(player);
        // For a fresh paid player level2 is still locked, so its click is refused in the log and
        // no scene loads, while the later level1 click does load.
        string log = Run(player, ToMap + "click Canvas/level2; wait 3; click Canvas/level1; wait 3");
        Assert.Contains("Canvas/level2 is not an interactable button", log);
        Assert.DoesNotContain("Load scene level2", log);
        Assert.Contains("Load scene level1", log);
    }

    [Fact]
    public void BriefingThenSpellTutorialThenATapStartsTheLevel()
    {
        using var player = new Player();
        // Every assertion below searches the whole log, so each checks only that its text was
        // shown at some point in the run, not in which snapshot.
        string log = Play(player, 1, "wait 4; show Kernel/UICanvas/Core/ui-briefing-panel; "
            + "click Kernel/UICanvas/Core/ui-briefing-panel/main_container/close; wait 1; show Kernel/UICanvas/ui-spell-panel/spell-tutorial-window; "
            + "click Kernel/UICanvas/ui-spell-panel/spell-tutorial-window/close; wait 1; show Kernel/UICanvas/Core/ui-start-panel; tap 0 0; wait 2; "
            + "show Kernel/UICanvas/Goals/level-time-panel");
        Assert.Contains("header_text (0, 0) \"The first village\"", log);
        Assert.Contains("goal0 (0, 0) \"Chop down the old oak\"", log);
        Assert.Contains("header (0, 700) \"Run fast\"", log);
        Assert.Contains("ui-start-panel (0, 0)", log);
        Assert.Contains("LevelStarted {level=1", log);
        // The clock had not run before the starting tap, so the two seconds waited after it read
        // "00:02".
        Assert.Contains("time (120, 680) \"00:02\"", log);
    }

    [Fact]
    public void PauseStopsTheClockAndItsMenuRestartsOrSkipsTheLevel()
    {
        using var player = new Player();
        string log = Play(player, 1, Start + "tap 0 0; wait 1; click Kernel/UICanvas/Core/ui-menu-button; wait 3; show Kernel/UICanvas/Goals/level-time-panel; "
            + "click Kernel/UICanvas/Core/ui-pause-panel/options; click Kernel/UICanvas/OptionsWindow/window/Discard; "
            + "click Kernel/UICanvas/Core/ui-pause-panel/restart; click Kernel/UICanvas/PromptWindow/window/Ok; wait 4; "
            + "click Kernel/UICanvas/Core/ui-menu-button; click Kernel/UICanvas/Core/ui-pause-panel/skip; wait 5; click Canvas/level2");
        // One second of play ran before the menu opened; the three seconds with the pause panel up
        // are not counted.
        Assert.Contains("time (120, 680) \"00:01\"", log);
        Assert.Contains("OptionsEnter", log);
        // Restart needs the prompt's Ok and reloads level1, which gives the second load.
        Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(log, "Load scene level1").Count);
        Assert.Contains("LevelSkipped {level=1}", log);
        // Skipping level1 opens level2 on the map, so its click is no longer refused.
        Assert.DoesNotContain("level2 is not an interactable button", log);
    }

    [Fact]
    public void TheBriefingShownAgainShowsEachGoal_TheOptionsWindowOpenedWithoutItsFramePopsNoOther()
    {
        Boot(1, "wait 4");
        var briefing = Find<UIBriefingPanel>("Kernel/UICanvas/Core/ui-briefing-panel");
        // The first showing uses one goal slot and closes; the second must turn on the third slot,
        // goal2, for its three goals.
        briefing.ShowWithCallback(null, "", "", new[] { "a" });
        briefing.Close();
        briefing.ShowWithCallback(null, "", "", new[] { "a", "b", "c" });
        Assert.True(briefing.transform.Find("main_container/container/goals/goal2").gameObject.activeSelf);
        InputService input = Service<InputService>();
        // With "pause" already on the input stack, showing and discarding the options window
        // outside its pause-panel path must leave "pause" as the current frame.
        input.Push("pause");
        UIOptionsWindow.instance.Show();
        UIOptionsWindow.instance.Discard();
        Assert.Equal("pause", input.GetCurrentFrame());
    }

    [Fact]
    public void InputFramesPauseTheLevelAndPoppingTheLastResumesIt()
    {
        // Clears the engine so the kernel built below holds nothing but the InputService; the
        // reset at the end keeps this bare kernel out of later tests.
        Engine.Reset();
        var kernel = new GameObject("Kernel");
        kernel.AddComponent<uFrameKernel>();
        var input = new GameObject("Core");
        input.transform.SetParent(kernel.transform);
        InputService service = input.AddComponent<InputService>();
        Engine.Frame();
        var flags = new List<bool>();
        // Records the flag of every PauseEvent in the order it was published.
        uFrameKernel.EventAggregator.GetEvent<PauseEvent>().Subscribe(e => flags.Add(e.isPaused));

        service.Push("pause");
        service.Push("options");
        service.Pop();
        // While a frame is still on the stack only true has been sent.
        Assert.Equal(new[] { true, true }, flags);
        service.Pop();
        service.Push("ui-win");
        service.Pop();
        // Both falses arrive only once the last frame has been popped, with ui-win pushed and
        // popped after it.
        Assert.Equal(new[] { true, true, false, false }, flags);
        Engine.Reset();
    }
}
