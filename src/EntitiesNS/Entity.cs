/*
 * Abstract base for world entities: subclasses supply the colliders, movement state and the Try
 * methods, while the Do methods are optional hooks with empty bodies. NPC extends it with
 * interaction colliders, a speaking hook and InteractBy, which takes the acting IActor.
 */
using UnityEngine;
using System;

namespace EntitiesNS
{
    using StateMachineNS;
    using SignalBusNS;

    public abstract class Entity : MonoBehaviour, IPushable, IMover, IActor
    {
        /// <summary>
        /// Each instance gets its own bus from this initializer, so signals emitted here go to this
        /// entity's bus and not to any other entity's.
        /// </summary>
        public SignalBus signalBus = new SignalBus();

        #region Properties (Sub-Hitboxes of Entity Box)
        public abstract Collider2D TriggerBox { get; }
        public abstract Collider2D[] TriggerBoxes { get; }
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
        #region Abstract Methods

        #region DO Methods
        /// <summary>
        /// Empty virtual bodies, so a subclass overrides only the hooks it uses.
        /// </summary>
        public virtual void DoInteract() { }
        public virtual void DoMove() { }
        public virtual void DoPush() { }
        public virtual void DoTouch() { }

        #endregion
        public abstract void Do<T>(Action<T> action);
        public abstract void Move(Vector2 motionDir);
        public abstract bool TryElevate(float depth);
        public abstract bool TryInteract(IInteractable interactable, Vector2 position);
        public abstract bool TryMove(Vector2 motionDir, float speed);
        public abstract bool TryPush(Vector2 dir, float speed, float time);
        public abstract bool TryTouch(ITouchable touchable, Vector2 position);

        #endregion
    }

    public abstract class NPC : Entity
    {
        #region Properties (Sub-Hitboxes of Entity Box)
        public abstract Collider2D InteractBox { get; }
        public abstract Collider2D[] InteractBoxes { get; }

        #endregion
        #region Abstract Methods

        #region Do Methods
        public virtual void DoSpeak() { }

        #endregion

        public abstract bool InteractBy(IActor interactor);
        #endregion
    }
}
