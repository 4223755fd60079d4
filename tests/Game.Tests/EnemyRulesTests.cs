using System.Collections.Generic;
using System.Reflection;
using EmotionNS;
using UnityEngine;
using Xunit;
using static WorldBuilder;
using Object = UnityEngine.Object;

/// <summary>The rules the enemy jobs rest on: the emotion matchup, the death sequence, the weighted pick.</summary>
public class EnemyRulesTests
{
    static BillEnemyEntity Bill => SceneBuilder.Enemy;

    /// <summary>An attacker with stats and the given emotion (not in play: its object stays off).</summary>
    static BillEnemyEntity Attacker(Emotion emotion)
    {
        var go = new GameObject("attacker");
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

        Assert.True(Bill.TakeDamage(Attacker(Emotion.FEAR), 4, Vector2.right)); // FEAR counters ANGER
        Assert.Equal(4f, Bill.Stats.HP, 3);
        Assert.Equal("HURT", Bill.actionState.CurrentState.name);
        Assert.Equal(Vector2.left, Bill.FacingDirection);                        // turned toward the hit
        Assert.False(Bill.TakeDamage(Attacker(Emotion.JOY), 4, Vector2.right)); // no hit while hurt
        Assert.Equal(4f, Bill.Stats.HP, 3);

        Bill.actionState.SwitchToState("IDLE");
        hud.SetActive(false);
        Assert.False(Bill.TakeDamage(Attacker(Emotion.ANGER), 2, Vector2.right)); // the same emotion heals
        Assert.Equal(7f, Bill.Stats.HP, 3);
        Assert.Equal("IDLE", Bill.actionState.CurrentState.name);
        Assert.True(hud.activeSelf);

        Assert.True(Bill.TakeDamage(Attacker(Emotion.JOY), 2, Vector2.right));  // no matchup: plain damage
        Assert.Equal(5f, Bill.Stats.HP, 3);

        Bill.actionState.SwitchToState("IDLE");
        Bill.Stats.HP = 1;
        Assert.True(Bill.TakeDamage(Attacker(Emotion.JOY), 2, Vector2.right));
        Assert.False(Bill.TakeDamage(Attacker(Emotion.FEAR), 2, Vector2.right)); // dead
        Assert.Equal(-1f, Bill.Stats.HP, 3);
    }

    [Fact]
    public void Death_OnlyOnce_SpriteFadesAndHidesAt07s_BillHidesAndDropsItsOrbAt1s()
    {
        Room();
        int died = 0;
        Bill.signalBus.On("enemyDied", () => died++);
        var sprite = Bill.SpriteCtrl.GetComponent<SpriteRenderer>();
        Bill.Stats.HP = 1;

        Assert.True(Bill.Hurt(5));
        Assert.Equal("DEAD", Bill.actionState.CurrentState.name);
        Assert.False(Bill.Die());
        Assert.False(Bill.Hurt(5));
        Assert.Equal(1, died);

        Frames(0.35f);
        Assert.Equal(0.5f, sprite.color.a, 1);
        Frames(0.4f);
        Assert.False(sprite.gameObject.activeSelf);
        Assert.True(Bill.gameObject.activeSelf);
        Assert.DoesNotContain(Object.FindObjectsOfType<EmotionOrbInteractableObject>(), o => o.emotion == Emotion.ANGER);
        Frames(0.3f);
        Assert.False(Bill.gameObject.activeSelf);
        Assert.Single(Object.FindObjectsOfType<EmotionOrbInteractableObject>(), o => o.emotion == Emotion.ANGER);
    }

    static SpawnableEntity Pick(Spawner s) => (SpawnableEntity)typeof(Spawner)
        .GetMethod("SelectEnemyBasedOnEmotion", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(s, null);

    /// <summary>Seeds Random so that its next Range(0, total) rolls the given value.</summary>
    static void Roll(int total, int roll)
    {
        int seed = 0;
        while (new System.Random(seed).Next(0, total) != roll) seed++;
        Random.InitState(seed);
    }

    [Fact]
    public void WeightedPick_WalksTheCumulativeWeights_TheFavouredEmotionGainsTenForGood()
    {
        EngineHost.Reset();
        var go = new GameObject("Spawner");
        go.SetActive(false);
        var spawner = go.AddComponent<Spawner>();
        var joy = new SpawnableEntity { emotion = Emotion.JOY, weight = 3 };
        var sad = new SpawnableEntity { emotion = Emotion.SAD, weight = 5 };
        spawner.SpawnableEntities = new List<SpawnableEntity> { joy, sad };
        spawner.favouredEmotion = Emotion.FEAR;

        // Weights 3 and 5: rolls 0 to 3 pick the first, 4 to 7 the second.
        foreach (var (roll, want) in new[] { (0, joy), (3, joy), (4, sad), (7, sad) })
        {
            Roll(8, roll);
            Assert.Same(want, Pick(spawner));
        }

        spawner.favouredEmotion = Emotion.SAD;
        Roll(18, 17);
        Assert.Same(sad, Pick(spawner));
        Assert.Equal(15, sad.weight);
        Roll(28, 3);
        Assert.Same(joy, Pick(spawner));
        Assert.Equal(25, sad.weight);
    }
}
