/*
 * Each test rebuilds the example room with Room, drives Ellie by sending input actions through
 * SceneBuilder.Send, advances time frame by frame with EngineHost, and asserts on her state name,
 * stats, position and the scene objects around her. The helpers share that flow: Trace records
 * state changes from the moment it is called, Until runs frames until a condition holds, Tap
 * presses and releases an action, EnemySwing sets Bill up to hit her, and FilterOn checks the
 * camera's filters. Room must be the first call in a test, because everything else reads objects
 * it builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EmotionNS;
using EntitiesNS;
using StateMachineNS;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Ellie's actions, one test each, in the room the example builds, driven by its input.
/// </summary>
public class EllieTests
{
    /// <summary>
    /// Resetting before starting keeps objects, registered scenes and pending loads from the
    /// previous test out of this one. The reference it returns belongs to this build only: after a
    /// scene reload SceneBuilder.Ellie is a new entity, as the death test shows.
    /// </summary>
    internal static EllieEntity Room()
    {
        EngineHost.Reset();
        SceneBuilder.Start();
        return SceneBuilder.Ellie;
    }

    /// <summary>
    /// Compared by name, so assertions read as plain state strings such as "RUN" or "POSTATTACK".
    /// </summary>
    static string State(EllieEntity e) => e.actionState.CurrentState.name;

    /// <summary>The states Ellie passes through from now on, in order.</summary>
    static List<string> Trace(EllieEntity e)
    {
        var states = new List<string>();
        // Only emits whose payload is a Dictionary<string, object> reach this listener, and the
        // new state is read from the "new" key. The subscription is never removed, so the list
        // keeps growing for as long as that state machine lives.
        e.actionState.signalBus.On<Dictionary<string, object>>("stateChange", d => states.Add(((State)d["new"]).name));
        return states;
    }

    /// <summary>Runs frames until the condition holds (at most max frames).</summary>
    static void Until(Func<bool> done, int max = 600)
    {
        // The condition is checked before each frame, so no frame runs when it already holds; with
        // max 120, at most 120 frames run before the final assertion fails.
        for (int i = 0; i < max && !done(); i++) EngineHost.RunFrame();
        Assert.True(done(), "condition not reached in " + max + " frames");
    }

    /// <summary>A press and release; the press is read on the second frame.</summary>
    static void Tap(string action)
    {
        SceneBuilder.Send(action, 1f);
        // Two frames with the action held, so the press is seen; the release sent after them only
        // takes effect at the caller's next frame.
        EngineHost.RunFrames(2);
        SceneBuilder.Send(action, 0f);
    }

    /// <summary>Places Bill beside Ellie and lets his swing (its clip switches his hitbox on) hit her.</summary>
    static void EnemySwing(EllieEntity ellie)
    {
        var bill = SceneBuilder.Enemy;
        // One unit to her left and facing right, with her as his target, so his swing lands on
        // her.
        bill.transform.position = ellie.transform.position + new Vector3(-1f, 0, 0);
        ((EnemyMoveCtrl)bill.MoveCtrl).target = ellie.transform;
        bill.FacingDirection = Vector2.right;
        ((EnemyActionCtrl)bill.ActionCtrl).Attack();
    }

    /// <summary>
    /// A filter counts as on only while its prefab is active; a closed filter can stay in the list
    /// with its prefab switched off.
    /// </summary>
    static bool FilterOn(string name) =>
        SceneBuilder.Camera.currentFilters.Exists(f => f.name == name && f.filterPrefab.activeInHierarchy);

    [Fact]
    public void Move_RunsInEightIsometricDirections_AndSlidesAlongAWall()
    {
        var ellie = Room();
        // A true diagonal; the y/x ratio checked below shows the move was snapped to the squashed
        // isometric direction.
        SceneBuilder.Send("Move", new Vector2(1, 1).normalized);
        EngineHost.RunFrames(30);
        var p = ellie.transform.position;
        Assert.Equal("RUN", State(ellie));
        Assert.Equal(GameManager.isometricRatio, p.y / p.x, 3);
        Assert.Equal(ellie.MoveCtrl.motionDir, ellie.FacingDirection);
        SceneBuilder.Send("Move", Vector2.zero);
        EngineHost.RunFrames(2);
        Assert.Equal("IDLE", State(ellie));

        // A wall carrying "entity" to her right: pushing right-down she slides down along it.
        var wall = SceneBuilder.Obj("Wall", null, p.x + 1.2f, 0);
        // The wall is tagged "entity", which makes it block her movement.
        SceneBuilder.Box(wall, "box", 0, 0, 0.4f, 40f, "entity", "", false);
        // Called again after adding objects mid-test, as the interact test also does.
        SceneBuilder.EndScene();
        SceneBuilder.Send("Move", new Vector2(1, -1).normalized);
        EngineHost.RunFrames(60);
        var q = ellie.transform.position;
        // Passing this bound means she entered the wall rather than stopping beside it.
        Assert.True(q.x < p.x + 1.0f - 0.4f, "she went through the wall: " + q);
        // More than 4 units down in 60 frames shows she kept moving along the wall instead of
        // stopping against it.
        Assert.True(p.y - q.y > 4f, "she did not slide along it: " + q);
    }

    [Fact]
    public void Dash_HeldWithADirection_GoesThroughPredashDashPostdash_AndCostsSP()
    {
        var ellie = Room();
        // The "spUse" pref makes the dash cost SP.
        PlayerPrefs.SetString("spUse", "yes");
        var states = Trace(ellie);
        var arrow = ellie.GetComponentInChildren<CanvasTarget>().GetComponentInChildren<Image>();
        SceneBuilder.Send("Move", Vector2.right);
        SceneBuilder.Send("Dash", 1f);
        Until(() => State(ellie) == "POSTDASH");
        Assert.NotEqual(Color.clear, arrow.color); // preDashIndicateOn reached CanvasTarget
        SceneBuilder.Send("Dash", 0f);
        Until(() => State(ellie) == "RUN");
        // The trace starts at RUN because Move is sent before Dash.
        Assert.Equal(new[] { "RUN", "PREDASH", "DASH", "POSTDASH", "RUN" }, states);
        // SP falls from 100 by about 25, and the range allows for the regeneration that happens
        // during the frames that follow.
        Assert.InRange(ellie.Stats.SP, 75f, 77f);
        EngineHost.RunFrames(30);
        Assert.Equal(Color.clear, arrow.color); // preDashIndicateOff

        // Below SP_USE the dash falls back to a run.
        ellie.Stats.SP = 10;
        // SP 10 is below what a dash needs, and Skip(5) leaves out the five states recorded by the
        // first dash.
        SceneBuilder.Send("Dash", 1f);
        EngineHost.RunFrames(30);
        Assert.DoesNotContain("DASH", states.Skip(5));
    }

    [Fact]
    public void MeleeCombo_ThreeHits_HurtsAndPushesTheEnemy_AndSpawnsASlash()
    {
        var ellie = Room();
        PlayerPrefs.SetString("hpUse", "no"); // Bill may swing back
        var bill = SceneBuilder.Enemy;
        bill.transform.position = new Vector3(-1f, 0, 0);
        ellie.FacingDirection = Vector2.left;
        var states = Trace(ellie);
        // Each tap waits for POSTATTACK, since the next swing is reachable only from there.
        for (int hit = 0; hit < 3; hit++)
        {
            Tap("Attack");
            Until(() => State(ellie) == "POSTATTACK");
        }
        Until(() => State(ellie) == "IDLE");
        Assert.Equal(new[] { "ATTACK", "POSTATTACK", "ATTACK2", "POSTATTACK", "ATTACK3", "POSTATTACK", "IDLE" }, states);
        Assert.True(bill.Stats.HP < 10, "no damage");
        // Started at x = -1, so ending below -1.2 shows the combo pushed him away from her.
        Assert.True(bill.transform.position.x < -1.2f, "no push: " + bill.transform.position);
        Assert.Contains(SceneBuilder.VFX.currentAssets, a => a.name == "slash");
    }

    [Fact]
    public void Block_HeldTakesTheEnemyHitOnSP_ThenReleaseGoesIdle()
    {
        var ellie = Room();
        var action = (EllieActionCtrl)ellie.ActionCtrl;
        var guard = action.blockHitBox.gameObject;
        SceneBuilder.Send("Block", 1f);
        EngineHost.RunFrames(2);
        Assert.Equal("BLOCK", State(ellie));
        EnemySwing(ellie);
        // The hit lowers SP while HP stays at 100, so the block absorbed it.
        Until(() => ellie.Stats.SP < 100, 120);
        Assert.Equal(100, ellie.Stats.HP);
        // She must still be blocking after Bill's swing has fully ended.
        Until(() => SceneBuilder.Enemy.actionState.isCurrentState("IDLE"), 120);
        Assert.Equal("BLOCK", State(ellie));
        SceneBuilder.Send("Block", 0f);
        EngineHost.RunFrames(2);
        Assert.Equal("IDLE", State(ellie));
        Assert.False(guard.activeSelf); // put away, and out again at the next block
        SceneBuilder.Send("Block", 1f);
        EngineHost.RunFrames(2);
        Assert.True(guard.activeSelf);

        // Out of SP at DEF 0, half the hit gets through.
        ellie.Stats.SP = 0;
        ellie.Stats.DEF = 0;
        // Traced: with no SP and DEF 0, a 20-point hit takes HP from 100 to 90, half the hit.
        action.TakeBlock(20);
        Assert.Equal(90, ellie.Stats.HP, 3);
    }

    [Fact]
    public void Hurt_ByAnEnemyHit_LowersHP_FiltersTheCamera_PushesHer_ThenIdleWithoutHurtboxForAWhile()
    {
        var ellie = Room();
        var x = ellie.transform.position.x;
        EnemySwing(ellie);
        Until(() => State(ellie) == "HURT", 120);
        Assert.True(ellie.Stats.HP < 100);
        // The hurt filter is checked only after 40 more frames.
        EngineHost.RunFrames(40);
        Assert.True(FilterOn("hurt"));
        Assert.True(ellie.transform.position.x > x + 0.1f, "no knockback");
        Until(() => State(ellie) == "IDLE", 120);
        // She is back in IDLE while her hurtbox is still off; it comes back on within the next 150
        // frames.
        Assert.False(ellie.HurtBox.gameObject.activeSelf);
        EngineHost.RunFrames(60);
        Assert.False(FilterOn("hurt"));
        Until(() => ellie.HurtBox.gameObject.activeSelf, 150);
    }

    [Fact]
    public void Death_AtZeroHP_SignalsFadesStopsHer_AndReloadsTheSceneAfterTwoSeconds()
    {
        var ellie = Room();
        bool died = false;
        ellie.signalBus.On("playerDied", () => died = true);
        // At 1 HP any hit she takes is lethal.
        ellie.Stats.HP = 1;
        EnemySwing(ellie);
        Until(() => State(ellie) == "DEAD", 120);
        Assert.True(died);
        Assert.True(FilterOn("fade"));
        EngineHost.RunFrames(70); // the knockback (1 s)
        var p = ellie.transform.position;
        SceneBuilder.Send("Move", Vector2.up);
        EngineHost.RunFrames(30);
        // After death, Move input leaves her where the knockback ended.
        Assert.Equal(p, ellie.transform.position);
        // The reload builds a new Ellie, so the old reference stops matching SceneBuilder.Ellie
        // once the scene has been rebuilt.
        Until(() => SceneBuilder.Ellie != ellie, 150);
        Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
        EngineHost.RunFrames(2);
        Assert.Equal("IDLE", State(SceneBuilder.Ellie));
        Assert.Equal(100, SceneBuilder.Ellie.Stats.HP);
    }

    [Fact]
    public void EmotionKey_WithAFullGauge_SwitchesEmotionStatsTintAndFilter_WithAnEmptyOneNothing()
    {
        var ellie = Room();
        var changes = new List<Emotion>();
        ellie.EmotionModel.signalBus.On<Emotion>("emotionChange", e => changes.Add(e));
        // With an empty gauge the key changes nothing, and no emotionChange is emitted.
        Tap("EmotionAnger"); // empty gauge
        EngineHost.RunFrames(2);
        Assert.Equal(Emotion.NEUTRAL, ellie.CurrentEmotion);
        ellie.ChangeEmotion(Emotion.ANGER); // the model refuses it too
        Assert.Equal(Emotion.NEUTRAL, ellie.CurrentEmotion);
        Assert.Empty(changes);

        // With the "Room1" pref set to "JOY", the same key press does switch her emotion.
        PlayerPrefs.SetString("Room1", "JOY");
        Tap("EmotionJoy");
        EngineHost.RunFrames(2);
        Assert.Equal(Emotion.JOY, ellie.CurrentEmotion);
        Assert.Equal(new[] { Emotion.JOY }, changes);
        // Palette 0, entry 1, is the joy tint; only the blue channel is compared, to two decimal
        // places.
        var joy = SceneBuilder.Palettes.palettes[0][1];
        Assert.Equal(joy.b, ellie.SpriteCtrl.spriteRendererToColor.color.b, 2); // the tint
        Assert.True(FilterOn("joy"));
    }

    [Fact]
    public void RegenerationAndDecay_SPRefills_TheEmotionFadesToNeutral()
    {
        var ellie = Room();
        ellie.Stats.SP = 50;
        ellie.EmotionModel._currEmotion = Emotion.ANGER;
        ellie.EmotionModel.amount = 0.04f;
        EngineHost.RunFrames(60);
        // Traced: 2 SP a second over 60 frames takes 50 to about 52, which the range allows.
        Assert.InRange(ellie.Stats.SP, 51.9f, 52.1f); // SP_REGEN 2 a second
        // An amount of 0.04 decaying at 0.05 a second reaches zero within the same frames.
        Assert.Equal(Emotion.NEUTRAL, ellie.CurrentEmotion); // EMO_RATE 0.05 a second
        Assert.Equal(0, ellie.EmotionModel.amount);

        ellie.Stats.SP = 50; // JOY refills it too
        ellie.EmotionModel._currEmotion = Emotion.JOY;
        ellie.EmotionModel.amount = 1;
        EngineHost.RunFrames(30);
        Assert.True(ellie.Stats.SP > 50, "SP " + ellie.Stats.SP);

        // The "emotionsInfinite" pref stops the decay.
        PlayerPrefs.SetString("emotionsInfinite", "yes");
        ellie.EmotionModel.amount = 0.5f;
        // LoseEmotion returns false while the pref is set.
        Assert.False(ellie.LoseEmotion(0.1f));
        EngineHost.RunFrames(60);
        Assert.Equal(0.5f, ellie.EmotionModel.amount);
    }

    [Fact]
    public void Breathe_HeldDrainsTheGaugeFaster_ReleaseGoesIdle_NotInDrOffice()
    {
        var ellie = Room();
        ellie.EmotionModel._currEmotion = Emotion.SAD;
        ellie.EmotionModel.amount = 1;
        SceneBuilder.Send("Breathe", 1f);
        EngineHost.RunFrames(60);
        Assert.Equal("BREATHE", State(ellie));
        Assert.InRange(ellie.EmotionModel.amount, 0.5f, 0.6f); // 1 - (8 + 1) * 0.05
        SceneBuilder.Send("Breathe", 0f);
        EngineHost.RunFrames(2);
        Assert.Equal("IDLE", State(ellie));

        // DrOffice is built with the tutorial builder, so the room is the same but the scene is
        // named DrOffice.
        SceneManager.Register("DrOffice", SceneBuilder.BuildTutorial);
        SceneManager.LoadScene("DrOffice");
        EngineHost.RunFrames(2);
        SceneBuilder.Send("Breathe", 1f);
        EngineHost.RunFrames(10);
        // SceneBuilder.Ellie is read again because the load replaced the old entity.
        Assert.Equal("IDLE", State(SceneBuilder.Ellie));
    }

    [Fact]
    public void Interact_UsesTheThingBesideHer_PacksOrbAndInvoker()
    {
        var ellie = Room();
        ellie.Stats.HP = 50;
        ellie.Stats.SP = 50;
        // She is moved onto the thing and two frames run so the overlap is seen before she
        // interacts.
        void At(Component thing) { ellie.transform.position = thing.transform.position; EngineHost.RunFrames(2); Tap("Interact"); EngineHost.RunFrames(2); }
        At(SceneBuilder.HPPack);
        // A pack raises HP from 50 to 75.
        Assert.Equal(75, ellie.Stats.HP);
        At(SceneBuilder.SPPack);
        Assert.InRange(ellie.Stats.SP, 75f, 76f);
        At(SceneBuilder.Orb);
        // The orb fills the JOY gauge completely.
        Assert.Equal(1, ellie.EmotionModel.GetEmotionFill(Emotion.JOY));

        var go = SceneBuilder.Obj("Lever", null, 0, -8);
        var invoker = go.AddComponent<InvokerInteractableObject>();
        invoker.interactCollider = SceneBuilder.Box(go, "interactbox", 0, 0, 1f, 1f, "interactbox", "", false);
        IActor by = null;
        invoker.unityEvent = new UnityEvent<IActor>();
        invoker.unityEvent.AddListener(a => by = a);
        SceneBuilder.EndScene();
        At(invoker);
        // The invoker passes the interacting actor to its event, so the listener receives Ellie
        // herself.
        Assert.Same(ellie, by);
    }

    [Fact]
    public void HUDBars_FollowHerStats()
    {
        var ellie = Room();
        ellie.Stats.HP = 40;
        ellie.Stats.SP = 30;
        ellie.EmotionModel._currEmotion = Emotion.FEAR;
        ellie.EmotionModel.amount = 0.5f;
        ellie.EmotionModel.SetEmotionFill(Emotion.SAD, 0.25f);
        EngineHost.RunFrames(3);
        var hud = GameObject.Find("HUD");
        // HP 40 out of a starting 100 gives a fill of 0.4; SP 30 gives 0.3.
        Assert.Equal(0.4f, hud.GetComponentInChildren<EntityHPBar>().bar.fillAmount, 2);
        Assert.Equal(0.3f, hud.GetComponentInChildren<EntitySPBar>().bar.fillAmount, 2);
        var emo = hud.GetComponentInChildren<EntityEmotionBar>();
        Assert.Equal(0.5f, emo.bar.fillAmount, 2);
        // The face sprite follows the current emotion, not the fill amounts.
        Assert.Equal("fear", emo.emotionFaceObject.GetComponent<Image>().sprite.name);
        // Each emotion's fill bar shows its own gauge, independent of the current emotion.
        Assert.Equal(0.25f, SceneBuilder.FillBars[Emotion.SAD].bar.fillAmount, 2);
    }

    [Fact]
    public void SpriteAnimation_PlaysTheStateClipWithTheFacingSuffix()
    {
        var ellie = Room();
        var animator = ellie.SpriteCtrl.animator;
        SceneBuilder.Send("Move", Vector2.right);
        EngineHost.RunFrames(3);
        // Clip names are "Ellie-" followed by the state name and a facing suffix: R for right, T
        // for up.
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Ellie-RUN-R"));
        SceneBuilder.Send("Move", Vector2.up);
        EngineHost.RunFrames(3);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Ellie-RUN-T"));
        SceneBuilder.Send("Move", Vector2.zero);
        Tap("Attack");
        EngineHost.RunFrames(2);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Ellie-ATTACK-T"));
        ellie.FacingDirection = Vector2.right; // turned mid-swing: the same clip, facing the new way
        EngineHost.RunFrames(2);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Ellie-ATTACK-R"));
    }

    [Fact]
    public void Camera_AddsAndClosesFilters_AndFollowsItsTarget()
    {
        var ellie = Room();
        var cam = SceneBuilder.Camera;
        cam.AddCameraFilter("sad");
        EngineHost.RunFrames(2);
        Assert.True(FilterOn("sad"));
        cam.CloseCameraFilter("sad");
        EngineHost.RunFrames(40); // the Out clip's FilterOff at 0.5 s
        Assert.False(FilterOn("sad"));
        // A single emit both shows the cutscene filter and puts her in ACT.
        GameManager.SignalBus.Emit("enterCutScene");
        EngineHost.RunFrames(2);
        Assert.True(FilterOn("cutscene"));
        Assert.Equal("ACT", State(ellie));

        var follow = SceneBuilder.CameraFollow;
        ellie.transform.position = new Vector3(5, 3, 0);
        EngineHost.RunFrames(120);
        // After 120 frames the camera must be within one unit of her new position.
        Assert.True(Vector2.Distance(follow.transform.position, new Vector2(5, 3)) < 1f, "camera at " + follow.transform.position);
        // Without a starting speed it still creeps on by SmoothDamp's one-second smooth time.
        follow.moveSpeed = 0;
        ellie.transform.position = new Vector3(12, 3, 0);
        var x = follow.transform.position.x;
        EngineHost.RunFrames(60);
        Assert.True(follow.transform.position.x - x > 0.1f, "camera stuck at " + follow.transform.position);
    }

    [Fact]
    public void VFX_SpawnsATintedEffect_AndReusesItAfterItsClipEnds()
    {
        Room();
        var vfx = SceneBuilder.VFX;
        // The last argument tints its SpriteRenderer; 30 sets its z rotation.
        vfx.SpawnVFX("slash", new Vector3(2, 1, 0), 30, Color.red);
        var first = vfx.currentAssets.Single().VFXObject;
        Assert.True(first.activeInHierarchy);
        Assert.Equal(new Vector3(2, 1, 0), first.transform.position);
        Assert.Equal(Color.red, first.GetComponent<SpriteRenderer>().color);
        EngineHost.RunFrames(30); // OnFinish at the clip's end
        Assert.False(first.activeInHierarchy);
        vfx.SpawnVFX("slash", Vector3.zero, 30);
        // The finished effect object is reused instead of a new one being made.
        Assert.Same(first, vfx.currentAssets.Single().VFXObject);
        Assert.True(first.activeInHierarchy);
        Assert.Equal(30, first.transform.eulerAngles.z, 3); // set, not added to the last angle
    }
}
