using System.Collections.Generic;
using GartaLin;
using uFrame.Kernel;
using UnityEngine;
using Xunit;

/// <summary>A level from the map: the kernel starts it, briefing, start panel, pause menu (J06, J12, J31).</summary>
public class LevelTests
{
    const string Start = "click Canvas/level1\nwait 4\nclick Kernel/UICanvas/Core/ui-briefing-panel/main_container/close\nwait 1\n"
        + "click Kernel/UICanvas/ui-spell-panel/spell-tutorial-window/close\nwait 1\n";

    [Fact]
    public void AnOpenLevelLoadsFromTheMapALockedOneDoesNot()
    {
        using var player = new Player();
        string log = player.Run("click Canvas/level2\nwait 3\nclick Canvas/level1\nwait 3", "globalmap");
        Assert.Contains("Canvas/level2 is not an interactable button", log);
        Assert.DoesNotContain("Load scene level2", log);
        Assert.Contains("Load scene level1", log);
    }

    [Fact]
    public void BriefingThenSpellTutorialThenATapStartsTheLevel()
    {
        using var player = new Player();
        string log = player.Run("click Canvas/level1\nwait 4\nshow Kernel/UICanvas/Core/ui-briefing-panel\n"
            + "click Kernel/UICanvas/Core/ui-briefing-panel/main_container/close\nwait 1\nshow Kernel/UICanvas/ui-spell-panel/spell-tutorial-window\n"
            + "click Kernel/UICanvas/ui-spell-panel/spell-tutorial-window/close\nwait 1\nshow Kernel/UICanvas/Core/ui-start-panel\ntap 0 0\nwait 2\n"
            + "show Kernel/UICanvas/Goals/level-time-panel", "globalmap");
        Assert.Contains("header_text (0, 0) \"The first village\"", log);
        Assert.Contains("goal0 (0, 0) \"Chop down the old oak\"", log);
        Assert.Contains("header (0, 700) \"Run fast\"", log);
        Assert.Contains("ui-start-panel (0, 0)", log);
        Assert.Contains("LevelStarted {level=1", log);
        Assert.Contains("time (120, 680) \"00:02\"", log);
    }

    [Fact]
    public void PauseStopsTheClockAndItsMenuRestartsOrSkipsTheLevel()
    {
        using var player = new Player();
        string log = player.Run(Start + "tap 0 0\nwait 1\nclick Kernel/UICanvas/Core/ui-menu-button\nwait 3\nshow Kernel/UICanvas/Goals/level-time-panel\n"
            + "click Kernel/UICanvas/Core/ui-pause-panel/options\nclick Kernel/UICanvas/OptionsWindow/window/Discard\n"
            + "click Kernel/UICanvas/Core/ui-pause-panel/restart\nclick Kernel/UICanvas/PromptWindow/window/Ok\nwait 4\n"
            + "click Kernel/UICanvas/Core/ui-menu-button\nclick Kernel/UICanvas/Core/ui-pause-panel/skip\nwait 5\nclick Canvas/level2", "globalmap");
        Assert.Contains("time (120, 680) \"00:01\"", log);
        Assert.Contains("OptionsEnter", log);
        Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(log, "Load scene level1").Count);
        Assert.Contains("LevelSkipped {level=1}", log);
        Assert.DoesNotContain("level2 is not an interactable button", log);
    }

    [Fact]
    public void InputFramesPauseTheLevelAndPoppingTheLastResumesIt()
    {
        Engine.Reset();
        var kernel = new GameObject("Kernel");
        kernel.AddComponent<uFrameKernel>();
        var input = new GameObject("Core");
        input.transform.SetParent(kernel.transform);
        InputService service = input.AddComponent<InputService>();
        Engine.Frame();
        var flags = new List<bool>();
        uFrameKernel.EventAggregator.GetEvent<PauseEvent>().Subscribe(e => flags.Add(e.flag));

        service.Push("pause");
        service.Push("options");
        service.Pop();
        Assert.Equal(new[] { true, true }, flags);
        service.Pop();
        service.Push("ui-win");
        service.Pop();
        Assert.Equal(new[] { true, true, false, false }, flags);
        Engine.Reset();
    }
}
