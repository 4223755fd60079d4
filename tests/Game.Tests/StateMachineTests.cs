/*
 * Tests a string-keyed state machine: switches succeed only along declared edges, a switch to the
 * current state fails, and each successful switch raises "stateChange" with the old and new
 * states.
 */
using System;
using System.Collections.Generic;
using StateMachineNS;
using Xunit;

public class StateMachineTests
{
    [Fact]
    public void SwitchesOnlyAlongEdges_AndEmitsStateChange()
    {
        var machine = new StateMachine("IDLE");
        machine.CreateStates(new[] { "IDLE", "RUN", "DEAD" });
        machine.ConnectStates("IDLE", new[] { "RUN" });
        machine.ConnectStates(new[] { "IDLE", "RUN" }, "DEAD");
        var changes = new List<string>();
        machine.signalBus.On<Dictionary<string, object>>("stateChange",
            d => changes.Add(((State)d["old"]).name + ">" + ((State)d["new"]).name));

        // No edge RUN -> IDLE, and no implicit self-edge.
        Assert.True(machine.SwitchToState("RUN"));
        Assert.False(machine.CanSwitchTo("IDLE"));
        // The refused IDLE switch leaves RUN current, so this RUN switch targets itself and also
        // fails.
        machine.SwitchToState("IDLE");
        machine.SwitchToState("RUN");
        Assert.True(machine.isCurrentState("RUN"));

        machine.SwitchToState("DEAD");
        Assert.False(machine.CanSwitchTo("DEAD"));
        // Only two events, so refused switches emit nothing.
        Assert.Equal(new[] { "IDLE>RUN", "RUN>DEAD" }, changes);
    }

    [Fact]
    public void InterConnectStates_JoinsEveryPairButNoSelfEdge()
    {
        var machine = new StateMachine("IDLE");
        // Every ordered pair of distinct states is linked, so DEAD can return to IDLE.
        machine.InterConnectStates(new[] { "IDLE", "MOVE", "DEAD" });
        Assert.True(machine.SwitchToState("MOVE"));
        Assert.False(machine.SwitchToState("MOVE"));
        Assert.True(machine.SwitchToState("DEAD"));
        Assert.True(machine.CanSwitchTo("IDLE"));
    }
}
