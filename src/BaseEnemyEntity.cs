/*
 * Gives enemies their shared combat behaviour: an action state machine keyed by the State names,
 * stats, collider lookups by layer, and timed hurt, guard, push and death sequences. A hit flows
 * from TryAttack on the attacker to TakeDamage on the target. TakeDamage compares emotions to pick
 * Hurt or Heal, Hurt runs DoHurt and may call Die, and Die emits EnemyDied, which Start wired to
 * OnEnemyDefeat. Most timed effects run on the TimerManager given by Timer, and Start must build
 * the states before anything switches them.
 */
using System.Collections.Generic;
using System.Linq;
using EmotionNS;
using EntitiesNS;
using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using TMPro;

public abstract class BaseEnemyEntity : LiveEntity
{
    public GameObject orbSpawnPrefab;
    [SerializeField]
    protected EnemyStats stats = new EnemyStats();
    /// <summary>
    /// endurance starts at 1 and drops by enduranceRate on each hurt. While it is above 0 the enemy
    /// recovers right after hurtTime; once it is 0 or below, the next hurt adds a postHurtTime
    /// pause. With 0.34 a run of hits takes it 1 → 0.66 → 0.32 → -0.02, so the fourth hit in a row
    /// gets the long pause.
    /// </summary>
    public float endurance = 1;
    public float enduranceRate = 0.34f;
    /// <summary>
    /// TakeDamage applies these when the emotion comparison is positive (damage) or negative
    /// (heal); with amt 4 both give 6.
    /// </summary>
    public float hurtEmotionMultiplier = 1.5f;
    public float healEmotionMultiplier = 1.5f;

    protected TimerInstance hurtTimer;
    protected TimerInstance enduranceTimer;

    /// <summary>
    /// The ToString names of these values are the state keys, so string literals used elsewhere
    /// such as "HURT", "DEAD" and "BLOCK" must match them exactly.
    /// </summary>
    public enum State
    {
        IDLE,
        ACT,
        ATTACK,
        ATTACK2,
        POSTATTACK,
        BLOCK,
        MOVE,
        RANGE,
        HURT,
        DEAD,
    }

    /// <summary>
    /// Enemy stats keep one fixed emotion, with intensity and amount pinned at 1. Field
    /// initializers run before the constructor body, so HP and SP start at the default maxHP and
    /// maxSP of 10.
    /// </summary>
    [System.Serializable]
    public class EnemyStats : BaseStats
    {
        [SerializeField]
        public Emotion emotion = Emotion.NEUTRAL;
        public override float MAX_HP { get => maxHP; set => maxHP = value; }
        public override float MAX_SP { get => maxSP; set => maxSP = value; }
        public override Emotion CurrentEmotion => emotion;
        public override int EmotionIntensity => 1;
        public override float EmotionAmount => 1f;
        public float maxHP = 10;
        public float maxSP = 10;
        public float SP_USE = 50;
        public EnemyStats(Emotion emotion = Emotion.NEUTRAL)
        {
            this.emotion = emotion;
            HP = maxHP;
            SP = maxSP;
        }
    }
    /// <summary>
    /// Looks up the TimerManager on every access and adds one when none exists, so a manager is
    /// created on demand.
    /// </summary>
    public TimerManager Timer
    {
        get
        {
            TimerManager comp = GetComponent<TimerManager>();
            if (!comp)
            {
                comp = gameObject.AddComponent<TimerManager>();
            }
            return comp;
        }
    }

    /// <summary>
    /// The attack hitbox comes from the action controller only when it is an EnemyActionCtrl; other
    /// controllers give null here and an empty array from HitBoxes.
    /// </summary>
    public override Collider2D HitBox
    {
        get
        {
            if (ActionCtrl as EnemyActionCtrl)
                return (ActionCtrl as EnemyActionCtrl).attackHitBox;
            return null;
        }
    }

    public override Collider2D[] HitBoxes
    {
        get
        {
            if (ActionCtrl is EnemyActionCtrl)
                return (ActionCtrl as EnemyActionCtrl).attackHitBoxes;
            return new Collider2D[] { };
        }
    }

