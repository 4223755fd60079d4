using System;
using UnityEngine;
using EmotionNS;

namespace EntitiesNS
{
    // Collider Capability Interfaces (i.e. Players, Monsters, Doodads, etc)
    // All Entities are derived from some combination of these capability interfaces

    /// <summary>
    /// An <c>IInteractable</c> is an entity that can be
    /// interacted with (i.e. Doodads, Rooms, etc.)
    /// </summary>
    public interface IInteractable // ALL SORT OF THINGS
    {
        /// <summary>
        /// <b>Interact</b> interacts with this <c>IInteractable</c> entity,
        /// usually causing this entity to react in some way.
        /// (i.e. turn off light, open room, advance dialogue, etc)
        /// </summary>
        Collider2D InteractBox { get; }
        /// <summary>
        /// Implementers expose both a single interact collider and an array of them.
        /// </summary>
        Collider2D[] InteractBoxes { get; }
        /// <param name="interactor">
        /// <c>IActor</c> doing the interacting
        /// </param>
        /// <returns>
        /// <c>true</c> if <c>InteractBy</c> affected this <c>IInteractable</c> in any way,
        /// <c>false</c> if nothing happened as a result of <c>InteractBy</c>
        /// </returns>
        bool InteractBy(IActor interactor);
    }

    /// <summary>
    /// An entity that reacts to contact from an IActor. TouchBy receives both the toucher and a
    /// position.
    /// </summary>
    public interface ITouchable
    {
        Collider2D[] TouchBoxes { get; }
        Collider2D TouchBox { get; }
        bool TouchBy(IActor toucher, Vector2 position);
    }
    
    /// <summary>
    /// An <c>IActor</c> is an entity that can manipulate aspects
    /// of the game world on their own (i.e. player, characters, monsters, etc.)
    /// </summary>
    public interface IActor
    {
        Collider2D TriggerBox { get; }
        Collider2D[] TriggerBoxes { get; }
        /// <summary>
        /// These are the actor-side counterparts of IInteractable.InteractBy and
        /// ITouchable.TouchBy. TryTouch carries the same position argument that TouchBy takes.
        /// </summary>
        bool TryInteract(IInteractable interactable, Vector2 position);
        bool TryTouch(ITouchable touchable, Vector2 position);
        /// <summary>
        /// T cannot be inferred from an untyped lambda, so callers must write Do&lt;IMover&gt;(m
        /// =&gt; ...) or type the lambda's parameter.
        /// </summary>
        void Do<T>(Action<T> action);
    }
    
    /// <summary>
    /// An <c>IAttacker</c> is an <c>IActor</c> entity that
    /// can also perform damaging actions on other entities
    /// (i.e. player, monsters, some special doodads, etc.)
    /// </summary>
    public interface IAttacker // sometimes people
    {
        /// <summary>
        /// <b>Attack</b> overrides the contextual attack of
        /// the attacker performing a custom action on the
        /// damageable target. Usually done to create custom
        /// attacks that can be turned on or off by attackers
        /// </summary>
        Collider2D HitBox { get; }
        /// <summary>
        /// Implementers expose both a single hit collider and an array of them.
        /// </summary>
        Collider2D[] HitBoxes { get; }
        /// <param name="target">
        /// <c>IDamageable</c> interface of entity being attacked.
        /// </param>
        /// <param name="dmg">
        /// Damage amount attempting to be sent to the
        /// <c>IDamageable</c> interface of the entity being attacked.
        /// </param>
        /// <param name="dir">
        /// Direction of attack
        /// </param>
        /// <returns>
        /// <c>true</c> if the attacker successfully attacked the
        /// <c>IDamageable</c> target entity, <c>false</c> if this
        /// attack was blocked or ignored for any reason.
        /// </returns>
        bool TryAttack(IDamageable target, float dmg, Vector2 dir);
    }

    public interface IGuarder
    {
        Collider2D GuardBox { get; }
        Collider2D[] GuardBoxes { get; }
        /// <summary>
        /// Takes the attacker, an amount and a direction, the same arguments IDamageable.TakeDamage
        /// receives.
        /// </summary>
        bool TryGuard(IAttacker target, float amt, Vector2 dir);
    }

