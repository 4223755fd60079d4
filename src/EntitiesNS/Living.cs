/*
 * Declares the abstract layers above Entity for things that fight and take damage. LiveEntity adds
 * hit, hurt and guard colliders, stats, a string-keyed action state machine and slots for its
 * controllers, which InitializeVisibilityHandlers registers with child visibility handlers.
 * CharacterEntity adds an emotion model that ChangeEmotion writes to. Projectile stands apart as a
 * plain MonoBehaviour, not an Entity: it can attack and be touched, and by default any hit that
 * reaches its hurtbox ends it through Die.
 */
using System;
using UnityEngine;

using TMPro;

namespace EntitiesNS
{
    using EmotionNS;
    using SignalBusNS;
    using StateMachineNS;

    
    /// <summary>
    /// Abstract contract only; subclasses implement both Initialize hooks and every state and
    /// combat method.
    /// </summary>
    public abstract class LiveEntity : Entity, IAttacker, IDamageable, ILiving, IGuarder, IHasStats
    {
        public bool invincible;
        public float knockBackPower = 2f;
        public float knockBackTime = 1f;
        public BaseMoveCtrl MoveCtrl;
        public BaseCanvasCtrl CanvasCtrl;
        public BaseSpriteCtrl SpriteCtrl;
        public BaseActionCtrl ActionCtrl;
        public BaseAudioCtrl AudioCtrl;
        public CollisionCtrl CollisionCtrl;


        #region Components Abstract

        public abstract Collider2D HitBox { get; }
        public abstract Collider2D[] HitBoxes { get; }
        public abstract Collider2D[] HurtBoxes { get; }
        public abstract Collider2D HurtBox { get; }
        public abstract Collider2D GuardBox { get; }
        public abstract Collider2D[] GuardBoxes { get; }
        #endregion
        public abstract BaseStats Stats { get; }
        public abstract Emotion CurrentEmotion { get; set; }

        protected abstract void InitializeControllers();
        protected abstract void InitializeStates();
        /// <summary>
        /// Run after the controller fields are set: they are read at call time, and an unset one is
        /// added to the list as null. The Contains checks keep a second call from duplicating
        /// entries. Only the move, canvas, sprite and action controllers are registered; audio and
        /// collision are left out.
        /// </summary>
        protected virtual void InitializeVisibilityHandlers()
        {

            foreach (var vh in GetComponentsInChildren<VisibilityHandler>())
            {
                var list = vh.componentsToHandle;

                if (!list.Contains(ActionCtrl)) { list.Add(ActionCtrl); }
                if (!list.Contains(SpriteCtrl)) { list.Add(SpriteCtrl); }
                if (!list.Contains(CanvasCtrl)) { list.Add(CanvasCtrl); }
                if (!list.Contains(MoveCtrl)) { list.Add(MoveCtrl); }

                // Disabling follows registration so the call also covers the controllers just
                // added.
                vh.DisableComponents();
            }
        }

        #region Method Groups
        /// <summary>
        /// States are named by the enum's text, so the machine starts in "IDLE", the same string
        /// State.IDLE.ToString() produces anywhere else.
        /// </summary>
        public StateMachine actionState = new StateMachine(State.IDLE.ToString());
        public enum State {
            IDLE,
            ACT, ATTACK, ATTACK2, POSTATTACK, BLOCK, MOVE, RANGE, // Control Flow States
            HURT, // Movement-blocking States
            DEAD
        }
        #region DO Methods
        public virtual void DoAttack() { }
        public virtual void DoDestroy() { }
        public virtual void DoDie() { }
        public virtual void DoGuard() { }
        public virtual void DoHeal() { }
        public virtual void DoHurt() { }
        #endregion
        #endregion

        #region States
        public abstract bool Die();
        public abstract bool Heal(float amt);
        public abstract bool Hurt(float amt);
        public abstract bool IsHurting();
        public abstract bool IsDead();
        #endregion
        #region Misc
        public abstract bool TakeDamage(IAttacker attacker, float amt, Vector2 dir);
        public abstract bool TryAttack(IDamageable target, float dmg, Vector2 dir);
        public abstract bool TryGuard(IAttacker target, float amt, Vector2 dir);
        #endregion
    }