    /// <summary>
    /// The array properties collect the colliders that CollisionCtrl reports on a named layer, and
    /// each single-collider property returns the first of them or null when there are none.
    /// </summary>
    public override Collider2D[] HurtBoxes
    {
        get
        {
            return CollisionCtrl.GetCollidersWithLayer("hurtbox").ToArray();
        }
    }
    public override Collider2D HurtBox
    {
        get
        {

            var hbs = HurtBoxes;
            if (hbs.Length == 0)
                return null;
            return hbs[0];
        }
    }

    public override Collider2D GuardBox
    {
        get
        {
            var guardBoxes = GuardBoxes;
            if (guardBoxes.Length == 0)
                return null;
            return guardBoxes[0];
        }
    }

    public override Collider2D[] GuardBoxes
    {
        get
        {
            return CollisionCtrl.GetCollidersWithLayer("guardbox").ToArray();
        }
    }

    public override BaseStats Stats
    {
        get
        {
            return stats;
        }
    }
    /// <summary>
    /// Setting the emotion writes into the stats, which is where EnemyStats.CurrentEmotion reads it
    /// from.
    /// </summary>
    public override Emotion CurrentEmotion
    {
        get => stats.CurrentEmotion; set
        {
            stats.emotion = value;
        }
    }
    public override Collider2D TriggerBox
    {
        get
        {
            var triggerBoxes = TriggerBoxes;
            if (triggerBoxes.Length == 0)
                return null;
            return triggerBoxes[0];
        }
    }

    public override Collider2D[] TriggerBoxes
    {
        get
        {
            return CollisionCtrl.GetCollidersWithLayer("triggerbox").ToArray();
        }
    }
    public override Collider2D[] MoveColliders
    {
        get
        {
            return CollisionCtrl.GetCollidersWithLayer("movebox").ToArray();
        }
    }
    public override Collider2D MoveCollider
    {
        get
        {
            var moveColliders = MoveColliders;
            if (moveColliders.Length == 0)
                return null;
            return moveColliders[0];
        }
    }
    public override Rigidbody2D KinematicBody
    {
        get
        {
            return GetComponent<Rigidbody2D>();
        }
    }
    public override Vector2 MotionDirection { get => MoveCtrl.motionDir; set => MoveCtrl.motionDir = value; }
    public override Vector2 FacingDirection { get => MoveCtrl.facingDir; set => MoveCtrl.facingDir = value; }
    public override float MoveSpeed { get => MoveCtrl.movementSpeed; set => MoveCtrl.movementSpeed = value; }
    /// <summary>
    /// Depth is the z coordinate of the rigidbody's transform; TryElevate adds to it.
    /// </summary>
    public override float Depth
    {
        get
        {
            return KinematicBody.transform.position.z;
        }
        set
        {
            var position = KinematicBody.transform.position;
            position.z = value;
            KinematicBody.transform.position = position;
        }
    }
    protected BaseEnemyEntity() { }

    /// <summary>
    /// Signal name that Die emits on the entity's own bus and Start listens for.
    /// </summary>
    public struct Signals
    {
        public const string EnemyDied = "enemyDied";
    }

    /// <summary>
    /// Attacker colliders blocked recently; TryGuard answers true for them without calling
    /// TakeBlock again until their timeout removes them.
    /// </summary>
    protected List<Collider2D> blockedCache = new List<Collider2D>();

    /// <summary>
    /// States must exist before any switch, so InitializeStates runs first; the cutscene handlers
    /// force ACT on entry and IDLE on exit.
    /// </summary>
    protected virtual void Start()
    {
        InitializeStates();
        InitializeControllers();
        InitializeVisibilityHandlers();
        signalBus.On(Signals.EnemyDied, OnEnemyDefeat);
        GameManager.SignalBus.On("enterCutScene", () =>
        {
            actionState.SwitchToState(State.ACT.ToString());
        });
        GameManager.SignalBus.On("exitCutScene", () =>
        {
            actionState.SwitchToState(State.IDLE.ToString());
        });
    }

