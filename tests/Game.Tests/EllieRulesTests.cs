using System;
using System.Collections.Generic;
using EmotionNS;
using SignalBusNS;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules Ellie's play rests on: her state graph's refusals, BaseStats' emotion
/// factors, TimerManager's modes, SignalBus's typed dispatch.
/// </summary>
public class EllieRulesTests
{
    static EllieEntity Room() => EllieTests.Room();

    [Fact]
    public void EllieStateGraph_RefusesMovesWithoutAnEdge()
    {
        var s = Room().actionState;
        // The combo goes on only through POSTATTACK, and a swing does not drop back to IDLE.
        Assert.False(s.CanSwitchTo("ATTACK2"));
        Assert.True(s.SwitchToState("ATTACK"));
        Assert.False(s.CanSwitchTo("ATTACK2"));
        Assert.False(s.CanSwitchTo("IDLE"));
        Assert.True(s.SwitchToState("POSTATTACK"));
        Assert.True(s.SwitchToState("ATTACK2"));
        // A dash is reached only from PREDASH; breathing ends only in IDLE (or a hurt).
        s.SwitchToState("POSTATTACK");
        s.SwitchToState("IDLE");
        Assert.False(s.CanSwitchTo("DASH"));
        Assert.True(s.SwitchToState("BREATHE"));
        Assert.False(s.CanSwitchTo("RUN"));
        Assert.False(s.CanSwitchTo("ATTACK"));
        // No hurt within a hurt; death only from IDLE or HURT, and nothing back from it but ACT.
        s.SwitchToState("HURT");
        Assert.False(s.CanSwitchTo("HURT"));
        s.SwitchToState("IDLE");
        s.SwitchToState("RUN");
        Assert.False(SceneBuilder.Ellie.Die());
        s.SwitchToState("IDLE");
        Assert.True(SceneBuilder.Ellie.Die());
        Assert.False(SceneBuilder.Ellie.Die());
        Assert.False(SceneBuilder.Ellie.Hurt(10));
        foreach (var to in new[] { "IDLE", "RUN", "HURT", "ATTACK", "BREATHE" })
            Assert.False(s.CanSwitchTo(to), "DEAD -> " + to);
    }

    [Fact]
    public void BaseStats_EmotionRaisesOneStatAndCutsAnother_ByIntensity()
    {
        var ellie = Room();
        var stats = ellie.Stats;
        var model = ellie.EmotionModel;
        // factor f(n) = n + 1 - n / (n + 1) of the intensity n = ceil(amount): f(1) = 1.5, f(2) = 7/3.
        var table = new (Emotion e, float amount, float atk, float def, float spd, float mov)[] {
            (Emotion.NEUTRAL, 1f, 1, 1, 1, 1),
            (Emotion.ANGER, 1f, 1.5f, 1, 1, 1 / 1.5f),
            (Emotion.FEAR, 1f, 1 / 1.5f, 1, 1, 1.5f),
            (Emotion.JOY, 1f, 1, 1 / 1.5f, 1.5f, 1),
            (Emotion.SAD, 1f, 1, 1.5f, 1 / 1.5f, 1),
            (Emotion.ANGER, 1.2f, 7 / 3f, 1, 1, 3 / 7f),
            (Emotion.ANGER, 0f, 1, 1, 1, 1),
        };
        foreach (var (e, amount, atk, def, spd, mov) in table)
        {
            model._currEmotion = e;
            model.amount = amount;
            Assert.Equal(atk, stats.ATK, 3);
            Assert.Equal(def, stats.DEF, 3);
            Assert.Equal(spd, stats.SPD, 3);
            Assert.Equal(mov, stats.MOV, 3);
        }
        // A write is divided by the factor in force, so it reads back as written.
        model._currEmotion = Emotion.ANGER;
        model.amount = 1f;
        stats.ATK = 3;
        Assert.Equal(3, stats.ATK, 3);
        model._currEmotion = Emotion.NEUTRAL;
        Assert.Equal(2, stats.ATK, 3);
    }

    [Fact]
    public void TimerManager_UnderTimeScaleZero_OnlyUnscaledTimeoutsRun()
    {
        Room();
        var timer = SceneBuilder.Ellie.Timer;
        var done = new List<TimeProcessMode>();
        foreach (var mode in new[] { TimeProcessMode.IDLE, TimeProcessMode.FIXED, TimeProcessMode.UNSCALED })
            timer.SetTimeout(() => done.Add(mode), 0.1f, mode);
        Time.timeScale = 0;
        EngineHost.RunFrames(30);
        Assert.Equal(new[] { TimeProcessMode.UNSCALED }, done);
        Time.timeScale = 1;
        EngineHost.RunFrames(10);
        Assert.Equal(3, done.Count);
    }

    [Fact]
    public void TimerManager_ClearDropsATimeout_ForceCompleteRunsItNow()
    {
        Room();
        var timer = SceneBuilder.Ellie.Timer;
        int cleared = 0, forced = 0;
        var steps = new List<float>();
        var a = timer.SetTimeout(() => cleared++, 0.05f);
        var b = timer.SetTimeout(() => forced++, t => steps.Add(t), 10f);
        Assert.Equal(0, forced); // nothing runs inside SetTimeout
        timer.ClearInstance(a);
        EngineHost.RunFrame();
        timer.ForceCompleteInstance(b);
        timer.ForceCompleteInstance(b); // a stale handle is ignored
        EngineHost.RunFrames(10);
        Assert.Equal(0, cleared);
        Assert.Equal(1, forced);
        Assert.Single(steps);
    }

    [Fact]
    public void SignalBus_TypedListenersGetOnlyTheirPayload_PlainOnesEveryEmit_EachOnAddsOne()
    {
        var bus = new SignalBus();
        var got = new List<string>();
        Action plain = () => got.Add("plain");
        Action twice = () => got.Add("twice");
        bus.On("other", twice).On("other", twice);
        bus.Emit("other");
        bus.On("emotionChange", plain)
           .On<Dictionary<string, Emotion>>("emotionChange", d => got.Add("dict " + d["new"]))
           .On<Emotion>("emotionChange", e => got.Add("emotion " + e));
        bus.Emit("emotionChange", new Dictionary<string, Emotion> { ["old"] = Emotion.NEUTRAL, ["new"] = Emotion.JOY });
        bus.Emit("emotionChange", Emotion.JOY);
        bus.Emit("other", Emotion.SAD);
        bus.Off("emotionChange", plain);
        bus.Emit("emotionChange");
        Assert.Equal(new[] { "twice", "twice", "plain", "dict JOY", "plain", "emotion JOY", "twice", "twice" }, got);
    }
}