    /// <summary>
    /// An <c>IDamageable</c> is an entity that can take
    /// damage from an attack from an <c>IAttacker</c> entity
    /// (i.e. player, monsters, some special doodads, etc.)
    /// </summary>
    public interface IDamageable : ILiving // PEOPLE
    {
        /// <summary>
        /// <b>TakeDamage</b> overrides the contextual attack of
        /// the attacker performing a custom action on the damageable target. 
        /// Usually done to create custom attacks that can be turned on or off
        /// by attackers
        /// </summary>
        Collider2D[] HurtBoxes { get; }
        /// <summary>
        /// IDamageable extends ILiving, so every damageable also has to implement Die and IsDead.
        /// </summary>
        Collider2D HurtBox { get; }
        /// <param name="attacker">
        /// <c>IAttacker</c> entity attempting to attacker this
        /// <c>IDamageable</c> entity. Used to check for technicalities such
        /// as the attack missing or if this <c>IDamageable</c> is this
        /// <c>IAttacker</c> attack's owner.
        /// </param>
        /// <param name="amt">
        /// Damage amount <c>IAttacker</c> attempting to damage
        /// this <c>IDamageable</c> entity.
        /// </param>
        /// <returns>
        /// <c>true</c> if attack was evaluated and conditions were met and
        /// executed this <c>IDamageable</c>, <c>false</c> if something stopped
        /// this <c>IAttacker</c>'s attack.
        /// </returns>
        bool TakeDamage(IAttacker attacker, float amt, Vector2 dir);
        /// <param name="amt">
        /// <c>amt</c> param to heal this entity. Will
        /// restore its <c>BaseStats.health</c> stat.
        /// </param>
        /// <returns>
        /// <c>true</c> if healing was a success, <c>false</c> if healing failed
        /// due to the <c>BaseStats.health</c> stat being already maxed or
        /// entity being unable to heal (i.e. <c>Player.Stats</c>).
        /// </returns>
        bool Heal(float amt);
        /// <param name="amt">
        /// <c>amt</c> param to hurt this entity. Will
        /// deplete its <c>BaseStats.health</c> stat.
        /// </param>
        /// <returns>
        /// <c>true</c> if hurting was a success, <c>false</c> if hurting failed
        /// due to entity being immune to hurting (i.e. <c>Player.Stats</c> when open shell).
        /// </returns>
        bool Hurt(float amt);
    }

    /// <summary>
    /// An <c>ILiving</c> is an entity that can die.
    /// (i.e. player, monsters, some special doodads, etc.)
    /// </summary>
    public interface ILiving // REST IN PEACE
    {
        bool Die();
        bool IsDead();
    }

    /// <summary>
    /// An <c>IMover</c> is an entity that can perform the
    /// most basic movement operation, like a player or a monster.
    /// (i.e. player, monsters, some special doodads, etc.)
    /// </summary>
    public interface IMover // PLAYERS/NPCS
    {
        /// <summary>
        /// <b>Move</b> executes the movement logic of this entity
        /// </summary>
        Collider2D[] MoveColliders { get; }
        Collider2D MoveCollider { get; }
        Rigidbody2D KinematicBody { get; }
        /// <summary>
        /// Motion and facing are set separately, so an entity can move one way while facing
        /// another.
        /// </summary>
        Vector2 MotionDirection { get; set; }
        Vector2 FacingDirection { get; set; }
        float MoveSpeed { get; set; }
        /// <summary>
        /// Depth is the value that TryElevate(depth) attempts to change.
        /// </summary>
        float Depth { get; set; }
        /// <param name="motionDir">
        /// Direction that this mover needs to go.
        /// </param>
        /// <returns>
        /// <c>true</c> if every passed in direction
        /// goes through, <c>false</c> if one or more directions
        /// do not pass and return false.
        /// </returns>
        bool TryMove(Vector2 motionDir, float speed);
        bool TryElevate(float depth);
        /// <summary>
        /// Unlike TryMove, Move takes no speed and reports no result.
        /// </summary>
        void Move(Vector2 motionDir);
    }

    // Utility and standalone interfaces (i.e TMPro)

    /// <summary>
    /// An <c>IDialoger</c> is an entity that can have
    /// dialogue that supports subtitles and captions.
    /// </summary>
    public interface IDialoger
    {
        void SpeakDialogue(string text, DialogueSettings settings);
        /// <summary>
        /// Speak takes only the text. SpeakDialogue also takes DialogueSettings.
        /// </summary>
        void Speak(string text);
    }

    /// <summary>
    /// An <c>IDataHolder</c> is an object that can hold data values
    /// </summary>
    public interface IDataHolder
    {
        /// <summary>
        /// A call such as Set("hp", 5) binds to Set&lt;int&gt;, because an identity conversion
        /// beats boxing to object. The object overload is chosen only when the value is typed
        /// object.
        /// </summary>
        void Set<T>(string prop, T value);
        void Set(string prop, object value);
        /// <summary>
        /// T cannot be inferred from the return value, so callers must write
        /// Get&lt;float&gt;("hp"). Get without a type argument returns object.
        /// </summary>
        T Get<T>(string prop);
        object Get(string prop);
    }

