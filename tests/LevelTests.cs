using System.Collections.Generic;
using GartaLin;
using uFrame.Kernel;
using UnityEngine;
using Xunit;

/// <summary>A level from the map: the kernel starts it, briefing, start panel, pause menu (J06, J12, J31).</summary>
public class LevelTests
{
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
