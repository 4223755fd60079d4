using System;
using EntitiesNS;
using UnityEngine;

/// <inheritdoc cref="BaseEnemyEntity" />
/// <summary> functionality for all boss entities (abstract class) </summary>
public abstract class BaseBossEntity : BaseEnemyEntity
{
    /// <summary> base stats for boss entity </summary>
    [Serializable]
    public class BossStats : EnemyStats
    {
        /// <inheritdoc />
        public BossStats(EmotionNS.Emotion emotion = EmotionNS.Emotion.NEUTRAL)
            : base(EmotionNS.Emotion.NEUTRAL)
        {
            // The base is always built with NEUTRAL, and the requested emotion is assigned here
            // afterwards.
            this.emotion = emotion;
            // HP and SP start at their maximums, using maxHP and maxSP as set by the time this
            // constructor runs.
            HP = maxHP;
            SP = maxSP;
        }
    }

    /// <value> Property <c>stats</c> gets BaseStats object for enemy entities </value>
    public override BaseStats Stats => stats;

    /// <inheritdoc />
    protected override void Start()
    {
        base.Start();
        // The sound is forced not to loop even if the clip is set up to loop.
        AudioCtrl.PlayAudio("jose-attack", -1, false).loop = false;
        signalBus.On("enemyDied", OnEnemyDefeat);
    }

    /// <inheritdoc />
    protected override void Update()
    {
    }

    /// <inheritdoc />
    protected override void OnEnemyDefeat()
    {
        AudioCtrl.PlayAudio("jose-hurt", -1, false).loop = false;
        // This signal is emitted immediately, while deactivation waits 1.5 seconds so the defeat
        // sound and any reaction can play out.
        signalBus.Emit("bossDied", this);
        const float delay = 1.5f;
        Timer.SetTimeout(() => { gameObject.SetActive(false); }, delay);
    }

    /// <summary> signals used for baseboss entity </summary>
    public struct Signals
    {
        /// <summary> key of signal that tells the boss is in the scene </summary>
        public const string BossEnter = "bossEnter";

        /// <summary> key of signal that tells the enemy is dead </summary>
        public const string BossDied = "bossDied";
    }

    /// <summary> possible states of enemy entity </summary>
    public enum State
    {
        /// <summary> default state </summary>
        IDLE,

        /// <summary> action state for summoning enemies </summary>
        ACT,

        /// <summary> attack state for melee attacks </summary>
        ATTACK,

        /// <summary> second attack state for melee attacks </summary>
        ATTACK2,

        /// <summary> after attack cooldown state </summary>
        POSTATTACK,

        /// <summary> state for blocking projectiles or any attack </summary>
        BLOCK,

        /// <summary> state for navigating to a location </summary>
        MOVE,

        /// <summary> state for shooting projectile </summary>
        RANGE,

        /// <summary> state for hurt </summary>
        HURT,

        /// <summary> death state </summary>
        DEAD
    }
}
