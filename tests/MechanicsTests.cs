using GartaLin.Classes;
using UnityEngine;
using Xunit;

/// <summary>Level4's path objects, ice and fire, mud, walkers and the knight (J16, J25, J26), as a paid player reaches them
/// from the map, then the rules they rest on: the knight's animation events.</summary>
public class MechanicsTests : GameTest
{
    /// <summary>From the map into level4, the briefing closed and the level started.</summary>
    const string Start = "wait 4; click Kernel/UICanvas/Core/ui-briefing-panel/main_container/close; wait 1; tap 0 0; wait 1; ";

    /// <summary>The player's log of level4 from the map, cut at each "show" ("; " parts the commands).</summary>
    static string[] Play(string commands)
    {
        using var player = new Player();
        return Shows(Play(player, 4, commands));
    }

    [Fact]
    public void J25_TheWorkerStepsThroughThePortal_TheBrotherRidesTheRaft_TheCaveLetsThroughBothWays()
    {
        string[] shows = Play(Start + "tap Level/coins; tap Level/sword; wait 8.25; show Level/root; show Level/raft; wait 0.75; show Level/root; "
            + "wait 1.5; show Level/brother; wait 20; tap Level/crate-top; wait 6; show Level/root; wait 0.5; show Level/root; "
            + "wait 1; show Level/root");
        Assert.InRange(At(shows[1], "worker(Clone)").y, 3f, 4f); // at the portal...
        Assert.Matches(@"raft \(([\d.]+), -8\)\s+brother \(\1, -8\)", shows[2]); // the brother aboard, halfway over
        Assert.True(At(shows[3], "worker(Clone)").y >= 14, shows[3]); // ...and out of its other end at once
        Assert.True(At(shows[4], "brother").x > 20, shows[4]); // put ashore across the river
        // The cave: in at its mouth, out on the hill, and back the same way.
        Assert.InRange(At(shows[5], "worker(Clone)").y, 0f, 4f);
        Assert.Equal(new Vector2(12, 12), At(shows[6], "worker(Clone)"));
        Assert.InRange(At(shows[7], "worker(Clone)").y, 0f, 4f);
    }

    [Fact]
    public void J16_TheChestIsLockedInIceUntilTheBrazierIsLit()
    {
        string[] shows = Play(Start + "tap Level/chest; wait 0.3; show Kernel/Orders; tap Level/brazier; wait 1.5; show Level/ice; wait 1.5; "
            + "show Level/ice; show Level/brazier; show Kernel/Life/fx; tap Level/chest; wait 8; show Level/chest; "
            + "show Kernel/UICanvas/Orders/resource-manager/gold");
        Assert.DoesNotContain("task-marker", shows[1]); // the frozen chest takes no order
        Assert.Contains("ice (4, -5)", shows[2]);
        Assert.Contains("no active object Level/ice", shows[3]); // the lit brazier melted it
        Assert.Contains("lit (4, 5)", shows[4]);
        Assert.Contains("fx-ice_block(Clone) (4, -5)", shows[5]);
        Assert.Contains("no active object Level/chest", shows[6]); // then the chest opened
        Assert.Contains("Text (140, 690) \"3\"", shows[7]);
    }

    [Fact]
    public void J16_WorkersWadeThroughTheMudAtHalfSpeedUntilPlanksAreLaid()
    {
        string[] shows = Play(Start + "tap Level/bush; wait 6; show Level/root; wait 1; show Level/root; wait 1; tap Level/mud; wait 7; "
            + "show Level/root; wait 0.5; show Level/root; show Level/mud");
        Assert.Equal(1f, At(shows[1], "worker(Clone)").y - At(shows[2], "worker(Clone)").y, 2); // 1 a second in the mud
        // On the way back the planks are laid under him: 2 a second, still within the mud's box.
        Assert.Equal(-1f, At(shows[3], "worker(Clone)").y - At(shows[4], "worker(Clone)").y, 2);
        Assert.InRange(At(shows[4], "worker(Clone)").y, -11f, -5f);
        Assert.Contains("planks (8, -8)", shows[5]);
    }

    [Fact]
    public void J26_TheGoatRunsOnceItsGateIsGone_ThePeddlerWaitsForTheRoadThenTakesHisParcel_TheIndianComesWhenTheBrazierBurns()
    {
        string[] shows = Play(Start + "tap Level/gate; tap Level/boulder; wait 4; show Level; wait 5; show Level/goat; tap Level/boulder; "
            + "tap Level/brazier; wait 8; show Level; wait 3; show Level/indian; wait 22; show Level; show Kernel/UICanvas/Goals/goals-panel");
        Assert.Equal(new Vector2(-4, -8), At(shows[1], "goat")); // the gate still stands
        Assert.Equal(new Vector2(16, -4), At(shows[1], "peddler"));
        Assert.Equal(new Vector2(-4, 4), At(shows[1], "indian"));
        Assert.True(At(shows[2], "goat").y > -4, shows[2]); // out through the gate
        Assert.Equal(new Vector2(-12, 0), At(shows[3], "goat"));
        Assert.Contains("small (20, 1)", shows[3]); // half the boulder still blocks the peddler
        Assert.Equal(new Vector2(16, -4), At(shows[3], "peddler"));
        Assert.Equal(new Vector2(-4, 4), At(shows[3], "indian"));
        Assert.True(At(shows[4], "indian").x > -4, shows[4]); // the brazier is lit: the Indian is on his way to the hut
        Assert.Equal(new Vector2(28, 0), At(shows[5], "peddler")); // the road is clear: he took the parcel and went on
        Assert.DoesNotContain("parcel", shows[5]);
        Assert.DoesNotContain("indian", shows[5]); // gone into the hut
        Assert.DoesNotContain("peddler", shows[6]); // his goal is done
    }

    [Fact]
    public void J26_TheKnightSmashesHisCapThenClearsTheThornsOneByOne()
    {
        using var player = new Player();
        string log = Play(player, 4, "wait 2; show Level; wait 3; show Level; wait 3; show Level; wait 12; show Level/knight");
        string[] shows = Shows(log);
        foreach (string name in new[] { "knight-cap (0, 28)", "thorn-1 (4, 29)", "thorn-2 (8, 29)", "knight (0, 28)" }) Assert.Contains(name, shows[1]);
        Assert.Contains("Sound explosion_3", shows[1]); // in the 3 s after it
        Assert.DoesNotContain("knight-cap", shows[2]);
        Assert.DoesNotContain("thorn-1", shows[2]);
        Assert.Contains("thorn-2 (8, 29)", shows[2]);
        Assert.InRange(At(shows[2], "knight").x, 0f, 4f); // on his way to the second
        Assert.DoesNotContain("thorn-2", shows[3]);
        Assert.Equal(new Vector2(12, 28), At(shows[4], "knight"));
    }

    // ---- the rules, in this process on the real level

    [Fact]
    public void TheKnightTakesAnAnimationEventBeforeHisFirstThorn_AndStillClearsHisWay()
    {
        Boot(4, "wait 1");
        var knight = Find<CharacterKnight15>("Level/knight");
        knight.OnAnimatorEvent("hit"); // his cap-smashing action fires it: no thorn to pass it to yet
        Engine.RunSeconds(20);
        Assert.True(Vector2.Distance(new Vector2(12, 28), knight.transform.position) < 0.01f, knight.transform.position.ToString());
    }
}
