/*
 * The angel boss builds a fixed pool of hidden projectile objects once at start and hands them out
 * for shots. It also wires its action states into a transition graph keyed by state-name strings.
 * It runs a timed hurt sequence, in which an endurance value decides whether recovery is immediate
 * or delayed. On defeat it tears everything down after a delay. Start fills the pool before
 * subscribing OnEnemyDefeat to "enemyDied", so the pool exists before any defeat can destroy it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <inheritdoc />
/// <summary>
/// The script for the angel boss entity
/// </summary>
public class AngelBossEntity : BaseBossEntity
{
    /// <summary> prefab used to create the projectiles of the pool </summary>
    public GameObject projectilePrefab;

    /// <summary> true when a projectile should be shot </summary>
    public bool canShoot;

    /// <summary> set the size of the pool of projectiles </summary>
    public int poolSize = 3;
    private AudioSource hurtAudio;
    private AudioSource atkAudio;

    /// <summary> the pool of inactive projectiles </summary>
    public List<GameObject> projectilePool = new();

    /// <inheritdoc />
    protected override void Start()
    {
        base.Start();
        PopulatePool();
        signalBus.On("enemyDied", OnEnemyDefeat);
    }

    /// <summary> populate the projectile pool </summary>
    public void PopulatePool()
    {
        // Each pooled projectile starts inactive at the move collider's current position, so it is
        // positioned at the boss until it is activated.
        for (var i = 0; i < poolSize; i++)
        {
            var p = Instantiate(projectilePrefab);
            p.transform.position = MoveCollider.transform.position;
            p.SetActive(false);
            projectilePool.Add(p);
        }
    }

    /// <summary>
    /// method to get an inactive projectile
    /// </summary>
    /// <returns>returns the game object of the inactive projectile</returns>
    public GameObject GetProjectile()
    {
        // Where is lazy, so the loop stops at the first inactive projectile, activates it and
        // returns it.
        foreach (var p in projectilePool.Where(p => !p.activeInHierarchy))
        {
            p.SetActive(true);
            return p;
        }

        // When every projectile is active, a random one already in use is reused as it is. The int
        // overload of Random.Range excludes its maximum, so with three projectiles the index is 0,
        // 1 or 2.
        var index = Random.Range(0, projectilePool.Count);
        return projectilePool[index];
    }

    /// <summary>
    /// Method that will set a boolean to true which is true when a projectile should be shot
    /// </summary>
    public virtual void DoShoot()
    {
        // The laser is spawned only when the action controller is an AngeleyeActionCtrl. The
        // canShoot flag is set either way.
        canShoot = true;
        if (ActionCtrl is AngeleyeActionCtrl actionCtrl)
        {
            actionCtrl.SpawnLaser();
        }
    }

    /// <inheritdoc/>
    protected override void InitializeStates()
    {
        // Every State enum name becomes a state, and all later edges refer to these names, so each
        // string must match an enum member's ToString.
        actionState.CreateStates(Enum.GetNames(typeof(State)));

        actionState.ConnectStates(State.IDLE.ToString(), new[]
        {
            State.ATTACK, State.BLOCK, State.RANGE, State.MOVE, State.HURT, State.DEAD
        }.Select(st => st.ToString()).ToArray());

        // This wires many states into HURT. DEAD, HURT and ACT are not in this list, so they
        // cannot move to HURT.
        actionState.ConnectStates(new[]
        {
            State.IDLE, State.MOVE, State.ATTACK, State.ATTACK2,
            State.POSTATTACK, State.BLOCK, State.RANGE
        }.Select(st => st.ToString()).ToArray(), State.HURT.ToString());

        // HURT can only leave to IDLE or DEAD.
        actionState.ConnectStates(State.HURT.ToString(), new[]
        {
            State.IDLE, State.DEAD
        }.Select(st => st.ToString()).ToArray());

        // A killing blow may land while the boss moves or attacks.
        actionState.ConnectStates(new[]
        {
            State.MOVE, State.ATTACK, State.POSTATTACK
        }.Select(st => st.ToString()).ToArray(), State.DEAD.ToString());

        actionState.ConnectStates(State.MOVE.ToString(), new[]
        {
            State.IDLE, State.ATTACK, State.BLOCK, State.RANGE
        }.Select(st => st.ToString()).ToArray());

        actionState.ConnectStates(State.ATTACK.ToString(), new[]
        {
            State.POSTATTACK
        }.Select(st => st.ToString()).ToArray());

        actionState.ConnectStates(State.POSTATTACK.ToString(), new[]
        {
            State.IDLE
        }.Select(st => st.ToString()).ToArray());

        actionState.ConnectStates(State.BLOCK.ToString(), new[]
        {
            State.IDLE
        }.Select(st => st.ToString()).ToArray());

        actionState.ConnectStates(State.RANGE.ToString(), new[]
        {
            State.IDLE
        }.Select(st => st.ToString()).ToArray());

        actionState.ConnectStates(State.ACT.ToString(), new[]
        {
            State.IDLE
        }.Select(st => st.ToString()).ToArray());

        // Every state, including DEAD and ACT itself, can move to ACT. nameof yields "ACT", the
        // same string as its ToString.
        actionState.ConnectStates(new[]
        {
            State.IDLE, State.MOVE, State.ATTACK, State.ATTACK2,
            State.POSTATTACK, State.BLOCK, State.RANGE, State.ACT, State.HURT, State.DEAD
        }.Select(st => st.ToString()).ToArray(), nameof(State.ACT));
    }

    /// <inheritdoc />
    protected override void Update() { }

    /// <inheritdoc />
    protected override void OnEnemyDefeat()
    {
        // This override does not call the base version, so the base boss sound and "bossDied"
        // signal are not produced here.
        const float delay = 1.5f;
        Timer.SetTimeout(() =>
        {
            gameObject.SetActive(false);
            foreach (var projectile in projectilePool)
            {
                Destroy(projectile);
            }

            // GameObject.Find returns null when no object is named "LevelManager", and the
            // GetComponent call would then throw inside the timeout.
            var levelManager = GameObject.Find("LevelManager").GetComponent<BossLevelManager>();
            levelManager.isBossDead = true;

            SpawnOrbOnDeath();
        }, delay);
    }

    /// <inheritdoc />
    public override bool TryGuard(EntitiesNS.IAttacker attacker, float amt, Vector2 dir)
        => false;

    /// <inheritdoc />
    public override bool TryInteract(EntitiesNS.IInteractable interactable, Vector2 position)
        => false;

    /// <inheritdoc />
    public override bool TryTouch(EntitiesNS.ITouchable touchable, Vector2 position)
        => false;

    /// <inheritdoc />
    public virtual void SetEmotion(EmotionNS.Emotion emotion)
    {
        stats.emotion = emotion;
    }

    /// <inheritdoc />
    public override void DoHurt()
    {
        // Turning off the hurt box as both component and object stops further hits from
        // registering during the hurt window.
        if (MoveCtrl is AngeleyeMoveCtrl moveCtrl) moveCtrl.isAnticipating = false;
        HurtBox.enabled = false;
        HurtBox.gameObject.SetActive(false);

        var actionCtrl = ActionCtrl as EnemyActionCtrl;
        var moveComp = MoveCollider.GetComponent<ColliderLayerComp>();

        actionCtrl.canBeHurt = true;
        // Cancelling the pending timer means that a new hit restarts the hurt sequence instead of
        // letting an older one finish.
        Timer.ClearInstance(hurtTimer);
        hurtTimer = Timer?.SetTimeout(() =>
        {
            actionCtrl.canBeHurt = false;

            moveComp.DisableCollisionForTarget("entity");
            var sprRenderers = SpriteCtrl.GetComponentsInChildren<SpriteRenderer>();
            var alphas = new Dictionary<SpriteRenderer, float>();
            // Alphas are scaled, not set. For example, an alpha of 1 with a hurtFadeAlpha of 0.5
            // becomes 0.5, and the original alpha is kept in the dictionary for restoring.
            var fadeAlpha = actionCtrl.hurtFadeAlpha;
            foreach (var renderer in sprRenderers)
            {
                var prevColor = renderer.color;
                alphas[renderer] = renderer.color.a;
                prevColor.a *= fadeAlpha;
                renderer.color = prevColor;
            }

            // postHurt undoes the hurt setup: it re-enables the hurt box and entity collision and
            // puts back each renderer's saved alpha.
            Action postHurt = () =>
            {
                HurtBox.enabled = true;
                HurtBox.gameObject.SetActive(true);

                moveComp.EnableCollisionForTarget("entity");
                foreach (var renderer in sprRenderers)
                {
                    var prevColor = renderer.color;
                    prevColor.a = alphas[renderer];
                    renderer.color = prevColor;
                }
            };

            // While endurance is positive, each hurt removes enduranceRate and recovery is
            // immediate. For example, with endurance 1 and a rate of 0.4, three hits leave 0.6,
            // 0.2 and -0.2, and the fourth takes the delayed path.
            if (endurance > 0f)
            {
                endurance -= enduranceRate;
                Timer.ClearInstance(enduranceTimer);
                // The reset is rescheduled on each hit, so endurance returns to 1 only after
                // postHurtTime plus hurtTime pass with no further hit.
                enduranceTimer = Timer.SetTimeout(() =>
                {
                    endurance = 1f;
                }, actionCtrl.postHurtTime + actionCtrl.hurtTime);
                postHurt();
                return;
            }

            // Once endurance is spent, the boss stays faded and unhittable for postHurtTime, then
            // endurance resets and the hurt setup is undone.
            Timer.ClearInstance(hurtTimer);
            hurtTimer = Timer?.SetTimeout(() =>
            {
                endurance = 1f;
                postHurt();
            }, actionCtrl.postHurtTime);
        }, actionCtrl.hurtTime);

        if (CanvasCtrl is EnemyCanvasCtrl enemyCanvasCtrl)
        {
            // The HUD stays up for the whole hurt-plus-recovery span.
            enemyCanvasCtrl.ShowEnemyHUD(actionCtrl.hurtTime + actionCtrl.postHurtTime);
        }
    }

    /// <summary> signals used for angel boss entity </summary>
    public struct Signals
    {
        /// <summary> key of the angel signal </summary>
        public const string Angel = "angel";
    }
}