    // Derived Interfaces (i.e. living players, damageable and attacking monsters, etc)

    /// <summary>
    /// An <c>IPushable</c> is an <c>IMover</c> entity that responds
    /// to an external/extra push method. Can be overidden. (i.e. player, monsters, some special doodads, etc.)
    /// </summary>
    public interface IPushable : IMover // PRESSING MATTERS
    {
        /// <summary>
        /// <b>TryPush</b> executes custom pushing logic on this
        /// pushable entity.
        /// (i.e. crate pushing, monster pushing etc.)
        /// </summary>
        /// <param name="dir">
        /// Direction that this entity needs to be pushed.
        /// </param>
        /// <param name="speed">
        /// Speed that this entity needs to be pushed at.
        /// </param>
        /// <param name="time">
        /// Duration that this entity needs to be pushed for.
        /// </param>
        /// <returns>
        /// <c>true</c> if the push attempt was a success,
        /// <c>false</c> if the push attempt was rejected/stopped.
        /// </returns>
        bool TryPush(Vector2 dir, float speed, float time);
    }

    public interface IConsumable
    {
        /// <summary>
        /// Amount is settable, so the remaining quantity can be written directly as well as lowered
        /// through TryConsume.
        /// </summary>
        float Amount { get; set; }
        bool TryConsume(IActor consumer, float amt);
    }

    public interface IHasStats // PEOPLE, ETC
    {
        BaseStats Stats { get; }
        /// <summary>
        /// This has the same signature as IEmotional.CurrentEmotion, so one public property
        /// satisfies both interfaces on a class implementing both.
        /// </summary>
        EmotionNS.Emotion CurrentEmotion { get; set; }
    }

    // Emotion Interfaces (i.e. emotional player and NPCs)

    /// <summary>
    /// An <c>IEmotional</c> is an entity that has an <c>Emotion</c> model,
    /// and can perform emotional operations on this model. (i.e. player, NPCs etc.)
    /// </summary>
    public interface IEmotional
    {
        /// <summary>
        /// <b>EmotionModel</b> is this entity's emotion model. Holds
        /// information of the current emotional state of this entity.
        /// </summary>
        EmotionModel EmotionModel { get; }
        Emotion CurrentEmotion { get; set; }

        /// <summary>
        /// <b>AdjustEmotion</b> adjust (+, -) the current amount of
        /// emotional fill for the current emotion of this entity
        /// by an amount (negative to lose, positive to gain).
        /// </summary>
        /// <param name="amt">
        /// Amount (+, -) to adjust the current emotion's
        /// emotional fill amount.
        /// </param>
        /// <returns>
        /// <c>true</c> if the adjust call succeeded (could not gain/lose or excessively gain/lose),
        /// <c>false</c> if the adjust call could not succeed.
        /// </returns>
        bool AdjustEmotion(float amt);

        /// <summary>
        /// <b>GainEmotion</b> adjust (+) the amount of emotional fill
        /// for the current emotion of this entity. Must only accept
        /// positive values.
        /// </summary>
        /// <param name="emotion">
        /// Emotion that is attempting to be added (+).
        /// </param>
        /// <param name="amt">
        /// Amount (+) to adjust the current emotion's
        /// emotional fill amount.
        /// </param>
        /// <returns>
        /// <c>true</c> if the adjust call succeeded (could not gain more),
        /// <c>false</c> if the gain call could not succeed.
        /// </returns>
        bool GainEmotion(Emotion emotion, float amt);

        /// <summary>
        /// <b>LoseEmotion</b> adjust (-) the amount of emotional fill
        /// for the current emotion of this entity. Must only accept
        /// negative values.
        /// </summary>
        /// <param name="amt">
        /// Amount (-) to adjust the current emotion's
        /// emotional fill amount.
        /// </param>
        /// <returns>
        /// <c>true</c> if the adjust call succeeded (could not lose more),
        /// <c>false</c> if the lose call could not succeed.
        /// </returns>
        bool LoseEmotion(float amt);

        /// <summary>
        /// <b>ChangeEmotion</b> attempts to change the emotion
        /// for this entity. This is contextual from entity to entity.
        /// </summary>
        /// <param name="emotion">
        /// Emotion that's attempting to be set for the
        /// current emotion of this entity.
        /// </param>
        /// <returns>
        /// <c>true</c> if the emotion was changed,
        /// <c>false</c> if the emotion was not changed.
        /// </returns>
        bool ChangeEmotion(Emotion emotion);
    }
}
