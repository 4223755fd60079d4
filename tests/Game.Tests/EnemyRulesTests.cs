/*
 * Checks two enemy rules on their own: how damage depends on the hitting entity's emotion against
 * the target's, and how the spawner's weighted pick behaves. Damage is dealt to the room's Bill by
 * throwaway hitters that carry only an emotion. The spawner's private pick method is reached
 * through reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using EmotionNS;
using UnityEngine;
using Xunit;
using static WorldBuilder;

/// <summary>The rules the enemies rest on: the emotion matchup, the weighted pick.</summary>
public class EnemyRulesTests
{
    static BillEnemyEntity Bill => SceneBuilder.Enemy;

    /// <summary>An attacker with stats and the given emotion (not in play: its object stays off).</summary>
    static BillEnemyEntity Attacker(Emotion emotion)
    {
        var go = new GameObject("attacker");
        // Kept inactive so the hitter takes no part in frame updates; only its CurrentEmotion
        // matters to TakeDamage.
        go.SetActive(false);
        var a = go.AddComponent<BillEnemyEntity>();
        a.CurrentEmotion = emotion;
        return a;
    }

    [Fact]
    public void TakeDamage_OppositeEmotionHurtsHalfAgainMore_SameEmotionHeals_OtherwisePlain_HurtOrDeadRefuse()
    {
        Room(); // Bill is ANGER, HP 10
        var hud = ((EnemyCanvasCtrl)Bill.CanvasCtrl).enemyHUD;

        // 10 - 4 × 1.5 leaves 4 HP, and the true result marks a landed hit.
        Assert.True(Bill.TakeDamage(Attacker(Emotion.FEAR), 4, Vector2.right)); // FEAR counters ANGER
        Assert.Equal(4f, Bill.Stats.HP, 3);
        Assert.Equal("HURT", Bill.actionState.CurrentState.name);
        Assert.Equal(Vector2.left, Bill.FacingDirection);                        // turned toward the hit
        Assert.False(Bill.TakeDamage(Attacker(Emotion.JOY), 4, Vector2.right)); // no hit while hurt
        Assert.Equal(4f, Bill.Stats.HP, 3);

        Bill.actionState.SwitchToState("IDLE");
        // The HUD is hidden first so the heal can be seen switching it back on.
        hud.SetActive(false);
        // HP 4 rises by 2 × 1.5 to 7.
        Assert.False(Bill.TakeDamage(Attacker(Emotion.ANGER), 2, Vector2.right)); // the same emotion heals
        Assert.Equal(7f, Bill.Stats.HP, 3);
        Assert.Equal("IDLE", Bill.actionState.CurrentState.name);
        Assert.True(hud.activeSelf);

        Assert.True(Bill.TakeDamage(Attacker(Emotion.JOY), 2, Vector2.right));  // no matchup: plain damage
        Assert.Equal(5f, Bill.Stats.HP, 3);

        Bill.actionState.SwitchToState("IDLE");
        Bill.Stats.HP = 1;
        // From 1 HP a plain 2 leaves -1 and still counts as a hit; the next hit is refused even
        // though FEAR counters ANGER.
        Assert.True(Bill.TakeDamage(Attacker(Emotion.JOY), 2, Vector2.right));
        Assert.False(Bill.TakeDamage(Attacker(Emotion.FEAR), 2, Vector2.right)); // dead
        Assert.Equal(-1f, Bill.Stats.HP, 3);
    }

    /// <summary>
    /// SelectEnemyBasedOnEmotion is private, so reflection invokes it on the spawner with no
    /// arguments.
    /// </summary>
    static SpawnableEntity Pick(Spawner s) => (SpawnableEntity)typeof(Spawner)
        .GetMethod("SelectEnemyBasedOnEmotion", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(s, null);

    [Fact]
    public void WeightedPick_EqualWeightsBothComeUp_AWeightOfZeroNever_TheFavouredEmotionGainsTenForGood()
    {
        EngineHost.Reset();
        var go = new GameObject("Spawner");
        go.SetActive(false);
        var spawner = go.AddComponent<Spawner>();
        var fear = new SpawnableEntity { emotion = Emotion.FEAR, weight = 0 };
        var joy = new SpawnableEntity { emotion = Emotion.JOY, weight = 1 };
        var sad = new SpawnableEntity { emotion = Emotion.SAD, weight = 1 };
        spawner.SpawnableEntities = new List<SpawnableEntity> { fear, joy, sad };
        spawner.favouredEmotion = Emotion.ANGER;

        // A fixed seed makes the 40 picks repeat the same way, so both weight-1 entries reliably
        // come up.
        Random.InitState(7);
        var picks = new List<SpawnableEntity>();
        for (int i = 0; i < 40; i++) picks.Add(Pick(spawner));
        Assert.Contains(joy, picks);
        Assert.Contains(sad, picks);
        Assert.DoesNotContain(fear, picks);

        spawner.favouredEmotion = Emotion.SAD;
        Pick(spawner);
        Pick(spawner);
        // Each pick with SAD favoured adds 10 to its weight and keeps it, so 1 + 10 + 10 = 21; the
        // earlier picks under ANGER, which no entry holds, left SAD at 1.
        Assert.Equal(21, sad.weight);
    }
}