    /// <summary>
    /// Hands this entity to each controller that is present and skips missing ones.
    /// </summary>
    protected override void InitializeControllers()
    {
        if (MoveCtrl)
        {
            MoveCtrl.entity = this;
        }
        if (SpriteCtrl)
        {
            SpriteCtrl.entity = this;
        }
        if (CanvasCtrl)
        {
            CanvasCtrl.entity = this;
        }
        if (ActionCtrl)
        {
            ActionCtrl.entity = this;
        }
        if (AudioCtrl)
        {
            AudioCtrl.entity = this;
        }
    }
    protected override void InitializeStates()
    {
        // Creates one state per enum name, then connects the names with one another;
        // BillEnemyEntity replaces this with an explicit transition graph.
        actionState.CreateStates(System.Enum.GetNames(typeof(State)));
        actionState.InterConnectStates(System.Enum.GetNames(typeof(State)));

    }
    protected virtual void Update()
    {

    }

    /// <summary>
    /// Places the orb at the sprite's position and gives it this enemy's emotion; the prefab must
    /// hold an EmotionOrbInteractableObject in its children. Without a prefab nothing happens.
    /// </summary>
    protected virtual void SpawnOrbOnDeath()
    {

        if (!orbSpawnPrefab)
        {
            return;
        }
        var obj = GameObject.Instantiate(orbSpawnPrefab);
        obj.transform.position = SpriteCtrl.transform.position;
        obj.GetComponentInChildren<EmotionOrbInteractableObject>().emotion = CurrentEmotion;
    }

    /// <summary>
    /// Runs when EnemyDied fires and deactivates the whole object 1.5 s later, after DoDie's 0.7 s
    /// fade has ended.
    /// </summary>
    protected virtual void OnEnemyDefeat()
    {
        float fadeOutTime = 1.5f;
        Timer.SetTimeout(() => gameObject.SetActive(false), fadeOutTime, TimeProcessMode.IDLE);

    }
    /// <summary>
    /// Returns false with no side effects when the state machine refuses DEAD. The switch comes
    /// before the signal so listeners already see IsDead as true.
    /// </summary>
    public override bool Die()
    {
        if (!actionState.CanSwitchTo("DEAD"))
        {
            return false;
        }
        actionState.SwitchToState("DEAD");
        signalBus.Emit(Signals.EnemyDied, true);

        DoDie();
        return true;
    }
    /// <summary>
    /// The cast goes through object, so it throws InvalidCastException when this entity is not a T.
    /// </summary>
    public override void Do<T>(System.Action<T> action)
    {
        action.Invoke((T)(object)this);
    }

    public override void DoAttack()
    {

    }

    public override void DoDestroy()
    {

    }
    /// <summary>
    /// Cancels any pending hurt callback, records each sprite's starting alpha, then fades the
    /// sprites over 0.7 s on the global timer and hides the sprite object at the end. Each step
    /// sets alpha to start × (1 − t), so a sprite at 0.8 is at 0.4 when t is 0.5. Sprites destroyed
    /// in the meantime are skipped.
    /// </summary>
    public override void DoDie()
    {
        hurtTimer?.manager?.ClearInstance(hurtTimer);
        SpriteRenderer[] sprRenderers = SpriteCtrl.GetComponentsInChildren<SpriteRenderer>();
        Dictionary<SpriteRenderer, float> alphas = new Dictionary<SpriteRenderer, float>();
        foreach (var spr in sprRenderers)
        {
            var curColor = spr.color;
            alphas[spr] = spr.color.a;

        }
        hurtTimer = GameManager.Timer.SetTimeout(() =>
        {

            SpriteCtrl.gameObject.SetActive(false);
        }, (t) =>
        {
            foreach (var spr in sprRenderers)
            {
                if (spr)
                {
                    var color = spr.color;
                    color.a = alphas[spr] * (1 - t);
                    spr.color = color;
                }
            }
        }, 0.7f, TimeProcessMode.IDLE);
    }
    public override void DoGuard()
    {

    }