    public abstract class CharacterEntity : LiveEntity, IEmotional
    {
        /// <summary>
        /// Serialized default instance; ChangeEmotion below writes to this field directly, not
        /// through the abstract EmotionModel property, whose getter each subclass defines.
        /// </summary>
        [SerializeField] protected EmotionModel emotionModel = new EmotionModel();
        public BaseInputCtrl InputCtrl;

        #region Properties
        public abstract EmotionModel EmotionModel { get; }
        #endregion
        #region Abstract Methods
        public abstract bool AdjustEmotion(float amt);
        /// <summary>
        /// Always reports success and does not call DoEmotionChange itself.
        /// </summary>
        public virtual bool ChangeEmotion(Emotion emotion)
        {
            emotionModel.SwitchEmotion(emotion);
            return true;
        }
        public abstract void DoEmotionChange();
        public abstract bool GainEmotion(Emotion emotion, float amt);
        public abstract bool LoseEmotion(float amt);
        #endregion
    }

    /// <summary>
    /// Projectile - A moving Entity that can either attack or be destroyed, but must provide hitboxes for both.
    /// </summary>
    public abstract class Projectile : MonoBehaviour, IMover, IAttacker, ITouchable, IDamageable, ILiving
    {
        public Entity entitySource;

        public float damage = 1f;

        /// <summary>
        /// Unlike LiveEntity's version it registers nothing, only disabling whatever each handler
        /// already lists.
        /// </summary>
        protected virtual void InitializeVisibilityHandlers()
        {

            foreach (var vh in GetComponentsInChildren<VisibilityHandler>())
            {
                vh.DisableComponents();
            }
        }

        #region Properties (Sub-Hitboxes of Entity Box)
        public abstract Collider2D[] MoveColliders { get; }
        public abstract Collider2D MoveCollider { get; }
        public abstract Rigidbody2D KinematicBody { get; }

        #endregion

        #region Properties
        public abstract Vector2 MotionDirection { get; set; }
        public abstract Vector2 FacingDirection { get; set; }
        public abstract float MoveSpeed { get; set; }
        public abstract float Depth { get; set; }
        #endregion
        #region Properties (Sub-Hitboxes of Entity Box)
        public abstract Collider2D[] TouchBoxes { get; }
        public abstract Collider2D TouchBox { get; }
        public abstract Collider2D[] HurtBoxes { get; }
        public abstract Collider2D HurtBox { get; }
        public abstract Collider2D HitBox { get; }
        public abstract Collider2D[] HitBoxes { get; }

        #endregion
        #region Abstract Methods

        #region DO Methods
        public virtual void DoAttack() { }
        public virtual void DoDestroy() { }
        public virtual void DoDie() { }
        public virtual void DoHeal() { }
        public virtual void DoHurt() { }
        public virtual void DoMove() { }
        public virtual void DoTouch() { }
        #endregion
        public abstract bool Die();
        public abstract bool IsDead();
        public abstract void Move(Vector2 motionDir);
        /// <summary>
        /// Projectiles cannot be healed: the default refuses every amount.
        /// </summary>
        public virtual bool Heal(float amt) { return false; }
        /// <summary>
        /// Any amount, zero included, is treated as fatal, so one hit ends a projectile unless a
        /// subclass overrides this.
        /// </summary>
        public virtual bool Hurt(float amt) { return Die(); }
        public abstract bool TouchBy(IActor toucher, Vector2 position);
        /// <summary>
        /// A Projectile trying to attack a specific target IDamageable.
        /// </summary>
        public abstract bool TryAttack(IDamageable target, float dmg, Vector2 dir);
        /// <summary>
        /// Destroys the Projectile when the attacker's hitbox touches its hurtbox.
        /// </summary>
        public virtual bool TakeDamage(IAttacker attacker, float amt, Vector2 dir) {
            // Allow if the damage is an attack
            if (!attacker.HitBox.IsTouching(HurtBox)) return false;
            // amt and dir are ignored; an attacker whose hitbox overlaps some other collider but
            // not this HurtBox gets false and the projectile survives.
            return Die();
        }
        public abstract bool TryElevate(float depth);
        public abstract bool TryMove(Vector2 motionDir, float speed);
        #endregion
    }
}