    /// <summary>
    /// Shows the HUD for the same span as a hurt sequence and plays the heal effect at the first
    /// hurtbox; it expects an EnemyActionCtrl.
    /// </summary>
    public override void DoHeal()
    {
        var actionCtrl = ActionCtrl as EnemyActionCtrl;
        (CanvasCtrl as EnemyCanvasCtrl)?.ShowEnemyHUD(actionCtrl.hurtTime + actionCtrl.postHurtTime);
        FindAnyObjectByType<VFXManager>()?.SpawnVFX("heal", HurtBox.transform.position);
    }

    /// <summary>
    /// Switches to HURT and removes the hurtbox so no further hit lands. After hurtTime it fades
    /// the sprites by hurtFadeAlpha and turns off collision with entities. An earlier hurt timeout
    /// is cancelled first, so each new hit restarts the timing.
    /// </summary>
    public override void DoHurt()
    {
        if (!actionState.CanSwitchTo("HURT")) return;
        actionState.SwitchToState("HURT");
        HurtBox.enabled = false;
        HurtBox.gameObject.SetActive(false);
        var actionCtrl = ActionCtrl as EnemyActionCtrl;
        var moveComp = MoveCollider.GetComponent<ColliderLayerComp>();
        actionCtrl.canBeHurt = true;
        Timer.ClearInstance(hurtTimer);
        hurtTimer = Timer?.SetTimeout(() =>
        {
            actionCtrl.canBeHurt = false;
            moveComp.DisableCollisionForTarget("entity");
            SpriteRenderer[] sprRenderers = SpriteCtrl.GetComponentsInChildren<SpriteRenderer>();
            Dictionary<SpriteRenderer, float> alphas = new Dictionary<SpriteRenderer, float>();
            float fadeAlpha = actionCtrl.hurtFadeAlpha;

            foreach (var spr in sprRenderers)
            {
                var color = spr.color;
                alphas[spr] = spr.color.a;
                color.a *= fadeAlpha;
                spr.color = color;

            }
            // postHurt undoes all of that: the hurtbox comes back, the state returns to IDLE,
            // entity collision is restored, and each sprite's recorded alpha is put back.
            System.Action postHurt = () =>
            {
                HurtBox.enabled = true;
                HurtBox.gameObject.SetActive(true);
                actionState.SwitchToState("IDLE");
                moveComp.EnableCollisionForTarget("entity");
                foreach (var spr in sprRenderers)
                {
                    var color = spr.color;
                    color.a = alphas[spr];
                    spr.color = color;
                }
            };
            // While endurance lasts, recovery is immediate and endurance resets to 1 after
            // hurtTime + postHurtTime, a timer each such hurt restarts. Once endurance is spent,
            // both recovery and the reset wait another postHurtTime.
            if (endurance > 0)
            {
                endurance -= enduranceRate;

                Timer.ClearInstance(enduranceTimer);
                enduranceTimer = Timer.SetTimeout(() =>
                {
                    endurance = 1;
                }, actionCtrl.postHurtTime + actionCtrl.hurtTime, TimeProcessMode.IDLE);
                postHurt();
            }
            else
            {
                Timer.ClearInstance(hurtTimer);
                hurtTimer = Timer?.SetTimeout(() =>
                {
                    endurance = 1;
                    postHurt();
                }, actionCtrl.postHurtTime, TimeProcessMode.IDLE);
            }
        }, actionCtrl.hurtTime, TimeProcessMode.IDLE);
        (CanvasCtrl as EnemyCanvasCtrl)?.ShowEnemyHUD(actionCtrl.hurtTime + actionCtrl.postHurtTime);

    }

    public override void DoInteract()
    {

    }

    public override void DoMove()
    {

    }

    public override void DoTouch()
    {

    }
    /// <summary>
    /// Refuses when there are no stats or HP is already at least maxHP; otherwise it adds the full
    /// amount and runs DoHeal.
    /// </summary>
    public override bool Heal(float amt)
    {
        if (Stats == null)
        {
            return false;
        }
        var stats = Stats as BaseEnemyEntity.EnemyStats;
        if (Stats.HP >= stats.maxHP)
        {
            return false;
        }
        Stats.HP += amt;
        DoHeal();
        return true;
    }
    /// <summary>
    /// Ignores an entity already at 0 HP or below. DoHurt runs before the death check, so a killing
    /// hit still enters HURT before Die switches to DEAD.
    /// </summary>
    public override bool Hurt(float amt)
    {
        if (Stats == null)
        {
            return false;
        }
        if (Stats.HP <= 0)
        {
            return false;
        }
        Stats.HP -= amt;
        DoHurt();
        if (Stats.HP <= 0)
        {
            Die();
        }
        return true;
    }

    public virtual bool IsAttacking()
    {
        return actionState.isCurrentState("ATTACK") || actionState.isCurrentState("ATTACK2") || actionState.isCurrentState("POSTATTACK");
    }
    public override bool IsDead()
    {
        return actionState.isCurrentState("DEAD");
    }

    public override bool IsHurting()
    {
        return actionState.isCurrentState("HURT");
    }

    /// <summary>
    /// Unlike TryMove, this runs DoMove before moving, whether or not the move succeeds.
    /// </summary>
    public override void Move(Vector2 motionDir)
    {
        MotionDirection = motionDir;
        DoMove();
        MoveCtrl.TryMove(motionDir, MoveSpeed);
    }
    /// <summary>
    /// HURT and DEAD make the enemy ignore hits, so the hurt sequence also serves as a short window
    /// where hits do nothing. A guarded hit in BLOCK deals nothing. Otherwise
    /// EmotionModel.CompareEmotion decides: positive scales damage, negative heals and reports no
    /// hit, and zero applies amt as is. Attackers without stats count as zero.
    /// </summary>
    public override bool TakeDamage(IAttacker attacker, float amt, Vector2 dir)
    {
        if (IsHurting() || IsDead())
        {
            return false;
        }
        if (actionState.isCurrentState("BLOCK") && TryGuard(attacker, amt, dir))
        {
            return false;
        }
        int balance = 0;
        if (attacker is IHasStats)
        {
            Emotion attackerEmotion = (attacker as IHasStats).CurrentEmotion;
            balance = EmotionModel.CompareEmotion(CurrentEmotion, attackerEmotion);

        }
        bool hurtCheck = false;
        if (balance > 0)
        {
            hurtCheck = Hurt(amt * hurtEmotionMultiplier);
        }
        else if (balance < 0)
        {
            Heal(amt * healEmotionMultiplier);
            hurtCheck = false;
        }
        else
        {
            hurtCheck = Hurt(amt);
        }
        if (hurtCheck)
        {
            // On a hit the enemy turns to face back along the attack direction.
            FacingDirection = -dir;
        }
        return hurtCheck;
    }

    /// <summary>
    /// Hits only if one of the target's hurtboxes touches this enemy's hitbox. Damage scales by the
    /// saved difficulty, where 0 or below, which is also what PlayerPrefs returns for a missing
    /// key, counts as 1; 10 damage at difficulty 1.5 becomes 15. A landed hit pushes pushable
    /// targets and adds 0.334 of this enemy's emotion to emotional ones.
    /// </summary>
    public override bool TryAttack(IDamageable target, float dmg, Vector2 dir)
    {
        bool didHit = false;
        foreach (var hurtbox in target.HurtBoxes)
        {
            if (hurtbox && hurtbox.IsTouching(HitBox))
            {
                didHit = true;
                break;
            }
        }
        float difficulty = PlayerPrefs.GetFloat("difficulty");
        if (difficulty <= 0)
        {
            difficulty = 1f;
        }
        dmg *= difficulty;
        if (!didHit)
        {
            return false;
        }
        bool hit = target.TakeDamage(this, dmg, dir);
        if (hit)
        {
            if (target is IPushable pushable)
            {
                pushable.TryPush(dir, knockBackPower, knockBackTime);
            }
            (target as IEmotional)?.GainEmotion(CurrentEmotion, 0.334f);
            DoAttack();
        }
        return hit;
    }

    public override bool TryElevate(float depth)
    {
        Depth += depth;
        return true;
    }
    /// <summary>
    /// Returns true when the guard box touched an attacker hitbox and TakeBlock took the hit, or
    /// the hitbox was blocked recently, so TakeDamage counts it as guarded.
    /// </summary>
    public override bool TryGuard(IAttacker attacker, float amt, Vector2 dir)
    {
        var guardBox = GuardBox;
        var attackerHitBoxes = attacker.HitBoxes;
        EnemyActionCtrl actionCtrl = ActionCtrl as EnemyActionCtrl;
        // Only an active BLOCK with a guard box and an EnemyActionCtrl can take a new block; the
        // guard box is switched on so its current collisions can be read.
        if (actionState.isCurrentState("BLOCK") && GuardBox && actionCtrl)
        {
            guardBox.gameObject.SetActive(true);
            var colliders = guardBox.GetComponent<ColliderLayerComp>().GetCurrentCollisions(guardBox);
            List<Collider2D> blockHitboxes = new List<Collider2D>(attackerHitBoxes);
            foreach (var coll in colliders)
            {
                // A collider still in the cache counts as blocked at once, without spending
                // another TakeBlock.
                if (blockedCache.Contains(coll))
                {
                    return true;
                }
                if (blockHitboxes.Contains(coll))
                {
                    var blocked = actionCtrl.TakeBlock(amt);
                    // The cache entry lives 1.5 × blockTime, where blockTime = SPD × (actionTime +
                    // actionCoolDown); for SPD 1, actionTime 0.4 and cooldown 0.6 that is 1.5 s.
                    // The collider is cached only when TakeBlock succeeds, but DoGuard runs either
                    // way.
                    float blockTime = (this.stats.SPD) * (actionCtrl.actionTime + actionCtrl.actionCoolDown);

                    if (blocked)
                    {
                        blockedCache.Add(coll);
                        Timer.SetTimeout(() =>
                        {
                            blockedCache.Remove(coll);
                        }, blockTime * 1.5f, TimeProcessMode.IDLE);
                    }
                    DoGuard();
                    return blocked;
                }
            }
        }
        else if (blockedCache.Count > 0)
        {
            // Outside BLOCK, a hit from a cached collider is still reported as guarded until its
            // entry expires.
            List<Collider2D> blockHitboxes = new List<Collider2D>(attackerHitBoxes);
            foreach (var coll in blockedCache)
            {
                if (blockHitboxes.Contains(coll))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Each Try method runs its matching Do hook only when the action succeeded.
    /// </summary>
    public override bool TryInteract(IInteractable interactable, Vector2 position)
    {
        bool interacted = interactable.InteractBy(this);
        if (interacted)
        {
            DoInteract();
        }
        return interacted;
    }

    public override bool TryMove(Vector2 motionDir, float speed)
    {
        bool moved = MoveCtrl.TryMove(motionDir, speed);
        if (moved)
        {
            DoMove();
        }
        return moved;
    }

    public override bool TryTouch(ITouchable touchable, Vector2 position)
    {
        bool touched = touchable.TouchBy(this, position);
        if (touched)
        {
            DoTouch();
        }
        return touched;
    }
    public override void DoPush()
    {
    }

    /// <summary>
    /// Each tick moves along dir, with speed falling linearly from full toward 0 as t rises. The
    /// finishing callback makes one more move at full speed and then calls DoPush. It always
    /// returns true.
    /// </summary>
    public override bool TryPush(Vector2 dir, float speed, float time)
    {
        Timer.SetTimeout(() =>
        {
            TryMove(dir, speed);
            DoPush();
        }, (t) =>
        {
            var position = Easing.Quadratic.In(t);
            var speed_ = Mathf.Lerp(0, speed, 1 - t);
            TryMove(dir, speed_);
        }, time, TimeProcessMode.IDLE);

        return true;
    }

    
}
